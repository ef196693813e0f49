/*
 * Builds SQL criteria with the help of a column meta reader.
 */
namespace SqlFunctions
{
    internal interface ICriteriaBuilder
    {
        void Build(ColumnMetaReader reader, EvdeFen.Sql.SqlCriteria criteria);
    }
}
