/*
 * Holds read-only column descriptions: a name and a size, plus a precision and a capacity. The
 * two-argument constructor sets these last two to 16 and 2000.
 */
namespace SqlFunctions
{
    sealed class ColumnSpec
    {
        readonly public string Name;
        readonly public int Size;
        readonly public int Precision;
        readonly public int Capacity;
        public ColumnSpec (string name, int size)
        {
            Name = name;
            Size = size;
            Precision = 16;
            Capacity = 2000;
        }
        public ColumnSpec (string name, int size, int precision, int capacity)
        {
            Name = name;
            Size = size;
            Precision = precision;
            Capacity = capacity;
        }
    }


}
