/*
 * Offers Start, plus GetResults, which returns a ResultRow list.
 */
namespace MongoDbProvider;

internal interface PageReader
{
    void Start();

    ItemList<ResultRow> GetResults();
}
