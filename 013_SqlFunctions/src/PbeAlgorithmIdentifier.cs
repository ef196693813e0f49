/*
 * Subclass of AlgorithmIdentifier that inherits its OID-driven parameter selection unchanged.
 */
namespace SqlFunctions {
    internal sealed class PbeAlgorithmIdentifier : AlgorithmIdentifier
	{
	}
}
