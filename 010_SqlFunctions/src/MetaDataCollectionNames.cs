/*
 * Gathers a fixed list of names as public static readonly string fields, each value identical to
 * its field name, for use across the namespace without repeating the literals.
 */
namespace SqlFunctions {
	using System.Windows.Forms;
	
	/// <summary>
	/// The fields are public but the class is internal, so they can be reached only inside this
	/// assembly, and the empty constructor yields an instance with no state.
	/// </summary>
	internal class MetaDataCollectionNames {
		
		public static readonly string DataSourceInformation = "DataSourceInformation";
		
		public static readonly string Databases = "Databases";
		
		public static readonly string DataTypes = "DataTypes";
		
		public static readonly string MetaDataCollections = "MetaDataCollections";
		
		public static readonly string ReservedWords = "ReservedWords";
		
		public static readonly string Restrictions = "Restrictions";
		
		public static readonly string ConnectionProperties = "ConnectionProperties";
		
		public static readonly string Tables = "Tables";
		
		public static readonly string Columns = "Columns";
		
		public static readonly string Views = "Views";
		
		public static readonly string ViewColumns = "ViewColumns";
		
		public static readonly string Procedures = "Procedures";
		
		public static readonly string ProcedureParameters = "ProcedureParameters";
		
		public static readonly string Indexes = "Indexes";
		
		public static readonly string IndexColumns = "IndexColumns";
		
		public static readonly string ForeignKeys = "ForeignKeys";
		
		public static readonly string Users = "Users";
		
		public MetaDataCollectionNames() {
		}
	}
}
