/*
 * Runs stored-procedure calls and describes statement columns. StoredProcedureStatement finds the
 * target procedure from the parsed text and turns inline argument values into named query
 * parameters. It then maps numeric parameter names to the procedure's declared names and runs the
 * call through the data access layer; for a fixed list of names it instead runs a metadata script
 * and returns an empty result. Procedure parameter metadata is loaded once by IsCancelled and
 * cached in Procedure, which ApplyRewrites and BindQueryParameters share. ExecProcedureStatement
 * takes its table and arguments from the parser's EXEC form, and ColumnMetaReader gathers one
 * MetaInfo per column that its analyzer reports.
 */
namespace SqlFunctions {
   internal class StoredProcedureStatement : DataQueryBase {
      /// <summary>
      /// Cached parameter list of the target procedure; it stays null until IsCancelled loads it,
      /// and once set it is not reloaded.
      /// </summary>
      protected internal SpParameterInfoList Procedure;

      /// <summary>
      /// Starts false and is overwritten by ResolveTable. When true, ApplyRewrites checks that the
      /// procedure exists and BindQueryParameters checks every parameter name against it.
      /// </summary>
      private bool validateParameters;

      /// <summary>
      /// -1 means not yet computed. GetExecutionKind sets it to 1, or to 0 for the script path that
      /// ReadResult and GetMaxRetries test for.
      /// </summary>
      private int executionKind = -1;

      public StoredProcedureStatement() {
         validateParameters = false;
      }

      public override void ResolveTable() {
         validateParameters = context.GetBoolOption("ValidateStoredProcedureParameters", false);
      }

      /// <summary>
      /// Loads the procedure's parameters lazily. Any exception from the table lookup or the
      /// metadata fetch is wrapped in a LogException that keeps the original as its inner
      /// exception. If the fetch returns null, Procedure stays null and the next call tries again.
      /// </summary>
      public SpParameterInfoList IsCancelled() {
         if (Procedure == null) {
            EvdeFen.Sql.SqlTable table = GetSqlTable();
            try {
               string catalog = table.GetCatalog();
               string schema = table.GetSchema();
               string name = table.GetName();
               Procedure = context.GetProcedureParameters(catalog, schema, name);
            } catch (System.Exception ex) {
               throw new LogException("StoredProcedureStatement", ExceptionFormatter.GetMessage(ex), ex);
            }
         }
         return Procedure;
      }

      /// <summary>
      /// Parameters are bound before the path is chosen, so the script path also sees renamed
      /// parameters. An existing statement is reused only while both it and preparedResult are set.
      /// A null result from ExecuteQuery is reported as a missing procedure.
      /// </summary>
      protected internal override EvdeFen.Sql.IResultSet ReadResult() {
         BindQueryParameters();
         if (GetExecutionKind() == 0) {
            return ExecuteScriptProcedure();
         }
         EvdeFen.Sql.IDataAccess dataAccess = GetDataAccess();
         if (statement == null || preparedResult == null) {
            EvdeFen.Sql.SQLQuery query = new EvdeFen.Sql.SQLQuery(parser, GetFetchSize(), (string)null, (string)null);
            statement = dataAccess.CreateStatement(query);
         }
         EvdeFen.Sql.IResultSet result = dataAccess.ExecuteQuery(statement, parameters, GetMode());
         if (result == null) {
            throw ErrorFactory.Create("ExecuteException", "The \"{0}\" Stored Procedure is not found.", new object[] { parser.GetOriginal() });
         }
         return result;
      }

      protected internal override void OnPrepared() {
         base.OnPrepared();
         // The EXECUTE permission is checked only on the first run, but the read-only check
         // repeats on every prepare.
         if (isFirstRun && !context.IsOperationAllowed(OperationFlags.ExecuteFlag)) {
            throw ErrorFactory.Create("SpStatement", "The provider does not allow the \"{0}\" operation.", new object[] { "EXECUTE" });
         }
         if (context.GetBoolOption("readonly", false) && !context.IsWriteAllowed()) {
            throw ErrorFactory.Create("ExecuteException", "The read-only data source supports only SELECT queries.", new object[0]);
         }
      }

      /// <summary>
      /// Exceptions from GetProcedures are swallowed, so a failed lookup is reported the same way
      /// as a procedure that does not exist.
      /// </summary>
      protected internal override void ApplyRewrites() {
         EvdeFen.Sql.SqlTable table = GetSqlTable();
         ResolveTable();
         if (validateParameters) {
            SpInfoList procedures = null;
            try {
               procedures = context.GetProcedures(table.GetCatalog(), table.GetSchema(), table.GetName(), true);
            } catch (System.Exception) {
            }
            if (procedures == null || procedures.Count() == 0) {
               throw ErrorFactory.Create("ExecuteException", "The procedure '{0}' does not exist.", new object[] { table.GetName() });
            }
         }
         EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlValueExpression> values = null;
         if (parser.GetStatement() != null) {
            values = parser.GetStatement().GetParameterList();
         }
         // Inline values become parameters only when the caller supplied none, so explicit
         // parameters take precedence. Example: if the procedure lists entries of types 1, 2 and
         // 3, only the first two count; a call with two values binds value 0 to the first name and
         // value 1 to the second, while three values throw the count mismatch.
         if (values != null && values.Size() > 0 && parameters.Size() == 0) {
            EvdeFen.Sql.SpParameterInfo[] infos = IsCancelled().ToArray();
            RecordList<EvdeFen.Sql.SpParameterInfo> inputs = new RecordList<EvdeFen.Sql.SpParameterInfo>();
            for (int i = 0; i < infos.Length; i++) {
               int paramType = infos[i].GetParamType();
               if (paramType == 1 || paramType == 2) {
                  inputs.Add(infos[i]);
               }
            }
            if (inputs.CountItems() != values.Size()) {
               throw ErrorFactory.Create("ExecuteException", "The number of parameters does not match.", new object[0]);
            }
            for (int i = 0; i < values.Size(); i++) {
               parameters.Add(new EvdeFen.Sql.QueryParameter(inputs.GetAt(i).GetParameterName(), values.Get(i).GetParameterDataType(), values.Get(i).GetParameterValue()));
            }
         }
      }

      /// <summary>
      /// Script procedures are never retried.
      /// </summary>
      public override int GetMaxRetries() {
         if (GetExecutionKind() == 0) {
            return 0;
         }
         return base.GetMaxRetries();
      }

      /// <summary>
      /// In the callable form the table comes from the parsed statement. Otherwise the original
      /// text is read as a qualified name of three parts; if tokenizing throws, the whole original
      /// text becomes the table name.
      /// </summary>
      protected internal virtual EvdeFen.Sql.SqlTable GetSqlTable() {
         if (parser.GetCallable() != null) {
            return parser.GetStatement().GetTable();
         }
         string[] parts;
         try {
            parts = SqlTokenizerHelper.ParseQualifiedName(new EvdeFen.Sql.SqlTokenizer(parser.GetOriginal()));
         } catch (System.Exception) {
            return new EvdeFen.Sql.SqlTable(parser.GetOriginal());
         }
         return new EvdeFen.Sql.SqlTable(parts[0], parts[1], parts[2]);
      }

      /// <summary>
      /// With null parameters, both renaming and BindParameterValues are skipped. position is
      /// 1-based and is used only in the error message.
      /// </summary>
      protected internal virtual void BindQueryParameters() {
         if (parameters == null) {
            return;
         }
         SpParameterInfoList procedure = null;
         RecordList<string> parameterNames = null;
         int position = 0;
         foreach (EvdeFen.Sql.QueryParameter parameter in parameters) {
            position++;
            if (parameter == null) {
               throw ErrorFactory.Create("ExecuteException", "Unable to bind the parameter: {0}.", new object[] { position });
            }
            string name = parameter.GetName();
            if (name == null || name.Length == 0) {
               throw ErrorFactory.Create("ExecuteException", "Parameter name is empty.", new object[] { name });
            }
            // The "@" is stripped only from the local copy; the parameter keeps its own name
            // unless the positional rename below applies.
            if (name.StartsWith("@")) {
               name = StringUtil2.SubstringFrom(name, 1);
            }
            // A name starting with a digit from 1 to 9 is positional. For example, "@2" becomes
            // "2" and is renamed to the second entry from GetParameterNames. "2a" fails int.Parse
            // and keeps its name, and an index past the list is also left unchanged. The name list
            // is built at most once per call.
            if (name.Length > 0 && name[0] >= '1' && name[0] <= '9') {
               int index = -1;
               try {
                  index = int.Parse(name);
               } catch (System.Exception) {
               }
               if (parameterNames == null) {
                  if (procedure == null) {
                     procedure = IsCancelled();
                  }
                  parameterNames = GetParameterNames(procedure);
               }
               if (index != -1 && index - 1 < parameterNames.CountItems()) {
                  name = parameterNames.GetAt(index - 1);
                  parameter.SetName(name);
               }
            }
            if (validateParameters) {
               if (procedure == null) {
                  procedure = IsCancelled();
               }
               // A name containing '#' is also accepted when the text before the first '#' is
               // declared. For example, "qty#2" passes when "qty" exists.
               if (procedure.IndexOfItem(name) == -1) {
                  int hashIndex = name.IndexOf('#');
                  if (hashIndex == -1 || procedure.IndexOfItem(StringUtil2.Substring(name, 0, hashIndex)) == -1) {
                     throw ErrorFactory.Create("ExecuteException", "The parameter '{0}' does not exist.", new object[] { name });
                  }
               }
            }
         }
         BindParameterValues(parser, parameters, context.GetSourceDateTimeFormats());
      }

      /// <summary>
      /// Keeps declaration order but drops entries of type 3, so positional indexes count only the
      /// remaining entries.
      /// </summary>
      private RecordList<string> GetParameterNames(SpParameterInfoList procedure) {
         RecordList<EvdeFen.Sql.SpParameterInfo> infos = procedure.ToRecordList();
         RecordList<string> names = new RecordList<string>();
         for (int i = 0; i < infos.CountItems(); i++) {
            if (infos.GetAt(i).GetParamType() != 3) {
               names.Add(infos.GetAt(i).GetParameterName());
            }
         }
         return names;
      }

      /// <summary>
      /// Computed once. The table name is compared case-insensitively with scriptProcedureNames,
      /// and a null table leaves the value at 1.
      /// </summary>
      private int GetExecutionKind() {
         if (executionKind == -1) {
            executionKind = 1;
            EvdeFen.Sql.SqlTable table = GetSqlTable();
            if (table != null) {
               foreach (string name in scriptProcedureNames) {
                  if (StringUtil.EqualsIgnoreCase(name, table.GetName())) {
                     executionKind = 0;
                  }
               }
            }
         }
         return executionKind;
      }

      /// <summary>
      /// Parameters are passed by lowercased name with string values, which is empty when there are
      /// no parameters. The result is a result set with no columns and no rows.
      /// </summary>
      private EvdeFen.Sql.IResultSet ExecuteScriptProcedure() {
         EvdeFen.Sql.SqlTable table = GetSqlTable();
         MetadataResolver resolver = new MetadataResolver(context, null);
         // A script procedure must have a matching ".mirorel" metadata object under its name.
         ObjectLocation location = resolver.ResolveObject(table.GetName() + ".mirorel", MetadataResolver.MetadataFlag);
         if (location == null) {
            throw ErrorFactory.Create("ExecuteException", "The procedure '{0}' does not exist.", new object[] { table.GetName() });
         }
         ColumnCollection inputs = new ColumnCollection();
         if (parameters != null) {
            int count = parameters.Size();
            for (int i = 0; i < count; i++) {
               EvdeFen.Sql.QueryParameter parameter = parameters.Get(i);
               inputs.Put(parameter.GetName().ToLower(), parameter.GetValueAsString());
            }
         }
         CommandBatch batch = new CommandBatch();
         // ApplyObject needs the script context returned by Execute, so the two calls must stay in
         // this order.
         IScriptContext scriptContext = resolver.Execute(StatementContext2.Create(table.GetName(), inputs), batch);
         resolver.ApplyObject(scriptContext, location);
         return new ResultSetChain(context, null).WithRowsOf(new EvdeFen.Sql.ColumnInfo[0], new GrowList<ValueList>()).GetResultSet();
      }

      /// <summary>
      /// Compared case-insensitively against the procedure's table name in GetExecutionKind.
      /// </summary>
      private static string[] scriptProcedureNames = new string[] { "sys_installtriallicense", "sys_activatelicense" };
   }

   internal sealed class ExecProcedureStatement : StoredProcedureStatement {
      protected internal override EvdeFen.Sql.SqlTable GetSqlTable() {
         return parser.GetExec().GetTable();
      }

      protected internal override void ApplyRewrites() {
         BindParameters();
         base.ApplyRewrites();
      }

      /// <summary>
      /// Replaces parameters with a new collection built from the EXEC columns in order. A
      /// value-parameter column copies the data type, direction and original value of the caller's
      /// parameter that it resolves to. Any other column evaluates its expression, and a SQL NULL
      /// or missing expression gives null data. Every parameter gets the source datetime format
      /// option.
      /// </summary>
      protected internal override void BindQueryParameters() {
         SpParameterInfoList procedure = null;
         EvdeFen.Sql.QueryParameterCollection bound = new EvdeFen.Sql.QueryParameterCollection();
         foreach (EvdeFen.Sql.SqlColumn column in parser.GetExec().GetColumns()) {
            string name = column.GetColumnName();
            if (StringUtil.IsNullOrEmpty(name)) {
               name = ((EvdeFen.Sql.SqlGeneralColumn)column).GetValueParameterName();
            }
            if (procedure == null) {
               procedure = IsCancelled();
            }
            EvdeFen.Sql.QueryParameter parameter;
            if (column.IsValueParameter()) {
               string[] resolved = new string[1];
               // Resolution tries the name first and then the position; an empty resolved name is
               // treated as a failure too.
               if (!(TryResolveByName(column, resolved) || TryResolveByPosition(column, procedure, resolved)) || StringUtil.IsNullOrEmpty(resolved[0])) {
                  throw ErrorFactory.Create("CommandException", "Unable to bind the parameter: {0}.", new object[] { name });
               }
               EvdeFen.Sql.QueryParameter source = DataConnectionHelper.FindParameterByName(parameters, resolved[0]);
               parameter = new EvdeFen.Sql.QueryParameter(name, source.GetDataType(), source.GetDirection(), source.GetOriginalValue());
            } else {
               EvdeFen.Sql.SqlValue value = column.GetValueExpr() == null ? null : column.GetValueExpr().Evaluate();
               object data = value == null || value.GetValueType() == EvdeFen.Sql.SqlValueType.NULL ? null : value.GetOriginalValue();
               if (name != null && name.StartsWith("@")) {
                  name = StringUtil2.SubstringFrom(name, 1);
               }
               parameter = new EvdeFen.Sql.QueryParameter(name, data);
            }
            parameter.SetDatetimeFormat(context.GetStringOption(EvdeFen.Sql.DbOptions.SourceDatetimeStringFormat, null));
            bound.Add(parameter);
         }
         parameters = bound;
      }

      private bool TryResolveByName(EvdeFen.Sql.SqlColumn column, string[] resolved) {
         string name = column.GetColumnName();
         if (StringUtil.IsNullOrEmpty(name)) {
            return false;
         }
         if (name.StartsWith("@")) {
            name = StringUtil2.SubstringFrom(name, 1);
         }
         if (DataConnectionHelper.FindParameterByName(parameters, name) == null) {
            return false;
         }
         resolved[0] = name;
         return true;
      }

      private bool TryResolveByPosition(EvdeFen.Sql.SqlColumn column, SpParameterInfoList procedure, string[] resolved) {
         bool found = true;
         string name = ((EvdeFen.Sql.SqlGeneralColumn)column).GetValueParameterName();
         if (name.StartsWith("@")) {
            name = StringUtil2.SubstringFrom(name, 1);
         }
         if (DataConnectionHelper.FindParameterByName(parameters, name) == null) {
            if (name.Length > 0 && name[0] >= '1' && name[0] <= '9') {
               int index = -1;
               try {
                  index = int.Parse(name);
               } catch (System.Exception) {
               }
               if (index != -1 && index - 1 < procedure.Count()) {
                  name = procedure.GetParameterNameAt(index - 1);
               }
            }
            if (DataConnectionHelper.FindParameterByName(parameters, name) == null) {
               found = false;
            }
         }
         if (found) {
            resolved[0] = name;
         }
         return found;
      }

      public ExecProcedureStatement() {
      }
   }

   internal class ProcedureStatementBase {
      public ProcedureStatementBase() {
      }
   }

   /// <summary>
   /// A fresh collector is used on each call, so results from one call never carry into the next.
   /// </summary>
   internal sealed class ColumnMetaReader {
      private StatementAnalyzer analyzer;

      public ColumnMetaReader(StatementAnalyzer analyzer) {
         this.analyzer = analyzer;
      }

      public ColumnMetaReader(EvdeFen.Sql.IDataConnection connection, EvdeFen.Sql.SqlStatement statement) {
         analyzer = new StatementAnalyzer(connection, statement);
      }

      public EvdeFen.Sql.SqlStatement GetStatement() {
         return analyzer.GetStatement();
      }

      public RecordList<EvdeFen.Sql.MetaInfo> GetAllMetaInfo() {
         EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = GetStatement().GetColumns();
         MetaInfoCollector collector = new MetaInfoCollector();
         for (int i = 0; i < columns.Size(); i++) {
            analyzer.AnalyzeColumn(columns.Get(i), collector);
         }
         return collector.MetaInfos;
      }

      /// <summary>
      /// Returns the first MetaInfo the analyzer reports for the column, or null if it reports
      /// none.
      /// </summary>
      public EvdeFen.Sql.MetaInfo GetMetaInfo(EvdeFen.Sql.SqlColumn column) {
         MetaInfoCollector collector = new MetaInfoCollector();
         analyzer.AnalyzeColumn(column, collector);
         return collector.MetaInfos.CountItems() > 0 ? collector.MetaInfos.GetAt(0) : null;
      }

      internal sealed class MetaInfoCollector : IColumnBinder {
         /// <summary>
         /// The ordinal is the current count, so entries are numbered 0, 1, 2 in arrival order. A
         /// wildcard column takes the table alias only when it has its own table qualifier. A
         /// general column prefers the nested join's alias over the table's alias. Any other column
         /// gets no table alias.
         /// </summary>
         public void AddColumn(ColumnMetaReader reader, EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlColumn column, EvdeFen.Sql.ColumnInfo info) {
            EvdeFen.Sql.MetaInfo meta;
            if (column is EvdeFen.Sql.SqlWildcardColumn) {
               if (column.GetTable() == null) {
                  meta = CreateMetaInfo(MetaInfos.CountItems(), info, null, null);
               } else {
                  meta = CreateMetaInfo(MetaInfos.CountItems(), info, table.GetAlias(), null);
               }
            } else if (column is EvdeFen.Sql.SqlGeneralColumn) {
               string tableAlias = null;
               if (table != null) {
                  tableAlias = table.GetNestedJoin() == null ? table.GetAlias() : table.GetNestedJoin().GetAlias();
               }
               meta = CreateMetaInfo(MetaInfos.CountItems(), info, tableAlias, column.GetAlias());
            } else {
               meta = CreateMetaInfo(MetaInfos.CountItems(), info, null, column.GetAlias());
            }
            MetaInfos.Add(meta);
         }

         /// <summary>
         /// A null table or column alias falls back to the table or column name from info.
         /// </summary>
         private EvdeFen.Sql.MetaInfo CreateMetaInfo(int ordinal, EvdeFen.Sql.ColumnInfo info, string tableAlias, string columnAlias) {
            if (tableAlias == null) {
               tableAlias = info.GetTableName();
            }
            if (columnAlias == null) {
               columnAlias = info.GetColumnName();
            }
            return new EvdeFen.Sql.MetaInfo(ordinal, info.GetCatalogName(), info.GetSchemaName(), info.GetTableName(), tableAlias, info.GetColumnName(), columnAlias,
               info.GetDataType(), info.GetBinaryDataType(), info.GetColumnSize(), info.GetPrecision(), info.GetScale(),
               info.GetIsDbGenerated(), info.GetIsOwnedByDB(), info.GetIsHidden(), info.GetIsNullable(), info.GetIsReadonly(), info.GetIsKey(), info.GetIsAutoIncrement(),
               info.GetDescription(), info.GetReference(), EvdeFen.Sql.InfoUtilities.CloneExtraInfo(info));
         }

         /// <summary>
         /// Filled by AddColumn in the order the analyzer reports columns; read by ColumnMetaReader
         /// after analysis.
         /// </summary>
         public readonly RecordList<EvdeFen.Sql.MetaInfo> MetaInfos = new RecordList<EvdeFen.Sql.MetaInfo>();

         public MetaInfoCollector() {
         }
      }
   }
}
