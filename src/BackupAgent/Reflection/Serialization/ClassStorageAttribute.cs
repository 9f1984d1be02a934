/*
 * Reads a class-level attribute that sets which members get reflected and where an object is
 * stored. The static helpers look the attribute up on the instance's runtime type. When the
 * instance is null or has no attribute, they fall back to ReflectingMembers.Default and
 * StoragePlacement.Registry. Bindings turns the stored flags into BindingFlags through
 * ReflectionUtils.GetBindings, so callers can use them directly with reflection.
 */
using System;
using System.Reflection;
using BackupAgent.Reflection;
using BackupAgent.Reflection.Facade;

namespace BackupAgent.Reflection.Serialization
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple=false)]
	public sealed class ClassStorageAttribute : Attribute
	{
		private ReflectingMembers reflectionFlags = ReflectingMembers.Default;
		private StoragePlacement placement=StoragePlacement.Registry;

		public ReflectingMembers ReflectionFlags
		{
			get
			{
				return reflectionFlags;
			}
			set
			{
				this.reflectionFlags=value;
			}
		}

		public BindingFlags Bindings
		{
			get
			{
				return ReflectionUtils.GetBindings(ReflectionFlags);
			}
		}

		public StoragePlacement Placement
		{
			get
			{
				return placement;
			}
			set
			{
				placement=value;
			}
		}

		public ClassStorageAttribute(ReflectingMembers reflectionFlags)
		{
			this.reflectionFlags=reflectionFlags;
		}

		public static ClassStorageAttribute GetClassStorageAttribute(object instance)
		{
			if (instance == null)
				return null;

			// Inherit is false, so an attribute placed only on a base class is not found.
			// AllowMultiple is false, so there is at most one match.
			object[] attrs = instance.GetType().GetCustomAttributes(typeof(ClassStorageAttribute), false);
			return (attrs.Length > 0) ? attrs[0] as ClassStorageAttribute : null;
		}

		public static ReflectingMembers GetObjectStorageReflectionFlags(object instance)
		{
			ClassStorageAttribute attribute=GetClassStorageAttribute(instance);
			return (attribute==null)?ReflectingMembers.Default:attribute.ReflectionFlags;
		}

		public static BindingFlags GetObjectStorageBindings(object instance)
		{
			// An object with no attribute still gets bindings, built from
			// ReflectingMembers.Default (fields, public and non-public).
			return ReflectionUtils.GetBindings(GetObjectStorageReflectionFlags(instance));
		}

		public static StoragePlacement GetObjectStoragePlacement(object instance)
		{
			ClassStorageAttribute attribute=GetClassStorageAttribute(instance);
			return (attribute==null)?StoragePlacement.Registry:attribute.Placement;
		}
	}
}
