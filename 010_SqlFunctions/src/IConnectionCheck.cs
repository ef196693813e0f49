/*
 * Checks a connection and exposes a primary and a secondary text source.
 */
using EvdeFen.Sql;
namespace SqlFunctions
{
    internal interface IConnectionCheck
    {
        bool Check(IDataConnection connection);
        ITextSource GetPrimarySource();
        ITextSource GetSecondarySource();
    }
}
