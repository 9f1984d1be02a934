/*
 * Storage backend contract: a root key, opening or creating and deleting sub-keys by path, and
 * reading or writing member values under a key, each reporting success as a bool.
 */
using System.Reflection;

namespace BackupAgent.Reflection.Serialization
{
	public interface ISerializationProvider
	{
		#region Properties

		SerializationKeyContainer RootKey
		{
			get;
		}

		#endregion

		#region Methods

		bool OpenSubKey(SerializationKeyContainer parentKey, string subPath, out SerializationKeyContainer key, bool create);
		bool DeleteSubKey(SerializationKeyContainer parentKey, string subPath);

		bool ReadValue(MemberInfo member, out object value, SerializationKeyContainer key);
		bool WriteValue(MemberInfo member, object value, SerializationKeyContainer key);

		#endregion
	}
}
