/*
 * Writes a page containing a ws: tag into a running server and checks that the served HTML
 * replaces it with hidden inputs built from the query.
 */
namespace jp.co.belnoria.tests
{
	using Xunit;

	public class HostTests
	{
		[Fact]
		public void PageTagsAreReplacedByTagHelpers()
		{
			using (Server server = new Server())
			{
				server.Write("htdocs/hidden.html", "<form><ws:HiddenSelectedMaster/></form>");

				// The SelectedDevice value arrives URL-encoded as <b> and must come back
				// HTML-escaped in the value attribute.
				string html = server.Get("hidden.html?SelectedDevice=%3Cb%3E&ExistMaster=true");

				Assert.Equal("<form><input type=\"hidden\" name=\"SelectedDevice\" value=\"&lt;b&gt;\" />" +
					"<input type=\"hidden\" name=\"ExistMaster\" value=\"true\" /></form>", html);
			}
		}
	}
}
