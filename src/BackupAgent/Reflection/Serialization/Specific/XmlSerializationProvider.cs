/*
 * Implements the storage contract over an XmlDocument, with elements acting as keys. Sub-paths are
 * XPath expressions; backslashes are turned into slashes first, so registry-style paths work
 * unchanged. Member values are placed through XmlMemberStorageAttribute's owner-element and
 * data-node helpers. The multiple-key operations map collections onto repeated elements with the
 * same name, growing or shrinking that set to a requested count.
 */
using System;
using System.Reflection;
using System.Xml;

using BackupAgent.Utils.XML;

namespace BackupAgent.Reflection.Serialization.Specific
{
	public class XmlSerializationProvider : IMultipleSerializationProvider
	{
		#region Key = XmlKeyContainer

		/// <summary>
		/// Wraps an XmlElement. GetKey returns null for containers from other providers, and every
		/// operation treats that as failure.
		/// </summary>
		private class XmlKeyContainer : SerializationKeyContainer
		{
			public XmlKeyContainer(XmlElement key) : base(key)
			{
			}

			public XmlElement Key
			{
				get { return keyValue as XmlElement; }
			}

			public static XmlElement GetKey(SerializationKeyContainer container)
			{
				XmlKeyContainer c = container as XmlKeyContainer;
				return (c == null) ? null : c.Key;
			}
		}

		#endregion

		#region Implementation

		private readonly XmlDocument document;
		private readonly XmlElement root;

		#endregion

		#region Lifecycle

		/// <summary>
		/// The document form roots keys at DocumentElement; the element form takes the document
		/// from the element's OwnerDocument.
		/// </summary>
		public XmlSerializationProvider(XmlDocument document) : this(document, document.DocumentElement)
		{
		}

		public XmlSerializationProvider(XmlElement root) : this(root.OwnerDocument, root)
		{
		}

		public XmlSerializationProvider(XmlDocument document, XmlElement root)
		{
			this.document = document;
			this.root = root;
		}

		#endregion

		#region ISerializationProvider Members

		SerializationKeyContainer ISerializationProvider.RootKey
		{
			get
			{
				// Every read wraps the same root element in a new container.
				return new XmlKeyContainer(this.root);
			}
		}

		bool ISerializationProvider.OpenSubKey(SerializationKeyContainer parentKey, string subPath, out SerializationKeyContainer key, bool create)
		{
			key = null;

			XmlElement parent = XmlKeyContainer.GetKey(parentKey);
			if (parent == null)
				return false;

			// Replace defined path separator with XML path separator
			subPath = subPath.Replace('\\', '/');

			// Only the first matching element is used; if the path matches a non-element node, the
			// result is null.
			XmlElement xKey = parent.SelectSingleNode(subPath) as XmlElement;
			if (create && xKey == null)
				xKey = XMLInterpretter.CreateElement(this.document, subPath, parent, true);

			// The container may wrap null; the returned bool says whether the key exists.
			key = new XmlKeyContainer(xKey);
			return xKey != null;
		}

		bool ISerializationProvider.DeleteSubKey(SerializationKeyContainer parentKey, string subPath)
		{
			XmlElement key = XmlKeyContainer.GetKey(parentKey);
			if (key == null)
				return false;

			// Replace defined path separator with XML path separator
			subPath = subPath.Replace('\\', '/');

			// Removes every node that matches, from the last back to the first, each from its own
			// parent.
			XmlNodeList nodes = key.SelectNodes(subPath);
			for (int i = nodes.Count - 1; i >= 0; i--)
			{
				// Removing node
				nodes[i].ParentNode.RemoveChild(nodes[i]);
			}

			// Reports true even when nothing matched, as long as the parent key was valid.
			return true;
		}

		bool ISerializationProvider.ReadValue(MemberInfo member, out object value, SerializationKeyContainer key)
		{
			value = null;

			XmlElement xKey = XmlKeyContainer.GetKey(key);
			if (xKey == null)
				return false;

			// Getting node
			XmlNode node = XmlMemberStorageAttribute.GetMemberDataNode(member, xKey, false);
			if (node != null)
			{
				// The value always comes back as a string, or null; a missing data node makes the
				// read fail.
				value = node.Value;
				return true;
			}

			return false;
		}

		bool ISerializationProvider.WriteValue(MemberInfo member, object value, SerializationKeyContainer key)
		{
			XmlElement xKey = XmlKeyContainer.GetKey(key);
			if (xKey == null)
				return false;

			// A non-null value is written as its ToString text, creating the owner element and
			// data node as needed. A null value removes the stored data instead.
			if (value != null)
			{
				// Setting nodes valule
				XmlNode node = XmlMemberStorageAttribute.GetMemberDataNode(member, xKey, true);
				node.Value = value.ToString();
			}
			else
			{
				XmlStorageMode m = XmlMemberStorageAttribute.GetMemberStorageMode(member);
				switch (m)
				{
					case XmlStorageMode.Attribute:
					{
						// An Attribute-mode member's attribute sits on the key itself, so removing
						// it by name is enough.
						xKey.RemoveAttribute(member.Name);
						break;
					}
					default:
					{
						// Removing node
						XmlElement xMemberKey = XmlMemberStorageAttribute.GetMemberOwnerElement(member, xKey, false);
						if (xMemberKey != null)
						{
							// An inline member shares the key element, so clearing means emptying
							// the key's child nodes; a member with its own element has that
							// element removed.
							if (xMemberKey.Equals(xKey))
								XMLInterpretter.ClearChildNodes(xKey);
							else
								xKey.RemoveChild(xMemberKey);
						}

						break;
					}
				}
			}

			return true;
		}

		#endregion

		#region IMultipleSerializationProvider Members

		/// <summary>
		/// Wraps each match in a container, in document order. The foreach casts each node to
		/// XmlElement, so every match must be an element.
		/// </summary>
		private bool DoSelectSubKeys(XmlElement parent, string subPath, out SerializationKeyContainer[] subKeys)
		{
			subKeys = null;

			XmlNodeList nodes = parent.SelectNodes(subPath);
			if (nodes != null)
			{
				subKeys=new SerializationKeyContainer[nodes.Count];
				int i = 0;

				foreach (XmlElement node in nodes)
				{
					// Reference child node key
					subKeys[i++] = new XmlKeyContainer(node);
				}
			}

			return subKeys != null;
		}

		bool IMultipleSerializationProvider.SelectSubKeys(SerializationKeyContainer parentKey, string subPath, out SerializationKeyContainer[] subKeys)
		{
			subKeys = null;

			// If no key exists or none sub-keys we just return
			XmlElement parent = XmlKeyContainer.GetKey(parentKey);
			if (parent == null)
				return false;

			// Replace defined path separator with XML path separator
			subPath = subPath.Replace('\\', '/');

			return DoSelectSubKeys(parent, subPath, out subKeys);
		}

		bool IMultipleSerializationProvider.CreateSubKeys(SerializationKeyContainer parentKey, string subPath, out SerializationKeyContainer[] subKeys, int count)
		{
			subKeys = null;

			// If no key exists or none sub-keys we just return
			XmlElement parent = XmlKeyContainer.GetKey(parentKey);
			if (parent == null)
				return false;

			// Replace defined path separator with XML path separator
			subPath = subPath.Replace('\\', '/');

			// Getting list of elements to count and then removed children not needed anymore
			XmlNodeList nodes = parent.SelectNodes(subPath);
			// Example: count 3 with 5 matches gives -2, so the first two matches are removed;
			// count 2 with no matches gives 2, so two elements are created.
			int toCreate = count - nodes.Count;

			if (nodes != null)
			{
				// Ensure not more than count nodes
				if (toCreate < 0)
				{
					// Removing extra none needed elements
					foreach (XmlNode node in nodes)
					{
						node.ParentNode.RemoveChild(node);
						if (++toCreate >= 0)
							break;
					}
				}

				while (toCreate-- > 0)
				{
					// Adding nodes not found
					XMLInterpretter.CreateElement(parent.OwnerDocument, subPath, parent, false);
				}
			}

			// Validate array collection size
			return DoSelectSubKeys(parent, subPath, out subKeys) && subKeys.Length == count;
		}

		#endregion
	}
}
