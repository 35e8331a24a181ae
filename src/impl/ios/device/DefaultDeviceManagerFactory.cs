/*
 * Registered as the plugin module named Default, giving a new device manager, which reloads the
 * stored list, on every call.
 */
namespace jp.co.belnoria.impl.ios.device
{
	using jp.co.belnoria.ios.device;
	using jp.co.belnoria.ws;

	[Module(Name = "Default")]
	public class DefaultDeviceManagerFactory : DeviceManagerFactory
	{
		/// <summary>
		/// デバイス管理のインスタンスを返す
		/// </summary>
		/// <returns>デバイス管理のインスタンス</returns>
		public override IDeviceManager newManager()
		{
			return new DefaultDeviceManager();
		}
	}
}
