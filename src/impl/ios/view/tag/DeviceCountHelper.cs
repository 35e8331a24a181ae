/*
 * Supplies the DeviceCount tag value: the device manager's count after UpdateAll(false), formatted
 * as a grouped integer.
 */
namespace jp.co.belnoria.impl.ios.view.tag
{
	using jp.co.belnoria.ws;
	using jp.co.belnoria.ios.device;
	using System.Security.AccessControl;
	using Util;
	using System.Reflection;

	[Module(Name = "DeviceCount")]
	public class DeviceCountHelper : jp.co.belnoria.ws.view.tag.ITagHelper
	{
		/// <summary>
		/// タグのサービスを実装します
		/// </summary>
		/// <param name="obj">RequestParserクラス</param>
		/// <returns>タグに埋め込まれる値</returns>
		
		object jp.co.belnoria.ws.view.tag.ITagHelper.Process(object obj)
		{
			DeviceManagerFactory factory = DeviceManagerFactory.newFactory();
			IDeviceManager manager = factory.newManager();
			manager.UpdateAll(false);
			// The format #,0 groups digits and shows no decimals, so 1234 becomes 1,234 where the
			// current culture's group separator is a comma, and 0 stays 0.
			return manager.CountDevice().ToString("#,0");
		}
	}
}
