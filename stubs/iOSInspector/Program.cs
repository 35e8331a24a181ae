// Stand-in for iOSInspector.exe, which reads the connected iOS devices: it runs until it is ended
// and does nothing else.
namespace jp.co.belnoria.inspector
{
	using System.Threading;

	public static class Program
	{
		public static void Main()
		{
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
