/*
 * Restores a master backup named by the request's name parameter through the plugin-selected
 * master manager, writing nothing to the response.
 */
namespace jp.co.belnoria.impl.ios
{
	using jp.co.belnoria.impl.ios.master;
	using jp.co.belnoria.ws;
	using jp.co.belnoria.ws.controller;
	using System.Net;
	using System.Security.Principal;
	using Util;
	using jp.co.belnoria.ios.master;
	using System.Linq;

	[Module(Name = "MasterBackupRestore")]
	public class MasterBackupRestoreAction : HttpAction
	{
		/// <summary>
		/// アクセスの処理を実装します。
		/// </summary>
		/// <param name="request">リクエスト</param>
		/// <param name="user">Webサーバにアクセスしているユーザの情報</param>
		/// <param name="response">レスポンス</param>
		void HttpAction.Proceed(RequestParser request, IPrincipal user, HttpListenerResponse response)
		{
			string name = request.Parameter.FirstOrDefault(n => n.Key == "name").Value;

			// A null or empty name ends the request without calling Restore.
			if (string.IsNullOrEmpty(name))
			{
				return;
			}

			MasterManagerFactory factory = MasterManagerFactory.newFactory();
			IMasterManager manager = factory.newManager();

			manager.Restore(name);
		}
	}
}
