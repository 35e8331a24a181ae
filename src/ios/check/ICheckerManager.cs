namespace jp.co.belnoria.ios.check
{
	using System;

	/// <summary>
	/// チェックリスト管理インタフェース
	/// </summary>
	public interface ICheckerManager
	{
		/// <summary>
		/// チェックリストを有効にして、すぐに保存します。
		/// </summary>
		void Enable();

		/// <summary>
		/// チェックリストを無効にして、すぐに保存します。
		/// </summary>
		void Disable();

		/// <summary>
		/// 保存された状態（有効、照合結果、日時）を読み込みます。
		/// </summary>
		void Load();

		/// <summary>
		/// 照合結果と有効の状態を、現在の日時で保存します。
		/// </summary>
		void Save();

		ICheckList Current { get; }

		/// <summary>
		/// チェックリストのファイルがあるか
		/// </summary>
		bool Exists { get; }

		bool IsEnabled { get; }

		/// <summary>
		/// 最後に保存した日時（保存前は DateTime.MinValue）
		/// </summary>
		DateTime Date { get; }
	}
}
