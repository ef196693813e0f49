/*
 * Holds one column source's name, value kind, column metadata and list of extra names in public
 * fields. The getters and setters read and write those same fields directly, with no checks. A new
 * instance starts with an empty name, the RESULTSET kind, and null metadata and list.
 */
namespace SqlFunctions {
  internal class ColumnBinding2 : ISqlColumnSource {
    public string GetName()
    {
        string __string = this.SourceName;
        return __string;
    }

    public DataConnectionHelper.ColumnKind GetKind()
    {
        DataConnectionHelper.ColumnKind __kind = ValueKind;
        return __kind;
    }

    public EvdeFen.Sql.ColumnInfo GetColumnInfo()
    {
        EvdeFen.Sql.ColumnInfo __columnInfo = this.Column;
        return __columnInfo;
    }

    public RecordList<string> GetParameters()
    {
        RecordList<string> __list = ExtraNames;
        return __list;
    }

    public void SetName(string value)
    {
        this.SourceName = value;
    }

    public void SetKind(DataConnectionHelper.ColumnKind value)
    {
        ValueKind = value;
    }

    public void SetColumnInfo(EvdeFen.Sql.ColumnInfo value)
    {
        this.Column = value;
    }

    public void SetParameters(RecordList<string> value)
    {
        ExtraNames = value;
    }

    public string SourceName = "";
    public DataConnectionHelper.ColumnKind ValueKind = DataConnectionHelper.ColumnKind.RESULTSET;
    public EvdeFen.Sql.ColumnInfo Column = null;
    /// <summary>
    /// Stays null until SetParameters or a direct assignment fills it, and GetParameters returns it
    /// as it is, so callers must handle null.
    /// </summary>
    public RecordList<string> ExtraNames = null;
  }
}
