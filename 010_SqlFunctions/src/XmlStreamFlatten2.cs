/*
 * Extends XmlStream so keys can name a child by its position, as in "/a/b[1]@id". Inside a group
 * it builds a second path, CurrentIndexPath, in which segments under a repeated parent carry the
 * sibling index from PathNames, and looks configured keys up under that path. BeginObject keeps
 * "[0]" in keys and records ReplacementMap entries for keys ending in "[0]". Opening tags first
 * run the base logic and then extend the index path; closing tags run the base logic and then pop
 * it.
 */
using System;

namespace SqlFunctions
{
    internal class XmlStreamFlatten2 : XmlStream
	{
		/// <summary>
		/// Set when any configured key has '[' in its path part.
		/// </summary>
		protected internal bool HasIndexedPaths;

		/// <summary>
		/// Set when a configured key's path ends in "[0]"; turns on ReplacementMap lookups.
		/// </summary>
		protected internal bool HasStrippedIndex;

		protected internal bool HasBracketPaths;

		protected internal SqlTextBuilder CurrentIndexPath;

		protected internal TypedHashtable<string, string> ReplacementMap;

		protected internal string CurrentElement;

		private int[] indexOffsets;

		private int indexDepth;

		private bool attributesReady;
		/// <summary>
		/// Passes stripZeroIndex false so keys keep "[0]", then splits each key at '@' to examine
		/// its path part alone.
		/// </summary>
		public override void BeginObject(ColumnCollection cc)
		{
			this.SetValues(cc, false);
			bool flag = this.HasValues;
			if (flag)
			{
				IValueSource keys = this.ConvertedValues.G();
				while (keys.YO())
				{
					string item = (string)keys.Yi();
					string item2 = "";
					int num = item.IndexOf('@');
					flag = num > 0;
					if (flag)
					{
						item2 = item.Substring(num);
						item = item.Substring(0, num);
					}
					flag = (!this.HasBracketPaths && item.EndsWith("]"));
					if (flag)
					{
						this.HasBracketPaths = true;
					}
					flag = item.IndexOf('[') > 0;
					if (flag)
					{
						this.HasIndexedPaths = true;
						flag = item.LastIndexOf("[0]") >= item.Length - 3;
						if (flag)
						{
							this.HasStrippedIndex = true;
							string key = StringUtil.os(item, "[0]", "");
							// The trailing "[0]" is cut from the stored value side, so
							// "/a/b[0]@id" maps to "/a/b@id".
							flag = item.EndsWith("[0]");
							if (flag)
							{
								item = item.Substring(0, item.Length - 3);
							}
							this.ReplacementMap.Put(key + item2, item + item2);
						}
					}
				}
			}
		}
		public override void MarkIfExcluded(string nameSpaceUri, string localName, string qName, bool isEmpty)
		{
			bool flag = this.LastError != null;
			if (!flag)
			{
				// Cleared so that an attribute write triggered in the base call returns early
				// inside a group; attributes are written below once the index path is ready.
				this.attributesReady = false;
				// Parent path, read before the base call extends CurrentPath.
				this.CurrentElement = this.CurrentPath.ToString();
				base.MarkIfExcluded(nameSpaceUri, localName, qName, isEmpty);
				flag = !this.Writer.HasCurrentNode();
				if (flag)
				{
					return;
				}
				try
				{
					flag = this.CurrentIndexPath.U() > this.Writer.GetCurrentPath().Length;
					if (flag)
					{
						// Count - 2 is the parent's index; a parent after its first occurrence
						// that sits below the group and has text or children adds "[n]" to its
						// segment, such as "[1]/name".
						if (this.PathNames.ValueAt(this.PathNames.Count() - 2) > 0 && this.CurrentElement.Length > this.Writer.GetCurrentPath().Length && (this.SavedPath != null || this.SeenPaths.ContainsKey(this.CurrentElement)))
						{
							this.PushIndexPath("[" + this.PathNames.ValueAt(this.PathNames.Count() - 2) + "]/" + this.ElementName);
						}
						else
						{
							this.PushIndexPath("/" + this.ElementName);
						}
					}
					else
					{
						// At the group's own level the index path restarts from CurrentPath.
						this.indexDepth = -1;
						this.CurrentIndexPath.C(0);
						this.PushIndexPath(this.CurrentPath.ToString());
					}
					this.attributesReady = true;
					this.WriteAttributes();
				}
				catch (Exception ex)
				{
					this.LastError = ex;
				}
			}
		}
		public override void CloseElement(string nameSpaceUri, string localName, string qName, bool isEmpty)
		{
			bool flag = this.LastError != null;
			if (!flag)
			{
				try
				{
					base.CloseElement(nameSpaceUri, localName, qName, isEmpty);
					this.PopIndexPath();
				}
				catch (Exception ex)
				{
					this.LastError = ex;
				}
			}
		}
		/// <summary>
		/// Outside a group the base keys are used; inside one, keys are built on CurrentIndexPath,
		/// adding "[n]" when the element is a later sibling that had children.
		/// </summary>
		protected internal override void WriteAttributes()
		{
			bool flag = !this.Writer.HasCurrentNode();
			if (flag)
			{
				base.WriteAttributes();
			}
			else
			{
				flag = !this.attributesReady;
				if (flag)
				{
					return;
				}
				int num = this.Parser.GetColumnCount();
				for (int i = 0; i < num; i++)
				{
					string parentpath;
					flag = (this.PathNames.TopValue() > 0 && this.CurrentPath.U() > this.Writer.GetCurrentPath().Length && this.SeenPaths.ContainsKey(this.CurrentPath.ToString()));
					if (flag)
					{
						parentpath = this.CurrentIndexPath.ToString() + "[" + this.PathNames.TopValue() + "]@" + this.Parser.GetColumnLabelAt(i);
					}
					else
					{
						parentpath = this.CurrentIndexPath.ToString() + "@" + this.Parser.GetColumnLabelAt(i);
					}
					base.EmitIndexedAttributes(parentpath, i);
					this.EmitAttribute(parentpath, this.Parser.GetColumnLabelAt(i), this.Parser.GetColumnTypeName(i));
				}
			}
		}
		protected internal override void WriteValue(string nodeName)
		{
			this.EmitValue(nodeName, false);
		}
		/// <summary>
		/// Looks the text up under the index path, first with the current sibling index as a "[n]"
		/// suffix, then as is; with b set it stops after the suffix check.
		/// </summary>
		protected internal override void EmitValue(string nodeName, bool b)
		{
			string path = this.CurrentIndexPath.ToString();
			bool flag = this.HasStrippedIndex;
			if (flag)
			{
				flag = this.ReplacementMap.ContainsKey(path);
				if (flag)
				{
					path = this.ReplacementMap.GetItem(path);
				}
			}
			flag = this.HasBracketPaths;
			if (flag)
			{
				string key = path + "[" + this.PathNames.TopValue() + "]";
				flag = this.ConvertedValues.ContainsKey(key);
				if (flag)
				{
					this.Writer.AddPrefixedColumn(key, (string)this.ConvertedValues.W(key), this.OmitValue ? null : this.CurrentText.ToString());
				}
			}
			flag = b;
			if (flag)
			{
				return;
			}
			flag = this.HasIndexedPaths;
			if (flag)
			{
				flag = this.ConvertedValues.ContainsKey(path);
				if (flag)
				{
					this.Writer.AddPrefixedColumn(path, (string)this.ConvertedValues.W(path), this.OmitValue ? null : this.CurrentText.ToString());
					flag = (path.IndexOf('[') > 0);
					if (flag)
					{
						// b true limits the base call to its configured-key lookup on CurrentPath.
						base.EmitValue(nodeName, true);
					}
					return;
				}
			}
			flag = (this.ArrayMode && this.Writer.HasCurrentNode());
			if (flag)
			{
				flag = (this.HasRepeatedKeys && this.CurrentPath.q(XmlStreamBase.WildcardMarker) > 0);
				if (flag)
				{
					base.EmitValue(nodeName, false);
					return;
				}
				flag = (this.HasValues && this.ConvertedValues.ContainsKey(path));
				if (flag)
				{
					base.EmitValue(nodeName, false);
					return;
				}
				// Unconfigured text inside a group is written under the index path.
				this.Writer.AddColumn(path, this.OmitValue ? null : this.CurrentText.ToString());
			}
			base.EmitValue(nodeName, true);
		}
		/// <summary>
		/// Follows EmitValue for attributes: ReplacementMap, then a key with the sibling index
		/// before '@', then the key as given.
		/// </summary>
		protected internal override void EmitAttribute(string parentpath, string attribute, string attributeValue)
		{
			bool flag = this.HasStrippedIndex;
			if (flag)
			{
				flag = this.ReplacementMap.ContainsKey(parentpath);
				if (flag)
				{
					parentpath = this.ReplacementMap.GetItem(parentpath);
				}
			}
			flag = this.HasBracketPaths;
			if (flag)
			{
				string key = parentpath.Substring(0, parentpath.LastIndexOf('@')) + "[" + this.PathNames.TopValue() + "]@" + attribute;
				flag = this.ConvertedValues.ContainsKey(key);
				if (flag)
				{
					this.Writer.AddPrefixedColumn(key, (string)this.ConvertedValues.W(key), attributeValue);
				}
			}
			flag = this.HasIndexedPaths;
			if (flag)
			{
				flag = this.ConvertedValues.ContainsKey(parentpath);
				if (flag)
				{
					this.Writer.AddPrefixedColumn(parentpath, (string)this.ConvertedValues.W(parentpath), attributeValue);
					flag = (parentpath.IndexOf("[") > 0);
					if (flag)
					{
						// The attribute is also written under its plain CurrentPath key if that
						// key is configured.
						base.EmitKeyValue(this.CurrentPath.ToString() + "@" + attribute, attribute, attributeValue, true);
					}
					return;
				}
			}
			flag = (this.ArrayMode && this.Writer.HasCurrentNode());
			if (flag)
			{
				this.Writer.AddColumn(parentpath, attributeValue);
				return;
			}
			flag = this.HasValues;
			if (flag)
			{
				base.EmitKeyValue(this.CurrentPath.ToString() + "@" + attribute, attribute, attributeValue, true);
			}
		}

		/// <summary>
		/// Same offset scheme as PushPath, kept for CurrentIndexPath.
		/// </summary>
		private void PushIndexPath(string d)
		{
			this.indexDepth++;
			this.indexOffsets[this.indexDepth] = this.CurrentIndexPath.U();
			this.CurrentIndexPath.Ym(d);
		}
		private void PopIndexPath()
		{
			bool flag = this.indexDepth < 0;
			if (!flag)
			{
				this.CurrentIndexPath.C(this.indexOffsets[this.indexDepth]);
				this.indexDepth--;
			}
		}
	}
}
