using System;
using System.Collections;
using System.Reflection;

namespace BackupAgent.Reflection.Serialization.Collections
{

	/// <summary>
	/// Base class for collections serialization
	/// </summary>
	public abstract class BaseCollectionSerializer
	{
		/// <summary>
		/// The storage provider to be used for write and read serialized data
		/// </summary>
		protected readonly IMultipleSerializationProvider StorageProvider;

		/// <summary>
		/// The root serialization key
		/// </summary>
		protected readonly SerializationKeyContainer RootKey;

		/// <summary>
		/// The serializer of the parent
		/// </summary>
		protected readonly BaseSerializer ParentSerializer;

		/// <summary>
		/// Initializes a new instance of the BaseCollectionSerializer class.
		/// </summary>
		protected BaseCollectionSerializer(BaseSerializer parentSerializer, SerializationKeyContainer rootKey)
		{
			this.RootKey = rootKey;
			this.ParentSerializer = parentSerializer;
			// Collections need a provider that implements IMultipleSerializationProvider. With any
			// other provider this stays null, and reads and writes return false without touching
			// storage.
			this.StorageProvider = parentSerializer.storageProvider as IMultipleSerializationProvider;
		}

		/// <summary>
		/// Reads a collection of values from storage
		/// </summary>
		protected virtual bool ReadMembers(object obj, MemberInfo member)
		{
			if (StorageProvider == null)
			{
				return false;
			}

			//DEFINE THE REQUIRED ELEMENT TYPE
			string objElementType = ElementStorageAttribute.GetElementType(member);

			// The element type comes from the attribute as a type name. An unresolved name, or
			// object, gives false because elements would have no type to create or convert to.
			// This lookup is case-sensitive, while the one in WriteMembers ignores case.
			Type elementType = Type.GetType(objElementType, false);
			if (elementType == null || elementType == typeof(object))
				return false;

			//DEFINE THE DESTINATION OF THE ELEMENTS
			string subKeyName = ElementStorageAttribute.GetElementStoragePath(member);

			if (!StorageProvider.SelectSubKeys(RootKey, subKeyName, out SerializationKeyContainer[] keys))
			{
				return false;
			}

			return DoReadMembers(obj, member, elementType, keys);
		}

		/// <summary>
		/// Writes a collection of values to storage
		/// </summary>
		protected virtual bool WriteMembers(object obj, MemberInfo member)
		{
			if (StorageProvider == null)
			{
				return false;
			}

			BackupAgent.Reflection.Facade.ReflectionUtils.GetMemberValue(member, obj, out object memberValue);

			ICollection collection = memberValue as ICollection;
			if (collection == null)
				return false;

			//DEFINE THE REQUIRED ELEMENT TYPE
			string objElementType = ElementStorageAttribute.GetElementType(member);

			Type elementType = Type.GetType(objElementType, false, true);
			if (elementType == null || elementType == typeof(object))
				return false;

			//DEFINE THE DESTINATION OF THE ELEMENTS
			string subKeyName = ElementStorageAttribute.GetElementStoragePath(member);

			// One subkey per element is requested up front, sized from collection.Count.
			if (!StorageProvider.CreateSubKeys(RootKey, subKeyName, out SerializationKeyContainer[] keys, collection.Count))
			{
				return false;
			}

			return DoWriteMembers(obj, member, elementType, keys, collection);
		}

		/// <summary>
		/// Do write to storage
		/// </summary>
		protected virtual bool DoWriteMembers(object obj, MemberInfo member, Type elementType, SerializationKeyContainer[] keys, ICollection collection)
		{
			IEnumerator enumerator = collection.GetEnumerator();
			// Keys and items are paired in order. The loop stops at whichever runs out first.
			enumerator.Reset();

			foreach (SerializationKeyContainer key in keys)
			{
				if (!enumerator.MoveNext())
				{
					break;
				}
				object item = enumerator.Current;

				if (SerializationStrategies.IsInlineType(elementType))
				{
					// A null item is stored as an empty string.
					string sValue = item != null ? item.ToString() : string.Empty;
					// Double, float and DateTime use invariant culture so they read back the same
					// under any regional setting. Other values use ToString.
					if (item is double || item is float || item is DateTime)
						sValue = System.Convert.ToString(item, System.Globalization.CultureInfo.InvariantCulture);
					this.ParentSerializer.DoWriteInlineValue(member, sValue, key);
				}
				else
				{
					// Non-inline items go through the parent serializer, so each item is written
					// with its own class storage flags.
					this.ParentSerializer.DoWriteObjectMembers(item, key);
				}
			}
			return true;
		}

		/// <summary>
		/// Do read from storage
		/// </summary>
		protected abstract bool DoReadMembers(object obj, MemberInfo member, Type elementType, SerializationKeyContainer[] keys);

	}
}
