namespace jp.co.belnoria.impl.ios
{
	using jp.co.belnoria.ws;
	using jp.co.belnoria.ws.controller;
	using System.Diagnostics;
	using System.Net;
	using System.Security.Principal;

	/// <summary>
	/// iOSInspector.exeの終了Actionです。
	/// </summary>
	[Module(Name = "StopInspector")]
	public class StopInspector : HttpAction
	{
		/// <summary>
		/// アクセスの処理を実装します。
		/// </summary>
		/// <param name="request">リクエスト</param>
		/// <param name="user">Webサーバにアクセスしているユーザの情報</param>
		/// <param name="response">レスポンス</param>
		void HttpAction.Proceed(RequestParser request, IPrincipal user, HttpListenerResponse response)
		{
			// /F is needed to end the inspector, which runs without a window. /T also ends child
			// processes. plutil.exe is stopped separately in case any instances are left running
			// outside the tree.
			ProcessStartInfo psi = new ProcessStartInfo();
			psi.FileName = "taskkill.exe";
			psi.CreateNoWindow = true;
			psi.UseShellExecute = false;
			psi.Arguments = "/F /IM iOSInspector.exe /T";
			Process.Start(psi);

			psi.Arguments = "/F /IM plutil.exe /T";
			Process.Start(psi);
		}

	}
}
