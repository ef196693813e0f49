/*
 * Holds syntax flags: strict mode and case sensitivity on, value trimming off.
 */
#pragma warning disable 109
namespace SqlFunctions {
    internal sealed class SqlSyntaxOptions
    {
        public bool StrictMode = true;


        public bool CaseSensitive = true;


        public bool TrimValues = false;
    }
}
