// Stand-in for the maker's web server framework (jp.co.belnoria.ws), which is not to be had:
// only the members that the project's files call.
namespace jp.co.belnoria.ws
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Reflection;

	/// <summary>
	/// プログラムディレクトリのアセンブリから、Module属性の付いたTの実装クラスを探します。
	/// </summary>
	public static class PluginManager<T> where T : class
	{
		private static List<Type> _types;

		/// <summary>
		/// プラグインを一度だけ探します。reloadがtrueの場合は探し直します。
		/// </summary>
		public static void FindPlugins(bool reload)
		{
			if (_types != null && !reload)
			{
				return;
			}
			List<Type> types = new List<Type>();
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			foreach (string file in Directory.GetFiles(dir, "*.dll").Concat(Directory.GetFiles(dir, "*.exe")))
			{
				Type[] found;
				try
				{
					found = Assembly.LoadFrom(file).GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					found = e.Types.Where(n => n != null).ToArray();
				}
				catch (BadImageFormatException)
				{
					continue;
				}
				types.AddRange(found.Where(n => !n.IsAbstract && typeof(T).IsAssignableFrom(n) && n.IsDefined(typeof(ModuleAttribute), false)));
			}
			_types = types;
		}

		/// <summary>
		/// 指定した名前のモジュールのインスタンスを返します。nameがnullの場合は最初に見つかったもの、無い場合はnullです。
		/// </summary>
		public static T GetInstance(string name)
		{
			Type type = _types.FirstOrDefault(n => name == null || n.GetCustomAttribute<ModuleAttribute>().Name == name);
			return type == null ? null : (T)Activator.CreateInstance(type);
		}
	}
}
