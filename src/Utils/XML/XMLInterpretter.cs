using System.Xml;

namespace BackupAgent.Utils.XML
{
	public sealed class XMLInterpretter
	{
		#region Lifecycle

		private XMLInterpretter()
		{
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Returns the element at the '/' separated path under parent, creating what is missing; 
		/// when reuseLast is false the last element of the path is always added as a new one
		/// </summary>
		public static XmlElement CreateElement(XmlDocument document, string path, XmlNode parent, bool reuseLast)
		{
			string[] names = path.Split('/');
			XmlNode current = parent;

			for (int i = 0; i < names.Length; i++)
			{
				XmlNode next = null;
				if (reuseLast || i < names.Length - 1)
					next = current.SelectSingleNode(names[i]);

				if (next == null)
					next = current.AppendChild(document.CreateElement(names[i]));

				current = next;
			}

			return current as XmlElement;
		}

		public static void ClearChildNodes(XmlElement element)
		{
			while (element.HasChildNodes)
				element.RemoveChild(element.FirstChild);
		}

		#endregion
	}
}
