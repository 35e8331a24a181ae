/*
 * Returns the current AppDomain's base directory as the program directory.
 */
namespace Util
{
	using System;

	public static class Application
	{
		/// <summary>
		/// プログラムディレクトリを返します。
		/// </summary>
		public static string GetProgramDirectory()
		{
			return AppDomain.CurrentDomain.BaseDirectory;
		}
	}
}
