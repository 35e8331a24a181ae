/*
 * Reports on the current master file by reading the disk at each access; nothing is cached.
 */
namespace jp.co.belnoria.impl.ios.master
{
	using System;
	using System.IO;
	using System.Xml.XPath;
	using jp.co.belnoria.impl.ios.app;
	using jp.co.belnoria.ios.master;

	/// <summary>
	/// data\master\master.xml のマスター情報
	/// </summary>
	public class DefaultMasterInfo : IMasterInfo
	{
		public bool Exists
		{
			get { return File.Exists(DataPath.Master); }
		}

		/// <summary>
		/// マスターの Root/DeviceName
		/// </summary>
		public string Name
		{
			get
			{
				using (Stream strm = OpenStream())
				{
					// Null when the file is missing or has no /Root/DeviceName node.
					return strm == null ? null : new XPathDocument(strm).CreateNavigator().SelectSingleNode("/Root/DeviceName")?.Value;
				}
			}
		}

		public DateTime Modified
		{
			// A missing file does not throw here but gives a fixed earliest file time.
			get { return File.GetLastWriteTime(DataPath.Master); }
		}

		/// <summary>
		/// master.xml を開きます。無い場合はnullです。
		/// </summary>
		public Stream OpenStream()
		{
			return Exists ? File.OpenRead(DataPath.Master) : null;
		}
	}
}
