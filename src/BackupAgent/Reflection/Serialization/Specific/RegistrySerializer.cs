/*
 * Static entry points that move an object to and from the registry. The location comes from the
 * RegistryStorageAttribute on the object's class. Reading opens the existing key, and writing
 * creates it if needed. BaseSerializer's DoReadObject or DoWriteObject then walks the object
 * against a registry provider rooted at that key.
 */
using System;
using System.Diagnostics;

using Microsoft.Win32;

namespace BackupAgent.Reflection.Serialization.Specific
{
	public class RegistrySerializer : BaseSerializer
	{
		#region Serialization

		private RegistrySerializer(RegistryKey root) : base(new RegistrySerializationProvider(root))
		{
		}

		public static void ReadObject(object obj)
		{
			Trace.Assert(obj != null, "Object to Serialize cannot be null");

			RegistryKey root = RegistryStorageAttribute.GetObjectStorageKey(obj);
			string path = RegistryStorageAttribute.GetObjectStoragePath(obj);
			// If the key is missing, the object keeps its current values and nothing is read.
			RegistryKey key = root.OpenSubKey(path);
			if (key == null)
				return;

			RegistrySerializer serializer = new RegistrySerializer(key);
			serializer.DoReadObject(obj);
		}

		public static void WriteObject(object obj)
		{
			Trace.Assert(obj != null, "Object to Serialize cannot be null");

			RegistryKey root = RegistryStorageAttribute.GetObjectStorageKey(obj);
			string path = RegistryStorageAttribute.GetObjectStoragePath(obj);
			// CreateSubKey returns the existing key or a new writable one, so the first write
			// builds the path.
			RegistryKey key = root.CreateSubKey(path);

			RegistrySerializer serializer = new RegistrySerializer(key);
			serializer.DoWriteObject(obj);
		}

		#endregion
	}
}
