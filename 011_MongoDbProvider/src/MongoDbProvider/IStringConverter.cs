/*
 * Maps one string to another string.
 */
namespace MongoDbProvider;

using System.Data.CData.MongoDB;

internal interface IStringConverter
{
    string Convert(string str2);
}
