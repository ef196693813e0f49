using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using WebReports.Api.Execute;

namespace WebReports.Api.Data
{
    /// <summary>The primary key of a table: its schema-qualified name and key columns in order.</summary>
    public partial class PrimaryKeyInfo
    {
        public string SchemaName;
        public string TableName;
        public List<string> ColumnNames = new List<string>();
    }

    public partial class PrimaryKeyInfoCollection : List<PrimaryKeyInfo>
    {
        /// <summary>By "schema.table" when useFullTableName, else by table name.</summary>
        public PrimaryKeyInfo GetPrimaryKeyInfo(string name, bool useFullTableName)
        {
            return Find(k => string.Equals(useFullTableName ? k.SchemaName + "." + k.TableName : k.TableName, name, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>A foreign key: the columns of a table that refer to the columns of another.</summary>
    public partial class ForeignKeyInfo
    {
        public string SchemaName;
        public string TableName;
        public List<string> ColumnNames = new List<string>();
        public string ReferencedSchemaName;
        public string ReferencedTableName;
        public List<string> ReferencedColumnNames = new List<string>();
    }

    public partial class ForeignKeyInfoCollection : List<ForeignKeyInfo>
    {
        /// <summary>The keys of the table (or, with referenced, the keys that refer to it).</summary>
        public List<ForeignKeyInfo> GetForeignKeyInfos(string name, bool useFullTableName, bool referenced)
        {
            return FindAll(k => string.Equals(referenced ? (useFullTableName ? k.ReferencedSchemaName + "." : "") + k.ReferencedTableName
                : (useFullTableName ? k.SchemaName + "." : "") + k.TableName, name, StringComparison.OrdinalIgnoreCase));
        }
    }

    public partial class DataObjectBase
    {
        public void TestConnection()
        {
            TestDataSourceConnection(dataSource.DbType, dataSource.DataConnStr);
        }

        /// <summary>The names of the source's objects of this data object's type, sorted.</summary>
        public string[] GetObjectNames(bool sort, bool unused)
        {
            return GetObjectNamesBase(objectType, dataSource.DbType, dataSource.DataConnStr, sort);
        }

        /// <summary>The primary keys of the source's tables (information_schema; none for sources without it).</summary>
        public PrimaryKeyInfoCollection GetPrimaryKeyColumnInfo()
        {
            var keys = new PrimaryKeyInfoCollection();
            foreach (string[] row in ReadKeys("PRIMARY KEY", false))
            {
                PrimaryKeyInfo key = keys.Find(k => k.SchemaName == row[0] && k.TableName == row[1]);
                if (key == null)
                    keys.Add(key = new PrimaryKeyInfo { SchemaName = row[0], TableName = row[1] });
                key.ColumnNames.Add(row[2]);
            }
            return keys;
        }

        /// <summary>The foreign keys of the source's tables (information_schema; none for sources without it).</summary>
        public ForeignKeyInfoCollection GetForeignKeyColumnInfo()
        {
            var keys = new ForeignKeyInfoCollection();
            foreach (string[] row in ReadKeys("FOREIGN KEY", true))
            {
                ForeignKeyInfo key = keys.Find(k => k.SchemaName == row[0] && k.TableName == row[1] && k.ReferencedTableName == row[5] && k.ColumnNames.Count > 0 && row[3] == k.Constraint);
                if (key == null)
                    keys.Add(key = new ForeignKeyInfo { SchemaName = row[0], TableName = row[1], ReferencedSchemaName = row[4], ReferencedTableName = row[5], Constraint = row[3] });
                key.ColumnNames.Add(row[2]);
                key.ReferencedColumnNames.Add(row[6]);
            }
            return keys;
        }

        /// <summary>Rows of schema, table, column, constraint (and for foreign keys the referenced schema, table, column).</summary>
        List<string[]> ReadKeys(string constraintType, bool references)
        {
            var rows = new List<string[]>();
            string type = (dataSource.DbType ?? "").ToLowerInvariant();
            if (type != "postgres" && type != "mysql" && type != "mssql")
                return rows;
            string refs = !references ? "" : type == "mysql" ? ", k.referenced_table_schema, k.referenced_table_name, k.referenced_column_name"
                : ", r.table_schema, r.table_name, r.column_name";
            string refJoin = !references || type == "mysql" ? "" : " JOIN information_schema.constraint_column_usage r ON r.constraint_name = k.constraint_name AND r.constraint_schema = k.constraint_schema";
            using (DbConnection conn = ReportQuery.Open(dataSource))
            using (DbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = "SELECT k.table_schema, k.table_name, k.column_name, k.constraint_name" + refs +
                    " FROM information_schema.table_constraints c JOIN information_schema.key_column_usage k ON k.constraint_name = c.constraint_name" +
                    " AND k.constraint_schema = c.constraint_schema AND k.table_name = c.table_name" + refJoin +
                    " WHERE c.constraint_type = @type" + (type == "mysql" ? " AND k.table_schema = DATABASE()" : "") + " ORDER BY k.table_schema, k.table_name, k.ordinal_position";
                DbParameter p = cmd.CreateParameter();
                p.ParameterName = "@type";
                p.Value = constraintType;
                cmd.Parameters.Add(p);
                using (DbDataReader reader = cmd.ExecuteReader())
                    while (reader.Read())
                        rows.Add(Enumerable.Range(0, reader.FieldCount).Select(i => Convert.ToString(reader.GetValue(i))).ToArray());
            }
            return rows;
        }
    }

    public partial class ForeignKeyInfo
    {
        internal string Constraint;
    }
}
