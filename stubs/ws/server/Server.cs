// Stand-in for the maker's web server framework (jp.co.belnoria.ws), which is not to be had:
// a plain HttpListener host for the project's actions, tag helpers and pages.
namespace jp.co.belnoria.ws.server
{
	using System;
	using System.IO;
	using System.Net;
	using System.Text;
	using System.Text.RegularExpressions;
	using System.Web;
	using jp.co.belnoria.ws.controller;
	using jp.co.belnoria.ws.view.tag;

	/// <summary>
	/// http://127.0.0.1:&lt;port&gt;/ で待ち受けます。アクション名のパスはそのアクションを実行し、
	/// それ以外は htdocs のファイルを返します。htmlファイルの &lt;ws:Name/&gt; はタグヘルパーの結果に置き換えます。
	/// </summary>
	public static class Server
	{
		public static void Main(string[] args)
		{
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + (args.Length > 0 ? args[0] : "8080") + "/");
			listener.Start();
			PluginManager<HttpAction>.FindPlugins(false);
			PluginManager<ITagHelper>.FindPlugins(false);
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				try
				{
					Proceed(context);
				}
				catch (Exception e)
				{
					Console.Error.WriteLine(e);
					try
					{
						context.Response.StatusCode = 500;
					}
					catch (InvalidOperationException)
					{
					}
				}
				finally
				{
					context.Response.Close();
				}
			}
		}

		private static void Proceed(HttpListenerContext context)
		{
			RequestParser request = new RequestParser(context.Request);
			HttpListenerResponse response = context.Response;
			string name = Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/');

			HttpAction action = name.Length > 0 ? PluginManager<HttpAction>.GetInstance(name) : null;
			if (action != null)
			{
				action.Proceed(request, context.User, response);
				return;
			}

			string path = Path.Combine(@".\htdocs", name.Length > 0 ? name : "index.html");
			if (!File.Exists(path))
			{
				response.StatusCode = 404;
				return;
			}
			response.ContentType = MimeMapping.GetMimeMapping(path);
			byte[] body = File.ReadAllBytes(path);
			if (path.EndsWith(".html"))
			{
				string html = Regex.Replace(Encoding.UTF8.GetString(body), @"<ws:(\w+)\s*/>", m =>
				{
					ITagHelper helper = PluginManager<ITagHelper>.GetInstance(m.Groups[1].Value);
					return helper == null ? m.Value : Convert.ToString(helper.Process(request));
				});
				response.ContentType += "; charset=utf-8";
				body = Encoding.UTF8.GetBytes(html);
			}
			response.OutputStream.Write(body, 0, body.Length);
		}
	}
}
