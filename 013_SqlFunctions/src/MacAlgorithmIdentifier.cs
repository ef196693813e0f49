/*
 * Subclass of AlgorithmIdentifier that inherits its OID-driven parameter selection unchanged.
 */
namespace SqlFunctions {
    internal sealed class MacAlgorithmIdentifier : AlgorithmIdentifier
	{
	}
}
