/*
 * Checks the checklist column of the device list: a helper sets up a master, five devices and a
 * CSV list, then runs CheckAllDevs with the list enabled, and each test reads index.html.
 */
namespace jp.co.belnoria.tests
{
	using Xunit;

	public class CheckListTests
	{
		/// <summary>
		/// d1 は全列一致、d2 は Tel が違う、d3 と d4 は同じ行、d5 はリストに無いデバイスです。
		/// </summary>
		private static Server Checked()
		{
			Server server = new Server();
			server.Master("Master1", "<ProductVersion rule=\"FullMatch\">17.1</ProductVersion>");
			server.Device("d1", "iPhone1", "", "a1@example.com", "090-1", "351");
			server.Device("d2", "iPhone2", "", "a2@example.com", "090-9", "352");
			server.Device("d3", "iPhone3", "", "a3@example.com", "090-3", "353");
			server.Device("d4", "iPhone4", "", "a3@example.com", "090-3", "353");
			server.Device("d5", "iPhone5", "", "a5@example.com", "090-5", "355");
			// The AppleID column is the lookup key: a2 finds d2's row, where 090-9 against 090-2
			// sets all to false; a5 has no row, so d5's result is null.
			server.Write("data/checklist.csv", "AppleID,Tel,IMEI\na1@example.com,090-1,351\na2@example.com,090-2,352\na3@example.com,090-3,353\n");
			server.Get("index.html");
			server.Post("CheckAllDevs", "enablelist=true").EnsureSuccessStatusCode();
			return server;
		}

		[Fact]
		public void EnableListShowsListColumnAndOtherValuesHideIt()
		{
			using (Server server = Checked())
			{
				Assert.Contains("class=\"list\"", server.Get("index.html"));

				// Any value other than true turns the list off, so yes hides the column.
				server.Post("CheckAllDevs", "enablelist=yes").EnsureSuccessStatusCode();
				Assert.DoesNotContain("class=\"list\"", server.Get("index.html"));
			}
		}

		[Fact]
		public void ListColumnShowsEachCase()
		{
			using (Server server = Checked())
			{
				string html = server.Get("index.html");

				Assert.Contains("ball_green.png\" alt=\"\"></a>a1@example.com</td>", ComparisonTests.Row(html, "iPhone1"));
				Assert.Contains("ball_red.png\" alt=\"\"></a>a2@example.com</td>", ComparisonTests.Row(html, "iPhone2"));
				// d3 and d4 share a row, so each shows the other's name from its duplicate entry.
				Assert.Contains("cube_red.gif\" alt=\"\"></a><span style=\"color:red\">iPhone4</span>", ComparisonTests.Row(html, "iPhone3"));
				Assert.Contains("cube_red.gif\" alt=\"\"></a><span style=\"color:red\">iPhone3</span>", ComparisonTests.Row(html, "iPhone4"));
				Assert.Contains("ball_red.png\" alt=\"\"></a><span style=\"color:red\">not in list</span>", ComparisonTests.Row(html, "iPhone5"));
			}
		}
	}
}
