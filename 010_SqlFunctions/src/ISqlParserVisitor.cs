/*
 * Visits a SqlParser, ends the visit, takes a boolean flag and returns a list of value nodes.
 */
using System.Data.Common;
using EvdeFen.Sql;
using CData.Utilities.Core;
using SqlFunctions;

namespace SqlFunctions
{
    internal interface ISqlParserVisitor
    {
        void Visit(SqlParser sqlParser);

        void EndVisit();

        void SetFlag(bool value);

        RecordList<IValueNode> GetResults();
    }

}
