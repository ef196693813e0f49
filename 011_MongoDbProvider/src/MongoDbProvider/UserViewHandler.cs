/*
 * Declares what UserViewDataAccess asks of a view source: names by kind, view columns, table
 * rewriting, and view changes from parsed statements.
 */
using EvdeFen.Sql;

namespace MongoDbProvider
{
  internal abstract class UserViewHandler
  {
    
    public static readonly string TablesKind = "TABLES";
    
    public static readonly string ViewsKind = "VIEWS";

    public abstract string[] GetNamesOfKind(string kind);

    public abstract EvdeFen.Sql.ColumnInfo[] GetViewColumns(string viewName);

    /// <summary>
    /// Returning the same object leaves a table-less column unchanged, because callers compare by
    /// reference.
    /// </summary>
    public abstract EvdeFen.Sql.SqlTable RewriteTable(EvdeFen.Sql.SqlTable table);

    public abstract void CreateView(string viewName, EvdeFen.Sql.SqlQueryStatement query);

    public abstract void AlterView(string viewName, EvdeFen.Sql.SqlQueryStatement query);

    public abstract void DropView(string viewName);
  }
}
