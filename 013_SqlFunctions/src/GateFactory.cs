/*
 * Maps a gate kind to a gate: NORMAL gives a NamedReplicateGate for the name, AUTO_SENSING_TIMEOUT
 * throws, and any other kind gives null.
 */
namespace SqlFunctions
{
	internal sealed class GateFactory
	{
		//-----------------------------------------------------------//
		// 인터페이스                                                //
		//-----------------------------------------------------------//

		internal static ReplicateGate Create (string name, GateKind kind)
		{
			ReplicateGate gate;

			switch (kind)
			{
				case GateKind.NORMAL:
					gate = new NamedReplicateGate (name);

					break;
				
				case GateKind.AUTO_SENSING_TIMEOUT:
					throw new DetailedException("NotImplemented", "This feature is not yet implemented.");
				
				default:

					gate = null;

					break;
			}

			return gate;
		}
	}
}
