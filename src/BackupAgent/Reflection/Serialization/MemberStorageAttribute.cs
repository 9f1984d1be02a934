/*
 * Per-member attribute that controls whether a member is stored, under which sub-path, with which
 * security key, and whether an instance may be created. The static helpers give defaults when the
 * attribute is absent: storable true, security key null, creation false. A sub-path resolves to
 * the attribute's Path if set. Otherwise it is an empty string for members that
 * SerializationStrategies treats as inline, or the member's name for the rest.
 */
using System;
using System.Reflection;
using RefUtils = BackupAgent.Reflection.Facade.ReflectionUtils;

namespace BackupAgent.Reflection.Serialization
{
	[AttributeUsage(AttributeTargets.Property|AttributeTargets.Field|AttributeTargets.Event, AllowMultiple=false)]
	public class MemberStorageAttribute : Attribute
	{
		private bool canCreate=false;
		private string securityKey;
		public readonly string Path;
		/// <summary>
		/// Defaults to true; only the constructors that take a bool can exclude a member.
		/// </summary>
		public readonly bool Storable=true;

		#region Properties

		public string SecurityKey
		{
			get { return this.securityKey; }
			set { this.securityKey = value; }
		}

		public bool CanCreate
		{
			get { return this.canCreate; }
			set { this.canCreate = value; }
		}

		#endregion

		public MemberStorageAttribute()
		{
		}

		public MemberStorageAttribute(bool storable)
		{
			this.Storable=storable;
		}

		public MemberStorageAttribute(string path)
		{
			this.Path=path;
		}

		public MemberStorageAttribute(string path, bool storable) : this(path)
		{
			this.Storable=storable;
		}

		public static MemberStorageAttribute GetMemberStorageAttribute(MemberInfo member)
		{
			object[] attrs = member.GetCustomAttributes(typeof(MemberStorageAttribute), false);
			return (attrs.Length > 0) ? attrs[0] as MemberStorageAttribute : null;
		}

		public static bool IsMemberStorable(MemberInfo member)
		{
			MemberStorageAttribute a=GetMemberStorageAttribute(member);
			// A member with no attribute counts as storable, so exclusion has to be explicit.
			return (a==null)?true:a.Storable;
		}

		public static string GetMemberSecurityKey(MemberInfo member)
		{
			MemberStorageAttribute a = GetMemberStorageAttribute(member);
			return (a == null) ? null : a.SecurityKey;
		}

		public static string GetFieldStorageSubPath(object instance, FieldInfo field)
		{
			MemberStorageAttribute attribute=GetMemberStorageAttribute(field);
			string path=String.Empty;
			if (attribute!=null)
				path=attribute.Path;

			// No explicit path defined; in the case the member is not an strategy member we use member name
			if (String.IsNullOrEmpty(path))
				path=(SerializationStrategies.IsInlineMember(field)?String.Empty:field.Name);

			return path;
		}

		public static string GetPropertyStorageSubPath(object instance, PropertyInfo property)
		{
			MemberStorageAttribute attribute=GetMemberStorageAttribute(property);
			string path=String.Empty;
			if (attribute!=null)
				path=attribute.Path;

			// No explicit path defined; in the case the member is not an strategy member we use member name
			if (String.IsNullOrEmpty(path))
				path=(SerializationStrategies.IsInlineMember(property)?String.Empty:property.Name);

			return path;
		}

		public static bool CanCreateMemberInstance(MemberInfo member)
		{
			MemberStorageAttribute a=GetMemberStorageAttribute(member);
			// Creation is allowed only when an attribute is present and sets CanCreate.
			return (a != null) ? a.CanCreate : false;
		}
	}
}
