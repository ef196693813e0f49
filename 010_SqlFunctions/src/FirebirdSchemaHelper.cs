/*
 * Declares an empty internal class whose only member is a parameterless constructor.
 */
namespace SqlFunctions {
    internal class FirebirdSchemaHelper {
        public FirebirdSchemaHelper() {
        }
    }
}
