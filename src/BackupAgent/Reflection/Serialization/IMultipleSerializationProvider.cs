/*
 * Adds selection and creation of several same-named sub-keys under one parent key; CreateSubKeys
 * takes the number of keys wanted.
 */
namespace BackupAgent.Reflection.Serialization
{
	public interface IMultipleSerializationProvider : ISerializationProvider
	{
		bool SelectSubKeys(SerializationKeyContainer parentKey, string subPath, out SerializationKeyContainer[] subKeys);
		bool CreateSubKeys(SerializationKeyContainer parentKey, string subPath, out SerializationKeyContainer[] subKeys, int count);
	}
}
