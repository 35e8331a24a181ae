// Stand-in for the maker's web server framework (jp.co.belnoria.ws), which is not to be had:
// only the members that the project's files call.
namespace jp.co.belnoria.ws.controller
{
	using System.Net;
	using System.Security.Principal;

	/// <summary>
	/// パスの名前で呼び出されるアクションです。
	/// </summary>
	public interface HttpAction
	{
		void Proceed(RequestParser request, IPrincipal user, HttpListenerResponse response);
	}
}
