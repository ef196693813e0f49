/*
 * Declares an empty internal class with no members of its own.
 */
namespace SqlFunctions {
	using EvdeFen.Sql;

	internal class DefaultBuilder {
	}
}
