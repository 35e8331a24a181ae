/*
 * Base for device manager factories; newFactory looks the implementation up among plugins by its
 * Module name.
 */
namespace jp.co.belnoria.ios.device
{
	/// <summary>
	/// デバイス管理インタフェースを実装したクラスを生成するファクトリークラスの基底
	/// </summary>
	public abstract class DeviceManagerFactory
	{
		/// <summary>
		/// デバイス管理のインスタンスを返す
		/// </summary>
		/// <returns>デバイス管理のインスタンス</returns>
		public abstract IDeviceManager newManager();

		/// <summary>
		/// 実装クラスのファクトリーメソッド
		/// </summary>
		/// <returns>実装クラスのメソッド</returns>
		public static DeviceManagerFactory newFactory(string name = null)
		{
			// Plugins are searched without forcing a reload before the named instance is asked
			// for.
			jp.co.belnoria.ws.PluginManager<DeviceManagerFactory>.FindPlugins(false);
			return jp.co.belnoria.ws.PluginManager<DeviceManagerFactory>.GetInstance(name);
		}
	}
}
