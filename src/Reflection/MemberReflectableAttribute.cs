/*
 * Marks a field or property with whether the reflection code may reflect it. It can also name the
 * converter and populator types that ReflectionFacade should create for that member instead of
 * using the global lookup.
 */
using System;
using System.Diagnostics;

using BackupAgent.Reflection.Convertion;

namespace BackupAgent.Reflection
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public sealed class MemberReflectableAttribute : Attribute
    {
        private Type converterType;
        private Type populatorType;

        private bool reflectable = true;

        /// <summary>
        /// The only constructor always sets the flag, so the field's initial true never shows.
        /// </summary>
        public MemberReflectableAttribute(bool reflectable)
        {
            this.reflectable = reflectable;
        }

		public bool Reflectable
		{
			get
			{
				return reflectable;
			}
		}

        public Type ConverterType
        {
            get { return converterType; }
            set 
			{
				// The type is checked by the interface's simple name before it is stored.
				Trace.Assert(value.GetInterface(typeof(IConverter).Name) != null, "ConverterType must implement IConverter interface");
				converterType = value;
			}
        }

        public Type PopulatorType
        {
            get { return populatorType; }
            set 
			{
				Trace.Assert(value.GetInterface(typeof(IPopulator).Name) != null, "PopulatorType must implement IPopulator interface");
				populatorType = value;
			}
        }
    }
}
