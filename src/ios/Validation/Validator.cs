/*
 * Tells whether a device's stored hash equals the SHA-256 recomputed from its UUID by DeviceIO.
 */
namespace jp.co.belnoria.ios.Validation
{
	using jp.co.belnoria.impl.ios.device;
	using jp.co.belnoria.ios.device;

	public static class Validator
	{
		/// <summary>
		/// デバイス情報のハッシュがUUIDから求めたものと一致するか確かめます。
		/// </summary>
		public static bool ValidateHash(IDeviceInfo info)
		{
			return info.Hash == DeviceIO.Hash(info.UUID);
		}
	}
}
