/*
 * Orders IValueTable items by the string each returns from Ik for the "ColumnName" key, and reads
 * that same string for one item. Read failures are swallowed in both methods: Compare returns
 * whatever result it had reached, and ReadColumnName returns an empty string.
 */
namespace RedshiftProvider {
    using System;

    internal class ColumnNameComparer : ListBase<IValueTable> {
        public override int Compare(IValueTable left, IValueTable right)
        {
            // When either side is null the two items count as equal, so nulls are not moved to
            // either end of a sort.
            if (left != null && right != null)
            {
                string[] keys = new string[]
                {
                    "ColumnName"
                };
                int cmp = 0;
                try
                {
                    // Keys are compared in array order and the first non-zero result decides; with
                    // the single key here, one comparison settles the order.
                    for (int i = 0; i < keys.Length; i++)
                    {
                        string leftValue = left.Ik(keys[i]);
                        string rightValue = right.Ik(keys[i]);
                        cmp = leftValue.CompareTo(rightValue);
                        if (cmp != 0)
                        {
                            break;
                        }
                    }
                }
                catch (DataConnectionException)
                {
                }
                // If Ik throws DataConnectionException the loop stops and the last result is
                // returned, which is 0 when the first key fails.
                return cmp;
            }
            return 0;
        }
        protected internal override string ReadColumnName(IValueTable table)
        {
            string result;
            try
            {
                result = table.Ik("ColumnName");
            }
            catch (DataConnectionException)
            {
                // A failed read gives an empty string instead of an exception.
                result = "";
            }
            return result;
        }
    }
}
