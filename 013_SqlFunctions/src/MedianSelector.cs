/*
 * Finds median values of comparable items with a median-of-medians selection. Select partitions
 * items around a pivot from MedianOfMedians into smaller, equal and larger lists and recurses into
 * the one holding the wanted zero-based position. MedianOfMedians sorts groups of at most
 * groupSize items and calls Median on the group medians, which calls Select again, so the three
 * methods recurse into each other. For an even count the two middle items are passed to
 * Arithmetic.U and the result to Arithmetic.c with 2. ScaledMedian does the same, also passing
 * values through Scale.
 */
using System;
using System.Collections.Generic;

namespace SqlFunctions
{
    internal class MedianSelector
    {
        /// <summary>
        /// Lists shorter than this are sorted whole instead of split into groups.
        /// </summary>
        private static int groupSize = 9;

        public sealed class ElementComparer : IComparer<IComparableItem>
        {
            public int Compare(IComparableItem x, IComparableItem y)
            {
                int result = x.CompareValue(y);
                return result;
            }
        }

        private ElementComparer comparer = new ElementComparer();

        /// <summary>
        /// Sorts a copy of the items; odd counts take the middle item, even counts combine items
        /// count/2-1 and count/2, for example indexes 1 and 2 when count is 4.
        /// </summary>
        private IComparableItem SortedMedian(ItemList<IComparableItem> items)
        {
            int count = items.CountItems();
            IComparableItem[] array = items.ToArrayOf(typeof(IComparableItem));
            Array.Sort(array, comparer);
            IComparableItem middle = array[count / 2];
            IComparableItem result;
            if (count % 2 == 1)
            {
                result = middle;
            }
            else
            {
                IComparableItem lower = array[count / 2 - 1];
                result = Arithmetic.c(Arithmetic.U(lower, middle), 2L);
            }
            return result;
        }

        /// <summary>
        /// Lists of at least groupSize items are split, each group's sorted median is taken, and
        /// the median of those medians is the pivot; 20 items give groups of 9, 9 and 2 and so 3
        /// medians.
        /// </summary>
        private IComparableItem MedianOfMedians(ItemList<IComparableItem> items)
        {
            int count = items.CountItems();
            IComparableItem result;
            if (count < groupSize)
            {
                result = SortedMedian(items);
            }
            else
            {
                ItemList<ItemList<IComparableItem>> groups = SplitIntoGroups(items, groupSize);
                ItemList<IComparableItem> medians = new ItemList<IComparableItem>();
                using (SourceEnumerator<ItemList<IComparableItem>> groupEnum = groups.GetTypedEnumerator())
                {
                    while (groupEnum.MoveNext())
                    {
                        medians.Add(SortedMedian(groupEnum.Current));
                    }
                }
                result = Median(medians);
            }
            return result;
        }

        /// <summary>
        /// Chunks items in order into groups of size; only the last group can be shorter, for
        /// example 20 items with size 9 give 9, 9 and 2.
        /// </summary>
        private ItemList<ItemList<IComparableItem>> SplitIntoGroups(ItemList<IComparableItem> items, int size)
        {
            ItemList<ItemList<IComparableItem>> groups = new ItemList<ItemList<IComparableItem>>();
            for (int start = 0; start < items.CountItems(); start += size)
            {
                ItemList<IComparableItem> group = new ItemList<IComparableItem>();
                for (int offset = 0; offset < size; offset++)
                {
                    int index = start + offset;
                    if (index < items.CountItems())
                    {
                        group.Add(items.GetItem(index));
                    }
                }
                groups.Add(group);
            }
            return groups;
        }

        /// <summary>
        /// Returns the item at zero-based position in sorted order. With 3 smaller and 2 equal
        /// items, position 4 returns the first equal item and position 5 becomes Select(larger, 0).
        /// </summary>
        private IComparableItem Select(ItemList<IComparableItem> items, int position)
        {
            IComparableItem result;
            if (items.CountItems() == 1)
            {
                result = items.GetItem(0);
            }
            else
            {
                IComparableItem pivot = MedianOfMedians(items);
                ItemList<IComparableItem> smallerElements = new ItemList<IComparableItem>();
                ItemList<IComparableItem> largerElements = new ItemList<IComparableItem>();
                ItemList<IComparableItem> equalElements = new ItemList<IComparableItem>();
                using (SourceEnumerator<IComparableItem> itemEnum = items.GetTypedEnumerator())
                {
                    while (itemEnum.MoveNext())
                    {
                        IComparableItem currentValue = itemEnum.Current;
                        int comparison = currentValue.CompareValue(pivot);
                        if (comparison < 0)
                        {
                            smallerElements.Add(currentValue);
                        }
                        else if (comparison > 0)
                        {
                            largerElements.Add(currentValue);
                        }
                        else
                        {
                            equalElements.Add(currentValue);
                        }
                    }
                }
                int smallerCount = smallerElements.CountItems();
                if (position < smallerCount)
                {
                    result = this.Select(smallerElements, position);
                }
                else
                {
                    int equalCount = equalElements.CountItems();
                    if (position < smallerCount + equalCount)
                    {
                        result = equalElements.GetItem(0);
                    }
                    else
                    {
                        result = this.Select(largerElements, position - smallerCount - equalCount);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// A precise of 7 picks a decimal zero and any other value a double zero; that zero and the
        /// value are passed to Arithmetic.U.
        /// </summary>
        private static IComparableItem Scale(IComparableItem value, int precise)
        {
            object zero;
            if (precise == 7)
            {
                zero = new decimal(0);
            }
            else
            {
                zero = 0d;
            }
            IComparableItem result = Arithmetic.U(new LiteralValue(zero), value);
            return result;
        }

        /// <summary>
        /// Odd counts select position count/2; even counts also select count/2-1 and combine the
        /// two, for example positions 1 and 2 for four items.
        /// </summary>
        private IComparableItem Median(ItemList<IComparableItem> items)
        {
            int count = items.CountItems();
            IComparableItem result = this.Select(items, count / 2);
            if (count % 2 != 1)
            {
                IComparableItem lower = this.Select(items, count / 2 - 1);
                result = Arithmetic.c(Arithmetic.U(lower, result), 2L);
            }
            return result;
        }

        /// <summary>
        /// Like Median, but each selected value passes through Scale; for an even count the
        /// combined value is passed through Scale once more.
        /// </summary>
        public IComparableItem ScaledMedian(ItemList<IComparableItem> values, int decimals)
        {
            int count = values.CountItems();
            IComparableItem upper = this.Select(values, count / 2);
            upper = Scale(upper, decimals);
            IComparableItem decimalResult;
            if (count % 2 == 1)
            {
                decimalResult = upper;
            }
            else
            {
                IComparableItem lower = this.Select(values, count / 2 - 1);
                lower = Scale(lower, decimals);
                decimalResult = Arithmetic.c(Arithmetic.U(lower, upper), 2L);
                decimalResult = Scale(decimalResult, decimals);
            }
            return decimalResult;
        }
    }

}
