/*
 * Orders columns by ascending ordinal: ordinals 3 and 7 give -4, so the column with ordinal 3
 * sorts first.
 */
using System.Collections.Generic;
using EvdeFen.Sql;

namespace SqlFunctions {
	internal sealed class ColumnOrdinalComparer : IComparer<ColumnInfo> {
		public int Compare(ColumnInfo x, ColumnInfo y) {
			return x.GetOrdinal() - y.GetOrdinal();
		}
	}
}
