/*
 * Schema walk callbacks for tables, columns, indexes and keys.
 */
namespace SqlFunctions
{
    internal interface IPathOperations
    {
        /// <summary>
        /// Tables and indexes get both start and end callbacks; columns and keys only get a start.
        /// </summary>
        void OnTableStart(string name);

        void OnTableEnd(string name);

        /// <summary>
        /// OnTableInfo and OnKeyInfo share catalog, schema and name, and end in isView or isPrimary
        /// respectively.
        /// </summary>
        void OnTableInfo(string catalog, string schema, string name, bool isView);

        void OnColumnStart(string name);

        void OnColumnIndex(int index, string name);

        void OnColumnList(string table, string[] columns);

        void OnIndexStart(string name);

        void OnIndexEnd(string name);

        void OnKeyStart(string name);

        void OnKeyPair(string name, string value);

        void OnKeyInfo(string catalog, string schema, string name, bool isPrimary);

        void OnKeyName(string table, string name);
    }
}
