// Stand-in for the maker's web server framework (jp.co.belnoria.ws), which is not to be had:
// only the members that the project's files call.
namespace jp.co.belnoria.ws
{
	using System;

	/// <summary>
	/// プラグインとして登録するクラスの名前を指定します。
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class ModuleAttribute : Attribute
	{
		/// <summary>
		/// モジュール名（アクションのパス、タグ名、ファクトリー名）
		/// </summary>
		public string Name { get; set; }
	}
}
