/*
 * Parses and holds a statement of the form verb FROM table, then optional WHERE, ORDER BY and
 * LIMIT parts, keeping the table, a condition tree, order specs and limit and offset expressions.
 * The tokenizer constructor consumes these parts strictly in that order. ORDER BY and LIMIT are
 * parsed into a temporary select statement and then read back from it. Clone starts from an empty
 * instance and Copy clones each part into it.
 */
using System;

namespace EvdeFen.Sql
{
	public class SqlGetDeletedStatement : SqlStatement
	{
		private SqlConditionNode condition;

		protected SqlExpression limitExpr;

		protected SqlExpression offsetExpr;

		protected SqlCollection<SqlOrderSpec> orderBy = new SqlCollection<SqlOrderSpec>();

		public SqlGetDeletedStatement(SqlTokenizer tokenizer, Dialect dialectProcessor) : base(dialectProcessor)
		{
			// Consumes the statement's first token; its text is not checked here.
			tokenizer.NextToken();
			tokenizer.EnsureNextToken("FROM");
			this.ParseTableName(tokenizer);
			this.condition = SqlFunctions.TokenSkipper.ParseWhereClause(tokenizer, this);
			// The ORDER BY and LIMIT helpers fill a select statement, so a temporary one collects
			// them and the values are copied out just below.
			SqlSelectStatement sqlSelectStatement = new SqlSelectStatement(base.GetDialectProcessor());
			SqlFunctions.TokenSkipper.ParseOrderBy(sqlSelectStatement, tokenizer);
			SqlFunctions.TokenSkipper.ParseLimit(sqlSelectStatement, tokenizer);
			this.orderBy = sqlSelectStatement.GetOrderBy();
			this.limitExpr = sqlSelectStatement.GetLimitExpr();
			this.offsetExpr = sqlSelectStatement.GetOffsetExpr();
		}

		public SqlGetDeletedStatement(Dialect dialectProcessor) : base(dialectProcessor)
		{
		}

		public override object Clone()
		{
			// Starts from an empty instance; Copy fills it from this one.
			SqlGetDeletedStatement obj = new SqlGetDeletedStatement(null);
			obj.Copy(this);
			return obj;
		}

		protected override void Copy(SqlStatement obj)
		{
			base.Copy(obj);
			SqlGetDeletedStatement getDeletedStatement = (SqlGetDeletedStatement)obj;
			// Each part is cloned rather than shared, so editing the clone's condition or order
			// list leaves this one alone; a null part stays null.
			this.condition = ((getDeletedStatement.condition == null) ? null : ((SqlConditionNode)getDeletedStatement.condition.Clone()));
			this.orderBy = ((getDeletedStatement.orderBy == null) ? null : ((SqlCollection<SqlOrderSpec>)getDeletedStatement.orderBy.Clone()));
			this.limitExpr = ((getDeletedStatement.limitExpr == null) ? null : ((SqlExpression)getDeletedStatement.limitExpr.Clone()));
			this.offsetExpr = ((getDeletedStatement.offsetExpr == null) ? null : ((SqlExpression)getDeletedStatement.offsetExpr.Clone()));
		}

		public override void Accept(ISqlQueryVisitor visitor)
		{
			// Only the table and the condition are visited; order specs, limit and offset are not.
			if (this.table != null)
			{
				this.table.Accept(visitor);
			}
			if (this.condition != null)
			{
				this.condition.Accept(visitor);
			}
		}

		public override SqlConditionNode GetCriteria()
		{
			return this.condition;
		}

		public override void SetCriteria(SqlConditionNode criteria)
		{
			this.condition = criteria;
		}

		public override void AddCondition(SqlConditionNode cond)
		{
			if (this.condition == null)
			{
				this.condition = cond;
			}
			else
			{
				// Conditions chain to the left: existing A plus new B gives A AND B, and a later C
				// gives (A AND B) AND C.
				this.condition = new SqlCondition(this.condition, SqlLogicalOperator.And, cond);
			}
		}

		public void SetOrderBy(SqlCollection<SqlOrderSpec> orderBy)
		{
			this.orderBy = orderBy;
		}

		public SqlCollection<SqlOrderSpec> GetOrderBy()
		{
			return this.orderBy;
		}

		public void SetLimitExpr(SqlExpression limit)
		{
			this.limitExpr = limit;
		}

		public SqlExpression GetLimitExpr()
		{
			return this.limitExpr;
		}

		public void SetOffsetExpr(SqlExpression offset)
		{
			this.offsetExpr = offset;
		}

		public SqlExpression GetOffsetExpr()
		{
			return this.offsetExpr;
		}

		private void ParseTableName(SqlTokenizer tokenizer)
		{
			// Checks the token from LookaheadToken2 first, so end of input or WHERE in place of a
			// table name gets its own error message.
			SqlToken sqlToken = tokenizer.LookaheadToken2();
			if (sqlToken.IsEmpty())
			{
				throw tokenizer.MalformedSql(SqlFunctions.Messages.Format("Expected table name but statement ended prematurely.", new object[0]));
			}
			if (sqlToken.Equals("WHERE"))
			{
				throw tokenizer.MalformedSql(SqlFunctions.Messages.Format("Expected table name before WHERE keyword.", new object[0]));
			}
			string[] array = SqlFunctions.TokenSkipper.ParseTableNameParts(tokenizer, base.GetDialectProcessor());
			// Element 2 of the parsed parts is the table name and fills both of SqlTable's last
			// two arguments; elements 0 and 1 go in front.
			this.tableName = array[2];
			this.table = new SqlTable(array[0], array[1], this.tableName, this.tableName);
		}
	}
}
