/*
 * OctetString subtype with no added members; TypedAttribute decodes matching values into it.
 */
namespace SqlFunctions
{
	internal sealed class TypedAttributeValue : OctetString
	{
		public TypedAttributeValue()
		{
		}
	}
}
