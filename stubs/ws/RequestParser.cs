// Stand-in for the maker's web server framework (jp.co.belnoria.ws), which is not to be had:
// only the members that the project's files call.
namespace jp.co.belnoria.ws
{
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.IO;
	using System.Linq;
	using System.Net;
	using System.Web;

	/// <summary>
	/// クエリ文字列とURLエンコードされたフォームの値を読み取ります。
	/// </summary>
	public class RequestParser
	{
		private List<KeyValuePair<string, string>> _parameter = new List<KeyValuePair<string, string>>();

		public RequestParser(HttpListenerRequest request)
		{
			Add(HttpUtility.ParseQueryString(request.Url.Query));
			if (request.HasEntityBody && (request.ContentType ?? "").StartsWith("application/x-www-form-urlencoded"))
			{
				using (StreamReader reader = new StreamReader(request.InputStream, request.ContentEncoding))
				{
					Add(HttpUtility.ParseQueryString(reader.ReadToEnd()));
				}
			}
		}

		private void Add(NameValueCollection values)
		{
			foreach (string key in values.AllKeys.Where(n => n != null))
			{
				foreach (string value in values.GetValues(key))
				{
					_parameter.Add(new KeyValuePair<string, string>(key, value));
				}
			}
		}

		/// <summary>
		/// パラメータの一覧
		/// </summary>
		public IEnumerable<KeyValuePair<string, string>> Parameter
		{
			get { return _parameter; }
		}

		/// <summary>
		/// パラメータの値を返します。無い場合はnullです。
		/// </summary>
		public string GetParameter(string name)
		{
			return _parameter.FirstOrDefault(n => n.Key == name).Value;
		}
	}
}
