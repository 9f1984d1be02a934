/*
 * Per-member attribute that sets how an XML value is held (attribute, text, CDATA or comment) and
 * whether the member is inline. GetMemberOwnerElement picks the element that owns the member's
 * data, and GetMemberDataNode picks the node whose Value carries it; either can create missing
 * nodes. XmlSerializationProvider reads and writes values only through these two helpers.
 */
using System;
using System.Reflection;
using System.Xml;

namespace BackupAgent.Reflection.Serialization.Specific
{
	[AttributeUsage(AttributeTargets.Property|AttributeTargets.Field, AllowMultiple=false)]
	public class XmlMemberStorageAttribute : Attribute
	{
		/// <summary>
		/// Members with no attribute are stored as text.
		/// </summary>
		public readonly XmlStorageMode StorageMode=XmlStorageMode.Text;

		private XmlInlineMode inline = XmlInlineMode.Default;

		#region Properties

		public XmlInlineMode Inline
		{
			get { return this.inline; }
			set { this.inline = value; }
		}

		#endregion

		#region Lifecycle

		public XmlMemberStorageAttribute(XmlStorageMode storageMode)
		{
			this.StorageMode = storageMode;
		}

		#endregion

		#region Static Members

		public static XmlMemberStorageAttribute GetXmlMemberStorageAttribute(MemberInfo member)
		{
			object[] attrs = member.GetCustomAttributes(typeof(XmlMemberStorageAttribute), false);
			return (attrs.Length > 0) ? (attrs[0] as XmlMemberStorageAttribute) : null;
		}

		public static XmlStorageMode GetMemberStorageMode(MemberInfo member)
		{
			XmlMemberStorageAttribute c = GetXmlMemberStorageAttribute(member);
			return (c == null) ? XmlStorageMode.Text : c.StorageMode;
		}

		public static bool IsMemberInline(MemberInfo member)
		{
			XmlMemberStorageAttribute c = GetXmlMemberStorageAttribute(member);
			XmlInlineMode m = (c == null) ? XmlInlineMode.Default : c.Inline;

			switch (m)
			{
				case XmlInlineMode.Inline:
				{
					return true;
				}
				case XmlInlineMode.Element:
				{
					return false;
				}
			}

			// In Default mode, arrays and lists are inline and sit directly in the parent; every
			// other member gets its own element.
			return SerializationStrategies.IsArrayMember(member) || SerializationStrategies.IsListMember(member);
		}

		public static XmlElement GetMemberOwnerElement(MemberInfo member, XmlElement parent, bool create)
		{
			XmlStorageMode m = GetMemberStorageMode(member);

			XmlElement e = parent;

			// Attribute-mode and inline members stay on the parent. Others use a child named after
			// the member. Example: a Text member "Interval" becomes <Interval>value</Interval>
			// under the parent, while an Attribute member becomes Interval="value" on the parent.
			if (m != XmlStorageMode.Attribute && !IsMemberInline(member))
			{
				// The member name is used as a relative XPath, so only a direct child with that
				// name matches.
				e = parent.SelectSingleNode(member.Name) as XmlElement;
				if (create && e == null)
				{
					e = parent.OwnerDocument.CreateElement(member.Name);

					// Adding another node
					parent.AppendChild(e);
				}
			}

			return e;
		}

		public static XmlNode GetMemberDataNode(MemberInfo member, XmlElement parent, bool create)
		{
			XmlElement e = GetMemberOwnerElement(member, parent, create);
			if (e == null)
				return null;

			XmlStorageMode mode = GetMemberStorageMode(member);
			switch (mode)
			{
				case XmlStorageMode.Attribute:
				{
					XmlAttribute a = e.Attributes[member.Name];
					if (create && a == null)
					{
						a = e.OwnerDocument.CreateAttribute(member.Name);
						e.Attributes.Append(a);
					}

					// Returns the attribute node, or null when it is missing and create is false.
					return a;
				}
			}

			// Non-attribute data lives in the owner element's first child, whatever kind of node
			// that child is.
			XmlNode d = e.FirstChild;
			if (create && d == null)
			{
				// A new data node is empty, with its kind taken from the storage mode; the caller
				// sets its Value afterwards.
				switch (mode)
				{
					case XmlStorageMode.CData:
					{
						d = e.OwnerDocument.CreateCDataSection("");
						break;
					}
					case XmlStorageMode.Comment:
					{
						d = e.OwnerDocument.CreateComment("");
						break;
					}
					case XmlStorageMode.Text:
					{
						d = e.OwnerDocument.CreateTextNode("");
						break;
					}
				}

				// Adding another node
				e.AppendChild(d);
			}

			return d;
		}

		#endregion
	}
}
