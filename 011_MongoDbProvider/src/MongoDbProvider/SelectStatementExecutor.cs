/*
 * Runs a SQL SELECT against a data store and builds the client-side result set from what comes
 * back. The executor first expands the statement against the table columns it looks up. It then
 * swaps each listed JSON/XML function column for its first parameter, rewrites column names and
 * the schema, and sends that query to the store. The raw rows then go through FormulaBuilder,
 * FunctionFormula and ColumnInfoResolver, which rebuild the function columns and their metadata.
 * ColumnNameModifier shortens column names and keeps them unique per table.
 */
using System;
using EvdeFen;
using EvdeFen.Sql;



namespace MongoDbProvider {
  /// <summary>
  /// Calls run in this order: OnBeginPrepare checks the query, InitializeStatement picks a data
  /// access, OpenResultSet runs it, and CloseStatement disconnects the store the executor opened
  /// itself.
  /// </summary>
  internal class SelectStatementExecutor : QueryExecutor2 {

    internal static readonly IFunctionResolver FunctionResolver = new DefaultFunctionResolver();

    /// <summary>
    /// Matched by StringUtil.eq in UnwrapServerSideFunctions, FormulaBuilder and
    /// DefaultFunctionResolver, so a name added here affects all three.
    /// </summary>
    public static readonly String[] ServerSideFunctionNames = new String[]{
      "JSON_EXTRACT",
      "JSON_AVG", 
      "JSON_COUNT",
      "JSON_MAX",
      "JSON_MIN",
      "JSON_SUM",
      "XML_EXTRACT" 
    };

    private CacheConfig cacheConfig;

    /// <summary>
    /// Opened by InitializeStatement only when no external data access was given, and disconnected
    /// again by CloseStatement.
    /// </summary>
    private IDataAccess ownDataAccess;

    /// <summary>
    /// Set by UseDataAccess; when not null it wins over ownDataAccess in GetActiveDataAccess and is
    /// never disconnected here.
    /// </summary>
    private IDataAccess externalDataAccess;

    /// <summary>
    /// Keeps the function columns that UnwrapServerSideFunctions removes, so formulas and column
    /// metadata can be rebuilt from it after the query runs.
    /// </summary>
    private SqlParser expandedParser;

    /// <summary>
    /// Filled once by GetFieldMap and reused for the life of the executor.
    /// </summary>
    private TypedHashtable<String, TableMetadata> fieldMap;

    public SelectStatementExecutor() {
    }

    /// <summary>
    /// Takes effect for opening only if called before InitializeStatement; after that,
    /// ownDataAccess stays open but GetActiveDataAccess returns this one.
    /// </summary>
    public  void UseDataAccess(IDataAccess dataAccess) {
      externalDataAccess = dataAccess;
    }

    public override void CloseStatement() {

      if (ownDataAccess != null) {
        ownDataAccess.Disconnect();
      }
      ownDataAccess = null;

      base.CloseStatement();
    }

    /// <summary>
    /// Maps each source table's lowercased name to its column list, read through the active data
    /// access.
    /// </summary>
    protected internal override TypedHashtable<String, TableMetadata> GetFieldMap() {

      if (fieldMap == null) {

        TypedHashtable<String, TableMetadata> map = new TypedHashtable<String, TableMetadata>();

        SqlCollection<SqlTable> tables = SqlUtilities.GetSourceTables(Parser.GetStatement());
      
        foreach (SqlTable table in tables) {
          String catalog = table.GetCatalog();
          String schema = table.GetSchema();
          String name = table.GetName();
          // A table written without catalog or schema takes the connection defaults from Context
          // before the column lookup.
          if (catalog == null) {
            catalog = Context.LP();
          }
          if (schema == null) {
            schema = Context.Ld();
          }
          ColumnInfo[] columns = GetActiveDataAccess().GetColumns(catalog, schema, name);
          // Tables that return no columns are left out, and a second table with the same
          // lowercased name replaces the first entry.
          if (columns != null &&  columns.Length > 0) {
            map.Replace(table.GetName().ToLower(), new TableMetadata(columns));
          }
        }
        fieldMap = map;
      }
      return fieldMap;
    }

    protected internal override void OnBeginPrepare() {
      base.OnBeginPrepare();

      // Reuse of the statement is refused unless the provider reports the capability passed to
      // Context.Lm.
      if (AllowReuse && !Context.Lm(ProviderCapabilities.l)) {
        throw MessageFormatter.n("CacheQueryStatement", "The provider does not allow the \"{0}\" operation.", "CACHE QUERY");
      }
      if (Parser == null) {
        throw MessageFormatter.n("ExecutionException", "Invalid query [{0}].", "<NULL>");
      } else if (Parser.GetStatementType() == StatementType.SELECT && Parser.GetStatement() == null) {
        throw MessageFormatter.n("ExecutionException", "Invalid query [{0}].", Parser.GetOriginal());
      }
    }

    protected internal override void InitializeStatement() {
      cacheConfig = Context.CP();
      // Opens and connects a store only when neither data access exists, so calling this again
      // never opens a second one.
      if (externalDataAccess == null && ownDataAccess == null) {
        ownDataAccess = Context.OpenCacheStore(true);
        ownDataAccess.Connect();
      }
    }

    protected internal override IResultSet OpenResultSet() {

      // Only a SqlSelectStatement goes through expansion and rewriting; any other statement is
      // sent to the store as parsed.
      if (Parser.GetSelect() is SqlSelectStatement) {
        return ExecuteSelect();
      } else {
        return ExecutePassThrough();
      }
    }

    protected internal override IResultSet WrapResultSet(IResultSet resultSet) {

      resultSet = base.WrapResultSet(resultSet);
      ResultSetState state = Context.GetStateTracker();
      state.Initialize(ResolveTable(), Parser, resultSet);
      return resultSet;
    }

    private IResultSet ExecutePassThrough() {

      // Uses the caller's Variant, whereas ExecuteSelect always passes 1.
      base.Statement = GetActiveDataAccess().CreateStatement(new SQLQuery(Parser, Variant, null, null));
      return GetActiveDataAccess().ExecuteQuery(base.Statement, Parameters, Mode);
    }

    private IResultSet ExecuteSelect() {

      // Fills fieldMap; an empty map means no source table yielded columns, and the query stops
      // with an error.
      GetFieldMap();

      if (fieldMap == null ||  fieldMap.CountEntries() == 0) {
        throw MessageFormatter.n("ExecutionException", "Unable to get schema.");
      }

      expandedParser = SelectExpander.n(Parser, fieldMap, null);
      SqlParser.Normalize(expandedParser, Context);
      // The unwrapped copy is cloned again so that the rewrites below leave its columns unchanged
      // for the ColumnInfoResolver.
      SqlParser unwrapped = UnwrapServerSideFunctions(expandedParser);
      SqlParser query = (SqlParser) unwrapped.Clone();
      // cacheConfig.b is passed as the length limit and cacheConfig.G as the keep-vowels flag.
      query = ApplyColumnNameLimits(query, cacheConfig.b, cacheConfig.G);
      query = ApplyDefaultSchema(query, Context.Ld());
      base.Statement = GetActiveDataAccess().CreateStatement(new SQLQuery(query, 1, null, null));
      IResultSet source = GetActiveDataAccess().ExecuteQuery(base.Statement, Parameters, Mode);
      // If reading column metadata throws, columnMetas stays null and ColumnInfoResolver falls
      // back to the store's result metadata.
      ColumnInfo[] columnMetas = null;
      try {
        ColumnMetaReader reader = new ColumnMetaReader(Context, expandedParser.GetStatement());
        columnMetas = (ColumnInfo[]) reader.GetColumnMetas().H(typeof(ColumnInfo));
      } catch (System.Exception) {
      }
      FormulaBuilder builder = new FormulaBuilder();
      // The expanded and unwrapped column lists have the same positions, because unwrapping
      // replaces each column with exactly one column.
      ColumnInfoResolver resolver = new ColumnInfoResolver(expandedParser.GetStatement().GetColumns(), unwrapped.GetStatement().GetColumns(), columnMetas, source.GetMetadata());

      IResultSet result = new ResultSetBuilder(Context, source).T(builder, resolver, expandedParser.GetStatement(), true).k();

      return result;
    }

    private IDataAccess GetActiveDataAccess() {
      return (IDataAccess) ((externalDataAccess == null) ?  ownDataAccess : externalDataAccess);
    }

    /// <summary>
    /// Replaces each listed function column with its first parameter, so the store returns that
    /// argument's raw value and the function is evaluated on the client.
    /// </summary>
    private static SqlParser UnwrapServerSideFunctions(SqlParser parser) {

      SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
      foreach (SqlColumn column in parser.GetStatement().GetColumns()) {
        if (column is SqlFormulaColumn) {
          SqlFormulaColumn formula = (SqlFormulaColumn) column;
          String name = formula.GetColumnName();
          SqlCollection<SqlExpression> parameters = formula.GetParameters();
          bool keep = true;
          for (int i = 0; i < ServerSideFunctionNames.Length; i++) {
            if (StringUtil.eq(ServerSideFunctionNames[i], name)) {
              // Only parameter 0 is kept, and it is cast to SqlColumn, so any further parameters
              // do not reach the store query.
              columns.Add((SqlColumn) parameters.Get(0));
              keep = false;
              break;
            }
          }
          if (keep) {
            columns.Add(column);
          }
        } else {
          columns.Add(column);
        }
      }
      SqlParser result = (SqlParser) parser.Clone();
      result.GetStatement().SetColumns(columns);
      return result;
    }

    private static SqlParser ApplyColumnNameLimits(SqlParser parser, int maxLength, bool keepVowels) {

      // The parser is cloned and modified only when a limit applies; with maxLength 0 and
      // keepVowels true it is returned untouched.
      if (maxLength > 0 || !keepVowels) {
        parser = (SqlParser) parser.Clone();
        ColumnNameModifier modifier = new ColumnNameModifier();
        modifier.SetMaxLength(maxLength);
        modifier.SetRemoveVowels(!keepVowels);
        modifier.Modify(parser);
      }
      return parser;
    }

    private static SqlParser ApplyDefaultSchema(SqlParser parser, String schema) {

      // The rewrite is skipped when StringUtil.cl accepts the schema, and the input parser is
      // returned as is.
      if (!StringUtil.cl(schema)) {
        parser = (SqlParser) parser.Clone();
        ColumnAliasRewriter rewriter = new ColumnAliasRewriter();
        rewriter.B(7);
        rewriter.x(null);
        rewriter.S(schema);
        rewriter.Modify(parser);
      }
      return parser;
    }
  }

  /// <summary>
  /// Turns expanded select columns into formulas for ResultSetBuilder: constants give null, listed
  /// functions get real formulas, and any other function gets a DummyFormula.
  /// </summary>
  internal sealed class FormulaBuilder : global::FormulaBuilder {
    override protected internal IFormula BuildConstantFormula(SqlConstantColumn column) {
      IFormula formula = null;
      return formula;
    }

    override protected internal IFormula BuildFunctionFormula(SqlFormulaColumn column) {

      string name = column.GetColumnName();
      SqlCollection<SqlExpression> parameters = column.GetParameters();
      for (int i = 0; i < SelectStatementExecutor.ServerSideFunctionNames.Length; i++) {
        if (StringUtil.eq(SelectStatementExecutor.ServerSideFunctionNames[i], name)) {
          ItemList<IFormula> arguments = new ItemList<IFormula>(parameters.Size());
          for (int j = 0; j < parameters.Size(); j++) {
            arguments.Add(Build(parameters.Get(j)));
          }
          // These five names get a CachedFunctionFormula; the other listed names, JSON_AVG and
          // XML_EXTRACT, get a plain FunctionFormula.
          if (StringUtil.eq("JSON_EXTRACT", name) || StringUtil.eq("JSON_COUNT", name) || StringUtil.eq("JSON_SUM", name) || StringUtil.eq("JSON_MIN", name) || StringUtil.eq("JSON_MAX", name)) {
            return new CachedFunctionFormula(column, name, arguments);
          }
          return new FunctionFormula(column, SelectStatementExecutor.ServerSideFunctionNames[i], arguments);
        }
      }

      return new DummyFormula();
    }

	/// <summary>
	/// Stands in for unlisted functions with a GenericFunction named "Dummy" and zero counts, so
	/// building does not fail on them.
	/// </summary>
	internal sealed class DummyFormula : FunctionFormula {
	  public DummyFormula():base(null, null, null){}
	  public override IFunction GetFunction(FormulaEvaluationContext context) {
	    IFunction function = new GenericFunction("Dummy", 0, 0, 0);
	    return function;
	  }
	}
  }

  /// <summary>
  /// Evaluates one function column per row, either by reading the value the store already produced
  /// or by evaluating its arguments and calling the function.
  /// </summary>
  class FunctionFormula : FormulaBase {

    private readonly String functionName;

    private readonly ItemList<IFormula> argumentFormulas;

    private readonly SqlFormulaColumn column;

    /// <summary>
    /// One array per formula, overwritten on each Evaluate call rather than allocated per row.
    /// </summary>
    internal protected readonly Object[] arguments;

    private IFunction function;

    private ResultDataType resultDataType;

    private FunctionEvaluationContext functionContext;

    public FunctionFormula(SqlFormulaColumn column, String functionName, ItemList<IFormula> argumentFormulas) {

      this.column = column;
      this.functionName = functionName;
      this.argumentFormulas = argumentFormulas;

      this.function = null;

      this.arguments = new Object[this.argumentFormulas == null ? 0 : this.argumentFormulas.MW()];

      this.functionContext = null;
    }

    override public Object Evaluate(FormulaEvaluationContext context, IResultSet resultSet) {

      IFunction func = GetFunction(context);
      // For a server-side function the value is read from the result row at the ordinal that the
      // context's metadata gives for this column.
      if (func.IsServerSideFunction()) {

        ColumnInfo info = context.GetMetadata(this.column);
        if (info == null) {
          throw MessageFormatter.n("Formula", "Unable to find the '{0}' column in the ResultSet.", this.column.GetAlias());
        }
        return resultSet.GetValue(info.GetOrdinal());
      } else {

        int[] argumentTypes = null;
        if (func is SqlFunctionBase) {
          argumentTypes = ((SqlFunctionBase) func).hb();
        }

        for (int i = 0; i < arguments.Length; i++) {

          IFormula formula = this.argumentFormulas.sV(i);
          Object value = formula.Evaluate(context, resultSet);

          if (argumentTypes != null && i < argumentTypes.Length) {
            // Date-time conversion happens only when the context accepts source date-time strings,
            // the argument is a ColumnFormula of type code 16, the function expects type 6 at that
            // position, and the value is a String.
            if (context.GetAcceptSourceDateTimeString()) {
              if (formula is ColumnFormula && formula.GetResultDataType(context).DataType == 16) {
                int argumentType = argumentTypes[i];
                if (argumentType == 6 && value is String) {
                  value = context.GetConverter().GetValueAsMIRORELDateTime(value, null);
                }
              }
            }
          }

          arguments[i] = value;
        }

        // The function context is created once and reused for every row.
        return func.Evaluate(GetFunctionContext(context), arguments);
      }
    }

    override public ResultDataType GetResultDataType(FormulaEvaluationContext context) {

      // The type is worked out once and cached.
      if (this.resultDataType == null) {
        IDataConnection connection = context.GetConnection();
        IFunction func = GetFunction(context);
        int dataType = func.GetReturnDataType();
        // -99 marks a return type that depends on the arguments; for an aggregate, the first
        // argument whose type is not -99 supplies it.
        if (-99 == dataType) {
          if (func.IsAggregateFunction() && this.argumentFormulas != null) {
            for (int i = 0; i < this.argumentFormulas.MW(); i++) {
              ResultDataType argumentType = this.argumentFormulas.sV(i).GetResultDataType(context);
              if (-99 != argumentType.DataType) {
                this.resultDataType = argumentType;
                break;
              }
            }
          }
        }
        if (this.resultDataType == null) {
          // Otherwise the type code is kept, and the first three entries from ColumnTypeInfo.M
          // become the ResultDataType's size fields.
          int[] sizes = ColumnTypeInfo.M(connection, dataType, null, null, null, false);
          this.resultDataType = new ResultDataType(dataType, sizes[0], sizes[1], sizes[2]);
        }
      }
      return this.resultDataType;
    }

    public override IFunction GetFunction(FormulaEvaluationContext context) {

      // Resolved through the context on first use; a null result becomes a "not supported" error
      // naming the function.
      if (function == null) {
	    try{
          function = context.GetFunction(column);
        }catch(System.Exception ex){
          throw ex;
        }

        if (function == null) {
          throw MessageFormatter.n("Formula", "The function '{0}' is not supported.", functionName);
        }
      }
      return function;
    }

    public override bool ResultIsConstant() {
      return IsConstantFormula(column);
    }

    internal protected int GetArgumentCount() {

      int count;
      if (argumentFormulas != null) {
        count = argumentFormulas.MW();
      } else {
        count = 0;
      }
      return count;
    }

    internal protected IFormula GetArgument(int index) {
      IFormula formula = argumentFormulas.sV(index);
      return formula;
    }

    internal protected FunctionEvaluationContext GetFunctionContext(FormulaEvaluationContext context) {

      if (functionContext == null) {
        functionContext = new FormulaContext((IDbSession) context.GetConnection(), argumentFormulas);
      }
      return functionContext;
    }

    /// <summary>
    /// A formula is constant when every nested formula is constant and every other parameter is
    /// null or evaluatable; a null formula counts as not constant.
    /// </summary>
    private static bool IsConstantFormula(SqlFormulaColumn formula) {
      if (formula != null) {
        SqlCollection<SqlExpression> parameters = formula.GetParameters();
        for (int i = 0; i < parameters.Size(); i++) {
          SqlExpression parameter = parameters.Get(i);
          if (parameter is SqlFormulaColumn) {
            if (!IsConstantFormula((SqlFormulaColumn) parameter)) {
              return false;
            }
          } else {

            if (parameter != null && !parameter.IsEvaluatable()) {
              return false;
            }
          }

        }
        return true;
      } else {
        return false;
      }
    }
  }

  /// <summary>
  /// Builds the metadata of each output column by its position in the expanded column list, which
  /// is also its position in the store result.
  /// </summary>
  internal sealed class ColumnInfoResolver : MetadataResolverBase {

    private SqlCollection<SqlColumn> columns;

    private SqlCollection<SqlColumn> sourceColumns;

    private ColumnInfo[] resultColumns;

    private ColumnInfo[] metaColumns;

    public ColumnInfoResolver(SqlCollection<SqlColumn> columns, SqlCollection<SqlColumn> sourceColumns, ColumnInfo[] metaColumns, ColumnInfo[] resultColumns) {

      this.columns = columns;
      this.sourceColumns = sourceColumns;
      this.resultColumns = resultColumns;

      this.metaColumns = metaColumns;
    }
    public override ColumnInfo GetColumnInfo(SqlTable table, SqlColumn column) {

      int index = columns.IndexOf(column);
      if (index > -1) {

        ColumnInfo resultInfo = this.resultColumns[index];
        // Without separate metadata, the store's result column serves both as data and as type
        // info.
        ColumnInfo metaInfo = metaColumns == null ? resultInfo : metaColumns[index];
        SqlColumn sqlColumn = columns.Get(index);
        // The SQL column's name and alias are used when present; otherwise the store's name and
        // alias fill in.
        String name = sqlColumn.GetColumnName() == null ? resultInfo.GetColumnName() : sqlColumn.GetColumnName();
        String alias = sqlColumn.GetAlias() == null ? resultInfo.GetColumnAlias() : sqlColumn.GetAlias();
        return MetaInfo.CreateFrom(index, sqlColumn.GetTableName(), null, name, alias, metaInfo);
      } else {
   
        return null;
      }
    }
  }

  internal sealed class DefaultFunctionResolver : IFunctionResolver {

    public IFunction ResolveFunction(SqlFormulaColumn column) {
      IFunction function = null;
      return function;
    }

    public IFunction Lookup(String name, int argumentCount, String category) {
      IFunction function = null;
      return function;
    }

    public void Register(IFunction function) {
    }

    public bool IsServerSideFunction(SqlTable table, SqlFormulaColumn column) {
      for (int i = 0; i < SelectStatementExecutor.ServerSideFunctionNames.Length; i++) {
        if (StringUtil.eq(column.GetColumnName(), SelectStatementExecutor.ServerSideFunctionNames[i])) {
          return false;
        }
      }
      return true;
    }
  }

  /// <summary>
  /// Rewrites column names to fit a length limit and, if set, drops vowels, keeping the new names
  /// distinct within each table.
  /// </summary>
  class ColumnNameModifier : SqlModifier {

    private static string[] Vowels = new String[]{
      "a", "e", "i", "o", "u", "y",
      "A", "E", "I", "O", "U", "Y"
    };

    private bool removeVowels;

    private int maxLength;

    /// <summary>
    /// Keyed by resolved table full name plus "[column]" and shared across the whole statement and
    /// its subqueries, so one source column always gets the same new name.
    /// </summary>
    private TypedHashtable<String, String> nameCache;

    public ColumnNameModifier() {
      nameCache = new TypedHashtable<String, String>();
    }

    public void SetMaxLength(int length) {
      maxLength = length;
    }

    public void SetRemoveVowels(bool remove) {
      this.removeVowels = remove;
    }

    /// <summary>
    /// A column in the select list keeps its alias; the same column used elsewhere is rebuilt
    /// without one.
    /// </summary>
    override protected SqlColumn Visit(SqlColumn column) {

      if (column is SqlGeneralColumn) {

        SqlTable table = column.GetTable();
        SqlTable resolvedTable = _statement.GetResolvedTable(table == null ? null : table.GetName());
        String name = column.GetColumnName();
        String key = StringUtil.cs(resolvedTable.GetFullName() + "[" + name + "]");
        String newName;
        if (nameCache.ContainsKey(key)) {
          newName = nameCache.Get(key);
        } else {
          newName = MakeUniqueName(nameCache, resolvedTable, name, maxLength, removeVowels);
          nameCache.Replace(key, newName);
        }
        if (_statement.GetColumns().IndexOf(column) > -1) {
          return new SqlGeneralColumn(column.GetTable(), newName, column.GetAlias(), column.GetValueExpr());
        } else {
          return new SqlGeneralColumn(column.GetTable(), newName, column.GetValueExpr());
        }
      } else if (column is SqlSubQueryColumn) {
        // A subquery is cloned and modified with this same instance, so it shares nameCache; the
        // column is rebuilt only if something changed.
        SqlQueryStatement query = (SqlQueryStatement) ((SqlSubQueryExpression) column.GetExpr()).GetQuery().Clone();
        bool modified = Modify(new SqlParser(query));
        if (modified) {
          return new SqlSubQueryColumn(column.GetAlias(), new SqlSubQueryExpression(query));
        } else {
          return column;
        }
      } else {
        return base.Visit(column);
      }
    }

    /// <summary>
    /// Example: with removeVowels, "customername" loses u, o, e, a and e and becomes "cstmrnm",
    /// which is 7 characters long.
    /// </summary>
    public static String MakeUniqueName(TypedHashtable<String, String> names, SqlTable table, String name, int maxLength, bool removeVowels) {

      String result = name;
      if (removeVowels) {

        String[] vowels = Vowels;
        for (int i = 0; i < vowels.Length; i++) {

          String vowel = (String) vowels[i];
          result = result.Replace(vowel, "");
        }
      }
      if (maxLength != -1) {

        // One character is held back below the limit, so a limit of 8 lets a 7-character name
        // through unchanged. A limit of -1 skips truncation and conflict checks, while a limit of
        // 0 becomes -1 here and so only the conflict check runs.
        maxLength--;
        if (maxLength > 0 && result.Length > maxLength) {
          result = NameEquality.p(result, 0, maxLength);
        }
        if (IsNameTaken(names, table, result)) {

          result = ResolveConflict(names, table, result, maxLength);
          if (result == null) {
            throw MessageFormatter.n("ColumnNameNormalizer", "Cannot resolve the conflicted column [{0}]", name);
          }
        }
      }
      return result;
    }

    /// <summary>
    /// True when some cached entry's value equals the candidate under StringUtil.eq and its key,
    /// cut by NameEquality.p to the prefix length, matches this table's "fullname[" prefix.
    /// </summary>
    private static bool IsNameTaken(TypedHashtable<String, String> names, SqlTable table, String name) {

      if (names != null) {

        String prefix = StringUtil.cs(table.GetFullName() + "[");
        for (IHolder keys = names.GetKeyCollection(); keys.lj(); ) {

          String key = (String) keys.lQ();
          bool same = StringUtil.eq(name, names.Get(key));
          if (same && key.Length > prefix.Length) {
            String keyPrefix = NameEquality.p(key, 0, prefix.Length);
            if (StringUtil.eq(prefix, keyPrefix)) {
              return true;
            }
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Returns null when StringUtil.cl accepts the name, which makes MakeUniqueName throw.
    /// </summary>
    private static String ResolveConflict(TypedHashtable<String, String> names, SqlTable table, String name, int maxLength) {

      if (StringUtil.cl(name)) {
        return null;
      }
      String stem = NameEquality.p(name, 0, name.Length - 1);
      // Example: with a limit of 7 and a 6-character stem, room is 1, so the suffixes 0 to 9 are
      // tried. Suffix 10 is too long, and the search starts over on the shorter stem.
      int room = maxLength > 0 ? maxLength - stem.Length : int.MaxValue;
      for (int suffix = 0; true; suffix++) {

        if ((suffix+"").Length > room) {
          return ResolveConflict(names, table, stem, maxLength);
        }
        if (!IsNameTaken(names, table, stem + suffix)) {
          return (String) (stem + suffix);
        }
      }
    }
  }
}
