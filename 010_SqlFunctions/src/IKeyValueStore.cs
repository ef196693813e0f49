/*
 * String settings store keyed by name. SetNumber takes an int, but GetValue only returns strings;
 * HasSetting and Delete work on the same keys.
 */
namespace SqlFunctions
{
    internal interface IKeyValueStore
    {
        string GetValue(string key);

        void SetValue(string key, string value);

        void SetNumber(string key, int value);

        void Delete(string key);

        bool HasSetting(string key);
    }
}
