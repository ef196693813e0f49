/*
 * Drives direct, simple and extended query requests. An extended request without parameters starts
 * with a plain query step, and any other request starts with an extended query step. A meta
 * request then gets one sync step before the handler returns null.
 */
namespace RedshiftProvider {
	
	internal sealed class BufferedSendHandler : ProtocolHandler<CommandRequest> {
		private bool needsSync;
		private bool useSimpleQuery;
	
		protected internal BufferedSendHandler(CommandRequest request) : base(request) {
			this.needsSync = request is MetaRequest;
			bool extended = request.GetKind() == CommandKind.CommandQueryExtended;
			// A null collection and an empty one are treated alike, so either one lets an extended
			// request take the plain query path.
			bool noParameters = (request.GetParameters() == null) || (request.GetParameters().Size() == 0);
			this.useSimpleQuery = extended && noParameters;
		}
	
		protected internal override ConversationStep<CommandRequest> CreateNext(ConversationStep<CommandRequest> previous) {
			ConversationStep<CommandRequest> next;
			bool starting = (previous == null);
	
			if (starting) {
				ConversationStep<CommandRequest> first = this.useSimpleQuery ? (ConversationStep<CommandRequest>) new QueryStep<CommandRequest>() : (ConversationStep<CommandRequest>) new ExtendedQueryStep();
				next = first;
			} else {
				if (this.needsSync) {
					// The flag is cleared first, so the sync step is produced once and the call
					// after it returns null.
					this.needsSync = false;
					next = new SyncStep();
				} else {
					next = null;
				}
			}
	
			return next;
		}
	}
}
