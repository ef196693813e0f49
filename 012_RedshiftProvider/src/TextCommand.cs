/*
 * Body is just the stored text added through AddCString, and WriteBody returns that call's result
 * unchanged as its count.
 */
namespace RedshiftProvider
{
	internal sealed class TextCommand : ProtocolMessage
	{
		public TextCommand(string parameter)
		{
			text = parameter;
		}
		public override SingleByteCode GetTypeCode()
		{
			SingleByteCode result = ColumnTypeCode.Quoted;
			return result;
		}
		protected internal override int WriteBody(ObjectList2<byte[]> segments, ProtocolRequest request)
		{
			int result = AddCString(segments, text);
			return result;
		}
		private string text;
	}
}
