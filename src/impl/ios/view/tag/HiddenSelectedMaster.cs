/*
 * Emits hidden SelectedDevice and ExistMaster inputs that echo the request's values into the
 * page's form.
 */
namespace jp.co.belnoria.impl.ios.view.tag
{
	using jp.co.belnoria.ws;
	using jp.co.belnoria.ws.view.tag;
	using jp.co.belnoria.ws.server;
	using System.Text;
	using Util;

	[Module(Name = "HiddenSelectedMaster")]
    public class HiddenSelectedMaster : jp.co.belnoria.ws.view.tag.ITagHelper
	{
		object ITagHelper.Process(object obj)
		{
			RequestParser request = (RequestParser)obj;
			string selected = request.GetParameter("SelectedDevice");
			string exist = request.GetParameter("ExistMaster");
			StringBuilder hidden = new StringBuilder();

			// HtmlEncode escapes quotes and angle brackets, so a value cannot close the value
			// attribute early; a null parameter yields an empty value.
			hidden.AppendFormat(@"<input type=""hidden"" name=""SelectedDevice"" value=""{0}"" />", System.Net.WebUtility.HtmlEncode(selected));
			hidden.AppendFormat(@"<input type=""hidden"" name=""ExistMaster"" value=""{0}"" />", System.Net.WebUtility.HtmlEncode(exist));

			return hidden.ToString();
		}
	}
}
