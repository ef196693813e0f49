/*
 * Declares an internal class whose only member is an empty parameterless constructor.
 */
namespace SqlFunctions {
	
	internal class MetaDataHelper {
		
		public MetaDataHelper() {
		}
	}
}
