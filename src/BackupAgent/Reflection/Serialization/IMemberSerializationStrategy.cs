/*
 * Per-member read and write hooks for fields and properties. Each hook receives the running
 * serializer, the owning instance, the member's reflection info and the storage key currently
 * being read or written.
 */
using System.Reflection;

namespace BackupAgent.Reflection.Serialization
{
	public interface IMemberSerializationStrategy
	{
		void ReadField(BaseSerializer serializer, object instance, FieldInfo field, SerializationKeyContainer key);
		void ReadProperty(BaseSerializer serializer, object instance, PropertyInfo property, SerializationKeyContainer key);
		void WriteField(BaseSerializer serializer, object instance, FieldInfo field, SerializationKeyContainer key);
		void WriteProperty(BaseSerializer serializer, object instance, PropertyInfo property, SerializationKeyContainer key);
	}
}
