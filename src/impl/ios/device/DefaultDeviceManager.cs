/*
 * Keeps one entry per XML file in the device folder and stores the map and its times in a binary
 * file, so they persist between requests. UpdateAll brings the map in line with the folder and
 * saves only on change; CheckAll collects uniqueness values for all devices before checking any,
 * then records the time and saves.
 */
namespace jp.co.belnoria.impl.ios.device
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Runtime.Serialization.Formatters.Binary;
	using jp.co.belnoria.impl.ios.app;
	using jp.co.belnoria.ios.check;
	using jp.co.belnoria.ios.device;
	using jp.co.belnoria.ios.diff;

	/// <summary>
	/// デバイスの一覧を data\devices.dat に保存して、リクエストの間で引き継ぎます。
	/// </summary>
	public class DefaultDeviceManager : IDeviceManager
	{
		[Serializable]
		private class Store
		{
			public Dictionary<string, IDeviceInfo> Devices = new Dictionary<string, IDeviceInfo>();
			public DateTime LastUpdate;
			public DateTime LastCollation;
		}

		private Store _store = new Store();

		public DefaultDeviceManager()
		{
			if (File.Exists(DataPath.Devices))
			{
				using (Stream strm = File.OpenRead(DataPath.Devices))
				{
					_store = (Store)new BinaryFormatter().Deserialize(strm);
				}
			}
		}

		private void Save()
		{
			using (Stream strm = File.Create(DataPath.Devices))
			{
				new BinaryFormatter().Serialize(strm, _store);
			}
		}

		public void UpdateAll(bool reload)
		{
			// Creates the folder if it is missing, so listing it does not throw on a first run.
			Directory.CreateDirectory(DataPath.Device);
			bool changed = false;
			List<string> files = new List<string>();
			foreach (string file in Directory.GetFiles(DataPath.Device, "*.xml"))
			{
				string uuid = Path.GetFileNameWithoutExtension(file);
				files.Add(uuid);
				// A new file, or with reload one written after the last update, gets a fresh
				// DefaultDeviceInfo; other entries keep their stored object.
				if (!_store.Devices.ContainsKey(uuid) || (reload && File.GetLastWriteTime(file) > _store.LastUpdate))
				{
					_store.Devices[uuid] = new DefaultDeviceInfo(uuid);
					changed = true;
				}
			}
			// ToList copies the keys first, since removing from the dictionary while enumerating
			// it would throw.
			foreach (string uuid in _store.Devices.Keys.Except(files).ToList())
			{
				_store.Devices.Remove(uuid);
				changed = true;
			}
			if (changed)
			{
				// LastUpdate moves only on a change, so reload compares file times with the last
				// real change.
				_store.LastUpdate = DateTime.Now;
				Save();
			}
		}

		public IDeviceInfo Get(string id)
		{
			IDeviceInfo info;
			return _store.Devices.TryGetValue(id, out info) ? info : null;
		}

		public IEnumerable<IDeviceInfo> List()
		{
			return _store.Devices.Values;
		}

		public int CountDevice()
		{
			return _store.Devices.Count;
		}

		public void CheckAll(ICheckList list)
		{
			// 一意性の値を全デバイス分集めてから照合します
			UniqueChecker.Init();
			foreach (IDeviceInfo info in _store.Devices.Values)
			{
				info.CheckUnique();
			}
			foreach (IDeviceInfo info in _store.Devices.Values)
			{
				info.Check();
				if (list != null)
				{
					list.Check(info);
				}
			}
			_store.LastCollation = DateTime.Now;
			Save();
		}

		public DateTime LastUpdate
		{
			get { return _store.LastUpdate; }
		}

		public DateTime LastCollation
		{
			get { return _store.LastCollation; }
		}
	}
}
