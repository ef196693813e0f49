namespace EvdeFen.Sql
{
    /// <summary>
    /// Keys used to group unsupported operations in IQueryEvaluationResult.
    /// </summary>
    public enum OperationRank
    {
        None,
        Where,
        Join,
        Grouping,
        Having,
        OrderBy,
        Limit,
        Offset,
        SubSelect,      //derived table and correlated subquery
        Union,
        SelectListItem, //Element in SELECT list.
        Full
    }
}
