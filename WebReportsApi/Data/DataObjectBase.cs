using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using WebReports.Api.Common;
using WebReports.Api.Execute;
using WebReports.Api.Reports;

namespace WebReports.Api.Data
{
    /// <summary>
    /// The admin's view of a data source's schema: tests a connection (and a statement on it), lists the names of
    /// the source's tables, views, functions or procedures, and reads a data object's columns.
    /// </summary>
    public partial class DataObjectBase
    {
        PageInfo pageInfo;
        DataSource dataSource;
        string objectType;

        /// <summary>The data object (db name) the columns are read for.</summary>
        public string BaseDataObjectName { get; set; }

        public static DataObjectBase GetDataObject(PageInfo pageInfo, string dbType, string connectStr)
        {
            return new DataObjectBase { pageInfo = pageInfo, dataSource = new DataSource { DbType = dbType, DataConnStr = connectStr } };
        }

        public static DataObjectBase GetDataObject(PageInfo pageInfo, string objectType, string dbType, string connectStr)
        {
            DataObjectBase dataObject = GetDataObject(pageInfo, dbType, connectStr);
            dataObject.objectType = objectType;
            return dataObject;
        }

        public static DataObjectBase GetDataObject(PageInfo pageInfo, int dataSourceId, string objectType, bool unused = true)
        {
            DataSource dataSource = pageInfo.SetupData.DataSources.GetItem(dataSourceId);
            if (dataSource == null)
                throw new Exception("Data source " + dataSourceId + " does not exist.");
            return new DataObjectBase { pageInfo = pageInfo, dataSource = dataSource, objectType = objectType };
        }

        /// <summary>Opens the connection, and runs the statement when one is given; a failure throws its error.</summary>
        public void TestDataSourceConnection(string dbType, string connectStr, string sqlStmt = null)
        {
            if (dbType == "assembly")
            {
                Programmability.AssemblyServerCode.GetWorker(connectStr); // an assembly source is reached by loading it
                return;
            }
            if (dbType == "file" || dbType == "websvc")
            {
                GetObjectNamesBase(dbType == "file" ? "xmltable" : "websvc", dbType, connectStr, false); // reached by reading its tables or methods
                return;
            }
            using (DbConnection conn = ReportQuery.Open(new DataSource { DbType = dbType, DataConnStr = connectStr }))
            {
                if (string.IsNullOrWhiteSpace(sqlStmt))
                    return;
                using (DbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = sqlStmt;
                    using (cmd.ExecuteReader()) { }
                }
            }
        }

        /// <summary>The names of the source's objects of a type (table, view, function, procedure), sorted.</summary>
        public string[] GetObjectNamesBase(string objectType, string dbType, string connectStr, bool sort)
        {
            if (objectType == "assembly")
                return GetAssemblyMethodNames(connectStr, sort);
            if (objectType == "xmltable")
                return FileSource.GetTableNames(pageInfo == null ? null : pageInfo.SetupData.AppPath, connectStr, sort);
            if (objectType == "websvc")
                return WebServiceSource.GetMethodNames(connectStr, sort);
            var names = new List<string>();
            var source = new DataSource { DbType = dbType, DataConnStr = connectStr };
            using (DbConnection conn = ReportQuery.Open(source))
            using (DbCommand cmd = conn.CreateCommand())
            {
                string type = (dbType ?? "").ToLowerInvariant();
                if (type == "sqlite")
                    cmd.CommandText = "SELECT '', name FROM sqlite_master WHERE type = @type";
                else if (objectType == "function" || objectType == "procedure")
                    cmd.CommandText = "SELECT routine_schema, routine_name FROM information_schema.routines WHERE UPPER(routine_type) = UPPER(@type)";
                else
                    cmd.CommandText = "SELECT table_schema, table_name FROM information_schema.tables WHERE table_type = @type";
                if (type == "mysql" && cmd.CommandText.Contains("information_schema"))
                    cmd.CommandText += " AND " + (objectType == "function" || objectType == "procedure" ? "routine_schema" : "table_schema") + " = DATABASE()";
                else if (type != "sqlite")
                    cmd.CommandText += " AND " + (objectType == "function" || objectType == "procedure" ? "routine_schema" : "table_schema") + " NOT IN ('pg_catalog', 'information_schema', 'sys', 'INFORMATION_SCHEMA')";
                if (conn is System.Data.Odbc.OdbcConnection)
                    cmd.CommandText = cmd.CommandText.Replace("@type", "?"); // ODBC marks parameters by place
                DbParameter p = cmd.CreateParameter();
                p.ParameterName = "@type";
                p.Value = type == "sqlite" ? (objectType == "view" ? "view" : "table") : objectType == "view" ? "VIEW" : objectType == "table" || objectType == null ? "BASE TABLE" : objectType;
                cmd.Parameters.Add(p);
                using (DbDataReader reader = cmd.ExecuteReader())
                    while (reader.Read())
                    {
                        string schema = Convert.ToString(reader.GetValue(0)), name = Convert.ToString(reader.GetValue(1));
                        names.Add(type == "mysql" || type == "sqlite" || schema == "public" || schema == "dbo" || schema == "" ? name : schema + "." + name);
                    }
            }
            if (sort)
                names.Sort(StringComparer.OrdinalIgnoreCase);
            return names.ToArray();
        }

        /// <summary>The columns of the data object with this name or id, read from its data source.</summary>
        public EntityColumnCollection GetEntityColumnData(string entityName, bool unused)
        {
            Entity entity = pageInfo.SetupData.Entities.GetEntity(entityName, false, true);
            if (entity == null)
                throw new Exception("Data object '" + entityName + "' does not exist.");
            if (dataSource != null && pageInfo.SetupData.DataSources.GetItem(entity.DataSourceId) == null)
                entity.DataSourceId = dataSource.Id;
            entity.Columns = null;
            var columns = new EntityColumnCollection();
            columns.AddRange(entity.ReadColumns(true));
            columns.ForEach(c => c.Entity = entity);
            return columns;
        }

        public string[] GetEntityColumnNames(string entityName, bool unused)
        {
            return GetEntityColumnData(entityName, unused).Select(c => c.ActualName).ToArray();
        }
    }

    /// <summary>A driver a "cdata[key]" data source connects through, as the setup configures it.</summary>
    public partial class CDataConfig
    {
        [System.Xml.Serialization.XmlAttribute] public string Key { get; set; }
        public string FriendlyName { get; set; }
        public string DisplayGroup { get; set; }
    }

    public static partial class CDataConnect
    {
        /// <summary>The drivers the setup configures, by key.</summary>
        public static Dictionary<string, CDataConfig> GetDriverCollection(PageInfo pageInfo)
        {
            var drivers = new Dictionary<string, CDataConfig>();
            foreach (CDataConfig config in pageInfo.SetupData.CDataDrivers)
                drivers[config.Key] = config;
            return drivers;
        }
    }
}
