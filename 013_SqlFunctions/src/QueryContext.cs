using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// Holds the options, the column caches and the session of a query.
    /// </summary>
    internal class QueryContext : IFlushable
    {
        /// <summary>
        /// Returns all option names so callers can replay them, for example as HTTP headers in
        /// ExecuteWithHeaders. The list is drained through the key enumerator.
        /// </summary>
        public string[] ReadStrings()
        {
            ItemList<string> a = new ItemList<string>();
            IObjectHolder b = options.GetKeyList();

            while (b.IsDirty())
            {
                a.Add((string)b.GetObject());
            }

            string[] c = a.ToArray();

            return c;
        }

        /// <summary>
        /// Set a value for a specified name.
        /// </summary>
        /// <param name="a">The name to be stored.</param>
        /// <param name="b">The value to be stored.</param>
        public void SetOption(string a, string b)
        {
            options.SetItem(a, b);
        }

        /// <summary>
        /// Retrieve value by specified name.
        /// </summary>
        /// <param name="a">The name to be retrieved.</param>
        /// <returns>The value retrieved by the name.</returns>
        public string GetOption(string a)
        {
            string b = options.GetItem(a);

            return b;
        }

        public void SetSession(PropertyMap a)
        {
            session = a;
        }

        /// <summary>
        /// Both caches are replaced together. They stay null until this is called, so GetIntCache
        /// can return null.
        /// </summary>
        public void SetCaches(TypedHashtable<int, ColumnEntry> a, TypedHashtable<string, ColumnEntry> b)
        {
            columnsByIndex = a;
            columnsByName = b;
        }

        public TypedHashtable<int, ColumnEntry> GetIntCache()
        {
            TypedHashtable<int, ColumnEntry> a = columnsByIndex;

            return a;
        }

        public PropertyMap GetSession()
        {
            PropertyMap a = session;

            return a;
        }

        /// <summary>
        /// Intentionally empty; there are no buffered resources to flush.
        /// </summary>
        public void Flush()
        {
        }

        /// <summary>
        /// Option names are the HTTP header names that ExecuteWithHeaders sends on every request.
        /// </summary>
        private TypedHashtable<string, string> options = new TypedHashtable<string, string>();
        private TypedHashtable<string, ColumnEntry> columnsByName = null;
        private TypedHashtable<int, ColumnEntry> columnsByIndex = null;
        private PropertyMap session;
    }
}
