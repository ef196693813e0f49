/*
 * Supplies one output column declared by a cross-apply definition: it reads nothing from the
 * result set, and ReadName asks the builder (a cursor) for the definition column's value in the
 * current row.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions
{
  internal sealed class DefinitionColumnMapping : ISqlValueReader
  {
    private ISqlColumnBuilder builder;
    private SqlColumnDefinition definition;
    private String name;
    private int ordinal;

    public DefinitionColumnMapping(int ordinal, ISqlColumnBuilder builder, SqlColumnDefinition definition, String name)
    {
      this.ordinal = ordinal;
      this.builder = builder;
      this.definition = definition;
      this.name = name;
    }

    public bool HasValue()
    {
      return false;
    }

    public Object ReadValue(IResultSet resultSet, int row)
    {
      return null;
    }

    public String ReadName(IResultSet resultSet)
    {
      String value = builder.SetName(definition.ColumnName);
      return value;
    }

    /// <summary>
    /// Uses the definition's column name for both name slots, with the type code and the three
    /// lengths derived from its declared type and size.
    /// </summary>
    public ColumnInfo GetColumnInfo()
    {
      int type = SqlSchemaHelper.GetDataTypeCode(definition.GetDataTypeAsMIRORELType());
      int[] lengths = SchemaDefinitions.GetDataLengths(type, definition.ColumnSize, null);
      ColumnInfo ColumnInfo = new MetaInfo(ordinal, "", "", "", "", definition.ColumnName, definition.ColumnName, SqlSchemaHelper.GetDataTypeCode(definition.GetDataTypeAsMIRORELType()), 0, lengths[0], lengths[1], lengths[2], false, false, false, true, true, false, false, null, null, null);
      return ColumnInfo;
    }
  }
}
