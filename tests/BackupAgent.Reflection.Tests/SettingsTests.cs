/*
 * Saves BaseSettings subclasses and loads them into fresh instances through the protected Save and
 * Load calls. FileSettings uses XmlFile placement and is expected in the user's ApplicationData
 * folder. RegistrySettings sets no placement and is stored in the registry under TestRoot.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

using BackupAgent.Reflection.Serialization;
using BackupAgent.Reflection.Serialization.Specific;
using BackupAgent.Reflection.Settings;

namespace BackupAgent.Reflection.Tests
{
	/// <summary>
	/// Placement = XmlFile sends this class to the file named by XmlClassStorage, which is
	/// settings-tests.xml under the root element Settings.
	/// </summary>
	[ClassStorage(ReflectingMembers.Default, Placement = StoragePlacement.XmlFile)]
	[XmlClassStorage("settings-tests.xml", "Settings")]
	public class FileSettings : BaseSettings
	{
		public string Server;
		public int Port;

		public FileSettings() : base("FileSettings")
		{
		}

		public void DoSave()
		{
			this.Save();
		}

		public void DoLoad()
		{
			this.Load();
		}
	}

	/// <summary>
	/// There is no ClassStorage placement here, so storage falls to the registry key named by
	/// RegistryStorage.
	/// </summary>
	[RegistryStorage("Settings", SettingsTests.TestRoot, RootRegistryKey.CurrentUser)]
	public class RegistrySettings : BaseSettings
	{
		public string Server;
		public Shade Shade;

		public RegistrySettings() : base("RegistrySettings")
		{
		}

		public void DoSave()
		{
			this.Save();
		}

		public void DoLoad()
		{
			this.Load();
		}
	}

	public class SettingsTests
	{
		public const string TestRoot = @"Software\BackupAgentReflectionSettingsTests";

		[Fact]
		public void XmlFileSettingsSaveAndLoad()
		{
			FileSettings saved = new FileSettings();
			saved.Server = "backup.local";
			saved.Port = 8080;
			// The test expects the file name from XmlClassStorage to be resolved against the
			// ApplicationData folder.
			string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "settings-tests.xml");
			try
			{
				saved.DoSave();
				Assert.True(File.Exists(file));

				FileSettings loaded = new FileSettings();
				loaded.DoLoad();
				Assert.Equal("backup.local", loaded.Server);
				Assert.Equal(8080, loaded.Port);
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void RegistrySettingsAreTheDefaultPlacement()
		{
			RegistrySettings saved = new RegistrySettings();
			saved.Server = "backup.local";
			saved.Shade = Shade.Dark;
			try
			{
				saved.DoSave();

				RegistrySettings loaded = new RegistrySettings();
				loaded.DoLoad();
				Assert.Equal("backup.local", loaded.Server);
				Assert.Equal(Shade.Dark, loaded.Shade);
			}
			finally
			{
				// Removes the whole test key so that later runs start empty. Passing false avoids
				// an exception when nothing was written.
				Registry.CurrentUser.DeleteSubKeyTree(TestRoot, false);
			}
		}
	}
}
