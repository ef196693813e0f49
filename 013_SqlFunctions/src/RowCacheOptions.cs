/*
 * Holds three cache flags: row and column caching on, schema checking off.
 */
#pragma warning disable 109
namespace SqlFunctions {
    internal sealed class RowCacheOptions
    {
        public bool EnableRowCache = true;
        public bool EnableColumnCache = true;
        public bool EnableSchemaCheck = false;
    }
}
