/*
 * Wraps a chain of XmlElementNode objects with a cursor. AddChildElement nests a new element under
 * the cursor and moves into it, PopElement moves back up, and SetText and SetAttribute act on the
 * element at the cursor. flagged is true until the first element is created and again after a pop
 * at the root. ToString writes from the cursor down, passing encodeText as the pretty flag.
 */
using System.Runtime.CompilerServices;

namespace SqlFunctions
{
	internal sealed class XmlStackEntry
	{
		private string name = "";
		private XmlElementNode current = null;
		private bool flagged = true;
		private bool encodeText = true;

		public XmlStackEntry()
		{
		}

		public XmlStackEntry(string entryName, bool encode)
		{
			name = entryName;
			this.encodeText = encode;
		}

		public string GetName()
		{
			return name;
		}

		public bool IsFlagged()
		{
			return flagged;
		}

		public override string ToString()
		{
			SqlTextBuilder builder = new SqlTextBuilder();
			current.WriteElement("", builder, this.encodeText);
			string text = builder.ToString();
			return text;
		}

		public void ResetTree()
		{
			XmlElementNode node = current;
			// Each node's parent is read before Reset clears the link, so the walk up still
			// reaches every ancestor.
			while (node != null)
			{
				XmlElementNode next = node.GetParent();
				node.Reset();
				node = next;
			}
			current = null;
			flagged = true;
		}

		public void ClearElement()
		{
			if (current != null)
			{
				current.Reset();
			}
			current = null;
		}

		public void AddChildElement(string elementName)
		{
			if (current == null)
			{
				current = new XmlElementNode(elementName);
				flagged = false;
			}
			else
			{
				XmlElementNode child = new XmlElementNode(elementName);
				child.SetParent(current);
				current.AddChild(child);
				current = child;
			}
		}

		public void PopElement()
		{
			// At the root, the cursor stays put and only flagged is set; current must be non-null
			// here.
			if (current.GetParent() != null)
			{
				current = current.GetParent();
			}
			else
			{
				flagged = true;
			}
		}

		public void SetAttribute(string attributeName, string value)
		{
			if (current != null)
			{
				current.AddAttribute(attributeName, value);
			}
		}

		public void SetText(string text)
		{
			if (current != null)
			{
				current.SetInnerText(text);
			}
		}
	}
}
