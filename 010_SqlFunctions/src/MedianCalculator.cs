/*
 * Computes the median of a list of values with median-of-medians selection. ComputePercentile asks
 * SelectNth for the middle value, and for an even count also the one below it, and averages them.
 * SelectNth picks a pivot with FindPivot, which sorts groups of at most nine values and takes the
 * median of their medians through MedianOf, itself built on SelectNth. It then partitions around
 * the pivot and recurses into one part. Lists must be non-empty.
 */
using System;
using System.Collections.Generic;

namespace SqlFunctions
{
	internal class MedianCalculator
	{
		#region Statistic functions

		private ColumnDescriptor MedianBySort(RecordList<ColumnDescriptor> values)
		{
			int count = values.CountItems();
			ColumnDescriptor[] sorted = values.ToTypedArray(typeof(ColumnDescriptor));

			System.Array.Sort(sorted, comparer);

			// For 1, 2, 3, 4 this takes 3 and 2 and returns their mean; for three values it takes
			// the middle one.
			ColumnDescriptor md = sorted[count / 2];

			if ((count % 2) == 1) {
				ColumnDescriptor mf = md;
				return mf;
			} else {
				ColumnDescriptor me = sorted[(count / 2) - 1];
				ColumnDescriptor r = ValueOperations.Divide(ValueOperations.Add(me, md), 2);

				return r;
			}
		}

		private ColumnDescriptor FindPivot(RecordList<ColumnDescriptor> values)
		{
			int l = values.CountItems();
			ColumnDescriptor med;

			// Fewer than nine values are sorted directly; larger lists are split into groups of
			// nine and the pivot is the median of the group medians.
			if (l < groupSize) {
				med = MedianBySort(values);
			} else {
				RecordList<RecordList<ColumnDescriptor>> cols = SplitIntoGroups(values, groupSize);
				RecordList<ColumnDescriptor> mcol = new RecordList<ColumnDescriptor>();

				foreach (RecordList<ColumnDescriptor> col in cols) {
					mcol.Add(MedianBySort(col));
				}

				med = MedianOf(mcol);
			}

			return med;
		}
				
		private RecordList<RecordList<ColumnDescriptor>> SplitIntoGroups(RecordList<ColumnDescriptor> values, int sz)
		{
			RecordList<RecordList<ColumnDescriptor>> groups = new RecordList<RecordList<ColumnDescriptor>>();

			// E.g. 20 values give groups of 9, 9 and 2.
			for (int i = 0; i < values.CountItems(); i += sz) {
				RecordList<ColumnDescriptor> col = new RecordList<ColumnDescriptor>();

				for (int j = 0; j < sz; j++) {
					int idx = i + j;

					if (idx < values.CountItems()) {
						col.Add(values.GetAt(idx));
					}
				}

				groups.Add(col);
			}
			
			return groups;			
		}

		/// <summary>
		/// lt is a zero-based rank. For 5, 1, 5, 3 and rank 2 the pivot is the mean of 3 and 5,
		/// here 4, leaving less 1, 3 and greater 5, 5. Rank 2 then becomes rank 0 of greater, whose
		/// pivot 5 equals both values, so 5 is returned.
		/// </summary>
		private ColumnDescriptor SelectNth(RecordList<ColumnDescriptor> gc, int lt)
		{
			ColumnDescriptor result;

			if (gc.CountItems() == 1) {
				result = gc.GetAt(0);
			} else {
				ColumnDescriptor piv = this.FindPivot(gc);
				RecordList<ColumnDescriptor> less = new RecordList<ColumnDescriptor>();
				RecordList<ColumnDescriptor> greater = new RecordList<ColumnDescriptor>();
				RecordList<ColumnDescriptor> equal = new RecordList<ColumnDescriptor>();

				/* Partition elements */
				foreach (ColumnDescriptor pt in gc) {
					int cpi = pt.Compare(piv);

					if (cpi < 0) {
						less.Add(pt);
					} else if (cpi > 0) {
						greater.Add(pt);
					} else {
						equal.Add(pt);
					}
				}

				int l = less.CountItems();

				if (lt < l) {
					result = this.SelectNth(less, lt);
				} else {
					int j = equal.CountItems();

					// Any equal value serves, since all of them compare equal to the pivot.
					if (lt < l + j) {
						result = equal.GetAt(0);
					} else {
						result = this.SelectNth(greater, lt - l - j);
					}
				}
			}

			return result;
		}

		private static ColumnDescriptor ConvertResult(ColumnDescriptor value, int typeCode)
		{
			// The value is added to a zero of decimal type when typeCode is 7 and of double type
			// otherwise, so the result is whatever ValueOperations.Add yields for that mix.
			ColumnDescriptor converted = ValueOperations.Add(new ValueWrapper(typeCode == 7 ? (Object) ((Decimal) 0) : (Object) ((double) 0)), value);

			return converted;
		}

		private ColumnDescriptor MedianOf(RecordList<ColumnDescriptor> values)
		{
			int count = values.CountItems();
			ColumnDescriptor e = this.SelectNth(values, count / 2);

			if ((count % 2) == 1) {
				ColumnDescriptor g = e;

				return g;
			} else {
				ColumnDescriptor f = this.SelectNth(values, (count / 2) - 1);
				ColumnDescriptor h = ValueOperations.Divide(ValueOperations.Add(f, e), 2);

				return h;
			}
		}

		/**
		 * Returns the median of the numerical column.
		 * @param column The column
		 * @param typeCode Data type of the result (7 gives a decimal, any other a double)
		 */
		public ColumnDescriptor ComputePercentile(RecordList<ColumnDescriptor> column, int typeCode)
		{
			int l = column.CountItems();
			ColumnDescriptor md = this.SelectNth(column, l / 2);
			md = ConvertResult(md, typeCode);

			if ((l % 2) == 1) {
				ColumnDescriptor nf = md;

				return nf;
			} else {
				ColumnDescriptor f = this.SelectNth(column, (l / 2) - 1);
				// Both middle values are converted before they are added and halved, and the mean
				// is converted again.
				f = ConvertResult(f, typeCode);

				ColumnDescriptor nd = ValueOperations.Add(f, md);
				nd = ValueOperations.Divide(nd, 2);
				nd = ConvertResult(nd, typeCode);

				return nd;
			}
		}
		#endregion

		private MedianCalculator.ExpressionComparer comparer = new MedianCalculator.ExpressionComparer();
		private static int groupSize = 9;

		/**
		 * Comparator of values.
		 */
		public sealed class ExpressionComparer : System.Collections.Generic.IComparer<ColumnDescriptor>
		{
			public int Compare(ColumnDescriptor x, ColumnDescriptor y)
			{
				int result = x.Compare(y);

				return result;
			}
		}
	}
}
