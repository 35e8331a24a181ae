/*
 * Master manager factory plugin registered as the Default module; every newManager call builds a
 * new DefaultMasterManager.
 */
namespace jp.co.belnoria.impl.ios.master
{
	using jp.co.belnoria.impl.ios.master;
	using jp.co.belnoria.ios.master;
	using jp.co.belnoria.ws;

	[Module(Name = "Default")]
	public class DefaultMasterManagerFactory : MasterManagerFactory
	{
		/// <summary>
		/// マスター管理のインスタンスを返す
		/// 実装クラス内でインスタンスを保持し、Nullを返すと内部でのインスタンス生成が行われる
		/// </summary>
		/// <returns>マスター管理のインスタンス</returns>
		public override IMasterManager newManager()
		{
			return new DefaultMasterManager();
		}
	}
}
