/*
 * Launches iOSInspector.exe from the program directory, with that directory as its working
 * directory, and returns without waiting for it or writing a response.
 */
namespace jp.co.belnoria.impl.ios
{
	using jp.co.belnoria.ws;
	using jp.co.belnoria.ws.controller;
	using System.Net;
	using System.Security.Principal;
	using System.Diagnostics;
	using System.IO;

	/// <summary>
	/// iOSInspector.exeの起動Actionです。
	/// </summary>
	[Module(Name = "StartInspector")]
	public class StartInspector : HttpAction
	{
		/// <summary>
		/// アクセスの処理を実装します。
		/// </summary>
		/// <param name="request">リクエスト</param>
		/// <param name="user">Webサーバにアクセスしているユーザの情報</param>
		/// <param name="response">レスポンス</param>
		void HttpAction.Proceed(RequestParser request, IPrincipal user, HttpListenerResponse response)
		{
			string programDirPath = Util.Application.GetProgramDirectory();
			string path = Path.Combine(programDirPath, "iOSInspector.exe");
			// UseShellExecute must be false for CreateNoWindow to take effect, so the inspector
			// starts without a console window.
			ProcessStartInfo psi = new ProcessStartInfo()
				{
					FileName = path,
					WorkingDirectory = programDirPath,
					UseShellExecute = false,
					CreateNoWindow = true
				};
			Process.Start(psi);
		}
	}
}
