/*
 * Writes a Stored object to a CurrentUser registry key and reads it back. The password must not
 * appear as plain text in the key. A member left null on the first write must be written and read
 * correctly on a second write.
 */
using Microsoft.Win32;
using Xunit;

using BackupAgent.Reflection.Serialization;
using BackupAgent.Reflection.Serialization.Specific;

namespace BackupAgent.Reflection.Tests
{
	/// <summary>
	/// The object's key is TryApp under TestRoot in HKEY_CURRENT_USER.
	/// </summary>
	[RegistryStorage("TryApp", RegistryTests.TestRoot, RootRegistryKey.CurrentUser)]
	public class Stored
	{
		public string Name;
		public int Count;
		public Shade Shade;

		[MemberStorage(CanCreate = true)]
		public Inner Inner;

		[MemberStorage(SecurityKey = "key")]
		public string Password;
	}

	public class RegistryTests
	{
		public const string TestRoot = @"Software\BackupAgentReflectionTests";

		[Fact]
		public void ObjectWithANullMemberIsWrittenThenRewrittenWithIt()
		{
			Stored stored = new Stored();
			stored.Name = "n";
			stored.Count = 3;
			stored.Shade = Shade.Dark;
			stored.Password = "secret";
			try
			{
				RegistrySerializer.WriteObject(stored);

				Stored read = new Stored();
				RegistrySerializer.ReadObject(read);
				Assert.Equal("n", read.Name);
				Assert.Equal(3, read.Count);
				Assert.Equal(Shade.Dark, read.Shade);
				// Inner was null when written, so nothing is read back for it despite CanCreate.
				Assert.Null(read.Inner);
				Assert.Equal("secret", read.Password);

				using (RegistryKey key = Registry.CurrentUser.OpenSubKey(TestRoot + @"\TryApp"))
					Assert.NotEqual("secret", key.GetValue("Password"));

				stored.Inner = new Inner();
				stored.Inner.Label = "in";
				RegistrySerializer.WriteObject(stored);

				read = new Stored();
				RegistrySerializer.ReadObject(read);
				Assert.Equal("in", read.Inner.Label);
			}
			finally
			{
				// Passing false lets the cleanup run without throwing when the key was never
				// created.
				Registry.CurrentUser.DeleteSubKeyTree(TestRoot, false);
			}
		}
	}
}
