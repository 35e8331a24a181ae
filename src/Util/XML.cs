/*
 * Runs an XSLT file over an XML stream with optional parameters and returns the result as text.
 */
namespace Util
{
	using System.Collections.Generic;
	using System.IO;
	using System.Xml;
	using System.Xml.XPath;
	using System.Xml.Xsl;

	public static class XML
	{
		/// <summary>
		/// XSLTで変換した結果を文字列で返します（XML宣言なし）。
		/// </summary>
		/// <param name="xml">変換するXML</param>
		/// <param name="xsltPath">XSLTのパス</param>
		/// <param name="param">XSLTのパラメータ</param>
		public static string XslTransformToString(Stream xml, string xsltPath, Dictionary<string, object> param = null)
		{
			XslCompiledTransform xslt = new XslCompiledTransform();
			xslt.Load(xsltPath);

			XsltArgumentList args = new XsltArgumentList();
			if (param != null)
			{
				foreach (KeyValuePair<string, object> pair in param)
				{
					// An empty namespace URI matches unqualified xsl:param names in the
					// stylesheet.
					args.AddParam(pair.Key, "", pair.Value);
				}
			}

			// The stylesheet's output settings are read-only, so a clone is changed instead.
			XmlWriterSettings settings = xslt.OutputSettings.Clone();
			settings.OmitXmlDeclaration = true;
			StringWriter output = new StringWriter();
			using (XmlWriter writer = XmlWriter.Create(output, settings))
			{
				xslt.Transform(new XPathDocument(xml), args, writer);
			}
			// Disposing the writer above flushed it, so the text is complete here.
			return output.ToString();
		}
	}
}
