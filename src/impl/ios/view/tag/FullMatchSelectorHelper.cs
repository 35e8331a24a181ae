/*
 * Renders the FullMatchSelector tag through FullMatchSelector.xslt. The source is the current
 * master's data when no SelectedDevice is given, or that device's data otherwise.
 */
namespace jp.co.belnoria.impl.ios.view.tag
{
	using jp.co.belnoria.ws;
	using jp.co.belnoria.ws.view.tag;
	using jp.co.belnoria.ws.server;
	using System.IO;
	using System.Xml.XPath;
	using Util;
	using jp.co.belnoria.ios.master;
	using jp.co.belnoria.ios.device;

	[Module(Name = "FullMatchSelector")]
	public class FullMatchSelectorHelper : ITagHelper
	{
		public object Process(object obj)
		{
			string html = "";

			RequestParser request = (RequestParser)obj;
			string id = request.GetParameter("SelectedDevice");
			Stream strm;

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

			string path = @".\xslt\FullMatchSelector.xslt";
			// The stylesheet path is relative to the current directory. If the file is absent, the
			// tag renders as an empty string, and the stream is closed either way.
			if (File.Exists(path))
			{
				html = Util.XML.XslTransformToString(strm, path);
			}
			strm.Close();
			return html;
		}
	}
}
