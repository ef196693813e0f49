/*
 * Holds a column's name, size and numeric type code, used to describe the columns of schema result
 * sets.
 */
using System.Data.Common;

namespace SqlFunctions
{
    internal class ColumnDefinition
    {
        public string Name;
        public int Size;
        public int DataType;

        public ColumnDefinition(string s, int p, int t)
        {
            Name = s;
            Size = p;
            DataType = t;
        }
    }
}
