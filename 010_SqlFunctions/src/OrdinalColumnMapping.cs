/*
 * Copies values straight from one source column and republishes its metadata at a new position:
 * ReadValue reads at the wrapped column's own ordinal while GetColumnInfo reports the new one,
 * e.g. source column 3 shown as output column 0.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions
{
  internal sealed class OrdinalColumnMapping : ISqlValueReader
  {
    private ColumnInfo column;
    private int ordinal;

    public OrdinalColumnMapping(ColumnInfo column, int ordinal)
    {
      this.column = column;
      this.ordinal = ordinal;
    }

    public bool HasValue()
    {
      return true;
    }

    public Object ReadValue(IResultSet resultSet, int row)
    {
      Object Object = resultSet.GetValue(column.GetOrdinal(), row);
      return Object;
    }

    public String ReadName(IResultSet resultSet)
    {
      return null;
    }

    public ColumnInfo GetColumnInfo()
    {
      ColumnInfo ColumnInfo = new ColumnInfo(ordinal, column);
      return ColumnInfo;
    }
  }
}
