/*
 * Class attribute that names the registry hive and path where an object lives. StoragePath joins
 * RootPath and ProjectPath with a backslash. For example, projectPath "Scheduler" with the
 * defaults gives DefaultRootPath followed by "\Scheduler" under LocalMachine. RootKey maps the
 * stored enum to a Registry hive. The static helpers return null when the instance's class has no
 * attribute.
 */
using System;
using System.Reflection;

using Microsoft.Win32;

using BackupAgent.Utils.System;

namespace BackupAgent.Reflection.Serialization.Specific
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public sealed class RegistryStorageAttribute : Attribute
	{
		public const RootRegistryKey DefaultRootKey = RootRegistryKey.LocalMachine;
		public const string DefaultRootPath = @"Software\BackupAgent";

		public readonly string ProjectPath;
		/// <summary>
		/// Stays at DefaultRootPath unless the two- or three-argument constructor replaces it.
		/// </summary>
		public readonly string RootPath = DefaultRootPath;

		private readonly RootRegistryKey rootKey = DefaultRootKey;
		public string StoragePath
		{
			get { return RootPath + @"\" + ProjectPath; }
		}

		public RegistryKey RootKey
		{
			get
			{
				// Each named hive maps to its Registry field; LocalMachine and any value not
				// listed fall through to Registry.LocalMachine.
				switch (rootKey)
				{
					case RootRegistryKey.ClassesRoot:
					{
						return Registry.ClassesRoot;
					}
					case RootRegistryKey.CurrentConfig:
					{
						return Registry.CurrentConfig;
					}
					case RootRegistryKey.CurrentUser:
					{
						return Registry.CurrentUser;
					}
					case RootRegistryKey.DynData:
					{
						return Registry.DynData;
					}
					case RootRegistryKey.PerformanceData:
					{
						return Registry.PerformanceData;
					}
					case RootRegistryKey.Users:
					{
						return Registry.Users;
					}
				}

				return Registry.LocalMachine;
			}
		}

		public RegistryStorageAttribute(string projectPath)
		{
			this.ProjectPath = projectPath;
		}

		/// <summary>
		/// A caller-given rootPath replaces the default prefix but keeps ProjectPath as the last
		/// segment.
		/// </summary>
		public RegistryStorageAttribute(string projectPath, string rootPath) : this(projectPath)
		{
			this.RootPath = rootPath;
		}

		public RegistryStorageAttribute(string projectPath, string rootPath, RootRegistryKey rootKey) : this(projectPath, rootPath)
		{
			this.rootKey = rootKey;
		}

		public static RegistryStorageAttribute GetRegistryStorageAttribute(object instance)
		{
			// The instance must be non-null, because GetType is called on it directly.
			object[] attrs=instance.GetType().GetCustomAttributes(typeof(RegistryStorageAttribute), false);

			return (attrs.Length > 0) ? (attrs[0] as RegistryStorageAttribute) : null;
		}

		public static RegistryKey GetObjectStorageKey(object instance)
		{
			RegistryStorageAttribute attribute = GetRegistryStorageAttribute(instance);
			return (attribute == null) ? null : attribute.RootKey;
		}

		public static string GetObjectStoragePath(object instance)
		{
			RegistryStorageAttribute attribute=GetRegistryStorageAttribute(instance);
			return (attribute == null) ? null : attribute.StoragePath;
		}
	}
}
