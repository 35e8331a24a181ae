// Stand-in for the maker's web server framework (jp.co.belnoria.ws), which is not to be had:
// only the members that the project's files call.
namespace jp.co.belnoria.ws.controller
{
	/// <summary>
	/// ファイルを書き出すアクションです。
	/// </summary>
	public interface IExportAction
	{
		/// <summary>
		/// 書き出したファイルのパス
		/// </summary>
		string FileName { get; }
	}
}
