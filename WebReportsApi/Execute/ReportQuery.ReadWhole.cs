using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using WebReports.Api.Common;
using WebReports.Api.Data;
using WebReports.Api.Reports;

namespace WebReports.Api.Execute
{
    // Data objects that are not a table of their source: a function is selected from its call with the data object's
    // parameters; the rows of a procedure, of a file source's table and of an assembly's or a web service's method are
    // read whole, put into an in-memory SQLite database, and the report's query (filters, sorts, joins) runs there.
    public partial class ReportQuery
    {
        /// <summary>The data objects of a run read whole into memory; null when the query runs on the source.</summary>
        private List<Entity> loaded;
        private SetupData setup;

        /// <summary>Whether a data object's rows are read whole rather than selected on its source.</summary>
        public static bool IsReadWhole(DataSource source, Entity entity)
        {
            switch ((source.DbType ?? "").ToLowerInvariant())
            {
                case "file":
                case "assembly":
                case "websvc":
                    return true;
            }
            return entity.ObjectType == "procedure" || entity.ObjectType == "xmltable" || entity.ObjectType == "assembly" || entity.ObjectType == "websvc";
        }

        /// <summary>The values of the data object's parameters (in its order) among the run's.</summary>
        private static string[] Arguments(Entity entity, ParameterCollection parameters)
        {
            return entity.Parameters.Select(p => parameters == null || parameters.GetParameter(p.Id) == null ? null : parameters.GetParameter(p.Id).Value).ToArray();
        }

        /// <summary>The in-memory table of a data object read whole, or the call of a function; null for a table, view or statement.</summary>
        private string OwnSource(Entity entity)
        {
            if (loaded != null)
                return open + entity.Name + close;
            if (entity.ObjectType != "function")
                return null;
            string call = Quote(entity.DbName) + "(" + string.Join(", ", Arguments(entity, runParameters).Select(AddValueRaw)) + ")";
            switch ((DataSource.DbType ?? "").ToLowerInvariant())
            {
                case "mysql":
                case "oracle":
                    // a scalar function: one row, one column named as the function
                    return "(SELECT " + call + " AS " + open + entity.DbName.Split('.').Last() + close + " FROM DUAL)";
            }
            return call;
        }

        /// <summary>The call of a procedure with the data object's parameters.</summary>
        private string Call(Entity entity)
        {
            string args = string.Join(", ", Arguments(entity, runParameters).Select(AddValueRaw));
            if (Eq(DataSource.DbType, "mssql"))
                return "EXEC " + Quote(entity.DbName) + " " + args;
            return paramPrefix == "?" ? "{CALL " + Quote(entity.DbName) + "(" + args + ")}" : "CALL " + Quote(entity.DbName) + "(" + args + ")";
        }

        /// <summary>
        /// The rows of a data object as its source gives them, with the given parameter values (schemaOnly: its
        /// columns, and rows only where the source can't give the one without the other).
        /// </summary>
        public static DataTable ReadTable(SetupData setup, DataSource source, Entity entity, ParameterCollection parameters, bool schemaOnly)
        {
            string type = (source.DbType ?? "").ToLowerInvariant();
            if (type == "file" || entity.ObjectType == "xmltable")
                return FileSource.ReadTable(setup.AppPath, source.DataConnStr, entity.DbName);
            if (type == "assembly" || entity.ObjectType == "assembly")
                return AssemblySource.ReadTable(source.DataConnStr, entity.DbName, Arguments(entity, parameters));
            if (type == "websvc" || entity.ObjectType == "websvc")
                return WebServiceSource.ReadTable(source.DataConnStr, entity.DbName, Arguments(entity, parameters));
            var q = new ReportQuery { DataSource = source, entities = setup.Entities, runParameters = parameters, setup = setup };
            q.SetDialect();
            q.Sql = entity.ObjectType == "procedure" ? q.Call(entity) : "SELECT * FROM " + q.Source(entity) + (schemaOnly ? " WHERE 1=0" : "");
            var table = new DataTable();
            var rows = q.Run(null, 0, 0, reader =>
            {
                for (int i = 0; i < reader.FieldCount; i++)
                    table.Columns.Add(reader.GetName(i), reader.GetFieldType(i));
            });
            rows.ForEach(r => table.Rows.Add(r));
            return table;
        }

        /// <summary>An in-memory SQLite database holding a table (named as the data object) of each data object's rows.</summary>
        private DbConnection OpenLoaded()
        {
            var conn = Open(new DataSource { DbType = "sqlite", DataConnStr = "Data Source=:memory:" });
            try
            {
                foreach (var entity in loaded)
                    Fill(conn, entity.Name, ReadTable(setup, DataSource, entity, runParameters, false));
            }
            catch
            {
                conn.Dispose();
                throw;
            }
            return conn;
        }

        private static void Fill(DbConnection conn, string name, DataTable table)
        {
            Func<string, string> quote = n => "\"" + n.Replace("\"", "\"\"") + "\"";
            var columns = table.Columns.Cast<System.Data.DataColumn>().ToList();
            using (var transaction = conn.BeginTransaction())
            using (var cmd = conn.CreateCommand())
            {
                cmd.Transaction = transaction;
                // a decimal column's type names its largest scale, so its values read back with their trailing zeros (ReportQuery.Run)
                Func<System.Data.DataColumn, string> scale = c => c.DataType != typeof(decimal) ? "" : "(38," + table.Rows.Cast<DataRow>()
                    .Select(r => r[c] is decimal ? (decimal.GetBits((decimal)r[c])[3] >> 16) & 0xFF : 0).DefaultIfEmpty(0).Max() + ")";
                string definitions = string.Join(", ", columns.Select(c => quote(c.ColumnName) + " " + SqliteType(c.DataType) + scale(c)));
                cmd.CommandText = "CREATE TABLE " + quote(name) + " (" + definitions + ")";
                cmd.ExecuteNonQuery();
                cmd.CommandText = "INSERT INTO " + quote(name) + " VALUES (" + string.Join(", ", columns.Select(c => "@c" + c.Ordinal)) + ")";
                foreach (DataRow row in table.Rows)
                {
                    cmd.Parameters.Clear();
                    foreach (var c in columns)
                    {
                        var p = cmd.CreateParameter();
                        p.ParameterName = "@c" + c.Ordinal;
                        p.Value = row[c];
                        cmd.Parameters.Add(p);
                    }
                    cmd.ExecuteNonQuery();
                }
                transaction.Commit();
            }
        }

        /// <summary>The SQLite column type that keeps a .NET type's comparisons and reads back as it.</summary>
        private static string SqliteType(Type type)
        {
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte: case TypeCode.SByte: case TypeCode.Int16: case TypeCode.Int32: case TypeCode.Int64:
                case TypeCode.UInt16: case TypeCode.UInt32: case TypeCode.UInt64: return "INTEGER";
                case TypeCode.Single: case TypeCode.Double: return "REAL";
                case TypeCode.Decimal: return "NUMERIC";
                case TypeCode.DateTime: return "DATETIME";
                case TypeCode.Boolean: return "BOOLEAN";
            }
            return "TEXT";
        }
    }
}
