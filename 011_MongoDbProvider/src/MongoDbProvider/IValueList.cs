/*
 * Returns string values and reports whether there are none.
 */
namespace MongoDbProvider;

internal interface IValueList
{
    string[] GetValues();

    bool IsEmpty();
}
