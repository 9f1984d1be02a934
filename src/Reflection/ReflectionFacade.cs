/*
 * Gives access by name to an object's instance fields and properties, checks whether a member may
 * be reflected, and moves member values to and from WinForms controls. Lookups scan all public and
 * non-public instance members of the runtime type and take the first one with the given name.
 * Writes go through ConvertationManager with the member's current value as the default, and
 * transfers to and from controls go through PopulationManager. In both cases a converter or
 * populator named by the member's MemberReflectableAttribute takes precedence over the global
 * lookup.
 */
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Windows.Forms;
using BackupAgent.Reflection.Convertion;
using BackupAgent.Reflection.Configuration;

namespace BackupAgent.Reflection
{
	public sealed class ReflectionFacade
	{
        #region Private Methods

        /// <summary>
        /// Static members are never returned, and under reflection rules private fields declared on
        /// base classes are not included either.
        /// </summary>
        private static FieldInfo[] QueryFields(Type type)
        {
            return type.GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
        }

        private static PropertyInfo[] QueryProperties(Type type)
        {
            return type.GetProperties(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
        }

        public static FieldInfo GetFieldInfo(object obj, string fieldName)
        {
            FieldInfo res = null;
            foreach (FieldInfo fi in QueryFields(obj.GetType()))
            {
                // Names compare case-sensitively; null is returned when nothing matches.
                if (fi.Name == fieldName)
                {
                    res = fi;
                    break;
                }
            }
            return res;
        }
		
        private static MemberReflectableAttribute GetMemberReflectableAttribute(MemberInfo member)
        {
            MemberReflectableAttribute result = null;
            // Inherited attributes are requested, and only the first one found is used.
            object[] attributes = member.GetCustomAttributes(typeof(MemberReflectableAttribute), true);
            if (attributes.Length > 0)
                result = attributes[0] as MemberReflectableAttribute;

            return result;
        }
        
		private static bool CanReflectMember(MemberInfo member)
		{
			// Members without the attribute are reflectable; only an attribute constructed with
			// false excludes them.
			bool result = (member != null);
			if (result)
			{
				MemberReflectableAttribute attribute = ReflectionFacade.GetMemberReflectableAttribute(member);
				if (attribute != null)
					result = attribute.Reflectable;
			}

			return result;
		}

		private static IConverter GetMemberConverter(MemberInfo member)
		{
			IConverter result = null;
			if (member != null)
			{
				MemberReflectableAttribute attribute = ReflectionFacade.GetMemberReflectableAttribute(member);
				if (attribute != null && attribute.ConverterType != null)
					result = Activator.CreateInstance(attribute.ConverterType) as IConverter;
			}

			return result;
		}

		private static IPopulator GetMemberPopulator(MemberInfo member)
		{
			IPopulator result = null;
			if (member != null)
			{
				MemberReflectableAttribute attribute = ReflectionFacade.GetMemberReflectableAttribute(member);
				if (attribute != null && attribute.PopulatorType != null)
					result = Activator.CreateInstance(attribute.PopulatorType) as IPopulator;
			}

			return result;
        }
        #endregion
        #region Public Methods

        public static bool CanReflectField(object obj, string fieldName, ReflectingMembers flags)
        {
            FieldInfo fieldInfo = GetFieldInfo(obj, fieldName);
            // A field qualifies when the flags include Fields, it is not readonly, its visibility
            // matches the Public or NonPublic bit, and its attribute allows it.
            if (fieldInfo != null)
                if ( ((flags & ReflectingMembers.Fields) > 0) && (fieldInfo.IsInitOnly == false) )
                    if (fieldInfo.IsPublic && ((flags & ReflectingMembers.Public)>0) || !fieldInfo.IsPublic && ((flags & ReflectingMembers.NonPublic)>0))
						return CanReflectMember(fieldInfo);
            
            return false;
        }

        public static PropertyInfo GetPropertyInfo(object obj, string propertyName)
        {
            PropertyInfo result = null;
            foreach (PropertyInfo pi in QueryProperties(obj.GetType()))
            {
                if (pi.Name == propertyName)
                {
                    result = pi;
                    break;
                }
            }
            return result;
        }

        public static bool CanReflectProperty(object obj, string propertyName, ReflectingMembers flags)
        {
            bool result = false;
            PropertyInfo propertyInfo = GetPropertyInfo(obj, propertyName);
            // Indexers are excluded, and both the Properties bit and the attribute must allow the
            // member.
            result = propertyInfo != null && propertyInfo.GetIndexParameters().Length == 0 && ((flags & ReflectingMembers.Properties) > 0) && CanReflectMember(propertyInfo);
			if (result)
			{
                MethodInfo[] accessors = propertyInfo.GetAccessors(true);
                // Both a getter and a setter must exist; GetAccessors(true) includes the
                // non-public ones.
                result = (accessors.Length > 1);
                if (result)
                {
				    foreach (MethodInfo method in accessors)
				    {
					    // Each accessor's visibility must be permitted; example: a public getter
					    // with a private setter fails when the flags carry Public but not
					    // NonPublic.
					    result = (method.IsPublic && ((flags & ReflectingMembers.Public) > 0) || !method.IsPublic && ((flags & ReflectingMembers.NonPublic) > 0));
					    if (!result)
						    break;
				    }
				}
			}

            return result;
        }

        public static void SetPropertyValue(object obj, string propertyName, object value)
        {
            PropertyInfo propertyInfo = GetPropertyInfo(obj, propertyName);
            if (propertyInfo != null)
            {
                IConverter converter = GetMemberConverter(propertyInfo);
                // The current value is the default, so a failed conversion writes the old value
                // back. Example: setting an int property that holds 5 from "abc" fails in
                // IConvertible.ToType and leaves 5. A null value converts to null and is written
                // as null.
                object res = ConvertationManager.Convert(value, propertyInfo.PropertyType, converter, propertyInfo.GetValue(obj, null));

                // A non-null result that the property type cannot accept is dropped, and the
                // property keeps its value.
                if ((res == null) || propertyInfo.PropertyType.IsAssignableFrom(res.GetType()))
                    propertyInfo.SetValue(obj, res, null);
            }
        }

        public static object GetPropertyValue(object obj, string propertyName)
        {
            object result = null;
            PropertyInfo propertyInfo = GetPropertyInfo(obj, propertyName);
            // Returns null both when the property is missing and when its value is null.
            if (propertyInfo != null)
                result = propertyInfo.GetValue(obj, null);

            return result;
        }

        public static void SetFieldValue(object obj, string fieldName, object value)
        {
            FieldInfo fieldInfo = GetFieldInfo(obj, fieldName);
            if (fieldInfo != null)
            {
                IConverter converter = GetMemberConverter(fieldInfo);
                // Follows the same conversion rules as SetPropertyValue, with the field's current
                // value as the default.
                object res = ConvertationManager.Convert(value, fieldInfo.FieldType, converter, fieldInfo.GetValue(obj));

                if ((res == null) || fieldInfo.FieldType.IsAssignableFrom(res.GetType()))
                    fieldInfo.SetValue(obj, res);
            }
        }
        
        public static object GetFieldValue(object obj, string fieldName)
        {
            object result = null;
            FieldInfo fieldInfo = GetFieldInfo(obj, fieldName);
            if (fieldInfo != null)
                result = fieldInfo.GetValue(obj);

            return result;
        }

        public static List<string> GetPropertyNames(object obj)
        {
            List<string> names = new List<string>();
            // Lists every name the property lookup can find, both public and non-public.
            foreach (PropertyInfo pi in QueryProperties(obj.GetType()))
                names.Add(pi.Name);

            return names;
        }

        public static List<string> GetFieldNames(object obj)
        {
            List<string> names = new List<string>();
            foreach (FieldInfo fi in QueryFields(obj.GetType()))
                names.Add(fi.Name);

            return names;
        }

        public static void PopulateProperty(Control control, object obj, string propertyName)
        {
            PropertyInfo propertyInfo = GetPropertyInfo(obj, propertyName);
            if (propertyInfo != null)
            {
                // This is the populator from the member's attribute, or null to let
                // PopulationManager search.
                IPopulator populator = GetMemberPopulator(propertyInfo);
                object value = propertyInfo.GetValue(obj, null);
                
				// Passing the declared property type lets type-specific populators match even when
				// the value is null.
				PopulationManager.Populate(control, value, populator, propertyInfo.PropertyType);
            }
        }

        public static void PopulateField(Control control, object obj, string fieldName)
        {
            FieldInfo fieldInfo = GetFieldInfo(obj, fieldName);
            if (fieldInfo != null)
            {
                IPopulator populator = GetMemberPopulator(fieldInfo);
                object value = fieldInfo.GetValue(obj);

                PopulationManager.Populate(control, value, populator, fieldInfo.FieldType);
            }
        }
                
        public static void RetreaveProperty(Control control, object obj, string propertyName)
        {
            PropertyInfo propertyInfo = GetPropertyInfo(obj, propertyName);
            if (propertyInfo != null)
            {
                IPopulator populator = GetMemberPopulator(propertyInfo);
                // The populator's result is written as it is returned, with no ConvertationManager
                // step.
                object value = PopulationManager.Retreave(control, propertyInfo.PropertyType, populator);

                propertyInfo.SetValue(obj, value, null);
            }
        }

        public static void RetreaveField(Control control, object obj, string fieldName)
        {
            FieldInfo fieldInfo = GetFieldInfo(obj, fieldName);
            if (fieldInfo != null)
            {
                IPopulator populator = GetMemberPopulator(fieldInfo);
                // ListControlIndexPopulator returns null when nothing is selected, and that null
                // is passed to SetValue.
                object value = PopulationManager.Retreave(control, fieldInfo.FieldType, populator);

                fieldInfo.SetValue(obj, value);
            }
        }
		#endregion
	}
}
