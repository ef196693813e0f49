/*
 * Holds one key/value pair of a config section; both strings are kept as given, with no null or
 * duplicate checks.
 */
using System;
namespace MongoDbProvider
{
    internal sealed class ConfigEntry {
        private string key;
        private string value;

        public ConfigEntry(String tag, String value)
        {
            this.key = tag;
            this.value = value;
        }

        public string Key()
        {
            return this.key;
        }

        public string Value()
        {
            return this.value;
        }
    }
}
