/*
 * Getters and setters for a source's name, kind, column info and string parameter list; each
 * getter has a matching setter of the same type.
 */
using SqlFunctions;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal interface ISqlColumnSource
    {
        string GetName();

        DataConnectionHelper.YQ GetKind();

        ColumnInfo GetColumnInfo();

        RecordList<string> GetParameters();

        void SetName(string name);

        void SetKind(DataConnectionHelper.YQ kind);

        void SetColumnInfo(ColumnInfo columnInfo);

        void SetParameters(RecordList<string> parameters);
    }

}
