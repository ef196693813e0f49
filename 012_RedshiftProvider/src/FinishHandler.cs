/*
 * Serves describe requests with a single batch query step. The first call yields it, and every
 * later call returns null, so the protocol ends.
 */
namespace RedshiftProvider {
	
	internal sealed class FinishHandler : ProtocolHandler<CommandRequest> {
		protected internal FinishHandler(CommandRequest request) : base(request) {
		}
	
		protected internal override ConversationStep<CommandRequest> CreateNext(ConversationStep<CommandRequest> previous) {
			ConversationStep<CommandRequest> next;
			bool starting = (previous == null);
	
			if (starting) {
				next = new BatchQueryStep();
			} else {
				next = null;
			}
	
			return next;
		}
	}
}
