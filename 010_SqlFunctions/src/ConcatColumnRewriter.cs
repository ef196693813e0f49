/*
 * Rewrites the select list of query statements by normalizing each column with a ConcatFolder,
 * recursing into both sides of a union and ignoring statements that are not queries.
 */
using EvdeFen.Sql;using System.Collections.Generic;namespace SqlFunctions {
internal sealed class ConcatColumnRewriter:StatementProcessorBase{private readonly ConcatFolder folder=new ConcatFolder();public ConcatColumnRewriter(StatementProcessorBase parent,IList<System.Exception>errors):base(parent,errors){}
public override void Rewrite(SqlStatement statement,IDataMetadata metadata){if(!(statement is SqlQueryStatement))return;if(statement is SqlSelectUnionStatement){Rewrite(((SqlSelectUnionStatement)statement).GetLeft(),metadata);Rewrite(((SqlSelectUnionStatement)statement).GetRight(),metadata);return;}SqlCollection<SqlColumn> columns=statement.GetColumns();
// A column is replaced only when normalization returned a different object; the list is then set
// back on the statement.
for(int i=0;i<columns.Size();i++){SqlColumn column=statement.GetColumns().Get(i);SqlColumn folded=(SqlColumn)NormalizationHelpers.NormalizeExpression(column,null,folder);if(!(column==folded))columns.Set(i,folded);}statement.SetColumns(columns);
}}
}
