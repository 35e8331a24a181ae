/*
 * Describes a master: whether it exists, its name, last change and contents.
 */
namespace jp.co.belnoria.ios.master
{
	using System;
	using System.IO;

	/// <summary>
	/// マスター情報インタフェース
	/// </summary>
	public interface IMasterInfo
	{
		bool Exists { get; }
		string Name { get; }
		DateTime Modified { get; }
		Stream OpenStream();
	}
}
