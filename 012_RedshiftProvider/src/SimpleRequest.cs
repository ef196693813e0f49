/*
 * A flush request, synchronous and without output, served by the initial handler.
 */
namespace RedshiftProvider {
	
	internal sealed class SimpleRequest : ProtocolRequest {
		public SimpleRequest(RedshiftConnection2 connection) : base(CommandKind.CommandFlush, false, false, connection, null) {
		}
	}
}
