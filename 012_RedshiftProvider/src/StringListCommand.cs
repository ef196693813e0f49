/*
 * Writes a list of strings as one body: each string goes through AddStringField with false and is
 * followed by the one-byte separator, and the counts are summed. The enumerator is disposed in
 * finally even if a write throws.
 */
using System;

namespace RedshiftProvider
{
	internal sealed class StringListCommand : ProtocolMessage
	{
		public StringListCommand(ObjectList2<string> parameter)
		{
			lines = parameter;
		}
		public override SingleByteCode GetTypeCode()
		{
			SingleByteCode result = ColumnTypeCode.Decimal;
			return result;
		}
		protected internal override int WriteBody(ObjectList2<byte[]> segments, ProtocolRequest request)
		{
			int num = 0;
			ListEnumerator<string> enumerator = lines.K();
			try
			{
				while (enumerator.MoveNext())
				{
					string s = enumerator.Current;
					num += AddStringField(segments, s, false);
					// The separator follows every line, including the last, so three lines produce
					// three separators.
					num += PacketWriter.AddSegment(segments, this.separator);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			int result = num;
			return result;
		}
		private ObjectList2<string> lines;
		private byte[] separator = new byte[]
		{
			13
		};
	}
}
