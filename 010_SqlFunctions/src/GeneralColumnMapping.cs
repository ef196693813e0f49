/*
 * Describes a plain select column with fixed metadata: ordinal -1, type code 16, length 2000, plus
 * the column's name and alias; HasValue reports true while ReadValue and ReadName return null.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions
{
  internal sealed class GeneralColumnMapping : ISqlValueReader
  {
    private SqlColumn column;

    public GeneralColumnMapping(SqlColumn column)
    {
      this.column = column;
    }

    public bool HasValue()
    {
      return true;
    }

    public Object ReadValue(IResultSet resultSet, int row)
    {
      return null;
    }

    public String ReadName(IResultSet resultSet)
    {
      return null;
    }

    public ColumnInfo GetColumnInfo()
    {
      ColumnInfo ColumnInfo = new MetaInfo(-1, "", "", "", "", column.GetColumnName(), column.GetAlias(), 16, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, null);
      return ColumnInfo;
    }
  }
}
