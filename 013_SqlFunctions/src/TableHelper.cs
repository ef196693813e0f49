/*
 * Runs table-level operations through an IDataAccess: existence checks by column lookup, DROP,
 * RENAME, SELECT with an optional WHERE, and conversion of ColumnInfo metadata into column
 * definitions. Statements are built as text, parsed by SqlParser into a SQLQuery and executed.
 * DROP and RENAME close their result sets in finally blocks and ignore errors raised while
 * closing.
 */
using System;
using EvdeFen.Sql;

/*
 * This class contains utilities for table management in various SQL dialects.
 */
namespace SqlFunctions {
  using System;

  internal class TableHelper {

    /// <summary>
    /// GetBuilder creates this on first use, and DropTable and SelectTable then reuse it;
    /// RenameTable builds its own instead.
    /// </summary>
    public static SqlBuilder SharedBuilder = null;

    /// <summary>
    /// A table counts as existing when its column lookup returns at least one column. Any exception
    /// counts as not existing.
    /// </summary>
    public static bool TableExists(IDataAccess access, SqlTable table) {
      try {
        ColumnInfo[] colInfo = access.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
      return colInfo != null && colInfo.Length > 0;
      } catch (Exception e) {
        return false;
      }
    }
    

    public static void DropTableIfExists(IDataAccess access, SqlTable tOut) {
      DropTable(access, tOut, true);
    }
    
    /// <summary>
    /// Without the existence check, the DROP is always sent and any execution error reaches the
    /// caller.
    /// </summary>
    public static void DropTable(IDataAccess access, SqlTable tOut, bool withExistenceCheck) {
      if (withExistenceCheck && !TableExists(access, tOut)) {
        return;
      }
      
      IResultSet rs = null;
      try {
        string replaceString = "DROP TABLE " + GetBuilder().BuildTable(tOut);

        rs = access.ExecuteQuery(new SQLQuery(SqlParser.Parse(replaceString), 1), null, 2);
	  } finally {
		if (rs != null) {
	        try { rs.Close(); } catch (Exception e) {}
		}
	  }
    }
    
    /// <summary>
    /// Only the destination's name is used; its catalog and schema are not part of the rename
    /// action.
    /// </summary>
    public static void RenameTable(IDataAccess access, SqlTable tsource, SqlTable tdest) {
      SqlBuilder builder = SqlBuilder.CreateBuilder();
      SqlAlterTableStatement alter = new SqlAlterTableStatement(null);
      alter.SetTable(tsource);
      alter.SetAlterTableAction(new ReNameTableAction(tdest.GetName()));
      
      IResultSet rs = null;
      try {
        SQLQuery query = new SQLQuery(SqlParser.Parse(builder.Build(alter)), 1);
        rs = access.ExecuteQuery(query, null, 0);     
	  } finally {
		if (rs != null) {
	        try { rs.Close(); } catch (Exception e) {}
		}
	  }
    }    
    
    /// <summary>
    /// The where text is appended verbatim after WHERE, and null or empty means no filter. The
    /// caller receives the open result set and must close it.
    /// </summary>
    public static IResultSet SelectTable(IDataAccess access, SqlTable tOut, string where, QueryParameterCollection parameters) {
      string sqlselect = "SELECT * FROM " + GetBuilder().BuildTable(tOut);
      if (where != null && !where.Equals("")) {
        sqlselect += " WHERE " + where;
      }
        
      return access.ExecuteQuery(new SQLQuery(SqlParser.Parse(sqlselect), 1), parameters, 2);
    }

    public static SqlColumnDefinition ToColumnDefinition(ColumnInfo column) {
      SqlColumnDefinition def = new SqlColumnDefinition();
      int lType = column.GetDataType();
      int scale;
      
      def.ColumnName = (column.GetColumnAlias() == null) ?
          column.GetColumnName() : column.GetColumnAlias();
      def.DataType = SqlUtilities.GetSqlType(lType);
      def.IsNullable = column.GetIsNullable();
      def.IsKey = column.GetIsKey();
      def.IsUnique = false;
      // For these type codes the size comes from the precision, and for all others from the column
      // size; both are stored as strings.
      switch(lType) {
        case 2:
        case 7:
        case 8:
        case 10:
        case 11:
        case 12:
        case 15:
          def.ColumnSize = ""+column.GetPrecision();
          break;
        default:
          def.ColumnSize = ""+column.GetColumnSize();
          break;
      }
      scale = column.GetScale();
      // A scale of 255 becomes 4 when the ProviderType extra info parses to 17 or 9; otherwise it
      // is kept.
      if(scale == 255) {
        string sProviderType = column.GetExtraInfo("ProviderType");
        int providerType;
        if(!Utilities.IsNullOrEmpty(sProviderType) && int.TryParse(sProviderType, out providerType)) {
          switch(providerType) {
            case 17:
            case 9:
              scale = 4;
              break;
          }
        }
      }
      def.Scale = ""+scale;
      return def;
    }
    
    private static SqlBuilder GetBuilder() {
      if(SharedBuilder == null) {
        SharedBuilder = SqlBuilder.CreateBuilder();
      }
      return SharedBuilder;
    }
    
  }
}
