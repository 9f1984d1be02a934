using System;
using System.Text;
using BackupAgent.Reflection.Facade;
using System.Reflection;
using System.Globalization;
using BackupAgent.Utils.Text;
using BackupAgent.Utils;
using BackupAgent.Reflection.Convertion;

namespace BackupAgent.Reflection.Serialization
{
	/// <summary>
	/// Base class for serializers and deserializer
	/// </summary>
	public abstract class BaseSerializer
	{
		/// <summary>
		/// Initializes a new instance of the BaseSerializer class.
		/// </summary>
		public BaseSerializer(ISerializationProvider storageProvider)
		{
			// Every read and write goes through this provider. Collection serializers also pick it
			// up through this internal field.
			this.storageProvider = storageProvider;
		}

		#region ReflectionFlags
		ReflectingMembers reflectionFlags;
		/// <summary>
		/// Defines what the serialized should take into account when serializing
		/// </summary>
		protected ReflectingMembers ReflectionFlags
		{
			get { return reflectionFlags; }
			set 
			{
				reflectionFlags = value;
				// BindingFlags is rebuilt on every assignment, so it always matches
				// ReflectionFlags. Writing to reflectionFlags directly would leave the two out of
				// step.
				bindingFlags = ReflectionUtils.GetBindings(ReflectionFlags);
			}
		}
		#endregion

		#region BindingFlags
		BindingFlags bindingFlags;
		/// <summary>
		/// The BindingFlags based on ReflectionFlags
		/// </summary>
		protected BindingFlags BindingFlags
		{
			get { return bindingFlags; }
		}
		#endregion

		/// <summary>
		/// Key applied to inline values at the current nesting level. When it is null or empty,
		/// values are passed to the provider unchanged.
		/// </summary>
		internal string CurrentSecurityKey;

		internal ISerializationProvider storageProvider;

		/// <summary>
		/// Push a security key into the serializer instance to be used as 
		/// a secure key to be stored with the serialized object
		/// </summary>
		/// <param name="member"></param>
		/// <param name="newSecurityKey"></param>
		/// <param name="oldSecurityKey"></param>
		protected virtual void PushSecurityKey(MemberInfo member, out string newSecurityKey, out string oldSecurityKey)
		{
			// A member without its own key inherits the enclosing one, because CurrentSecurityKey
			// is only replaced when the member declares a non-empty key. Callers must hand both
			// out values to PopSecurityKey in a finally block, so a nested key does not carry over
			// to the following siblings.
			oldSecurityKey = CurrentSecurityKey;
			newSecurityKey = MemberStorageAttribute.GetMemberSecurityKey(member);
			if (!string.IsNullOrEmpty(newSecurityKey))
			{
				CurrentSecurityKey = newSecurityKey;
			}
		}

		/// <summary>
		/// Pops the security key previously pushed to the seralizer instance
		/// </summary>
		/// <param name="newSecurityKey"></param>
		/// <param name="oldSecurityKey"></param>
		protected virtual void PopSecurityKey(string newSecurityKey, string oldSecurityKey)
		{
			// Restores only when PushSecurityKey actually replaced the key, using the same
			// non-empty test.
			if (!string.IsNullOrEmpty(newSecurityKey))
			{
				CurrentSecurityKey = oldSecurityKey;
			}
		}

		/// <summary>
		/// Writes a inline value (primitive) to the serialization storage
		/// </summary>
		/// <param name="member"></param>
		/// <param name="value"></param>
		/// <param name="key"></param>
		protected virtual void WriteInlineValue(MemberInfo member, object value, SerializationKeyContainer key)
		{
			// Null is passed through as null. Any other value is turned into its string form
			// before the key is applied.
			if (value != null && !string.IsNullOrEmpty(CurrentSecurityKey))
			{
				value = Encriptor.XOREncript(value.ToString(), CurrentSecurityKey);
			}
			storageProvider.WriteValue(member, value, key);
		}

		/// <summary>
		/// Internal method to allow accessibility via collections
		/// </summary>
		/// <param name="member"></param>
		/// <param name="value"></param>
		/// <param name="key"></param>
		internal void DoWriteInlineValue(MemberInfo member, object value, SerializationKeyContainer key)
		{
			WriteInlineValue(member, value, key);
		}

		/// <summary>
		/// Internal method to allow accessibility via collections
		/// </summary>
		/// <param name="member"></param>
		/// <param name="value"></param>
		/// <param name="key"></param>
		internal void DoReadInlineValue(MemberInfo member, out object value, SerializationKeyContainer key)
		{
			// Only fields and properties supply a target type. For any other member requiredType
			// stays null and the stored value is returned without conversion.
			FieldInfo field = member as FieldInfo;
			PropertyInfo property = member as PropertyInfo;

			Type requiredType = null;
			if (field != null)
			{
				requiredType = field.FieldType;
			}
			else if (property != null)
			{
				requiredType = property.PropertyType;
			}

			// This overload returns no success flag. Use the four-argument overload when a missing
			// value must be told apart from a stored one.
			this.ReadInlineValue(member, out value, key, requiredType);
		}

		/// <summary>
		/// Reads a inline value from storage
		/// </summary>
		/// <param name="member"></param>
		/// <param name="value"></param>
		/// <param name="key"></param>
		/// <param name="requiredType"></param>
		/// <returns></returns>
		protected virtual bool ReadInlineValue(MemberInfo member, out object value, SerializationKeyContainer key, Type requiredType)
		{
			bool result = storageProvider.ReadValue(member, out value, key);
			
			// The key is reversed before conversion, because on write it was applied to the string
			// form. When the provider reports nothing stored, callers leave their member
			// untouched.
			if (result)
			{
				if (value != null && !string.IsNullOrEmpty(CurrentSecurityKey))
				{
					value = Encriptor.XORDecript(value.ToString(), CurrentSecurityKey);
				}

				if (value != null && requiredType != null)
				{
					value = ConvertationManager.Convert(value, requiredType, null, value);
				}
			}

			return result;
		}

		/// <summary>
		/// Internal method to allow accessibility via collections
		/// </summary>
		/// <param name="member"></param>
		/// <param name="value"></param>
		/// <param name="key"></param>
		/// <param name="requiredType"></param>
		/// <returns></returns>
		internal bool DoReadInlineValue(MemberInfo member, out object value, SerializationKeyContainer key, Type requiredType)
		{
			return this.ReadInlineValue(member, out value, key, requiredType);
		}

		/// <summary>
		/// Writes a inline field to Serialization Provider storage
		/// </summary>
		/// <param name="instance"></param>
		/// <param name="field"></param>
		/// <param name="key"></param>
		public virtual void WriteObjectInlineField(object instance, FieldInfo field, SerializationKeyContainer key)
		{
			object value = field.GetValue(instance);

			// A null member is still written, as an empty string, rather than being omitted.
			string s = string.Empty;

			if (value != null)
			{

				string strType = value.GetType().FullName;

				// Float, double and DateTime are written with fixed culture settings, so a value
				// saved under one regional setting parses back under another. For example, 1.5 is
				// stored as "1.5" and not "1,5".
				if (strType.Equals("System.DateTime"))
				{
					s = ((DateTime)value).ToString("G", DateTimeFormatInfo.InvariantInfo);
				}
				else if (strType.Equals("System.Single"))
				{
					// Float uses the en-US number settings, while double uses the invariant ones.
					s = ((float)value).ToString(new CultureInfo("en-US").NumberFormat);
				}
				else if (strType.Equals("System.Double"))
				{
					s = ((Double)value).ToString(NumberFormatInfo.InvariantInfo);
				}
				else
				{
					s = value.ToString();
				}
			}

			this.WriteInlineValue(field, s, key);
		}

		/// <summary>
		/// Writes a object element field to Serialization Provider storage including all primitive fields of the object element
		/// </summary>
		/// <param name="instance"></param>
		/// <param name="field"></param>
		/// <param name="key"></param>
		public virtual void WriteObjectElementField(object instance, FieldInfo field, SerializationKeyContainer key)
		{
			object value = field.GetValue(instance);

			// A null member writes nothing here. When the member lives under a sub path,
			// WriteObjectFields has already deleted its subkey.
			if (value == null)
				return;

			// The nested object is written with its own class storage flags, not the parent's.
			this.WriteObjectMembers(value, key);
		}

		/// <summary>
		/// Writes a several fields of a instance bypassing all reflection flags
		/// </summary>
		/// <param name="instance"></param>
		/// <param name="fields"></param>
		/// <param name="root"></param>
		protected virtual void WriteObjectFields(object instance, FieldInfo[] fields, SerializationKeyContainer root)
		{
			if (instance == null)
				return;

			// Every field passed in is considered. Filtering is done only by the storage attribute
			// and the EventHandler check below.
			foreach (FieldInfo field in fields)
			{
				string newSecKey;
				string oldSecKey;

				// The key is pushed before the checks that can continue, so the finally always has
				// a matching pair to pop.
				PushSecurityKey(field, out newSecKey, out oldSecKey);

				try
				{
					if (!MemberStorageAttribute.IsMemberStorable(field))
						continue;

					if (field.FieldType.FullName == "System.EventHandler")
						continue;

					// An empty sub path stores the field as a single value directly under root.
					// Otherwise the field gets its own subkey and a strategy chosen from its type.
					string subKeyName = MemberStorageAttribute.GetFieldStorageSubPath(instance, field);

					if (string.IsNullOrEmpty(subKeyName))
					{
						WriteObjectInlineField(instance, field, root);
					}
					else
					{
						// A null value under a sub path removes the old subkey, so a later read
						// cannot restore a stale value.
						if (field.GetValue(instance) == null)
						{
							storageProvider.DeleteSubKey(root, subKeyName);
							continue;
						}
						// If the subkey cannot be opened, the field is skipped without an error.
						if (!storageProvider.OpenSubKey(root, subKeyName, out SerializationKeyContainer newRoot, true))
							continue;
						try
						{
							SerializationStrategies.GetMemberStrategy(instance, field).WriteField(this, instance, field, newRoot);
						}
						finally
						{
							// The opened subkey is disposed even if the strategy throws.
							newRoot.Dispose();
						}
					}
				}
				finally
				{
					PopSecurityKey(newSecKey, oldSecKey);
				}
			}
		}

		/// <summary>
		/// Writes a inline property to Serialization storage
		/// </summary>
		/// <param name="instance"></param>
		/// <param name="property"></param>
		/// <param name="key"></param>
		public virtual void WriteObjectInlineProperty(object instance, PropertyInfo property, SerializationKeyContainer key)
		{

			object value = property.GetValue(instance, null);

			string s;
			// Same fixed-culture formatting as WriteObjectInlineField. The type is matched by
			// Type.ToString, which gives the full name for these types.
			if (value != null && value.GetType().ToString() == "System.Single")
			{
				s = ((float)value).ToString(new CultureInfo("en-US").NumberFormat);
			}
			else if (value != null && value.GetType().ToString() == "System.DateTime")
			{
				s = ((DateTime)value).ToString("G", DateTimeFormatInfo.InvariantInfo);
			}
			else if (value != null && value.GetType().ToString() == "System.Double")
			{
				s = ((Double)value).ToString(NumberFormatInfo.InvariantInfo);
			}
			else
			{
				s = value != null ? value.ToString() : string.Empty;
			}

			this.WriteInlineValue(property, s, key);
		}

		/// <summary>
		/// Writes a object element property to Serialization storage
		/// </summary>
		/// <param name="instance"></param>
		/// <param name="property"></param>
		/// <param name="key"></param>
		public virtual void WriteObjectElementProperty(object instance, PropertyInfo property, SerializationKeyContainer key)
		{
			object value = property.GetValue(instance, null);

			if (value == null)
				return;
			this.WriteObjectMembers(value, key);
		}

		/// <summary>
		/// Writes a several properties bypassing all reflection flags
		/// </summary>
		/// <param name="instance"></param>
		/// <param name="properties"></param>
		/// <param name="root"></param>
		protected virtual void WriteObjectProperties(object instance, PropertyInfo[] properties, SerializationKeyContainer root)
		{
			if (instance == null)
				return;

			foreach (PropertyInfo property in properties)
			{
				// Unlike fields, the key is pushed only for storable properties, and there is no
				// EventHandler check.
				if (MemberStorageAttribute.IsMemberStorable(property))
				{
					string newSecKey;
					string oldSecKey;

					PushSecurityKey(property, out newSecKey, out oldSecKey);

					try
					{
						string subKeyName = MemberStorageAttribute.GetPropertyStorageSubPath(instance, property);

						if (string.IsNullOrEmpty(subKeyName))
						{
							WriteObjectInlineProperty(instance, property, root);
						}
						else
						{
							// The getter runs here and again inside the strategy, so it is called
							// at least twice for a sub path property.
							if (property.GetValue(instance, null) == null)
							{
								storageProvider.DeleteSubKey(root, subKeyName);
								continue;
							}
							if (!storageProvider.OpenSubKey(root, subKeyName, out SerializationKeyContainer newRoot, true))
								continue;
							try
							{
								SerializationStrategies.GetMemberStrategy(instance, property).WriteProperty(this, instance, property, newRoot);
							}
							finally
							{
								newRoot.Dispose();
							}
						}
					}
					finally
					{
						PopSecurityKey(newSecKey, oldSecKey);
					}
				}
			}
		}

		/// <summary>
		/// Writes a instance members based on its class declaration and the reflectionFlags property value
		/// </summary>
		/// <param name="instance"></param>
		/// <param name="root"></param>
		protected virtual void WriteObjectMembers(object instance, SerializationKeyContainer root)
		{
			// The flags are saved and restored because a nested object replaces them with its own.
			// Without the finally, the property pass at the end would use a child's binding flags
			// after fields had recursed into it.
			ReflectingMembers storedFlags = this.ReflectionFlags;
			try
			{
				ReflectionFlags = ClassStorageAttribute.GetObjectStorageReflectionFlags(instance);

				if ((this.ReflectionFlags & ReflectingMembers.Fields) > 0)
				{
					this.WriteObjectFields(instance, instance.GetType().GetFields(this.BindingFlags), root);
				}

				if ((this.ReflectionFlags & ReflectingMembers.Properties) > 0)
				{
					this.WriteObjectProperties(instance, instance.GetType().GetProperties(this.BindingFlags), root);
				}
			}
			finally
			{
				ReflectionFlags = storedFlags;
			}
		}

		/// <summary>
		/// Internal method to allow accessibility via collections
		/// </summary>
		/// <param name="instance"></param>
		/// <param name="root"></param>
		internal void DoWriteObjectMembers(object instance, SerializationKeyContainer root)
		{
			WriteObjectMembers(instance, root);
		}



		/// <summary>
		/// Reads a inline field from Serialization storage
		/// </summary>
		/// <param name="instance"></param>
		/// <param name="field"></param>
		/// <param name="key"></param>
		public virtual void ReadObjectInlineField(object instance, FieldInfo field, SerializationKeyContainer key)
		{
			// The field is assigned only when a value was stored, so unsaved fields keep their
			// current value.
			if (ReadInlineValue(field, out object value, key, field.FieldType))
			{
				field.SetValue(instance, value);
			}
		}

		/// <summary>
		/// Reads a object element field from Serialization storage including all primitive fields of the object element
		/// </summary>
		/// <param name="instance"></param>
		/// <param name="field"></param>
		/// <param name="key"></param>
		public virtual void ReadObjectElementField(object instance, FieldInfo field, SerializationKeyContainer key)
		{
			object value = field.GetValue(instance);

			// An existing instance is filled in place. A new one is created only when the member
			// is null and the attribute allows it; Activator.CreateInstance needs a public
			// parameterless constructor.
			if (value == null)
			{
				if (!MemberStorageAttribute.CanCreateMemberInstance(field))
					return;

				value = Activator.CreateInstance(field.FieldType);
				// The new instance is attached before its members are read, so the parent keeps it
				// even if reading fails partway.
				field.SetValue(instance, value);
			}

			this.ReadObjectMembers(value, key);
		}

		/// <summary>
		/// Reads a object element property from Serialization storage
		/// </summary>
		/// <param name="instance"></param>
		/// <param name="property"></param>
		/// <param name="key"></param>
		public virtual void ReadObjectElementProperty(object instance, PropertyInfo property, SerializationKeyContainer key)
		{
			object value = property.GetValue(instance, null);

			if (value == null)
			{
				if (!MemberStorageAttribute.CanCreateMemberInstance(property))
					return;

				value = Activator.CreateInstance(property.PropertyType);
				property.SetValue(instance, value, null);
			}

			this.ReadObjectMembers(value, key);
		}

		/// <summary>
		/// Reads sevral fields from Serialization storage bypassing all reflection flags
		/// </summary>
		/// <param name="instance"></param>
		/// <param name="fields"></param>
		/// <param name="root"></param>
		protected virtual void ReadObjectFields(object instance, FieldInfo[] fields, SerializationKeyContainer root)
		{
			if (instance == null)
				return;

			foreach (FieldInfo field in fields)
			{
				if (MemberStorageAttribute.IsMemberStorable(field))
				{
					string newSecKey;
					string oldSecKey;

					PushSecurityKey(field, out newSecKey, out oldSecKey);

					try
					{
						string subKeyName = MemberStorageAttribute.GetFieldStorageSubPath(instance, field);

						if (string.IsNullOrEmpty(subKeyName))
						{
							ReadObjectInlineField(instance, field, root);
						}
						else
						{
							// A missing subkey leaves the field as it is, so defaults survive for
							// data that was never written.
							if (!storageProvider.OpenSubKey(root, subKeyName, out SerializationKeyContainer newRoot, false))
								continue;
							try
							{
								SerializationStrategies.GetMemberStrategy(instance, field).ReadField(this, instance, field, newRoot);
							}
							finally
							{
								newRoot.Dispose();
							}
						}
					}
					finally
					{
						PopSecurityKey(newSecKey, oldSecKey);
					}
				}
			}
		}

		/// <summary>
		/// Reads a inline property from Serialization storage
		/// </summary>
		/// <param name="instance"></param>
		/// <param name="property"></param>
		/// <param name="key"></param>
		public virtual void ReadObjectInlineProperty(object instance, PropertyInfo property, SerializationKeyContainer key)
		{
			// The property setter runs only when a value was stored.
			if (ReadInlineValue(property, out object value, key, property.PropertyType))
			{
				property.SetValue(instance, value, null);
			}
		}

		/// <summary>
		/// Reads sevral properties from Serialization storage bypassing all reflection flags
		/// </summary>
		/// <param name="instance"></param>
		/// <param name="properties"></param>
		/// <param name="root"></param>
		protected virtual void ReadObjectProperties(object instance, PropertyInfo[] properties, SerializationKeyContainer root)
		{
			if (instance == null)
				return;

			foreach (PropertyInfo property in properties)
			{
				if (MemberStorageAttribute.IsMemberStorable(property))
				{
					string newSecKey;
					string oldSecKey;

					PushSecurityKey(property, out newSecKey, out oldSecKey);

					try
					{
						string subKeyName = MemberStorageAttribute.GetPropertyStorageSubPath(instance, property);

						if (string.IsNullOrEmpty(subKeyName))
						{
							ReadObjectInlineProperty(instance, property, root);
						}
						else
						{
							// A missing subkey leaves the property as it is.
							if (!storageProvider.OpenSubKey(root, subKeyName, out SerializationKeyContainer newRoot, false))
								continue;
							try
							{
								SerializationStrategies.GetMemberStrategy(instance, property).ReadProperty(this, instance, property, newRoot);
							}
							finally
							{
								newRoot.Dispose();
							}
						}
					}
					finally
					{
						PopSecurityKey(newSecKey, oldSecKey);
					}
				}
			}
		}

		/// <summary>
		/// Reads a instance members based on its class declaration and the reflectionFlags property value
		/// </summary>
		/// <param name="instance"></param>
		/// <param name="root"></param>
		protected virtual void ReadObjectMembers(object instance, SerializationKeyContainer root)
		{
			// Saved and restored for the same reason as in WriteObjectMembers.
			ReflectingMembers storedFlags = this.ReflectionFlags;
			try
			{
				ReflectionFlags = ClassStorageAttribute.GetObjectStorageReflectionFlags(instance);

				if ((this.ReflectionFlags & ReflectingMembers.Fields) > 0)
				{
					this.ReadObjectFields(instance, instance.GetType().GetFields(this.BindingFlags), root);
				}

				if ((this.ReflectionFlags & ReflectingMembers.Properties) > 0)
				{
					this.ReadObjectProperties(instance, instance.GetType().GetProperties(this.BindingFlags), root);
				}
			}
			finally
			{
				ReflectionFlags = storedFlags;
			}
		}

		/// <summary>
		/// Internal method to allow accessibility via collections
		/// </summary>
		/// <param name="instance"></param>
		/// <param name="root"></param>
		internal void DoReadObjectMembers(object instance, SerializationKeyContainer root)
		{
			ReadObjectMembers(instance, root);
		}

		/// <summary>
		/// Performs object serialization
		/// </summary>
		/// <param name="obj"></param>
		protected void DoWriteObject(object obj)
		{
			System.Diagnostics.Trace.Assert(obj != null, "Object to Serialize cannot be null");
			System.Diagnostics.Trace.Assert(this.storageProvider != null, "Storage serialization provider cannot be null");

			// The root key is disposed when the write ends, even on failure.
			using (SerializationKeyContainer key = this.storageProvider.RootKey)
			{
				// Sets the object's own flags before the call, so the value WriteObjectMembers
				// saves and restores is this object's.
				ReflectionFlags = ClassStorageAttribute.GetObjectStorageReflectionFlags(obj);
				WriteObjectMembers(obj, key);
			}
		}

		/// <summary>
		/// Performs object deserialization
		/// </summary>
		/// <param name="obj"></param>
		protected void DoReadObject(object obj)
		{
			System.Diagnostics.Trace.Assert(obj != null, "Object to Serialize cannot be null");
			System.Diagnostics.Trace.Assert(this.storageProvider != null, "Storage serialization provider cannot be null");

			using (SerializationKeyContainer key = this.storageProvider.RootKey)
			{
				// Same ordering as DoWriteObject.
				ReflectionFlags = ClassStorageAttribute.GetObjectStorageReflectionFlags(obj);
				this.ReadObjectMembers(obj, key);
			}
		}
	}
}
