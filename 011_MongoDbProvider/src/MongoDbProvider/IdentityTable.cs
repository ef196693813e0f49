/*
 * Exposes the outcome of the write statement recorded on a connection's state tracker as a
 * four-column virtual table named sys_identity. GetRows converts the tracker's in-memory result
 * rows when it has them; otherwise it queries a table named LastResultInfo through the connection.
 * Either way, each output row carries the affected record's key value, the tracker's batch string,
 * an operation label taken from the parsed statement type, and an error message for rows that did
 * not succeed. GetKeyColumnName supplies the key column from the target table's metadata.
 */
using System;

using EvdeFen.Sql;

using MongoDbProvider;

namespace MongoDbProvider
{
    internal sealed class IdentityTable : SysTableBase
    {
        /// <summary>
        /// These ordinals double as indexes into the columns array, so they must stay distinct and
        /// below columnOffset (4).
        /// </summary>
        public static readonly int IdColumn = 0;
        public static readonly int BatchColumn = 1;
        public static readonly int OperationColumn = 2;
        public static readonly int MessageColumn = 3;

        public IdentityTable() : base("sys_identity")
        {
            // With no config columns, the columns array holds exactly the four fixed columns.
            columnOffset = 4;
            configColumns = new ColumnFactory[0];
            columns = new ColumnInfo[columnOffset + configColumns.Length];
            columns[IdColumn] = CreateVarcharColumn(IdColumn, "Id", 255);
            columns[BatchColumn] = CreateVarcharColumn(BatchColumn, "Batch", 255);
            columns[OperationColumn] = CreateVarcharColumn(OperationColumn, "Operation", 255);
            columns[MessageColumn] = CreateVarcharColumn(MessageColumn, "Message", 255);
        }
        public override ItemList<ResultRow> GetRows(IDataAccess dataAccess, SqlQueryStatement query,
                                  QueryParameterCollection parameters)
        {
            // Both casts assume this table is reached through MetadataDataAccess on a
            // MongoDbConnection2; any other type throws InvalidCastException.
            MongoDbConnection2 connection = (MongoDbConnection2)((MetadataDataAccess)dataAccess).GetConnection();
            ResultSetState dc = connection.GetStateTracker();
            ItemList<ResultRow> c = new ItemList<ResultRow>();
            // Without tracker state the result is an empty row list.
            if (dc != null)
            {
                // This is an empty string when the tracker has no table or the metadata lookup
                // fails.
                String primaryKey = GetKeyColumnName(dc.GetTable(), connection);
                ItemList<ResultRow> coll = dc.GetResults();
                String batchId = dc.GetResultInfo();

                SqlParser sp = dc.GetParser();
                // The label stays UNKNOWN when there is no parser or the statement is not one of
                // the four write types, for example a SELECT.
                String operation = "UNKNOWN";
                if (sp != null)
                {
                    if (sp.GetStatementType() == StatementType.INSERT)
                    {
                        operation = "INSERTED";
                    }
                    else if (sp.GetStatementType() == StatementType.UPDATE)
                    {
                        operation = "UPDATED";
                    }
                    else if (sp.GetStatementType() == StatementType.DELETE)
                    {
                        operation = "DELETED";
                    }
                    else if (sp.GetStatementType() == StatementType.UPSERT)
                    {
                        operation = "UPSERTED";
                    }
                }

                // The in-memory results take precedence; the LastResultInfo query runs only when
                // the tracker holds no result list.
                if (coll != null)
                {
                    using (ItemEnumerator<ResultRow> iter = coll.c())
                    {
                        while (iter.MoveNext())
                        {
                            ResultRow flatdata = iter.Current;
                            RowValues row = new RowValues(columns.Length);
                            row.u(columns.Length);

                            // The key is looked up under the table's key column name, or under the
                            // literal "Id" when no key column was found.
                            row.D(IdColumn, flatdata.lC(StringUtil.IsEmpty(primaryKey) ? "Id" : primaryKey));
                            row.D(BatchColumn, batchId);
                            row.D(OperationColumn, operation);

                            // Message stays unset for rows flagged successful; for the others it
                            // is set only when ErrorMessage is non-empty.
                            if (!StringUtil.ev(flatdata.lC("Success"), false))
                            {
                                String exception = (String)flatdata.lC("ErrorMessage");
                                String errorCode = (String)flatdata.lC("ErrorStatusCode");

                                if (!StringUtil.IsEmpty(exception))
                                {
                                    // With code "404" and message "Not found" this yields "404:Not
                                    // found"; with an empty code it yields just "FAILED", and the
                                    // message text is dropped.
                                    String errorMessage = StringUtil.IsEmpty(errorCode) ? "FAILED" : errorCode + ":" + exception;
                                    row.D(MessageColumn, errorMessage);
                                }
                            }

                            // columnIndex comes from the base class and is shared by every row
                            // this table builds.
                            ResultRow data = new ResultRow2(new ResultEnvelope("", new RowContext(false, columnIndex, row, null)), true);
                            c.Add(data);
                        }
                    }
                }
                else
                {
                    CacheInfoReader dataConn = connection.R();
                    IDataStatement ostmt = null;
                    IResultSet orset = null;
                    TableMetadata col;

                    // If opening the statement or reading the metadata throws, whatever was opened
                    // is closed and the empty list is returned.
                    try
                    {
                        SqlTable table0 = new SqlTable("LastResultInfo");
                        ostmt = dataConn.J(table0);
                        IDataAccess dataAccess1 = dataConn.L(table0);
                        orset = dataAccess1.ExecuteQuery(ostmt, null, 0);

                        col = new TableMetadata(orset.GetMetadata());
                    }
                    catch (Exception)
                    {
                        if (orset != null)
                        {
                            orset.Close();
                        }
                        if (ostmt != null)
                        {
                            ostmt.Close();
                        }
                        return c;
                    }

                    try
                    {
                        // Column positions are resolved once from the result metadata, before
                        // iterating the rows.
                        int isUpsertRegionColumnIndex =
                        col.Y("Success", null);
                        int errorCodeColumnIndex =
                            col.Y("ErrorStatusCode", null);
                        int errorMessageColumnIndex =
                            col.Y("ErrorMessage", null);
                        // An index of -1 means there is no key column, so the Id column is left
                        // unset for every row.
                        int keyColumnIndex = StringUtil.IsEmpty(primaryKey) ? -1 : col.Y(primaryKey, null);
                        while (orset.Next())
                        {
                            RowValues row = new RowValues(columns.Length);
                            row.u(columns.Length);

                            if (keyColumnIndex > -1)
                            {
                                row.D(IdColumn, (String)orset.GetValue(keyColumnIndex, 16));
                            }
                            row.D(BatchColumn, batchId);
                            row.D(OperationColumn, operation);

                            // The success flag is cast straight to bool; the error fields are read
                            // only for failed rows.
                            if (!((bool)orset.GetValue(isUpsertRegionColumnIndex, 3)))
                            {
                                String exception = (String)orset.GetValue(errorMessageColumnIndex, 16);
                                String errorCode = (String)orset.GetValue(errorCodeColumnIndex, 16);

                                if (!StringUtil.IsEmpty(exception))
                                {
                                    String errorMessage = StringUtil.IsEmpty(errorCode) ? "FAILED" : errorCode + ":" + exception;
                                    row.D(MessageColumn, errorMessage);
                                }
                            }

                            ResultRow data = new ResultRow2(new ResultEnvelope("", new RowContext(false, columnIndex, row, null)), true);
                            c.Add(data);
                        }
                    }
                    finally
                    {
                        // Each close sits in its own try so that a failure closing the result set
                        // still lets the statement close; both errors are swallowed.
                        try
                        {
                            orset.Close();
                        }
                        catch (Exception)
                        {
                        }
                        try
                        {
                            ostmt.Close();
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            return c;
        }
        /// <summary>
        /// Returns the name of the first column flagged as a key, or an empty string when the table
        /// is null, no column is flagged, or the column lookup throws.
        /// </summary>
        public static String GetKeyColumnName(SqlTable table, IDataConnection conn)
        {
            String keyColumn = "";
            try
            {
                if (table != null)
                {
                    ColumnInfo[] columns = conn.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
                    foreach (ColumnInfo ci in columns)
                    {
                        if (ci.GetIsKey())
                        {
                            keyColumn = ci.GetColumnName();
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return keyColumn;
        }
    }
}
