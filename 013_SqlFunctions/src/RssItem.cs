/*
 * Wraps a MirorelItem as a ResultRow so callers can read fields by name or by position and, when
 * allowed, change them. Name lookups pass ignoreCase to the item. Field setters first check the
 * writable flag and throw ItemReadOnlyException when it is off; the one-argument constructor
 * leaves it off until SetWritable is called. After SetNamePrefix, names without a colon get that
 * prefix before they are written. The raw item is exposed through GetItem, and the hashtable and
 * list accessors pass the item's own storage in and out.
 */
using System;
using System.Collections;

namespace SqlFunctions
{
	/// <summary>
	/// A response row for an SQL operation.
	/// </summary>
	internal sealed class RssItem : ResultRow
	{


		private string namePrefix = null;  // The base of the current element.
		/// <summary>
		/// Set together with namePrefix so the setters can prepend it directly. Neither is ever
		/// cleared.
		/// </summary>
		private string qualifiedPrefix = null;  // The base of the current element, with its separator.
		private MirorelItem item;      // The item
		private bool writable = false;  // Can the item be modified?
		/// <summary>
		/// Passed as the flag argument to every name-based lookup below.
		/// </summary>
		private bool ignoreCase = true; // Are we doing case insenitive searches?


		// Constructor.
		public RssItem(MirorelItem value)
		{
			this.item = value;
		}

		// Constructor.
		public RssItem(MirorelItem value, bool canWrite)
		{
			this.item = value;
			this.writable = canWrite;
		}

		public void SetUseEncoding(bool value)
		{
			// Stores its argument in ignoreCase, which changes every later name lookup.
			this.ignoreCase = value;
		}

		public void SetValue(String name, String value)
		{
			if (!this.writable)
			{
				throw new ItemReadOnlyException();
			}
			// With the prefix rss, the name title is written as rss:title, while dc:creator keeps
			// its own prefix.
			if (this.namePrefix != null && name.IndexOf(':') == -1)
			{
				name = this.qualifiedPrefix + name;
			}
			// Adds another value under the name, whereas SetField sets the value.
			this.item.AppendAttr(name, value);
		}

		public void SetList(String name, ObjectList values)
		{
			if (!this.writable)
			{
				throw new ItemReadOnlyException();
			}
			if (this.namePrefix != null && name.IndexOf(":") == -1)
			{
				name = this.qualifiedPrefix + name;
			}
			this.item.SetAttrValues(name, values);
		}

		public void SetListFromArrayList(string name, System.Collections.ArrayList values)
		{
			// A null list leaves the item unchanged.
			if (values == null)
			{
				return;
			}
			ObjectList list = null;
			// An ObjectList is passed on as is; any other list is wrapped in a new ObjectList.
			if (values is ObjectList)
			{
				list = (ObjectList)values;
			}
			else
			{
				list = new ObjectList(values);
			}
			SetList(name, list);
		}

		// clears the item of any fields.
		public void RemoveField(string name)
		{
			if (!this.writable)
			{
				throw new ItemReadOnlyException();
			}
			// The name is used as given; the prefix is not applied here.
			this.item.ClearAttr(name);
		}

		// Copies a row.
		public void CopyFrom(ResultRow row)
		{
			if (!this.writable)
			{
				throw new ItemReadOnlyException();
			}
			RssItem source = null;
			if (row is RssItem)
			{
				source = (RssItem)row;
			}
			else
			{
				// Only rows that wrap a MirorelItem can be copied, because the copy works on the
				// underlying items.
				throw new DetailedException("mirorel:item", "The item specified to copy the values from is not an MelmeTro item.");
			}
			MirorelItem sourceItem = source.GetItem();
			if (sourceItem.IsHashtable() ^ row.IsHashBased())
			{
				throw new DetailedException("mirorel:item", "You can only copy from similar items.");
			}
			// For hash-based items, the source's keys and vector values are set on this item, then
			// the source's children are appended to this item's children.
			if (sourceItem.IsHashtable())
			{
				// Copy the message id.
				this.item.SetKeys(sourceItem.GetKeys());
				// Overwrite any collected fields.
				this.item.SetVectorValues(sourceItem.GetVectorValues());
				// Copy over the non-collected fields to have tehm tacked on.
				ObjectList targetChildren = this.item.EnsureChildren();
				ObjectList sourceChildren = sourceItem.EnsureChildren();
				// Skips the loop when both items share one child list. Appending to the list being
				// read would raise its count on every step, so the loop would never end.
				if (targetChildren != sourceChildren)
				{
					for (int i = 0; i < sourceChildren.GetCount(); i++)
					{
						MirorelItem child = (MirorelItem)sourceChildren.GetAt(i);
						targetChildren.Add(child);
					}
				}
				return;
			}
			//Copy the elements to the existing item.
			this.item.SetHashAttributes(sourceItem.GetAttributeHash());
			// For other items, the attribute hash is set from the source, followed by the same
			// child append.
			ObjectList targetList = this.item.EnsureChildren();
			ObjectList sourceList = sourceItem.EnsureChildren();
			if (targetList != sourceList)
			{
				for (int i = 0; i < sourceList.GetCount(); i++)
				{
					MirorelItem child = (MirorelItem)sourceList.GetAt(i);
					targetList.Add(child);
				}
			}
		}

		// Returns the size of the requested field.
		public int GetFieldIndex(string name)
		{
			return this.item.IndexOf(name);
		}

		// Returns the requested field.
		public string GetValueByName(string name)
		{
			return this.item.ResolveAttr(name, this.ignoreCase);
		}

		// Returns the ith requested field.
		public string GetNamedOccurrence(string name, int index)
		{
			// index is zero-based here and is converted to the item's one-based count, so index 0
			// asks for occurrence 1.
			return this.item.GetIndexedAttr(name, this.ignoreCase, index + 1);
		}

		// Returns ith field.
		public string GetValueByIndex(int index)
		{
			return this.item.GetValueByIndex(index);
		}

		// Returns the jth field at position i.
		public string GetOccurrence(int index, int occurrence)
		{
			return this.item.GetValueAt(index, occurrence);
		}

		// Returns the number of fields with that name.
		public int CountByName(string name)
		{
			return this.item.CountValues(name, this.ignoreCase);
		}

		public int CountByIndex(int index)
		{
			return this.item.GetValueCount(index);
		}

		// Exposed for MIROREL to access items directly.
		public MirorelItem GetItem()
		{
			return this.item;
		}

		//Gets a particular field.
		public string GetRawValue(string name)
		{
			return this.item.GetExtraAttr(name);
		}

		// Returns the writable status of the item.
		public bool IsWritable()
		{
			return this.writable;
		}

		//Gets all fields.
		public string[] GetFieldNames()
		{
			// A null name makes ResolveAllValues return the field names instead of values.
			return this.GetFieldValues(null);
		}

		//Returns all instances of a field.
		public string[] GetFieldValues(string name)
		{
			ObjectList values = this.item.ResolveAllValues(name, this.ignoreCase);
			string[] result = new string[values.GetCount()];
			for (int i = 0; i < values.GetCount(); i++)
			{
				result[i] = (string)values.GetAt(i);
			}
			return result;
		}

		public void SetField(string name, string value)
		{
			if (!this.writable)
			{
				throw new ItemReadOnlyException();
			}
			if (this.namePrefix != null && name.IndexOf(':') == -1)
			{
				name = this.qualifiedPrefix + name;
			}
			// Replaces the value under the name rather than appending another one.
			this.item.SetAttr(name, value);
		}

		public void SetFieldOccurrence(string name, string value, int index)
		{
			if (!this.writable)
			{
				throw new ItemReadOnlyException();
			}
			if (this.namePrefix != null && name.IndexOf(':') == -1)
			{
				name = this.qualifiedPrefix + name;
			}
			// Hash-based items take the index directly. Other items store the value under a
			// numbered name, so title with index 0 becomes title#1.
			if (this.item.IsHashtable())
			{
				this.item.SetAttrAt(name, value, index);
				return;
			}
			this.item.SetAttr(name + "#" + (index + 1), value);
		}

		public void SetFieldAt(int index, String value)
		{
			if (!this.writable)
			{
				throw new ItemReadOnlyException();
			}
			this.item.SetValueAt(index, value);
		}

		public void SetFieldOccurrenceAt(int index, String value, int occurrence)
		{
			if (!this.writable)
			{
				throw new ItemReadOnlyException();
			}
			this.item.InsertValueAt(index, value, occurrence);
		}

		public void SetNamePrefix(string prefix)
		{
			// A null prefix leaves any earlier prefix in place.
			if (prefix != null)
			{
				this.namePrefix = prefix;
				this.qualifiedPrefix = prefix + ":";
			}
		}

		// Adds an extra attribute to the item.
		public void SetLiteralField(String name, String value)
		{
			if (!this.writable)
			{
				throw new ItemReadOnlyException();
			}
			// Extra attributes are stored without the name prefix.
			this.item.AddExtraAttr(name, value);
		}

		public void SetWritable(bool value)
		{
			this.writable = value;
		}

		//Make it a string.
		public override string ToString()
		{
			string str = "";
			str += "<table>";
			string[] array = this.GetFieldNames();
			for (int i = 0; i < array.Length; i++)
			{
				// If a field's lookup throws, that field is skipped, but any rows already added
				// for it stay in the output.
				try
				{
					int num = this.CountByName(array[i]);
					for (int j = 0; j < num; j++)
					{
						string text = array[i];
						// A field with several values is listed as name#1, name#2 and so on; a
						// single value keeps the plain name.
						if (num > 1)
						{
							text = text + "#" + (j + 1);
						}
						string text2 = this.GetNamedOccurrence(array[i], j);
						str += "<tr>";
						str = str + "<td>" + text + "</td>";
						str = str + "<td>" + text2 + "</td>";
						str += "</tr>";
					}
				}
				catch (Exception)
				{
				}
			}
			str += "</table>";
			return str;
		}
		public void SetOptionFlag(bool value)
		{
			this.item.SwitchStorage(value);
		}

		public bool IsHashBased()
		{
			return this.item.IsHashtable();
		}

		public System.Collections.Hashtable GetHashtable()
		{
			return this.item.GetKeys();
		}

		public void SetHashtable(System.Collections.Hashtable table)
		{
			PropertyMap map = null;
			// A PropertyMap is handed over as is; any other table is wrapped in a new PropertyMap.
			if (table is PropertyMap)
			{
				map = (PropertyMap)table;
			}
			else
			{
				map = new PropertyMap(table);
			}
			this.item.SetKeys(map);
		}

		public System.Collections.ArrayList GetArrayList()
		{
			return this.item.GetVectorValues();
		}

		public void SetArrayList(System.Collections.ArrayList values)
		{
			ObjectList list = null;
			if (values is ObjectList)
			{
				list = (ObjectList)values;
			}
			else
			{
				list = new ObjectList( values);
			}
			this.item.SetVectorValues(list);
		}
	}
}
