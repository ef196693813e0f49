/*
 * Defines normalization rules that use IsApplicable to decide whether a SQL statement needs a
 * rewrite. Apply then hands the statement to a chain of statement processors or to a parser-based
 * modifier, and most failures go into a shared error list instead of being thrown.
 * SubqueryDetector walks a statement to report IN-select and EXISTS conditions, and these decide
 * whether SemiAntiJoinInRule or SemiAntiJoinExistsRule fires. ColumnTableResolver is a processor
 * stage that binds each unqualified column in a SELECT to the one table that owns it, working
 * clause by clause through its nested ResolutionContext. The context keeps only the first
 * ambiguous or unknown column, and that error is thrown only for join queries.
 */
using System;
using System.Collections.Generic;
namespace SqlFunctions
{
    internal sealed class SemiAntiJoinInRule : NormalizationRule
    {
        /// <summary>
        /// The list comes from the caller and is handed to every processor built in Apply, so
        /// failures from all stages collect in one place.
        /// </summary>
        private IList<Exception> errors;

        public SemiAntiJoinInRule(EvdeFen.Sql.IDataMetadata metadata, IList<Exception> errors) : base(EvdeFen.Sql.NormalizationOptions.SemiAntiJoinIN, metadata)
        {
            this.errors = errors;
        }

        protected internal override void Apply(EvdeFen.Sql.SqlStatement statement)
        {
            // Processors are built from the innermost outward, and each constructor receives the
            // previous processor as its next stage. SemiJoinNormalizer gets null for its next
            // stage, and SubQueryFlattener is the outermost object and the one Run is invoked on.
            StatementProcessorBase processor = new SemiJoinNormalizer(EvdeFen.Sql.NormalizationOptions.SemiAntiJoinIN, null, errors);
            processor = new SubQueryFlattener2(processor, errors);
            processor = new WildcardExpander(processor, errors);
            processor = new SubQueryFlattener(processor, errors);
            // Run takes a query statement, so this rule requires a SqlQueryStatement. Any other
            // type fails the cast before any processor runs, and with no try block here the
            // exception reaches the caller.
            processor.Run((EvdeFen.Sql.SqlQueryStatement) statement, this.Metadata);
        }

        protected internal override bool IsApplicable(EvdeFen.Sql.SqlStatement statement)
        {
            SubqueryDetector detector = new SubqueryDetector();
            // A failure during the walk is stored in errors instead of being thrown. The answer
            // then reflects only the conditions seen before the failure.
            try
            {
                statement.Accept(detector);
            }
            catch (Exception ex)
            {
                errors.Add(ex);
            }

            // Only IN-select conditions count here; EXISTS conditions are handled by
            // SemiAntiJoinExistsRule.
            return detector.HasInSelect();
        }
    }

    /// <summary>
    /// Visitor that only records flags. Each flag starts false and is only ever set to true, so
    /// visiting a node again cannot change the result.
    /// </summary>
    internal sealed class SubqueryDetector : EvdeFen.Sql.ISqlQueryVisitor
    {
        private bool hasExists = false;
        private bool hasInSelect = false;
        private bool hasDistinct = false;

        public void Visit(EvdeFen.Sql.SqlTable table)
        {
            if (table == null)
            {
                return;
            }

            // A derived table is entered by handing this same visitor to its inner query, so
            // conditions inside it also set the flags. A failure there is wrapped in LogException
            // and rethrown.
            if (table.IsNestedQueryTable())
            {
                try
                {
                    table.GetQuery().Accept(this);
                }
                catch (Exception ex)
                {
                    throw new LogException(null, null, ex);
                }
            }

            if (table.IsNestedJoinTable())
            {
                Visit(table.GetNestedJoin());
            }

            // Walks the join chain one link at a time. Visit on the joined table also walks that
            // table's own joins, so later tables in the chain are visited more than once; the
            // flags never reset, so the result is the same.
            while (table.HasJoin())
            {
                EvdeFen.Sql.SqlJoin join = table.GetJoin();
                Visit(join.GetTable());
                table = join.GetTable();
            }
        }

        public void Visit(EvdeFen.Sql.SqlStatement statement)
        {
            // DISTINCT is recorded only for query statements; other statement kinds leave the flag
            // unchanged.
            if (statement is EvdeFen.Sql.SqlQueryStatement && ((EvdeFen.Sql.SqlQueryStatement) statement).IsDistinct())
            {
                this.hasDistinct = true;
            }
        }

        public void Visit(EvdeFen.Sql.SqlColumn column)
        {
        }

        /// <summary>
        /// Only the node's runtime type is checked, and its operands are not examined here.
        /// </summary>
        public void Visit(EvdeFen.Sql.SqlConditionNode condition)
        {
            if (condition is EvdeFen.Sql.SqlConditionExists)
            {
                hasExists = true;
            }

            if (condition is EvdeFen.Sql.SqlConditionInSelect)
            {
                this.hasInSelect = true;
            }
        }

        public bool HasExists()
        {
            return hasExists;
        }

        public bool HasInSelect()
        {
            return this.hasInSelect;
        }

        public bool HasDistinct()
        {
            return this.hasDistinct;
        }
    }

    internal sealed class SemiAntiJoinExistsRule : NormalizationRule
    {
        private IList<Exception> errors;

        public SemiAntiJoinExistsRule(EvdeFen.Sql.IDataMetadata metadata, IList<Exception> errors) : base(EvdeFen.Sql.NormalizationOptions.SemiAntiJoinEXISTS, metadata)
        {
            this.errors = errors;
        }

        protected internal override void Apply(EvdeFen.Sql.SqlStatement statement)
        {
            StatementProcessorBase processor = new SemiJoinNormalizer(EvdeFen.Sql.NormalizationOptions.SemiAntiJoinEXISTS, null, errors);
            processor = new SubQueryFlattener2(processor, errors);
            processor = new WildcardExpander(processor, errors);
            processor = new SubQueryFlattener(processor, errors);
            processor.Run((EvdeFen.Sql.SqlQueryStatement) statement, this.Metadata);
        }

        protected internal override bool IsApplicable(EvdeFen.Sql.SqlStatement statement)
        {
            SubqueryDetector detector = new SubqueryDetector();
            try
            {
                statement.Accept(detector);
            }
            catch (Exception ex)
            {
                errors.Add(ex);
            }

            // Same detection pass as the IN rule, but this rule fires on EXISTS conditions.
            return detector.HasExists();
        }
    }

    internal sealed class FunctionSubstituteRule : NormalizationRule
    {
        private IList<Exception> errors;

        public FunctionSubstituteRule(EvdeFen.Sql.IDataMetadata metadata, IList<Exception> errors) : base(EvdeFen.Sql.NormalizationOptions.FunctionSubstitute, metadata)
        {
            this.errors = errors;
        }

        protected internal override void Apply(EvdeFen.Sql.SqlStatement statement)
        {
            try
            {
                // Any exception, including a cast failure when the statement is not a query, is
                // stored in errors. The statement keeps whatever changes were made before the
                // failure.
                SubstituteFunctions((EvdeFen.Sql.SqlQueryStatement) statement);
            }
            catch (Exception ex)
            {
                errors.Add(ex);
            }
        }

        protected internal override bool IsApplicable(EvdeFen.Sql.SqlStatement statement)
        {
            // Every query statement qualifies even without columns and a table. The
            // HasColumnsAndTable test only adds non-query statements that have both; those then
            // fail the cast in Apply, and the exception is caught there.
            return NormalizationRule.HasColumnsAndTable(statement) || statement is EvdeFen.Sql.SqlQueryStatement;
        }

        private static EvdeFen.Sql.SqlQueryStatement SubstituteFunctions(EvdeFen.Sql.SqlQueryStatement query)
        {
            // A UNION is handled by recursing into both sides, so nested unions are rewritten
            // branch by branch and the union node itself is returned unchanged.
            if (query is EvdeFen.Sql.SqlSelectUnionStatement)
            {
                EvdeFen.Sql.SqlSelectUnionStatement union = (EvdeFen.Sql.SqlSelectUnionStatement) query;
                EvdeFen.Sql.SqlQueryStatement left = union.GetLeft();
                EvdeFen.Sql.SqlQueryStatement right = union.GetRight();
                SubstituteFunctions(left);
                SubstituteFunctions(right);
                return query;
            }

            // A single SELECT is rewritten in place through a parser wrapped around the query; the
            // modifier's return value is not read here.
            RuleChainModifier modifier = new RuleChainModifier();
            EvdeFen.Sql.SqlParser parser = new EvdeFen.Sql.SqlParser(query);
            modifier.Modify(parser);
            // The cast comes after the modification, so a query that is neither a union nor a
            // select is still modified before the InvalidCastException that Apply catches. The
            // value returned is the same reference as the argument.
            EvdeFen.Sql.SqlSelectStatement select = (EvdeFen.Sql.SqlSelectStatement) query;
            EvdeFen.Sql.SqlQueryStatement result = select;
            return result;
        }
    }

    internal sealed class RemoveDistinctIfColumnUniqueRule : NormalizationRule
    {
        private IList<Exception> errors;

        public RemoveDistinctIfColumnUniqueRule(EvdeFen.Sql.IDataMetadata metadata, IList<Exception> errors) : base(EvdeFen.Sql.NormalizationOptions.RemoveDistinctIfColumnUnique, metadata)
        {
            this.errors = errors;
        }

        protected internal override void Apply(EvdeFen.Sql.SqlStatement statement)
        {
            // The simplifier gets the rule's metadata and visits the statement directly. Its
            // exceptions are recorded in errors instead of being thrown.
            KeyColumnSimplifier simplifier = new KeyColumnSimplifier(this.Metadata);
            try
            {
                statement.Accept(simplifier);
            }
            catch (Exception ex)
            {
                this.errors.Add(ex);
            }
        }

        protected internal override bool IsApplicable(EvdeFen.Sql.SqlStatement statement)
        {
            return NormalizationRule.HasColumnsAndTable(statement);
        }
    }

    internal sealed class StrExprOrderByRule : NormalizationRule
    {
        private IList<Exception> errors;

        public StrExprOrderByRule(EvdeFen.Sql.IDataMetadata metadata, IList<Exception> errors) : base(EvdeFen.Sql.NormalizationOptions.StrExprOrderBy, metadata)
        {
            this.errors = errors;
        }

        protected internal override void Apply(EvdeFen.Sql.SqlStatement statement)
        {
            try
            {
                // A new resolver and parser are built for each call, so no state carries over from
                // one statement to the next.
                new OrderByAliasResolver().Modify(new EvdeFen.Sql.SqlParser(statement));
            }
            catch (Exception ex)
            {
                errors.Add(ex);
            }
        }

        protected internal override bool IsApplicable(EvdeFen.Sql.SqlStatement statement)
        {
            return NormalizationRule.HasColumnsAndTable(statement);
        }
    }

    internal sealed class WrapSubExprRule : NormalizationRule
    {
        private IList<Exception> errors;

        public WrapSubExprRule(EvdeFen.Sql.IDataMetadata metadata, IList<Exception> errors) : base(EvdeFen.Sql.NormalizationOptions.WrapSubExpr, metadata)
        {
            this.errors = errors;
        }

        protected internal override void Apply(EvdeFen.Sql.SqlStatement statement)
        {
            try
            {
                // As in StrExprOrderByRule, each call gets a new modifier and parser, and failures
                // are collected in errors.
                new SubQueryColumnModifier().Modify(new EvdeFen.Sql.SqlParser(statement));
            }
            catch (Exception ex)
            {
                errors.Add(ex);
            }
        }

        protected internal override bool IsApplicable(EvdeFen.Sql.SqlStatement statement)
        {
            return NormalizationRule.HasColumnsAndTable(statement);
        }
    }

    internal sealed class ConcatFlattenRule : NormalizationRule
    {
        private IList<Exception> errors;

        public ConcatFlattenRule(EvdeFen.Sql.IDataMetadata metadata, IList<Exception> errors) : base(EvdeFen.Sql.NormalizationOptions.ConcatFlatten, metadata)
        {
            this.errors = errors;
        }

        protected internal override void Apply(EvdeFen.Sql.SqlStatement statement)
        {
            // A single processor with no next stage. There is no try block, so anything Run throws
            // goes to the caller instead of into errors.
            StatementProcessorBase processor = new ConcatColumnRewriter(null, errors);
            processor.Run((EvdeFen.Sql.SqlQueryStatement) statement, this.Metadata);
        }

        protected internal override bool IsApplicable(EvdeFen.Sql.SqlStatement statement)
        {
            return NormalizationRule.HasColumnsAndTable(statement);
        }
    }

    internal sealed class ExpandAsteriskRule : NormalizationRule
    {
        private IList<Exception> errors;

        public ExpandAsteriskRule(EvdeFen.Sql.IDataMetadata metadata, IList<Exception> errors) : base(EvdeFen.Sql.NormalizationOptions.ExpandAsterisk, metadata)
        {
            this.errors = errors;
        }

        protected internal override void Apply(EvdeFen.Sql.SqlStatement statement)
        {
            // WildcardExpander is the inner stage, and SubQueryFlattener wraps it and is the
            // object Run is called on. The extra true argument is passed to WildcardExpander only
            // in this rule.
            StatementProcessorBase processor = new WildcardExpander(null, errors, true);
            processor = new SubQueryFlattener(processor, errors);
            processor.Run((EvdeFen.Sql.SqlQueryStatement) statement, this.Metadata);
        }

        protected internal override bool IsApplicable(EvdeFen.Sql.SqlStatement statement)
        {
            return NormalizationRule.HasColumnsAndTable(statement);
        }
    }

    internal sealed class AnonymousAliasRule : NormalizationRule
    {
        private IList<Exception> errors;

        public AnonymousAliasRule(EvdeFen.Sql.IDataMetadata metadata, IList<Exception> errors) : base(EvdeFen.Sql.NormalizationOptions.AnonymousAlias, metadata)
        {
            this.errors = errors;
        }

        protected internal override void Apply(EvdeFen.Sql.SqlStatement statement)
        {
            AliasAssigner assigner = new AliasAssigner(null, this.errors);
            // Unlike most rules here, the statement is passed to Run without a cast to
            // SqlQueryStatement.
            assigner.Run(statement, this.Metadata);
        }

        protected internal override bool IsApplicable(EvdeFen.Sql.SqlStatement statement)
        {
            return NormalizationRule.HasColumnsAndTable(statement);
        }
    }

    internal sealed class GroupByAliasRule : NormalizationRule
    {
        private IList<Exception> errors;

        /// <summary>
        /// The caller supplies the option, so one class serves both alias rules. The option is
        /// stored in the base and read back through Option in Apply.
        /// </summary>
        public GroupByAliasRule(EvdeFen.Sql.IDataMetadata metadata, IList<Exception> errors, EvdeFen.Sql.NormalizationOptions option) : base(option, metadata)
        {
            this.errors = errors;
        }

        protected internal override void Apply(EvdeFen.Sql.SqlStatement statement)
        {
            // ReplaceAliasInGroupBy selects the GROUP BY clause, and every other option value
            // selects HAVING.
            AliasClauseRewriter rewriter = new AliasClauseRewriter(null, errors, Option == EvdeFen.Sql.NormalizationOptions.ReplaceAliasInGroupBy ? EvdeFen.Sql.CLAUSE_TYPE.GROUPBY : EvdeFen.Sql.CLAUSE_TYPE.HAVING);
            rewriter.Run(statement, this.Metadata);
        }

        protected internal override bool IsApplicable(EvdeFen.Sql.SqlStatement statement)
        {
            return NormalizationRule.HasColumnsAndTable(statement);
        }
    }

    /// <summary>
    /// Processor stage that qualifies unqualified column references with the alias of the table
    /// that owns them, rewriting the SELECT in place.
    /// </summary>
    internal sealed class ColumnTableResolver : StatementProcessorBase
    {
        public ColumnTableResolver(StatementProcessorBase next, IList<Exception> errors) : base(next, errors)
        {
        }

        /// <summary>
        /// Resolves the tables inside a parenthesized join by putting them in a throwaway SELECT
        /// with an empty select list and running ResolveStatement on it, which normalizes the inner
        /// join conditions. It returns the original table when nothing changed, so callers can
        /// detect a change by reference comparison.
        /// </summary>
        private EvdeFen.Sql.SqlTable ResolveNestedJoin(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.IDataMetadata metadata)
        {
            if (!table.IsNestedJoinTable())
            {
                return table;
            }

            EvdeFen.Sql.SqlSelectStatement select = new EvdeFen.Sql.SqlSelectStatement(null);
            select.SetColumns(new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>());
            select.SetTable(table.GetNestedJoin());
            this.ResolveStatement(select, metadata);
            EvdeFen.Sql.SqlTable resolved = select.GetTable();
            // A new outer table is created only when the nested join object was replaced. It keeps
            // the outer name, alias and join but points at the resolved nested join.
            if (resolved != table.GetNestedJoin())
            {
                return new EvdeFen.Sql.SqlTable(null, null, table.GetName(), table.GetAlias(), table.GetJoin(), resolved, null, null, null);
            }
            else
            {
                return table;
            }
        }

        /// <summary>
        /// Rewrites the statement clause by clause in this order: select list, join conditions,
        /// WHERE, GROUP BY, HAVING, ORDER BY. One context is reused, and its clause is switched
        /// before each part, which changes how CanKeepColumn treats names that match select-list
        /// aliases.
        /// </summary>
        public override void ResolveStatement(EvdeFen.Sql.SqlStatement statement, EvdeFen.Sql.IDataMetadata metadata)
        {
            // Non-query statements are left untouched. Each side of a UNION is resolved on its
            // own, with its own tables and context.
            if (!(statement is EvdeFen.Sql.SqlQueryStatement))
            {
                return;
            }

            if (statement is EvdeFen.Sql.SqlSelectUnionStatement)
            {
                this.ResolveStatement(((EvdeFen.Sql.SqlSelectUnionStatement) statement).GetLeft(), metadata);
                this.ResolveStatement(((EvdeFen.Sql.SqlSelectUnionStatement) statement).GetRight(), metadata);
                return;
            }

            // The visitor receives this resolver, the shared errors and the metadata, and it runs
            // before the outer tables are collected.
            NestedQueryVisitor visitor = new NestedQueryVisitor(this, Errors, metadata);
            statement.Accept(visitor);
            // These tables are the candidate owners for every unqualified column in this SELECT.
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> tables = EvdeFen.Sql.SqlUtilities.GetTables(statement, tableFilter);
            EvdeFen.Sql.SqlSelectStatement select = (EvdeFen.Sql.SqlSelectStatement) statement;
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = select.GetColumns();
            // Aliased select items are gathered during the loop and given to the context only
            // afterwards, so the select-list pass runs without them. CanKeepColumn answers true
            // for COLUMNS before it looks at aliases, so the select-list pass does not need them.
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> aliasedColumns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
            ResolutionContext context = new ResolutionContext();
            context.SetClause(EvdeFen.Sql.CLAUSE_TYPE.COLUMNS);
            context.SetMetadata(metadata);
            context.SetTables(tables);
            // count is cached and adjusted by hand because expanding a wildcard changes the list's
            // size inside the loop.
            int count = select.GetColumns().Size();
            for (int k = 0; k < count; k++)
            {
                EvdeFen.Sql.SqlColumn column = columns.Get(k);
                if (column.HasAlias())
                {
                    aliasedColumns.Add(column);
                }

                // A column that already names a table is kept as it is, and this includes a
                // qualified wildcard such as t.*.
                if (column.GetTable() != null)
                {
                    continue;
                }

                // A bare * becomes one alias-qualified wildcard per table. With tables t1, t2 and
                // columns [*, b] at k = 0, the inserts give [t1.*, t2.*, *, b], removing index 0+2
                // leaves [t1.*, t2.*, b], count goes 2, 1, 3, and k becomes 1, so k++ lands on b.
                // With no tables the * is simply removed and k steps back one, so the item that
                // moved into its slot is examined next.
                if (column is EvdeFen.Sql.SqlWildcardColumn)
                {
                    for (int n = 0; n < tables.Size(); n++)
                    {
                        EvdeFen.Sql.SqlTable source = tables.Get(n);
                        EvdeFen.Sql.SqlTable aliasTable = new EvdeFen.Sql.SqlTable(source.GetAlias());
                        columns.Add(k + n, new EvdeFen.Sql.SqlWildcardColumn(aliasTable));
                    }

                    int tableCount = tables.Size();
                    columns.RemoveAt(k + tableCount);
                    count--;
                    k += tableCount - 1;
                    count += tableCount;
                    continue;
                }

                // The same reference comes back when nothing changed, and the list is written only
                // when it differs.
                EvdeFen.Sql.SqlColumn resolvedColumn = (EvdeFen.Sql.SqlColumn) NormalizationHelpers.NormalizeExpression(column, null, context);
                if (column != resolvedColumn)
                {
                    columns.Set(k, resolvedColumn);
                }
            }

            context.SetColumns(aliasedColumns);
            select.SetColumns(columns);
            // The main table of a parenthesized join is resolved first, and the join chain below
            // is walked from the object returned.
            EvdeFen.Sql.SqlTable mainTable = select.GetTable();
            if (mainTable.IsNestedJoinTable())
            {
                mainTable = this.ResolveNestedJoin(mainTable, metadata);
            }

            // The next link is taken from joinTable.GetJoin(), which may be a rebuilt table, and
            // ResolveNestedJoin keeps the original join so the chain continues. Join conditions
            // are normalized while the context clause is still COLUMNS, so every unqualified name
            // in them is resolved.
            for (EvdeFen.Sql.SqlJoin join = mainTable.GetJoin(); join != null; )
            {
                EvdeFen.Sql.SqlTable joinTable = join.GetTable();
                if (joinTable.IsNestedJoinTable())
                {
                    joinTable = this.ResolveNestedJoin(joinTable, metadata);
                }

                EvdeFen.Sql.SqlConditionNode condition = (EvdeFen.Sql.SqlConditionNode) NormalizationHelpers.NormalizeExpression(join.GetCondition(), null, context);
                if ((condition != join.GetCondition()) || (joinTable != join.GetTable()))
                {
                    // A new join is built only when the condition or the table changed, keeping
                    // the join type and the EACH and OUTER flags. ReplaceJoin gives back the main
                    // table with this link swapped.
                    EvdeFen.Sql.SqlJoin newJoin = new EvdeFen.Sql.SqlJoin(join.GetJoinType(), joinTable, condition, join.IsEach(), join.HasOuter());
                    mainTable = NormalizationHelpers.ReplaceJoin(mainTable, join, newJoin);
                }

                join = joinTable.GetJoin();
            }

            // The table is written back only when the main table object changed.
            if (mainTable != select.GetTable())
            {
                select.SetTable(mainTable);
            }

            // WHERE uses CRITERIA, which, like COLUMNS, resolves a name even when it matches a
            // select alias.
            if (select.GetCriteria() != null)
            {
                context.SetClause(EvdeFen.Sql.CLAUSE_TYPE.CRITERIA);
                select.SetCriteria((EvdeFen.Sql.SqlConditionNode) NormalizationHelpers.NormalizeExpression(select.GetCriteria(), null, context));
            }

            // GROUP BY items are replaced in the list, and the list is then set back together with
            // the existing EACH GROUP BY value.
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> groupBy = select.GetGroupBy();
            if (groupBy != null && groupBy.Size() > 0)
            {
                context.SetClause(EvdeFen.Sql.CLAUSE_TYPE.GROUPBY);
                for (int k = 0; k < groupBy.Size(); k++)
                {
                    EvdeFen.Sql.SqlExpression expression = groupBy.Get(k);
                    EvdeFen.Sql.SqlExpression resolvedExpression = NormalizationHelpers.NormalizeExpression(expression, null, context);
                    if (expression != resolvedExpression)
                    {
                        groupBy.Set(k, resolvedExpression);
                    }
                }

                select.SetGroupByClause(groupBy, select.GetEachGroupBy());
            }

            // From HAVING onward, a name that matches a select-list alias can stay unqualified.
            if (select.GetHavingClause() != null)
            {
                context.SetClause(EvdeFen.Sql.CLAUSE_TYPE.HAVING);
                select.SetHavingClause((EvdeFen.Sql.SqlConditionNode) NormalizationHelpers.NormalizeExpression(select.GetHavingClause(), null, context));
            }

            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlOrderSpec> orderBy = select.GetOrderBy();
            if (orderBy != null && orderBy.Size() > 0)
            {
                context.SetClause(EvdeFen.Sql.CLAUSE_TYPE.ORDERBY);
                for (int k = 0; k < orderBy.Size(); k++)
                {
                    EvdeFen.Sql.SqlOrderSpec orderSpec = orderBy.Get(k);
                    EvdeFen.Sql.SqlExpression expression = orderSpec.GetExpr();
                    EvdeFen.Sql.SqlExpression resolvedExpression = NormalizationHelpers.NormalizeExpression(expression, null, context);
                    if (expression != resolvedExpression)
                    {
                        // Order specs are rebuilt instead of edited, copying the direction and
                        // null-ordering flags onto the resolved expression.
                        orderBy.Set(k, new EvdeFen.Sql.SqlOrderSpec(resolvedExpression, orderSpec.GetOrder(), orderSpec.IsNullsFirst(), orderSpec.HasNulls()));
                    }
                }

                select.SetOrderBy(orderBy);
            }

            // Errors are raised only for join queries. In a single-table query an unknown or
            // ambiguous column is left unqualified and nothing is thrown here.
            if (select.IsJoinQuery())
            {
                if (context.GetError() != null)
                {
                    throw context.GetError();
                }
            }
        }

        /// <summary>
        /// One static filter instance is used by GetTables both in ResolveStatement and in
        /// ResolutionContext.FindOwningTable.
        /// </summary>
        private static readonly TablePartFilter tableFilter = new TablePartFilter(true);

        /// <summary>
        /// Per-SELECT state for column binding: the current clause, the candidate tables, the
        /// aliased select items, the metadata and the first error. ResolveStatement creates one
        /// context per SELECT and moves its clause forward as it goes.
        /// </summary>
        internal sealed class ResolutionContext : ColumnRebinderBase
        {
            private EvdeFen.Sql.CLAUSE_TYPE clause = EvdeFen.Sql.CLAUSE_TYPE.COLUMNS;
            private EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> tables;
            private EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> aliasedColumns;
            /// <summary>
            /// Only the first failure is kept, and later problems are not recorded.
            /// </summary>
            private Exception error = null;
            private EvdeFen.Sql.IDataMetadata metadata;

            public void SetClause(EvdeFen.Sql.CLAUSE_TYPE value)
            {
                this.clause = value;
            }

            public void SetMetadata(EvdeFen.Sql.IDataMetadata value)
            {
                metadata = value;
            }

            public void SetTables(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> value)
            {
                tables = value;
            }

            public void SetColumns(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> value)
            {
                aliasedColumns = value;
            }

            /// <summary>
            /// Decides whether an expression is an unqualified column that should be bound to a
            /// table. It refuses a wildcard nested inside another expression, anything that is not
            /// a general column, and any column already qualified.
            /// </summary>
            public bool CanKeepColumn(EvdeFen.Sql.SqlExpression expression, EvdeFen.Sql.SqlExpression parent)
            {
                if ((expression is EvdeFen.Sql.SqlWildcardColumn) && parent != null)
                {
                    return false;
                }

                if (!(expression is EvdeFen.Sql.SqlGeneralColumn))
                {
                    return false;
                }

                EvdeFen.Sql.SqlGeneralColumn column = (EvdeFen.Sql.SqlGeneralColumn) expression;
                if (column.GetTable() != null)
                {
                    return false;
                }

                // In the select list and WHERE clause, every unqualified general column is
                // resolved, even one whose name matches an alias.
                if (this.clause == EvdeFen.Sql.CLAUSE_TYPE.COLUMNS || this.clause == EvdeFen.Sql.CLAUSE_TYPE.CRITERIA)
                {
                    return true;
                }

                if (aliasedColumns == null || aliasedColumns.Size() == 0)
                {
                    return true;
                }

                // In the later clauses, a name that matches an alias is treated as
                // that alias and is not bound to a table. For example, `x` is left alone when the
                // select list contains `a AS x`.
                foreach (EvdeFen.Sql.SqlColumn aliased in aliasedColumns)
                {
                    if (StringUtil.NamesMatch(aliased.GetAlias(), column.GetColumnName()))
                    {
                        return false;
                    }
                }

                return true;
            }

            /// <summary>
            /// The expression is cast without a check, so it must be a general column, as
            /// CanKeepColumn requires. Every candidate table is asked for ownership, and exactly
            /// one owner is needed.
            /// </summary>
            public EvdeFen.Sql.SqlExpression ResolveColumn(EvdeFen.Sql.SqlExpression expression, EvdeFen.Sql.SqlExpression parent)
            {
                EvdeFen.Sql.SqlGeneralColumn column = (EvdeFen.Sql.SqlGeneralColumn) expression;
                EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> owners = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable>();
                for (int g = 0; tables != null && g < tables.Size(); g++)
                {
                    EvdeFen.Sql.SqlTable candidate = tables.Get(g);
                    EvdeFen.Sql.SqlTable owner = FindOwningTable(candidate, column, metadata);
                    if (owner != null)
                    {
                        owners.Add(owner);
                    }
                }

                // Two or more owners mean the column is ambiguous, and none means it is unknown.
                // Only the first such case is stored.
                if (owners.Size() > 1)
                {
                    if (error == null)
                    {
                        error = ExceptionFactory.Create("Column Ambiguous Exception", "Column '{0}' is ambiguous.", column.GetColumnName());
                    }
                }
                else if (owners.Size() == 0)
                {
                    if (error == null)
                    {
                        error = ExceptionFactory.Create("Column Ambiguous Exception", "Unknown column '{0}'.", column.GetColumnName());
                    }
                }

                // Once any error exists, this column and every later one come back unchanged, even
                // a column with a single owner.
                if (error != null)
                {
                    return expression;
                }

                return QualifyColumn(column, owners.Get(0));
            }

            /// <summary>
            /// Returns the table passed in when it owns the column, and null otherwise. For a
            /// nested join the outer nested-join table is returned, not the inner table that
            /// matched.
            /// </summary>
            private EvdeFen.Sql.SqlTable FindOwningTable(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlGeneralColumn column, EvdeFen.Sql.IDataMetadata metadata)
            {
                EvdeFen.Sql.SqlTable owner = null;
                // In a derived table, the first inner wildcard claims any name. Otherwise only the
                // aliases of the inner select items are compared with the column name.
                if (table.IsNestedQueryTable())
                {
                    EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> queryColumns = table.GetQuery().GetColumns();
                    foreach (EvdeFen.Sql.SqlColumn queryColumn in queryColumns)
                    {
                        if (queryColumn is EvdeFen.Sql.SqlWildcardColumn)
                        {
                            owner = table;
                            break;
                        }

                        if (StringUtil.NamesMatch(queryColumn.GetAlias(), column.GetColumnName()))
                        {
                            owner = table;
                            break;
                        }
                    }
                }
                else if (table.IsNestedJoinTable())
                {
                    // A throwaway SELECT lets GetTables list the tables of the parenthesized join,
                    // and each of them is checked recursively.
                    EvdeFen.Sql.SqlSelectStatement select = new EvdeFen.Sql.SqlSelectStatement(null);
                    select.SetColumns(new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>());
                    select.SetTable(table.GetNestedJoin());
                    EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> nestedTables = null;
                    try
                    {
                        nestedTables = EvdeFen.Sql.SqlUtilities.GetTables(select, ColumnTableResolver.tableFilter);
                    }
                    catch (Exception)
                    {
                        throw;
                    }

                    foreach (EvdeFen.Sql.SqlTable nested in nestedTables)
                    {
                        if (null != FindOwningTable(nested, column, metadata))
                        {
                            owner = table;
                            break;
                        }
                    }
                }
                else if (table.IsSourceTable() && metadata != null)
                {
                    // A source table is checked against its column names from metadata. With no
                    // metadata a source table owns nothing, so its columns end up unknown.
                    EvdeFen.Sql.ColumnInfo[] columnInfos = null;
                    try
                    {
                        columnInfos = metadata.GetTableMetadata(table.GetCatalog(), table.GetSchema(), table.GetName());
                    }
                    catch (Exception)
                    {
                        throw;
                    }

                    foreach (EvdeFen.Sql.ColumnInfo info in columnInfos)
                    {
                        if (StringUtil.NamesMatch(info.GetColumnName(), column.GetColumnName()))
                        {
                            owner = table;
                            break;
                        }
                    }
                }

                return owner;
            }

            /// <summary>
            /// The new reference carries only the owner's alias, not its name, and it keeps the
            /// column's own alias if there is one. For example, with owner orders aliased o, the
            /// column id becomes o.id.
            /// </summary>
            private EvdeFen.Sql.SqlGeneralColumn QualifyColumn(EvdeFen.Sql.SqlGeneralColumn column, EvdeFen.Sql.SqlTable table)
            {
                if (column.HasAlias())
                {
                    return new EvdeFen.Sql.SqlGeneralColumn(new EvdeFen.Sql.SqlTable(table.GetAlias()), column.GetColumnName(), column.GetAlias());
                }
                else
                {
                    return new EvdeFen.Sql.SqlGeneralColumn(new EvdeFen.Sql.SqlTable(table.GetAlias()), column.GetColumnName());
                }
            }

            public Exception GetError()
            {
                return error;
            }
        }
    }
}
