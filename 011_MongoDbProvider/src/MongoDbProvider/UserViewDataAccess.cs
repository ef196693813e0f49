/*
 * Layers user-defined views over a next data access. View names and columns come from registered
 * UserViewHandler objects, and statements on local views are handled here instead of passed on. A
 * catalog or schema filter must match the connection's catalog name and the user-views schema,
 * taken from UserViewsSchemaName or defaulting to UserViews. For SELECT, the nested ViewRewriter
 * chains every handler over plain tables; if it reports a change, SelectCommand3 runs the
 * rewritten query. Statements not handled here go to the base implementation.
 */
using EvdeFen.Json;
using EvdeFen.Sql;

namespace MongoDbProvider
{
  internal class UserViewDataAccess : EvdeFen.Sql.ProxyIDataAccess
  {
    
    private MongoDbConnection2 connection;
    
    /// <summary>
    /// Registration order is the order in which handlers are asked for names and in which rewrites
    /// are chained.
    /// </summary>
    private ItemList<UserViewHandler> handlers;
    
    private string userViewsSchema;

    public UserViewDataAccess(MongoDbConnection2 a, IDataAccess b) : base(a, b) {
      connection = a;
      handlers = new ItemList<UserViewHandler>();
    }

    public void RegisterHandler(UserViewHandler a) {
      handlers.Add(a);
    }

    override public ColumnInfo[] GetColumns(string a, string b, string c) {
      string e = connection.GetCatalogName();
      string f = GetUserViewsSchema();
      // Answers here only when the catalog and schema are null or match and a table name is given;
      // otherwise, or when no handler knows the name, the call goes to _next.
      if (((a == null || StringUtil.eq(a, e)) && (b == null || StringUtil.eq(b, f))) && !StringUtil.IsEmpty(c))
      {
        // When Settings.l holds, catalog, schema, view and column names pass through StringUtil.ca
        // before they are returned.
        bool g = connection.Settings.l;
        string h = c;
        EvdeFen.Sql.ColumnInfo[] i = null;
        if (g)
        {
          e = StringUtil.ca(e);
          f = StringUtil.ca(f);
        }
        using (ItemEnumerator<UserViewHandler> n = handlers.c()) {
          while (n.MoveNext()) {
            UserViewHandler l = n.Current;
            string[] m = l.GetNamesOfKind(UserViewHandler.ViewsKind);
            // A non-negative result from eR indexes m. The first handler with a match wins, and h
            // takes that handler's spelling of the name.
            int o = StringUtil.eR(m, h);
            if (o >= 0)
            {
              h = m[o];
              i = l.GetViewColumns(h);
              break;
            }
          }
        }
        if (g)
        {
          h = StringUtil.ca(h);
        }
        if (i != null)
        {
          for (int r = 0; r < i.Length; r++) {
            EvdeFen.Sql.ColumnInfo s = i[r];
            string t = s.GetColumnAlias();
            if (g)
            {
              t = StringUtil.ca(t);
            }
            // Each column is rebuilt with the view name in both table-name slots and the alias in
            // both column-name slots; its other metadata is kept.
            i[r] = EvdeFen.Sql.ColumnInfo.CreateFrom(s, s.GetOrdinal(), e, f, h, h, t, t, s.GetDataType(), s.GetBinaryDataType(), s.GetColumnSize(), s.GetPrecision(), s.GetScale(), s.GetIsDbGenerated(), s.GetIsOwnedByDB(), s.GetIsHidden(), s.GetIsNullable(), s.GetIsReadonly(), s.GetIsKey(), s.GetIsAutoIncrement(), s.GetDescription(), s.GetReference());
          }
          return i;
        }
      }
      EvdeFen.Sql.ColumnInfo[] u = _next.GetColumns(a, b, c);
      return u;
    }

    override public TableInfo[] GetTables(string a, string b, string c, string[] e) {
      TableRegistry f = new TableRegistry();
      // Views are listed only when e is null or StringUtil.ef(e, "VIEW") holds. Tables from _next
      // are appended afterwards in either case.
      if (e == null || StringUtil.ef(e, "VIEW"))
      {
        string g = connection.GetCatalogName();
        string h = GetUserViewsSchema();
        if (handlers != null && (a == null || StringUtil.eq(a, g)) && (b == null || StringUtil.eq(b, h)))
        {
          for (int j = 0; j < handlers.MW(); j++) {
            UserViewHandler l = handlers.sV(j);
            string[] m = l.GetNamesOfKind(UserViewHandler.ViewsKind);
            bool o = connection.Settings.l;
            if (o)
            {
              g = StringUtil.ca(g);
              h = StringUtil.ca(h);
            }
            string[] v = m;
            for (int w = 0; w < v.Length; w++) {
              string r = v[w];
              if (c == null || StringUtil.eq(c, r))
              {
                string s = r;
                if (o)
                {
                  s = StringUtil.ca(s);
                }
                // One VIEW entry per name the handler lists that matches c, or every name when c
                // is null.
                f.q(new EvdeFen.Sql.TableInfo(g, h, s, "VIEW", null, null, false, null));
              }
            }
          }
        }
      }
      if (_next != null)
      {
        f.B(_next.GetTables(a, b, c, e));
      }
      EvdeFen.Sql.TableInfo[] t = f.g();
      return t;
    }

    override public IResultSet ExecuteQuery(IDataStatement a, QueryParameterCollection b, int c) {
      EvdeFen.Sql.SQLQuery e = a.GetQuery();
      EvdeFen.Sql.SqlParser f = e.GetQuery();
      EvdeFen.Sql.IResultSet g;
      if (f.GetSelect() != null)
      {
        // A SELECT runs here only when the rewriter changed it; an unchanged SELECT falls through
        // to the base call.
        bool h = new UserViewDataAccess.ViewRewriter().ApplyViewRewrite(handlers, e.GetQuery());
        if (h)
        {
          SelectCommand3 j = new SelectCommand3();
          j.SetContext(connection);
          j.SetParser(e.GetQuery());
          j.SetVariant(1);
          j.AssignTable();
          g = j.Execute(b);
          return g;
        }
      }
      else if (f.GetCreateView() != null)
      {
        EvdeFen.Sql.SqlCreateViewStatement l = f.GetCreateView();
        // A local view with an explicit column list is refused. Otherwise every handler receives
        // the view, and a built result set is returned without touching _next; ALTER and DROP
        // below follow the same pattern.
        if (l.IsLocalView())
        {
          if (l.GetColumns() != null && l.GetColumns().Size() > 0)
          {
            throw MessageFormatter.n("CustomizedSchemaDataContext", "The user defined view does not support create view with columns.");
          }
          using (ItemEnumerator<UserViewHandler> n = handlers.c()) {
            while (n.MoveNext()) {
              UserViewHandler m = n.Current;
              EvdeFen.Sql.SqlTable o = l.GetTable();
              m.CreateView(o.GetName(), l.GetViewQuery());
            }
          }
          g = new ResultSetBuilder(connection, null).T(0).k();
          return g;
        }
      }
      else if (f.GetAlterView() != null)
      {
        EvdeFen.Sql.SqlAlterViewStatement r = f.GetAlterView();
        if (r.IsLocalView())
        {
          if (r.GetColumns() != null && r.GetColumns().Size() > 0)
          {
            throw MessageFormatter.n("CustomizedSchemaDataContext", "The user defined view does not support alter view with columns.");
          }
          using (ItemEnumerator<UserViewHandler> n = handlers.c()) {
            while (n.MoveNext()) {
              UserViewHandler s = n.Current;
              EvdeFen.Sql.SqlTable t = r.GetTable();
              s.AlterView(t.GetName(), r.GetViewQuery());
            }
          }
          g = new ResultSetBuilder(connection, null).T(0).k();
          return g;
        }
      }
      else if (f.GetDrop() != null)
      {
        EvdeFen.Sql.SqlDropStatement u = f.GetDrop();
        // DROP is handled here only when the target type is LOCAL VIEW.
        if (StringUtil.eq(u.DropTargetType(), "LOCAL VIEW"))
        {
          if (u.GetColumns() != null && u.GetColumns().Size() > 0)
          {
            throw MessageFormatter.n("CustomizedSchemaDataContext", "The user defined view does not support drop view with columns.");
          }
          using (ItemEnumerator<UserViewHandler> n = handlers.c()) {
            while (n.MoveNext()) {
              UserViewHandler v = n.Current;
              EvdeFen.Sql.SqlTable w = u.GetTable();
              v.DropView(w.GetName());
            }
          }
          g = new ResultSetBuilder(connection, null).T(0).k();
          return g;
        }
      }
      g = base.ExecuteQuery(a, b, c);
      return g;
    }

    /// <summary>
    /// Read once and cached; an empty or missing property becomes UserViews.
    /// </summary>
    private string GetUserViewsSchema() {
      string a;
      if (StringUtil.IsEmpty(userViewsSchema))
      {
        userViewsSchema = connection.GetConnectionProperty("UserViewsSchemaName");
        if (StringUtil.IsEmpty(userViewsSchema))
        {
          userViewsSchema = "UserViews";
        }
      }
      a = userViewsSchema;
      return a;
    }

    /// <summary>
    /// Rewrites table references in a parsed query. ApplyViewRewrite stores the handler list and
    /// returns what Modify reports.
    /// </summary>
    internal sealed class ViewRewriter : EvdeFen.Sql.SqlModifier
    {
      
      private ItemList<UserViewHandler> handlers;

      public bool ApplyViewRewrite(ItemList<UserViewHandler> a, SqlParser b) {
        handlers = a;
        bool c = Modify(b);
        return c;
      }

      /// <summary>
      /// Handlers are applied in turn, each getting the output of the one before. Only a table that
      /// is a nested join or a nested query is sent to the base visitor instead.
      /// </summary>
      override protected SqlTable Visit(SqlTable a) {
        EvdeFen.Sql.SqlTable d;
        if (!(a.IsNestedJoinTable() || a.IsNestedQueryTable()))
        {
          EvdeFen.Sql.SqlTable b = a;
          using (ItemEnumerator<UserViewHandler> e = handlers.c()) {
            while (e.MoveNext()) {
              UserViewHandler c = e.Current;
              b = c.RewriteTable(b);
            }
          }
          d = b;
        }
        else
        {
          d = base.Visit(a);
        }
        return d;
      }

      /// <summary>
      /// A SqlGeneralColumn with no table is bound to the statement's table after all handlers
      /// rewrite it. Wildcard columns stay wildcards, and other columns keep their name, alias,
      /// value expression and alias flag.
      /// </summary>
      override protected SqlColumn Visit(SqlColumn a) {
        EvdeFen.Sql.SqlColumn d;
        if (a is EvdeFen.Sql.SqlGeneralColumn && a.GetTable() == null)
        {
          EvdeFen.Sql.SqlTable b = _statement.GetTable();
          if (b != null)
          {
            EvdeFen.Sql.SqlTable c = b;
            using (ItemEnumerator<UserViewHandler> g = handlers.c()) {
              while (g.MoveNext()) {
                UserViewHandler e = g.Current;
                b = e.RewriteTable(b);
              }
            }
            // Reference comparison: when every handler returns its input, the column is left to
            // the base visitor.
            if (!object.ReferenceEquals(c, b))
            {
              if (a is EvdeFen.Sql.SqlWildcardColumn)
              {
                d = new EvdeFen.Sql.SqlWildcardColumn(b);
              }
              else
              {
                d = new EvdeFen.Sql.SqlGeneralColumn(b, a.GetColumnName(), a.GetAlias(), a.GetValueExpr(), a.HasAlias());
              }
              return d;
            }
          }
        }
        d = base.Visit(a);
        return d;
      }
    }
  }
}
