/*
 * Copies the repository's bin directory into a new temporary folder and runs ws.exe there under
 * mono on a free loopback port. Tests write device, master and page files into that copy and send
 * GET and POST requests to it. The constructor returns once a static image is served. Dispose
 * kills the process and deletes the copy, so each Server is a separate instance.
 */
namespace jp.co.belnoria.tests
{
	using System;
	using System.Diagnostics;
	using System.IO;
	using System.Linq;
	using System.Net;
	using System.Net.Http;
	using System.Net.Sockets;
	using System.Text;
	using System.Threading;

	/// <summary>
	/// ビルドしたプログラムディレクトリを一時フォルダに写し、README の起動方法で ws.exe を起動します。
	/// </summary>
	public sealed class Server : IDisposable
	{
		/// <summary>
		/// Found once for the whole test process and shared by every Server.
		/// </summary>
		private static readonly string Repo = FindRepo();
		private readonly Process _process;
		private readonly HttpClient _client = new HttpClient();

		public string Dir { get; }

		public Server()
		{
			// Ends with a slash because other paths are built by appending to Dir, such as Dir +
			// "data/device".
			Dir = Path.Combine(Path.GetTempPath(), "ws-test-" + Guid.NewGuid().ToString("N")) + "/";
			Copy(Path.Combine(Repo, "bin"), Dir);
			Directory.CreateDirectory(Dir + "data/device");
			Directory.CreateDirectory(Dir + "data/master/backup");

			// Binding port 0 lets the system choose a free port; the listener is stopped at once
			// so ws.exe can bind it.
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			_client.BaseAddress = new Uri("http://127.0.0.1:" + port + "/");

			ProcessStartInfo psi = new ProcessStartInfo("mono", "ws.exe " + port) { WorkingDirectory = Dir, UseShellExecute = false };
			// Makes Mono resolve file paths without regard to case or backslash separators.
			psi.EnvironmentVariables["MONO_IOMAP"] = "all";
			// Programs the server starts by name are looked up in the repository's stubs directory
			// before the normal PATH.
			psi.EnvironmentVariables["PATH"] = Path.Combine(Repo, "stubs") + ":" + Environment.GetEnvironmentVariable("PATH");
			_process = Process.Start(psi);
			// Retries every 200 ms; after 100 failures the filter is false, so the last exception
			// leaves the constructor.
			for (int i = 0; ; i++)
			{
				try
				{
					_client.GetAsync("images/ball_red.png").Result.EnsureSuccessStatusCode();
					return;
				}
				catch (Exception) when (i < 100)
				{
					Thread.Sleep(200);
				}
			}
		}

		private static string FindRepo()
		{
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			while (!File.Exists(Path.Combine(dir, "ios.web.slnx")))
			{
				// BaseDirectory ends with a slash, and without TrimEnd GetDirectoryName would
				// return the same directory and the loop would not move up.
				dir = Path.GetDirectoryName(dir.TrimEnd('/'));
			}
			return dir;
		}

		private static void Copy(string from, string to)
		{
			Directory.CreateDirectory(to);
			foreach (string file in Directory.GetFiles(from))
			{
				File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
			}
			// Skips every directory named cache, at any depth of the copy.
			foreach (string dir in Directory.GetDirectories(from).Where(n => Path.GetFileName(n) != "cache"))
			{
				Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
			}
		}

		public string Get(string path)
		{
			// Blocks on the task; a status that is not a success throws.
			return _client.GetStringAsync(path).Result;
		}

		/// <summary>
		/// フォームの値（URLエンコード済み）を POST して応答を返します。
		/// </summary>
		public HttpResponseMessage Post(string path, string form = "")
		{
			// The status is not checked here; callers call EnsureSuccessStatusCode themselves.
			return _client.PostAsync(path, new StringContent(form, Encoding.UTF8, "application/x-www-form-urlencoded")).Result;
		}

		/// <summary>
		/// プログラムディレクトリにファイルを書きます（パスは / 区切り）。
		/// </summary>
		public void Write(string path, string text)
		{
			// Written as UTF-8 without a byte order mark.
			File.WriteAllText(Dir + path, text, new UTF8Encoding(false));
		}

		/// <summary>
		/// data/device/&lt;uuid&gt;.xml を書きます。settings は Root に加える設定の要素です。
		/// </summary>
		public void Device(string uuid, string name, string settings = "", string appleId = "", string tel = "", string imei = "")
		{
			// The arguments are inserted into the XML without escaping, so settings must be
			// well-formed elements; the Tag is tag- plus the name.
			Write("data/device/" + uuid + ".xml", string.Format(
				"<Root><UUID>{0}</UUID><DeviceName>{1}</DeviceName><Date>2026-12-01T09:30:00</Date><Tag>tag-{1}</Tag>" +
				"<AppleID>{2}</AppleID><PhoneNumber>{3}</PhoneNumber><IMEI>{4}</IMEI>{5}</Root>",
				uuid, name, appleId, tel, imei, settings));
		}

		/// <summary>
		/// data/master/master.xml（backup を指定した場合は data/master/backup/&lt;backup&gt;.xml）を書きます。
		/// </summary>
		public void Master(string name, string settings, string backup = null)
		{
			Write(backup == null ? "data/master/master.xml" : "data/master/backup/" + backup + ".xml", string.Format(
				"<Root><UUID>m</UUID><DeviceName>{0}</DeviceName><Date>2026-12-01T09:00:00</Date><Tag>master</Tag>{1}</Root>",
				name, settings));
		}

		public void Dispose()
		{
			// Waiting for exit before deleting means the process is gone before its directory is
			// removed.
			_process.Kill();
			_process.WaitForExit();
			Directory.Delete(Dir, true);
		}
	}
}
