/*
 * Value struct of column metadata: name, label, description, size, CLR type and format string.
 * Assigning or passing it copies every field, so edits to a copy stay local.
 */
using System;
namespace SqlFunctions
{
    internal struct ColumnSpec2
    {
        public string Name;
        public string Label;
        public string Description;
        public int Size;
        public Type DataType;
        public string Format;
    }
}
