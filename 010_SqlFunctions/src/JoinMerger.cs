/*
 * Turns a query whose FROM table is followed only by inner or natural joins into one chain of
 * explicit inner joins. Join criteria move from the WHERE clause into the ON conditions. Rewrite
 * builds the chain, and FindJoinCriteria picks the criterion that links each new table to an
 * earlier one. TakeCriteria removes that criterion from the pool, so each criterion is used once.
 */
using EvdeFen.Sql;
using System.Collections.Generic;namespace SqlFunctions {
internal sealed class JoinMerger:StatementProcessorBase{public JoinMerger(StatementProcessorBase parent,IList<System.Exception>errors):base(parent,errors){}
/// <summary>
/// Any other join type or a nested join table leaves the statement untouched, as do fewer than two
/// tables or no join criteria. conditions[i] is the existing condition for the join of tables i and
/// i+1, and it is combined with at most one matched criterion. Unmatched join criteria are appended
/// after the other criteria and ANDed back in left to right; if none remain, WHERE is cleared.
/// </summary>
public override void Rewrite(SqlStatement statement,IDataMetadata metadata){if(statement is SqlSelectUnionStatement){Rewrite(((SqlSelectUnionStatement)statement).GetLeft(),metadata);Rewrite(((SqlSelectUnionStatement)statement).GetRight(),metadata);return;}SqlSelectStatement select=(SqlSelectStatement)statement;if(select.GetTable()==null)return;NestedQueryVisitor visitor=new NestedQueryVisitor(this,L,metadata);select.Accept(visitor);bool mergeable=true;SqlCollection<SqlJoin> joins=select.GetJoins();SqlCollection<SqlTable> tables=new SqlCollection<SqlTable>();SqlTable first=select.GetTable();tables.Add(new SqlTable(first.GetCatalog(),first.GetSchema(),first.GetName(),first.GetAlias(),null,null,first.GetQuery(),first.GetTableValueFunction(),first.GetCrossApply()));SqlCollection<SqlConditionNode> conditions=new SqlCollection<SqlConditionNode>();foreach(SqlJoin join in joins){if((join.GetJoinType()==JoinType.INNER||join.GetJoinType()==JoinType.NATURAL)&&!join.GetTable().IsNestedJoinTable()){SqlTable joined=join.GetTable();tables.Add(new SqlTable(joined.GetCatalog(),joined.GetSchema(),joined.GetName(),joined.GetAlias(),null,null,joined.GetQuery(),joined.GetTableValueFunction(),joined.GetCrossApply()));conditions.Add(join.GetCondition());}else{mergeable=false;break;}}if(!mergeable)return;SqlCollection<SqlCriteria>joinCriteria=new SqlCollection<SqlCriteria>();SqlCollection<SqlCriteria> otherCriteria=new SqlCollection<SqlCriteria>();NormalizationHelpers.SplitJoinCriteria(statement.GetCriteria(),joinCriteria,otherCriteria);if(tables.Size()<2||joinCriteria.Size()==0)return;SqlTable result=tables.Get(0);for(int i=0;i<tables.Size()-1;i++){SqlConditionNode condition=conditions.Get(i);SqlCriteria matched=FindJoinCriteria(joinCriteria,0,i,i+1,tables);condition=(SqlConditionNode)NormalizationHelpers.CombineConditions(condition,matched);SqlTable next=tables.Get(i+1);result=NormalizationHelpers.AddJoin(result,next,JoinType.INNER,false,false,condition);}SqlConditionNode where=null;otherCriteria.AddAll(joinCriteria);foreach(SqlCriteria criteria in otherCriteria){if(where==null){where=criteria;}else{where=new SqlCondition(where,SqlLogicalOperator.And,criteria);}}statement.SetTable(result);statement.SetCriteria(where);}
/// <summary>
/// Searches tables start through last in order and returns the first criterion linking one of them
/// to the target. With tables a, b, c and target c, a is tried before b.
/// </summary>
private SqlCriteria FindJoinCriteria(SqlCollection<SqlCriteria>criteria,int start,int last,int target,SqlCollection<SqlTable>tables){SqlTable targetTable=tables.Get(target);for(int i=start;i<=last;i++){SqlCriteria match=TakeCriteria(criteria,tables.Get(i),targetTable);if(match!=null)return match;}return null;}
/// <summary>
/// Both sides of each join criterion are cast to SqlGeneralColumn, so both must be column
/// references. Aliases are matched in either order using StringUtil.sx, and the match is removed
/// from the list; null means no match.
/// </summary>
private SqlCriteria TakeCriteria(SqlCollection<SqlCriteria>criteria,SqlTable first,SqlTable second){int found=-1;for(int i=0;i<criteria.Size();i++){SqlTable leftTable=((SqlGeneralColumn)criteria.Get(i).GetLeft()).GetTable();SqlTable rightTable=((SqlGeneralColumn)criteria.Get(i).GetRight()).GetTable();if(StringUtil.sx(leftTable.GetAlias(),first.GetAlias())&&StringUtil.sx(rightTable.GetAlias(),second.GetAlias())){found=i;break;}if(StringUtil.sx(leftTable.GetAlias(),second.GetAlias())&&StringUtil.sx(rightTable.GetAlias(),first.GetAlias())){found=i;break;}}SqlCriteria result=null;if(found!=-1){result=criteria.Get(found);criteria.RemoveAt(found);}return result;}}
}
