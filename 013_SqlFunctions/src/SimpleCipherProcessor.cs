/*
 * Fixes the algorithm code to 0, which InitializeAlgorithm maps to AES.
 */
namespace SqlFunctions
{
	internal sealed class SimpleCipherProcessor : CipherProcessor
	{
		public SimpleCipherProcessor (object listener, object owner)
			: base (listener, owner, 0)
		{}
	}
}
