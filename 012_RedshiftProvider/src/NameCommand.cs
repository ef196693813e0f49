/*
 * Writes a body from a name and the request's result count: first the name as a C string, then the
 * count as a 32-bit value.
 */
namespace RedshiftProvider
{
	internal sealed class NameCommand : ProtocolMessage
	{
		public NameCommand(string parameter)
		{
			// A null name becomes empty here, so WriteBody always has a string to add.
			name = ((parameter == null) ? "" : parameter);
		}
		public override SingleByteCode GetTypeCode()
		{
			SingleByteCode result = ColumnTypeCode.Enumeration;
			return result;
		}
		protected internal override int WriteBody(ObjectList2<byte[]> segments, ProtocolRequest request)
		{
			int num = 0;
			num += AddCString(segments, name);
			// The count comes from the request at write time, not from construction.
			int num2 = request.GetResultCount();
			num += PacketWriter.AddSegment(segments, PacketWriter.GetInt32Bytes(num2));
			int result = num;
			return result;
		}
		private string name;
	}
}
