/*
 * Drives a bulk insert through one values-list step and then ends.
 */
namespace RedshiftProvider {
	
	internal sealed class CopyInHandler : ProtocolHandler<BulkInsertRequest> {
		public CopyInHandler(BulkInsertRequest request) : base(request) {
		}
	
		protected internal override ConversationStep<BulkInsertRequest> CreateNext(ConversationStep<BulkInsertRequest> previous) {
			ConversationStep<BulkInsertRequest> next;
			bool starting = (previous == null);
	
			if (starting) {
				next = new ValuesListStep();
			} else {
				next = null;
			}
	
			return next;
		}
	
		/// <summary>
		/// Always passes false for measure, whatever the caller asks, so the base never records a
		/// start time for copy-in.
		/// </summary>
		protected internal override void BeginTiming(BulkInsertRequest request, bool measure) {
			base.BeginTiming(request, false);
		}
	
		public override string ToString() {
			string text = "Copy In";
			return text;
		}
	}
}
