/*
 * Tests the device count, the device selector, the master page and backup restore, all starting
 * from two devices and a master whose ProductVersion has a FullMatch rule and whose ModelNumber
 * has none.
 */
namespace jp.co.belnoria.tests
{
	using System.IO;
	using Xunit;

	public class DeviceTests
	{
		private static Server TwoDevicesAndMaster()
		{
			Server server = new Server();
			server.Device("d1", "iPhone1", "<ProductVersion>17.1</ProductVersion>");
			server.Device("d2", "iPhone2", "<ProductVersion>16.0</ProductVersion>");
			server.Master("Master1", "<ProductVersion rule=\"FullMatch\">17.1</ProductVersion><ModelNumber>MQ</ModelNumber>");
			return server;
		}

		[Fact]
		public void DeviceCountFollowsAddedAndRemovedDeviceFiles()
		{
			using (Server server = TwoDevicesAndMaster())
			{
				Assert.Contains("登録デバイス数: 2<", server.Get("index.html"));

				// 波括弧を含む名前も一覧に出ます
				server.Device("d3", "iPhone{3}");
				Assert.Contains("登録デバイス数: 3<", server.Get("index.html"));

				// Removing d1.xml alone is enough: the next page no longer counts or names
				// iPhone1.
				File.Delete(server.Dir + "data/device/d1.xml");
				string html = server.Get("index.html");
				Assert.Contains("登録デバイス数: 2<", html);
				Assert.DoesNotContain("iPhone1", html);
			}
		}

		[Fact]
		public void DeviceSelectorOffersNoChangeRowOnlyWithExistMaster()
		{
			using (Server server = TwoDevicesAndMaster())
			{
				// ExistMaster=true adds the 変更しない choice and carries the flag on in a hidden
				// field; without it neither appears, while both pages list every device.
				string withMaster = server.Get("select.html?ExistMaster=true");
				string without = server.Get("select.html");

				foreach (string html in new[] { withMaster, without })
				{
					Assert.Contains("<input type=\"radio\" name=\"SelectedDevice\" value=\"d1\">iPhone1", html);
					Assert.Contains("<input type=\"radio\" name=\"SelectedDevice\" value=\"d2\">iPhone2", html);
				}
				Assert.Contains("変更しない", withMaster);
				Assert.Contains("<input type=\"hidden\" name=\"ExistMaster\" value=\"true\" />", withMaster);
				Assert.DoesNotContain("変更しない", without);
				Assert.DoesNotContain("ExistMaster", without);
			}
		}

		[Fact]
		public void MasterPageShowsMasterOrSelectedDevice()
		{
			using (Server server = TwoDevicesAndMaster())
			{
				string master = server.Get("master.html?SelectedDevice=&ExistMaster=true");
				Assert.Contains("<span class=\"name\">Master1</span>", master);
				// The ruled item comes checked and the unruled one unchecked.
				Assert.Contains("value=\"ProductVersion\" checked>", master);
				Assert.Contains("value=\"ModelNumber\">", master);

				// With a device selected, the page shows its name and values and keeps the
				// selection in a hidden field.
				string device = server.Get("master.html?SelectedDevice=d2&ExistMaster=true");
				Assert.Contains("<span class=\"name\">iPhone2</span>", device);
				Assert.Contains("value=\"ProductVersion\">ProductVersion: 16.0", device);
				Assert.Contains("<input type=\"hidden\" name=\"SelectedDevice\" value=\"d2\" />", device);
			}
		}

		[Fact]
		public void MasterBackupRestorePutsNamedBackupInPlace()
		{
			using (Server server = TwoDevicesAndMaster())
			{
				// This call leaves Master1 current, as the first check below shows; name=old later
				// finds it as a backup.
				server.Master("OldMaster", "", "old");

				server.Post("MasterBackupRestore").EnsureSuccessStatusCode();
				// A missing name and an unknown name both leave the master unchanged.
				server.Post("MasterBackupRestore", "name=none").EnsureSuccessStatusCode();
				Assert.Contains(">Master1<", server.Get("master.html"));

				server.Post("MasterBackupRestore", "name=old").EnsureSuccessStatusCode();
				Assert.Contains(">OldMaster<", server.Get("master.html"));
			}
		}
	}
}
