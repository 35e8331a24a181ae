/*
 * Builds the HTML device table for the DeviceList tag and caches it in
 * htdocs\cache\DeviceList.html. Static stamps keep the device update time, collation time,
 * check-list date and master modification time from the last rebuild. When the cache file exists
 * and every stamp still matches, the cached HTML is returned as is. Otherwise each device, newest
 * registration first, is rendered through devicelist.xslt with two status icons and sort keys and
 * appended to a template. The result is then written back to the cache.
 */
namespace jp.co.belnoria.impl.ios.view.tag
{
	using System;
	using System.Collections.Generic;
	using jp.co.belnoria.ws;
	using System.IO;
	using System.Linq;
	using System.Security.AccessControl;
	using System.Text;
	using Util;
	using System.Reflection;
	using System.Web.UI;
	using jp.co.belnoria.ios.device;
	using jp.co.belnoria.ios.master;
	using System.Xml.XPath;
	using jp.co.belnoria.ios.Validation;
	using jp.co.belnoria.ios.check;
	using jp.co.belnoria.ws.server;

	[Module(Name = "DeviceList")]
	public class DeviceListHelper : jp.co.belnoria.ws.view.tag.ITagHelper
	{
		private const string ListFile = "htdocs\\cache\\DeviceList.html";
		/// <summary>
		/// The four stamps are static, so all instances and requests share them, and each is
		/// DateTime.MinValue until the first rebuild.
		/// </summary>
		static DateTime lastupdated;
		static DateTime lastcollation;
		static DateTime masterModified;
		static DateTime checklist;

		/// <summary>
		/// タグのサービスを実装します
		/// </summary>
		/// <param name="obj">RequestParserクラス</param>
		/// <returns>デバイス一覧</returns>
		object jp.co.belnoria.ws.view.tag.ITagHelper.Process(object obj)
		{
			DeviceManagerFactory devFactory = DeviceManagerFactory.newFactory();
			IDeviceManager dev = devFactory.newManager();
			dev.UpdateAll(true);

			MasterManagerFactory mastFactory = MasterManagerFactory.newFactory();
			IMasterManager mast = mastFactory.newManager();

			CheckerManagerFactory checklistFactory = CheckerManagerFactory.newFactory();
			ICheckerManager check = checklistFactory.newChecker();
			check.Load();

			string programDir = Util.Application.GetProgramDirectory();
			string listFile = Path.Combine(programDir, ListFile);
	
			if (File.Exists(listFile))
			{
				// With no master, the master stamp is not compared; with a master, its Modified
				// must equal masterModified from the last rebuild.
				if(!mast.Current.Exists || (mast.Current.Exists && masterModified == mast.Current.Modified))
				{
					if (lastupdated == dev.LastUpdate && lastcollation == dev.LastCollation && checklist == check.Date)
					{
						string html = File.ReadAllText(listFile);

						return html;
					}
				}
			}

			// count numbers rendered rows from 0 and advances only for devices whose stream opens,
			// so skipped devices leave no gaps.
			int count = 0;

			// The template is read relative to the current directory, while the cache path above
			// is built from the program directory.
			string template = File.ReadAllText(@".\htdocs\helper\DeviceList.html");
			StringBuilder strb = new StringBuilder();
			strb.Append(template);

			foreach (IDeviceInfo info in dev.List().OrderByDescending(n => n.Registered ))
			{
				using (Stream strm = info.OpenStream())
				{
					if (strm != null)
					{
						Dictionary<string, object> dicParam = new Dictionary<string, object>();
						dicParam.Add("uuid", info.UUID);
						dicParam.Add("count", count++);

						// The first icon is gray (sortkey 1) unless the device was checked against
						// the current master. A checked device stays gray if
						// Validator.ValidateHash rejects it, turns green (3) if matched, and turns
						// red (2) otherwise. Only green and red are links.
						string imageSrc = @"images/ball_gray.gif";
						int ballid = 1;
						bool islink = false;
						if (info.IsChecked)
						{
							if (!Validator.ValidateHash(info))
							{
								imageSrc = @"images/ball_gray.gif";
								ballid = 1;
								islink = false;
							}
							else if (info.IsMatched)
							{
								imageSrc = @"images/ball_green.png";
								ballid = 3;
								islink = true;
							}
							else
							{
								imageSrc = @"images/ball_red.png";
								ballid = 2;
								islink = true;
							}
						}
						dicParam.Add("ball", imageSrc);
						dicParam.Add("sortkey", ballid);
						dicParam.Add("islink", islink.ToString().ToLower());

						bool islink2 = false;
						string key = "";
						bool dup = false;
						bool inlist = true;
						// The second icon is shown only for checked devices while a check list
						// exists and is enabled. A null result means the device is not in the
						// list: red, sortkey2 4, inlist false. A non-empty duplicate entry gives
						// the red cube with that key (3), all true gives green (1), and anything
						// else gives red (2).
						if (info.IsChecked && check.Exists && check.IsEnabled)
						{
						    Dictionary<string, object> result = check.Current.Result(info);

							if (result != null)
							{
								key = result["key"].ToString();
								// A missing duplicate entry counts as empty, but the all entry is
								// cast straight to bool, so it must be present.
								result.TryGetValue("duplicate", out object dupkey);
								result.TryGetValue("all", out object allkey);
								if (!string.IsNullOrEmpty((string)dupkey))
								{
									imageSrc = @"images/cube_red.gif";
									islink2 = true;
									key = (string)dupkey;
									dup = true;
									inlist = true;
									ballid = 3;
								}
								else if ((bool)allkey)
								{
									imageSrc = @"images/ball_green.png";
									islink2 = true;
									inlist = true;
									ballid = 1;
								}
								else
								{
									ballid = 2;
									inlist = true;
									islink2 = true;
									imageSrc = @"images/ball_red.png";
								}
							}
							else
							{
								imageSrc = @"images/ball_red.png";
								islink2 = true;
								inlist = false;
								ballid = 4;
							}
							dicParam.Add("show", "true");
						}
						else
						{
							// When hidden, ball2 reuses the first icon's image while sortkey2 is
							// 1.
							dicParam.Add("show", "false");
							ballid = 1;
						}
						dicParam.Add("ball2", imageSrc);
						dicParam.Add("sortkey2", ballid);
						dicParam.Add("islink2", islink2.ToString().ToLower());
						dicParam.Add("key", key);
						dicParam.Add("duplicate", dup.ToString().ToLower());
						dicParam.Add("inlist", inlist.ToString().ToLower());
						string tr = Util.XML.XslTransformToString(strm, @".\xslt\devicelist.xslt", dicParam);

						// The XSLT output is appended as it is, so braces from device data stay
						// literal.
						strb.AppendLine(tr);
						strm.Close();
					}

				}

			}
			strb.Append("</table>");

			string html2 = strb.ToString();
			string cacheDir = Path.Combine(programDir, @"htdocs\cache");
			if (!Directory.Exists(cacheDir))
			{
				Directory.CreateDirectory(cacheDir);
			}
			File.WriteAllText(listFile, html2);

			// The stamps are recorded only once the cache is written, so a failed rendering is
			// not served from an older cache file.
			checklist = check.Date;
			lastupdated = dev.LastUpdate;
			lastcollation = dev.LastCollation;
			// masterModified is kept as it was when no master exists, which matches the cache test
			// skipping the master stamp in that case.
			if (mast.Current.Exists)
			{
				masterModified = mast.Current.Modified;
			}
			return html2;
		}
	}
}
