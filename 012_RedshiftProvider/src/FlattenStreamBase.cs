/*
 * Keeps PathBuilder as a second path stack that mirrors tokens once this.v.u() holds, using "[n]"
 * for array elements. WriteProperty then writes values by trailing-index keys, indexed keys or the
 * plain path. Initialize scans the map keys for "[" and "]" to enable those lookups. With EmitAll,
 * enhancedRow writes counter columns in Mode 1 or Mode 2, and Flush publishes rows, dropping rows
 * in Mode 2 whose key column is blank.
 */
using System;

namespace RedshiftProvider
{
	internal class FlattenStreamBase : nt
	{
		/// <summary>
		/// Set when some map key has "[" after its first character, for example "/a[2]/b".
		/// </summary>
		protected internal bool HasIndexedKey;
		/// <summary>
		/// Set when some map key ends in "]", for example "/a[2]".
		/// </summary>
		protected internal bool HasTrailingIndex;

		//storage for the row structure
		protected internal SqlTextBuilder PathBuilder;

		/// <summary>
		/// Values of PathBuilder.Q() saved by current_index and restored by stackPop; stackPos is
		/// the top, and -1 means empty.
		/// </summary>
		private int[] startPosition;
		private int stackPos;

		protected internal bool EmitAll;
		protected internal string KeySuffix;
		private int rootPathLength;
		private string rowElementName;
		/// <summary>
		/// 0 disables enhancedRow; 1 keeps one counter per v.e() value; 2 writes prefix and key
		/// columns and filters rows in Flush.
		/// </summary>
		protected internal int Mode;
		private string IDRepresentationInColumnname;
		/// <summary>
		/// In Mode 2 slots 0 and 1 hold the two counters; in Mode 1 each slot is indexed by the
		/// number autocreatedElementsHT assigns to a v.e() value.
		/// </summary>
		private int[] autocreatedElementsArray;
		private string[] autocreatedElementsNameArray;
		private IProcedureSink<string, int> autocreatedElementsHT;
		private int keyColumnIndex;

		public override void  Initialize(ObjectDictionary aXMLMapHT)
		{
			base.Initialize(aXMLMapHT);

			if (base.E)
			{
				IBoxedValue en = base.j.GetKeys();
				while (en.HasNext())
				{
					string enk = (string) en.Next();
					if (!HasTrailingIndex && enk.EndsWith("]"))
					{
						HasTrailingIndex = true;
					}

					if (!HasIndexedKey && enk.IndexOf('[') > 0)
					{
						HasIndexedKey = true;
					}
				}
			}
		}

		public override void  ProcessToken(string key)
		{
			if (r != null)
				return ;

			base.ProcessToken(key);

			if (!this.v.u())
				return ;

			try
			{
				// Every branch pushes exactly one entry, so each non-blank delimiter's stackPop
				// stays balanced. Past the length of v.e(), array elements add "[" + index + "]",
				// objects add nothing and names add "/" + key. Otherwise PathBuilder is reset and
				// restarted from aij.L(aib).
				if (PathBuilder.Q() > this.v.e().Length)
				{
					if (h || aik)
					{
						int pos = aih.d() - 2;
						if (aih.G(pos).Equals("["))
						{
							current_index("[", StringHelper.RM(aih.T(pos)), "]");
						}
						else
						{
							current_index("");
						}
					}
					else
					{
						current_index("/", key);
					}
				}
				else
				{
					if (h && nw.d(aih, aih.d() - 1))
					{
						int pos = aih.d() - 2;
						if (aih.G(pos).Equals("["))
						{
							current_index("[", StringHelper.RM(aih.T(pos)), "]");
						}
						else
						{
							current_index("");
						}
					}
					else
					{
						// The reset empties the stack before the push, so the stack again holds a
						// single entry.
						stackPos = -1;
						PathBuilder.y(0);
						current_index(aij.L(aib));
					}
				}

				if (EmitAll && aik)
				{
					enhancedRow();
				}
			}
			catch (System.Exception e)
			{
				r = e;
			}
		}

		public override void  ProcessDelimiter(string endMarkup)
		{
			if (r != null)
				return ;

			try
			{
				base.ProcessDelimiter(endMarkup);

				// Only delimiters for which StringHelper.Ro is false pop, which matches the one
				// push per token.
				if (!StringHelper.Ro(endMarkup))
				{
					stackPop();
				}

				if (EmitAll && this.v.u() && StringHelper.Ro(endMarkup) && aib.Q() == this.v.e().Length)
				{
					enhancedRow(false);
				}
			}
			catch (System.Exception e)
			{
				r = e;
			}
		}

		protected internal override void  WriteProperty(string attribute)
		{
			// Trailing-index columns are tried first. A mapped indexed path returns early, and
			// only then does the generic path write run.
			if (HasTrailingIndex && StringHelper.Ro(attribute))
			{
				int pos = aih.d() - 1;
				string elementName = string.Concat(new object[] {aij.L(PathBuilder), "[", aih.T(pos), "]"});

				if (base.j.ContainsKey(elementName))
				{
					this.v.u(elementName, (string) base.j.GetValue(elementName), aia);
				}
			}

			if (HasIndexedKey)
			{
				string path = aij.L(PathBuilder);

				if (base.j.ContainsKey(path))
				{
					this.v.u(path, (string) base.j.GetValue(path), aia);

					if (path.IndexOf("[") > 0 && path.Length != aib.Q())
					{
						base.lk(attribute, true);
					}
					return ;
				}
			}

			if (base.w && this.v.u())
			{
				// With aic set and a v.e() value listed in base.R, the base class handles the
				// property instead.
				if (aic && base.R.Contains(this.v.e()))
				{
					base.WriteProperty(attribute);
					return ;
				}

				string current = aij.L(PathBuilder);
				// Paths present in base.j are skipped here, so they are not written through m as
				// well.
				if (!base.E || !base.j.ContainsKey(current))
				{
					this.v.m(current, aia);
				}
			}

			base.lk(attribute, true);
		}

		protected internal override void  Flush()
		{
			while (this.v.m())
			{
				o();
				IValueTable drow = aig.rD();
				drow.Ic(true);
				drow.In(this.v.a());
				drow.Iq(this.v.i());

				// Rows are published unless Mode is 2 with a rowElementName, in which case the key
				// column must exist and be non-blank; other rows are read from v and discarded.
				if (Mode != 2 || StringHelper.Ro(rowElementName) || keyColumnIndex >= 0 && !StringHelper.Ro(drow.Ik(keyColumnIndex)))
				{
					if (aii == null)
					{
						aig.rb();
					}
					else
					{
						aii.b(aig);
					}
				}
			}
		}

		private void  current_index(string param)
		{
			stackPos++;
			startPosition[stackPos] = PathBuilder.Q();
			PathBuilder.IT(param);
		}

		private void  current_index(string param, string param2)
		{
			stackPos++;
			startPosition[stackPos] = PathBuilder.Q();
			PathBuilder.IT(param).IT(param2);
		}

		private void  current_index(string param, string param2, string param3)
		{
			stackPos++;
			startPosition[stackPos] = PathBuilder.Q();
			PathBuilder.IT(param).IT(param2).IT(param3);
		}

		//-------------------------------
		//back to start position
		//-------------------------------

		private void  stackPop()
		{
			// Popping an empty stack is ignored.
			if (stackPos < 0)
				return ;
			PathBuilder.y(startPosition[stackPos]);
			stackPos--;
		}

		private void  enhancedRow()
		{
			enhancedRow(false);
		}

		private void  enhancedRow(bool additionalRow)
		{
			if (!(EmitAll && Mode != 0))
				return ;

			// Counters are written only when PathBuilder.Q() equals the length of v.e(), or when
			// aic is set and v.e() is listed in base.R.
			if (PathBuilder.Q() != this.v.e().Length && (!aic || !base.R.Contains(this.v.e())))
				return ;

			if (Mode == 2)
			{
				string current = PathBuilder.Q() == 0 && aic ? aij.L(aib) : aij.L(PathBuilder);
				int length = current.Length;

				if (length < rootPathLength)
					return ;

				// A path of exactly rootPathLength counts a row in slot 0. A path matching the
				// length of v.e() writes the prefix and key columns using slot 1, and deeper paths
				// use their parent with nw.ahv.
				if (length == rootPathLength)
				{
					autocreatedElementsArray[0]++;
				}
				else if (current.Length + (additionalRow ? 2 : 0) == this.v.e().Length)
				{
					writePrefixColumn(current);
					autocreatedElementsArray[1]++;
					writeKeyColumn(current + "/" + KeySuffix);
				}
				else
				{
					// For example, "/a/b" becomes "/a/" + nw.ahv, and the columns are written only
					// when that equals v.e().
					string parent = StringUtil3.x(current, 0, current.LastIndexOf("/")) + "/" + nw.ahv;
					if (this.v.e().Equals(parent))
					{
						writePrefixColumn(this.v.e());
						autocreatedElementsArray[1]++;
						writeKeyColumn(parent + "/" + KeySuffix);
					}
				}
			}
			else if (Mode == 1)
			{
				int i;
				if (!autocreatedElementsHT.ContainsKey(this.v.e()))
				{
					// A new v.e() value takes the next free slot, numbered from the current count;
					// the arrays double when that slot is past their end.
					i = autocreatedElementsHT.u();

					if (i >= this.autocreatedElementsArray.Length)
					{
						increaseArrays();
					}

					autocreatedElementsHT.R(this.v.e(), i);
					autocreatedElementsArray[i] = 0;

					autocreatedElementsNameArray[i] = Jr.h(this.v.e(), this.IDRepresentationInColumnname, aic) + this.IDRepresentationInColumnname + KeySuffix;

					// With aic set, a generated name that repeats an earlier slot's name is
					// rebuilt through Jr.i, so two paths never share a counter column name.
					if (aic)
					{
						int j = i - 1;
						while (j >= 0)
						{
							if (autocreatedElementsNameArray[i].Equals(autocreatedElementsNameArray[j]))
							{
								autocreatedElementsNameArray[i] = Jr.i(this.v.e(), this.IDRepresentationInColumnname, aic, true) + this.IDRepresentationInColumnname + KeySuffix;
								break;
							}
							else
							{
								j--;
							}
						}
					}
				}
				else
				{
					i = autocreatedElementsHT.R(this.v.e());
				}

				autocreatedElementsArray[i]++;

				string elementName;
				if (aic && base.R.Contains(this.v.e()))
				{
					elementName = this.v.e() + "/" + KeySuffix;
				}
				else
				{
					elementName = aij.L(PathBuilder) + "/" + KeySuffix;
				}

				// A mapped name from base.j wins; otherwise the generated name stored for the slot
				// is used.
				if (base.j.ContainsKey(elementName))
				{
					this.v.u(elementName, (string) base.j.GetValue(elementName), StringHelper.RM(autocreatedElementsArray[i]));
				}
				else
				{
					this.v.u(elementName, autocreatedElementsNameArray[i], StringHelper.RM(autocreatedElementsArray[i]));
				}
			}
		}

		private void  writePrefixColumn(string basePath)
		{
			if (StringHelper.Ro(rowElementName))
				return ;

			string elementName = basePath + "/" + rowElementName + KeySuffix;
			if (base.j.ContainsKey(elementName))
			{
				this.v.u(elementName, (string) base.j.GetValue(elementName), StringHelper.RM(autocreatedElementsArray[0]));
			}
			else
			{
				this.v.u(elementName, rowElementName + KeySuffix, StringHelper.RM(autocreatedElementsArray[0]));
			}
		}

		private void  writeKeyColumn(string elementName)
		{
			string columnName;
			if (base.j.ContainsKey(elementName))
			{
				columnName = (string) base.j.GetValue(elementName);
			}
			else
			{
				columnName = KeySuffix;
			}

			this.v.u(elementName, columnName, StringHelper.RM(autocreatedElementsArray[1]));

			// The key column's position is captured once, so Flush can check that column in every
			// later row.
			if (keyColumnIndex < 0 && this.v.i().ContainsKey(columnName))
			{
				keyColumnIndex = (int) this.v.i().GetValue(columnName);
			}
		}

		private void  increaseArrays()
		{
			// Only the first autocreatedElementsHT.u() slots are copied, since those are the ones
			// in use.
			int length = this.autocreatedElementsArray.Length * 2;
			int[] nArray = new int[length];
			string[] nNameArray = new string[length];
			int z = 0;
			while (z < autocreatedElementsHT.u())
			{
				//copy old arrays
				nArray[z] = this.autocreatedElementsArray[z];
				nNameArray[z] = this.autocreatedElementsNameArray[z];
				z++;
			}
			this.autocreatedElementsArray = nArray;
			this.autocreatedElementsNameArray = nNameArray;
		}
	}
}
