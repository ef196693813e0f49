/*
 * Runs statements against a cache reached through Context.nK().R(). InitializeStatement maps the
 * table name through ColumnTypeInfo.u and clones the parser onto that table. For an INSERT it also
 * sets up a prepared statement and per-column value converters. OpenResultSet then picks the
 * action by statement type: inserts fill one cache record, and CREATE, DELETE and DROP call the
 * matching cache method. Any other statement is executed as a query on the cache.
 * InitializeStatement must run before OpenResultSet, because the insert path depends on the fields
 * it sets.
 */
using System;
using System.Data.Common;
using EvdeFen.Sql;

namespace MongoDbProvider
{
    /// <summary>
    /// Provides facilities for running statements against the cached result tables.
    /// </summary>
    internal sealed class InsertCommand2 : QueryExecutor2
    {
        private PreparedStatement preparedStatement;

        /// <summary>
        /// There is one slot per INSERT column, in column order. A slot stays null unless that
        /// column needs conversion, and GetValueString then uses the plain string form.
        /// </summary>
        private ValueConverter[] converters;

        public override IDataStatement PrepareStatement()
        {
            // The hooks run in a fixed order. InitializeStatement runs after both prepare hooks,
            // so the parser and table rewrite happen before Statement is built from Parser.
            this.OnBeginPrepare();

            this.OnApplyPrepare();
            this.InitializeStatement();

            this.Statement = (IDataStatement)new DataStatement(this.Context, new SQLQuery(Parser, 1));
            IDataStatement result = null;

            return result;
        }

        protected internal override void InitializeStatement()
        {
            if (Parser.GetStatement() == null) {
                return;
            }

            string tableName = Parser.GetStatement().GetTableName();

            if (tableName != null) {
                tableName = ColumnTypeInfo.u(tableName);
                // The mapped name is combined with the catalog and schema of the current
                // ResolvedTable, so ResolvedTable must already be set.
                this.ResolvedTable = new SqlTable(this.ResolvedTable.GetCatalog(), this.ResolvedTable.GetSchema(), tableName);

                // For the LastResultInfo table, w() is called on the context's R() connection
                // whenever its O check for that name fails. This happens before the statement is
                // used.
                if (StringUtil.eq("LastResultInfo", tableName)) {
                    var connection = Context.R();
                    if (!connection.O("LastResultInfo")) {
                        connection.w();
                    }
                }

                // The parser is cloned before SetTable, so the rewrite does not change the
                // statement held by the original parser.
                var source = (SqlParser)Parser.Clone();
                source.GetStatement().SetTable(this.ResolvedTable);
                Parser = source;

                if (Parser.GetInsert() != null) {
                    var tableMetadata = this.LoadTableMetadata();
                    var columns = Parser.GetInsert().GetColumns();
                    int size = columns.Size();
                    this.converters = new ValueConverter[size];
                    this.preparedStatement = this.Context.nK().R().n(this.ResolvedTable, true);

                    for (int i = 0; i < size; i++) {
                        var col = columns.Get(i);

                        this.preparedStatement.x(col);

                        // A converter is added only for literal string values, never for
                        // parameters. The column must also appear in the loaded metadata with data
                        // type 5, 6, 7, 8 or 15. If metadata failed to load, every slot stays
                        // null.
                        if (!col.IsValueParameter() && col.EvaluateValue().GetOriginalValue() is string) {
                            if (tableMetadata != null && tableMetadata.R(col.GetColumnName())) {
                                var columnInfo = tableMetadata.Y(col.GetColumnName());
                                var dataType = columnInfo.GetDataType();
                                if (7 == dataType || 8 == dataType || 15 == dataType || 6 == dataType || 5 == dataType) {
                                    var scale = columnInfo.GetScale();
                                    this.converters[i] = new ValueConverter(this.Context.WG(), this.Context.Wj(), dataType, scale);
                                }
                            }
                        }
                    }
                }
            }
        }

        protected internal override IResultSet OpenResultSet()
        {
            var cache = this.Context.nK().R();
            var statement = Parser.GetStatement();

            IResultSet result;
            if (statement is SqlInsertStatement) {
                // The row is stored through the prepared statement built in InitializeStatement.
                result = this.InsertRow((SqlInsertStatement)(object)statement, this.preparedStatement);
            }
            else if (statement is SqlCreateTableStatement) {
                cache.D((SqlCreateTableStatement)(object)statement);

                result = new ResultSetBuilder(this.Context, null).T(0).k();
            }
            else if (statement is SqlDeleteStatement) {
                cache.Y((SqlDeleteStatement)(object)statement);

                result = new ResultSetBuilder(this.Context, null).T(0).k();
            }
            else if (statement is SqlDropStatement) {
                cache.n((SqlDropStatement)(object)statement);

                result = new ResultSetBuilder(this.Context, null).T(0).k();
            }
            else {
                this.Statement = cache.CreateStatement(new SQLQuery(Parser, Variant, null, null));

                result = cache.ExecuteQuery(this.Statement, Parameters, Mode);
            }

            return result;
        }

        private IResultSet InsertRow(SqlInsertStatement statement, PreparedStatement binder)
        {
            var columns = statement.GetColumns();
            int prmIndex = 0;

            // Without a prepared statement, no record is written, but the result still reports a
            // count of 1.
            if (this.preparedStatement != null) {
                var record = new RowValues(binder.c());
                record.u(binder.c());

                for (int i = 0; i < columns.Size(); i++) {
                    var col = columns.Get(i);

                    int columnIndex = binder.a(col.GetColumnName());

                    string value = null;

                    // in case the column value is the parameter.
                    if (col.IsValueParameter()) {
                        // Parameters are consumed in order, and only by parameter columns. For
                        // example, VALUES (?, 'a', ?) binds column 0 to Parameters[0] and column 2
                        // to Parameters[1]. Running out of parameters, or finding a null one,
                        // throws a binding error naming the parameter.
                        if (prmIndex >= Parameters.Size()) {
                            throw new ResolverException("EvdeFenStatement", MessageFormatter.v("Unable to bind the parameter: {0}.", new object[] { ((SqlValueExpression)col.GetValueExpr()).GetParameterName() }));
                        }

                        var p = Parameters.Get(prmIndex++);

                        if (p == null) {
                            throw new ResolverException("EvdeFenStatement", MessageFormatter.v("Unable to bind the parameter: {0}.", new object[] { ((SqlValueExpression)col.GetValueExpr()).GetParameterName() }));
                        }

                        // Parameter values are converted to text using the
                        // SourceDatetimeStringFormat option (falling back to
                        // SqlValue.DEFAULTDATETIMEFORMAT) and the current culture.
                        value = SqlValue.GetValueAsString(p.GetOriginalValue(), null, this.Context.yP(DbOptions.SourceDatetimeStringFormat, SqlValue.DEFAULTDATETIMEFORMAT), System.Globalization.CultureInfo.CurrentCulture);
                    }
                    // in case the column value is straight value (not the parameter).
                    else {
                        value = this.GetValueString(col, i);
                        if (value == null) {
                            // A literal that produces no string is stored as PipelineRunner.ddb,
                            // not as null.
                            value = PipelineRunner.ddb;
                        }
                    }

                    // The value is placed at the binder's index for the column name. That index
                    // can differ from the column's position in the INSERT list.
                    record.D(columnIndex, value);
                }

                binder.T(record);
            }

            var result = new ResultSetBuilder(this.Context, null).T(1).k();
            return result;
        }

        private TableMetadata LoadTableMetadata()
        {
            var tableName = ResolvedTable.GetName();

            if (tableName != null) {
                tableName = ColumnTypeInfo.u(tableName);
            }

            var options = new ColumnQueryOptions();

            options.X = true;
            options.k = false;
            options.P = false;

            TableMetadata result;
            try {
                // Any failure while reading column information is logged through Context.L, and
                // null is returned. The insert then goes ahead without converters.
                result = new TableMetadata(Context.P(ResolvedTable.GetCatalog(), ResolvedTable.GetSchema(), tableName, options));
            }
            catch (Exception ex) {
                this.Context.L(StringUtil.Pd(ex), 1, "META", "Cache ");
                result = null;
            }

            return result;
        }

        private string GetValueString(SqlColumn column, int index)
        {
            var value = column.EvaluateValue();

            var objValue = value.GetOriginalValue();
            string valueAsString;
            // An SQL NULL always becomes null, even when a converter exists for the column. The
            // converter is used only for string values. All other values use the value's own
            // string form.
            if (value.GetValueType() == SqlValueType.NULL) {
                valueAsString = null;
            }
            else if (objValue is string && converters[index] != null) {
                valueAsString = converters[index].Convert((string)objValue);
            }
            else {
                valueAsString = value.GetValueAsString(null);
            }

            return valueAsString;
        }

    }

    /// <summary>
    /// Turns a literal string into the form the cache expects. The value is passed through
    /// sourceProvider.T with the stored data type and scale, and the outcome is handed to
    /// targetProvider.IT. InsertCommand2 creates it with Context.WG() as target and Context.Wj() as
    /// source.
    /// </summary>
    internal sealed class ValueConverter
    {
        private ValueProvider targetProvider;
        private ValueProvider sourceProvider;
        private int dataType;
        private int scale;

        public ValueConverter(ValueProvider target, ValueProvider source, int dataType, int scale)
        {
            targetProvider = target;
            sourceProvider = source;
            this.dataType = dataType;
            this.scale = scale;
        }


        public string Convert(string value)
        {
            object converted = sourceProvider.T(value, this.dataType, scale);

            return targetProvider.IT(converted);
        }

    }
}
