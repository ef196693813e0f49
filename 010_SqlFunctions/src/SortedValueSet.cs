/*
 * Stores distinct values ordered by ValueComparer and acts as a ColumnDescriptor itself, so a
 * whole set can stand where one operand is expected. For dataType 16, non-null values are turned
 * into text wrappers through the parser's qX, both before lookup and before storing, so stored
 * keys and lookups match.
 */
using System;
using System.Collections.Generic;

namespace SqlFunctions
{
	internal class SortedValueSet : OrderedStore<ColumnDescriptor, object>, ColumnDescriptor
	{
		public SortedValueSet(int dataType) : base(new SortedValueSet.ValueComparer())
		{
			this.dataType = dataType;
		}

		public virtual bool ContainsValue(ColumnDescriptor value)
		{
			bool asText = this.dataType == 16 && !value.IsNull();
			if (asText)
			{
				value = new ValueWrapper(StatementContext.GetParser(false).qX(value.GetRawValue()));
			}
			bool found = this.ContainsKey(value);
			return found;
		}

		public void AddValue(ColumnDescriptor value)
		{
			bool found = this.ContainsValue(value);
			if (!found)
			{
				if (this.dataType == 16 && !value.IsNull())
				{
					value = new ValueWrapper(StatementContext.GetParser(false).qX(value.GetRawValue()));
				}
				this.Replace22(value, SortedValueSet.Present);
			}
		}

		public object GetRawValue()
		{
			return null;
		}

		public void SetRawValue(object value)
		{
		}

		public void SetExtra(object value)
		{
		}

		/// <summary>
		/// An empty set reports itself as null.
		/// </summary>
		public bool IsNull()
		{
			return this.GetCount() == 0;
		}

		public int CompareTo(ColumnDescriptor other)
		{
			return 0;
		}

		public int GetOrdinal()
		{
			return ValueOperations.ValueTypeCode.Null.GetOrdinal();
		}

		public int GetNullKey()
		{
			return -99;
		}

		private int dataType;

		/// <summary>
		/// One shared placeholder is stored as the value for every key; only the keys carry data.
		/// </summary>
		private static object Present = new object();

		public sealed class ValueComparer : IComparer<ColumnDescriptor>
		{
			/// <summary>
			/// Null sorts before any non-null value and two nulls compare equal, so the set holds
			/// at most one null. Two non-null values are ordered by a.CompareTo(b).
			/// </summary>
			public int Compare(ColumnDescriptor a, ColumnDescriptor b)
			{
				int result = a.IsNull() ? (b.IsNull() ? 0 : -2147483647) : (b.IsNull() ? int.MaxValue : a.CompareTo(b));
				return result;
			}
		}
	}
}
