/*
 * Renders the device selection rows for the DeviceSelector tag. When ExistMaster parses as true,
 * it first adds a checked "do not change" radio row with an empty SelectedDevice value, plus a
 * hidden field carrying ExistMaster on. Each listed device is then transformed by
 * deviceselector.xslt and appended.
 */
namespace jp.co.belnoria.impl.ios.view.tag
{
	using jp.co.belnoria.ws;
	using jp.co.belnoria.ws.view.tag;
	using jp.co.belnoria.ios.device;
	using System.IO;
	using System.Text;
	using System.Reflection;
	using System.Web.UI;

	[Module(Name = "DeviceSelector")]
	public class DeviceSelectorHelper : ITagHelper
	{
		object ITagHelper.Process(object obj)
		{
			DeviceManagerFactory factory = DeviceManagerFactory.newFactory();
			IDeviceManager manager = factory.newManager();
			manager.UpdateAll(false);

			RequestParser request = (RequestParser)obj;
			string strexist = request.GetParameter("ExistMaster");
			StringBuilder strb = new StringBuilder();

			bool exist;
			// A missing, unparsable or false ExistMaster leaves out both the "do not change" row
			// and the hidden field.
			if(!string.IsNullOrEmpty(strexist) && bool.TryParse(strexist, out exist))
			{
				if (exist)
				{
					strb.AppendFormat(@"
        <tr>
          <td class=""t_line07"">
            <input type=""radio"" name=""SelectedDevice"" value="""" checked />変更しない
          </td>
          <td class=""t_line01 no_img""></td>
          <td class=""t_line01 no_img""></td>
        </tr>");
					strb.AppendFormat(@"<input type=""hidden"" name=""ExistMaster"" value=""{0}"" />", strexist);
				}
			}

			foreach (IDeviceInfo info in manager.List())
			{
				using (Stream strm = info.OpenStream())
				{
					string row = Util.XML.XslTransformToString(strm, @".\xslt\deviceselector.xslt");
					strb.Append(row);
				}
			}

			return strb.ToString();
		}
	}
}
