namespace SqlFunctions {
    using System.Data.Common;

    /// <summary>
    /// Provider factory.
    /// </summary>
    /// See <see cref="System.Data.Common.DbProviderFactory" />
    public abstract class ProviderFactoryBase : DbProviderFactory {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProviderFactoryBase"/> class.
        /// </summary>
        protected ProviderFactoryBase() {
        }
    }
}
