/*
 * Renders the MasterDeviceIndicator tag through MasterDeviceIndicator.xslt, using either the
 * current master's data or the selected device's data, then closes the stream.
 */
namespace jp.co.belnoria.impl.ios.view.tag
{
	using jp.co.belnoria.ws;
	using jp.co.belnoria.ws.view.tag;
	using jp.co.belnoria.ios.master;
	using System.IO;
	using System.Reflection;
	using System.Web.UI;
	using jp.co.belnoria.ios.device;

	[Module(Name = "MasterDeviceIndicator")]
	public class MasterDeviceIndicatorHelper : ITagHelper
	{
		public object Process(object obj)
		{
			RequestParser request = (RequestParser)obj;

			string id = request.GetParameter("SelectedDevice");
			Stream strm;

			// An empty or missing SelectedDevice selects the master; any other value is looked up
			// as a device id after UpdateAll(false).
			if (string.IsNullOrEmpty(id))
			{
				MasterManagerFactory mastFactory = MasterManagerFactory.newFactory();
				IMasterManager mast = mastFactory.newManager();
				strm = mast.Current.OpenStream();
			}
			else
			{
				DeviceManagerFactory devFactory = DeviceManagerFactory.newFactory();
				IDeviceManager dev = devFactory.newManager();
				dev.UpdateAll(false);
				IDeviceInfo di = dev.Get(id);
				strm = di.OpenStream();
			}

			string html = Util.XML.XslTransformToString(strm, @".\xslt\MasterDeviceIndicator.xslt");
			strm.Close();
			return html;
		}
	}
}
