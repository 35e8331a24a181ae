/*
 * Names the temp folder inside the program directory, joining the two with Path.Combine.
 */
namespace Util
{
	using System.IO;

	public static class FileUtil
	{
		/// <summary>
		/// プログラムディレクトリ内の一時フォルダのパスを返します（末尾の区切り文字なし）。
		/// </summary>
		public static string GetTempPath()
		{
			return Path.Combine(Application.GetProgramDirectory(), "temp");
		}
	}
}
