/*
 * Static entry points that move an object to and from an XML file or document. The file name comes
 * from XmlClassStorageAttribute. The object's root element is found, or created when writing, by
 * the class's root path, and BaseSerializer then runs over an XmlSerializationProvider rooted
 * there. File reads and writes are tried up to ten times with 25 ms pauses; if every try fails,
 * the last exception is thrown.
 */
using System;
using System.Diagnostics;

using SystemRef=BackupAgent.Utils.System;
using BackupAgent.Utils.XML;

using System.Xml;
using System.Threading;
using System.IO;

namespace BackupAgent.Reflection.Serialization.Specific
{
	public class XmlSerializer : BaseSerializer
	{
		#region Serialization

		private XmlSerializer(XmlElement root) : base(new XmlSerializationProvider(root))
		{
		}

		public static void ReadObject(object obj)
		{
			Trace.Assert(obj!=null, "Object to Serialize cannot be null");

			// Getting file path for reading from registry per project
			string file = XmlClassStorageAttribute.GetObjectStorageFileName(obj);
			ReadObject(obj, file);
		}

		public static void ReadObject(object obj, string fileName)
		{
			Trace.Assert(obj != null, "Object to Serialize cannot be null");

			// With no file, the object keeps its current values.
			if (!File.Exists(fileName))
				return;

			// Saving reporting due to exceptions
			Exception last=null;
			// Any exception inside the try counts as a failed attempt, including one from parsing
			// or from DoReadObject, so such errors are also retried.
			for (int i = 0; i < 10; i++)
			{
				try
				{
					using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
					{
						// An empty file is treated as nothing to read and returns without error.
						if (fs.Length > 0)
						{
							XmlDocument document = new XmlDocument();
							// With no resolver, external DTDs and entities are not fetched while
							// loading.
							document.XmlResolver = null;
							document.Load(fs);
							// The file is closed before values are applied, so it is not held open
							// during deserialization.
							fs.Close();

							ReadObject(obj, document);
						}
					}

					return;
				}
				catch (Exception ex)
				{
					last = ex;
					Thread.Sleep(25);
				}
			}

			if (last != null)
				throw last;
		}

		public static void ReadObject(object obj, XmlDocument document)
		{
			string root = XmlClassStorageAttribute.GetObjectStorageRootPath(obj);
			// The root path is evaluated as XPath from the document node; if no element matches,
			// nothing is read.
			XmlElement element = document.SelectSingleNode(root) as XmlElement;
			if (element == null)
				return;

			XmlSerializer serializer = new XmlSerializer(element);
			serializer.DoReadObject(obj);
		}

		public static void WriteObject(object obj)
		{
			Trace.Assert(obj != null, "Object to Serialize cannot be null");

			// Getting file path for writting from registry per project
			string file = XmlClassStorageAttribute.GetObjectStorageFileName(obj);
			WriteObject(obj, file);
		}

		public static void WriteObject(object obj, string fileName)
		{
			Trace.Assert(obj != null, "Object to Serialize cannot be null");
			// If the target folder cannot be ensured, the write is skipped silently.
			if (!SystemRef.Win32.ForceDirectories(Path.GetDirectoryName(fileName)))
				return;

			// Saving reporting due to exceptions
			Exception last=null;
			for (int i = 0; i < 10; i++)
			{
				try
				{
					// The existing file is loaded so that content outside this object's root
					// element survives the rewrite.
					using (FileStream fs = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite))
					{
						XmlDocument document = new XmlDocument();
						if (fs.Length > 0)
						{
							document.Load(fs);
						}

						XmlElement element = WriteObject(obj, document);
						if (element != null)
						{
							// Rewinding and truncating stops a shorter new document from being
							// followed by leftover bytes of the old one.
							fs.Position = 0;
							fs.SetLength(0);

							document.Save(fs);
						}
					}

					return;
				}
				catch (Exception ex)
				{
					last = ex;
					Thread.Sleep(25);
				}
			}

			if (last != null)
				throw last;
		}

		public static XmlElement WriteObject(object obj, XmlDocument document)
		{
			string root = XmlClassStorageAttribute.GetObjectStorageRootPath(obj);
			// Reuses the object's existing root element or creates it directly under the document.
			XmlElement element = (document.SelectSingleNode(root) as XmlElement) ??
				XMLInterpretter.CreateElement(document, root, document, true);
			if (element == null)
				return null;

			XmlSerializer serializer = new XmlSerializer(element);
			serializer.DoWriteObject(obj);

			return element;
		}

		#endregion
	}
}
