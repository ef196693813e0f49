/*
 * Defines a gate that is taken with Acquire, given a timeout in milliseconds, and given back with
 * Release.
 */
namespace SqlFunctions
{
	internal abstract class ReplicateGate
	{
		//-----------------------------------------------------------//
		// 인터페이스                                                //
		//-----------------------------------------------------------//

		public abstract void Acquire (int timeout);

		public abstract void Release ();
	}
}
