namespace jp.co.belnoria.ios.master
{
	/// <summary>
	/// マスター管理インタフェース
	/// </summary>
	public interface IMasterManager
	{
		/// <summary>
		/// 現在のマスター（無い場合も null ではなく、Exists が false になります）
		/// </summary>
		IMasterInfo Current { get; }

		/// <summary>
		/// 現在のマスターのハッシュ。無い場合はnullです。
		/// </summary>
		string Hash { get; }

		/// <summary>
		/// バックアップを現在のマスターに戻します。
		/// </summary>
		void Restore(string name);
	}
}
