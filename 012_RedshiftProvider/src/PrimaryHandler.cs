/*
 * Runs the startup conversation. If the request asks for authentication, an authentication step
 * runs first and a startup step follows; otherwise the startup step runs alone. After the startup
 * step the handler returns null.
 */
namespace RedshiftProvider {
	
	internal sealed class PrimaryHandler : ProtocolHandler<QueryRequest> {
		private bool authenticate;
	
		protected internal PrimaryHandler(QueryRequest request) : base(request) {
			// QueryRequest.GetConnection returns the authenticate flag, not a connection.
			this.authenticate = request.GetConnection();
		}
	
		protected internal override ConversationStep<QueryRequest> CreateNext(ConversationStep<QueryRequest> previous) {
			ConversationStep<QueryRequest> next;
			bool starting = (previous == null);
	
			if (starting) {
				ConversationStep<QueryRequest> first = authenticate ? (ConversationStep<QueryRequest>) new AuthenticationStep() : (ConversationStep<QueryRequest>) new StartupStep();
				next = first;
			} else {
				bool afterAuthentication = previous is AuthenticationStep;
	
				if (afterAuthentication) {
					next = new StartupStep();
				} else {
					next = null;
				}
			}
	
			return next;
		}
	}
}
