/*
 * Writes a body made of a one-letter marker picked by a flag, followed by a name.
 * SecondaryFlagCommand inherits this same body.
 */
namespace RedshiftProvider
{
	internal class FlagStringCommand : ProtocolMessage
	{
		public FlagStringCommand(bool parameter, string parameter2)
		{
			isPortal = parameter;
			name = parameter2;
		}
		public override SingleByteCode GetTypeCode()
		{
			SingleByteCode result = ColumnTypeCode.Date;
			return result;
		}
		protected internal override int WriteBody(ObjectList2<byte[]> segments, ProtocolRequest request)
		{
			// A true flag selects "P" and a false flag selects "S"; the marker always comes before
			// the name.
			byte[] b = EncodeTextCopy(isPortal ? "P" : "S");
			int num = 0;
			num += PacketWriter.AddSegment(segments, b);
			// A null name is written as an empty string, so the name field is present in every
			// body.
			num += AddCString(segments, (name == null) ? "" : name);
			int result = num;
			return result;
		}
		private bool isPortal;
		private string name;
	}
}
