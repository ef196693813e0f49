/*
 * Extends JsonXmlWriter to match filter keys that carry array indexes. Beside currentPath, it
 * maintains arrayPath, in which a repeated element is qualified with its parent's sibling index.
 * WriteRecord builds the key map without stripping "[0]" and derives the hasArray, hasArrayIndex
 * and hasZeroIndex flags and the flatMap aliases from the key shapes. The element handlers push
 * and pop arrayPath segments through arrayOffsets. FlushValue and WriteAttributeEntry then try the
 * aliased, the sibling-indexed and the exact path against PathMap before falling back to the base
 * behaviour.
 */
using System;

namespace SqlFunctions
{
	internal class JsonXmlFlattenWriter : JsonXmlWriter
	{
		public override void WriteRecord(PropertyMap record)
		{
			// Passing false keeps "[0]" in the keys, so zero indexes can still be told apart here.
			this.ProcessRecord(record, false);
			if (this.hasFilter)
			{
				for (IObjectHolder keys = this.PathMap.GetKeys(); keys.IsDirty(); )
				{
					string key = (string)keys.GetObject();
					string attribute = "";
					// Only an '@' after position 0 splits off an attribute; the bracket checks
					// below then look at the element part only.
					int at = key.IndexOf('@');
					if (at > 0)
					{
						attribute = StringSlicer.c(key, at);
						key = StringSlicer.g(key, 0, at);
					}
					if (!this.hasArray && key.EndsWith("]"))
					{
						this.hasArray = true;
					}

					if (key.IndexOf('[') > 0)
					{
						this.hasArrayIndex = true;
						// The test compares the first "[0]" against the last three characters.
						// Example: "/a[0]/b" (length 7, "[0]" at 2, and 2 < 4) qualifies, and
						// flatMap maps "/a/b" to "/a[0]/b". "/a/b[0]" ("[0]" at 4, and 4 < 4 is
						// false) does not.
						if (key.IndexOf("[0]") < key.Length - 3)
						{
							this.hasZeroIndex = true;
							string plainKey = Utilities.ReplaceIfNotEmpty(key, "[0]", "");
							if (key.EndsWith("[0]"))
							{
								key = StringSlicer.g(key, 0, key.Length - 3);
							}
							this.flatMap.SetItem(plainKey + attribute, key + attribute);
						}
					}
				}
			}
		}

		public override void WriteStartElement(string namespaceUri, string qualifiedName, string localName, bool isEmpty)
		{
			if (this.Error != null)
			{
				return;
			}

			// Cleared before the base call, so when emitRepeats makes base.WriteStartElement call
			// the overridden WriteRepeatAttributes, that call writes nothing while the flattener
			// has a parent. Attributes are written once below, after arrayPath is updated.
			this.attributesPending = false;
			// currentBase captures the parent's path, because the base call below pushes this
			// element onto currentPath.
			this.currentBase = this.currentPath.ToString();
			base.WriteStartElement(namespaceUri, qualifiedName, localName, isEmpty);
			if (!base.writer.HasParent())
			{
				return;
			}

			try
			{
				if (this.arrayPath.B() > base.writer.GetCurrentPath().Length)
				{
					// nameStack depth minus 2 is the parent element, since the base call already
					// pushed this one. The parent's sibling index is added to arrayPath only when
					// it is above 0 and the parent either had pending text or was already recorded
					// in emittedPaths.
					if (this.nameStack.IndexAt(this.nameStack.Depth() - 2) > 0 && this.currentBase.Length > base.writer.GetCurrentPath().Length && (this.savedBuffer != null || this.emittedPaths.ContainsKey((object)this.currentBase)))
					{
						this.PushArrayPath("[" + this.nameStack.IndexAt(this.nameStack.Depth() - 2) + "]/" + this.elementName);
					}
					else
					{
						this.PushArrayPath("/" + this.elementName);
					}
				}
				else {
					// Otherwise arrayPath restarts: its depth is reset, and the whole currentPath
					// becomes a single segment.
					this.arrayDepth = -1;
					this.arrayPath.U(0);
					this.PushArrayPath(this.currentPath.ToString());
				}
				this.attributesPending = true;
				this.WriteRepeatAttributes();
			}
			catch (Exception ex)
			{
				this.Error = ex;
			}
		}

		public override void WriteEndElement(string namespaceUri, string qualifiedName, string localName, bool isEmpty)
		{
			if (this.Error != null)
			{
				return;
			}

			try
			{
				base.WriteEndElement(namespaceUri, qualifiedName, localName, isEmpty);
				// PopArrayPath runs even when the base handler returned early, and does nothing
				// once arrayDepth is below zero.
				PopArrayPath();
			}
			catch (Exception ex)
			{
				this.Error = ex;
			}
		}

		protected internal override void WriteRepeatAttributes()
		{
			int count, i;
			string attributePath;
			if (!base.writer.HasParent())
			{
				base.WriteRepeatAttributes();
			}
			else if (this.attributesPending)
			{
				count = this.parameters.CountParameters();
				for (i = 0; i < count; i++)
				{
					// Example: with arrayPath "/r/item", a current sibling index of 2 and
					// parameter "id", the path becomes "/r/item[2]@id"; with index 0 it becomes
					// "/r/item@id".
					if (this.nameStack.CurrentIndex() > 0 && this.currentPath.B() > base.writer.GetCurrentPath().Length && this.emittedPaths.ContainsKey((object)this.currentPath.ToString()))
					{
						attributePath = this.arrayPath.ToString() + "[" + this.nameStack.CurrentIndex() + "]@" + this.parameters.GetParameterName(i);
					}
					else
					{
						attributePath = this.arrayPath.ToString() + "@" + this.parameters.GetParameterName(i);
					}
					this.WriteAttributeEntry(attributePath, this.parameters.GetParameterName(i), this.parameters.GetParameterScale(i));
				}
			}
		}

		protected internal override void FlushPath(string name)
		{
			this.FlushValue(name, false);
		}

		/// <summary>
		/// Lookup order: flatMap alias first, then the path qualified with the current sibling
		/// index, then the exact path for keys that have indexes. After that comes the root-prefix
		/// entry. Finally, the base FlushValue is called with skipEntry set, so it writes only an
		/// exact currentPath filter match.
		/// </summary>
		protected internal override void FlushValue(string name, bool skipEntry)
		{
			string path = this.arrayPath.ToString();
			string indexedPath;
			if (this.hasZeroIndex)
			{
				if (this.flatMap.ContainsKey((object)path))
				{
					path = this.flatMap.GetItem(path);
				}
			}

			if (this.hasArray)
			{
				indexedPath = path + "[" + this.nameStack.CurrentIndex() + "]";
				if (this.PathMap.ContainsKey((object)indexedPath))
				{
					base.writer.WriteValue(indexedPath, (string)this.PathMap.GetValue((object)indexedPath), base.suppressValue ? null : this.buffer.ToString());
				}
			}

			if (skipEntry)
			{
				return;
			}

			if (this.hasArrayIndex && this.PathMap.ContainsKey((object)path))
			{
				base.writer.WriteValue(path, (string)this.PathMap.GetValue((object)path), base.suppressValue ? null : this.buffer.ToString());

				// For a bracketed path, the base call also tries the unindexed currentPath against
				// the filter.
				if (path.IndexOf('[') > 0)
				{
					base.FlushValue(name, true);
				}
				return;
			}

			if (this.useRootPrefix && base.writer.HasParent())
			{
				// Wildcard paths and plain filter hits are delegated whole to the base class,
				// which handles them by currentPath.
				if (base.hasWildcards && this.currentPath.h(JsonWriterBase.WildcardChar) > 0)
				{
					base.FlushValue(name, false);
					return;
				}

				if (this.hasFilter && this.PathMap.ContainsKey((object)path))
				{
					base.FlushValue(name, false);
					return;
				}

				base.writer.WriteEntry(path, base.suppressValue ? null : this.buffer.ToString());
			}

			base.FlushValue(name, true);
		}

		protected internal override void WriteAttributeEntry(string path, string name, string value)
		{
			string indexedPath;
			if (this.hasZeroIndex)
			{
				if (this.flatMap.ContainsKey((object)path))
				{
					path = this.flatMap.GetItem(path);
				}
			}

			if (this.hasArray)
			{
				// The qualified key takes the part of path before its last '@', adds "[index]",
				// then "@" and the attribute name.
				indexedPath = StringSlicer.g(path, 0, path.LastIndexOf('@')) + "[" + this.nameStack.CurrentIndex() + "]@" + name;
				if (this.PathMap.ContainsKey((object)indexedPath))
				{
					base.writer.WriteValue(indexedPath, (string)this.PathMap.GetValue((object)indexedPath), value);
				}
			}

			if (this.hasArrayIndex && this.PathMap.ContainsKey((object)path))
			{
				base.writer.WriteValue(path, (string)this.PathMap.GetValue((object)path), value);
				if (path.IndexOf("[") > 0)
				{
					// For an indexed key, the attribute is also offered to the base under its
					// plain currentPath form, as an exact filter match only.
					base.WriteEntry(this.currentPath.ToString() + "@" + name, name, value, true);
				}
				return;
			}

			if (this.useRootPrefix && base.writer.HasParent())
			{
				base.writer.WriteEntry(path, value);
			}
			else if (this.hasFilter)
			{
				base.WriteEntry(this.currentPath.ToString() + "@" + name, name, value, true);
			}
		}

		/// <summary>
		/// The offset taken before the segment is added is what PopArrayPath hands back to
		/// arrayPath.U.
		/// </summary>
		private void PushArrayPath(string segment)
		{
			this.arrayDepth++;
			this.arrayOffsets[this.arrayDepth] = this.arrayPath.B();
			this.arrayPath.uS(segment);
		}

		private void PopArrayPath()
		{
			if (this.arrayDepth < 0)
			{
				return;
			}

			this.arrayPath.U(this.arrayOffsets[this.arrayDepth]);
			this.arrayDepth--;
		}


        /// <summary>
        /// The flags in this group and flatMap are set only by WriteRecord from the shapes of the
        /// filter keys.
        /// </summary>
        protected internal bool hasArrayIndex;

        protected internal bool hasZeroIndex;

        protected internal bool hasArray;

        protected internal TextBuilder arrayPath;

        private int[] arrayOffsets = new int[64];

        private int arrayDepth;

        /// <summary>
        /// Maps a key with its "[0]" markers removed to the key as written, so a path built without
        /// zero indexes still finds the zero-indexed filter entry.
        /// </summary>
        protected internal TypedHashtable<string, string> flatMap;

        protected internal string currentBase;

        private bool attributesPending;

    }
}
