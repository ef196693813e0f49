/*
 * Runs a SQL query described by script input and writes its result into the script context,
 * possibly as one page of a paged result. Apply gets a parser either from the input's "query"
 * value through ParseQuery or from context objects, then executes it through the context's data
 * access. It registers itself as next-page watcher on the result set and then calls WriteRows.
 * OnPageEnd stores the page token that WriteRows places in the extra rows@next column.
 * isContinuation is set when a rows@next page is requested and makes WriteRows skip the schema
 * rows.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
	#region Class Definition

	internal sealed class NextPageReader : ITextSource, INextPageWatcher {
		#region Private Instance Fields
		private String nextPageToken;
		#endregion

		#region Public Instance Members
		public String GetText() {
			return ("");
		}

		public void Apply(IScriptContext rp) {
			IValueNode input=rp.GetOutputItem();
			QueryParameterCollection parameters=new QueryParameterCollection();
			SqlParser p=ParseQuery(input,parameters);
			SQLQuery query;
			string nextpage;
			TypedHashtable<string,Object> settings;
			String name;
			Object value;
			int count;
			String[] values;
			int index;
			IDataAccess dataAccess;
			IDataStatement stmt;
			IResultSet rs;
			IDataAccess next;
			Exception closeError;
			// Non-string values in WriteRows are formatted with the connection's result type map
			// when the context holds a DataConnection; otherwise DataValueConverter.Instance
			// stays.
			if (rp.GetContextObject("connection") is DataConnection) {
				converter=((DataConnection)rp.GetContextObject("connection")).GetResultTypeMap();
			}
			// With no parser from the input, the parser, parameters and query id come from the
			// context, and every input name is copied into the query settings.
			if (p == null) {
				p=(SqlParser)rp.GetContextObject("query");
				if (p == null) {
					return;
				}
				parameters=(QueryParameterCollection)rp.GetContextObject("parameters");
				name = (string)rp.GetContextObject("queryid");
				query=new SQLQuery(p, p.GetStatement() == null ? 4 : 1, name);
				settings=new TypedHashtable<string,Object>();
				query.SetSettings(settings);
				String[] names=input.GetNames();
				for (int i=0;i<names.Length;i++) {
					name=names[i];
					count=input.GetValueCount(name);
					// A name with several values is stored as a string array of all of them; a
					// single value is stored as a plain string.
					if (count>1) {
						values=new String[count];
						for (index=0;index<count;index++) {
							values[index]=input.GetIndexedValue(name,index);
						}
						value=values;
					}
					else {
						value=input.GetValue(name);
					}
					settings.Put(name,value);
				}
				nextpage = rp.GetItemText("rows@next");
				// A non-empty rows@next item requests a follow-up page: it becomes a PageInfo
				// setting and marks this reader as a continuation.
				if (nextpage != null && nextpage.Length > 0) {
					settings.Put("rows@next", new PageInfo(nextpage));
					isContinuation = true;
				}
			}
			else {
				query=new SQLQuery(p, p.GetStatement() == null ? 4 : 1);
			}
			if (p == null) {
				return;
			}
			dataAccess=(IDataAccess)rp.GetContextObject("dataaccess");
			stmt=null;
			rs=null;
			try {
				next = dataAccess.GetNext();
				// When the data access has a next one, the statement is created and executed there
				// instead.
				if (next != null) {
					stmt = next.CreateStatement(query);
					rs = next.ExecuteQuery(stmt, parameters, 0);
				} else {
					stmt = dataAccess.CreateStatement(query);
					rs = dataAccess.ExecuteQuery(stmt, parameters, 0);
				}

				// Must come before WriteRows, because nextPageToken is read only while rows are
				// written.
				rs.AddNextPageWatcher(this);
				WriteRows(rp, rs);
			}
			catch (Exception e) {
				throw new LogException("ExecOperation", StringUtil.qD(e), e);
			}
			finally {
				// Result set and statement are closed in separate try blocks, so a failing close
				// of one still lets the other close, and close errors do not replace an exception
				// already in flight.
				if (rs!=null) {
					try {
						rs.Close();
					}
					catch (Exception t) {
						closeError=t;
					}
				}
				if (stmt!=null) {
					try {
						stmt.Close();
					}
					catch (Exception y) {
						closeError=y;
					}
				}
			}
		}

		public void WriteRows(IScriptContext r,IResultSet K) {
			ColumnCollection CL=new ColumnCollection();
			String D;
			RequestContext k;
			ValueList e;
			bool N;
			object d;
			ColumnSpec3 spec;
			AttributeItem s;
			// A result set without metadata produces no output at all.
			ColumnInfo[] ual = K.GetMetadata();
			if (ual == null) {
				return;
			}
			for (int I = 0; I < ual.Length; I++) {
				ColumnInfo ltr = ual[I];
				// Each column is passed with its lowercased alias, or its name when it has no
				// alias, and its ordinal; rows@next gets ual.Length, one past the last column, so
				// three columns take 0 to 2 and rows@next takes 3.
				D = ltr.GetColumnAlias() != null ? ltr.GetColumnAlias() : ltr.GetColumnName();
				CL.o(D.ToLower(), I);
			}
			CL.o("rows@next", (int)ual.Length);

			// First pages emit one schema row per column, flagged @isschema, before any data rows.
			if (!isContinuation) {
				for (int I = 0; I < ual.Length; I++) {
					ColumnInfo ltr = ual[I];
					r.SetItemValue("Ordinal", I + "");
					r.SetItemValue("@isschema", "true");
					r.SetItemValue("IsKey", ltr.GetIsKey() ? "true" : "false");
					r.SetItemValue("NumericScale", ltr.GetScale() + "");
					r.SetItemValue("NumericPrecision", ltr.GetPrecision() + "");
					r.SetItemValue("ColumnSize", ltr.GetColumnSize() + "");
					r.SetItemValue("DataTypeName", SqlSchemaHelper.GetDataTypeName(ltr.GetDataType()));
					r.SetItemValue("Description", ltr.GetDescription());
					r.SetItemValue("IsAutoIncrement", ltr.GetIsAutoIncrement() ? "true" : "false");
					r.SetItemValue("BaseCatalogName", ltr.GetCatalogName());
					r.SetItemValue("BaseSchemaName", ltr.GetSchemaName());
					r.SetItemValue("BaseTableName", ltr.GetTableName());
					r.SetItemValue("TableName", ltr.GetTableAlias());
					r.SetItemValue("BaseColumnName", ltr.GetColumnName());
					r.SetItemValue("ColumnName", ltr.GetColumnAlias());
					r.PushResult();
				}
			}
			k = ((ItemCallHandler)r).GetContext();
			e = null;
			N = false;
			while (K.Next()) {
				e = new ValueList(CL.e());
				e.y(CL.e());
				for (int I = 0; I < ual.Length; I++) {
					// Every value is requested as STRING; values that still arrive as another type
					// go through the converter.
					d=K.GetValue(I, (int)ColumnInfo.DataTypes.STRING);
					if (d is string) {
						e.Ow(I, (String) d);
					}
					else {
						e.Ow(I, converter.FormatValue(d));
					}
				}
				// The token goes into the first row read after it became known, and N keeps it
				// from being written twice.
				if (!N && nextPageToken!=null) {
					e.Ow((int)CL.W("rows@next"),nextPageToken);
					N=true;
				}
				spec = new ColumnSpec3(false, CL, e, null);
				s = new AttributeItem(null, spec);
				k.eo(s);
			}
			// If the token arrived only after the last row, it is given to that last row's value
			// list; when no rows were read, nothing happens.
			if (!N && nextPageToken!=null && e!=null) {
				e.Ow((int)CL.W("rows@next"),nextPageToken);
			}
		}
		#endregion

		#region Private Static Methods

		/// <summary>
		/// Returns null when the input's "query" value is flagged by StringUtil.Xh, and Apply then
		/// falls back to the context.
		/// </summary>
		private static SqlParser ParseQuery(IValueNode q, QueryParameterCollection j) {
			string queryText = q.GetValue("query");
			SqlParser k;
			SqlCollection<SqlValueExpression> paramList;
			int i;
			SqlValueExpression param;
			string paramName;
			string key;
			string value;
			QueryParameter parameter;
			if (StringUtil.Xh(queryText)) {
				return null;
			}
			k = SqlParser.Parse(queryText);
			// Only a parse that produced no statement and also reported an exception is fatal
			// here.
			if (k.GetStatement() == null && k.GetFailedParseException() != null) {
				throw new LogException("", StringUtil.qD(k.GetFailedParseException()));
			}
			paramList = k.GetStatement().GetParameterList();
			for (i = 0; i < paramList.Size(); i++) {
				param = paramList.Get(i);
				paramName = param.GetParameterName();
				key = paramName;
				// A name starting with "@" is looked up under a key built by StringUtil2.d, not
				// under the raw name.
				if (paramName.StartsWith("@")) {
					key = StringUtil2.d(paramName, 1);
				}
				value = q.GetValue(key);
				// A missing named value falls back to the positional "param" input, so the third
				// parameter reads index 2 of "param".
				if (StringUtil.Xh(value)) {
					value = q.GetIndexedValue("param", i);
				}
				parameter = new QueryParameter(paramName, value);
				j.Add(parameter);
			}
			try {
				DataConnectionHelper.BindStatementParameters(k, j, SqlValue.DEFAULTDATETIMEFORMATS);
			} catch (Exception ex) {
				throw new LogException("ExecOperation", StringUtil.qD(ex), ex);
			}
			return k;
		}

		public void OnNextPage(Object u) {
		}

		public void OnPageEnd(PageInfo cz) {
			// Keeps the latest token; WriteRows reads it during its row loop.
			nextPageToken=cz.GetPageToken();
		}

		#endregion

		#region Private Instance Fields
		bool isContinuation = false;
		private DataValueConverter converter = DataValueConverter.Instance;
		#endregion
	}

#endregion
}
