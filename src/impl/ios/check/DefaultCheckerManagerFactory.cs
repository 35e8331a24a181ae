/*
 * Registered as the plugin module named Default, giving a new checklist manager on every call.
 */
namespace jp.co.belnoria.impl.ios.check
{
	using jp.co.belnoria.ios.check;
	using jp.co.belnoria.ws;

	[Module(Name = "Default")]
	public class DefaultCheckerManagerFactory : CheckerManagerFactory
	{
		/// <summary>
		/// チェックリスト管理のインスタンスを返す
		/// </summary>
		/// <returns>チェックリスト管理のインスタンス</returns>
		public override ICheckerManager newChecker()
		{
			return new DefaultCheckerManager();
		}
	}
}
