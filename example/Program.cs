/*
 * Stores settings taken from the command line, then restores them into a fresh instance and prints
 * the storage file's path, its XML text and the two values read back.
 */
using System;
using System.IO;

using BackupAgent.Reflection.Serialization;
using BackupAgent.Reflection.Serialization.Specific;
using BackupAgent.Reflection.Settings;

namespace BackupAgent.Reflection.Example
{
	[ClassStorage(ReflectingMembers.Default, Placement = StoragePlacement.XmlFile)]
	[XmlClassStorage("example-settings.xml", "Settings")]
	public class ExampleSettings : BaseSettings
	{
		public string Server = "localhost";
		public int Port = 80;

		public ExampleSettings() : base("ExampleSettings")
		{
		}

		public void Store()
		{
			this.Save();
		}

		public void Restore()
		{
			this.Load();
		}
	}

	public class Program
	{
		public static void Main(string[] args)
		{
			ExampleSettings settings = new ExampleSettings();
			if (args.Length > 0)
				settings.Server = args[0];
			if (args.Length > 1)
				settings.Port = int.Parse(args[1]);
			settings.Store();

			// A fresh instance starts from the field defaults, so the printed values show what
			// Restore read from the file.
			ExampleSettings read = new ExampleSettings();
			read.Restore();

			string file = XmlClassStorageAttribute.GetObjectStorageFileName(read);
			Console.WriteLine(file);
			Console.WriteLine(File.ReadAllText(file));
			Console.WriteLine("Server = " + read.Server);
			Console.WriteLine("Port = " + read.Port);
		}
	}
}
