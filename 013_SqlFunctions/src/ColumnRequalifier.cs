/*
 * Rewrites a select's WHERE predicates that test a sub-query into joins on the main table, then
 * qualifies columns with the resulting aliases. ProcessStatement skips non-queries, recurses into
 * union sides and runs a NestedTableVisitor. It then passes the main table and criteria to
 * NormalizeCondition through one-slot arrays. NormalizeCondition walks AND/OR and NOT nodes, turns
 * a comparison with a sub-query or an EXISTS into a join, and drops the consumed predicate.
 * QualifyCondition, QualifyColumn and FindTable bind unqualified columns to the chosen aliases,
 * and unsupported sub-queries throw.
 */
namespace SqlFunctions {
	/// <summary>
	/// This visitor is used to normalize join in the select statement.
	/// </summary>
	internal sealed class ColumnRequalifier : StatementProcessor {

		/// <summary>
		/// Join type for every join built here; a NOT under LEFT_SEMI recurses with LEFT_ANTI
		/// without changing this field.
		/// </summary>
		private readonly EvdeFen.Sql.JoinType joinType;

		/// <summary>
		/// Creates the processor that normalizes the select statement based on the join type.
		///
		/// @param joinType the type of join in normalized statement.
		/// @param parent the parent processor
		/// @param errors the exception list to gather exceptions during
		///                     normalization
		/// </summary>
		public ColumnRequalifier(EvdeFen.Sql.JoinType joinType, StatementProcessor parent, System.Collections.Generic.IList<System.Exception> errors) : base(parent, errors) {
			this.joinType = joinType;
		}

		public override void ProcessStatement(EvdeFen.Sql.SqlStatement statement, EvdeFen.Sql.IDataMetadata metadata) {
			if (!(statement is EvdeFen.Sql.SqlQueryStatement)) {
				return;
			}

			// Each union side is normalized on its own before the union statement itself continues
			// below.
			if (statement is EvdeFen.Sql.SqlSelectUnionStatement) 
			{
				ProcessStatement(((EvdeFen.Sql.SqlSelectUnionStatement) statement).GetLeft(), metadata);
				ProcessStatement(((EvdeFen.Sql.SqlSelectUnionStatement) statement).GetRight(), metadata);
			}

			//Process the nested tables
			NestedTableVisitor visitor = new NestedTableVisitor(this, errors, metadata);
			// Nested tables are visited before the outer criteria are rewritten, with this
			// processor as parent and the same errors list.
			statement.Accept(visitor);

			//Normalize the sub-query criteria to a join
			EvdeFen.Sql.SqlSelectStatement select = (EvdeFen.Sql.SqlSelectStatement) statement;
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = select.GetColumns();
			EvdeFen.Sql.SqlConditionNode criteria = select.GetCriteria();
			EvdeFen.Sql.SqlTable table = select.GetTable();
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> tables = select.GetTables();

			// One-slot arrays let NormalizeCondition replace the table and the criteria like out
			// parameters. limitOffset holds the limit at index 0 and the offset at index 1, and
			// both stay null unless a sub-query was turned into a join.
			EvdeFen.Sql.SqlTable[] tableRef = new EvdeFen.Sql.SqlTable[1] {table};
			EvdeFen.Sql.SqlConditionNode[] criteriaRef = new EvdeFen.Sql.SqlConditionNode[1] {criteria};
			EvdeFen.Sql.SqlExpression[] limitOffset = new EvdeFen.Sql.SqlExpression[2];

			NormalizeCondition(columns, tableRef, criteriaRef, joinType, limitOffset);
			table = tableRef[0];
			criteria = criteriaRef[0];
			// Reference comparison, so requalification runs only when a different root node came
			// back. A fully absorbed EXISTS leaves null here, and QualifyCondition returns null
			// because none of its type tests match null.
			if (!ReferenceEquals(criteria, select.GetCriteria())) 
			{
				EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> aliasTables = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable>();
				// A one-table collection built from the joined table's alias. With a single entry,
				// FindTable binds each unqualified general column in the criteria to it, unless
				// the entry counts as a nested-query table.
				aliasTables.Add(new EvdeFen.Sql.SqlTable(table.GetAlias()));
				criteria = QualifyCondition(aliasTables, criteria);	
			}
			tables.Set(0, table);
			select.SetTables(tables);
			select.SetCriteria(criteria);
			// Limit and offset taken from a sub-query only fill gaps, so a limit already on the
			// outer select is kept.
			if (null == select.GetLimitExpr()) 
			{
				select.SetLimitExpr(limitOffset[0]);
			}
			if (null == select.GetOffsetExpr()) 
			{
				select.SetOffsetExpr(limitOffset[1]);
			}
		}

		/// <summary>
		/// Normalize the sub-query criteria to a join
		/// @param columns the columns in select statement
		/// @param tableRef the table clause which contains the join node to be normalized
		/// @param conditionRef the criterion containing the left node and right node to be joined
		///                 table alias
		/// @param joinType the type of join in normalized statement.
		/// @param limitOffset receives the limit and offset of the sub query
		/// </summary>
		private static void NormalizeCondition(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns, EvdeFen.Sql.SqlTable[] tableRef, EvdeFen.Sql.SqlConditionNode[] conditionRef, EvdeFen.Sql.JoinType joinType, EvdeFen.Sql.SqlExpression[] limitOffset) {
			// Results go back through the slots; null written to conditionRef tells the caller the
			// whole predicate was absorbed into a join.
			EvdeFen.Sql.SqlConditionNode condition = conditionRef[0];
			
			if (condition is EvdeFen.Sql.SqlConditionInSelect || condition is EvdeFen.Sql.SqlCriteria) 
			{
				EvdeFen.Sql.SqlTable table = tableRef[0];
				EvdeFen.Sql.SqlCriteria criteria = (EvdeFen.Sql.SqlCriteria) condition;
				
				// Only a criterion whose right operand is a sub-query is rewritten; any other
				// criterion stays in its slot.
				if (criteria.GetRight() is EvdeFen.Sql.SqlSubQueryExpression)
				{
					EvdeFen.Sql.SqlSubQueryExpression subQueryExpr = (EvdeFen.Sql.SqlSubQueryExpression) criteria.GetRight();
					EvdeFen.Sql.SqlQueryStatement subQuery = subQueryExpr.GetQuery();
					
					// A sub-query with aggregate columns, a GROUP BY or a non-source table is
					// rejected, and so is an outer table that is not a source table. The message
					// carries the sub-query's text, and no slot has been changed yet.
					if ((SqlJoinSimplifier.HasAggregateColumn(subQuery.GetColumns()) || subQuery.GetGroupBy().Size() != 0 || !subQuery.GetTable().IsSourceTable()) || !table.IsSourceTable())
					{
						throw ErrorThrower.x("", "Normalization is not supported for the SQL statement '{0}'.", subQuery.ToString());
					}

					string tableAlias = table.GetAlias();
					string subAlias = subQuery.GetTable().GetAlias();
					// Equal aliases get suffixes: outer "t" and sub-query "t" become "t1" and
					// "t2". string.Equals is ordinal, so "T" and "t" are left as they are.
					if (tableAlias.Equals(subAlias))
					{
						tableAlias += "1";
						subAlias += "2";
					}
					
					// The joined table keeps the sub-query table's catalog, schema and name under
					// the sub alias. The alias-only tables built next are used only to qualify
					// columns.
					EvdeFen.Sql.SqlTable subTable = new EvdeFen.Sql.SqlTable(subQuery.GetTable().GetCatalog(), subQuery.GetTable().GetSchema(), subQuery.GetTable().GetName(), subAlias);
					EvdeFen.Sql.SqlTable outerTable = new EvdeFen.Sql.SqlTable(table.GetCatalog(), table.GetSchema(), tableAlias, tableAlias);
					EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> outerTables = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable>();
					outerTables.Add(outerTable);
					EvdeFen.Sql.SqlTable subAliasTable = new EvdeFen.Sql.SqlTable(subTable.GetCatalog(), table.GetSchema(), subAlias, subAlias);
					EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> subTables = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable>();
					subTables.Add(subAliasTable);
					// The join condition pairs the outer left column, qualified to the outer
					// alias, with the sub-query's first select column, qualified to the sub alias,
					// under the original operator. For a.id = (SELECT pid FROM b WHERE x = 1) this
					// gives a join on a.id = b.pid, and b.x = 1 becomes the remaining criteria.
					EvdeFen.Sql.SqlCriteria joinCriteria = new EvdeFen.Sql.SqlCriteria(QualifyColumn(outerTables, (EvdeFen.Sql.SqlColumn) criteria.GetLeft()), criteria.GetOperator(), criteria.GetCustomOp(), QualifyColumn(subTables, subQuery.GetColumns().Get(0)));
					EvdeFen.Sql.SqlJoin join = new EvdeFen.Sql.SqlJoin(joinType, subTable, joinCriteria);
					// The outer table is rebuilt with all its other parts kept, but with the
					// possibly suffixed alias and the new join; only the copy is stored in the
					// slot.
					table = new EvdeFen.Sql.SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName(), tableAlias, join, table.GetNestedJoin(), table.GetQuery(), table.GetTableValueFunction(), table.GetCrossApply());
					tableRef[0] = table;

					// The sub-query's own WHERE takes the place of the consumed criterion,
					// qualified to the sub alias; a null WHERE stays null, so the predicate
					// disappears.
					conditionRef[0] = QualifyCondition(subTables, subQuery.GetCriteria());
					// Each rewritten sub-query overwrites these slots, so when several appear
					// under one AND/OR, the last one normalized wins.
					limitOffset[0] = subQuery.GetLimitExpr();
					limitOffset[1] = subQuery.GetOffsetExpr();

					// The outer select list is rewritten in place so that its unqualified columns
					// refer to the outer alias.
					QualifyColumns(outerTables, columns);
				}
			}
			else if (condition is EvdeFen.Sql.SqlConditionExists)
			{
				EvdeFen.Sql.SqlConditionExists exists = (EvdeFen.Sql.SqlConditionExists) condition;
				EvdeFen.Sql.SqlQueryStatement existsQuery = exists.GetSubQuery();
				EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> joinTables = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable>();
				EvdeFen.Sql.SqlTable table = tableRef[0];
				joinTables.Add(new EvdeFen.Sql.SqlTable(table.GetName(), table.GetAlias()));
				joinTables.Add(new EvdeFen.Sql.SqlTable(existsQuery.GetTable().GetName(), existsQuery.GetTable().GetAlias()));
				
				// The EXISTS sub-query must have a WHERE that
				// SqlJoinSimplifier.ConditionJoinsAnyPair accepts for the two tables. It must also
				// have no aggregate columns, no GROUP BY and a source table.
				bool joinsTables = SqlJoinSimplifier.ConditionJoinsAnyPair(existsQuery.GetCriteria(), joinTables);
				if ((SqlJoinSimplifier.HasAggregateColumn(existsQuery.GetColumns()) || existsQuery.GetGroupBy().Size() != 0 ||!existsQuery.GetTable().IsSourceTable()) || !joinsTables) 
				{
					throw ErrorThrower.x("", "Normalization is not supported for the SQL statement '{0}'.", existsQuery.ToString());
				}
				
				// The sub-query's WHERE becomes the join condition unchanged, and null in the slot
				// removes the EXISTS predicate from the outer criteria.
				table = SqlRewriter.AppendJoin(table, existsQuery.GetTable(), joinType, false, false, existsQuery.GetCriteria());
				
				tableRef[0] = table;
				conditionRef[0] = null;
			}
			else if (condition is EvdeFen.Sql.SqlCondition)
			{
				// AND/OR node: both sides share tableRef and limitOffset, so joins found on either
				// side are added to the same outer table, left side first. For a = 1 AND
				// EXISTS(...) the right slot comes back null and the node reduces to a = 1.
				EvdeFen.Sql.SqlCondition logic = (EvdeFen.Sql.SqlCondition) condition;
				EvdeFen.Sql.SqlExpression left = logic.GetLeft();
				EvdeFen.Sql.SqlConditionNode[] leftRef = new EvdeFen.Sql.SqlConditionNode[1] {(EvdeFen.Sql.SqlConditionNode) left};
				EvdeFen.Sql.SqlExpression right = logic.GetRight();
				EvdeFen.Sql.SqlConditionNode[] rightRef = new EvdeFen.Sql.SqlConditionNode[1] {(EvdeFen.Sql.SqlConditionNode) right};
				NormalizeCondition(columns, tableRef, leftRef, joinType, limitOffset);
				NormalizeCondition(columns, tableRef, rightRef, joinType, limitOffset);
				// When a side was consumed into a join, the logic node collapses to the remaining
				// side. When both sides were consumed, the logic node is removed.
				if (null != leftRef[0] && null != rightRef[0]) 
				{
					conditionRef[0] = new EvdeFen.Sql.SqlCondition(leftRef[0], logic.GetLogicOp(), rightRef[0]);
				}
				else if (null != leftRef[0]) 
				{
					conditionRef[0] = leftRef[0];
				}
				else if (null != rightRef[0]) 
				{
					conditionRef[0] = rightRef[0];
				}
				else 
				{
					conditionRef[0] = null;
				}
			}
			else if (condition is EvdeFen.Sql.SqlConditionNot && EvdeFen.Sql.JoinType.LEFT_SEMI == joinType) 
			{
				// NOT is rewritten only under LEFT_SEMI. Its operand is normalized with LEFT_ANTI,
				// so NOT EXISTS becomes an anti join, and under other join types a NOT node is
				// left as it is.
				EvdeFen.Sql.SqlExpression inner = ((EvdeFen.Sql.SqlConditionNot) condition).GetCondition();
				if (inner is EvdeFen.Sql.SqlConditionNode) 
				{
					EvdeFen.Sql.SqlConditionNode[] innerRef = new EvdeFen.Sql.SqlConditionNode[1] {(EvdeFen.Sql.SqlConditionNode) inner};
					NormalizeCondition(columns, tableRef, innerRef, EvdeFen.Sql.JoinType.LEFT_ANTI, limitOffset);
					
					// Reference check: the NOT node gives way to the result only when its operand
					// was replaced, so an absorbed operand (null) drops the NOT entirely, while an
					// untouched operand keeps it.
					if (innerRef[0] != inner) 
					{
						conditionRef[0] = innerRef[0];
					}
				}
			}
		}
		
		/// <summary>
		/// Returns a rebuilt copy of the condition tree with column operands qualified against
		/// tables. EXISTS nodes, null and unlisted node types come back as the same object. The
		/// type tests run in this order, so a node matching several takes the first branch.
		/// </summary>
		private static EvdeFen.Sql.SqlConditionNode QualifyCondition(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> tables, EvdeFen.Sql.SqlConditionNode condition) {
			EvdeFen.Sql.SqlConditionNode result = condition;
			
			if (condition is EvdeFen.Sql.SqlConditionInSelect) 
			{
				EvdeFen.Sql.SqlConditionInSelect inSelect = (EvdeFen.Sql.SqlConditionInSelect) condition;
				EvdeFen.Sql.SqlColumn column = QualifyColumn(tables, (EvdeFen.Sql.SqlColumn) inSelect.GetLeft());
				result = new EvdeFen.Sql.SqlConditionInSelect(column, inSelect.GetRightQuery(), inSelect.IsAll(), inSelect.GetOperator());
			}
			else if (condition is EvdeFen.Sql.SqlConditionExists) 
			{
				//The condition is kept unchanged
			}
			else if (condition is EvdeFen.Sql.SqlConditionNot) 
			{
				EvdeFen.Sql.SqlConditionNot not = (EvdeFen.Sql.SqlConditionNot) condition;
				result = new EvdeFen.Sql.SqlConditionNot(QualifyCondition(tables, (EvdeFen.Sql.SqlConditionNode) not.GetCondition()));
			}
			else if (condition is EvdeFen.Sql.SqlCondition) 
			{
				EvdeFen.Sql.SqlCondition logic = (EvdeFen.Sql.SqlCondition) condition;
				EvdeFen.Sql.SqlExpression left = logic.GetLeft();
				EvdeFen.Sql.SqlExpression right = logic.GetRight();
				if (left is EvdeFen.Sql.SqlConditionNode) 
				{
					left = QualifyCondition(tables, (EvdeFen.Sql.SqlConditionNode) left);
				}
				if (right is EvdeFen.Sql.SqlConditionNode) 
				{
					right = QualifyCondition(tables, (EvdeFen.Sql.SqlConditionNode) right);
				}
				result = new EvdeFen.Sql.SqlCondition(left, logic.GetLogicOp(), right);
			}
			else if (condition is EvdeFen.Sql.SqlCriteria) 
			{
				EvdeFen.Sql.SqlCriteria criteria = (EvdeFen.Sql.SqlCriteria) condition;
				EvdeFen.Sql.SqlExpression left = criteria.GetLeft();
				EvdeFen.Sql.SqlExpression right = criteria.GetRight();
				if (left is EvdeFen.Sql.SqlColumn) 
				{
					EvdeFen.Sql.SqlColumn column = (EvdeFen.Sql.SqlColumn) left;
					// Columns that already name a table are kept, so qualification never replaces
					// an existing table.
					if (null == column.GetTable()) 
					{
						left = QualifyColumn(tables, column);
					}
				}
				if (right is EvdeFen.Sql.SqlColumn) 
				{
					EvdeFen.Sql.SqlColumn column = (EvdeFen.Sql.SqlColumn) right;
					if (null == column.GetTable()) 
					{
						right = QualifyColumn(tables, column);
					}
				}
				result = new EvdeFen.Sql.SqlCriteria(left, criteria.GetOperator(), criteria.GetCustomOp(), right);
			}
			EvdeFen.Sql.SqlConditionNode qualified = result;
			return qualified;
		}


		/// <summary>
		/// Normalize the column to column with table
		/// @param tables a collection of tables to search for the table on basis
		///                of column name
		/// @param column the column to normalize
		/// </summary>
		private static EvdeFen.Sql.SqlColumn QualifyColumn(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> tables, EvdeFen.Sql.SqlColumn column) {
			EvdeFen.Sql.SqlColumn result = column;
			if (column is EvdeFen.Sql.SqlGeneralColumn) 
			{
				if (null == column.GetTable()) 
				{
					EvdeFen.Sql.SqlTable table = FindTable(column, tables);
					if (table != null) 
					{
						if (column is EvdeFen.Sql.SqlWildcardColumn) 
						{
							result = new EvdeFen.Sql.SqlWildcardColumn(table);
						}
						else 
						{
							EvdeFen.Sql.SqlGeneralColumn general = (EvdeFen.Sql.SqlGeneralColumn) column;
							result = general.HasAlias() ? new EvdeFen.Sql.SqlGeneralColumn(table, general.GetColumnName(), general.GetAlias()) : new EvdeFen.Sql.SqlGeneralColumn(table, general.GetColumnName());
						}
					}
				}
			}
			else if (column is EvdeFen.Sql.SqlFormulaColumn) 
			{
				EvdeFen.Sql.SqlFormulaColumn formula = (EvdeFen.Sql.SqlFormulaColumn) column;
				// Parameters are replaced in the formula's own collection, so the caller's column
				// object changes too.
				for (int i = 0; i < formula.GetParameters().Size(); i++) 
				{
					EvdeFen.Sql.SqlExpression parameter = formula.GetParameters().Get(i);
					if (parameter is EvdeFen.Sql.SqlColumn) 
					{
						parameter = QualifyColumn(tables, (EvdeFen.Sql.SqlColumn) parameter);
						formula.GetParameters().Set(i, parameter);
					}
					else if (parameter is EvdeFen.Sql.SqlConditionNode) 
					{
						parameter = QualifyCondition(tables, (EvdeFen.Sql.SqlConditionNode) parameter);
						formula.GetParameters().Set(i, parameter);
					}
				}
			}
			else if (column is EvdeFen.Sql.SqlOperationColumn) 
			{
				EvdeFen.Sql.SqlOperationColumn operation = (EvdeFen.Sql.SqlOperationColumn) column;
				EvdeFen.Sql.SqlOperationExpression expr = (EvdeFen.Sql.SqlOperationExpression) operation.GetExpr();
				EvdeFen.Sql.SqlExpression left = expr.GetLeft();
				EvdeFen.Sql.SqlExpression right = expr.GetRight();
				if (left is EvdeFen.Sql.SqlColumn) 
				{
					left = QualifyColumn(tables, (EvdeFen.Sql.SqlColumn) left);
				}
				if (right is EvdeFen.Sql.SqlColumn) 
				{
					right = QualifyColumn(tables, (EvdeFen.Sql.SqlColumn) right);
				}
				result = new EvdeFen.Sql.SqlOperationColumn(operation.GetAlias(), new EvdeFen.Sql.SqlOperationExpression(expr.GetOperator(), left, right));
			}
			EvdeFen.Sql.SqlColumn qualified = result;
			return qualified;
		}
		
		/// <summary>
		/// Normalize all columns with table
		/// @param tables a collection of tables to search for the table on basis
		///                of column name
		/// @param columns the columns to normalize
		/// </summary>
		private static void QualifyColumns(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> tables, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns) {
			for (int i = 0; i < columns.Size(); i++) 
			{
				EvdeFen.Sql.SqlColumn qualified = QualifyColumn(tables, columns.Get(i));
				columns.Set(i, qualified);
			}
		}
		
		/// <summary>
		/// Returns the first table the column resolves to, or null. Every call shown passes a
		/// column without a table, so the alias is null. A nested-query table is then matched
		/// through FindMatchingColumn, and a non-nested one is taken when it is the only entry.
		/// </summary>
		private static EvdeFen.Sql.SqlTable FindTable(EvdeFen.Sql.SqlColumn column, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> tables) {
			EvdeFen.Sql.SqlTable result = null;
			string alias = null;
			if (null != column.GetTable()) 
			{
				alias = column.GetTable().GetAlias();
			}
			
			foreach (EvdeFen.Sql.SqlTable table in tables) 
			{
				bool found = false;
				EvdeFen.Sql.SqlTable match = null;
				// A nested-query table matches on alias or, for an unqualified column, when
				// SqlJoinSimplifier.FindMatchingColumn finds the column in it.
				if (table.IsNestedQueryTable()) 
				{
					if (Utilities.EqualsInvariant(table.GetAlias(), alias)) 
					{
						found = true;
						match = table;
					}
					else if (null == alias) 
					{
						EvdeFen.Sql.SqlColumn matchingColumn = SqlJoinSimplifier.FindMatchingColumn(column, table);
						if (null != matchingColumn) 
						{
							found = true;
							match = table;
						}
					}
				}
				else 
				{
					if (Utilities.EqualsInvariant(table.GetAlias(), alias)) 
					{
						found = true;
						match = table;
					}
					else if (1 == tables.Size()) 
					{
						found = true;
						result = table;
					}
					else continue;
				}
				
				if (found) 
				{
					if (null == result) 
					{
						// A matched source table comes back as a new table holding only its name
						// and alias; a nested-query table comes back as the same object.
						if (match.IsSourceTable()) 
						{
							result = new EvdeFen.Sql.SqlTable(match.GetName(), match.GetAlias());
						}
						else if (match.IsNestedQueryTable()) 
						{
							result = match;
						}
					}
					
					// The search stops at the first match, even when a match that is neither a
					// source nor a nested-query table leaves the result null.
					break;
				}
			}
			
			EvdeFen.Sql.SqlTable resolved = result;
			return resolved;
		}
	}
}
