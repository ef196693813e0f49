using System;

namespace EvdeFen.Sql
{
/// <summary>
/// A comma seperated list encapsulated by a singular object. Can only be applied and evaluated
/// through a function.
/// </summary>
public sealed class SqlExpressionList : SqlExpression
{
    private readonly SqlExpression[] list;

    /// <summary>
    /// Creates a new SqlExpressionList from an array of SqlExpressions.
    /// </summary>
    /// <param name="list">Array of SqlExpressions.</param>
    public SqlExpressionList(SqlExpression[] list)
    {
        // The array is kept as given, so later changes to the caller's array show through here.
        this.list = list;
    }

    /// <summary>
    /// Returns the array of SqlExpressions.
    /// </summary>
    /// <returns>The array of SqlExpressions.</returns>
    public SqlExpression[] GetExprList()
    {
        return list;
    }

    /// <summary>
    /// Always returns false because an SqlExpressionList cannot be evaluated on its own.
    /// It must be applied to a function in order to be evaluatable.
    /// </summary>
    public override bool IsEvaluatable()
    {
        return false;
    }

    /// <summary>
    /// Returns a null SqlValue because an SqlExpressionList cannot be evaluated on its own.
    /// It must be applied to a function.
    /// </summary>
    /// <returns>Null.</returns>
    public override SqlValue Evaluate()
    {
        // Returns the SQL null value instead of throwing.
        return SqlValue.GetNullValueInstance();
    }

    /// <summary>
    /// Create a duplicate of this object.
    /// </summary>
    public override object Clone()
    {
        // The clone gets the same array, and Copy adds nothing. The clone and the source therefore
        // share both the array and its expressions.
        var clone = new SqlExpressionList(list);
        clone.Copy(this);
        return clone;
    }

    /// <summary>
    /// Copy the attributes of the given object into this object.
    /// </summary>
    /// <param name="obj">Source object.</param>
    protected override void Copy(SqlExpression obj)
    {
    }
}
}
