using System;
using System.Reflection;
using System.Collections;
using System.Windows.Forms;
using BackupAgent.Reflection.Facade;

namespace BackupAgent.Reflection.Serialization.Collections
{

	/// <summary>
	/// Serializes a System.ICollection objects
	/// </summary>
	internal class ArraySerializer : BaseCollectionSerializer
	{
		/// <summary>
		/// Initializes a new instance of the ArraySerializer class.
		/// </summary>
		protected ArraySerializer(BaseSerializer parentSerializer, SerializationKeyContainer rootKey) : base(parentSerializer, rootKey)
		{
		}

		/// <summary>
		/// Reads a collection of values from storage
		/// </summary>
		public static bool ReadArray(BaseSerializer parentSerializer, object obj, MemberInfo member, SerializationKeyContainer rootKey)
		{
			ArraySerializer arraySerializer = new ArraySerializer(parentSerializer, rootKey);
			return arraySerializer.ReadMembers(obj, member);
		}

		/// <summary>
		/// Writes a collection of values to storage
		/// </summary>
		public static bool WriteArray(BaseSerializer parentSerializer, object obj, MemberInfo member, SerializationKeyContainer rootKey)
		{
			ArraySerializer arraySerializer = new ArraySerializer(parentSerializer, rootKey);
			return arraySerializer.WriteMembers(obj, member);
		}

		/// <summary>
		/// Do read from storage
		/// </summary>
		protected override bool DoReadMembers(object obj, MemberInfo member, Type elementType, SerializationKeyContainer[] keys)
		{
			// The array length equals the number of stored subkeys. The member is replaced by a
			// new array rather than filled in place.
			Array collection = Array.CreateInstance(elementType, keys.Length);

			int count = 0;
			foreach (SerializationKeyContainer key in keys)
			{
				object item = null;
				// Struct and string elements are read as single values from their key. Other
				// elements need a public parameterless constructor and are then filled member by
				// member.
				if (SerializationStrategies.IsInlineType(elementType))
				{
					this.ParentSerializer.DoReadInlineValue(member, out item, key, elementType);
				}
				else
				{
					item = Activator.CreateInstance(elementType);

					this.ParentSerializer.DoReadObjectMembers(item, key);

				}

				collection.SetValue(item, count++);
			}

			// Returns true once keys were selected, even when there are none, which yields an
			// empty array.
			ReflectionUtils.SetMemberValue(member, obj, collection);
			return true;
		}

	}
}
