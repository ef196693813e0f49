/*
 * Keeps an ordered list of strings in a CertificateList and offers index-based reads, inserts and
 * removals, integer parsing of entries and a bracketed text form. Reads are lenient: out-of-range
 * or null entries read as an empty string. The mutators return 0 whatever the list does.
 */
using System;
namespace MongoDbProvider
{
	internal sealed class ItemList2
	{
		private CertificateList items = new CertificateList();

		public string GetItemText(int index)
		{
			string result;
			// Bounds are checked against g(), so an index of -1, or of g() or more, yields ""
			// instead of an exception.
			if (index < 0 || index >= this.items.g())
			{
				result = "";
			}
			else
			{
				if (this.items.v(index) == null)
				{
					result = "";
				}
				else
				{
					result = this.items.v(index).ToString();
				}
			}
			return result;
		}
		public int RemoveValue(string value)
		{
			this.items.O(value);
			int result = 0;
			return result;
		}
		public int RemoveAt(int index)
		{
			this.items.L(index);
			int result = 0;
			return result;
		}
		public int InsertAt(int index, string value)
		{
			this.items.p(value, index);
			int result = 0;
			return result;
		}
		public int GetCount()
		{
			int result = this.items.g();
			return result;
		}
		public void RemoveFirst()
		{
			this.items.L(0);
		}
		public int ParseItem(int index)
		{
			int result = 0;
			int result2;
			try
			{
				// An empty, non-numeric or overflowing entry makes int.Parse throw, and the method
				// returns 0. So "abc" and "99999999999" both give 0, the same as a stored "0".
				result = int.Parse(this.GetItemText(index));
			}
			catch (Exception)
			{
				result2 = 0;
				return result2;
			}
			result2 = result;
			return result2;
		}
		public int GetItemLength(int index)
		{
			int result = this.GetItemText(index).Length;
			return result;
		}
		public int IndexOfValue(string value)
		{
			int result = this.items.IndexOf(value);
			return result;
		}
		public int TryRemoveAt(int index)
		{
			// Unlike RemoveAt, this ignores an out-of-range index instead of passing it to L.
			if (index >= 0 && index < this.items.g())
			{
				this.items.L(index);
			}
			int result = 0;
			return result;
		}
		public string[] ToArray()
		{
			string[] result = (string[])this.items.ToArray(typeof(string));
			return result;
		}
		public override string ToString()
		{
			// Entries are joined with commas inside brackets: "1" and "2" give "[1,2]", and an
			// empty list gives "[]".
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder("[");
			if (this.items.g() > 0)
			{
				stringBuilder.Append(this.items.v(0).ToString());
				for (int i = 1; i < this.items.g(); i++)
				{
					stringBuilder.Append(",");
					stringBuilder.Append(this.items.v(i).ToString());
				}
			}
			stringBuilder.Append("]");
			string result = stringBuilder.ToString();
			return result;
		}
	}
}
