/*
 * Plain settings holder with public fields. Every field defaults to null, zero or false, except
 * isNullable and isSearchable, which start true.
 */
namespace SqlFunctions
{
    internal class ProviderOptions
    {
        public string catalogName;
        public int maxLength;
        public int precision;
        public string typeName;
        public string formatPattern;
        public string defaultValue;
        public string schemaName;
        public string mappedName;
        public bool isNullable = true;
        public bool isSearchable = true;

        public ProviderOptions()
        {
        }
    }
}
