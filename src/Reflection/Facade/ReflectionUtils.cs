/*
 * Static helpers that read, write and get the type of a member whether it is a field or a
 * property, plus the mapping from ReflectingMembers flags to BindingFlags.
 */
using System;
using System.Reflection;
using BackupAgent.Reflection.Convertion;
using System.Windows.Forms;

namespace BackupAgent.Reflection.Facade
{
    public class ReflectionUtils
    {
        private ReflectionUtils()
        {
        }
               
        public static void GetMemberValue(MemberInfo member, object instance, out object value)
        {
            value = null;

            FieldInfo field = member as FieldInfo;
            PropertyInfo property = member as PropertyInfo;

            // Members that are neither fields nor properties leave value as null. Properties are
            // read without index arguments.
            if (field != null)
            {
                value = field.GetValue(instance);
                return;
            }

            if (property != null)
            {
                value = property.GetValue(instance, null);
                return;
            }
        }

        public static void SetMemberValue(MemberInfo member, object instance, object value)
        {
            // Members that are neither fields nor properties are left untouched.
            FieldInfo field = member as FieldInfo;
            PropertyInfo property = member as PropertyInfo;

            if (field != null)
            {
                field.SetValue(instance, value);
                return;
            }

            if (property != null)
            {
                property.SetValue(instance, value, null);
                return;
            }
        }

        public static bool GetMemberType(MemberInfo member, out Type type)
        {
            type = null;

            FieldInfo field = member as FieldInfo;
            PropertyInfo property = member as PropertyInfo;

            if (field != null)
            {
                type = field.FieldType;
            }
            else if (property != null)
            {
                type = property.PropertyType;
            }

            // False means the member is neither a field nor a property, and type stays null.
            return type != null;
        }

        internal static BindingFlags GetBindings(ReflectingMembers reflectionFlags)
        {
            // Instance is always included and Static never is, so only instance members are
            // reached. Example: Public alone gives Instance | Public, and flags with neither bit
            // give just Instance, which matches no members.
            BindingFlags bindings = BindingFlags.Instance;

            if ((reflectionFlags & ReflectingMembers.Public) > 0)
                bindings |= BindingFlags.Public;

            if ((reflectionFlags & ReflectingMembers.NonPublic) > 0)
                bindings |= BindingFlags.NonPublic;

            return bindings;
        }
	}
}
