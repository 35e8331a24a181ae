/*
 * Collects, per element name, every value added from devices, in a static table guarded by a
 * reader-writer lock. Check uses it to tell whether a value occurs at most once. Init replaces the
 * table, Add records the next node's value, and Check answers for the next node of its device
 * iterator.
 */
namespace jp.co.belnoria.ios.diff
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading;
	using System.Xml.XPath;

	public class UniqueChecker
	{
		private static Dictionary<string, List<string>> values = new Dictionary<string, List<string>>();
		private static ReaderWriterLockSlim locker = new ReaderWriterLockSlim();
		
		/// <summary>
		/// UniqueCheckを初期化します。
		/// </summary>
		public static void Init()
		{

			try
			{
				locker.EnterWriteLock();
				values = new Dictionary<string, List<string>>();
			}
			finally
			{
				locker.ExitWriteLock();
			}
		}

		public static void Add(XPathNodeIterator device)
		{
			// Both Add and Check advance the iterator before reading Current, so they use the node
			// after the iterator's current position.
			device.MoveNext();

			XPathNavigator deviceNav = device.Current;
			string name = deviceNav.LocalName;
			try
			{
				locker.EnterWriteLock();
				List<string> list = null;
				if (values.TryGetValue(name, out list))
				{
					list.Add(deviceNav.Value);
				}
				else
				{
					list = new List<string>();
					list.Add(deviceNav.Value);
					values.Add(name, list);
				}
			}
			finally
			{
				locker.ExitWriteLock();
			}
		}

		public static bool Check(XPathNodeIterator master, XPathNodeIterator device)
		{
			device.MoveNext();

			XPathNavigator deviceNav = device.Current;
			string name = deviceNav.LocalName;

			string val = deviceNav.Value;
			try
			{
				locker.EnterReadLock();
				List<string> list = null;
				if (values.TryGetValue(name, out list))
				{
					// Returns true when the value was added zero or one time and false from two
					// up; for example, the same value added by two devices counts 2 and fails.
					return list.Where(n => n == val).Count() <= 1;
				}
				return true;
			}
			finally
			{
				locker.ExitReadLock();
			}
		}
	}
}
