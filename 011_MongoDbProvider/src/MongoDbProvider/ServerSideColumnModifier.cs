/*
 * Provides SqlModifier visitors that rewrite the column lists of a parsed statement, and each one
 * passes a collection through unchanged unless its current clause matches.
 * ServerSideColumnModifier keeps select items that the function resolver accepts and replaces each
 * rejected formula with the plain columns its arguments read, optionally dropping duplicate
 * general columns. FallbackColumnModifier strips constant columns and, when the list would end up
 * empty, substitutes a single column taken from the table's first key column, its first column, or
 * a constant. AliasResolutionModifier replaces unqualified names in GROUP BY, HAVING and ORDER BY
 * that equal a select alias. FunctionArgument pairs a column descriptor with a value.
 */
using EvdeFen.Sql;

namespace MongoDbProvider{ 
    /// <summary>
    /// The constructor captures the statement's table and its plain select columns once, so the
    /// parser must already hold a statement when this is built.
    /// </summary>
    sealed class ServerSideColumnModifier : SqlModifier
    {
        private readonly IFunctionResolver functionResolver;
        private readonly SqlTable table;
        private readonly SqlParser parser;
        /// <summary>
        /// Holds only the statement's general and constant columns, in select order; ExpandColumns
        /// passes this list to ColumnBinder.p for every column it returns from an operation,
        /// criteria or condition node.
        /// </summary>
        private SqlCollection<SqlColumn> selectColumns;
        private readonly bool removeDuplicates;
        /// <summary>
        /// One comparer instance serves every duplicate lookup, so SetColumn must be called right
        /// before each FetchElement call that uses it.
        /// </summary>
        private readonly ColumnComparer<SqlColumn> comparer;
        public ServerSideColumnModifier(IFunctionResolver functionResolver, SqlParser parser, bool removeDuplicates)
        {
            this.functionResolver = functionResolver;
            this.parser = parser;
            table = this.parser.GetStatement().GetTable();
            this.removeDuplicates = removeDuplicates;
            comparer = new ColumnComparer<SqlColumn>();
            // This runs last because it reads the parser field assigned above.
            CollectSelectColumns();
        }
        /// <summary>
        /// The two-argument overload turns duplicate removal on.
        /// </summary>
        public ServerSideColumnModifier(IFunctionResolver functionResolver, SqlParser parser)
            : this(functionResolver, parser, true)
        {
        }
        private void CollectSelectColumns()
        {
            selectColumns = new SqlCollection<SqlColumn>();
            foreach (SqlColumn column in parser.GetStatement().GetColumns())
            {
                if (column is SqlGeneralColumn)
                {
                    selectColumns.Add(column);
                }
                else if (column is SqlConstantColumn)
                {
                    selectColumns.Add(column);
                }
            }
        }
        /// <summary>
        /// Works recursively: general, constant and value nodes are true, compound nodes are true
        /// only if every child is, and formulas are decided by the resolver against the captured
        /// table. A formula's own parameters are not inspected here. For example, a + UPPER(b) is
        /// false when the resolver rejects UPPER, because the right side fails.
        /// </summary>
        private bool IsServerSideExpression(SqlExpression expression, IFunctionResolver resolver)
        {
            SqlOperationColumn operationColumn;
            SqlOperationExpression operation;
            SqlCondition condition;
            SqlConditionNot conditionNot;
            SqlFormulaColumn formula;
            bool result;
            if(expression is SqlGeneralColumn)
            {
                result=true;
            }
            else if(expression is SqlConstantColumn)
            {
                result=true;
            }
            else if(expression is SqlValueExpression)
            {
                result=true;
            }
            else if(expression is SqlOperationColumn)
            {
                operationColumn=(SqlOperationColumn)expression;
                // The explicit cast throws InvalidCastException if the wrapped expression is not
                // an SqlOperationExpression.
                operation=(SqlOperationExpression)operationColumn.GetExpr();
                result=IsServerSideExpression(operation.GetLeft(), resolver)&&IsServerSideExpression(operation.GetRight(), resolver);
            }
            else if(expression is SqlCondition)
            {
                condition=(SqlCondition)expression;
                result=IsServerSideExpression(condition.GetLeft(), resolver)&&IsServerSideExpression(condition.GetRight(), resolver);
            }
            else if(expression is SqlConditionNot)
            {
                conditionNot=(SqlConditionNot)expression;
                result=IsServerSideExpression(conditionNot.GetCondition(), resolver);
            }
            else if(expression is SqlCriteria)
            {
                result=IsServerSideExpression(((SqlCriteria)expression).GetLeft(), resolver)&&IsServerSideExpression(((SqlCriteria)expression).GetRight(), resolver);
            }
            else if(!(expression is SqlFormulaColumn))
            {
                result=true;
            }
            else
            {
                formula=(SqlFormulaColumn)expression;
                if(!resolver.IsServerSideFunction(table, formula))
                {
                    result=false;
                }
                else
                {
                    result=true;
                }
            }
            return result;
        }
        /// <summary>
        /// Acts only in the COLUMNS clause. An element is kept if it is not a formula, if its name
        /// is a known aggregation, or if the resolver accepts it. Any other element is replaced by
        /// its expansion.
        /// </summary>
        protected override SqlCollection<TElement> Visit<TElement>(SqlCollection<TElement> columns)
        {
            SqlCollection<TElement> result;
            bool expanded;
            SqlCollection<SqlColumn> matches;
            TElement element;
            bool keep;
            SqlCollection<SqlColumn> expandedColumns;
            if(!(_clause==CLAUSE_TYPE.COLUMNS))
            {
                return columns;
            }
            result=new SqlCollection<TElement>();

            expanded=false;
            matches=new SqlCollection<SqlColumn>();
            foreach(TElement item in columns)
            {
                element=item;
                keep=false;
                
                if(!(element is SqlFormulaColumn))
                {
                    keep=true;
                }
                // The first test keeps every non-formula element, so only formula columns reach
                // this test and the next one.
                if(!keep && ( element is SqlFormulaColumn ) && SqlUtilities.IsKnownAggragation( ( (SqlFormulaColumn)(object)element ).GetColumnName() ))
                {
                    keep=true;
                }
                if(!keep && IsServerSideExpression((SqlExpression)(object)element, this.functionResolver))
                {
                    keep=true;
                }
                if(keep)
                {
                    // FetchElement gathers the result entries that compare as 0 to the candidate,
                    // and the candidate is added only if there are none. Only SqlGeneralColumn
                    // entries can ever match, so repeated constants or formulas are all kept.
                    if(removeDuplicates)
                    {
                        comparer.SetColumn((SqlColumn)(object)element);
                        matches.Clear();
                        SqlUtilities.FetchElement<SqlColumn>((SqlCollection<SqlColumn>)(object)result, matches, comparer);
                        if(0==matches.Size())
                        {
                            result.Add(element);
                        }
                    }
                    else
                    {
                        {
                            result.Add(element);
                        }
                    }
                }
                else
                {
                    // Example with removeDuplicates on and UPPER rejected: [name, UPPER(code)]
                    // becomes [name, code]. [code, UPPER(code)] becomes [code] when both code
                    // columns share name, alias and table.
                    expandedColumns=this.ExpandColumns((SqlExpression)(object)element, this.selectColumns, this.functionResolver);
                    foreach(SqlColumn column in expandedColumns)
                    {
                        if (removeDuplicates)
                        {
                            comparer.SetColumn(column);
                            matches.Clear();
                            SqlUtilities.FetchElement<SqlColumn>((SqlCollection<SqlColumn>)(object)result, matches, comparer);
                            if(0==matches.Size())
                            {
                                result.Add( (TElement)(object)column);
                            }
                        }
                        else
                        {
                            {
                                result.Add( (TElement)(object)column);
                            }
                        }
                    }
                    expanded=true;
                }
            }
            // When nothing was expanded, the original collection is returned. Duplicates skipped
            // in result are then ignored, and a list without rejected formulas stays untouched.
            if(expanded)
            {
                return result;
            }
            return columns;
        }
        /// <summary>
        /// Returns the columns an expression reads, left before right. Formula parameters are
        /// concatenated without ColumnBinder.p, while operation, criteria and condition sides each
        /// go through ColumnBinder.p with the given columns. An expression that matches no branch
        /// yields an empty list.
        /// </summary>
        private SqlCollection<SqlColumn> ExpandColumns(SqlExpression expression, SqlCollection<SqlColumn> columns, IFunctionResolver resolver)
        {
            SqlCollection<SqlColumn> result=new SqlCollection<SqlColumn>();
            SqlFormulaColumn formula;
            SqlExpression parameter;
            SqlCollection<SqlColumn> found;
            SqlOperationExpression operation;
            SqlExpression left;
            SqlCollection<SqlColumn> leftColumns;
            SqlExpression right;
            SqlCollection<SqlColumn> rightColumns;
            // This test comes first, so a column subtree that passes the server-side check is
            // returned whole, and only rejected subtrees are broken into their parts.
            if(expression is SqlColumn && this.IsServerSideExpression(expression, resolver))
            {
                result.Add((SqlColumn)expression);
                return result;
            }
            if(expression is SqlFormulaColumn)
            {
                formula=(SqlFormulaColumn)expression;
                foreach(SqlExpression item in formula.GetParameters())
                {
                    parameter=item;
                    found=this.ExpandColumns(parameter, columns, resolver);
                    foreach(SqlColumn column in found)
                    {
                        result.Add(column);
                    }
                }
                return result;
            }
            // An operation column is unwrapped so that the next test handles its inner expression.
            if(expression is SqlOperationColumn)
            {
                expression=((SqlOperationColumn)expression).GetExpr();
            }
            if(expression is SqlOperationExpression)
            {
                operation=(SqlOperationExpression)expression;
                left=operation.GetLeft();
                leftColumns=this.ExpandColumns(operation.GetLeft(), columns, resolver);
                foreach(SqlColumn column in leftColumns)
                {
                    // Each column from both sides is passed through ColumnBinder.p together with
                    // the select columns.
                    result.Add(ColumnBinder.p(column, columns));
                }
                right=operation.GetRight();
                rightColumns=this.ExpandColumns(right, columns, resolver);
                foreach(SqlColumn column in rightColumns)
                {
                    result.Add(ColumnBinder.p(column, columns));
                }
                return result;
            }
            if(expression is SqlGeneralColumn)
            {
                result.Add(ColumnBinder.p((SqlGeneralColumn)expression, columns));
                return result;
            }
            if(expression is SqlCriteria)
            {
                found=this.ExpandColumns(((SqlCriteria)expression).GetLeft(), columns, resolver);
                foreach(SqlColumn column in found)
                {
                    result.Add(ColumnBinder.p(column, columns));
                }
                found=this.ExpandColumns(((SqlCriteria)expression).GetRight(), columns, resolver);
                foreach(SqlColumn column in found)
                {
                    result.Add(ColumnBinder.p(column, columns));
                }
                return result;
            }
            if(expression is SqlCondition)
            {
                found=this.ExpandColumns(((SqlCondition)expression).GetLeft(), columns, resolver);
                foreach(SqlColumn column in found)
                {
                    result.Add(ColumnBinder.p(column, columns));
                }
                found=this.ExpandColumns(((SqlCondition)expression).GetRight(), columns, resolver);
                foreach(SqlColumn column in found)
                {
                    result.Add(ColumnBinder.p(column, columns));
                }
                return result;
            }
            if(expression is SqlConditionNot)
            {
                found=this.ExpandColumns(((SqlConditionNot)expression).GetCondition(), columns, resolver);
                foreach(SqlColumn column in found)
                {
                    result.Add(ColumnBinder.p(column, columns));
                }
                return result;
            }
            return result;
        }
        /// <summary>
        /// CompareTo is used only as an equality test: it returns 0 on a match and -1 otherwise,
        /// never a positive order. A match needs other to be an SqlGeneralColumn, with alias and
        /// column name equal by StringUtil.eq. Their tables must both be null, or have equal alias
        /// and name. A null other, or no prior SetColumn, gives -1.
        /// </summary>
        private sealed class ColumnComparer<TColumn>:ISqlElementComparable<TColumn> where TColumn:SqlColumn
        {
            SqlColumn column;
            public void SetColumn(SqlColumn value)
            {
                column=value;
            }
            public int CompareTo(TColumn other)
            {
                if( other==null||null==column)
                {
                    return -1;
                }
                if(!(other is SqlGeneralColumn))
                {
                    return -1;
                }
                if(!StringUtil.eq(column.GetAlias(), other.GetAlias()))
                {
                    return -1;
                }
                if(!StringUtil.eq(column.GetColumnName(), other.GetColumnName()))
                {
                    return -1;
                }
                // A table present on only one side counts as a difference.
                if(column.GetTable()==null&&other.GetTable()==null)
                {
                    return 0;
                }
                if(column.GetTable()!=null&&other.GetTable()!=null&&StringUtil.eq(column.GetTable().GetAlias(), other.GetTable().GetAlias())&&StringUtil.eq(column.GetTable().GetName(), other.GetTable().GetName()))
                {
                    return 0;
                }
                return -1;
            }
        }
    }
    /// <summary>
    /// The table is read from the parser at call time, and the connection, when present, supplies
    /// its column metadata.
    /// </summary>
    sealed class FallbackColumnModifier : SqlModifier
    {
        private IDataConnection connection;
        private bool keepConstants;
        private SqlParser parser;
        public FallbackColumnModifier(SqlParser parser, bool keepConstants, IDataConnection connection)
        {
            this.parser=parser;
            this.keepConstants=keepConstants;
            this.connection=connection;
        }
        protected override SqlCollection<TElement> Visit<TElement>(SqlCollection<TElement> columns)
        {
            SqlCollection<TElement> result;
            bool removed;
            TElement element;
            SqlTable table;
            ColumnInfo[] tableColumns;
            SqlColumn fallback;
            if(!(_clause==CLAUSE_TYPE.COLUMNS))
            {
                return columns;
            }
            result=new SqlCollection<TElement>();
           
            removed=false;
            foreach(TElement item in columns)
            {
                element=item;
                // Constants are dropped unless keepConstants is set.
                if(element is SqlConstantColumn && !keepConstants)
                {
                    removed=true;
                }
                else
                {
                    result.Add(element);
                }
            }
            // A non-empty list with nothing removed is returned as is. The fallback below runs
            // only when the list is empty after filtering, which includes an input that was empty
            // to begin with.
            if(!removed&&0!=columns.Size())
            {
                return columns;
            }
            if(result.Size()>0)
            {
                return result;
            }
            table=this.parser.GetStatement().GetTable();
            // Without a connection there is no schema to consult, so a constant COLUMN0 with
            // numeric value 1 is used. This check precedes the table check, so it applies even
            // when there is no table.
            if(this.connection==null)
            {
                result.Add((TElement)(object)new SqlConstantColumn("COLUMN0", new SqlValueExpression(SqlValueType.NUMBER, "1")));
                return result;
            }
            // With a connection but no table, the empty list is returned unchanged.
            if(null==table)
            {
                return result;
            }
            tableColumns=this.connection.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
            fallback=null;
            // The first key column in the connection's order wins, and the loop breaks as soon as
            // one is set.
            foreach(ColumnInfo info in tableColumns)
            {
                if(info.GetIsKey())
                {
                    fallback=new SqlGeneralColumn(table, info.GetColumnName(), info.GetColumnName());
                }
                if(fallback!=null)
                {
                    break;
                }
            }
            // Example: for columns [id, name] with no key, the fallback is id, and a table with no
            // columns gets the constant COLUMN0.
            if(fallback==null)
            {
                if(tableColumns.Length>0)
                {
                    fallback=new SqlGeneralColumn(table, tableColumns[0].GetColumnName(), tableColumns[0].GetColumnName());
                }
                else
                {
                    fallback=new SqlConstantColumn("COLUMN0", new SqlValueExpression(SqlValueType.NUMBER, "1"));
                }
            }
            result.Add((TElement)(object)fallback);
            return result;
        }
    }
    sealed class AliasResolutionModifier : SqlModifier
    {
        /// <summary>
        /// This stays null when no column has an alias, which lets Visit return every column
        /// unchanged.
        /// </summary>
        private SqlCollection<SqlColumn> aliasedColumns;
        private readonly SqlCollection<SqlColumn> columns;

        public AliasResolutionModifier(SqlCollection<SqlColumn> columns)
        {
            this.columns=columns;
            foreach(SqlColumn column in this.columns)
            {
                if(column.HasAlias())
                {
                    if(aliasedColumns==null)
                    {
                        aliasedColumns=new SqlCollection<SqlColumn>();
                    }
                    aliasedColumns.Add(column);
                }
            }
        }
        protected override SqlColumn Visit(SqlColumn column)
        {
            SqlColumn match, resolved;
            if(aliasedColumns==null)
            {
                return column;
            }
            // Resolution goes on only when _statuses.a() is true or the clause reported by
            // _statuses.n() is NONE.
            if(!(_statuses.a()||_statuses.n().Clause==CLAUSE_TYPE.NONE))
            {
                return column;
            }
            // Only names in HAVING, GROUP BY and ORDER BY are candidates.
            if(_clause!=CLAUSE_TYPE.HAVING&&_clause!=CLAUSE_TYPE.GROUPBY&&_clause!=CLAUSE_TYPE.ORDERBY)
            {
                return column;
            }
            if(column is SqlGeneralColumn)
            {
                // Table-qualified names are never treated as aliases.
                if(column.GetTable()!=null)
                {
                    return column;
                }
                match=null;
                // The first aliased column whose alias equals this name wins. For example, in
                // SELECT price*qty AS total … ORDER BY total, the unqualified name total matches
                // the aliased column.
                foreach(SqlColumn aliased in aliasedColumns)
                {
                    if(StringUtil.eq(aliased.GetAlias(), column.GetColumnName()))
                    {
                        match=aliased;
                        break;
                    }
                }
                if(match!=null)
                {
                    // The replacement is built from the matched select column, and a name with no
                    // match is returned unchanged.
                    resolved=(SqlColumn)new ColumnAliasBuilder().B(match).c();
                 
                    column=resolved;
                }
                return column;
            }
            // Only non-general columns reach the base visitor, since general columns return above
            // without it.
            return base.Visit(column);
        }
    }
    /// <summary>
    /// Both values are set only in the constructor and returned unchanged by the two getters,
    /// including when they are null.
    /// </summary>
    class FunctionArgument : IFunctionArg
    {
        private ColumnInfo column;
        private SqlValue value;
        public FunctionArgument(ColumnInfo column, SqlValue value)
        {
            this.column=column;
            this.value=value;
        }
        public ColumnInfo GetDynamicBinding()
        {
            ColumnInfo result;
            result=this.column;
            return result;
        }
        public SqlValue GetStaticBinding()
        {
            SqlValue result;
            result=value;
            return result;
        }
    }
}
