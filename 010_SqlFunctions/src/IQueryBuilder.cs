/*
 * Named query assembly with scoped options and stored items. Build has three overloads that differ
 * only in their second argument: a key array, an IValueNode item or a single key.
 */
namespace SqlFunctions
{
    internal interface IQueryBuilder
    {
        void Begin(string name);
        void SetOption(string scope, string name, string value);
        string Build(string name, string[] keys, string[] values);
        string Build(string name, IValueNode item, string[] values);
        string Build(string name, string key, string[] values);
        IValueNode GetItem(string name);
        void SetItem(string name, IValueNode item);
    }
}
