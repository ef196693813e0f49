namespace SqlFunctions {
    using System.Data.Common;

    /// <summary>
    /// Parameter collection.
    /// </summary>
    public abstract class ParameterCollectionBase : DbParameterCollection {
        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterCollectionBase"/> class.
        /// </summary>
        protected ParameterCollectionBase() {
        }
    }
}
