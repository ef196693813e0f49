/*
 * ObjectIdentifier subtype with no added members, used for a SafeBag's type field.
 */
namespace SqlFunctions
{
	internal sealed class BagTypeId : ObjectIdentifier
	{
		public BagTypeId()
		{
		}
	}
}
