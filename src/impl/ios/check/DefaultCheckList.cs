/*
 * Matches devices against a CSV checklist and stores each outcome by UUID in a results dictionary
 * that the caller supplies and keeps. Check picks the row by its first column, compares all
 * columns and cross-links devices that share a row; Result reads the same dictionary back.
 */
namespace jp.co.belnoria.impl.ios.check
{
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Text;
	using jp.co.belnoria.ios.check;
	using jp.co.belnoria.ios.device;

	/// <summary>
	/// チェックリスト（UTF-8のCSV）。先頭行は IDeviceInfo.Value のキー、以降は想定するデバイスごとの行で、
	/// 先頭の列がデバイスを探すキーです。
	/// </summary>
	public class DefaultCheckList : ICheckList
	{
		private string[] _header = new string[0];
		private List<string[]> _rows = new List<string[]>();
		private Dictionary<string, Dictionary<string, object>> _results;

		public DefaultCheckList(string path, Dictionary<string, Dictionary<string, object>> results)
		{
			_results = results;
			if (File.Exists(path))
			{
				List<string[]> lines = File.ReadAllLines(path, Encoding.UTF8).Where(n => n.Length > 0).Select(n => n.Split(',')).ToList();
				_header = lines.First();
				_rows = lines.Skip(1).ToList();
			}
		}

		/// <summary>
		/// 先頭の列がデバイスの値と等しい行を探します。無い場合の結果はnullです。
		/// 同じ行に照合済みの別のデバイスがあれば、両方の duplicate に相手の名前を入れます。
		/// </summary>
		public void Check(IDeviceInfo info)
		{
			// With no header nothing can match, so every device is recorded as null.
			string[] row = _header.Length == 0 ? null : _rows.FirstOrDefault(n => n[0] == (string)info.Value(_header[0]));
			if (row == null)
			{
				_results[info.UUID] = null;
				return;
			}

			bool all = true;
			for (int i = 0; i < _header.Length; i++)
			{
				// A row shorter than the header fails on the missing columns.
				if (i >= row.Length || row[i] != (string)info.Value(_header[i]))
				{
					all = false;
				}
			}
			Dictionary<string, object> result = new Dictionary<string, object>();
			result.Add("key", row[0]);
			result.Add("name", info.Name);
			result.Add("duplicate", "");
			result.Add("all", all);

			// With a third device on the same row, both earlier ones get the third's name and the
			// third gets one of theirs.
			foreach (KeyValuePair<string, Dictionary<string, object>> other in _results)
			{
				if (other.Key != info.UUID && other.Value != null && (string)other.Value["key"] == row[0])
				{
					result["duplicate"] = other.Value["name"];
					other.Value["duplicate"] = info.Name;
				}
			}
			_results[info.UUID] = result;
		}

		public Dictionary<string, object> Result(IDeviceInfo info)
		{
			Dictionary<string, object> result;
			return _results.TryGetValue(info.UUID, out result) ? result : null;
		}
	}
}
