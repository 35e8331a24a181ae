/*
 * Exports one device's comparison with the current master as a CSV file in the temp directory and
 * answers with that file's name. The device named by SelectedDevice is read and compared by
 * DiffManager. The result is transformed by deviceCSV.xslt with header values such as the master
 * name, device name and unmatched count. The full path stays in FileName after Proceed runs, while
 * only the bare file name is written to the response body.
 */
namespace jp.co.belnoria.impl.ios
{
	using System;
	using jp.co.belnoria.ios.device;
	using jp.co.belnoria.ios.master;
	using jp.co.belnoria.ws;
	using jp.co.belnoria.ws.controller;
	using Util;
	using System.IO;
	using System.Net;
	using System.Security.Principal;
	using System.Text;
	using System.Collections.Generic;
	using jp.co.belnoria.ios.diff;

	[Module(Name = "ExportOne")]
	public class ExportOneAction : HttpAction, IExportAction
	{
		private string _path = null;

		public string FileName
		{
			get { return _path; }
		}

		/// <summary>
		/// アクセスの処理を実装します。
		/// </summary>
		/// <param name="request">リクエスト</param>
		/// <param name="user">Webサーバにアクセスしているユーザの情報</param>
		/// <param name="response">レスポンス</param>
		void HttpAction.Proceed(RequestParser request, IPrincipal user, HttpListenerResponse response)
		{
			DateTime now = DateTime.Now;
			// The suffix has one-second resolution, so two exports of the same device within one
			// second get the same name, and the later WriteAllText overwrites the earlier file.
			string dt = now.ToString("_yyyyMMdd_HHmmss");
			string tmpdir = Util.FileUtil.GetTempPath();

			Directory.CreateDirectory(tmpdir);

			response.ContentType = "application/x-iosinspector-filename";

			MasterManagerFactory mastFactory = MasterManagerFactory.newFactory();
			IMasterManager mast = mastFactory.newManager();
			IMasterInfo info = mast.Current;

			DeviceManagerFactory devFactory = DeviceManagerFactory.newFactory();
			IDeviceManager dev = devFactory.newManager();
			dev.UpdateAll(false);

			string id = request.GetParameter("SelectedDevice");
			IDeviceInfo di = dev.Get(id);

			// ヘッダレコードとして、
			// デバイス名、端末内フォルダ数、端末内ファイル数、端末内追加ファイル数、一致ファイル数、不一致ファイル数等を出力。
			// 形式 .csv
			using (Stream strmDev = di.OpenStream())
			using (MemoryStream outDev = DiffManager.Compare(strmDev))
			{
				// Rewinds so the stylesheet transform reads the comparison result from its start.
				outDev.Position = 0;
				Dictionary<string, object> dicParam = new Dictionary<string, object>();
				dicParam.Add("outputdate", now.ToString("F"));
				dicParam.Add("mastername", info.Name);
				dicParam.Add("devicename", di.Name);
				dicParam.Add("modified", info.Modified.ToString("F"));
				dicParam.Add("created", di.Registered.ToString("F"));
				dicParam.Add("count", di.UnMatchCount);

				string csvText = Util.XML.XslTransformToString(outDev, @".\xslt\deviceCSV.xslt", dicParam);
				strmDev.Close();
				outDev.Close();

				string csvPath = tmpdir + @"\" + di.Name + dt + ".csv";
				File.WriteAllText(csvPath, csvText, Encoding.UTF8);

				// FileName returns this full path; it stays null until an export reaches this
				// point.
				_path = csvPath;

				// ファイル名を文字列でヘッダに詰める
				response.ContentEncoding = Encoding.UTF8;
				string file = di.Name + dt + ".csv";
				byte[] fileArray = Encoding.UTF8.GetBytes(file);
				response.OutputStream.Write(fileArray, 0, fileArray.Length);
			}
		}
	}
}
