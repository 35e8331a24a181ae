/*
 * Abstract base for master manager factories. newFactory scans for plugins of this type through
 * PluginManager and returns its instance for name, which defaults to null.
 */
namespace jp.co.belnoria.ios.master
{
	/// <summary>
	/// マスター管理インタフェースを実装したクラスを生成するファクトリークラスの基底
	/// </summary>
	public abstract class MasterManagerFactory
	{
		/// <summary>
		/// マスター管理のインスタンスを返す
		/// 実装クラス内でインスタンスを保持し、Nullを返すと内部でのインスタンス生成が行われる
		/// </summary>
		/// <returns>マスター管理のインスタンス</returns>
		public abstract IMasterManager newManager();

		/// <summary>
		/// 実装クラスのファクトリーメソッド
		/// </summary>
		/// <returns>実装クラスのメソッド</returns>
		public static MasterManagerFactory newFactory(string name = null)
		{
            // The plugin scan runs on every newFactory call, before the instance lookup.
            jp.co.belnoria.ws.PluginManager<MasterManagerFactory>.FindPlugins(false);
            return jp.co.belnoria.ws.PluginManager<MasterManagerFactory>.GetInstance(name);
		}
	}
}
