/*
 * Subclass of Attribute2 that declares no members of its own.
 */
namespace SqlFunctions {
    internal sealed class Pkcs12Attribute : Attribute2
	{
	}
}
