/*
 * Walks a flat string array as a table of twelve-field rows, each starting at a multiple of
 * twelve. MoveNext asks FindNext for the next qualifying row start and only then moves
 * currentIndex; the ReadColumn methods read fields by offset from that start. Current returns the
 * catalog itself, so callers read columns through it.
 */
using System;
using System.Collections;

namespace RedshiftProvider
{
	internal partial class ProviderPropertyCatalog : IEnumerator
	{
		public bool MoveNext()
		{
			bool result = this.FindNext();
			bool flag = result;
			bool result2;
			if (flag)
			{
				// When no row is found, currentIndex stays where it was.
				this.currentIndex = this.nextIndex;
				result2 = true;
			}
			else
			{
				result2 = false;
			}
			return result2;
		}

		public void Reset()
		{
			// Minus twelve makes the next search start at index 0.
			this.currentIndex = -12;
		}

		public string ReadColumn1()
		{
			return this.values[this.currentIndex + 1];
		}

		public string ReadColumn2()
		{
			return this.values[this.currentIndex + 2];
		}

		public string ReadColumn3()
		{
			return this.values[this.currentIndex + 3];
		}

		public string ReadColumn4()
		{
			return this.values[this.currentIndex + 4];
		}

		public string ReadColumn5()
		{
			return this.values[this.currentIndex + 5];
		}

		public string ReadColumn6()
		{
			return this.values[this.currentIndex + 6];
		}

		public string ReadColumn7()
		{
			return this.values[this.currentIndex + 7];
		}

		public string ReadColumn8()
		{
			return this.values[this.currentIndex + 8];
		}

		public string ReadColumn9()
		{
			return this.values[this.currentIndex + 9];
		}

		public string ReadColumn10()
		{
			return this.values[this.currentIndex + 10];
		}

		public string ReadColumn11()
		{
			return this.values[this.currentIndex + 11];
		}

		private bool FindNext()
		{
			bool result = this.values == null;
			bool result2;
			if (result)
			{
				// A null array yields no rows.
				result2 = false;
			}
			else
			{
				// From a reset, this tries 0, 12, 24 and so on.
				for (int i = this.currentIndex + 12; i < this.values.Length; i += 12)
				{
					result = this.includeAll;
					if (result)
					{
						this.nextIndex = i;
						result2 = true;
						return result2;
					}
					// Without includeAll, a row qualifies only when the field ReadColumn8 returns
					// is exactly "true".
					result = "true".Equals(this.values[i + 8]);
					if (result)
					{
						this.nextIndex = i;
						result2 = true;
						return result2;
					}
				}
				result2 = false;
			}
			return result2;
		}

		object IEnumerator.Current
		{
			get
			{
				return this;
			}
		}

		private int currentIndex;

		private int nextIndex;

		private readonly string[] values;

		private bool includeAll;
	}
}
