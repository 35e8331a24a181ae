/*
 * Exposes the current master, a hash of its file bytes, and restoring a named backup over it.
 */
namespace jp.co.belnoria.impl.ios.master
{
	using System;
	using System.IO;
	using System.Security.Cryptography;
	using jp.co.belnoria.impl.ios.app;
	using jp.co.belnoria.ios.master;

	/// <summary>
	/// data\master\master.xml を現在のマスターとして管理します。
	/// </summary>
	public class DefaultMasterManager : IMasterManager
	{
		private IMasterInfo _current = new DefaultMasterInfo();

		public IMasterInfo Current
		{
			get { return _current; }
		}

		/// <summary>
		/// master.xml のSHA-256を16進で返します。
		/// </summary>
		public string Hash
		{
			get
			{
				if (!_current.Exists)
				{
					return null;
				}
				using (SHA256 sha = SHA256.Create())
				{
					// Any change to the file's bytes changes this 64-digit uppercase hex value.
					return BitConverter.ToString(sha.ComputeHash(File.ReadAllBytes(DataPath.Master))).Replace("-", "");
				}
			}
		}

		/// <summary>
		/// backup\&lt;name&gt;.xml を master.xml に上書きします。バックアップが無い場合は何もしません。
		/// </summary>
		public void Restore(string name)
		{
			// For name "old" this is backup\old.xml under the master data folder.
			string backup = Path.Combine(DataPath.MasterBackup, name + ".xml");
			if (File.Exists(backup))
			{
				// The third argument lets the copy overwrite an existing master.xml.
				File.Copy(backup, DataPath.Master, true);
			}
		}
	}
}
