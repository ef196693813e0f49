/*
 * Runs a close request as a single simple query step. The first call creates it, and any later
 * call returns null, which ends the protocol.
 */
namespace RedshiftProvider {
	
	internal sealed class CommitHandler : ProtocolHandler<CommandRequest> {
		protected internal CommitHandler(CommandRequest request) : base(request) {
		}
	
		protected internal override ConversationStep<CommandRequest> CreateNext(ConversationStep<CommandRequest> previous) {
			ConversationStep<CommandRequest> next;
			bool starting = (previous == null);
	
			if (starting) {
				next = new SimpleQueryStep();
			} else {
				next = null;
			}
	
			return next;
		}
	}
}
