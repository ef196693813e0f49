namespace EvdeFen.Sql
{
    /// <summary>
    /// Represents options for cache table statement
    /// </summary>
    public sealed class SqlCacheOption
    {
        // Option name
        private readonly string _opName;

        // Option value
        private readonly SqlExpression _opValue;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="opName">Option name</param>
        /// <param name="opValue">Option value</param>
        public SqlCacheOption(string opName, SqlExpression opValue)
        {
            // Neither argument is checked, so the name and value may be null. Both are fixed after
            // construction.
            _opName = opName;
            _opValue = opValue;
        }

        /// <summary>
        /// Gets the name of this cache option
        /// </summary>
        /// <returns>The name of this cache option</returns>
        public string GetOpName()
        {
            return _opName;
        }

        /// <summary>
        /// Gets the value of this cache option
        /// </summary>
        /// <returns>The value of this cache option</returns>
        public SqlExpression GetOpValue()
        {
            // This is the expression as given to the constructor. It may be null.
            return _opValue;
        }
    }
}
