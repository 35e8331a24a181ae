namespace jp.co.belnoria.impl.ios.app
{
	using System.IO;

	/// <summary>
	/// プログラムディレクトリ内のデータファイルのパス
	/// </summary>
	public static class DataPath
	{
		private static readonly string Data = Path.Combine(Util.Application.GetProgramDirectory(), "data");

		/// <summary>
		/// デバイスのファイル（&lt;UUID&gt;.xml）のフォルダ
		/// </summary>
		public static readonly string Device = Data + @"\device";

		/// <summary>
		/// デバイス管理が保存する一覧
		/// </summary>
		public static readonly string Devices = Data + @"\devices.dat";

		/// <summary>
		/// 現在のマスター
		/// </summary>
		public static readonly string Master = Data + @"\master\master.xml";

		/// <summary>
		/// マスターのバックアップ（&lt;name&gt;.xml）のフォルダ
		/// </summary>
		public static readonly string MasterBackup = Data + @"\master\backup";

		/// <summary>
		/// チェックリスト
		/// </summary>
		public static readonly string CheckList = Data + @"\checklist.csv";

		/// <summary>
		/// チェックリストの状態（有効、照合結果、日時）
		/// </summary>
		public static readonly string CheckListState = Data + @"\checklist.dat";
	}
}
