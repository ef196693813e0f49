/*
 * Empty-bodied message: WriteBody adds nothing and returns zero, leaving the reported type code as
 * its only distinguishing value.
 */
namespace RedshiftProvider
{
	internal sealed class MarkerCommand : ProtocolMessage
	{
		public override SingleByteCode GetTypeCode()
		{
			SingleByteCode result = ColumnTypeCode.Extended;
			return result;
		}
		protected internal override int WriteBody(ObjectList2<byte[]> segments, ProtocolRequest request)
		{
			int num = 0;
			return num;
		}
	}
}
