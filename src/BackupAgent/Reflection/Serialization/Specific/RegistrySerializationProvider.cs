/*
 * Implements the storage contract over the Windows registry. Keys are RegistryKey objects wrapped
 * in a private container. Each operation unwraps the container first and returns false when it
 * holds no registry key, for example when it came from another provider. Values are named after
 * the member's name and stored directly under the given key.
 */
using System.Reflection;

using Microsoft.Win32;

namespace BackupAgent.Reflection.Serialization.Specific
{
	public class RegistrySerializationProvider : ISerializationProvider
	{
		#region Key = RegistryKeyContainer

		/// <summary>
		/// Keeps the RegistryKey in the base container's keyValue. GetKey returns null for any
		/// other container type, so a mismatched key fails cleanly instead of throwing.
		/// </summary>
		private class RegistryKeyContainer : SerializationKeyContainer
		{
			public RegistryKeyContainer(RegistryKey key) : base(key)
			{
			}

			public RegistryKey Key
			{
				get { return keyValue as RegistryKey; }
			}

			public static RegistryKey GetKey(SerializationKeyContainer container)
			{
				RegistryKeyContainer c = container as RegistryKeyContainer;
				return (c == null) ? null : c.Key;
			}
		}

		#endregion

		#region Implementation

		private readonly RegistryKey root;

		#endregion

		#region Lifecycle

		public RegistrySerializationProvider(RegistryKey root)
		{
			this.root = root;
		}

		#endregion

		#region ISerializationProvider Members

		SerializationKeyContainer ISerializationProvider.RootKey
		{
			get
			{
				// Every read wraps the same root key in a new container.
				return new RegistryKeyContainer(root);
			}
		}

		bool ISerializationProvider.OpenSubKey(SerializationKeyContainer parentKey, string subPath, out SerializationKeyContainer key, bool create)
		{
			key = null;

			RegistryKey parent = RegistryKeyContainer.GetKey(parentKey);
			if (parent == null)
				return false;

			// CreateSubKey opens the key if it exists and creates it otherwise. The
			// single-argument OpenSubKey opens the key read-only and returns null when it is
			// missing.
			RegistryKey rkey = create ? parent.CreateSubKey(subPath) : parent.OpenSubKey(subPath);
			// The container is built even around a null key, so callers must check the return
			// value before using it.
			key = new RegistryKeyContainer(rkey);
			return rkey != null;
		}

		bool ISerializationProvider.DeleteSubKey(SerializationKeyContainer parentKey, string subPath)
		{
			RegistryKey key = RegistryKeyContainer.GetKey(parentKey);
			if (key == null)
				return false;

			// With throwOnMissingSubKey false, a missing subtree is not an error; success is
			// checked by trying to reopen the path afterwards.
			key.DeleteSubKeyTree(subPath, false);

			return key.OpenSubKey(subPath, false) == null;
		}

		bool ISerializationProvider.ReadValue(MemberInfo member, out object value, SerializationKeyContainer key)
		{
			value = null;

			RegistryKey rKey = RegistryKeyContainer.GetKey(key);
			if (rKey == null)
				return false;

			// GetValue returns null for a missing value, yet the result is still true; true means
			// only that the key was usable.
			value = rKey.GetValue(member.Name);
			return true;
		}

		bool ISerializationProvider.WriteValue(MemberInfo member, object value, SerializationKeyContainer key)
		{
			RegistryKey rKey = RegistryKeyContainer.GetKey(key);
			if (rKey == null)
				return false;

			// SetValue infers the registry value kind from the runtime type of value.
			rKey.SetValue(member.Name, value);
			return true;
		}

		#endregion
	}
}
