/*
 * A direct-kind command request tagged "meta". The buffered send handler recognizes this type and
 * appends a sync step.
 */
namespace RedshiftProvider {
	
	internal sealed class MetaRequest : CommandRequest {
		public MetaRequest(bool runAsync, bool sendOutput, string commandText, RedshiftConnection2 connection, ResultSetBase output) : base(CommandKind.CommandQueryDirect, runAsync, sendOutput, commandText, connection, output) {
		}
	
		public override string GetTag() {
			string result = "meta";
			return result;
		}
	}
}
