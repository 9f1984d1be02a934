using System;
using BackupAgent.Reflection.Facade;
using System.Reflection;
using System.Collections;

namespace BackupAgent.Reflection.Serialization.Collections
{
	/// <summary>
	/// Serializes a System.ICollection objects
	/// </summary>
	public class ListSerializer : BaseCollectionSerializer
	{
		/// <summary>
		/// Initializes a new instance of the ListSerializer class.
		/// </summary>
		protected ListSerializer(BaseSerializer parentSerializer, SerializationKeyContainer rootKey) : base(parentSerializer, rootKey)
		{
		}

		/// <summary>
		/// Reads a collection of values from storage
		/// </summary>
		public static bool ReadList(BaseSerializer parentSerializer, object obj, MemberInfo member, SerializationKeyContainer rootKey)
		{
			ListSerializer listSerializer = new ListSerializer(parentSerializer, rootKey);
			return listSerializer.ReadMembers(obj, member);
		}

		/// <summary>
		/// Writes a collection of values to storage
		/// </summary>
		public static bool WriteList(BaseSerializer parentSerializer, object obj, MemberInfo member, SerializationKeyContainer rootKey)
		{
			ListSerializer listSerializer = new ListSerializer(parentSerializer, rootKey);
			return listSerializer.WriteMembers(obj, member);
		}

		/// <summary>
		/// Do read from storage
		/// </summary>
		protected override bool DoReadMembers(object obj, MemberInfo member, Type elementType, SerializationKeyContainer[] keys)
		{

			//FILL IN THE COLLECTION
			ReflectionUtils.GetMemberValue(member, obj, out object memberValue);

			// The list must already exist on the member and is never created here. A null or
			// non-IList value gives false.
			if (!(memberValue is IList collection))
			{
				return false;
			}

			// Cleared first so the list mirrors storage exactly. Items added by a constructor are
			// dropped, and the new order follows the order of the keys.
			collection.Clear();

			foreach (SerializationKeyContainer key in keys)
			{
				object item = null;
				if (SerializationStrategies.IsInlineType(elementType))
				{
					this.ParentSerializer.DoReadInlineValue(member, out item, key, elementType);
				}
				else
				{
					item = Activator.CreateInstance(elementType);

					this.ParentSerializer.DoReadObjectMembers(item, key);

				}

				collection.Add(item);
			}

			return true;
		}
	}
}
