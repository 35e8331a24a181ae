/*
 * Handles the CheckAllDevs request by comparing every registered device, with or without the check
 * list. It stops with no further work when there is no current master. It then reads the
 * enablelist parameter as a boolean. If it is true, it enables the checker, checks all devices
 * against the checker's current list and saves the checker. Otherwise it disables the checker and
 * checks all devices with a null list.
 */
namespace jp.co.belnoria.impl.ios
{
	using jp.co.belnoria.ios.check;
	using jp.co.belnoria.ios.device;
	using jp.co.belnoria.ios.master;
	using jp.co.belnoria.ios.Validation;
	using jp.co.belnoria.ws.controller;
	using System.Linq;
	using jp.co.belnoria.ws;
	using System.Net;
	using System.Security.Principal;

	/// <summary>
	/// 全てのデバイスと照合します。
	/// </summary>
	[Module(Name = "CheckAllDevs")]
	public class CheckAllDevsAction : HttpAction
	{
		/// <summary>
		/// アクセスの処理を実装します。
		/// </summary>
		/// <param name="request">リクエスト</param>
		/// <param name="user">Webサーバにアクセスしているユーザの情報</param>
		/// <param name="response">レスポンス</param>
		void HttpAction.Proceed(RequestParser request, IPrincipal user, HttpListenerResponse response)
		{
			// MasterManager
			MasterManagerFactory mastFactory = MasterManagerFactory.newFactory();
			IMasterManager mast = mastFactory.newManager();

			if (mast.Current == null)
			{
				return;
			}

			bool enablelist = false;
			if (request.Parameter.Any(n => n.Key == "enablelist"))
			{
				string strlist = request.Parameter.First(n => n.Key == "enablelist").Value;
				// TryParse accepts only true or false in any letter case and sets enablelist to
				// false on failure, so a value such as "yes" takes the list-less path.
				bool.TryParse(strlist, out enablelist);
			}

			// DeviceManager
			DeviceManagerFactory devFactory = DeviceManagerFactory.newFactory();
			IDeviceManager dev = devFactory.newManager();

			// 全デバイス照合
			CheckerManagerFactory checklistFactory = CheckerManagerFactory.newFactory();
			ICheckerManager check = checklistFactory.newChecker();

			if (enablelist)
			{
				check.Enable();
				dev.CheckAll(check.Current);
				check.Save();
			}
			else
			{
				check.Disable();
				dev.CheckAll(null);
			}
		}
	}
}
