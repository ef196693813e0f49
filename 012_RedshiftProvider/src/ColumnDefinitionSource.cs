/*
 * Supplies one cross-apply output column whose value comes from a source row instead of the base
 * result set. ReadsResultSet is false, so the reader calls ReadExpression and converts the
 * returned text itself, while GetColumnInfo describes the column from its SqlColumnDefinition.
 */
using System.Data;

using EvdeFen.Sql;

namespace RedshiftProvider
{
    internal sealed class ColumnDefinitionSource : IResultMapper
    {
        private int ordinal;
        private ISelectOptions source;
        private EvdeFen.Sql.SqlColumnDefinition definition;
        private string name;

        public ColumnDefinitionSource(int b, ISelectOptions c, EvdeFen.Sql.SqlColumnDefinition d, string e)
        {
            ordinal = b;
            source = c;
            definition = d;
            name = e;
        }

        public bool ReadsResultSet()
        {
            bool b = false;
            return b;
        }

        public object ReadValue(EvdeFen.Sql.IResultSet b, int c)
        {
            object d = null;
            return d;
        }

        public string ReadExpression(EvdeFen.Sql.IResultSet b)
        {
            // The result set argument is not used. The value is whatever the source reports under
            // this definition's column name on its current row.
            string c = source.GetString(definition.ColumnName);
            return c;
        }

        public EvdeFen.Sql.ColumnInfo GetColumnInfo()
        {
            int b = NameFormatter.j(definition.GetDataTypeAsMIRORELType());
            int[] c = TypeMapper.t(b, definition.ColumnSize, null);
            // c[0], c[1] and c[2] from TypeMapper.t fill three consecutive metadata slots, and the
            // ordinal given to the constructor becomes the column's position in the reader.
            EvdeFen.Sql.ColumnInfo d = new EvdeFen.Sql.MetaInfo(ordinal, "", "", "", "", definition.ColumnName, definition.ColumnName, NameFormatter.j(definition.GetDataTypeAsMIRORELType()), 0, c[0], c[1], c[2], false, false, false, true, true, false, false, null, null, null);
            return d;
        }
    }
}
