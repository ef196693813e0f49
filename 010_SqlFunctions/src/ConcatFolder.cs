/*
 * Flattens trees of CONCAT operations into a single CONCAT formula column. CollectConcatOperands
 * walks the tree and gathers its leaf operands left to right. IsConcatOnly uses the same walk only
 * as a test. FoldConcat builds the formula and normalizes each operand with this folder, so nested
 * concatenations fold too.
 */
using EvdeFen.Sql;using System.Collections.Generic;namespace SqlFunctions {
internal sealed class ConcatFolder:ColumnRebinderBase{public bool IsConcatOnly(SqlExpression expression,SqlExpression parent){bool result=CollectConcatOperands(expression,null);return result;}
/// <summary>
/// Returns false as soon as any operation node in the tree is not CONCAT. Example: (a || b) || c
/// yields operands a, b, c. With null operands nothing is collected and only the result is
/// computed; on false the collected list may be partial.
/// </summary>
private bool CollectConcatOperands(SqlExpression expression,SqlCollection<SqlExpression>operands){SqlOperationExpression operation;if(expression is SqlOperationColumn){operation=(SqlOperationExpression)((SqlOperationColumn)expression).GetExpr();}
else if(expression is SqlOperationExpression){operation=(SqlOperationExpression)expression;}
else {return false;}if(operation.GetOperator()!=SqlOperationType.CONCAT){return false;}bool leftResult;if(operation.GetLeft()is SqlOperationExpression){leftResult=CollectConcatOperands(operation.GetLeft(),operands);}
else {if(operands!=null){operands.Add(operation.GetLeft());}leftResult=true;}bool rightResult;if(operation.GetRight()is SqlOperationExpression){rightResult=CollectConcatOperands(operation.GetRight(),operands);}
else {if(operands!=null){operands.Add(operation.GetRight());}rightResult=true;}return leftResult&&rightResult;}
/// <summary>
/// For a column, the inner operation is folded. If nothing changed, the original column is
/// returned; a folded formula is rebuilt so that it keeps the column's alias. Any other expression
/// that is not wholly CONCAT is returned unchanged.
/// </summary>
public SqlExpression FoldConcat(SqlExpression expression,SqlExpression parent){if(expression is SqlOperationColumn){SqlColumn column=(SqlColumn)expression;SqlOperationExpression operation=(SqlOperationExpression)column.GetExpr();SqlExpression folded=FoldConcat(operation,column);if(folded==operation)return column;if(column.HasAlias()&&folded is SqlFormulaColumn){return new SqlFormulaColumn(((SqlFormulaColumn)folded).GetColumnName(),column.GetAlias(),((SqlFormulaColumn)folded).GetParameters());}
else {return folded;}}
else {SqlCollection<SqlExpression>operands=new SqlCollection<SqlExpression>();if(CollectConcatOperands(expression,operands)){for(int i=0;i<operands.Size();i++){SqlExpression operand=operands.Get(i);SqlExpression normalized=NormalizationHelpers.NormalizeExpression(operand,expression,this);if(!(operand==normalized))operands.Set(i,normalized);}return new SqlFormulaColumn("CONCAT",operands);
}
else {return expression;}}}}
}
