/*
 * Supplies password bytes by passing the stored payload, two connection values and the message
 * encoding into the connection's KO().lr call.
 */
namespace RedshiftProvider
{
	internal sealed class RawPayloadCommand : PasswordMessage
	{
		public RawPayloadCommand(byte[] parameter)
		{
			payload = parameter;
		} 
		protected internal override byte[] GetPasswordBytes(ProtocolRequest request)
		{
			byte[] result = request.GetConnection().KO().lr(request.GetConnection().Kp(), request.GetConnection().Kt(), payload, GetEncoding() );
			return result;
		}
		private byte[] payload;
	}
}
