/*
 * Supplies a default data-type extension. It stores the connection given through SetConnection and
 * returns a fixed list of eight type descriptions. Otherwise it declines: null type names, false
 * for conversions and null converted values. Subclasses override the virtual members to add real
 * behavior.
 */
namespace SqlFunctions
{

internal abstract class DataTypeExtensionBase
  : EvdeFen.Sql.IDataTypeExtension, EvdeFen.Sql.ISupportConnection
{
  private EvdeFen.Sql.IDataConnection connection;
  
  protected DataTypeExtensionBase()
  {
  }
  
  public void SetConnection(EvdeFen.Sql.IDataConnection connection)
  {
    this.connection = connection;
  }
  
  public EvdeFen.Sql.IDataConnection GetConnection()
  {
    // Null until SetConnection has been called.
    EvdeFen.Sql.IDataConnection current = this.connection;
    return current;
  }
  
  public virtual EvdeFen.Sql.DataTypeInfo[] GetSupportedDataTypes()
  {
    // A new array is built on each call, so a caller may alter it without affecting later calls.
    EvdeFen.Sql.DataTypeInfo[] dataTypes = {
      new EvdeFen.Sql.DataTypeInfo("int", 11, 10, null, null, null, 1, false, 2, false, false, false, "int", 0, 0, null, 10),
      new EvdeFen.Sql.DataTypeInfo("decimal", 7, 38, null, null, null, 1, false, 2, false, false, false, "decimal", 0, 38, null, 10),
      new EvdeFen.Sql.DataTypeInfo("bit", 3, 1, null, null, null, 1, false, 2, null, false, null, "bit", 0, 0, null, null),
      new EvdeFen.Sql.DataTypeInfo("bigint", 12, 19, null, null, null, 1, false, 2, false, false, false, "bigint", 0, 0, null, 10),
      new EvdeFen.Sql.DataTypeInfo("varchar", 16, 8000, "'", "'", null, 1, false, 3, null, false, null, "varchar", null, null, null, null),
      new EvdeFen.Sql.DataTypeInfo("date", 5, 10, "'", "'", null, 1, false, 3, null, false, null, "date", null, 0, 1, null),
      new EvdeFen.Sql.DataTypeInfo("datetime", 6, 27, "'", "'", null, 1, false, 3, null, false, null, "datetime", 0, 7, 3, null),
      new EvdeFen.Sql.DataTypeInfo("time", 17, 16, "'", "'", null, 1, false, 3, null, false, null, "time", 0, 7, 0, null) };
    return dataTypes;
  }
  
  public virtual string GetDataTypeName(EvdeFen.Sql.ColumnInfo column)
  {
    string name = null;
    return name;
  }
  
  public virtual bool CanConvertTo(EvdeFen.Sql.ColumnInfo column, int dataType)
  {
    bool canConvert = false;
    return canConvert;
  }
  
  public virtual object ConvertTo(object value, EvdeFen.Sql.ColumnInfo column, int dataType)
  {
    object converted = null;
    return converted;
  }
}
}
