/*
 * Builds one master that uses each match rule and array check, writes three devices that pass or
 * fail them, has the server check all devices, and reads each device's exported CSV. xUnit creates
 * RuleFixture once and shares it with every test in RuleTests, so the server runs once and the
 * tests only search the stored lines. Each asserted line has the form key, device value, master
 * value or compare text, result, then the unique column.
 */
namespace jp.co.belnoria.tests
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using Xunit;

	/// <summary>
	/// マスターの各規則で照合し、ExportOne のCSVの行を読みます。
	/// </summary>
	public sealed class RuleFixture : IDisposable
	{
		/// <summary>
		/// Owned by the fixture and disposed once after all tests in the class have run.
		/// </summary>
		private readonly Server _server = new Server();
		/// <summary>
		/// Keyed by device uuid "a", "b" or "c"; each value holds every line of that device's
		/// exported CSV.
		/// </summary>
		public readonly Dictionary<string, string[]> Lines = new Dictionary<string, string[]>();

		public RuleFixture()
		{
			// 兄弟ノードのキーには ' を含む値も使います
			_server.Master("Rules",
				"<AppleID unique=\"true\">m@example.com</AppleID>" +
				"<ProductVersion rule=\"FullMatch\">17.1</ProductVersion>" +
				"<ModelNumber rule=\"FrontMatch\" compare=\"MQ\">MQ1</ModelNumber>" +
				"<SerialNumber rule=\"RearMatch\" compare=\"XYZ\">MXYZ</SerialNumber>" +
				"<BuildVersion rule=\"FullMatch\">21B</BuildVersion>" +
				"<AppleKeyboards check=\"ArrayCheck\"><string>en_US</string><string>emoji</string></AppleKeyboards>" +
				"<WebClips check=\"ArrayCheckOrder\"><string>clipA</string><string>clipB</string></WebClips>" +
				"<TripleClick check=\"TripleClickCheck\"><integer>1</integer><integer>5</integer></TripleClick>" +
				"<HomeScreen check=\"ContainerPosition\"><dict><Name rule=\"FullMatch\">Mail</Name></dict>" +
				"<dict><Name rule=\"RearMatch\" compare=\"ri\">Safari</Name></dict></HomeScreen>" +
				"<Accounts check=\"MatchWithSibling\"><dict><Type>Mail</Type><Address rule=\"FrontMatch\" compare=\"x@\" sibling=\"Type\">x@example.com</Address></dict>" +
				"<dict><Type>Cal'DAV</Type><Address rule=\"FullMatch\" sibling=\"Type\">cal@example.com</Address></dict></Accounts>" +
				"<Wifi check=\"MatchWithSibling2\"><dict><SSID>office</SSID><Security rule=\"FullMatch\" sibling=\"SSID\">WPA2</Security></dict>" +
				"<dict><SSID>guest's</SSID><Security rule=\"FullMatch\" sibling=\"SSID\">WPA2</Security></dict></Wifi>");
			// Device a fails most rules, and shares its AppleID with device b so that the unique
			// check fails for both.
			_server.Device("a", "DeviceA",
				"<ProductVersion>16.0</ProductVersion><ModelNumber>MQ12</ModelNumber><SerialNumber>ABC</SerialNumber>" +
				"<AppleKeyboards><string>en_US@hw=US;sw=QWERTY</string><string>de_DE</string></AppleKeyboards>" +
				"<WebClips><string>clipB</string><string>clipA</string><string>clipC</string></WebClips>" +
				"<TripleClick><integer>2</integer><integer>5</integer></TripleClick>" +
				"<HomeScreen><dict><Name>Mail</Name></dict></HomeScreen>" +
				"<Accounts><dict><Type>Mail</Type><Address>x@corp</Address></dict></Accounts>" +
				"<Wifi><dict><SSID>office</SSID><Security>WEP</Security></dict></Wifi>",
				"dup@example.com");
			_server.Device("b", "DeviceB",
				"<ProductVersion>17.1</ProductVersion><ModelNumber>XMQ</ModelNumber><SerialNumber>AXYZ</SerialNumber><BuildVersion>21B</BuildVersion>" +
				"<WebClips><string>clipA</string></WebClips>" +
				"<TripleClick><integer>1</integer></TripleClick>" +
				"<HomeScreen><dict><Name>Mail2</Name></dict><dict><Name>Atari</Name></dict></HomeScreen>" +
				"<Accounts><dict><Type>Cal'DAV</Type><Address>cal@example.com</Address></dict><dict><Type>Mail</Type><Address>y@corp</Address></dict></Accounts>" +
				"<Wifi><dict><SSID>guest's</SSID><Security>WPA2</Security></dict><dict><SSID>office</SSID><Security>WPA2</Security></dict></Wifi>",
				"dup@example.com");
			// Device c has no settings at all and is the only device with its AppleID.
			_server.Device("c", "DeviceC", "", "c@example.com");
			_server.Get("index.html");
			// Runs the comparison for every device file; the exports below read its results, so it
			// must come first.
			_server.Post("CheckAllDevs").EnsureSuccessStatusCode();
			foreach (string uuid in new[] { "a", "b", "c" })
			{
				// ExportOne returns the file name of the CSV it wrote under temp/ in the program
				// directory.
				string file = _server.Get("ExportOne?SelectedDevice=" + uuid);
				Lines[uuid] = File.ReadAllLines(_server.Dir + "temp/" + file);
			}
		}

		public void Dispose()
		{
			_server.Dispose();
		}
	}

	/// <summary>
	/// Takes the fixture's Lines directly, so all three tests see the same arrays.
	/// </summary>
	public class RuleTests : IClassFixture<RuleFixture>
	{
		private readonly Dictionary<string, string[]> _lines;

		public RuleTests(RuleFixture fixture)
		{
			_lines = fixture.Lines;
		}

		[Fact]
		public void LeafRulesAndUnique()
		{
			// FullMatch: device 16.0 against master 17.1 gives false, and 17.1 against 17.1 gives
			// true.
			Assert.Contains("ProductVersion,16.0,17.1,false,", _lines["a"]);
			Assert.Contains("ProductVersion,17.1,17.1,true,", _lines["b"]);
			// FrontMatch shows the compare text MQ rather than the master value: MQ12 starts with
			// MQ, XMQ does not.
			Assert.Contains("ModelNumber,MQ12,MQ,true,", _lines["a"]);
			Assert.Contains("ModelNumber,XMQ,MQ,false,", _lines["b"]);
			// RearMatch with XYZ: AXYZ ends with it and gives true; ABC gives false.
			Assert.Contains("SerialNumber,ABC,XYZ,false,", _lines["a"]);
			Assert.Contains("SerialNumber,AXYZ,XYZ,true,", _lines["b"]);
			// Device a has no BuildVersion, so the device column is empty and the result is short.
			Assert.Contains("BuildVersion,,21B,short,", _lines["a"]);
			// Unique leaves the middle columns empty; the shared address gives false on both a and
			// b, while c's gives true.
			Assert.Contains("AppleID,dup@example.com,,,false", _lines["a"]);
			Assert.Contains("AppleID,dup@example.com,,,false", _lines["b"]);
			Assert.Contains("AppleID,c@example.com,,,true", _lines["c"]);
		}

		[Fact]
		public void ArrayRules()
		{
			// ArrayCheck: 順序を問わず、キーボード名は正規化して比べます
			Assert.Contains("string,en_US@hw=US;sw=QWERTY,en_US@hw=US;sw=QWERTY,true,", _lines["a"]);
			// A device string missing from the master gives extra; a master string missing from
			// the device gives short, shown in its normalized form.
			Assert.Contains("string,de_DE,,extra,", _lines["a"]);
			Assert.Contains("string,,emoji@sw=Emoji,short,", _lines["a"]);
			// Device b has no AppleKeyboards at all, so one short line is written for the node,
			// its master column joining en_US and emoji.
			Assert.Contains("AppleKeyboards,,en_USemoji,short,", _lines["b"]);

			// ArrayCheckOrder: 位置ごとに比べ、余りは false
			Assert.Contains("string,clipB,clipA,false,", _lines["a"]);
			// Compared by position: clipB against clipA and clipA against clipB both give false
			// although both names are in both lists.
			Assert.Contains("string,clipA,clipB,false,", _lines["a"]);
			// A device string past the end of the master list gives false, not extra.
			Assert.Contains("string,clipC,,false,", _lines["a"]);
			Assert.Contains("string,clipA,clipA,true,", _lines["b"]);
			// A master string past the end of device b's list also gives false, not short.
			Assert.Contains("string,,clipB,false,", _lines["b"]);

			// TripleClickCheck: "5" を含む一覧は空として比べます
			Assert.Contains("TripleClick,,,true,", _lines["a"]);
			Assert.Contains("TripleClick,1,,false,", _lines["b"]);
		}

		[Fact]
		public void ContainerRules()
		{
			// ContainerPosition: 同じ位置のコンテナと比べ、デバイスに無い位置は false
			Assert.Contains("Name,Mail,Mail,true,", _lines["a"]);
			// Device a has one container, so the master's second position gives false with the
			// device column empty.
			Assert.Contains("Name,,ri,false,", _lines["a"]);
			Assert.Contains("Name,Mail2,Mail,false,", _lines["b"]);
			// Atari ends with the compare text ri and gives true, while Mail2 against Mail under
			// FullMatch gives false.
			Assert.Contains("Name,Atari,ri,true,", _lines["b"]);

			// MatchWithSibling: キーと値で探し、見つからない条件は short
			Assert.Contains("Address,x@corp,x@,true,", _lines["a"]);
			Assert.Contains("Address,,cal@example.com,short,", _lines["a"]);
			Assert.Contains("Address,cal@example.com,cal@example.com,true,", _lines["b"]);
			// Device b has a Mail entry, but y@corp does not start with x@, so no entry matches
			// key and value and the result is short.
			Assert.Contains("Address,,x@,short,", _lines["b"]);

			// MatchWithSibling2: キーで探してから値を比べます
			Assert.Contains("Security,WEP,WPA2,false,", _lines["a"]);
			Assert.Contains("Security,,WPA2,short,", _lines["a"]);
			// Device b has both SSIDs in the opposite order, including the one with an apostrophe,
			// so neither condition is short.
			Assert.DoesNotContain("Security,,WPA2,short,", _lines["b"]);
			Assert.Contains("Security,WPA2,WPA2,true,", _lines["b"]);
		}
	}
}
