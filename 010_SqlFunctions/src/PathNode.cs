/*
 * Holds one node of a path tree. A node has a name, a fixed value, a list of collected values,
 * optional attribute name and value lists, links to its parent and children, and an optional list
 * of XmlStackEntry objects. After the first PushEntry the node is indexed, and text or attributes
 * added to it also go into the entry selected by entryIndex; the plain lists are then kept only
 * while repeatCount is 1. Children are also recorded by name, so HasChildNamed needs no scan.
 * Reset clears the node and then resets each child.
 */
using System.Collections.Generic;
using System.Reflection.Emit;

namespace SqlFunctions
{
	internal class PathNode
	{
		/// <summary>
		/// Delegates with a null first value, so the values list starts empty.
		/// </summary>
		public PathNode(string nodeName, string nodeValue) : this ( nodeName, nodeValue, (string)(null))
		{
		}

		private string name = "";
		private string value = "";
		private RecordList<string> values = new RecordList<string>();
		private RecordList<string> attributeNames = null;
		private RecordList<string> attributeValues = null;
		private GrowList<XmlStackEntry> entries = null;
		/// <summary>
		/// -1 means no entry has been pushed; the first PushEntry raises it to 0, which makes
		/// IsIndexed true.
		/// </summary>
		private int entryIndex = -1;
		private PathNode parent = null;
		private GrowList<PathNode> children = null;
		private TypedHashtable<string, int> childNames = null;
		/// <summary>
		/// PushEntry sets this to 0 and AddEntryValue raises it; AddValue and AddAttribute compare
		/// it with 1 to decide whether to keep the plain lists.
		/// </summary>
		internal int repeatCount = 0;
		public PathNode(string nodeName, string nodeValue, string firstValue)
		{
			this.name = nodeName;
			value = nodeValue;
			if (firstValue != null)
			{
				values.Add(firstValue);
			}
		}

		public string GetName()
		{
			return this.name;
		}

		public string GetValue()
		{
			return value;
		}

		public RecordList<string> GetValues()
		{
			return values;
		}

		public void AddValue(string text)
		{
			if (this.entryIndex >= 0)
			{
				entries.W(this.entryIndex).SetText(text);
				// With exactly one AddEntryValue since the last push, the text is also kept in
				// values; otherwise the values gathered so far are dropped.
				if (repeatCount == 1)
				{
					values.Add(text);
				}
				else
				{
					ClearValues();
				}
			}
			else
			{
				values.Add(text);
			}
		}

		public void ClearValues()
		{
			values.Clear();
		}

		public string GetCurrentValue()
		{
			if (this.entryIndex >= 0)
			{
				return entries.W(0).ToString();
			}
			else
			{
				return values.GetAt(0);
			}
		}

		public bool HasAttributes()
		{
			return !(this.attributeNames == null);
		}

		public RecordList<string> GetAttributeNames()
		{
			return this.attributeNames;
		}

		public RecordList<string> GetAttributeValues()
		{
			return attributeValues;
		}

		public void AddAttribute(string attributeName, string attributeValue)
		{
			// Both lists are created together on first use, and HasAttributes tests this.
			if (this.attributeNames == null)
			{
				this.attributeNames = new RecordList<string>();
			}
			if (attributeValues == null)
			{
				attributeValues = new RecordList<string>();
			}
			if (this.entryIndex >= 0)
			{
				entries.W(this.entryIndex).SetAttribute(attributeName, attributeValue);
				if (repeatCount == 1)
				{
					this.attributeNames.Add(attributeName);
					attributeValues.Add(attributeValue);
				}
			}
			else
			{
				this.attributeNames.Add(attributeName);
				attributeValues.Add(attributeValue);
			}
		}

		public void ClearAttributes()
		{
			if (this.attributeNames != null)
			{
				this.attributeNames.Clear();
			}
			if (attributeValues != null)
			{
				attributeValues.Clear();
			}
			// Setting the lists to null makes HasAttributes false until the next AddAttribute.
			this.attributeNames = null;
			attributeValues = null;
		}

		public PathNode GetParent()
		{
			return parent;
		}

		public void SetParent(PathNode node)
		{
			parent = node;
		}

		public bool HasChildren()
		{
			return !(children == null);
		}

		public GrowList<PathNode> GetChildren()
		{
			return children;
		}

		public void AddChild(PathNode child)
		{
			if (children == null)
			{
				children = new GrowList<PathNode>();
				// childNames is created together with children, so a null childNames in
				// HasChildNamed means no child was ever added.
				childNames = new TypedHashtable<string, int>();
			}
			children.Add((object)child);
			// Only the key matters and the stored value is 0; a repeated child name keeps a single
			// key.
			childNames.Put(child.GetName(), 0);
		}

		public bool HasChildNamed(string childName)
		{
			if (childNames == null)
			{
				return false;
			}
			else
			{
				return childNames.ContainsKey((object)childName);
			}
		}

		public bool IsIndexed()
		{
			return this.entryIndex >= 0;
		}

		public void PushEntry(string entryName, bool encode)
		{
			if (entries == null)
			{
				entries = new GrowList<XmlStackEntry>();
			}
			// Each push appends a new entry, moves entryIndex onto it and restarts the repeat
			// count.
			entries.Add((object)new XmlStackEntry(entryName, encode));
			this.entryIndex++;
			repeatCount = 0;
		}

		public void AddEntryValue(string text)
		{
			entries.W(this.entryIndex).AddChildElement(text);
			repeatCount++;
		}

		public void PopEntry()
		{
			entries.W(this.entryIndex).PopElement();
		}

		public void Reset()
		{
			this.name = "";
			value = "";
			values.Clear();
			if (entries != null)
			{
				entries.Clear();
			}
			entries = null;
			this.entryIndex = -1;
			parent = null;
			if (children != null)
			{
				childNames.Clear();
				childNames = new TypedHashtable<string, int>();
				System.Collections.IEnumerator enumerator;
				for (enumerator = children.GetEnumerator(); enumerator.MoveNext(); )
				{
					PathNode child = (PathNode)(enumerator.Current);
					child.Reset();
				}
			}
		}
	}
}
