// Stand-in for the maker's web server framework (jp.co.belnoria.ws), which is not to be had:
// only the members that the project's files call.
namespace jp.co.belnoria.ws.view.tag
{
	/// <summary>
	/// htmlファイルの &lt;ws:Name/&gt; タグを置き換えます。
	/// </summary>
	public interface ITagHelper
	{
		/// <summary>
		/// タグに埋め込まれる値を返します。objはページのRequestParserです。
		/// </summary>
		object Process(object obj);
	}
}
