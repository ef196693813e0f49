/*
 * Message with an empty body: WriteBody adds no segments and returns zero, so GetTypeCode is all
 * that sets it apart.
 */
namespace RedshiftProvider
{
	internal sealed class EmptyCommand : ProtocolMessage
	{
		public override SingleByteCode GetTypeCode()
		{
			SingleByteCode result = ColumnTypeCode.Structured;
			return result;
		}
		protected internal override int WriteBody(ObjectList2<byte[]> segments, ProtocolRequest request)
		{
			int num = 0;
			return num;
		}
	}
}
