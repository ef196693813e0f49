/*
 * Subclass of hkP that declares no members of its own.
 */
namespace SqlFunctions {
    internal sealed class BagTypeIdentifier : hkP
	{
	}
}
