/*
 * Lets a class declare, through an attribute on its own type, which kinds of members the
 * reflection code may touch, and turns that choice into BindingFlags. GetObjectReflectionBindings
 * reads the attribute from an object's runtime type, falls back to ReflectingMembers.Default when
 * it is absent, and passes the flags to ReflectionUtils.GetBindings.
 */
using System;
using System.Reflection;
using BackupAgent.Reflection.Facade;

namespace BackupAgent.Reflection
{
    public class ClassReflectableAttribute : Attribute
    {
        private ReflectingMembers reflectionFlags;
        
        public BindingFlags Bindings
          {
            get
            {
                return ReflectionUtils.GetBindings(ReflectionFlags);
            }
          }

        public ReflectingMembers ReflectionFlags 
		{ 
			get { return reflectionFlags; } 
			set { reflectionFlags = value; } 
		}

        public ClassReflectableAttribute(ReflectingMembers reflectionFlags)
        {
            this.reflectionFlags = reflectionFlags;
        }
        public static ClassReflectableAttribute GetClassReflectableAttribute(object instance)
        {
            ClassReflectableAttribute result = null;
            // Inherit is false, so an attribute placed on a base class is not seen through a
            // subclass instance; only the first match is used.
            object[] attributes = instance.GetType().GetCustomAttributes(typeof(ClassReflectableAttribute), false);
            if (attributes.Length > 0)
                result = attributes[0] as ClassReflectableAttribute;

            return result;
        }

        public static ReflectingMembers GetObjectReflectionFlags(object instance)
        {
            ReflectingMembers flagsValue = ReflectingMembers.Default;

            ClassReflectableAttribute attribute = GetClassReflectableAttribute(instance);
            if (attribute != null)
                flagsValue = attribute.ReflectionFlags;

            return flagsValue;
        }

        public static BindingFlags GetObjectReflectionBindings(object instance)
        {
            return ReflectionUtils.GetBindings(GetObjectReflectionFlags(instance));
        }
    }
}
