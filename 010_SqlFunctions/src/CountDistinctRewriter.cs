/*
 * Rewrites COUNT(DISTINCT(...)) select columns into a single COUNT_DISTINCT formula column. Unions
 * are handled side by side, and nested queries are visited first through NestedQueryVisitor. The
 * column scan runs only when ColumnPredicates.G accepts the select list.
 */
using EvdeFen.Sql;
using System.Collections.Generic;namespace SqlFunctions {
internal sealed class CountDistinctRewriter:StatementProcessorBase{public CountDistinctRewriter(StatementProcessorBase parent,IList<System.Exception>errors):base(parent,errors){}
/// <summary>
/// Any query statement other than a union must be a SqlSelectStatement here, or the cast throws.
/// </summary>
public override void Rewrite(SqlStatement statement,IDataMetadata metadata){if(!(statement is SqlQueryStatement))return;if(statement is SqlSelectUnionStatement){Rewrite(((SqlSelectUnionStatement)statement).GetLeft(),metadata);Rewrite(((SqlSelectUnionStatement)statement).GetRight(),metadata);return;}SqlSelectStatement select=(SqlSelectStatement)statement;NestedQueryVisitor visitor=new NestedQueryVisitor(this,L,metadata);select.Accept(visitor);if(ColumnPredicates.G(select.GetColumns())){
// Example: COUNT(DISTINCT(x)) AS n becomes COUNT_DISTINCT(x) AS n, keeping COUNT's alias and
// DISTINCT's parameters. Only COUNT's first parameter is examined, so it must have one; names are
// checked with StringUtil.sx.
for(int i=0;i<select.GetColumns().Size();i++){SqlColumn column=select.GetColumns().Get(i);if(!(column is SqlFormulaColumn))continue;if(!StringUtil.sx("COUNT",column.GetColumnName()))continue;SqlFormulaColumn count=(SqlFormulaColumn)column;SqlExpression argument=count.GetParameters().Get(0);if(!(argument is SqlFormulaColumn))continue;SqlFormulaColumn distinct=(SqlFormulaColumn)argument;if(StringUtil.sx("DISTINCT",distinct.GetColumnName())){SqlFormulaColumn countDistinct=new SqlFormulaColumn("COUNT_DISTINCT",count.GetAlias(),distinct.GetParameters());select.GetColumns().Set(i,countDistinct);}}}}}
}
