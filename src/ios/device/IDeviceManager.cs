/*
 * Declares the contract for keeping a set of devices in step with their files and looking them up
 * by id. Collation against the master and, when given, a checklist runs through CheckAll for every
 * device together.
 */
namespace jp.co.belnoria.ios.device
{
	using System;
	using System.Collections.Generic;
	using jp.co.belnoria.ios.check;

	/// <summary>
	/// デバイス管理インタフェース
	/// </summary>
	public interface IDeviceManager
	{
		/// <summary>
		/// デバイスのファイルと一覧を合わせます。reloadがtrueの場合は、前回から更新されたファイルを読み直します。
		/// </summary>
		void UpdateAll(bool reload);

		/// <summary>
		/// デバイスを返します。無い場合はnullです。
		/// </summary>
		IDeviceInfo Get(string id);

		IEnumerable<IDeviceInfo> List();

		int CountDevice();

		/// <summary>
		/// 全てのデバイスをマスターと、listがnullでなければチェックリストとも照合します。
		/// </summary>
		void CheckAll(ICheckList list);

		DateTime LastUpdate { get; }

		DateTime LastCollation { get; }
	}
}
