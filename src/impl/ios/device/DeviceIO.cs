/*
 * Opens the device XML written for a UUID and computes the hex SHA-256 of a UUID.
 */
namespace jp.co.belnoria.impl.ios.device
{
	using System;
	using System.IO;
	using System.Security.Cryptography;
	using System.Text;
	using jp.co.belnoria.impl.ios.app;

	/// <summary>
	/// インスペクターが書き出したデバイスのファイルを読み込みます。
	/// </summary>
	public static class DeviceIO
	{
		/// <summary>
		/// data\device\&lt;uuid&gt;.xml を開きます。無い場合はnullです。
		/// </summary>
		public static Stream Read(string uuid)
		{
			string path = Path.Combine(DataPath.Device, uuid + ".xml");
			// The caller owns and must dispose the returned stream.
			return File.Exists(path) ? File.OpenRead(path) : null;
		}

		/// <summary>
		/// UUIDのSHA-256を16進で返します。
		/// </summary>
		public static string Hash(string uuid)
		{
			using (SHA256 sha = SHA256.Create())
			{
				// The UTF-8 bytes are hashed; removing BitConverter's dashes leaves 64 uppercase
				// hex digits.
				return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(uuid))).Replace("-", "");
			}
		}
	}
}
