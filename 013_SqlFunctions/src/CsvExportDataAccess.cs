/*
 * Writes a delimited text file from SQL statements, passing transactions and catalog lookups to
 * the next layer. Connect picks the target file from the connection properties, deletes any
 * existing file, opens a UTF-8 writer and settles the delimiter. ExecuteQuery then turns a CREATE
 * TABLE into a header line of column names, and an INSERT into a line of parameter values.
 * Disconnect closes the writer. Calls must follow the order Connect, ExecuteQuery, Disconnect,
 * because Write does nothing while the writer is null. All writer access runs under one lock that
 * is shared by every instance.
 */
using EvdeFen.Sql;
using System;


namespace SqlFunctions
{
    internal class CsvExportDataAccess : IDataAccess
    {
        /// <summary>
        /// Static, so file deletion, opening, writing and closing are serialized across all
        /// instances, even though each instance has its own writer.
        /// </summary>
        private static readonly object syncRoot = new object();
        private ConnectionBase connection = null;
        private IDataAccess next = null;
        /// <summary>
        /// Set only by PrepareQuery when there is no next layer; while it is null, INSERT
        /// statements produce no output line.
        /// </summary>
        private SQLQuery preparedQuery = null;
        /// <summary>
        /// Resolved by Connect; null until then.
        /// </summary>
        private string delimiter = null;
        private TypedHashtable<string, CachedTable> cachedTables = new TypedHashtable<string, CachedTable>();
        /// <summary>
        /// Non-null only between Connect and Disconnect.
        /// </summary>
        private System.IO.TextWriter writer = null;

        public CsvExportDataAccess(IDataConnection connection, IDataAccess next)
        {
            this.connection = (ConnectionBase)connection;
            this.next = next;
        }

        public DbOption GetDbOption()
        {
            var option = connection.GetDbOptionDefinition();
            return option;
        }

        /// <summary>
        /// With no next layer, auto-commit reports true and the setters below are ignored.
        /// </summary>
        public bool GetAutoCommit()
        {
            bool autoCommit;
            if (next != null)
            {
                autoCommit = next.GetAutoCommit();
            }
            else
            {
                autoCommit = true;
            }
            return autoCommit;
        }

        public void SetAutoCommit(bool autoCommit)
        {
            if (next != null)
            {
                next.SetAutoCommit(autoCommit);
            }
        }

        public void BeginTransaction()
        {
            if (next != null)
            {
                next.BeginTransaction();
            }
        }

        public void CommitTransaction()
        {
            if (next != null)
            {
                next.CommitTransaction();
            }
        }

        public void RollbackTransaction()
        {
            if (next != null)
            {
                next.RollbackTransaction();
            }
        }

        /// <summary>
        /// With no next layer, the isolation level reports 0.
        /// </summary>
        public int GetIsolationLevel()
        {
            int level;
            if (next != null)
            {
                level = next.GetIsolationLevel();
            }
            else
            {
                level = 0;
            }
            return level;
        }

        public void SetIsolationLevel(int level)
        {
            if (next != null)
            {
                next.SetIsolationLevel(level);
            }
        }

        public void Reset()
        {
        }

        public String[] GetCatalogs()
        {
            String[] catalogs;
            if (next != null)
            {
                catalogs = next.GetCatalogs();
            }
            else
            {
                catalogs = new String[] { };
            }
            return catalogs;
        }

        public SchemaInfo[] GetSchemas(String catalog)
        {
            SchemaInfo[] schemas;
            if (next != null)
            {
                schemas = next.GetSchemas(catalog);
            }
            else
            {
                schemas = new SchemaInfo[] { };
            }
            return schemas;
        }

        public TableInfo[] GetTables(String catalog, String schema, String table)
        {
            TableInfo[] tables;
            if (next != null)
            {
                tables = next.GetTables(catalog, schema, table);
            }
            else
            {
                tables = new TableInfo[] { };
            }
            return tables;
        }

        public TableInfo[] GetViews(String catalog, String schema, String view)
        {
            TableInfo[] views;
            if (next != null)
            {
                views = next.GetViews(catalog, schema, view);
            }
            else
            {
                views = new TableInfo[] { };
            }
            return views;
        }

        /// <summary>
        /// Unlike the other metadata calls, this always returns an empty array and never asks the
        /// next layer; GetIndexes below does the same.
        /// </summary>
        public ColumnInfo[] GetColumns(String catalog, String schema, String table)
        {
            ColumnInfo[] columns = new ColumnInfo[] { };
            return columns;
        }

        public IndexInfo[] GetIndexes(String catalog, String schema, String table)
        {
            IndexInfo[] indexes = new IndexInfo[] { };
            return indexes;
        }

        public SpInfo[] GetProcedures(String catalog, String schema, String procedure)
        {
            SpInfo[] procedures;
            if (next != null)
            {
                procedures = next.GetProcedures(catalog, schema, procedure);
            }
            else
            {
                procedures = new SpInfo[] { };
            }
            return procedures;
        }

        public SpParameterInfo[] GetProcedureParameters(String catalog, String schema, String procedure)
        {
            SpParameterInfo[] parameters;
            if (next != null)
            {
                parameters = next.GetProcedureParameters(catalog, schema, procedure);
            }
            else
            {
                parameters = new SpParameterInfo[] { };
            }
            return parameters;
        }

        /// <summary>
        /// When a next layer exists the query is forwarded and nothing is stored, so a later INSERT
        /// writes no row; without one the query is kept for ExecuteQuery and null is returned.
        /// </summary>
        public IResultSet PrepareQuery(SQLQuery query)
        {
            IResultSet result;
            if (next != null)
            {
                result = next.PrepareQuery(query);
            }
            else
            {
                preparedQuery = query;
                result = null;
            }
            return result;
        }

        /// <summary>
        /// The parameters are written only for an INSERT whose query was stored by PrepareQuery,
        /// and maxRows is not used.
        /// </summary>
        public IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection parameters, int maxRows)
        {
            // A stored prepared query takes precedence over the query passed in.
            var parser = preparedQuery == null ? query.GetQuery() : preparedQuery.GetQuery();
            IResultSet result;
            if (parser.GetCreateTable() != null)
            {
                WriteHeader(parser.GetCreateTable());
            }
            else
            {
                if (parser.GetInsert() != null)
                {
                    if (preparedQuery != null)
                    {
                        WriteRow(parameters);
                    }
                }
            }
            // A row count of 1 is reported whether or not anything was written.
            result = new RowCountResultSet(1);
            return result;
        }

        public void TestConnection()
        {
        }

        /// <summary>
        /// The "filename" property is used first, and the "_connection" property only when it is
        /// null or empty.
        /// </summary>
        public void Connect()
        {
            string fileName = connection.GetConnectionProperty("filename");
            if (Utilities.IsNullOrEmpty(fileName))
            {
                fileName = connection.GetConnectionProperty("_connection");
            }

            // The old file is deleted so that the append-mode writer opened next starts from an
            // empty file.
            lock (syncRoot)
            {
                FileHandle file = new FileHandle(fileName);
                if (file.IsPresent())
                {
                    file.Delete();
                }
            }

            OpenWriter(fileName);
            string separator = connection.GetConnectionProperty("delimiter");
            // Names are matched case-insensitively: "TAB" becomes a tab, "Semicolon" becomes ";",
            // and an empty value or "comma" becomes ",". Any other value, such as "|", is used as
            // it stands.
            if (Utilities.IsNullOrEmpty(separator))
            {
                separator = ",";
            }
            if (StringSlicer.EqualsIgnoreCase(separator, "tab"))
            {
                separator = "\t";
            }
            if (StringSlicer.EqualsIgnoreCase(separator, "semicolon"))
            {
                separator = ";";
            }
            if (StringSlicer.EqualsIgnoreCase(separator, "comma"))
            {
                separator = ",";
            }
            delimiter = separator;
        }

        /// <summary>
        /// Closing nulls the writer, so later writes are dropped until Connect runs again.
        /// </summary>
        public void Disconnect()
        {
            CloseWriter();
        }

        public IDataAccess GetNext()
        {
            return next;
        }

        /// <summary>
        /// Column names go in definition order, as the single entry of the list passed to
        /// BuildCsvLine.
        /// </summary>
        private void WriteHeader(SqlCreateTableStatement statement)
        {
            SqlCollection<SqlColumnDefinition> definitions = statement.GetColumnDefinitions();
            ObjectList names = new ObjectList();
            for (int i = 0; i < definitions.Size(); i++)
            {
                SqlColumnDefinition definition = definitions.Get(i);
                names.Add(definition.ColumnName);
            }
            ObjectList line = new ObjectList();
            line.Add(names);
            String text = Utilities.BuildCsvLine(line, delimiter, false);
            Write(text, false);
        }

        /// <summary>
        /// Each parameter's original value goes in collection order, so the values line up with the
        /// header only if the INSERT parameters follow the column order.
        /// </summary>
        private int WriteRow(QueryParameterCollection parameters)
        {
            ObjectList values = new ObjectList();
            for (int i = 0; i < parameters.Size(); i++)
            {
                values.Add(parameters.Get(i).GetOriginalValue());
            }
            ObjectList line = new ObjectList();
            line.Add(values);
            String text = Utilities.BuildCsvLine(line, delimiter, false);
            Write(text, false);
            int count = 1;
            return count;
        }

        private void OpenWriter(String fileName)
        {
            lock (syncRoot)
            {
                if (writer == null)
                {
                    // Opened with append set to true and UTF-8 encoding, and only when no writer
                    // is already open.
                    writer = new System.IO.StreamWriter(fileName, true, System.Text.Encoding.UTF8);
                }
            }
        }

        /// <summary>
        /// The text is written as BuildCsvLine returned it, with nothing added here. Every caller
        /// passes flush as false, so output reaches the file when the writer is closed.
        /// </summary>
        private void Write(String text, bool flush)
        {
            lock (syncRoot)
            {
                if (writer != null && text != null)
                {
                    writer.Write(text);
                    if (flush)
                    {
                        writer.Flush();
                    }
                }
            }
        }

        private void CloseWriter()
        {
            lock (syncRoot)
            {
                if (writer != null)
                {
                    writer.Close();
                }
                // Reset even when the writer is already null, so that closing twice is harmless.
                writer = null;
            }
        }
    }
}
