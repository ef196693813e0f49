/*
 * PairSequence subtype with no added members; SafeBag decodes one bag type's payload into it.
 */
namespace SqlFunctions
{
	internal sealed class PairEntry : PairSequence
	{
		public PairEntry()
		{
		}
	}
}
