/*
 * Returns catalogs and users as result sets, each filtered by a name.
 */
namespace EvdeFen.Sql
{
    public interface IRelationalDataAccess
    {
        IResultSet GetRelationalCatalogs(string catalogName);
        IResultSet GetRelationalUsers(string userName);

    }
}
