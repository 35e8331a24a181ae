/*
 * Base for checklist manager factories; newFactory looks the implementation up among plugins by
 * its Module name.
 */
namespace jp.co.belnoria.ios.check
{
	/// <summary>
	/// チェックリスト管理インタフェースを実装したクラスを生成するファクトリークラスの基底
	/// </summary>
	public abstract class CheckerManagerFactory
	{
		/// <summary>
		/// チェックリスト管理のインスタンスを返す
		/// </summary>
		/// <returns>チェックリスト管理のインスタンス</returns>
		public abstract ICheckerManager newChecker();

		/// <summary>
		/// 実装クラスのファクトリーメソッド
		/// </summary>
		/// <returns>実装クラスのメソッド</returns>
		public static CheckerManagerFactory newFactory(string name = null)
		{
			// Plugins are searched without forcing a reload before the named instance is asked
			// for.
			jp.co.belnoria.ws.PluginManager<CheckerManagerFactory>.FindPlugins(false);
			return jp.co.belnoria.ws.PluginManager<CheckerManagerFactory>.GetInstance(name);
		}
	}
}
