/*
 * Builds the sixteen-column sys_connection_props table and fills it, on each GetRows call, with
 * one row per property from the ProviderHandle for the requested platform. The constructor sets up
 * the column array once. GetRows reads filter values from the query, takes one of two branches and
 * copies handle fields into a RowValues for each property. If the IsSessionProperty filter is set,
 * only session properties are listed, with fixed descriptive text. Otherwise every non-system
 * property is listed, with its descriptive fields taken from the handle. In both branches some
 * values are written as "*****" instead of being read from the connection.
 */
using System;
using EvdeFen.Sql;
using System.Xml.XPath;

namespace MongoDbProvider {
  /// <summary>
  /// Defines the columns that are returned by the SYS_CONNECTION_PROPS table value.
  /// </summary>
  internal sealed class ConnectionPropertiesMetadata : SysTableBase {
    public ConnectionPropertiesMetadata()
      : base("sys_connection_props") {
      // columnOffset is the number of fixed columns and configColumns is empty, so the array below
      // has exactly sixteen slots. These slots are addressed by the static constants 0 to 15, and
      // each of them is assigned before InitializeColumns runs.
      columnOffset = 16;
      configColumns = new ColumnFactory[0];

      // If a column is added or removed, columnOffset must change with it, or an index constant
      // will fall outside this array.
      columns = new EvdeFen.Sql.ColumnInfo[columnOffset + configColumns.Length];

      // Table value columns
      columns[NameColumn] = CreateVarcharColumn(NameColumn, "Name", 255);
      columns[ShortDescriptionColumn] = CreateVarcharColumn(ShortDescriptionColumn, "ShortDescription", 2000);
      columns[TypeColumn] = CreateVarcharColumn(TypeColumn, "Type", 255);
      columns[ValuesColumn] = CreateVarcharColumn(ValuesColumn, "Values", 2000);
      columns[DefaultColumn] = CreateVarcharColumn(DefaultColumn, "Default", 2000);
      columns[CategoryColumn] = CreateVarcharColumn(CategoryColumn, "Category", 255);
      columns[RequiredColumn] = CreateColumn(RequiredColumn, "Required");
      columns[ValueColumn] = CreateVarcharColumn(ValueColumn, "Value", 255);
      columns[IsSessionPropertyColumn] = CreateVarcharColumn(IsSessionPropertyColumn, "IsSessionProperty", 255);
      columns[SensitivityColumn] = CreateVarcharColumn(SensitivityColumn, "Sensitivity", 255);
      columns[PropertyNameColumn] = CreateVarcharColumn(PropertyNameColumn, "PropertyName", 255);
      columns[OrdinalColumn] = CreateIntColumn(OrdinalColumn, "Ordinal");
      columns[CatOrdinalColumn] = CreateIntColumn(CatOrdinalColumn, "CatOrdinal");
      columns[HierarchyColumn] = CreateVarcharColumn(HierarchyColumn, "Hierarchy", 255);
      columns[VisibleColumn] = CreateColumn(VisibleColumn, "Visible");
      columns[EtcColumn] = CreateVarcharColumn(EtcColumn, "ETC", 2000);

      // Finalize the columns.
      InitializeColumns();
    }

    /// <summary>
    /// Executes the table value.
    /// </summary>
    public override ItemList<ResultRow> GetRows(EvdeFen.Sql.IDataAccess dataAccess, EvdeFen.Sql.SqlQueryStatement queryStatement, EvdeFen.Sql.QueryParameterCollection paramList) {
      // The casts require a MetadataDataAccess whose connection is a MongoDbConnection2; any other
      // type throws InvalidCastException before any row is built.
      MongoDbConnection2 conn = (MongoDbConnection2)((MetadataDataAccess)dataAccess).GetConnection();
      ItemList<ResultRow> ret = new ItemList<ResultRow>();

      // The platform filter value is passed to StringUtil.eo together with "ado". The result
      // selects which property list ProviderHandle enumerates in either branch.
      string platform = StringUtil.eo(GetFilterValue(queryStatement, "platform", paramList), "ado");
      // This filter alone decides between the session-property listing and the full property
      // listing below.
      bool sessionPropertiesOnly = StringUtil.ev(GetFilterValue(queryStatement, "IsSessionProperty", paramList), false);
      if (sessionPropertiesOnly) { // Return the session properties.
        // When IsEmbeddedApp is false, no session value is read from the connection; every row in
        // this branch then shows "*****".
        bool isConnected = conn.IsEmbeddedApp();
        ProviderHandle col = ProviderDefaults.GetProviderHandle(platform);
        // If the platform has no handle, the result is an empty table, not an error.
        if (col == null)
          return ret;
        // The loop runs while col.a() returns true. Field 13 is the same field that the other
        // branch writes to IsSessionProperty, and a row is kept only when StringUtil.ev on it is
        // not false.
        while (col.a()) {
          // Skip anything that isn't a session property.
          if (StringUtil.ev(col.n(13), false) == false)
            continue;
          // In this branch field 0 is used for Name, PropertyName and the key for
          // GetConnectionProperty.
          string propName = col.n(0);
          string propValue = (isConnected) ? conn.GetConnectionProperty(propName) : "*****";

          // All sixteen columns are set below. Columns with no meaning for a session property get
          // null or an empty string, and Visible is always "false".
          RowValues t = new RowValues(columns.Length);
          t.u(columns.Length);
          t.D(NameColumn, propName);
          t.D(ShortDescriptionColumn, "This is a session property, used to save information about this connection.");
          t.D(TypeColumn, "String");
          t.D(ValuesColumn, "");
          t.D(DefaultColumn, "");
          t.D(CategoryColumn, "");
          t.D(RequiredColumn, "false");
          t.D(ValueColumn, propValue);
          t.D(IsSessionPropertyColumn, "true");
          t.D(SensitivityColumn, null);
          t.D(PropertyNameColumn, propName);
          t.D(OrdinalColumn, null);
          t.D(CatOrdinalColumn, null);
          t.D(HierarchyColumn, null);
          t.D(VisibleColumn, "false");
          t.D(EtcColumn, null);
          // The row shares the base class's columnIndex, so the column positions written above
          // must match the constructor's layout.
          ResultRow row = new ResultRow2(new ResultEnvelope("", new RowContext(false, columnIndex, t, null)), true);

          // Add this row to the result set.
          ret.Add(row);
        }
      }
      else {
        // Read only in this branch; it decides whether rows failing col.q() are kept.
        bool includeInvisible = StringUtil.ev(GetFilterValue(queryStatement, "includeinvisible", paramList), false);
        ProviderHandle col = ProviderDefaults.GetProviderHandle(platform);
        if (col == null)
          return ret;
        while (col.a()) {
          // Field 0 is the key for the system, secret and credential checks and for PropertyName,
          // while the displayed Name comes from field 1.
          string propName = col.n(0);
          bool visible = StringUtil.ev(col.n(13), false);

          // Skip system properties.
          if (conn.IsSystemProperty(propName))
            continue;

          // Mask secret and credential values of non-session properties.
          string propValue;
          // Masking needs both conditions. The flag from field 13 must be false, and the name must
          // be a secret or credential property. A property flagged true in field 13 always has its
          // real value read.
          if (visible == false && (conn.IsSecretProperty(propName) || conn.IsCredentialProperty(propName)))
            propValue = "*****";
          else
            propValue = conn.GetConnectionProperty(propName);

          // Skip hidden properties unless they were requested.
          if (includeInvisible == false && !col.q())
            continue;

          RowValues t = new RowValues(columns.Length);
          t.u(columns.Length);
          t.D(NameColumn, col.n(1));
          t.D(ShortDescriptionColumn, col.n(5));
          t.D(TypeColumn, col.n(2));
          t.D(ValuesColumn, col.n(4));
          t.D(DefaultColumn, col.n(3));
          t.D(CategoryColumn, col.n(7));
          t.D(RequiredColumn, col.n(6));
          t.D(ValueColumn, propValue);
          t.D(IsSessionPropertyColumn, col.n(13));
          t.D(SensitivityColumn, col.n(9));
          t.D(PropertyNameColumn, propName);
          // An empty ordinal becomes null, so the integer Ordinal and CatOrdinal columns never get
          // an empty string.
          string ordinal = col.n(10);
          t.D(OrdinalColumn, StringUtil.IsEmpty(ordinal) ? null : ordinal);
          string catOrdinal = col.n(11);
          t.D(CatOrdinalColumn, StringUtil.IsEmpty(catOrdinal) ? null : catOrdinal);
          t.D(HierarchyColumn, col.n(12));
          t.D(VisibleColumn, col.n(8));
          t.D(EtcColumn, col.n(14));
          ResultRow row = new ResultRow2(new ResultEnvelope("", new RowContext(false, columnIndex, t, null)), true);

          // Add this row to the result set.
          ret.Add(row);
        }
      }

      return ret;
    }

    // Column names
    public static readonly int NameColumn = 0;
    public static readonly int ShortDescriptionColumn = 1;
    public static readonly int TypeColumn = 2;
    public static readonly int ValuesColumn = 3;
    public static readonly int DefaultColumn = 4;
    public static readonly int CategoryColumn = 5;
    public static readonly int RequiredColumn = 6;
    public static readonly int ValueColumn = 7;
    public static readonly int IsSessionPropertyColumn = 8;
    public static readonly int SensitivityColumn = 9;
    public static readonly int PropertyNameColumn = 10;
    public static readonly int OrdinalColumn = 11;
    public static readonly int CatOrdinalColumn = 12;
    public static readonly int HierarchyColumn = 13;
    public static readonly int VisibleColumn = 14;
    public static readonly int EtcColumn = 15;
  }
}
