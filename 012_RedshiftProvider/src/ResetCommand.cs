/*
 * Message whose body is always empty; WriteBody returns zero and only GetTypeCode distinguishes
 * it.
 */
namespace RedshiftProvider
{
	internal sealed class ResetCommand : ProtocolMessage
	{
		public override SingleByteCode GetTypeCode()
		{
			SingleByteCode result = ColumnTypeCode.Character;
			return result;
		}
		protected internal override int WriteBody(ObjectList2<byte[]> segments, ProtocolRequest request)
		{
			int num = 0;
			return num;
		}
	}
}
