using System;
using System.Linq;
using SqlFunctions;

namespace EvdeFen.Sql
{
/// <summary>
/// The Sql statement used to get information about deleted results.
/// </summary>
public class SqlGetDeletedStatement : SqlStatement
{
    private SqlConditionNode condition;
    protected SqlExpression limitExpr;
    protected SqlExpression offsetExpr;
    protected SqlCollection<SqlOrderSpec> orderBy = new SqlCollection<SqlOrderSpec>();

    /// <summary>
    /// Creates a new SqlGetDeletedStatement. A tokenizer is used to parse the stream of SqlTokens.
    /// </summary>
    /// <param name="tokenizer">A SqlTokenizer object that was created from a SQL statement.</param>
    /// <param name="dialectProcessor">Provides information specific to a certain ADO.NET API.</param>
    public SqlGetDeletedStatement(SqlTokenizer tokenizer, Dialect dialectProcessor) : base(dialectProcessor)
    {
        // Consumes the statement's leading token so that FROM must come next.
        tokenizer.NextToken();
        tokenizer.EnsureNextToken("FROM");
        ParseTableName(tokenizer);
        condition = SqlTokenizerHelper.ParseCondition(tokenizer, this);
        // A temporary select statement lets the existing ORDER BY and LIMIT/OFFSET parsers be
        // reused. ORDER BY is parsed before LIMIT/OFFSET, which is the order the clauses must
        // appear in. The results are then copied into this statement's fields.
        SqlSelectStatement selectStatement = new SqlSelectStatement(GetDialectProcessor());
        SqlTokenizerHelper.ParseOrderBy(selectStatement, tokenizer);
        SqlTokenizerHelper.ParseLimitOffset(selectStatement, tokenizer);
        // Replaces the empty collection created by the field initializer.
        orderBy = selectStatement.GetOrderBy();
        limitExpr = selectStatement.GetLimitExpr();
        offsetExpr = selectStatement.GetOffsetExpr();
    }

    public SqlGetDeletedStatement(Dialect dialectProcessor) : base(dialectProcessor)
    {}

    public override object Clone()
    {
        // Built with a null dialect. Copy then takes every attribute from this instance.
        var clone = new SqlGetDeletedStatement(null);
        clone.Copy(this);
        return clone;
    }

    /// <summary>
    /// Copy the attributes of the given object into this object.
    /// </summary>
    /// <param name="obj">Source object.</param>
    protected override void Copy(SqlStatement obj)
    {
        base.Copy(obj);
        // Throws InvalidCastException if obj is any other SqlStatement type.
        SqlGetDeletedStatement copy = (SqlGetDeletedStatement)obj;
        // Null members stay null. Any other member is replaced by the result of its own Clone().
        this.condition = (copy.condition == null) ? null : (SqlConditionNode)copy.condition.Clone();
        this.orderBy = (copy.orderBy == null) ? null : (SqlCollection<SqlOrderSpec>)copy.orderBy.Clone();
        this.limitExpr = (copy.limitExpr == null) ? null : (SqlExpression) copy.limitExpr.Clone();
        this.offsetExpr = (copy.offsetExpr == null) ? null : (SqlExpression) copy.offsetExpr.Clone();
    }

    /// <summary>
    /// Only the table and the condition are visited. Sort order, limit and offset are not passed to
    /// the visitor.
    /// </summary>
    public override void Accept(ISqlQueryVisitor visitor)
    {
        if (table != null)
            table.Accept(visitor);
        if (condition != null)
            condition.Accept(visitor);
    }

    public override SqlConditionNode GetCriteria()
    {
        return condition;
    }

    public override void SetCriteria(SqlConditionNode criteria)
    {
        condition = criteria;
    }

    public override void AddCondition(SqlConditionNode cond)
    {
        // The first condition is stored as it is. Each later one is joined with AND onto the
        // existing tree. For example, adding A, B, then C gives ((A AND B) AND C).
        if (condition == null)
            condition = cond;
        else
            condition = new SqlCondition(condition, SqlLogicalOperator.And, cond);
    }

    public void SetOrderBy(SqlCollection<SqlOrderSpec> orderBy)
    {
        this.orderBy = orderBy;
    }

    public SqlCollection<SqlOrderSpec> GetOrderBy()
    {
        return orderBy;
    }

    /// <summary>
    /// Set the SqlExpression that contains the integer value of rows to limit the
    /// view by.
    /// </summary>
    /// <param name="limit">An SqlExpression that contains an integer.</param>
    public void SetLimitExpr(SqlExpression limit)
    {
        limitExpr = limit;
    }

    public SqlExpression GetLimitExpr()
    {
        return limitExpr;
    }

    /// <summary>
    /// Set the SqlExpression that contains the integer value of the number of rows
    /// to offset the view by.
    /// </summary>
    /// <param name="offset">An SqlExpression that contains an integer.</param>
    public void SetOffsetExpr(SqlExpression offset)
    {
        offsetExpr = offset;
    }

    public SqlExpression GetOffsetExpr()
    {
        return offsetExpr;
    }

    private void ParseTableName(SqlTokenizer tokenizer)
    {
        // A premature end of input, or WHERE where the table name belongs, is reported as
        // malformed SQL with its own message.
        SqlToken nextToken = tokenizer.LookaheadToken2();
        if (nextToken.IsEmpty())
            throw tokenizer.MalformedSql(ExceptionFactory.Format("Expected table name but statement ended prematurely.", new object[0]));
        if (nextToken.Equals("WHERE"))
            throw tokenizer.MalformedSql(ExceptionFactory.Format("Expected table name before WHERE keyword.", new object[0]));
        // The result holds three parts. Index 2 is the table name, and it is passed to SqlTable
        // twice. Indices 0 and 1 are passed through unchanged.
        string[] tableDotNames = SqlTokenizerHelper.ParseTableName(tokenizer, GetDialectProcessor());
        tableName = tableDotNames[2];
        table = new SqlTable(tableDotNames[0], tableDotNames[1], tableName, tableName);
    }
}
}
