/*
 * Describes one device: identity, stored XML, the outcome of comparing it with a master, hashes
 * for validation, and values looked up by item name.
 */
namespace jp.co.belnoria.ios.device
{
	using System;
	using System.IO;

	/// <summary>
	/// デバイス情報インタフェース
	/// </summary>
	public interface IDeviceInfo
	{
		string UUID { get; }
		string Tag { get; }
		bool IsMatched { get; }
		string Name { get; }
		DateTime Registered { get; }
		Stream OpenStream();
		void CheckUnique();
		void Check();
		bool IsChecked { get; }
		int UnMatchCount { get; }
		string Hash { get; }
		string MasterHash { get; }
		object Value(string name);
	}
}
