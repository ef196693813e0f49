/*
 * Manages BulkRows tables for one DataConnection. Each public operation first resolves the
 * SqlTable through ResolveTarget, which picks a data access from a '#' suffix on the name. When
 * that data access is a CachingDataAccess4, reads and writes go through its in-memory ColumnMap.
 * Otherwise the method builds SQL text with a bracket-delimited name, parses it with SqlParser and
 * runs it as an IDataStatement, closing the statement and result set itself. The LastResultInfo
 * table is described by five fixed columns plus extra columns taken from the connection.
 */
using System;
using System.Collections;

using EvdeFen;
using EvdeFen.Sql;

namespace SqlFunctions {
internal class BulkRowsManager {
/// <summary>
/// Filled by GetResultColumns and reused after that; because the field is public, setting it to
/// null makes the next call rebuild it.
/// </summary>
public RecordList<EvdeFen.Sql.ColumnInfo> ResultColumns;
private DataConnection connection;

public BulkRowsManager(DataConnection connection) {
    this.connection = connection;
}

/// <summary>
/// Builds the list only while ResultColumns is null and returns the same RecordList afterwards. The
/// five fixed columns come first, with ordinals 0 to 4. Extra columns come from one source only:
/// the bulk info column provider when there is one, otherwise the ExternalBulkInfoColumns option.
/// </summary>
public RecordList<EvdeFen.Sql.ColumnInfo> GetResultColumns() {
    if (ResultColumns == null) {
    ResultColumns = new RecordList<EvdeFen.Sql.ColumnInfo>();
    ResultColumns.Add(new ColumnInfo(0, (String) null, (String) null, "LastResultInfo", "Success", 3, 1, 1, 0, false, false, false, true, false, false, false, (String) null, (String) null, (Hashtable) null));
    ResultColumns.Add(new ColumnInfo(1, (String) null, (String) null, "LastResultInfo", "ErrorStatusCode", 16, 10, 10, 0, false, false, false, true, false, false, false, (String) null, (String) null, (Hashtable) null));
    ResultColumns.Add(new ColumnInfo(2, (String) null, (String) null, "LastResultInfo", "ErrorMessage", 16, 2000, 2000, 0, false, false, false, true, false, false, false, (String) null, (String) null, (Hashtable) null));
    ResultColumns.Add(new ColumnInfo(3, (String) null, (String) null, "LastResultInfo", "ErrorDescription", 16, 2000, 2000, 0, false, false, false, true, false, false, false, (String) null, (String) null, (Hashtable) null));
    ResultColumns.Add(new ColumnInfo(4, (String) null, (String) null, "LastResultInfo", "AffectedRows", 11, 10, 11, 0, false, false, false, true, false, false, false, (String) null, (String) null, (Hashtable) null));

    IColumnProvider provider = connection.GetBulkInfoColumns();
    // A non-null provider wins even when provider.d() returns null; in that case no extra columns
    // are added and the option is not read.
    if (provider != null) {
    ColumnInfo[] columns = provider.d();
    if (columns != null) {
        for (int i = 0; i < columns.Length; i++) {
        ResultColumns.Add(columns[i]);
        }
    }
    } else {
    Object option = connection.GetDbOptionValue(DbOptions.ExternalBulkInfoColumns);
    // A ColumnInfo[] option is appended as given, and a String[] option becomes one column per
    // name, built with 16 and 255. Any other value, including null, adds nothing.
    if (option is ColumnInfo[]) {
    ColumnInfo[] columns = (ColumnInfo[]) option;
    for (int i = 0; i < columns.Length; i++) {
        ResultColumns.Add(columns[i]);
    }
    } else if (option is String[]) {
    String[] names = (String[]) option;
    for (int i = 0; i < names.Length; i++) {
        ResultColumns.Add(new ColumnInfo(names[i], 16, 255));
    }
    }
    }
    }

    RecordList<EvdeFen.Sql.ColumnInfo> result = ResultColumns;
    return result;
}

public IDataAccess GetDataAccess(SqlTable table) {
    TableTarget target = ResolveTarget(table);
    if (target != null) {
        return target.dataAccess;
    }
    return null;
}

/// <summary>
/// Prepares "SELECT * FROM" plus the bracketed resolved name on the resolved data access without
/// executing it; the caller owns the statement and must close it.
/// </summary>
public IDataStatement CreateSelectStatement(SqlTable table) {
    connection.SetIntProperty("Query data from BulkRows table:" + table.GetFullName(), 3);

    TableTarget target = ResolveTarget(table);

    SqlTextBuilder builder = new SqlTextBuilder();
    builder.Ym("SELECT * FROM ").Ym(GetQuotedName(target));

    SQLQuery query = new SQLQuery(EvdeFen.Sql.SqlParser.Parse(builder.ToString()), 1);
    IDataStatement statement = target.dataAccess.CreateStatement(query);
    return statement;
}

public IValueNode[] GetRowsByName(String name) {
    IValueNode[] rows = GetRows(new SqlTable(name));
    return rows;
}

public IValueNode[] GetRows(SqlTable table) {
    TableTarget target = ResolveTarget(table);
    connection.SetIntProperty("Query data from BulkRows table:" + table.GetFullName(), 3);
    // The resolved data access must be a CachingDataAccess4; for any other type the cast throws
    // InvalidCastException.
    CachingDataAccess4 cache = (CachingDataAccess4) target.dataAccess;
    IValueNode[] rows = cache.GetCachedColumns(target.table);
    return rows;
}

/// <summary>
/// A cached target gets a reader over its ColumnMap and no SQL is run. Any other target runs a
/// SELECT * and hands the statement and the result set to a LiveResultSet, whose Close closes both,
/// so the caller must close the reader.
/// </summary>
public DataReaderBase OpenReader(SqlTable table) {
    TableTarget target = ResolveTarget(table);
    if (target.dataAccess is CachingDataAccess4) {
    connection.SetIntProperty("Query data from BulkRows table:" + table.GetFullName(), 3);
    CachingDataAccess4 cache = (CachingDataAccess4) target.dataAccess;
    return new CachedResultSet(cache.GetOrCreateTable(target.table, false));
    }

    IDataStatement statement = CreateSelectStatement(table);
    IDataAccess dataAccess = GetDataAccess(table);
    IResultSet resultSet = dataAccess.ExecuteQuery(statement, null, 0);

    return new LiveResultSet(statement, resultSet);
}

/// <summary>
/// Works only when the data access implements ISqlTableMapper: the whole value list goes to
/// map.AddCondition. A missing map, or any other data access, ends in a LogException.
/// </summary>
public void ReplaceRows(SqlTable table, ValueList values) {
    TableTarget target = ResolveTarget(table);
    if (target.dataAccess is ISqlTableMapper) {
    ISqlTableMapper mapper = (ISqlTableMapper) target.dataAccess;
    ColumnMap map = mapper.MapTable(target.table);

    if (map == null) {
    throw new LogException("", ErrorFactory.W("The table [{0}] does not exist.", table.GetName()));
    }

    map.AddCondition(values);
    } else {
    throw new LogException("", ErrorFactory.W("Feature is not supported."));
    }
}

/// <summary>
/// A cached target stores the row in memory through InsertCachedRow. Any other target gets a
/// parameterized INSERT that covers every column the data access reports for the table, with each
/// value read from the row by column name.
/// </summary>
public void InsertRows(SqlTable table, IValueNode row) {
    connection.SetIntProperty("Insert data to BulkRows table:" + table.GetFullName(), 3);

    TableTarget target = ResolveTarget(table);
    if (target.dataAccess is CachingDataAccess4) {
    InsertCachedRow(target, row);
    return;
    }

    ColumnInfo[] columns;
    try {
    columns = target.dataAccess.GetColumns(target.table.GetCatalog(), target.table.GetSchema(), target.table.GetName());
    } catch (Exception ex) {
    throw new LogException("", ExceptionFormatter.T(ex), ex);
    }

    if (columns != null && columns.Length > 0) {
    SqlTextBuilder columnList = new SqlTextBuilder();
    SqlTextBuilder valueList = new SqlTextBuilder();

    QueryParameterCollection parameters = new QueryParameterCollection();
    // Parameter names come from parameters.Size() before each Add, so they run 0, 1, 2 in column
    // order. For columns Id and Name the SQL is INSERT INTO <bracketed name> ([Id], [Name]) VALUES
    // (@0, @1).
    foreach (ColumnInfo column in columns) {
    if (columnList.U() > 0) {
    columnList.Ym( ", " );
    valueList.Ym( ", " );
    }
    String columnName = column.GetColumnName();
    columnList.Ym("[" + columnName + "]" );
    String parameterName = "" + parameters.Size();
    valueList.Ym("@" + parameterName);
    int dataType = column.GetDataType();
    // ConvertValue turns the string into a bool only for data type 3; a column the row lacks still
    // gets a parameter.
    Object value = ConvertValue(row.GetValue(columnName), dataType, 0);
    parameters.Add(new QueryParameter(parameterName, column.GetDataType(), value));
    }

    String sql = "INSERT INTO " + GetQuotedName(target) + " (" + columnList.ToString() + ") VALUES (" + valueList.ToString() + ")";

    SqlParser parser = EvdeFen.Sql.SqlParser.Parse(sql);
    IDataStatement statement = null;
    IResultSet resultSet = null;

    // Parameters are bound with the connection's source date-time formats before the statement is
    // created. A failure is sent to SetIntProperty and rethrown, and the finally block closes
    // whatever was opened.
    try {
    DataConnectionHelper.BindStatementParameters(parser, parameters, connection.GetSourceDateTimeFormats());
    statement = target.dataAccess.CreateStatement(new SQLQuery(parser, 1));
    resultSet = target.dataAccess.ExecuteQuery(statement, parameters, -100);
    } catch (Exception ex) {
    connection.SetIntProperty(ExceptionFormatter.T(ex), 3);
    throw ex;
    } finally {
    if (resultSet != null) {
        resultSet.Close();
    }
    if (statement != null) {
        statement.Close();
    }
    }

    return;
    } else {
    throw ErrorFactory.o("", "Unable to retrieve columns for table [{0}].", target.table.GetFullName());
    }
}

public void TruncateTable(SqlTable table) {
    connection.SetIntProperty("Clear data from BulkRows table:" + table.GetFullName(), 3);

    TableTarget target = ResolveTarget(table);
    if (target.dataAccess is CachingDataAccess4) {
    ColumnMap map = ((CachingDataAccess4) target.dataAccess).MapTable(target.table);
    if (map != null) {
    map.Clear();
    }
    return;
    }

    String sql = "DELETE FROM " + GetQuotedName(target);

    IDataStatement statement = null;
    IResultSet resultSet = null;

    // Unlike in CreateTable and DropTable, a failure here goes only to SetIntProperty and is not
    // rethrown, so the method returns normally.
    try {
    statement = target.dataAccess.CreateStatement(new SQLQuery(EvdeFen.Sql.SqlParser.Parse(sql), 1));
    resultSet = target.dataAccess.ExecuteQuery(statement, null, 0);
    } catch (Exception ex) {
    connection.SetIntProperty(ExceptionFormatter.T(ex), 3);
    } finally {
    if (resultSet != null) {
        resultSet.Close();
    }
    if (statement != null) {
        statement.Close();
    }
    }
}

public void CreateTable(String name, ColumnInfo[] columns) {
    CreateTable(new SqlTable(name), columns);
}

/// <summary>
/// Returns at once when TableHelper.TableExists reports the table, so an existing table keeps its
/// columns. Otherwise each ColumnInfo becomes one definition whose type comes from
/// SqlUtilities.GetSqlType and whose size and scale are written as strings; size 2000 and scale 0
/// become "2000" and "0".
/// </summary>
public void CreateTable(SqlTable table, ColumnInfo[] columns) {
    connection.SetIntProperty("Create BulkRows table:" + table.GetFullName(), 3);

    TableTarget target = ResolveTarget(table);
    if (TableHelper.TableExists(target.dataAccess, target.table)) {
    return;
    }

    SqlCreateTableStatement createStatement = new SqlCreateTableStatement((Dialect) null);
    createStatement.SetTable(target.table);

    SqlCollection<SqlColumnDefinition> definitions = new SqlCollection<SqlColumnDefinition>();
    foreach (ColumnInfo column in columns) {
    SqlColumnDefinition definition = new SqlColumnDefinition();
    definition.ColumnName = column.GetColumnName();
    definition.DataType = SqlUtilities.GetSqlType(column.GetDataType());
    definition.ColumnSize = "" + column.GetColumnSize();
    definition.Scale = "" + column.GetScale();
    definitions.Add(definition);
    }

    createStatement.SetColumnDefinition(definitions);
    SqlParser parser = SqlParser.Parse(SqlBuilder.CreateBuilder().Build(createStatement));

    IDataStatement statement = null;
    IResultSet resultSet = null;

    try {
    statement = target.dataAccess.CreateStatement(new SQLQuery(parser, 1));
    resultSet = target.dataAccess.ExecuteQuery(statement, null, 0);
    } catch (Exception ex) {
    connection.SetIntProperty(ExceptionFormatter.T(ex), 3);
    throw ex;
    } finally {
    if (resultSet != null) {
        resultSet.Close();
    }
    if (statement != null) {
        statement.Close();
    }
    }

    return;
}

/// <summary>
/// Uses the cached GetResultColumns list, so the extra columns are the ones found on the first call
/// to it.
/// </summary>
public void CreateResultsTable() {
    connection.SetIntProperty("Create BulkRows Results table.", 3);
    RecordList<EvdeFen.Sql.ColumnInfo> columns = GetResultColumns();
    CreateTable(ResultInfoTable, columns.ToTypedArray(typeof(EvdeFen.Sql.ColumnInfo)));
}

/// <summary>
/// Rebuilds the five fixed columns on every call without touching ResultColumns and appends
/// extraColumns in order; null adds nothing.
/// </summary>
public ColumnInfo[] BuildResultColumns(ColumnInfo[] extraColumns) {
    RecordList<EvdeFen.Sql.ColumnInfo> columns = new RecordList<EvdeFen.Sql.ColumnInfo>();

    columns.Add(new ColumnInfo(0, (String) null, (String) null, "LastResultInfo", "Success", 3, 1, 1, 0, false, false, false, true, false, false, false, (String) null, (String) null, (Hashtable) null));
    columns.Add(new ColumnInfo(1, (String) null, (String) null, "LastResultInfo", "ErrorStatusCode", 16, 10, 10, 0, false, false, false, true, false, false, false, (String) null, (String) null, (Hashtable) null));
    columns.Add(new ColumnInfo(2, (String) null, (String) null, "LastResultInfo", "ErrorMessage", 16, 2000, 2000, 0, false, false, false, true, false, false, false, (String) null, (String) null, (Hashtable) null));
    columns.Add(new ColumnInfo(3, (String) null, (String) null, "LastResultInfo", "ErrorDescription", 16, 2000, 2000, 0, false, false, false, true, false, false, false, (String) null, (String) null, (Hashtable) null));
    columns.Add(new ColumnInfo(4, (String) null, (String) null, "LastResultInfo", "AffectedRows", 11, 10, 11, 0, false, false, false, true, false, false, false, (String) null, (String) null, (Hashtable) null));

    if (extraColumns != null) {
    foreach (ColumnInfo column in extraColumns) {
    columns.Add(column);
    }
    }

    ColumnInfo[] result = columns.ToTypedArray(typeof(EvdeFen.Sql.ColumnInfo));
    return result;
}

/// <summary>
/// CreateTable returns early when LastResultInfo already exists, so an existing table is left
/// unchanged.
/// </summary>
public void RecreateResultsTable(ColumnInfo[] extraColumns) {
    CreateTable("LastResultInfo", BuildResultColumns(extraColumns));
}

public Boolean TableExists(String name) {
    Boolean exists = TableExists(new SqlTable(name));
    return exists;
}

/// <summary>
/// A table exists only when GetColumns reports at least one column for it; an exception, null or an
/// empty array all give false.
/// </summary>
public Boolean TableExists(SqlTable table) {
    TableTarget target = ResolveTarget(table);

    ColumnInfo[] columns;
    try {
    columns = target.dataAccess.GetColumns(target.table.GetCatalog(), target.table.GetSchema(), target.table.GetName());
    } catch (Exception ) {
    return false;
    }

    if (columns != null && columns.Length > 0) {
    return true;
    }

    return false;
}

public void DropTable(String name) {
    DropTable(new SqlTable(name));
}

/// <summary>
/// A cached table's ColumnMap is passed to RemoveTable, and a missing map is ignored. Other targets
/// get DROP TABLE, and a failure there is sent to SetIntProperty and rethrown.
/// </summary>
public void DropTable(SqlTable table) {
    connection.SetIntProperty("Drop BulkRows table:" + table.GetFullName(), 3);

    TableTarget target = ResolveTarget(table);
    if (target.dataAccess is CachingDataAccess4) {
    CachingDataAccess4 cache = (CachingDataAccess4) target.dataAccess;
    ColumnMap map = cache.MapTable(target.table);
    if (map != null) {
    cache.RemoveTable(map);
    }
    return;
    }

    String sql = "DROP TABLE " + GetQuotedName(target);
    IResultSet resultSet = null;
    IDataStatement statement = null;

    try {
    statement = target.dataAccess.CreateStatement(new SQLQuery(EvdeFen.Sql.SqlParser.Parse(sql), 1));
    resultSet = target.dataAccess.ExecuteQuery(statement, null, 0);
    } catch (Exception ex) {
    connection.SetIntProperty(ExceptionFormatter.T(ex), 3);
    throw ex;
    } finally {
    if (resultSet != null) {
        resultSet.Close();
    }
    if (statement != null) {
        statement.Close();
    }
    }
}

public void Reset() {
}

public static SqlTable ResultInfoTable = new SqlTable("LastResultInfo");

/// <summary>
/// Only the text after the last '#' is checked. A TEMP match under StringUtil.st changes only the
/// name, through StringUtil2.U. A CACHE match under StringUtil.sx also switches to
/// connection.GetQueryBuilder(false). Without that, connection.GetSchemaProvider().K() is used. For
/// example, 'Orders' has no '#', LastIndexOf gives -1, and the name goes unchanged to the schema
/// provider. The caller's catalog and schema are kept.
/// </summary>
private TableTarget ResolveTarget(SqlTable table) {
    String name = table.GetName();

    int separator = name.LastIndexOf("#");
    IDataAccess dataAccess = null;

    if (separator > -1) {
    String suffix = StringUtil2.d(name, separator + 1);
    if (StringUtil.st(suffix, "TEMP")) {
    name = StringUtil2.U(name, 0, separator);
    } else if (StringUtil.sx(suffix, "CACHE")) {
    dataAccess = connection.GetQueryBuilder(false);
    name = StringUtil2.U(name, 0, separator);
    }
    }

    if (dataAccess == null) {
    dataAccess = connection.GetSchemaProvider().K();
    }

    SqlTable resolved = new SqlTable(table.GetCatalog(), table.GetSchema(), name, name);
    String fullName = resolved.GetFullName();

    TableTarget target = new TableTarget(dataAccess, resolved, fullName);
    return target;
}

/// <summary>
/// Every field name goes to map.AddName before map.Count() is read, so the value list is sized
/// after those calls. Each value is placed at map.IndexOf(name), following the map's column order
/// rather than the row's order.
/// </summary>
private void InsertCachedRow(TableTarget target, IValueNode row) {
    ISqlTableMapper mapper = (ISqlTableMapper) target.dataAccess;
    ColumnMap map = mapper.MapTable(target.table);
    if (map == null) {
    throw new LogException("", ErrorFactory.W("The table [{0}] does not exist.", target.table.GetName()));
    }

    // With record data, the hashtable maps each field name to an int index that is read with
    // GetValueByIndex; otherwise names come from GetNames and values are read by name.
    if (row.HasRecordData()) {
    Hashtable fields = row.GetHashtable();
    foreach (Object key in fields.Keys) {
    map.AddName((String) key);
    }

    ValueList values = new ValueList(map.Count());
    values.y(map.Count());

    foreach (Object key in fields.Keys) {
    String name = (String) key;
    int index = map.IndexOf(name);
    String value = row.GetValueByIndex((int)  fields[key]);
    values.Ow(index, value);
    }

    map.AddCondition(values);
    } else {
    String[] names = row.GetNames();
    int count = names.Length;
    for (int i = 0; i < count; i++) {
    map.AddName(names[i]);
    }

    ValueList values = new ValueList(map.Count());
    values.y(map.Count());

    for (int i = 0; i < count; i++) {
    int index = map.IndexOf(names[i]);
    String value = row.GetValue( names[i]);
    values.Ow(index, value);
    }

    map.AddCondition(values);
    }
}

private static String GetQuotedName(TableTarget target) {
    String name = target.table.GetFullName('[', ']');
    return name;
}

private Object ConvertValue(String value, int dataType, int unused) {
    if (dataType == 3 && value != null) {
    // Only "1" is matched exactly; "y", "yes", "true" and "T" go through StringUtil2.J. Anything
    // else, including an empty string, is false. A null value stays null.
    if (value.Equals("1") || StringUtil2.J(value, "y") || StringUtil2.J(value, "yes") || StringUtil2.J(value, "true") || StringUtil2.J(value, "T")) {
    return true;
    }

    return false;
    }
    return value;
}

/// <summary>
/// Result of ResolveTarget: the chosen data access, the table with its cleaned name, and that
/// table's full name.
/// </summary>
private sealed class TableTarget {
public readonly EvdeFen.Sql.IDataAccess dataAccess;
public readonly SqlTable table;
public readonly String qualifiedName;

public TableTarget(EvdeFen.Sql.IDataAccess dataAccess, SqlTable table, String qualifiedName) {
    this.dataAccess = dataAccess;
    this.table = table;
    this.qualifiedName = qualifiedName;
}

}
}
}
