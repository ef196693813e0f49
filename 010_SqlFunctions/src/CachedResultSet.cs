/*
 * Two forward-only readers returned by BulkRowsManager.OpenReader. CachedResultSet walks the rows
 * of a cache ColumnMap and treats the NullValues.o marker, compared by reference, as null.
 * LiveResultSet wraps a database statement and result set and closes both. Both start before the
 * first row, so Read must return true before values are read.
 */
using System;

using EvdeFen;
using EvdeFen.Sql;

namespace SqlFunctions {
internal sealed class CachedResultSet : DataReaderBase {
private RecordList<IValueNode> rows;
private ColumnCollection nameMap;
private int position = -1;
private IValueNode current;
private int rowCount = 0;
private String[] columnNames;

/// <summary>
/// A null map leaves rowCount at 0, so Read returns false, GetOrdinal gives -1 and GetFieldCount
/// gives 0. The row count is taken once here, so Read never goes past the rows present at
/// construction.
/// </summary>
public CachedResultSet(ColumnMap map) {
    if (map != null) {
    nameMap = map.GetNameMap();
    rows = map.GetParts();
    this.rowCount = rows.CountItems();
    ColumnInfo[] columns = map.GetColumns();
    int count = columns.Length;
    columnNames = new String[count];
    for (int i = 0; i < count; i++) {
    columnNames[i] = columns[i].GetColumnName();
    }
    }
}

/// <summary>
/// Tries the exact name first and then its lower-case form, so 'Name' finds a key stored as 'name',
/// but 'name' does not find 'Name'.
/// </summary>
public override int GetOrdinal(String name) {
    if (nameMap == null) {
    return -1;
    }
    if (nameMap.ContainsKey(name)) {
    return  (int) nameMap.W(name);
    } else {
    name = name.ToLower();
    if (nameMap.ContainsKey(name)) {
    return  (int) nameMap.W(name);
    }
    return -1;
    }
}

/// <summary>
/// position starts at -1, so the first call moves to row 0; past the end, every call returns false.
/// </summary>
public override Boolean Read() {
    position++;
    if (position < this.rowCount) {
    current = rows.GetAt(position);
    return true;
    }
    return false;
}

public override String[] GetColumnNames() {
    return columnNames;
}

public override int GetFieldCount() {
    // Returns the number of columns.
    return columnNames == null ? 0 : columnNames.Length;
}

/// <summary>
/// Before the first successful Read, current is null and every column counts as null.
/// </summary>
public override Boolean IsNullAt(int index) {
    if (current != null) {
    String value = current.GetValueByIndex(index);
    if ((Object) NullValues.o == (Object) value) {
    return true;
    } else if (value == null) {
    return true;
    } else {
    return false;
    }
    }
    return true;
}

public override String GetStringAt(int index) {
    if (current != null) {
    String value = current.GetValueByIndex(index);
    if ((Object) NullValues.o == (Object) value) {
    return null;
    }
    return value;
    }
    return null;
}

/// <summary>
/// Returns the byte count from a StreamWrapper value, or -1 for the null marker, a non-stream value
/// or no current row. While nameMap is set, the value is read through the RssItem record, so
/// current must then be an RssItem.
/// </summary>
public override int GetBytes(int index, byte[] buffer, int offset, int length) {
    if (current != null) {
    Object value;
    if (nameMap != null) {
    value = ((RssItem) current).GetRecord().a().S(index);
    } else {
    value = current.GetValueByIndex(index);
    }
    if ((Object) NullValues.o == value) {
    return -1;
    }
    if (value is StreamWrapper) {
    int read;
    try {
    read = ((StreamWrapper) value).ReadRange(buffer, offset, length);
    } catch (System.IO.IOException ex) {
    throw new LogException("", StringUtil.qD(ex), ex);
    }
    return read;
    }
    }
    return -1;
}

public override void Close() {
    nameMap = null;
    rows = null;
}

}
internal sealed class LiveResultSet : DataReaderBase {
private EvdeFen.Sql.IResultSet resultSet;
private EvdeFen.Sql.IDataStatement statement;
private String[] columnNames;

/// <summary>
/// If reading the metadata throws, the reader has no column names but still reads rows.
/// </summary>
public LiveResultSet(EvdeFen.Sql.IDataStatement statement, EvdeFen.Sql.IResultSet resultSet) {
    this.statement = statement;
    this.resultSet = resultSet;
    EvdeFen.Sql.ColumnInfo[] columns = null;
    int count = 0;

    try {
        columns = this.resultSet.GetMetadata();
        count = columns.Length;
    } catch (Exception ) {
    }

    columnNames = new String[count];

    for (int i = 0; i < count; i++) {
        columnNames[i] = columns[i].GetColumnName();
    }
}

/// <summary>
/// Reads the metadata again on each call and returns the first column whose name passes
/// StringUtil2.J; any exception gives -1.
/// </summary>
public override int GetOrdinal(String name) {
    if (resultSet == null) {
    return -1;
    }

    try {
    EvdeFen.Sql.ColumnInfo[] columns = resultSet.GetMetadata();
    int count = columns == null ? 0 : columns.Length;

    for (int i = 0; i < count; i++) {
        EvdeFen.Sql.ColumnInfo column = columns[i];
        if (StringUtil2.J(name, column.GetColumnName())) {
        return i;
        }
    }
    } catch (Exception ) {
    }
    return -1;
}

public override Boolean Read() {
    if (resultSet == null) {
    return false;
    }
    try {
    return resultSet.Next();
    } catch (Exception ) {
    return false;
    }
}

public override String[] GetColumnNames() {
    return columnNames;
}

public override int GetFieldCount() {
    throw ErrorFactory.o("NotImplemented", "This feature is not yet implemented.");
}

public override Boolean IsNullAt(int index) {
    if (resultSet != null) {
    try {
    // Reports true for a null value, and on wg.
    return resultSet.GetValue(index) == null;
    } catch (wg) {
    return true;
    } catch (Exception ex) {
    throw new LogException("", StringUtil.qD(ex), ex);
    }
    }
    return false;
}

public override String GetStringAt(int index) {
    if (resultSet != null) {
    try {
    return (String) resultSet.GetValue(index, 16);
    } catch (wg) {
    return null;
    } catch (Exception ex) {
    throw new LogException("", StringUtil.qD(ex), ex);
    }
    }
    return null;
}

public override int GetBytes(int index, byte[] buffer, int offset, int length) {
    throw ErrorFactory.o("", "Not Implemented.");
}

/// <summary>
/// Each close has its own try, so the statement is closed even when closing the result set fails;
/// neither failure reaches the caller.
/// </summary>
public override void Close() {
    Exception error = null;

    try {
    resultSet.Close();
    } catch (Exception ex) {
    error = ex;
    }

    try {
    statement.Close();
    } catch (Exception ex) {
    error = ex;
    }
}
}
}
