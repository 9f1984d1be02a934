/*
 * Resolves the element name and the type name used to store a member. The attribute is looked up
 * first on the member and then on the member's declared type. When no path is given, the element
 * name comes from the member or its type. When no type name is given, the assembly-qualified name
 * of the member's type (or of its array element type) is used.
 */
using System;
using System.Diagnostics;
using System.Reflection;

using BackupAgent.Utils;
using BackupAgent.Reflection.Facade;

namespace BackupAgent.Reflection.Serialization
{
	[AttributeUsage(AttributeTargets.Class|AttributeTargets.Property|AttributeTargets.Field, AllowMultiple=false)]
	public class ElementStorageAttribute : Attribute
	{
		public readonly string ElementPath;
		public readonly string FullTypeName;

		public ElementStorageAttribute(string elementPath) : this(elementPath, null)
		{
		}

		public ElementStorageAttribute(string elementPath, string fullTypeName)
		{
			this.ElementPath	=elementPath;
			this.FullTypeName	=fullTypeName;
		}

		public static ElementStorageAttribute GetElementStorageAttribute(MemberInfo member)
		{
			object[] attrs = member.GetCustomAttributes(typeof(ElementStorageAttribute), false);
			// With nothing on the member itself, the attribute on the field's or property's type
			// is used instead, so a type can set its own element name wherever it is used.
			if (attrs.Length<=0)
			{
				// Reflect over member type
				FieldInfo field=member as FieldInfo;
				PropertyInfo property=member as PropertyInfo;
				if (field!=null)
					attrs=field.FieldType.GetCustomAttributes(typeof(ElementStorageAttribute), false);
				else if (property!=null)
					attrs=property.PropertyType.GetCustomAttributes(typeof(ElementStorageAttribute), false);
			}

			// For members that are neither fields nor properties, only the member's own attribute
			// counts.
			return (attrs.Length > 0) ? attrs[0] as ElementStorageAttribute : null;
		}

		public static string GetElementStoragePath(MemberInfo member)
		{
			ElementStorageAttribute attribute=GetElementStorageAttribute(member);

			string path=(attribute==null)?null:attribute.ElementPath;
			if (String.IsNullOrEmpty(path))
			{
				// Getting member Type and extracting array ElementType if an Array Type
				Type type;
				Trace.Assert(ReflectionUtils.GetMemberType(member, out type));

				Type element=(SerializationStrategies.IsArrayType(type))?type.GetElementType():null;

				// Getting type and store type name as element name to use
				Type t=(element!=null)?element:type;
				// Example: a field "Job[] Jobs" with no path gives "Jobs" if Job is an inline
				// type, otherwise "Job", the element type's name.
				path=(SerializationStrategies.IsInlineType(t))?member.Name:t.Name;
			}

			return path;
		}

		public static string GetElementType(MemberInfo member)
		{
			ElementStorageAttribute attribute = GetElementStorageAttribute(member);
			if (attribute!=null)
			{
				string type=attribute.FullTypeName;
				if (!String.IsNullOrEmpty(type))
					return type;
			}

			// Getting member Type and extracting array ElementType if an Array Type
			Type t;
			Trace.Assert(ReflectionUtils.GetMemberType(member, out t));
			// Arrays report the element type, so one type name describes each stored item, not the
			// array.
			return (!t.IsArray)?t.AssemblyQualifiedName:t.GetElementType().AssemblyQualifiedName;
		}
	}
}
