/*
 * Holds one device's data, read from its stored XML by UUID, plus the result of comparing it with
 * the master. The constructor reads the name, registration date, tag, AppleID, phone number and
 * IMEI from children of Root, and records the device hash. Check compares the device via
 * DiffManager, counts unmatched nodes and remembers the master hash it used. IsChecked is true
 * only while that hash equals the current master's.
 */
namespace jp.co.belnoria.ios.device
{
	using jp.co.belnoria.ios.diff;
	using jp.co.belnoria.ios.master;
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Xml.XPath;
	using jp.co.belnoria.impl.ios.device;
	using jp.co.belnoria.impl.ios.app;
	using jp.co.belnoria.ws.server;

	[Serializable]
	public class DefaultDeviceInfo : IDeviceInfo
	{
		private string _uuid;
		private bool _match;
		private string _name;
		private DateTime _registered;
		private int _unmatch;
		private string _hash = null;
		private string _master = null;
		private string _tag;
		private Dictionary<string, object> _values;

		public DefaultDeviceInfo(string uuid)
		{
			_uuid = uuid;
			_match = false;
			_values = new Dictionary<string, object>();
			GetInfo();
		}

		private void GetInfo()
		{
			// Each field is read by going back to the root, then to Root, then to the named child.
			// If that child is missing, MoveToChild returns false and leaves the navigator on
			// Root, so the value read is all text under Root.
			using (Stream strm = ((IDeviceInfo)this).OpenStream())
			{
				// XPathのインスタンスを生成します。
				XPathDocument xpath = new XPathDocument(strm);

				// 生成したインスタンスからXPathNavigatorのインスタンスを生成します。
				XPathNavigator navigator = xpath.CreateNavigator();

				// ルートノードまで移動します
				navigator.MoveToRoot();

				// "Root"の子ノードまで移動します
				navigator.MoveToChild("Root", "");

				// "DeviceName"の子ノードまで移動します
				navigator.MoveToChild("DeviceName", "");

				// 移動したノードの値を取得します。
				_name = navigator.Value;

				// "Date"の子ノードまで移動します
				navigator.MoveToRoot();
				navigator.MoveToChild("Root", "");
				// Date is parsed with the current culture; text that does not parse leaves
				// _registered at DateTime.MinValue.
				navigator.MoveToChild("Date", "");

				// 移動したノードの値を取得します。
				string dtstr = navigator.Value;

				// 移動したノードの値をDateTimeにキャストして取得します。
				DateTime.TryParse(dtstr, out _registered);

				// "Tag"の子ノードまで移動します
				navigator.MoveToRoot();
				navigator.MoveToChild("Root", "");
				navigator.MoveToChild("Tag", "");

				// 移動したノードの値を取得します。
				_tag = navigator.Value;

				// "AppleID"の子ノードまで移動します
				navigator.MoveToRoot();
				navigator.MoveToChild("Root", "");
				navigator.MoveToChild("AppleID", "");
				// The _values keys are what Value(name) expects, and PhoneNumber is stored under
				// Tel rather than its element name.
				_values.Add("AppleID", navigator.Value);

				// "PhoneNumber"の子ノードまで移動します
				navigator.MoveToRoot();
				navigator.MoveToChild("Root", "");
				navigator.MoveToChild("PhoneNumber", "");
				_values.Add("Tel", navigator.Value);

				// "IMEI"の子ノードまで移動します
				navigator.MoveToRoot();
				navigator.MoveToChild("Root", "");
				navigator.MoveToChild("IMEI", "");
				_values.Add("IMEI", navigator.Value);
			}
			// _hash is computed once, at construction, from the UUID.
			_hash = DeviceIO.Hash(_uuid);
		}

		/// <summary>
		/// UUIDの取得
		/// </summary>
		string IDeviceInfo.UUID
		{
			get { return _uuid; }
		}

		string IDeviceInfo.Tag
		{
			get { return _tag; }
		}

		bool IDeviceInfo.IsMatched
		{
			get { return _match; }
		}

		string IDeviceInfo.Name
		{
			get { return _name; }
		}

		DateTime IDeviceInfo.Registered
		{
			get { return _registered; }
		}

		Stream IDeviceInfo.OpenStream()
		{
			return DeviceIO.Read(_uuid);
		}

		void IDeviceInfo.CheckUnique()
		{
			Stream device = ((IDeviceInfo)this).OpenStream();
			if (device != null)
			{
				DiffManager.Unique(device);
				device.Close();
			}
		}

		/// <summary>
		/// 照合する
		/// </summary>
		void IDeviceInfo.Check()
		{
			Stream device = ((IDeviceInfo)this).OpenStream();
			// The comparison output is rewound and parsed. Every element marked match false, short
			// or extra, or unique false, counts as one unmatched node.
			MemoryStream output = DiffManager.Compare(device);
			device.Close();
			output.Position = 0;

			// マスターの読み込み
			// XPathのインスタンスを生成します。
			XPathDocument xpath = new XPathDocument(output);

			// 生成したインスタンスからXPathNavigatorのインスタンスを生成します。
			XPathNavigator navigator = xpath.CreateNavigator();

			string xpathCount = "descendant::*[@match='false' or @unique='false' or @match='short' or @match='extra']";

			XPathNodeIterator unmatchedNodes = (XPathNodeIterator)navigator.Evaluate(xpathCount);

			_unmatch = unmatchedNodes.Count;
			// Zero unmatched nodes sets _match true; any other count, say 3, sets it false and
			// UnMatchCount reads 3.
			if (_unmatch > 0)
			{
				_match = false;
			}
			else
			{
				_match = true;
			}

			MasterManagerFactory factory = MasterManagerFactory.newFactory();
			IMasterManager manager = factory.newManager();
			// The master hash is stored so that IsChecked can tell whether this result still
			// belongs to the current master.
			_master = manager.Hash;

			output.Close();
		}

		bool IDeviceInfo.IsChecked
		{
			get
			{
				MasterManagerFactory factory = MasterManagerFactory.newFactory();
				IMasterManager manager = factory.newManager();
				// Without a current master a device never counts as checked; with one, only a
				// device last checked against the same hash does, and before any Check _master is
				// null.
				if (manager.Current.Exists)
				{
					if (manager.Hash == _master)
					{
						return true;
					}
				}
				else
				{
					return false;
				}
				return false;
			}
		}

		int IDeviceInfo.UnMatchCount
		{
			get { return _unmatch; }
		}

		string IDeviceInfo.Hash
		{
			get { return _hash; }
		}

		string IDeviceInfo.MasterHash
		{
			get { return _master; }
		}

		object IDeviceInfo.Value(string name)
		{
			// Unknown names return null rather than throwing.
			if (_values.ContainsKey(name))
			{
				return _values[name];
			}
			return null;
		}
	}
}
