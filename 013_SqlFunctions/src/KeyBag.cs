/*
 * Subclass of KeyBagBase that declares no members of its own.
 */
namespace SqlFunctions {
    internal sealed class KeyBag : KeyBagBase
	{
	}
}
