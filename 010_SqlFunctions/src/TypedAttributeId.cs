/*
 * ObjectIdentifier subtype with no added members, used for TypedAttribute's identifier.
 */
namespace SqlFunctions
{
	internal sealed class TypedAttributeId : ObjectIdentifier
	{
		public TypedAttributeId()
		{
		}
	}
}
