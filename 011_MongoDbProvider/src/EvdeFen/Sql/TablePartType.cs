namespace EvdeFen.Sql
{
    /// <summary>
    /// NestedJoin is the default value because it is the first member.
    /// </summary>
    public enum TablePartType
    {
        NestedJoin,         //table join
        NestedQuery,        //sub query
        SimpleTable,        //base table
        JoinPart,
        CrossApply
    };
}
