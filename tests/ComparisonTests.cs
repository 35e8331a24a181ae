/*
 * Covers comparison colours in the device list, when the cached list page is rebuilt, and the CSV
 * that ExportOne writes; Row also serves the checklist tests.
 */
namespace jp.co.belnoria.tests
{
	using System.IO;
	using System.Text.RegularExpressions;
	using System.Threading;
	using Xunit;

	public class ComparisonTests
	{
		/// <summary>
		/// デバイス一覧から、デバイス名の行を取り出します。
		/// </summary>
		public static string Row(string html, string name)
		{
			// The name cell must be found past position zero; the row runs from the preceding <tr>
			// to just before the next </tr>.
			int at = html.IndexOf("<td>" + name + "</td>");
			Assert.True(at > 0, name);
			int start = html.LastIndexOf("<tr>", at);
			return html.Substring(start, html.IndexOf("</tr>", at) - start);
		}

		private static Server MatchingAndDiffering()
		{
			Server server = new Server();
			server.Master("Master1", "<ProductVersion rule=\"FullMatch\">17.1</ProductVersion>");
			server.Device("d1", "iPhone1", "<ProductVersion>17.1</ProductVersion>");
			// d1's 17.1 equals the FullMatch master value 17.1; d2's 16.0 does not.
			server.Device("d2", "iPhone2", "<ProductVersion>16.0</ProductVersion>");
			server.Get("index.html");
			return server;
		}

		[Fact]
		public void CheckAllDevsColoursTheDeviceList()
		{
			using (Server server = MatchingAndDiffering())
			{
				server.Post("CheckAllDevs").EnsureSuccessStatusCode();
				string html = server.Get("index.html");
				Assert.Contains("<a href=\"ExportOne?SelectedDevice=d1\"><img src=\"images/ball_green.png\"", Row(html, "iPhone1"));
				Assert.Contains("<a href=\"ExportOne?SelectedDevice=d2\"><img src=\"images/ball_red.png\"", Row(html, "iPhone2"));

				// 古いマスターで照合した結果は灰色になります
				server.Master("Master2", "<ProductVersion rule=\"FullMatch\">17.2</ProductVersion>");
				html = server.Get("index.html");
				Assert.Contains("<td class=\"ball\"><img src=\"images/ball_gray.gif\"", Row(html, "iPhone1"));
				Assert.Contains("<td class=\"ball\"><img src=\"images/ball_gray.gif\"", Row(html, "iPhone2"));
			}
		}

		[Fact]
		public void DeviceListServesCacheUntilDeviceMasterOrCheckChanges()
		{
			using (Server server = MatchingAndDiffering())
			{
				string cache = server.Dir + "htdocs/cache/DeviceList.html";
				System.Func<bool> cached = () =>
				{
					// The marker goes into the cache file, so a page showing it was served from
					// that file.
					File.AppendAllText(cache, "<!--cached-->");
					return server.Get("index.html").Contains("<!--cached-->");
				};

				Assert.True(cached());
				server.Post("CheckAllDevs").EnsureSuccessStatusCode();
				// CheckAllDevs makes the next page a fresh build, without the marker.
				Assert.False(cached());

				Assert.True(cached());
				// Waits over a second so the new write time of d1.xml is clearly later than the
				// times recorded before it.
				Thread.Sleep(1100);
				server.Device("d1", "iPhone1", "<ProductVersion>17.0</ProductVersion>");
				Assert.False(cached());

				Assert.True(cached());
				server.Master("Master2", "<ProductVersion rule=\"FullMatch\">17.2</ProductVersion>");
				Assert.False(cached());
			}
		}

		[Fact]
		public void ExportOneWritesComparisonCsv()
		{
			using (Server server = MatchingAndDiffering())
			{
				server.Post("CheckAllDevs").EnsureSuccessStatusCode();

				string file = server.Get("ExportOne?SelectedDevice=d2");

				// The response is the file name: device name, eight digits, six digits, .csv; the
				// file sits under temp.
				Assert.Matches(new Regex(@"^iPhone2_\d{8}_\d{6}\.csv$"), file);
				string csv = File.ReadAllText(server.Dir + "temp/" + file);
				Assert.Contains("マスター,Master1\n", csv);
				Assert.Contains("デバイス,iPhone2\n", csv);
				// Only ProductVersion is compared and it differs, so the count is 1 and its row
				// reads device value, master value, false.
				Assert.Contains("不一致数,1\n", csv);
				Assert.Contains("\nProductVersion,16.0,17.1,false,\n", csv);
			}
		}
	}
}
