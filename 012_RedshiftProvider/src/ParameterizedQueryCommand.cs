/*
 * Body holds the statement name and the query text, each added through AddCString, followed by a
 * fixed 16-bit zero, and WriteBody returns the sum of the three add results.
 */
namespace RedshiftProvider
{
	internal sealed class ParameterizedQueryCommand : ProtocolMessage
	{
		/// <summary>
		/// Argument order differs from field order: the third argument becomes statementId and the
		/// fourth becomes statementName, so callers must pass them in that order.
		/// </summary>
		public ParameterizedQueryCommand(string parameter, EvdeFen.Sql.QueryParameterCollection queryParameterCollection, string ID, string parameter3)
		{
			queryText = parameter;
			statementId = ID;
			statementName = parameter3;
			parameters = queryParameterCollection;
		} 
		public override SingleByteCode GetTypeCode()
		{
			SingleByteCode result = ColumnTypeCode.Pointer;
			return result;
		}
		protected internal override int WriteBody(ObjectList2<byte[]> segments, ProtocolRequest request)
		{
			int num = 0;
			num += AddCString(segments, statementName);
			num += AddCString(segments, queryText);
			num += PacketWriter.AddSegment(segments, PacketWriter.GetInt16Bytes(0));
			int result = num;
			return result;
		}
		private string queryText;
		private string statementId;
		private string statementName;
		private EvdeFen.Sql.QueryParameterCollection parameters;
	}
}
