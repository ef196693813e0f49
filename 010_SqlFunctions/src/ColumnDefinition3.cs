/*
 * Holds a column's name, size and numeric type code; TypeInfoBuilder turns an array of these into
 * result set metadata.
 */
namespace SqlFunctions
{
    internal class ColumnDefinition3
    {
        public string Name;
        public int Size;
        public int DataType;

        public ColumnDefinition3(string name, int size, int dataType)
        {
            Name = name;
            Size = size;
            DataType = dataType;
        }
    }
}
