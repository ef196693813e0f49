/*
 * Keeps a stack of XmlStackEntry objects, with topIndex on the last pushed entry and -1 when the
 * stack is empty, so GetCount is topIndex + 1. Its operations apply an element name, an attribute
 * or text to one position, to the top, or to every entry from bottom to top.
 */
using System;
using System.Runtime.CompilerServices;

namespace SqlFunctions
{
	internal class XmlElementStack
	{
		private GrowList<XmlStackEntry> entries;
		private int topIndex = -1;
		private bool encodeText = true;
		public XmlElementStack()
		{
			this.entries = new GrowList<XmlStackEntry>();
			topIndex = -1;
		}

		public bool IsEmpty()
		{
			return topIndex < 0;
		}

		public int GetCount()
		{
			return topIndex + 1;
		}

		public void Push(string name)
		{
			this.entries.Add((object)new XmlStackEntry(name, encodeText));
			topIndex++;
		}

		public void Pop()
		{
			// The entry's element is reset before the entry is removed, and then topIndex moves
			// down by one.
			this.entries.W(topIndex).ClearElement();
			this.entries.M(topIndex);
			topIndex--;
		}

		public bool IsTopFlagged()
		{
			// An empty stack reports not flagged and does not touch the list.
			if (topIndex < 0)
			{
				return false;
			}
			else
			{
				return this.entries.W(topIndex).IsFlagged();
			}
		}

		public bool ContainsName(string name)
		{
			for (int index = 0; index <= topIndex; index++)
			{
				if (this.entries.W(index).GetName().Equals(name))
				{
					return true;
				}
			}
			return false;
		}

		public string GetTopName()
		{
			return this.entries.W(topIndex).GetName();
		}

		public string GetTopText()
		{
			return this.entries.W(topIndex).ToString();
		}

		public void SetNameAt(string name, int index)
		{
			this.entries.W(index).AddChildElement(name);
		}

		/// <summary>
		/// Every entry gets a new element with this name nested under its current one.
		/// </summary>
		public void SetAllNames(string name)
		{
			for (int index = 0; index <= topIndex; index++)
			{
				this.entries.W(index).AddChildElement(name);
			}
		}

		/// <summary>
		/// Every entry moves back to its parent element, or becomes flagged if it is already at its
		/// root.
		/// </summary>
		public void ResetAllFlags()
		{
			for (int index = 0; index <= topIndex; index++)
			{
				this.entries.W(index).PopElement();
			}
		}

		public void AddAttributeToAll(string name, string value)
		{
			for (int index = 0; index <= topIndex; index++)
			{
				this.entries.W(index).SetAttribute(name, value);
			}
		}

		public void AddAttributeAt(string name, string value, int index)
		{
			this.entries.W(index).SetAttribute(name, value);
		}

		public void AddTextToAll(string text)
		{
			for (int index = 0; index <= topIndex; index++)
			{
				this.entries.W(index).SetText(text);
			}
		}
	}
}
