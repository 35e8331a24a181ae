/*
 * Checks that posting StartInspector leaves exactly one inspector process running from this
 * server's program directory and that StopInspector ends it. Processes are counted by scanning the
 * command lines under /proc.
 */
namespace jp.co.belnoria.tests
{
	using System;
	using System.IO;
	using System.Linq;
	using System.Threading;
	using Xunit;

	public class InspectorTests
	{
		/// <summary>
		/// プログラムディレクトリの iOSInspector.exe を実行しているプロセスの数
		/// </summary>
		private static int Running(Server server)
		{
			return Directory.GetDirectories("/proc").Count(dir =>
			{
				try
				{
					// A process can exit during the scan, which makes the read throw, so such
					// entries count as not matching.
					return File.ReadAllText(dir + "/cmdline").Contains(server.Dir + "iOSInspector.exe");
				}
				catch (Exception)
				{
					return false;
				}
			});
		}

		private static void WaitFor(Func<bool> condition)
		{
			// Polls up to 50 times at 100 ms, about five seconds, then asserts once more so a
			// timeout fails the test.
			for (int i = 0; i < 50 && !condition(); i++)
			{
				Thread.Sleep(100);
			}
			Assert.True(condition());
		}

		[Fact]
		public void StartAndStopInspector()
		{
			using (Server server = new Server())
			{
				server.Post("StartInspector").EnsureSuccessStatusCode();
				WaitFor(() => Running(server) == 1);

				server.Post("StopInspector").EnsureSuccessStatusCode();
				WaitFor(() => Running(server) == 0);

				// A second stop with nothing running must still succeed, and the index page must
				// then still show a count of 0.
				server.Post("StopInspector").EnsureSuccessStatusCode();
				Assert.Contains("登録デバイス数: 0<", server.Get("index.html"));
			}
		}
	}
}
