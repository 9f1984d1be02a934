/*
 * Class attribute that names the XML file and the root element used to store an object. The file
 * name is mapped either against the application's startup folder (when RelativePerProject is set)
 * or against a folder from Win32.GetClientApplicationData. The root path falls back to the class's
 * simple type name, which XmlSerializer then uses as an XPath from the document.
 */
using System;
using SystemRef=BackupAgent.Utils.System;
using Application=System.Windows.Forms.Application;

namespace BackupAgent.Reflection.Serialization.Specific
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple=false)]
	public class XmlClassStorageAttribute : Attribute
	{
		private bool relativePerProject;
		/// <summary>
		/// Set once when the attribute is built; it is used only when RelativePerProject is false.
		/// </summary>
		private string fileFolderPath = SystemRef.Win32.GetClientApplicationData();

		public readonly string FileName;
		public readonly string RootPath;

		public bool RelativePerProject
		{
			get
			{
				return this.relativePerProject;
			}
			set
			{
				this.relativePerProject = value;

				// Turning the flag off refreshes the folder. Turning it on leaves the folder as
				// is, because Application.StartupPath is used instead.
				if (!this.relativePerProject)
					this.fileFolderPath = SystemRef.Win32.GetClientApplicationData();
			}
		}

		public XmlClassStorageAttribute(string fileName) : this(fileName, null)
		{
		}

		public XmlClassStorageAttribute(string fileName, string rootPath)
		{
			this.FileName = fileName;
			this.RootPath = rootPath;
		}

		public static XmlClassStorageAttribute GetObjectStorageAttribute(object obj)
		{
			object[] attrs = obj.GetType().GetCustomAttributes(typeof(XmlClassStorageAttribute), false);
			return (attrs.Length > 0) ? attrs[0] as XmlClassStorageAttribute : null;
		}

		public static string GetObjectStorageFileName(object obj)
		{
			XmlClassStorageAttribute c=GetObjectStorageAttribute(obj);
			string file=(c==null) ? null : c.FileName;
			// A null or empty FileName is returned unchanged, unmapped.
			if (c != null && !string.IsNullOrEmpty(file))
			{
				if (c.RelativePerProject)
					file = SystemRef.Win32.MapPath(Application.StartupPath, file);
				else
					file = SystemRef.Win32.MapPath(c.fileFolderPath, file);
			}

			return file;
		}

		public static string GetObjectStorageRootPath(object obj)
		{
			XmlClassStorageAttribute c=GetObjectStorageAttribute(obj);
			// Example: a class "Settings" with no RootPath is stored under the root element
			// "Settings".
			return (c == null || String.IsNullOrEmpty(c.RootPath)) ? obj.GetType().Name : c.RootPath;
		}

		public static bool IsObjectStoragePathRelative(object obj)
		{
			XmlClassStorageAttribute c=GetObjectStorageAttribute(obj);
			return (c == null) ? false : c.RelativePerProject;
		}
	}
}
