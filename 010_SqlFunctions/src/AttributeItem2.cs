/*
 * AttributeSequence subtype with no added members; AttributeSet requires its children to be this
 * type.
 */
namespace SqlFunctions
{
	internal sealed class AttributeItem2 : AttributeSequence
	{
		public AttributeItem2()
		{
		}
	}
}
