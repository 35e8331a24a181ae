namespace jp.co.belnoria.ios.check
{
	using System.Collections.Generic;
	using jp.co.belnoria.ios.device;

	/// <summary>
	/// チェックリストインタフェース
	/// </summary>
	public interface ICheckList
	{
		/// <summary>
		/// デバイスをチェックリストと照合します。
		/// </summary>
		void Check(IDeviceInfo info);

		/// <summary>
		/// 照合結果（key、duplicate、all）を返します。リストに無い場合はnullです。
		/// </summary>
		Dictionary<string, object> Result(IDeviceInfo info);
	}
}
