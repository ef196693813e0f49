/*
 * GetUserViewNames ignores its arguments and always returns an empty array.
 */
using EvdeFen.Sql;

namespace MongoDbProvider
{
  internal class UserViewNameLister : NameListerBase
  {
    public string[] GetUserViewNames(string a, string b, string c) {
      string[] d = new string[0];
      return d;
    }
  }
}
