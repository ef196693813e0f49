/*
 * Removes SELECT DISTINCT from select statements by expressing it as grouping. Unions are
 * rewritten side by side, and nested queries are visited first through NestedQueryVisitor.
 * Statements without a table are left alone, as are DISTINCT queries that already have a GROUP BY
 * when ColumnPredicates.G rejects the columns.
 */
using EvdeFen.Sql;
using System.Collections.Generic;namespace SqlFunctions {
internal sealed class DistinctRewriter:StatementProcessorBase{public DistinctRewriter(StatementProcessorBase parent,IList<System.Exception>errors):base(parent,errors){}
/// <summary>
/// When ColumnPredicates.G accepts the columns, the original query becomes a non-distinct subquery
/// under the original table alias, with its WHERE, grouping, order and limits. The outer query
/// selects and groups by each column's alias and has its WHERE cleared, so every column needs an
/// alias. Otherwise, when there is no GROUP BY, the query groups by each column: SELECT DISTINCT a,
/// b+1 AS c gives GROUP BY a, c.
/// </summary>
public override void Rewrite(SqlStatement statement,IDataMetadata metadata){if(statement is SqlSelectUnionStatement){Rewrite(((SqlSelectUnionStatement)statement).GetLeft(),metadata);Rewrite(((SqlSelectUnionStatement)statement).GetRight(),metadata);return;}NestedQueryVisitor visitor=new NestedQueryVisitor(this,L,metadata);statement.Accept(visitor);SqlSelectStatement select=(SqlSelectStatement)statement;if(select.GetTable()==null)return;if(select.IsDistinct()&&ColumnPredicates.G(select.GetColumns())){SqlCollection<SqlColumn> outerColumns=new SqlCollection<SqlColumn>();SqlCollection<SqlColumn> innerColumns=new SqlCollection<SqlColumn>();foreach(SqlColumn column in select.GetColumns()){innerColumns.Add(column);outerColumns.Add(new SqlGeneralColumn(column.GetAlias()));}SqlCollection<SqlExpression> groupBy=new SqlCollection<SqlExpression>();foreach(SqlColumn column in outerColumns){groupBy.Add(column);}SqlSelectStatement inner=new SqlSelectStatement(innerColumns,select.GetHavingClause(),select.GetCriteria(),select.GetOrderBy(),select.GetGroupBy(),select.GetEachGroupBy(),select.GetTable(),select.GetParameterList(),select.GetFromLast(),select.GetLimitExpr(),select.GetOffsetExpr(),false,select.GetDialectProcessor());SqlTable innerTable=new SqlTable(inner,select.GetTable().GetAlias());select.SetColumns(outerColumns);select.SetGroupByClause(groupBy,select.GetEachGroupBy());select.SetTable(innerTable);select.SetDistinct(false);select.SetCriteria(null);}else if(select.IsDistinct()&&0==select.GetGroupBy().Size()){SqlCollection<SqlExpression> groupBy=select.GetGroupBy();foreach(SqlColumn column in select.GetColumns()){if(column.HasAlias()){groupBy.Add(new SqlGeneralColumn(column.GetAlias()));}else{groupBy.Add(column);}}select.SetDistinct(false);select.SetGroupByClause(groupBy,select.GetEachGroupBy());}}}
}
