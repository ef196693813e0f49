using System.Data.Common;

namespace SqlFunctions
{
	/// <summary>
	/// The base class for all <see cref="T:System.Data.Common.DbProviderFactory">DbProviderFactory</see>. 
	/// </summary>
	public abstract class ProviderFactory : DbProviderFactory
	{
		/// <summary>
		/// Initializes a new instance of the ProviderFactory class.
		/// </summary>
		protected ProviderFactory()
		{
		}
	}
}
