/*
 * Publishes provider information as a single-row virtual table named sys_information with ten text
 * columns. The constructor fixes the column layout. GetRows ignores the query and its parameters
 * and fills that one row with values looked up by name from ProviderDefaults.
 */
using System;

using EvdeFen.Sql;



namespace MongoDbProvider
{
    internal sealed class InformationTable : SysTableBase
    {
        /// <summary>
        /// Each ordinal is also the index into the columns array, so the ten values must stay 0
        /// through 9 to match columnOffset.
        /// </summary>
        public static readonly int ProductColumn = 0;
        public static readonly int VersionColumn = 1;
        public static readonly int DatasourceColumn = 2;
        public static readonly int NodeIdColumn = 3;
        public static readonly int HelpUrlColumn = 4;
        public static readonly int LicenseColumn = 5;
        public static readonly int LocationColumn = 6;
        public static readonly int EnvironmentColumn = 7;
        public static readonly int DataSyncVersionColumn = 8;
        public static readonly int DataSyncCategoryColumn = 9;

        public InformationTable() : base("sys_information")
        {
            // All ten columns are fixed; with no config columns the array length is exactly 10.
            this.columnOffset = 10;
            this.configColumns = new ColumnFactory[0];
            this.columns = new ColumnInfo[this.columnOffset + this.configColumns.Length];
            this.columns[ProductColumn] = CreateVarcharColumn(ProductColumn, "Product", 255);
            this.columns[VersionColumn] = CreateVarcharColumn(VersionColumn, "Version", 2000);
            this.columns[DatasourceColumn] = CreateVarcharColumn(DatasourceColumn, "Datasource", 255);
            this.columns[NodeIdColumn] = CreateVarcharColumn(NodeIdColumn, "NodeId", 2000);
            this.columns[HelpUrlColumn] = CreateVarcharColumn(HelpUrlColumn, "HelpURL", 2000);
            this.columns[LicenseColumn] = CreateVarcharColumn(LicenseColumn, "License", 255);
            // Location gets the widest column (4096). Version, NodeId and HelpURL allow 2000, and
            // the rest allow 255.
            this.columns[LocationColumn] = CreateVarcharColumn(LocationColumn, "Location", 4096);
            this.columns[EnvironmentColumn] = CreateVarcharColumn(EnvironmentColumn, "Environment", 255);
            this.columns[DataSyncVersionColumn] = CreateVarcharColumn(DataSyncVersionColumn, "DataSyncVersion", 255);
            this.columns[DataSyncCategoryColumn] = CreateVarcharColumn(DataSyncCategoryColumn, "DataSyncCategory", 255);

            // This runs only after every slot of the columns array has been filled.
            InitializeColumns();
        }

        public override ItemList<ResultRow> GetRows(IDataAccess dataAccess, SqlQueryStatement query,
                                  QueryParameterCollection parameters)
        { 
            // Every call builds a fresh list holding exactly one row, whatever WHERE clause the
            // query carries.
            ItemList<ResultRow> rows = new ItemList<ResultRow>();
            RowValues row = new RowValues(this.columns.Length);
            row.u(this.columns.Length);
            // The property keys must match the names ProviderDefaults knows; the help column is
            // labelled HelpURL, so its key is spelled the same way.
            row.D(ProductColumn, ProviderDefaults.GetProperty("Product"));
            row.D(VersionColumn, ProviderDefaults.GetProperty("Version"));
            row.D(DatasourceColumn, ProviderDefaults.GetProperty("Datasource"));
            row.D(NodeIdColumn, ProviderDefaults.GetProperty("NodeId"));
            row.D(HelpUrlColumn, ProviderDefaults.GetProperty("HelpURL"));
            row.D(LicenseColumn, ProviderDefaults.GetProperty("License"));
            row.D(LocationColumn, ProviderDefaults.GetProperty("Location"));
            row.D(EnvironmentColumn, ProviderDefaults.GetProperty("Environment"));
            row.D(DataSyncVersionColumn, ProviderDefaults.GetProperty("DataSyncVersion"));
            row.D(DataSyncCategoryColumn, ProviderDefaults.GetProperty("DataSyncCategory"));
            
            rows.Add(new ResultRow2(new ResultEnvelope("", new RowContext(false, columnIndex, row, null)), true));
            return rows;
        }

    }
}
