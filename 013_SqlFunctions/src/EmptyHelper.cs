/*
 * Declares an empty internal class with only a public parameterless constructor.
 */
namespace SqlFunctions {
    internal class EmptyHelper {
        public EmptyHelper() {
        }
    }
}
