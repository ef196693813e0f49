/*
 * Resolves a name, with or without a value, lists all, and gives a default.
 */
namespace SqlFunctions {
  internal interface IStringResolver {
    string Resolve(string name);
    string ResolveWith(string name, string value);
    string[] GetAll();
    string GetDefault();
  }
}
