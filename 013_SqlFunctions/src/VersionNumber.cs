/*
 * Subclass of hkV that declares no members of its own.
 */
namespace SqlFunctions {
    internal sealed class VersionNumber : hkV
	{
	}
}
