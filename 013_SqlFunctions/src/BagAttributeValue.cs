/*
 * Subclass of hUS that declares no members of its own.
 */
namespace SqlFunctions {
    internal sealed class BagAttributeValue : hUS
	{
	}
}
