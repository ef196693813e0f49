/*
 * Sets a column's nullability and name, reports primary-key and identity status, builds a
 * definition from a SqlColumn, and tests a SqlCrossApply.
 */
using EvdeFen.Sql;
using SqlFunctions;

namespace SqlFunctions
{
    internal interface ISqlColumnBuilder
    {
        void SetNullable(bool nullable);

        bool IsPrimaryKey();

        bool IsIdentity();

        string SetName(string name);

        SqlColumnDefinition BuildDefinition(SqlColumn sqlColumn);

        bool IsCrossApply(SqlCrossApply sqlCrossApply);
    }

}
