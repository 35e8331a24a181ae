/*
 * Treats condition tuples as equal when their first item is equal, so Distinct or Except over them
 * keeps one per item name.
 */
namespace jp.co.belnoria.ios.diff
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// 比較条件の項目を名前（Item1）だけで比べます。
	/// </summary>
	public class MasterComparer : IEqualityComparer<Tuple<string, string, string, string>>
	{
		public bool Equals(Tuple<string, string, string, string> x, Tuple<string, string, string, string> y)
		{
			return x.Item1 == y.Item1;
		}

		public int GetHashCode(Tuple<string, string, string, string> obj)
		{
			return obj.Item1.GetHashCode();
		}
	}
}
