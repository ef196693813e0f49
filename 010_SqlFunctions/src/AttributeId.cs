/*
 * ObjectIdentifier subtype with no added members, used for attribute type fields.
 */
namespace SqlFunctions
{
	internal sealed class AttributeId : ObjectIdentifier
	{
		public AttributeId()
		{
		}
	}
}
