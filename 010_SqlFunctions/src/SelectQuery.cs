/*
 * Builds and runs Elasticsearch requests for SQL statements and lists schema rows for catalogs.
 * SelectQuery is the entry point for a query: when the connection's QueryPassthrough property is
 * on, it hands off to PassthroughQuery. Otherwise it resolves the table and its columns, writes
 * the JSON request body, response paths and paging-token settings into d, and calls
 * ElasticsearchReceiveData with itself as the row handler. Both query classes resume paging from
 * the '|' separated rows@next value, and their Register methods count rows against limits before
 * calling T.PushResult. IndexCatalogLoader pushes one fixed schema row from Version6 on, or one
 * row per index read from _cat/indices.
 */
using System;
using System.Data.SqlTypes;

namespace SqlFunctions {
/// <summary>
/// Runs query text as written, either through ElasticsearchSqlOperation or as a raw REST request,
/// and passes itself as the callback so every received row comes back through Register.
/// </summary>
internal class PassthroughQuery : CommandBase, ITextSource, IRowHandler
  {
    /// <summary>
    /// Page number parsed from an API-mode rows@next token; it seeds rowCount, and pageIndex + 1 is
    /// written into the next token format.
    /// </summary>
    protected internal int pageIndex = 0;
    protected internal int pageSize = 0;
    /// <summary>
    /// Checked in Register only while above zero; while it stays at -1, Register's non-SQL branch
    /// pushes rows without counting them.
    /// </summary>
    protected internal int rowLimit = -1;
    /// <summary>
    /// Running row total across pages; in SQL mode Register writes it into each row's token so the
    /// next call continues the count.
    /// </summary>
    protected internal int rowCount = 0;
    /// <summary>
    /// Rows still to drop in Register's non-SQL branch when r.G() is false; each drop also undoes
    /// that row's rowCount increment.
    /// </summary>
    protected internal int skipBudget = -1;
    /// <summary>
    /// Set in Apply from the token kind or the shape of the query text; it picks the SQL path in
    /// both Apply and Register.
    /// </summary>
    protected internal bool isSqlMode = false;
    /// <summary>
    /// First part of the rows@next token. In SQL mode it is sent as the cursor; otherwise it is
    /// sent as the scroll_id of a _search/scroll body and passed to a() afterwards.
    /// </summary>
    protected internal string scrollId = "";
    protected internal bool usesScroll = false;
    /// <summary>
    /// Set by Register's non-SQL branch once a row passes its checks; Apply calls a(scrollId) after
    /// receiving only while this is still false.
    /// </summary>
    protected internal bool isFinished = false;
    /// <summary>
    /// Stays -1 until the first SQL row; after that it holds what row.CountValues returned for
    /// internal:cursor, and it is reused for later rows.
    /// </summary>
    private int cursorColumn = -1;
    private int columnListColumn = -1;
    public string GetText() { string text = ""; return text; }
    /// <summary>
    /// Parses any resume token, then takes one of two paths. SQL mode sends either the saved cursor
    /// or the original text through ElasticsearchSqlOperation. API mode builds a scroll
    /// continuation, or reads index, type, id, endpoint and body from the query text, before
    /// calling ElasticsearchReceiveData. Both calls pass this, so rows arrive in Register.
    /// </summary>
    public void Apply(IScriptContext context) {
      o(context);
      d.SetValue("querypassthrough", "true");
      isSqlMode = false;
      pageSize = StringUtil.sv(d.GetValue("PageSize"), 10000);
      string[] tokenParts;
      JsonXPathWriter writer;
      TextSession session;
      string requestData;
      int braceIndex;
      bool cond = StringUtil.Xh(d.GetValue("rows@next"));
      if (!cond) {
        // The token has the shape scrollId|kind|number, with an optional fourth part holding a
        // column list. Register writes it for SQL, and pageTokenFormat writes it for API paging.
        tokenParts = StringUtil.KJ(d.GetValue("rows@next"), "|");
        scrollId = tokenParts[0];
        cond = (tokenParts[1].Length > 0);
        if (cond) {
          // The kind is upper-cased before comparing, so 'sql' and 'SQL' both select SQL mode; any
          // other non-empty kind, such as API, leaves it false.
          isSqlMode = tokenParts[1].ToUpper().Equals("SQL");
        }
        cond = !isSqlMode;
        if (cond) {
          // API tokens carry a page number, so rowCount is rebuilt as page times page size. For
          // example, page 3 with PageSize 500 starts rowCount at 1500.
          pageIndex = StringUtil.sv(tokenParts[2], 0);
          rowCount = pageIndex * pageSize;
        } else {
          // SQL tokens carry the running row count that Register wrote, so it is used directly.
          rowCount = StringUtil.sv(tokenParts[2], 0);
        }
        // The fourth part is the column list saved by Register; it is put back into columnlist
        // only in SQL mode.
        cond = (tokenParts.Length > 3);
        if (cond) {
          cond = isSqlMode;
          if (cond) {
            d.SetValue("columnlist", tokenParts[3]);
          }
        }
      } else {
        // With no token, text that does not begin with '{' after trimming is run as SQL, for
        // example 'SELECT * FROM x'. Text beginning with '{' takes the API path.
        cond = !base.q.GetOriginal().Trim().StartsWith("{");
        if (cond) {
          isSqlMode = true;
        }
      }
      cond = isSqlMode;
      if (cond) {
        // A cursor from the token continues an earlier SQL result, and pushschema is set to 0 for
        // that continuation.
        cond = !StringUtil.Xh(scrollId);
        if (cond) {
          d.SetValue("cursor", scrollId);
          d.SetValue("pushschema", "" + 0);
        } else {
          // A new SQL query requires base.B at or above Version6; otherwise a LogException ends
          // the call before any request is made.
          cond = (base.B >= ElasticsearchConnection2.Version6);
          if (!cond) {
            throw new LogException("ElasticsearchPassthroughQuery", "The Elasticsearch SQL API is only available in version 6.3 and above.");
          }
          d.SetValue("sql_query", base.q.GetOriginal());
        }
        T.CallWithCallback(new ElasticsearchSqlOperation(), d, this);
      } else {
        // The next-page token is the scroll id, API, then the following page number. With
        // pageIndex 2 the format is '{0}|API|3', paired with pageTokenPath /json/_scroll_id.
        d.SetValue("pageTokenFormat", "{0}|API|" + (pageIndex + 1));
        d.SetValue("pageTokenPath", "/json/_scroll_id");
        cond = !StringUtil.Xh(scrollId);
        if (cond) {
          // A resumed scroll posts only the scroll duration and scroll id to _search/scroll; the
          // query text is not read again.
          usesScroll = true;
          d.SetValue("apicommand", "_search/scroll");
          d.SetValue("pushschema", "" + 0);
          writer = new JsonXPathWriter();
          writer.AddPathWithOptions("/json/scroll", d.GetValue("ScrollDuration"), JsonNodeBase<JsonNode>.StringValueKind);
          writer.AddPathWithOptions("/json/scroll_id", scrollId, JsonNodeBase<JsonNode>.StringValueKind);
          d.SetValue("requestdata", writer.ToString());
        } else {
          // The first API page uses pushschema 1, while continuation pages use 0.
          d.SetValue("pushschema", "" + 1);
          // The query text is loaded into a TextSession so its keys can be probed. Each Contains
          // check below is followed by GetRaw or GetValue, which reads that key's value.
          session = new TextSession();
          session.SetFlag(true);
          session.Translate("StringProcessingOptions=1");
          session.SetValue(base.q.GetOriginal());
          session.Rewind();
          // Scrolling is on unless ScrollDuration reads '0'. It controls the scroll query
          // parameter below and the a(scrollId) call after receiving.
          usesScroll = !StringUtil.sR(d.GetValue("ScrollDuration"), "").Equals("0");
          // index and schema are alternative keys for the target index; type and table, and docid
          // and id, pair up the same way.
          cond = (session.Contains("$.index") || session.Contains("$.schema"));
          if (cond) {
            d.SetValue("esindex", StringUtil.sR(session.GetRaw(), ""));
          }
          cond = (session.Contains("$.type") || session.Contains("$.table"));
          if (cond) {
            d.SetValue("estype", StringUtil.sR(session.GetRaw(), ""));
          }
          cond = (session.Contains("$.docid") || session.Contains("$.id"));
          if (cond) {
            d.SetValue("docid", StringUtil.sR(session.GetRaw(), ""));
          }
          cond = session.Contains("$.requestdata");
          if (cond) {
            requestData = StringUtil.sR(session.GetValue(), "");
            // A '{' after position 0 sends the text and that position to StringUtil2.d. With no
            // '{', or one at position 0, the value is accepted only if the text from
            // StringUtil.os(requestData, " ", ""), lowercased, contains "requestdata":"";
            // otherwise a LogException is thrown.
            braceIndex = requestData.IndexOf('{');
            cond = (braceIndex > 0);
            if (cond) {
              d.SetValue("requestdata", StringUtil2.d(requestData, braceIndex));
            } else {
              cond = StringUtil.os(requestData, " ", "").ToLower().Contains("\"requestdata\":\"\"");
              if (!cond) {
                throw new LogException("QueryPassthrough", "The specified RequestData is invalid. It must be properly formatted JSON data.");
              }
            }
          }
          cond = session.Contains("$.apiendpoint");
          if (cond) {
            // apiendpoint replaces the command, and _search is the default in both branches.
            d.SetValue("apicommand", StringUtil.sR(session.GetRaw(), "_search"));
          } else {
            d.SetValue("apicommand", "_search");
          }
          cond = usesScroll;
          if (cond) {
            d.SetText("QueryParamName", "scroll");
            d.SetText("QueryParamValue", d.GetValue("ScrollDuration"));
          }
        }
        // Two RepeatElement entries are written, one for the hits array and one for the
        // aggregations node.
        d.SetText("RepeatElement", "/json/hits/hits/");
        d.SetText("RepeatElement", "/json/aggregations");
        T.CallWithCallback(new ElasticsearchReceiveData(), d, this);
        cond = (usesScroll && !isFinished);
        if (cond) {
          a(scrollId);
        }
      }
    }
    /// <summary>
    /// Handles each received row. In SQL mode it stamps every non-schema row with a resume token
    /// and always pushes. In API mode it may return early under rowLimit and skipBudget; any row
    /// not returned early is pushed with T.PushResult.
    /// </summary>
    public void Register(IValueNode row) {
      bool cond = isSqlMode;
      if (cond) {
        // Column positions are looked up on the first SQL row only and reused for the rest of the
        // query.
        cond = (cursorColumn < 0);
        if (cond) {
          cursorColumn = row.CountValues("internal:cursor");
          columnListColumn = row.CountValues("internal:columnlist");
        }
        // Only rows whose @isschema count is below zero are counted and given a token; other rows
        // are pushed unchanged.
        cond = (row.CountValues("@isschema") < 0);
        if (cond) {
          rowCount++;
          cond = (cursorColumn > -1);
          if (cond) {
            // Builds cursor|SQL|rowCount|columnlist, for example 'abc|SQL|42|a,b' after the 42nd
            // row, which is the shape Apply parses.
            row.SetValue("rows@next", row.GetValueByIndex(cursorColumn) + "|SQL|" + rowCount + "|" + row.GetValueByIndex(columnListColumn));
          }
        }
      } else {
        cond = (isFinished || StringUtil.Xh(row.GetValue("@isschema")));
        if (cond) {
          // Rows are counted only when rowLimit is positive; otherwise the row is accepted and
          // isFinished is set.
          cond = (rowLimit > 0);
          if (cond) {
            rowCount++;
            // Rows past the limit are dropped: with rowLimit 100, the 101st row returns without
            // being pushed.
            cond = (rowCount <= rowLimit);
            if (!cond)
              return;
            cond = (r.G() || skipBudget <= 0);
            if (!cond) {
              // A skipped row must not count toward the limit, so the increment is undone.
              skipBudget--;
              rowCount--;
              return;
            }
          }
          isFinished = true;
        }
      }
      T.PushResult();
    }
  }
}


namespace SqlFunctions {
/// <summary>
/// Turns a parsed SELECT into an Elasticsearch search, scroll or count request, and applies LIMIT
/// and OFFSET to returned rows in Register.
/// </summary>
internal class SelectQuery : CommandBase, ITextSource, IRowHandler
  {
    /// <summary>
    /// Column metadata of the resolved table; used for response paths and passed to r.r and r.h.
    /// </summary>
    private ColumnInfoCollection columns;
    /// <summary>
    /// Page number taken from a scroll or after token; the next token format uses pageNumber + 1.
    /// </summary>
    protected internal int pageNumber = 0;
    protected internal int pageFetchSize = 0;
    /// <summary>
    /// A positive value is both the push cap in Register and the test for whether a request is sent
    /// at all; zero or below disables both.
    /// </summary>
    protected internal int rowLimit = -1;
    /// <summary>
    /// Rows delivered on earlier pages, rebuilt from the token, plus the rows Register counts on
    /// this page.
    /// </summary>
    protected internal int rowsReturned = 0;
    /// <summary>
    /// Taken from the select's OFFSET; while positive and r.G() is false, Register drops rows. It
    /// is set to -1 when a priority-4 aggregation switches to after-key paging.
    /// </summary>
    protected internal int rowOffset = -1;
    protected internal string scrollToken = "";
    /// <summary>
    /// Taken from an 'after' token and inserted as is as the after value of priority-5
    /// aggregations.
    /// </summary>
    protected internal string afterKey = "";
    protected internal bool usesScroll = false;
    public string GetText() { string text = ""; return text; }
    /// <summary>
    /// Resolves the table, restores paging state from rows@next, and builds one of three requests:
    /// a scroll continuation, a _count, or a _search body. It then writes response paths into d
    /// and, if rows are still owed, calls ElasticsearchReceiveData with this as the row handler.
    /// </summary>
    public void Apply(IScriptContext context) {
      // With QueryPassthrough on, the whole call goes to PassthroughQuery and nothing else here
      // runs.
      bool cond = StringUtil.su(((DataConnection)context.GetContextObject("connection")).GetConnectionProperty("QueryPassthrough"), false);
      if (cond) {
        context.CallOperation(new PassthroughQuery());
      } else {
      o(context);
      pageFetchSize = StringUtil.sv(d.GetValue("PageSize"), 10000);
      // A null parsed statement ends the call with a message pointing to the passthrough property.
      cond = (base.q.GetStatement() == null);
      if (cond) {
        throw new LogException("ElasticsearchSelect", "Invalid query.  If the query is a Passthrough Query, set the QueryPassthrough connection property to True.");
      }
      bool isView = false;
      bool isRelational = false;
      EvdeFen.Sql.SqlStatement statement = base.q.GetStatement();
      EvdeFen.Sql.SqlTable table = statement.GetTable();
      EvdeFen.Sql.TableInfo tableInfo = null;
      // A name with '*', or with ',' after the first character, such as 'logs-*' or 'a,b', gets a
      // VIEW TableInfo built directly, with no catalog lookup.
      cond = (table.GetName().IndexOf('*') >= 0 || table.GetName().IndexOf(',') > 0);
      if (cond) {
        tableInfo = new EvdeFen.Sql.TableInfo("EvdeFen", "Elasticsearch", table.GetName(), "VIEW", null, null, false, null);
      } else {
        // A failed lookup leaves tableInfo null for the relational check that follows.
        try {
          tableInfo = DataConnectionHelper.ListTableInfo(cja, table.GetCatalog(), table.GetSchema(), table.GetName(), true, false);
        } catch (System.Exception) {
        }
      }
      // A dotted name that is not the found table's es_index, such as 'orders.items', is resolved
      // through this.p and marks datamodel RELATIONAL.
      cond = (table.GetName().IndexOf(".") > 0 && (tableInfo == null || !table.GetName().Equals(tableInfo.GetExtraInfo("es_index"))));
      if (cond) {
        isRelational = true;
        tableInfo = this.p(table.GetName());
        d.SetValue("datamodel", "RELATIONAL");
      }
      // isView matters only before Version6, where a view leaves esindex null.
      cond = tableInfo.GetTableType().ToUpper().Equals("VIEW");
      if (cond) {
        isView = true;
      }
      EvdeFen.Sql.ColumnInfo[] columnInfos = DataConnectionHelper.ListColumnsOrThrow((EvdeFen.Sql.IDataConnection)cja, tableInfo.GetCatalogName(), tableInfo.GetSchemaName(), tableInfo.GetTableName());
      this.columns = new ColumnInfoCollection(columnInfos);
      // Three token outcomes are possible: scroll|id|page restores a scroll, after|key|page|size
      // restores composite paging, and any other first part ends Apply with no request.
      cond = !StringUtil.Xh(d.GetValue("rows@next"));
      if (cond) {
        string[] tokenParts = StringUtil.KJ(d.GetValue("rows@next"), "|");
        cond = tokenParts[0].Equals("scroll");
        if (cond) {
          scrollToken = tokenParts[1];
          cond = (tokenParts[2].Length > 0);
          if (cond) {
            pageNumber = StringUtil.sv(tokenParts[2], 0);
            // For example, page 2 with a fetch size of 10000 means 20000 rows were already
            // returned.
            rowsReturned = pageNumber * pageFetchSize;
          }
          // Only the first scroll id seen is registered in the statestore under scrollid; later
          // pages leave that entry unchanged.
          SynchronizedRegistry stateStore = (SynchronizedRegistry)base.T.GetContextObject("statestore");
          cond = (stateStore != null && stateStore.Find("scrollid") == null);
          if (cond) {
            TextHolder holder = new TextHolder();
            holder.Value = scrollToken;
            stateStore.Register("scrollid", holder);
          }
        } else {
        cond = tokenParts[0].Equals("after");
        if (cond) {
          afterKey = tokenParts[1];
          cond = (tokenParts[2].Length > 0);
          if (cond) {
            pageNumber = StringUtil.sv(tokenParts[2], 0);
            cond = (tokenParts[3].Length > 0);
            if (cond) {
              // The page size comes from the fourth part, with r.T() passed as the second
              // argument. Page 3 of size 50 gives rowsReturned 150.
              rowsReturned = pageNumber * StringUtil.sv(tokenParts[3], r.T());
            }
          }
        } else {
          return;
        }
        }
      }
      // The default next token is scroll|{0}|page+1 read from /json/_scroll_id; a priority-4
      // aggregation replaces it later.
      d.SetValue("pageTokenFormat", "scroll|{0}|" + (pageNumber + 1));
      d.SetValue("pageTokenPath", "/json/_scroll_id");
      string indexName = null;
      string typeName = null;
      // From Version6 only an index is used: es_index from d, then the table's es_index extra
      // info, then the table name. Earlier versions take the index from es_index or the schema
      // name, and the type from es_type or the table name.
      cond = (base.B >= ElasticsearchConnection2.Version6);
      if (cond) {
        cond = !StringUtil.Xh(d.GetValue("es_index"));
        if (cond) {
          indexName = d.GetValue("es_index");
        } else {
          cond = !StringUtil.Xh(tableInfo.GetExtraInfo("es_index"));
          if (cond) {
            indexName = tableInfo.GetExtraInfo("es_index");
          } else {
            indexName = tableInfo.GetTableName();
          }
        }
      } else {
        indexName = !StringUtil.Xh(d.GetValue("es_index")) ? d.GetValue("es_index") : tableInfo.GetSchemaName();
        typeName = !StringUtil.Xh(d.GetValue("es_type")) ? d.GetValue("es_type") : tableInfo.GetTableName();
      }
      // Parent table name and path come from the table only when d does not already have them.
      cond = StringUtil.Xh(d.GetValue("parenttablename"));
      if (cond) {
        d.SetValue("parenttablename", tableInfo.GetExtraInfo("parenttablename"));
      }
      cond = StringUtil.Xh(d.GetValue("parenttablepath"));
      if (cond) {
        d.SetValue("parenttablepath", tableInfo.GetExtraInfo("parenttablepath"));
      }
      cond = (base.q.GetStatementType() == EvdeFen.Sql.StatementType.SELECT);
      if (cond) {
        JsonXPathWriter body = new JsonXPathWriter();
        cond = !StringUtil.Xh(scrollToken);
        if (cond) {
          usesScroll = true;
          d.SetValue("apicommand", "_search/scroll");
          d.SetValue("pushschema", "" + 0);
          // On continuation pages a positive LIMIT is still enforced through rowLimit in Register.
          cond = base.q.GetSelect().GetLimit() > 0;
          if (cond) {
            rowLimit = base.q.GetSelect().GetLimit();
          }
          body.AddPathWithOptions("/json/scroll", d.GetValue("ScrollDuration"), JsonNodeBase<JsonNode>.StringValueKind);
          body.AddPathWithOptions("/json/scroll_id", scrollToken, JsonNodeBase<JsonNode>.StringValueKind);
        } else {
        string command = "_search";
        cond = (base.B >= ElasticsearchConnection2.Version6);
        if (cond) {
          d.SetValue("esindex", indexName);
        } else {
          d.SetValue("esindex", isView ? null : indexName);
          d.SetValue("estype", typeName);
        }
        d.SetValue("pushschema", "" + 0);
        // The raw offset is kept here; it may be -1, which is normalised to 0 only for non-count
        // requests.
        rowOffset = base.q.GetSelect().GetOffset();
        r.r(base.q.GetSelect(), this.columns);
        // Selecting only _id switches datamodel to DOCUMENT.
        cond = (base.q.GetSelect().GetColumns().Size() == 1 && base.q.GetSelect().GetColumns().Get(0).GetColumnName().Equals("_id"));
        if (cond) {
          d.SetValue("datamodel", "DOCUMENT");
        }
        // Scrolling is on unless ScrollDuration reads '0', with '1m' as the second argument. From
        // Version6 it is turned off when r.p() holds or an offset is set. Without scrolling,
        // rowLimit starts from MaxResults, with 10000 as the second argument.
        usesScroll = !StringUtil.sR(d.GetValue("ScrollDuration"), "1m").Equals("0");
        cond = (base.B >= ElasticsearchConnection2.Version6 && (r.p() || rowOffset > 0));
        if (cond) {
          usesScroll = false;
        }
        cond = !usesScroll;
        if (cond) {
          rowLimit = StringUtil.sv(d.GetValue("MaxResults"), 10000);
        }
        // size stays 0 unless set below. LIMIT 0 turns off scrolling. A positive LIMIT replaces
        // rowLimit when scrolling or when smaller; then, unless r.p(), r.M() sets size to the
        // lesser of PageSize and the rows still owed. For example, PageSize 1000 and LIMIT 250
        // with no rows returned gives size 250.
        int size = 0;
        cond = (base.q.GetSelect().GetLimit() == 0);
        if (cond) {
          usesScroll = false;
        } else if (base.q.GetSelect().GetLimit() > 0) {
          cond = (usesScroll || base.q.GetSelect().GetLimit() < rowLimit);
          if (cond) {
            rowLimit = base.q.GetSelect().GetLimit();
          }
          cond = r.p();
          if (cond) {
            size = 0;
          } else {
            cond = (r.M() && rowLimit - rowsReturned > 0);
            if (cond) {
              size = StringUtil.sv(d.GetValue("PageSize"), 0);
              size = (size < rowLimit - rowsReturned ? size : rowLimit - rowsReturned);
            }
          }
        } else {
          cond = r.p();
          if (cond) {
            rowLimit = 0; size = 0;
          } else {
            cond = (r.M() && !StringUtil.Xh(d.GetValue("PageSize")));
            if (cond) {
              size = StringUtil.sv(d.GetValue("PageSize"), 0);
            }
          }
        }
        // When r.l() is set, the request goes to _count and no from, size or scroll parameter is
        // written.
        cond = (r.l() != null);
        if (cond) {
          command = "_count";
        } else {
          // Without scrolling, from moves forward by the rows already returned. Offset 10 with
          // rowsReturned 20000 sends from 20010 when r.G() holds; otherwise from is 0.
          cond = (rowOffset >= 0);
          if (!cond) {
            rowOffset = 0;
          }
          cond = usesScroll;
          if (!cond) {
            rowOffset += rowsReturned;
          }
          body.AddPathWithOptions("/json/from", r.G() && rowOffset > 0 ? StringUtil.Xv(rowOffset) : StringUtil.Xv(0), JsonNodeBase<JsonNode>.NumberValueKind);
          body.AddPathWithOptions("/json/size", StringUtil.Xv(size), JsonNodeBase<JsonNode>.NumberValueKind);
          cond = usesScroll;
          if (cond) {
            d.SetText("QueryParamName", "scroll");
            d.SetText("QueryParamValue", d.GetValue("ScrollDuration"));
          }
        }
        // _source is limited to r.U() unless the query is relational or r.U() is empty or '*'.
        cond = !(isRelational || StringUtil.Xh(r.U()) || r.U().Equals("*"));
        if (cond) {
          body.AddPath("/json/_source", r.U());
        }
        cond = (r.C().I() > 0);
        if (cond) {
          // Each script field goes into the body, and its response paths are registered the same
          // way as an aggregation's.
          foreach (QueryNode2 scriptField in r.C()) {
            body.AddPath("/json/script_fields/" + scriptField.Label, BuildScriptField(scriptField));
            AddAggregationPaths(d, scriptField);
          }
        }
        foreach (QueryNode2 aggregation in r.F()) {
          body.AddPath("/json/aggs/" + aggregation.Label, BuildAggregation(aggregation));
          AddAggregationPaths(d, aggregation);
          // A priority-4 aggregation changes the next token to after|key|page+1|r.T(), read from
          // the composite bucket's after_key. rowOffset becomes -1 so Register skips no rows.
          cond = (aggregation.Priority == 4);
          if (cond) {
            d.SetValue("pageTokenFormat", "after|{0}|" + (pageNumber + 1) + "|" + r.T());
            d.SetValue("pageTokenPath", "/json/aggregations/" + ElasticQueryBuilder.CompositeBucketName + "/after_key");
            rowOffset = -1;
          }
        }
        // r.I() decides whether the filter is the whole query or is placed under bool.filter.
        string filter = r.h(base.q.GetSelect(), base.C, this.columns, tableInfo);
        cond = !StringUtil.Xh(filter);
        if (cond) {
          cond = r.I();
          if (cond) {
            body.AddPath("/json/query", filter);
          } else {
            body.AddPath("/json/query/bool/filter", filter);
          }
        }
        cond = !StringUtil.Xh(r.a());
        if (cond) {
          body.AddPathWithOptions("/json/min_score", r.a(), JsonNodeBase<JsonNode>.NumberValueKind);
        }
        cond = !StringUtil.Xh(r.n());
        if (cond) {
          // A sort is added when r.n() is non-empty, and track_scores is added alongside it when
          // r.I() holds.
          body.AddPath("/json/sort", r.n());
          cond = (r.I());
          if (cond) {
            body.AddPathWithOptions("/json/track_scores", "true", JsonNodeBase<JsonNode>.BooleanValueKind);
          }
        }
        d.SetValue("apicommand", command);
        }
        cond = !StringUtil.Xh(r.W());
        if (cond) {
          // A non-empty r.W() names the attribute that receives each hit document under HitsPath.
          d.SetText("JSONResponseDocPath", ElasticsearchConnection2.HitsPath);
          d.SetText("JSONResponseDocAttrName", r.W());
        }
        cond = (r.q().e() > 0);
        if (cond) {
          IValueSource missingValues = r.q().K();
          // Each attribute from r.q().K() gets a MissingValueAttrName entry with its default from
          // r.q().W.
          while (missingValues.YO()) {
            string attrName = (string)missingValues.Yi();
            d.SetText("MissingValueAttrName", attrName);
            d.SetText("MissingValueAttrDefault", r.q().W(attrName));
          }
        }
        // The body is serialised only after every branch has run; for a scroll continuation it
        // holds just scroll and scroll_id.
        d.SetValue("requestdata", body.ToString());
        this.AddColumnPaths(d);
        // Nested column paths are added only when r.K() holds.
        cond = r.K();
        if (cond) {
          AddNestedColumnPaths(base.q.GetSelect().GetColumns(), d);
        }
        // If nothing has added repeatelement yet, the paths come from d's jsonpath or the table's
        // jsonpath. If that adds any, hits and aggregations entries follow.
        cond = (d.GetValueCount("repeatelement") == 0);
        if (cond) {
          cond = StringUtil.Xh(d.GetValue("jsonpath"));
          if (cond) {
            this.AddRepeatElements(d, tableInfo.GetExtraInfo("jsonpath"));
          } else {
            this.AddRepeatElements(d, d.GetValue("jsonpath"));
          }
          cond = d.GetValueCount("repeatelement") > 0;
          if (cond) {
            d.SetText("repeatelement", "/json/hits/hits/");
            d.SetText("repeatelement", "/json/aggregations");
          }
        }
        // The request is sent only while rows are still owed: with rowLimit 100 and rowsReturned
        // 100 from the token, nothing is fetched.
        cond = (rowLimit <= 0 || rowsReturned < rowLimit);
        if (cond) {
          base.T.CallWithCallback(new ElasticsearchReceiveData(), d, this);
        }
      } else {
        throw new MessageException("Only SELECT queries are supported.");
      }
      }
    }
    /// <summary>
    /// Wraps one script field as {"Prefix":Suffix}; a null node yields an empty string.
    /// </summary>
    private string BuildScriptField(QueryNode2 node) {
      bool cond = (node == null);
      if (cond) {
        return "";
      }
      SqlTextBuilder builder = new SqlTextBuilder();
      builder.Ym("{\"").Ym(node.Prefix).Ym("\":").Ym(node.Suffix).Ym("}");
      return builder.ToString();
    }
    /// <summary>
    /// Serialises an aggregation tree by recursion. Priority 4 and 6 nodes are braces around their
    /// children. Priority 5 writes its parameters, then a sources array that wraps each child in
    /// its own object, then any afterKey. Other nodes write {"Title":{"Prefix":Suffix,params}},
    /// then an aggs object when a child has a title. For example, Title terms, Prefix field and
    /// Suffix "city" with no children gives {"terms":{"field":"city"}}.
    /// </summary>
    private string BuildAggregation(QueryNode2 node) {
      bool cond = (node == null);
      if (cond) {
        return "";
      }
      SqlTextBuilder builder = new SqlTextBuilder();
      bool hasNamedChildren = false;
      if (node.Priority == 4) {
        builder.Ym("{");
      } else if (node.Priority == 5) {
        builder.Ym("{");
        for (int index = 0; index < node.ParameterNames.I(); index++) {
          // Every parameter is followed by a comma, so the sources key always comes after a
          // separator.
          builder.Ym("\"").Ym(node.ParameterNames.W(index)).Ym("\":").Ym(node.ParameterValues.W(index));
          builder.Ym(",");
        }
        builder.Ym("\"sources\":[");
      } else if (node.Priority == 6) {
        builder.Ym("{");
      } else {
        builder.Ym("{\"").Ym(node.Title).Ym("\":");
        builder.Ym("{\"").Ym(node.Prefix).Ym("\":").Ym(node.Suffix);
        for (int index = 0; index < node.ParameterNames.I(); index++) {
          builder.Ym(",\"").Ym(node.ParameterNames.W(index)).Ym("\":").Ym(node.ParameterValues.W(index));
        }
        builder.Ym("}");
        if (node.GetChildren().I() > 0) {
          foreach (QueryNode2 child in node.GetChildren()) {
            if (!StringUtil.Xh(child.Title)) {
              hasNamedChildren = true;
            }
          }
        }
      }
      if (hasNamedChildren) {
        builder.Ym(",\"aggs\":{");
      }
      bool needsComma = false;
      for (int index = 0; index < node.GetChildren().I(); index++) {
        // Priority-0 children with no title are skipped, and needsComma changes only after a child
        // is written, so skipped children add no extra comma.
        if (node.GetChildren().W(index).Priority == 0 && StringUtil.Xh(node.GetChildren().W(index).Title)) {
          continue;
        }
        if (needsComma) {
          builder.Ym(",");
        }
        if (node.Priority == 5) {
          builder.Ym("{");
        }
        builder.Ym("\"").Ym(node.GetChildren().W(index).Label).Ym("\":");
        builder.Ym(BuildAggregation(node.GetChildren().W(index)));
        if (node.Priority == 5) {
          builder.Ym("}");
        }
        needsComma = true;
      }
      if (hasNamedChildren) {
        builder.Ym("}");
      }
      if (node.Priority == 4) {
        builder.Ym("}");
      } else if (node.Priority == 5) {
        builder.Ym("]");
        // A restored afterKey continues the composite paging from where the previous page ended.
        if (!StringUtil.Xh(afterKey)) {
          builder.Ym(",\"after\":").Ym(afterKey);
        }
        builder.Ym("}");
      } else if (node.Priority == 6) {
        builder.Ym("}");
      } else {
        builder.Ym("}");
      }
      return builder.ToString();
    }
    /// <summary>
    /// Splits paths with StringUtil.oV on ','. Entries starting with '/' are used as given, and
    /// others are prefixed with SourcePath.
    /// </summary>
    private void AddRepeatElements(IValueNode target, string paths) {
      string[] pathList = StringUtil.oV(paths, true, ",");
      if (pathList != null) {
        foreach (String path in pathList) {
          if (path[0] == '/') {
            d.SetText("repeatelement", path);
          } else {
            d.SetText("repeatelement", ElasticsearchConnection2.SourcePath + path);
          }
        }
      }
    }
    /// <summary>
    /// Walks the node and all its descendants depth-first. Trailing text becomes a repeat element,
    /// and leading text becomes a response path named by the node's Label.
    /// </summary>
    private void AddAggregationPaths(IValueNode target, QueryNode2 node) {
      bool cond = (node.GetFullTrailingText().Length > 0);
      if (cond) {
        target.SetText("repeatelement", node.GetFullTrailingText());
      }
      cond = (node.GetFullLeadingText().Length > 0);
      if (cond) {
        target.SetText("JSONResponsePath", node.GetFullLeadingText());
        target.SetText("JSONResponseAttrName", node.Label);
      }
      foreach (QueryNode2 child in node.GetChildren()) {
        AddAggregationPaths(target, child);
      }
    }
    /// <summary>
    /// Maps each table column to response path and name entries, using the Agg keys when the value
    /// format matches 'aggregate'. An xpath starting with '/' is absolute, any other is placed
    /// under HitsPath, and an empty entry maps to SourcePath plus the column name. Columns with
    /// data type 5, 17 or 6 also register a date format.
    /// </summary>
    private void AddColumnPaths(IValueNode target) {
      string idColumn = null;
      string idColumnMap = null;
      for (int index = 0; index < this.columns.Count(); index++) {
        string pathKey = "JSONResponsePath";
        string nameKey = "JSONResponseAttrName";
        string valueFormat = StringUtil.sR(this.columns.ColumnAt(index).GetExtraInfo("other:valueformat"), "");
        bool cond = StringUtil.sx(valueFormat, "aggregate");
        if (cond) {
          pathKey = "JSONResponseAggPath";
          nameKey = "JSONResponseAggAttrName";
        }
        // A _id-sourced column that has a reference is recorded only as idcolumnmap and gets no
        // path; one without a reference becomes idcolumn and is mapped normally.
        cond = StringUtil.sR(this.columns.ColumnAt(index).GetExtraInfo("other:sourcefield"), "").Equals("_id");
        if (cond) {
          cond = !StringUtil.Xh(this.columns.ReferenceAt(index));
          if (cond) {
            idColumnMap = this.columns.ColumnNameAt(index);
            continue;
          } else {
            idColumn = this.columns.ColumnNameAt(index);
          }
        }
        string[] xpaths = StringUtil.oV(this.columns.ColumnAt(index).GetExtraInfo("other:xpath"), true, ",");
        foreach (string xpath in xpaths) {
          if (!StringUtil.Xh(xpath)) {
            if (xpath.IndexOf('/') == 0) {
              target.SetText(pathKey, xpath);
            } else {
              target.SetText(pathKey, ElasticsearchConnection2.HitsPath + xpath);
            }
            target.SetText(nameKey, this.columns.ColumnNameAt(index));
          } else {
            target.SetText(pathKey, ElasticsearchConnection2.SourcePath + this.columns.ColumnNameAt(index));
            target.SetText(nameKey, this.columns.ColumnNameAt(index));
          }
          cond = (this.columns.DataTypeAt(index) == 5 || this.columns.DataTypeAt(index) == 17 || this.columns.DataTypeAt(index) == 6);
          if (cond) {
            string dateFormat = StringUtil.sR(this.columns.GetExtraInfo3(index, "other:serverformat"), "strict_date_optional_time||epoch_millis");
            cond = !StringUtil.Xh(dateFormat);
            if (cond) {
              target.SetText("DateAttrName", this.columns.ColumnNameAt(index));
              target.SetText("DateAttrFormat", dateFormat);
            }
          }
        }
      }
      // idcolumn falls back to '_id' when only a referenced _id column exists.
      if (idColumnMap != null) {
        target.SetValue("idcolumn", (idColumn != null ? idColumn : "_id"));
        target.SetValue("idcolumnmap", idColumnMap);
      }
      // A count query reads its single value from /json/count/ under r.l()'s alias.
      if (r.l() != null) {
        target.SetText("JSONResponsePath", "/json/count/");
        target.SetText("JSONResponseAttrName", r.l().GetAlias());
      }
    }
    /// <summary>
    /// For selected names containing '[' or '.', splits at whichever comes first into a base column
    /// and a sub-path built by StringUtil.os with '.' and '/'. It then maps the base column's
    /// xpath, or SourcePath plus its name, followed by the sub-path, to the full selected name.
    /// </summary>
    private void AddNestedColumnPaths(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> selectColumns, IValueNode target) {
      for (int index = 0; index < selectColumns.Size(); index++) {
        int bracketIndex = selectColumns.Get(index).GetColumnName().IndexOf('[');
        int dotIndex = selectColumns.Get(index).GetColumnName().IndexOf('.');
        if (bracketIndex < 0 && dotIndex < 0) {
          continue;
        }
        string pathKey = "JSONResponsePath";
        string nameKey = "JSONResponseAttrName";
        string baseName, subPath;
        // A '[' before any '.' splits there, so 'tags[0].name' has base 'tags'; otherwise the
        // split is at the first '.', so 'address.city' has base 'address'.
        if (bracketIndex > 0 && (dotIndex < 0 || bracketIndex < dotIndex)) {
          baseName = selectColumns.Get(index).GetColumnName().Substring(0, bracketIndex);
          subPath = StringUtil.os(selectColumns.Get(index).GetColumnName().Substring(bracketIndex), ".", "/");
        } else {
          baseName = selectColumns.Get(index).GetColumnName().Substring(0, dotIndex);
          subPath = StringUtil.os(selectColumns.Get(index).GetColumnName().Substring(dotIndex), ".", "/");
        }
        int ordinal = ((NamedItemCollection<EvdeFen.Sql.ColumnInfo>)this.columns).IndexOfName(baseName);
        if (!StringUtil.Xh(this.columns.ColumnAt(ordinal).GetExtraInfo("other:xpath"))) {
          if (this.columns.ColumnAt(ordinal).GetExtraInfo("other:xpath").IndexOf('/') == 0) {
            target.SetText(pathKey, this.columns.ColumnAt(ordinal).GetExtraInfo("other:xpath") + subPath);
          } else {
            target.SetText(pathKey, ElasticsearchConnection2.HitsPath + this.columns.ColumnAt(ordinal).GetExtraInfo("other:xpath") + subPath);
          }
          target.SetText(nameKey, selectColumns.Get(index).GetColumnName());
        } else {
          target.SetText(pathKey, ElasticsearchConnection2.SourcePath + this.columns.ColumnNameAt(ordinal) + subPath);
          target.SetText(nameKey, selectColumns.Get(index).GetColumnName());
        }
      }
    }
    /// <summary>
    /// Counts rows only when rowLimit is positive; otherwise every row is pushed. Rows beyond the
    /// limit are dropped. While rowOffset is positive and r.G() is false, each row is dropped,
    /// uncounted and decrements rowOffset. For example, OFFSET 2 and LIMIT 3 skip rows 1 and 2,
    /// push rows 3 to 5, and drop row 6.
    /// </summary>
    public void Register(IValueNode row) {
      bool cond = (rowLimit > 0);
      if (cond) {
        rowsReturned++;
        cond = (rowsReturned <= rowLimit);
        if (!cond)
          return;
        cond = (r.G() || rowOffset <= 0);
        if (!cond) {
          rowOffset--;
          rowsReturned--;
          return;
        }
      }
      base.T.PushResult();
    }
  }
}


namespace SqlFunctions {
/// <summary>
/// Produces schema rows for catalog listing, either one fixed row or one per index.
/// </summary>
internal class IndexCatalogLoader : CommandBase, ITextSource
  {
    public string GetText() { string text = ""; return text; }
    public void Apply(IScriptContext context) {
      o(context);
      // From Version6 a single Elasticsearch schema row is pushed and _Schema is set on the
      // connection.
      double version = StringUtil.sf(d.GetValue("esversion"), ElasticsearchConnection2.DefaultVersion);
      bool cond = (version >= ElasticsearchConnection2.Version6);
      if (cond) {
        IValueNode row = T.GetResultItem();
        row.SetValue("BaseCatalogName", cja.GetCatalogName());
        row.SetValue("BaseSchemaName", "Elasticsearch");
        cja.SetConnectionProperty("_Schema", "Elasticsearch");
        T.PushResult();
      } else {
        // Earlier versions GET _cat/indices?format=json, passing the request through
        // ElasticsearchConnection2.SignAwsRequest before it is sent.
        HttpRequestSettings settings = new HttpRequestSettings(d);
        string url = ElasticsearchConnection2.GetBaseUrl(d) + "_cat/indices?format=json";
        settings.Url(url);
        ElasticsearchConnection2.SignAwsRequest(settings, d, url, "GET", "");
        HttpRequestEngine engine = new HttpRequestEngine(settings);
        string response = null;
        try {
          response = new ChunkHandlerLink().l(engine, "GET");
        } catch (System.Exception ex) {
          throw new LogException("ElasticsearchTablesList", StringUtil.qD(ex));
        } finally {
          engine.ResetState();
        };
        ColumnCollection map = new ColumnCollection();
        // Only each entry's index field is mapped, into the index attribute.
        map.o(@"/json/index", @"index");
        JsonTreeParser parser = new JsonTreeParser(context);
        parser.Prepare(map, "/json", false);
        parser.ParseText(response);
        // Index names starting with '.' are left out unless IncludeLoggingIndices is true.
        bool includeLogging = cja.GetBoolProperty("IncludeLoggingIndices", false);
        ItemEnumerator<IValueNode> items = parser.TakeItems().U();
        try {
          while (items.MoveNext()) {
          IValueNode item = items.Current;
          string indexName = StringUtil.sR(item.GetValue("index"), ".");
          cond = (!includeLogging && indexName.StartsWith("."));
          if (!cond) {
            IValueNode row = T.GetResultItem();
            row.SetValue("BaseCatalogName", cja.GetCatalogName());
            row.SetValue("BaseSchemaName", indexName);
            T.PushResult();
          }
         }
        } finally { if (items !=null ) ((System.IDisposable)items).Dispose(); }
      }
    }
  }
}
