/*
 * Compares device XML with the current master through an XSLT, and feeds UniqueChecker the device
 * values of master items marked unique. Each call reloads the master through the master manager
 * factory.
 */
namespace jp.co.belnoria.ios.diff
{
	using System.IO;
	using System.Text;
	using System.Xml.XPath;
	using System.Xml.Xsl;
	using jp.co.belnoria.ios.master;

	/// <summary>
	/// デバイスを現在のマスターと照合します。
	/// </summary>
	public class DiffManager
	{
		/// <summary>
		/// xslt\diff.xslt でデバイスをマスターと照合し、結果を返します。
		/// マスターはパラメータ master、Diff と UniqueChecker は拡張オブジェクトとして渡します。
		/// </summary>
		public static MemoryStream Compare(Stream device)
		{
			XsltArgumentList args = new XsltArgumentList();
			// Passed as a navigator so the stylesheet reads the master as a node-set.
			args.AddParam("master", "", OpenMaster());
			args.AddExtensionObject("urn:diff", new Diff());
			args.AddExtensionObject("urn:unique", new UniqueChecker());

			XslCompiledTransform xslt = new XslCompiledTransform();
			// A relative path, resolved from the working directory rather than the program
			// directory.
			xslt.Load(@".\xslt\diff.xslt");
			MemoryStream output = new MemoryStream();
			xslt.Transform(new XPathDocument(device), args, output);
			// The position is left at the end; readers must rewind.
			return output;
		}

		/// <summary>
		/// マスターで unique="true" の項目について、デバイスの値を UniqueChecker に加えます。
		/// </summary>
		public static void Unique(Stream device)
		{
			XPathNavigator deviceNav = new XPathDocument(device).CreateNavigator();
			foreach (XPathNavigator leaf in OpenMaster().Select("/Root/*[@unique='true']"))
			{
				// Item names map by path: master item ProductVersion selects /Root/ProductVersion
				// in the device.
				XPathNodeIterator value = deviceNav.Select("/Root/" + leaf.Name);
				if (value.Count > 0)
				{
					UniqueChecker.Add(value);
				}
			}
		}

		/// <summary>
		/// 現在のマスターを読み込みます。無い場合は空の &lt;Root/&gt; です。
		/// </summary>
		private static XPathNavigator OpenMaster()
		{
			IMasterManager manager = MasterManagerFactory.newFactory().newManager();
			using (Stream strm = manager.Current.OpenStream() ?? new MemoryStream(Encoding.UTF8.GetBytes("<Root/>")))
			{
				return new XPathDocument(strm).CreateNavigator();
			}
		}
	}
}
