/*
 * Handles flush requests with one completion step, created only on the first call; any later call
 * returns null.
 */
namespace RedshiftProvider {
	
	internal sealed class InitialHandler : ProtocolHandler<SimpleRequest> {
		protected internal InitialHandler(SimpleRequest request) : base(request) {
		}
	
		protected internal override ConversationStep<SimpleRequest> CreateNext(ConversationStep<SimpleRequest> previous) {
			ConversationStep<SimpleRequest> next = (previous == null) ? new CompletionStep() : null;
			return next;
		}
	}
}
