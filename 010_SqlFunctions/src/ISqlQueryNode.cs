/*
 * SQL query node that is also a child node, matchable and a column descriptor. It holds a table, a
 * name, a value expression, a base expression, and column and result indexes, and it can copy
 * state from another node.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal interface ISqlQueryNode : IChildNode, INode, IMatchable, ColumnDescriptor
    {
        SqlTable GetTable2();

        void SetTable(SqlTable table);

        string GetName2();

        SqlExpression GetExpressionValue();

        SqlExpression GetBaseExpression();

        bool IsConstantExpression();

        void SetColumnIndex(int index);

        int GetColumnIndex();

        /// <summary>
        /// Applies column info together with an index in one call, separate from SetColumnIndex.
        /// </summary>
        void ApplyColumnInfo(int index, ColumnInfo columnInfo);

        void SetParent(INode parent);

        void CopyStateFrom(ISqlQueryNode source);

        /// <summary>
        /// There are two clone paths: CloneCurrent takes no arguments, and CloneWith takes an index
        /// and a ColumnEntry, the same type GetLookupKey returns.
        /// </summary>
        ISqlQueryNode CloneCurrent();

        ISqlQueryNode CloneWith(int index, ColumnResolver2.ColumnMap.ColumnEntry entry);

        int GetResultIndex();

        ColumnResolver2.ColumnMap.ColumnEntry GetLookupKey();

        /// <summary>
        /// Returns a SqlTextBuilder, so appends can be chained.
        /// </summary>
        SqlTextBuilder AppendTo(SqlTextBuilder builder);
    }
}
