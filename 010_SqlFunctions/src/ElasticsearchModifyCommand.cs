/*
 * Turns SQL INSERT, UPDATE, UPSERT and DELETE statements into Elasticsearch REST requests, and
 * builds the body for the index alias API. For a single-row statement the command posts one JSON
 * document or hands off to a delete operation. When the statement carries a SELECT, rows are read
 * from a query-cache table and written as a newline-delimited _bulk body of action lines and
 * document lines. assembleJson turns column values into JSON paths on a JsonXPathWriter and, as a
 * side effect, writes docid and routing into Parameters, which the bulk loops read and then clear
 * for each row. Responses come back through Register; in batch mode they gather in pendingResults
 * until FlushBatch drops the staged table and writes them to the result-info table.
 */
using EvdeFen;
using EvdeFen.Sql;
using System;
using System.Data.Common;
using System.Windows.Forms;
using System.Drawing;
using System.IO;



namespace SqlFunctions {
  /// <summary>
  /// Apply must run first, since it calls Initialize and fills rowscols, which every later helper
  /// reads. Apply also passes the command itself as the row handler to the send operation, so
  /// Register sees each response row.
  /// </summary>
  internal class ElasticsearchModifyCommand : CommandBase, ITextSource, IRowHandler {

    /// <summary>
    /// Data type code used as the fallback type for columns missing from the schema, as the trigger
    /// for the plain-string retry in addProfileValue, and as the type of the _id result column.
    /// </summary>
    private const int StringDataType = 16;

    /// <summary>
    /// Column metadata of the target table, built in Apply and read by assembleJson, GetFieldtype,
    /// hasFlattenedArray and the bulk delete loop for types, key and read-only flags, references
    /// and extra info.
    /// </summary>
    private ColumnInfoCollection rowscols;
    /// <summary>
    /// When true, a column absent from the table schema aborts the statement; Apply reads it from
    /// the enforcetableschema parameter, defaulting to true.
    /// </summary>
    private Boolean requireschema = true;
    /// <summary>
    /// Result rows collected in batch mode, both from Register for server responses and from
    /// SetBatchItemResult for rows that failed before sending; FlushBatch turns them into the
    /// result table.
    /// </summary>
    protected internal GrowList<IValueNode> pendingResults = new GrowList<IValueNode>();
            /// <summary>
            /// Set only when the statement draws its rows from a SELECT; it routes Register into
            /// pendingResults instead of the live result, and FlushBatch resets it.
            /// </summary>
            internal Boolean batchMode = false;
    public String GetText() {
      String s = "";
      return s;
    }


    /// <summary>
    /// Handles one statement end to end: resolve the target index and type, build the request body,
    /// post it and, for bulk statements, publish per-row results. For a QueryPassthrough connection
    /// the whole query goes to PassthroughQuery before Initialize runs.
    /// </summary>
    public void Apply(IScriptContext script) {
        if (StringUtil.ParseBool(((DataConnection)script.GetContextObject("connection")).GetConnectionProperty("QueryPassthrough"), false)) {
          script.CallOperation(new PassthroughQuery());
        return;
      }
      Initialize(script);

      requireschema = StringUtil.ParseBool(Parameters.GetValue("enforcetableschema"), true);
      
      // With no statement there is no table to resolve, so the command stops here; the message
      // points at the passthrough setting.
      if (Query.GetStatement() == null) {
          throw new LogException("ElasticsearchModify", "Invalid query.  If the query is a Passthrough Query, set the QueryPassthrough connection property to True.");
      }
      
      
            // The table is resolved through the connection's metadata so the column list carries
            // the types, key and read-only flags and extra info (xPath, estype, join settings)
            // that assembleJson relies on.
            SqlStatement stmt = Query.GetStatement();
      SqlTable table = stmt.GetTable();
      //get table info
      TableInfo ti = DataConnectionHelper.ListTableInfo(Connection, table.GetCatalog(), table.GetSchema(), table.GetName(), false, false);
      ColumnInfo[] cols = DataConnectionHelper.ListColumnsOrThrow((IDataConnection)Connection, ti.GetCatalogName(), ti.GetSchemaName(), ti.GetTableName());

      rowscols = new ColumnInfoCollection(cols);

	  SqlCollection<SqlColumn> columns;            

      DataReaderBase tt = null;

      String index;
      String type;
     
      
      

      // On API version 6 and later the index comes from the es_index parameter, then the table's
      // es_index extra info, then the table name, and the type from es_type or empty. Earlier
      // versions map schema to index and table to type, e.g. schema shop and table orders give
      // index shop and type orders unless parameters override them.
      if(ApiVersion >= ElasticsearchConnection2.Version6)
      {
          index = !StringUtil.IsNullOrEmpty(Parameters.GetValue("es_index")) ? Parameters.GetValue("es_index") : StringUtil.DefaultIfEmpty(ti.GetExtraInfo("es_index"), ti.GetTableName());
          type = !StringUtil.IsNullOrEmpty(Parameters.GetValue("es_type")) ? Parameters.GetValue("es_type") : StringUtil.DefaultIfEmpty(ti.GetExtraInfo("es_type"), "");
      }
      else
      {
          index = !StringUtil.IsNullOrEmpty(Parameters.GetValue("es_index")) ? Parameters.GetValue("es_index") : ti.GetSchemaName();
          type = !StringUtil.IsNullOrEmpty(Parameters.GetValue("es_type")) ? Parameters.GetValue("es_type") : ti.GetTableName();
      }

      
            // Wrapping and string processing are set here for the single-row paths; the bulk loops
            // create a fresh writer per row with the same settings.
            JsonXPathWriter builder = new JsonXPathWriter(); 
                        builder.SetWrapValues(true);
      builder.SetStringProcessing(true);
      // INSERT writes documents: with a SELECT source every staged row becomes an index or create
      // action in one _bulk request, otherwise one document is posted.
      if(Query.GetStatementType() == StatementType.INSERT) {

                SqlQueryStatement sqs = Query.GetInsert().GetSelect();
        Parameters.SetValue("esindex", index);
        Parameters.SetValue("estype", type);
        if(sqs != null) {
                                                          // Batch mode must be on before any response arrives
                                                          // so Register collects rows instead of pushing them
                                                          // to the result.
                                                          batchMode = true;
          SqlTextBuilder sb = new SqlTextBuilder();
          //select was passed - get rows
          try {
            Boolean quoted = !StringUtil.IsNullOrEmpty(Parameters.GetValue("")) || !StringUtil.IsNullOrEmpty(Parameters.GetValue(""));
                      // The source rows are opened from the query cache by the SELECT's table
                      // name; FlushBatch drops that table once results are written.
                      tt = Connection.GetQueryCache().OpenReader(new SqlTable(sqs.GetTableName()));
            ColumnMapping row = new ColumnMapping(tt, Query.GetInsert().GetColumns(), Query.GetInsert().GetColumns(), Query.GetInsert().GetTable(), (IDataConnection)Connection);
            while (tt.Read()) {
              columns = new SqlCollection<SqlColumn>();
              String[] columnNames = quoted ? StringUtil.StripQuotes(tt.GetColumnNames()) : tt.GetColumnNames();
								int columnIdx = 0;
							while (columnIdx < columnNames.Length) {
								String columnName = columnNames[columnIdx];
                                // Each cell is read as a string and typed from the target schema;
                                // names not in the schema stay STRING.
                                SqlValueType type2 = SqlValueType.STRING;
                if(rowscols.ContainsName(columnName)) {
                  type2 = DataConnectionHelper.ToSqlValueType(rowscols.DataTypeByName(columnName));
                }
                SqlGeneralColumn column = new SqlGeneralColumn(columnName, new SqlValueExpression(columnName, new SqlValue(type2, tt.GetStringAt(tt.GetOrdinal(columnName)))));
                columns.Add(column);
										columnIdx++;
						}

              // A new writer per row with pretty printing off keeps each document on one line, as
              // the newline-delimited bulk body requires.
              builder = new JsonXPathWriter();
              builder.SetWrapValues(true);
              builder.SetStringProcessing(true);
              builder.SetPrettyPrint(false);
              // A row whose JSON cannot be built is recorded with status 999 and skipped, so one
              // bad row does not abort the rest of the batch.
              try {
                assembleJson(Parameters, builder, columns, ti);
              } catch (Exception e) {
                SetBatchItemResult(StringUtil.DefaultIfEmpty(Parameters.GetValue("docid"), ""), "999", "Error Building Request: " + StringUtil.GetMessage(e));
								continue;
              }

              // assembleJson has left docid and routing in Parameters for this row. With a docid
              // the action is create, otherwise index. For docid 7 and routing r the action line
              // is { "create": { "_id": "7", "_routing": "r"} }; without docid it is { "index": {
              // "_routing": "r"} }.
              if (!StringUtil.IsNullOrEmpty(Parameters.GetValue("docid"))) {
                sb.Append("{ \"create\": { ");
                sb.Append("\"_id\": \"").Append(EscapeJson(Parameters.GetValue("docid"))).Append("\"");
              } else {
                sb.Append("{ \"index\": { ");
              }
              if (!StringUtil.IsNullOrEmpty(Parameters.GetValue("routing"))) {
                if (!StringUtil.IsNullOrEmpty(Parameters.GetValue("docid"))) 
                  sb.Append(", ");
                sb.Append("\"_routing\": \"").Append(EscapeJson(Parameters.GetValue("routing"))).Append("\"");
              }
              sb.Append("} }").Append("\r\n");
              sb.Append(builder.ToString()).Append("\r\n"); 
              
              // Clearing these keeps one row's id or routing from being reused by a later row that
              // does not set them.
              Parameters.SetValue("docid", null);
                            Parameters.SetValue("routing", null);
            }

            // A staged table with no columns ends the statement here by setting a connection
            // property, without sending a request or flushing the batch.
            if (tt.GetFieldCount() == 0) {
              Connection.SetIntProperty("No results were obtained from the temp table to perform the Bulk Insert.", 1);
              return;
            }
          }
          catch (Exception e) {                            
            // Any failure while reading or building the batch is rethrown with only its message.
            throw new LogException("", e.Message);
          }

          // From version 7 the bulk request is sent without a type.
          if(ApiVersion >= ElasticsearchConnection2.Version7)
          {
              Parameters.SetValue("estype", "");
          }

          Parameters.SetValue("apicommand", "_bulk");
          Parameters.SetValue("postdata", sb.ToString());
          
          // Insert rows may use either the index or the create action, so the item path gets *
          // rather than one action name.
          assembleAPICommand(Parameters, "*");
        } else {
          //regular old values were passed
          assembleJson(Parameters, builder, Query.GetInsert().GetColumns(), ti);
                    // For a single document, routing travels as a URL query parameter instead of
                    // in a bulk action line.
                    if (!StringUtil.IsNullOrEmpty(Parameters.GetValue("routing"))) {
            Parameters.SetText("QueryParamName", "routing");
            Parameters.SetText("QueryParamValue", Parameters.GetValue("routing"));
          }	
                      // A known id selects the _create endpoint; without one no apicommand is set
                      // here.
                      if (!StringUtil.IsNullOrEmpty(Parameters.GetValue("docid"))) {
            Parameters.SetValue("apicommand", "_create");
          }

          String body = builder.ToString();
          // An insert whose values were all null or skipped leaves the writer empty, so an empty
          // object is posted instead.
          Parameters.SetValue("postdata", StringUtil.IsNullOrEmpty(body) ? "{}" : body);
          
        }
        Parameters.SetValue("httpmethod", "POST");
        // The send operation reports each response row to Register; FlushBatch then does nothing
        // for a single-row insert because sqs is null.
        ScriptContext.CallWithCallback(new ElasticsearchSendData(), Parameters, this);
        FlushBatch(sqs);
      } else if(Query.GetStatementType() == StatementType.UPDATE || Query.GetStatementType() == StatementType.UPSERT) {
                SqlQueryStatement sqs = Query.GetStatementType() == StatementType.UPSERT ? Query.GetUpsert().GetSelect() : Query.GetUpdate().GetSelect();
        Parameters.SetValue("esindex", index);
        Parameters.SetValue("estype", type);
                if(sqs != null) {
                              batchMode = true;
          SqlTextBuilder sb = new SqlTextBuilder();
          //select was passed - get rows
          try {				
            Boolean quoted = !StringUtil.IsNullOrEmpty(Parameters.GetValue("")) || !StringUtil.IsNullOrEmpty(Parameters.GetValue(""));
            tt = Connection.GetQueryCache().OpenReader(new SqlTable(sqs.GetTableName()));

            ColumnMapping row;
            if(Query.GetStatementType() == StatementType.UPDATE) {
              row = new ColumnMapping(tt, Query.GetUpdate().GetColumns(), Query.GetUpdate().GetColumns(), Query.GetUpdate().GetTable(), (IDataConnection)Connection);
            } else {
              row = new ColumnMapping(tt, Query.GetUpsert().GetColumns(), Query.GetUpsert().GetColumns(), Query.GetUpsert().GetTable(), (IDataConnection)Connection);
            }
            
            // Rows are turned into typed columns exactly as in the insert loop.
            while (tt.Read()) {
              columns = new SqlCollection<SqlColumn>();
              String[] columnNames = quoted ? StringUtil.StripQuotes(tt.GetColumnNames()) : tt.GetColumnNames();
								int columnIdx = 0;
							while (columnIdx < columnNames.Length) {
								String columnName = columnNames[columnIdx];
                SqlValueType type2 = SqlValueType.STRING;
                if(rowscols.ContainsName(columnName)) {
                  type2 = DataConnectionHelper.ToSqlValueType(rowscols.DataTypeByName(columnName));
                }
                SqlGeneralColumn column = new SqlGeneralColumn(columnName, new SqlValueExpression(columnName, new SqlValue(type2, tt.GetStringAt(tt.GetOrdinal(columnName)))));
                columns.Add(column);
										columnIdx++;
						}

              builder = new JsonXPathWriter();
              builder.SetWrapValues(true);
              builder.SetStringProcessing(true);
              builder.SetPrettyPrint(false);
              try {
                assembleJson(Parameters, builder, columns, ti);
              } catch (Exception e) {
                SetBatchItemResult(StringUtil.DefaultIfEmpty(Parameters.GetValue("docid"), ""), "999", "Error Building Request: " + StringUtil.GetMessage(e));
                continue;
              }

              // Every row uses the update action; without a docid the action line has no _id, e.g.
              // { "update": { "_routing": "r"} }.
              sb.Append("{ \"update\": { ");
              if (!StringUtil.IsNullOrEmpty(Parameters.GetValue("docid"))) {
                sb.Append("\"_id\": \"").Append(EscapeJson(Parameters.GetValue("docid"))).Append("\"");
              }
              if (!StringUtil.IsNullOrEmpty(Parameters.GetValue("routing"))) {
                if (!StringUtil.IsNullOrEmpty(Parameters.GetValue("docid"))) 
                  sb.Append(", ");
                sb.Append("\"_routing\": \"").Append(EscapeJson(Parameters.GetValue("routing"))).Append("\"");
              }
              sb.Append("} }").Append("\r\n");

              sb.Append(builder.ToString()).Append("\r\n");
              Parameters.SetValue("docid", null);
              Parameters.SetValue("routing", null);
            }

            if (tt.GetFieldCount() == 0) {
              Connection.SetIntProperty("No results were obtained from the temp table to perform the Bulk Update.", 1);
              return;
            }
          }
          catch (Exception e) {
            throw new LogException("", e.Message);
          }

          if(ApiVersion >= ElasticsearchConnection2.Version7)
          {
              Parameters.SetValue("estype", "");
          }

          Parameters.SetValue("apicommand", "_bulk");
          Parameters.SetValue("postdata", sb.ToString());
          assembleAPICommand(Parameters, "update");
        } else {
          // Without a SELECT, the statement's criteria are turned into request parameters against
          // rowscols before the body is built.
          QueryBuilder.AssembleCriteria(Parameters, Query.GetStatementType() == StatementType.UPSERT ? Query.GetUpsert().GetCriteria() : Query.GetUpdate().GetCriteria(), rowscols);
          assembleJson(Parameters, builder, Query.GetStatementType() == StatementType.UPSERT ? Query.GetUpsert().GetColumns() : Query.GetUpdate().GetColumns(), ti);
          if (!StringUtil.IsNullOrEmpty(Parameters.GetValue("routing"))) {
            Parameters.SetText("QueryParamName", "routing");
            Parameters.SetText("QueryParamValue", Parameters.GetValue("routing"));
          }
          Parameters.SetValue("apicommand", "_update");
          Parameters.SetValue("postdata", builder.ToString());
        }
        Parameters.SetValue("httpmethod", "POST");
        ScriptContext.CallWithCallback(new ElasticsearchSendData(), Parameters, this);
        FlushBatch(sqs);
        
      } else if(Query.GetStatementType() == StatementType.DELETE) { //BEGIN DELETE
        Parameters.SetValue("esindex", index);
        Parameters.SetValue("estype", type);
                SqlQueryStatement sqs = Query.GetDelete().GetSelect();
                if(sqs != null) {
                              batchMode = true;
          SqlTextBuilder sb = new SqlTextBuilder();
          //select was passed - get rows
          try {				
            Boolean quoted = !StringUtil.IsNullOrEmpty(Parameters.GetValue("")) || !StringUtil.IsNullOrEmpty(Parameters.GetValue(""));
            tt = Connection.GetQueryCache().OpenReader(new SqlTable(sqs.GetTableName()));
            ColumnMapping row = new ColumnMapping(tt, Query.GetDelete().GetSelect().GetColumns(), Query.GetDelete().GetColumns(), Query.GetDelete().GetTable(), (IDataConnection)Connection);

            while (tt.Read()) {
              // The flag becomes true once a field has been written, and from then on a comma
              // precedes the next field. A row with _id a and a parent reference p yields {
              // "delete": { "_id": "a", "_routing": "p"} }.
              Boolean first = false;
              columns = new SqlCollection<SqlColumn>();
              sb.Append("{ \"delete\": { ");
              String[] columnNames = quoted ? StringUtil.StripQuotes(tt.GetColumnNames()) : tt.GetColumnNames();
                            int columnIdx = 0;
                            while (columnIdx < columnNames.Length) {

                                String columnName = columnNames[columnIdx];
                                // The _id match ignores case; any other column counts only as
                                // routing, and only on version 6 or later when it is a reference
                                // column and the table has es_joinfield set.
                                if (columnName.ToLower().Equals("_id")) {
								    if(first) sb.Append(", ");
								    sb.Append("\"_id\": \"").Append(EscapeJson(tt.GetStringAt(tt.GetOrdinal(columnName)))).Append("\"");
								    first = true;
                                } else if ((ApiVersion >= ElasticsearchConnection2.Version6 && !StringUtil.IsNullOrEmpty(rowscols.ReferenceByName(columnName))) && ti != null
                                && !StringUtil.IsNullOrEmpty(ti.GetExtraInfo("es_joinfield")))
                                {
                                    if (first) sb.Append(", ");
                                    sb.Append("\"_routing\": \"").Append(EscapeJson(tt.GetStringAt(tt.GetOrdinal(columnName)))).Append("\"");
                                    first = true;
                                }
													columnIdx++;
									}
              sb.Append("} }").Append("\r\n");
              
              Parameters.SetValue("docid", null);
              Parameters.SetValue("routing", null);
            }

            // As with insert, a column-less staged table ends the statement without a request.
            if (tt.GetFieldCount() == 0) {
              Connection.SetIntProperty("No results were obtained from the temp table to perform the Bulk Delete.", 1);
              return;
            }
          }
          catch (Exception e) {
            throw new LogException("", e.Message);
          }

          if(ApiVersion >= ElasticsearchConnection2.Version7)
          {
              Parameters.SetValue("estype", "");
          }

          Parameters.SetValue("apicommand", "_bulk");
          Parameters.SetValue("httpmethod", "POST");
          Parameters.SetValue("postdata", sb.ToString());
          assembleAPICommand(Parameters, "delete");
          // The bulk delete is sent inside this branch; the single-row delete below goes through
          // ElasticsearchDeleteOperation with no row handler, so Register is not called for it.
          ScriptContext.CallWithCallback(new ElasticsearchSendData(), Parameters, this);
        } else {
          QueryBuilder.AssembleCriteria(Parameters, Query.GetDelete().GetCriteria(), rowscols);
          if (!StringUtil.IsNullOrEmpty(Parameters.GetValue("routing"))) {
            Parameters.SetText("QueryParamName", "routing");
            Parameters.SetText("QueryParamValue", Parameters.GetValue("routing"));
          }	
          ScriptContext.CallWithCallback(new ElasticsearchDeleteOperation(), Parameters, null);
        }
        // FlushBatch does nothing for the single-row delete because sqs is null.
        FlushBatch(sqs);
      } else {
        throw new MessageException("Only SELECT queries are supported.");
      }
    }

    /// <summary>
    /// Writes one row of columns into the writer as JSON paths and, through inputs, sets docid from
    /// the key column and routing from a join reference column. Paths start at /json/ for insert
    /// and /json/doc/ for update and upsert.
    /// </summary>
    private void assembleJson(IValueNode inputs, JsonXPathWriter profile, SqlCollection<SqlColumn> values, TableInfo ti) {
      String isScriptable = "/json/";
      if(Query.GetStatementType() == StatementType.UPDATE || Query.GetStatementType() == StatementType.UPSERT) {
        isScriptable = "/json/doc/";
        // With flattenarrays above zero and a flattened-array column in the table, the stored
        // _source is fetched and written first, and the row's columns are written over it.
        if(StringUtil.ParseInt(Parameters.GetValue("flattenarrays"), 0) > 0  && hasFlattenedArray()) {
          // An upsert with no docid yet takes it from the first key column among the values, so
          // getOriginalRecord has an id in the parameters it copies.
          if(Query.GetStatementType() == StatementType.UPSERT && StringUtil.IsNullOrEmpty(Parameters.GetValue("docid"))) {
            for(int i = 0; i < values.Size(); i++) {
              if(rowscols.ContainsName(values.Get(i).GetColumnName()) && rowscols.IsKeyByName(values.Get(i).GetColumnName())) {
                try {
                  inputs.SetValue("docid", values.Get(i).EvaluateValue().GetValueAsString(null));
                } catch(Exception ex) {
                  throw new LogException("ElasticsearchModify", ExceptionFormatter.GetMessage(ex));
                }
                break;
              }
            }
          }

          String update = getOriginalRecord(inputs, values);
          if(update != null) { //use dynamic getrecord vs  rowscols array because some fields might have been left out in update
            profile.AddPath(isScriptable, update);
          } else {
            // An upsert that finds no original record goes on and builds the document from the row
            // alone; an update fails.
            if(Query.GetStatementType() == StatementType.UPDATE) {
              throw new LogException("ElasticsearchModify", "Unable to retrieve original record to perform the update.");
            }
          }
        }

        if(Query.GetStatementType() == StatementType.UPSERT) {
          // doc_as_upsert is written as a JSON boolean, telling the server to create the document
          // from doc when it is missing.
          profile.AddPathWithOptions("/json/doc_as_upsert", "true", JsonNodeBase<JsonNode>.BooleanValueKind);
        }
      }

      // For each column add it under the <columnname> element
      for(int i = 0; i < values.Size(); i++) {
        SqlColumn col = values.Get(i);
        String colName = col.GetColumnName();
        
        // Defaults apply to columns the schema does not know: string type and index -1, which
        // sends them down the unknown-column branch below.
        int colType = StringDataType;
        int colIndex = -1;
        try {
          colIndex = ((NamedItemCollection<ColumnInfo>)rowscols).IndexOfName(colName);
          colType = rowscols.DataTypeAt(colIndex);
        } catch (LogException) {
          if(requireschema) {
            throw new LogException("ElasticsearchModify", colName + " is not a valid column. If you want to create/insert a new column, set 'EnforceTableSchema' to 'False'.");
          }
        }
 
        String value = null;
        try {
          SqlValue sv = col.EvaluateValue();
          
          // NULL values stay null. For data types 6, 5 and 17 the text is passed through
          // ElasticQueryBuilder.Enclose with the column's server format extra info.
          if(sv.GetValueType() != SqlValueType.NULL) {
            value = sv.GetValueAsString(null);
          
            if(colType == 6 || colType == 5 || colType == 17) {
              value = ElasticQueryBuilder.Enclose(value, StringUtil.DefaultIfEmpty(rowscols.GetExtraInfo3(colIndex, "other:serverformat"), ""));
            }
          }

          // Non-empty values for geo_point and geo_shape fields are replaced by null.
          if(colIndex >= 0) {
            String colType2 = rowscols.GetExtraInfo3(colIndex, "estype");
            if(!StringUtil.IsNullOrEmpty(value)) {
              if(StringUtil.AreEqual("geo_point", colType2) || StringUtil.AreEqual("geo_shape", colType2)) {
                value = null;
              }
            }
          } 
        } catch (Exception e) {
          throw new LogException("ElasticsearchModify", ExceptionFormatter.GetMessage(e));
        }

        // An insert omits null fields entirely, while update and upsert write them as JSON null.
        if(Query.GetStatementType() == StatementType.INSERT && value == null) {
          continue;
        }
        
        
        // Columns outside the schema get their JSON kind from the value: null, the parameter's
        // data type when the value came from a value expression, or raw JSON when a string starts
        // with [ or {.
        if(colIndex < 0)  {
          int percolColType = JsonNodeBase<JsonNode>.StringValueKind;
          if(value == null) {
            percolColType = JsonNodeBase<JsonNode>.NullValueKind;
          } else if(col.GetValueExpr() is SqlValueExpression) {
            percolColType = DataConnectionHelper.MapColumnKind(((SqlValueExpression)col.GetValueExpr()).GetParameterDataType(), JsonNodeBase<JsonNode>.StringValueKind);
          }
          
          if(percolColType == JsonNodeBase<JsonNode>.StringValueKind && (value.StartsWith("[") || value.StartsWith("{"))) {
            percolColType = JsonNodeBase<JsonNode>.DefaultValueKind;
          }
          // A dotted name becomes a nested path and all-digit parts become array indexes, e.g.
          // a.0.b gives a[0]/b under the root path. A name starting with a dot is not split.
          if(colName.IndexOf('.') > 0) {
            String[] colSplitName = StringUtil.Split(colName, ".");
            String escapedColName = "";
            int k;
            for(k=0;k<colSplitName.Length;k++) {
              if(StringUtil.IsAllDigits(colSplitName[k])) {
                escapedColName += "[" + colSplitName[k] + "]";
              } else {
                if(escapedColName.Length > 0) escapedColName += "/";
                escapedColName += colSplitName[k];
              }
            }            
            addProfileValue(profile ,inputs, colIndex, colName, colType, isScriptable + escapedColName, value, percolColType);
          } else {
            addProfileValue(profile ,inputs, colIndex, colName, colType, isScriptable + colName, value, percolColType);
          }
        } else {      
          // The key column supplies the document id and is not written into the body; read-only
          // columns are skipped.
          if(rowscols.IsKeyAt(colIndex)) {
            inputs.SetValue("docid", value);
          } else if(!rowscols.IsReadonlyAt(colIndex)) {
            // The field path comes from the column's xPath extra info, falling back to the name; a
            // leading _source/ is cut off, e.g. _source/name becomes name.
            String fieldname = StringUtil.DefaultIfEmpty(rowscols.GetExtraInfo3(colIndex, "other:xPath"), colName);
            if(fieldname.StartsWith("_source/"))
	              fieldname = StringUtil2.Substring(fieldname, 8);
            addProfileValue(profile ,inputs, colIndex, colName, colType, isScriptable + fieldname, value, GetFieldtype(colIndex, value));
           
            // A reference column on a join table, from version 6, also supplies the routing value
            // used by the request.
            if(ApiVersion >= ElasticsearchConnection2.Version6 && !StringUtil.IsNullOrEmpty(rowscols.ReferenceAt(colIndex))
              && ti != null && !StringUtil.IsNullOrEmpty(ti.GetExtraInfo("es_joinfield")))
            {
                inputs.SetValue("routing", value);
            }
          } 
        }
      }

      if(ti != null && !StringUtil.IsNullOrEmpty(ti.GetExtraInfo("es_joinfield")))
      {
          //Add relation name for joined doctypes
          profile.AddPathWithOptions(isScriptable + ti.GetExtraInfo("es_joinfield") + "/name", ti.GetExtraInfo("es_joinrelation"), JsonNodeBase<JsonNode>.StringValueKind);
      }
    }

    /// <summary>
    /// Adds one path, retrying once on a client error: a raw-JSON value for a string column is
    /// written again as a plain string with wrapping off, and the earlier wrap setting is restored
    /// in finally. Any other failure, or a failed retry, is rethrown with the docid, column and
    /// value.
    /// </summary>
    private void addProfileValue(JsonXPathWriter p, IValueNode b, int col, String colName, int colType, String xpath, String value, int percolType) {
      try {
        p.AddPathWithOptions(xpath, value, percolType);
      } catch (ClientException ipwe) {
        if(percolType == JsonNodeBase<JsonNode>.DefaultValueKind && colType == StringDataType) {
          Boolean isNumeric = p.GetWrapValues();
          try {
            p.SetWrapValues(false);
            p.AddPathWithOptions(xpath, value, JsonNodeBase<JsonNode>.StringValueKind);
          } catch (ClientException e) {
            throw new LogException("IPWorksException", StringUtil.GetMessage(e) + " - _id: " + StringUtil.DefaultIfEmpty(b.GetValue("docid"), "[null]") + "; Column: " + colName + "; Value: " + value);
          } finally {
              p.SetWrapValues(isNumeric);
          }
        } else {
          throw new LogException("IPWorksException", StringUtil.GetMessage(ipwe) + " - _id: " + StringUtil.DefaultIfEmpty(b.GetValue("docid"), "[null]") + "; Column: " + colName + "; Value: " + value);
        }
      }
    }

    /// <summary>
    /// Returns true as soon as any column's other:flattenedarray extra info parses as true; an
    /// empty column list gives false.
    /// </summary>
    private Boolean hasFlattenedArray() {
      for(int ii = 0; ii < rowscols.Count(); ii++) {
        if(StringUtil.ParseBool(rowscols.GetExtraInfo3(ii, "other:flattenedarray"), false)) {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Fetches the stored document using a copy of the current parameters, asking for its _source
    /// to come back as one attribute named updatesource. Any exception and any result count other
    /// than exactly one give null, which assembleJson treats as not found.
    /// </summary>
    private String getOriginalRecord(IValueNode a, SqlCollection<SqlColumn> columns) {
      IValueNode parameters = ScriptContext.CreateItem();
      StringUtil.MergeProfiles(a, parameters, false);
            parameters.SetText("JSONResponseAggPath", "/json/_source/");
      parameters.SetText("JSONResponseAggAttrName", "updatesource");

            IValueNode[] retval = null;
      try {
        retval = ScriptContext.GetItems(new ElasticsearchReceiveData(), parameters);
      } catch (Exception) {
      }

      if(retval != null && retval.Length == 1) {
        return retval[0].GetValue("updatesource");
      }

      return null;
    }

    /// <summary>
    /// Picks the JSON kind for a schema column: null for a null value, raw JSON when the trimmed
    /// value starts with [ or {, otherwise the kind mapped from the column's data type with string
    /// as the fallback.
    /// </summary>
    private int GetFieldtype(int wIndex, String value) {
      if (value == null) {
        return JsonNodeBase<JsonNode>.NullValueKind;
      } 
            if(value.Trim().IndexOf('[') == 0 || value.Trim().IndexOf('{') == 0) {
        return JsonNodeBase<JsonNode>.DefaultValueKind;
      }
      return DataConnectionHelper.MapColumnKind(rowscols.DataTypeAt(wIndex), JsonNodeBase<JsonNode>.StringValueKind);
    }
	
  /// <summary>
  /// Tells the send operation that each bulk response item lies under /json/items/ plus opertype
  /// and which fields to read from it: _id, status, error reason and error type, each path set just
  /// before the attribute name it goes with.
  /// </summary>
  private void assembleAPICommand(IValueNode params_Inner, String opertype) {
    //Dynamic JSON - need to tell client where JSON attributes can be found
        params_Inner.SetValue("RepeatElement", "/json/items/" + opertype);
    params_Inner.SetText("JSONResponsePath", "/json/items/" + opertype + "/_id");
    params_Inner.SetText("JSONResponseAttrName", "_id");
    params_Inner.SetText("JSONResponsePath", "/json/items/" + opertype + "/status");
    params_Inner.SetText("JSONResponseAttrName", "status");
    params_Inner.SetText("JSONResponsePath", "/json/items/" + opertype + "/error/reason");
    params_Inner.SetText("JSONResponseAttrName", "errorreason");
        params_Inner.SetText("JSONResponsePath", "/json/items/" + opertype + "/error/type");
    params_Inner.SetText("JSONResponseAttrName", "errortype");
  }

  /// <summary>
  /// Records a row that failed before sending, so it still shows up in the batch results next to
  /// the server responses.
  /// </summary>
  private void SetBatchItemResult(String id, String status, String errorreason) {
    IValueNode setToBatch = ScriptContext.CreateItem();
    setToBatch.SetValue("_id", id);
    setToBatch.SetValue("status", status);
    setToBatch.SetValue("errorReason", errorreason);
    pendingResults.Add(setToBatch);
  }

  private static String EscapeJson(String s) {
    if (s == null) return s;
    System.Text.StringBuilder escaped = new System.Text.StringBuilder(s.Length);
    foreach (char c in s) {
      if (c == '"' || c == '\\') escaped.Append('\\').Append(c);
      else if (c < ' ') escaped.Append("\\u").Append(((int)c).ToString("x4"));
      else escaped.Append(c);
    }
    return escaped.ToString();
  }

    /// <summary>
    /// Ends a batch statement by dropping the staged table and writing pendingResults to the result
    /// table. A null stmt means single-row mode and does nothing. In batch mode an empty
    /// pendingResults is an error, and batchMode is reset even when writing fails.
    /// </summary>
    protected internal void FlushBatch(SqlQueryStatement stmt) {
    if (stmt == null) return;
    if (this.batchMode == true) {
          if (pendingResults.GetCount() == 0) {
            throw new MessageException("Unable to process the batch operation!");
          }
          try {
                    Connection.GetQueryCache().DropTable(stmt.GetTableName());
                    setBatchResults(pendingResults);    
          } catch (Exception ex) {
            throw new LogException("", ex.Message);
          }
          finally
          {
              this.batchMode = false;
          }
          
        }
    }

  /// <summary>
  /// Replaces the result-info table with one row per pending result. Success is True only when
  /// status starts with 2, so 201 gives True while 409 or 999 give False. An unsuccessful row with
  /// no error type uses its error reason instead; a successful one leaves it null. Each row holds
  /// success, status, error type, error reason, 1 or 0, then the id.
  /// </summary>
  private void setBatchResults(GrowList<IValueNode> actions) {
    try {
      ColumnInfo[] resultSetColumns = { new ColumnInfo("_id", StringDataType, 255) };
      Connection.GetQueryCache().DropTable("LastResultInfo");
      Connection.GetQueryCache().RecreateResultsTable(resultSetColumns);
      foreach(IValueNode r in actions) {        
        String id = r.GetValue("_id");
        String status = StringUtil.DefaultIfEmpty(r.GetValue("status"), "");
        String success = status.StartsWith("2") ? "True" : "False";
        String errorreason = StringUtil.DefaultIfEmpty(r.GetIndexedValue("errorreason", 0), "");
        String errortype = StringUtil.DefaultIfEmpty(r.GetIndexedValue("errortype", 0), StringUtil.ParseBool(success, false) ? null : errorreason);
        ValueList cols = new ValueList();
        cols.Add(success); 
        cols.Add(status);
        cols.Add(errortype); //ErrorType
        cols.Add(errorreason); //ErrorMessage
        if(StringUtil2.EqualsIgnoreCase(success, "true"))
        {
            cols.Add("1");
        } else {
            cols.Add("0");
        }
        cols.Add(id);
        Connection.GetQueryCache().ReplaceRows(BulkRowsManager.ResultInfoTable, cols);
      }
    } catch(Exception e) {
      throw new LogException("", e.Message);
    }
  }

  /// <summary>
  /// Receives each response row from the send operation. In batch mode a copy keeping its
  /// record-data flag is queued for FlushBatch; otherwise one affected row is reported and pushed,
  /// then the row's fields are merged into the result item and pushed as a second result.
  /// </summary>
  public void Register(IValueNode row) {
    if(batchMode) {
      IValueNode nextrow = ScriptContext.CreateItem();
      nextrow.SetFlag(row.HasRecordData());
      StringUtil.MergeProfiles(row, nextrow, true);
      pendingResults.Add(nextrow);
    } else {
      ScriptContext.GetResultItem().SetValue("@affectedrows", "1");
      ScriptContext.PushResult();
      StringUtil.MergeProfiles(row, ScriptContext.GetResultItem(), false);
      ScriptContext.PushResult();
    }        
  }
    }
  
  /// <summary>
  /// Builds and posts one _aliases request from parallel semicolon-separated parameters, where the
  /// i-th action pairs with the i-th index and the optional alias, filter and routing entries.
  /// </summary>
  internal class ModifyIndexAliasesCommand: CommandBase, ITextSource, IRowHandler {
    
    public void Apply(IScriptContext script) {
      Initialize(script);
      //Action INDEX FILTER          
      String[] actions = StringUtil.Split(Parameters.GetValue("action"), ";");
      String[] indices = StringUtil.Split(Parameters.GetValue("index"), ";");
      String[] aliases = StringUtil.Split(Parameters.GetValue("alias"), ";");
      String[] filters = StringUtil.Split(Parameters.GetValue("filter"), ";");
      String[] routings = StringUtil.Split(Parameters.GetValue("routing"), ";");
      String[] search_routings = StringUtil.Split(Parameters.GetValue("searchrouting"), ";");
      String[] index_routings = StringUtil.Split(Parameters.GetValue("indexrouting"), ";");
      // Action and index counts must match; the optional lists may be shorter, and their missing
      // or empty entries are left out.
      if(actions.Length != indices.Length) {
        throw new LogException("ModifyIndexAliases", "You must specify the same number of Action parameters and Index parameters.");
      }
      
      //Perform Validations
      Boolean result = Connection.HasProviderPermission(OperationFlags.UpdateFlag);
      // The connection must allow updates before any request is built.
      if(!result) {
        throw ErrorFactory.Create( "Update operation", "The provider does not allow the \"{0}\" operation.", new Object[] { "Update operation" });
      }

      
      JsonXPathWriter j = new JsonXPathWriter();

      for(int i=0; i<actions.Length; ++i) {
        String action = actions[i]; 
        if(StringUtil.IsNullOrEmpty(action)) {
          throw new LogException("ModifyIndexAliases", "The Action parameter at index" + i + " cannot be null or empty.");
        }
        // Each entry lands at actions[i]/action/, e.g. action add;remove with index a;b and alias
        // x gives actions[0]/add with index a and alias x, and actions[1]/remove with index b
        // only.
        String profilepath = "/json/actions[" + i + "]/" + action + "/";
        if(i >= indices.Length || StringUtil.IsNullOrEmpty(indices[i])) {
          throw new LogException("ModifyIndexAliases", "The Index parameter at index" + i + " cannot be null or empty.");

        }
        j.AddPathWithOptions(profilepath + "index", indices[i], JsonNodeBase<JsonNode>.StringValueKind);

        if(aliases != null && i < aliases.Length && !StringUtil.IsNullOrEmpty(aliases[i])) {
          j.AddPathWithOptions(profilepath + "alias", aliases[i], JsonNodeBase<JsonNode>.StringValueKind);  
        }

        if(filters != null && i < filters.Length && !StringUtil.IsNullOrEmpty(filters[i])) {
          // A filter is written as raw JSON instead of a quoted string.
          j.AddPathWithOptions(profilepath + "filter", filters[i], JsonNodeBase<JsonNode>.DefaultValueKind);  
        }

        if(routings != null && i < routings.Length && !StringUtil.IsNullOrEmpty(routings[i])) {
          j.AddPathWithOptions(profilepath + "routing", routings[i], JsonNodeBase<JsonNode>.StringValueKind);  
        }
        if(search_routings != null && i < search_routings.Length && !StringUtil.IsNullOrEmpty(search_routings[i])) {
          j.AddPathWithOptions(profilepath + "search_routing", search_routings[i], JsonNodeBase<JsonNode>.StringValueKind);  
        }
        if(index_routings != null && i < index_routings.Length && !StringUtil.IsNullOrEmpty(index_routings[i])) {
          j.AddPathWithOptions(profilepath + "index_routing", index_routings[i], JsonNodeBase<JsonNode>.StringValueKind);  
        }


      }

      Parameters.SetValue("httpmethod", "POST");
      Parameters.SetValue("apicommand", "_aliases");
      Parameters.SetValue("postdata", j.ToString());

      // Only the acknowledged flag is read from the response, as Success.
      Parameters.SetText("JSONResponsePath", "/json/acknowledged");
      Parameters.SetText("JSONResponseAttrName", "Success");
      ScriptContext.CallWithCallback(new ElasticsearchSendData(), Parameters, this);
    }

    public String GetText() {      
			SqlTextBuilder sbOutput=new SqlTextBuilder();
			return(sbOutput.ToString());
		}

    /// <summary>
    /// Response rows are ignored by this handler.
    /// </summary>
    public void Register(IValueNode row) {}

  }
}
