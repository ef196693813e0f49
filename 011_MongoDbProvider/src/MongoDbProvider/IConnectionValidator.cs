/*
 * Checks a connection, and yields a first describer and a default describer.
 */
namespace MongoDbProvider;

using System.Data.CData.MongoDB;

internal interface IConnectionValidator
{
    bool Validate(EvdeFen.Sql.IDataConnection conn);

    IDescriber GetFirst();

    IDescriber GetDefault();
}
