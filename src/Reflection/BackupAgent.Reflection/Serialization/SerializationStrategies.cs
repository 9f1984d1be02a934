/*
 * Chooses how one field or property is stored and read back, judging by its declared type.
 * GetMemberStrategy tests the type in a fixed order: inline (value types and strings), then array,
 * then a growable list, and anything else counts as a nested object. It wraps that choice in a
 * small strategy object. The strategy's four methods send the work either back to the serializer's
 * inline and element methods or to the ArraySerializer and ListSerializer helpers. The serializer
 * is passed along so the collection helpers can call its Do methods for each element.
 */
using System;
using System.Collections;
using System.Reflection;

namespace BackupAgent.Reflection.Serialization
{
	/// <summary>
	/// Helper class to provide specific operations / information to deal with serialization strategies
	/// </summary>
	public class SerializationStrategies
	{
		/// <summary>
		/// Initializes a new instance of the SerializationStrategies class.
		/// </summary>
		private SerializationStrategies()
		{
		}

		/// <summary>
		/// Defines if the type can be directly serialized to and from storage
		/// </summary>
		public static bool IsInlineType(Type type)
		{
			// Enums, DateTime and nullable structs all derive from ValueType, so they count as
			// inline. typeof(ValueType) itself does not, because IsSubclassOf is false for a type
			// compared with itself.
			return type.IsSubclassOf(typeof(ValueType)) || type == typeof(string);
		}

		/// <summary>
		/// Defines if the member can be directly serialized to and from storage
		/// </summary>
		public static bool IsInlineMember(MemberInfo member)
		{
			FieldInfo field = member as FieldInfo;
			PropertyInfo property = member as PropertyInfo;

			if (field != null)
			{
				return IsInlineType(field.FieldType);
			}
			else if (property != null)
			{
				return IsInlineType(property.PropertyType);
			}

			// Members that are neither fields nor properties, such as methods, fall through every
			// test below and end up with the Default strategy.
			return false;
		}

		/// <summary>
		/// Defines if the type is an array
		/// </summary>
		public static bool IsArrayType(Type type)
		{
			// The equality test is needed because typeof(Array) is not an array type itself
			// (IsArray is false) and is not a subclass of itself.
			return type.IsArray || type == typeof(Array) || type.IsSubclassOf(typeof(Array));
		}

		/// <summary>
		/// Defines if the member is an array
		/// </summary>
		public static bool IsArrayMember(MemberInfo member)
		{
			FieldInfo field = member as FieldInfo;
			PropertyInfo property = member as PropertyInfo;

			if (field != null)
			{
				return IsArrayType(field.FieldType);
			}
			else if (property != null)
			{
				return IsArrayType(property.PropertyType);
			}
			return false;
		}

		/// <summary>
		/// Defines if the type is a List
		/// </summary>
		public static bool IsListType(Type type)
		{
			bool result = type.GetInterface(typeof(IList).FullName) != null;
			if (result)
			{
				// A type counts as a list only if a probe instance can be built through a public
				// parameterless constructor. The IList interface and abstract types give null here
				// and so are rejected. The constructor runs every time a member is classified.
				object instance = (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null) ? null : Activator.CreateInstance(type);
				IList instanceList = instance as IList;
				// ListSerializer reads by clearing the existing list and adding to it, so
				// fixed-size or read-only lists are rejected. For example, ArrayList passes, while
				// a ReadOnlyCollection would fail on IsReadOnly.
				result = instanceList != null && !instanceList.IsFixedSize && !instanceList.IsReadOnly;
			}
			return result;
		}

		/// <summary>
		/// Defines if the member is a List
		/// </summary>
		public static bool IsListMember(MemberInfo member)
		{
			FieldInfo field = member as FieldInfo;
			PropertyInfo property = member as PropertyInfo;

			if (field != null)
			{
				return IsListType(field.FieldType);
			}
			else if (property != null)
			{
				return IsListType(property.PropertyType);
			}
			return false;
		}

		/// <summary>
		/// Returns the serialization strategy specific for the object member
		/// </summary>
		public static IMemberSerializationStrategy GetMemberStrategy(object instance, MemberInfo member)
		{
			if (IsInlineMember(member))
			{
				return new MemberSerializationStrategy(StrategyType.Inline);
			}

			// The array test comes before the list test because arrays also implement IList.
			if (IsArrayMember(member))
			{
				return new MemberSerializationStrategy(StrategyType.Array);
			}

			if (IsListMember(member))
			{
				return new MemberSerializationStrategy(StrategyType.List);
			}

			return new MemberSerializationStrategy(StrategyType.Default);
		}

		/// <summary>
		/// A new, stateless strategy is created for each member, holding only the chosen type.
		/// </summary>
		private class MemberSerializationStrategy : IMemberSerializationStrategy
		{
			StrategyType type;

			public MemberSerializationStrategy(StrategyType type)
			{
				this.type = type;
			}

			public void ReadField(BaseSerializer serializer, object instance, FieldInfo field, SerializationKeyContainer key)
			{
				switch (type)
				{
					case StrategyType.Inline:
						serializer.ReadObjectInlineField(instance, field, key);
						break;
					case StrategyType.Array:
						// When ReadArray returns false, for example because the provider cannot
						// handle multiple keys or the element type does not resolve, the member
						// keeps its current value.
						Collections.ArraySerializer.ReadArray(serializer, instance, field, key);
						break;
					case StrategyType.List:
						Collections.ListSerializer.ReadList(serializer, instance, field, key);
						break;
					default:
						// For the Default case, a null member is first created when allowed, and
						// then its own members are read from this key.
						serializer.ReadObjectElementField(instance, field, key);
						break;
				}
			}

			public void ReadProperty(BaseSerializer serializer, object instance, PropertyInfo property, SerializationKeyContainer key)
			{
				switch (type)
				{
					case StrategyType.Inline:
						serializer.ReadObjectInlineProperty(instance, property, key);
						break;
					case StrategyType.Array:
						Collections.ArraySerializer.ReadArray(serializer, instance, property, key);
						break;
					case StrategyType.List:
						Collections.ListSerializer.ReadList(serializer, instance, property, key);
						break;
					default:
						serializer.ReadObjectElementProperty(instance, property, key);
						break;
				}
			}

			public void WriteField(BaseSerializer serializer, object instance, FieldInfo field, SerializationKeyContainer key)
			{
				switch (type)
				{
					case StrategyType.Inline:
						serializer.WriteObjectInlineField(instance, field, key);
						break;
					case StrategyType.Array:
						Collections.ArraySerializer.WriteArray(serializer, instance, field, key);
						break;
					case StrategyType.List:
						Collections.ListSerializer.WriteList(serializer, instance, field, key);
						break;
					default:
						serializer.WriteObjectElementField(instance, field, key);
						break;
				}
			}

			public void WriteProperty(BaseSerializer serializer, object instance, PropertyInfo property, SerializationKeyContainer key)
			{
				switch (type)
				{
					case StrategyType.Inline:
						serializer.WriteObjectInlineProperty(instance, property, key);
						break;
					case StrategyType.Array:
						Collections.ArraySerializer.WriteArray(serializer, instance, property, key);
						break;
					case StrategyType.List:
						Collections.ListSerializer.WriteList(serializer, instance, property, key);
						break;
					default:
						serializer.WriteObjectElementProperty(instance, property, key);
						break;
				}
			}
		}

		/// <summary>
		/// Default is the first value, so it is zero.
		/// </summary>
		private enum StrategyType
		{
			Default,
			Inline,
			Array,
			List
		}
	}
}
