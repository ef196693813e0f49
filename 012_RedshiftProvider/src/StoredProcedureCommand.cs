/*
 * Serializes a named statement with its parameter values into one message body. WriteBody writes,
 * in order, the name and query text, one format flag per parameter, the encoded values, and the
 * result format codes. GetParameterBytes encodes each value in binary or as text, choosing through
 * IsBinaryType, which reads a static table that is filled once in the static constructor.
 */
using System;

namespace RedshiftProvider
{
	internal sealed class StoredProcedureCommand : ProtocolMessage
	{
		public StoredProcedureCommand(string parameter, string parameter2, EvdeFen.Sql.QueryParameterCollection queryParameterCollection)
		{
			statementName = parameter;
			queryText = parameter2;
			parameters = queryParameterCollection;
		}
		public override SingleByteCode GetTypeCode()
		{
			SingleByteCode result = ColumnTypeCode.Binary;
			return result;
		}
		protected internal override int WriteBody(ObjectList2<byte[]> segments, ProtocolRequest request)
		{
			int num = 0;
			num += AddCString(segments, statementName);
			num += AddCString(segments, queryText);
			// A null collection counts as zero parameters, so both count fields are 0 and no flags
			// or values follow.
			short num2 = (parameters == null) ? (short)0 : (short)parameters.Size();
			num += PacketWriter.AddSegment(segments, PacketWriter.GetInt16Bytes(num2));
			if (parameters != null)
			{
				foreach (EvdeFen.Sql.QueryParameter queryParameter in parameters)
				{
					// 1 marks binary and 0 marks text; the value loop below repeats the same test
					// to choose the encoding.
					short num3 = IsBinaryType(queryParameter.GetDataType()) ? (short)1 : (short)0;
					num += PacketWriter.AddSegment(segments, PacketWriter.GetInt16Bytes(num3));
				}
			}
			// The same count is written again ahead of the values, so flags and values pair one to
			// one.
			num += PacketWriter.AddSegment(segments, PacketWriter.GetInt16Bytes(num2));
			if (parameters != null)
			{
				foreach (EvdeFen.Sql.QueryParameter queryParameter in parameters)
				{
					bool flag = IsBinaryType(queryParameter.GetDataType());
					byte[] array = GetParameterBytes(queryParameter, flag, request);
					// A null result is sent as length -1 with no bytes; it comes from a null value
					// or from a binary value of an unhandled type. An empty array sends length 0
					// and also adds no payload.
					int num4 = (array == null) ? -1 : array.Length;
					num += PacketWriter.AddSegment(segments, PacketWriter.GetInt32Bytes(num4));
					if (num4 > 0)
					{
						num += PacketWriter.AddSegment(segments, array);
					}
				}
			}
			// A 16-bit value from resultFormats.j() comes first, followed by every code enumerated
			// from resultFormats, each also written as 16 bits.
			short num5 = (short)resultFormats.j();
			num += PacketWriter.AddSegment(segments, PacketWriter.GetInt16Bytes(num5));
			ListEnumerator<short> formats = resultFormats.K();
			try
			{
				while (formats.MoveNext())
				{
					short num6 = formats.Current;
					num += PacketWriter.AddSegment(segments, PacketWriter.GetInt16Bytes(num6));
				}
			}
			finally
			{
				if (formats != null)
				{
					((IDisposable)formats).Dispose();
				}
			}
			int result = num;
			return result;
		}
		private byte[] GetParameterBytes(EvdeFen.Sql.QueryParameter prm, bool binary, ProtocolRequest request)
		{
			object originalValue = prm.GetOriginalValue();
			if (originalValue == null)
			{
				return null;
			}
			// The binary path handles only byte arrays, int, short, bool and Guid; any other type
			// falls through to null.
			if (binary)
			{
				if (originalValue is byte[])
				{
					return (byte[])originalValue;
				}
				if (originalValue is int)
				{
					return PacketWriter.GetInt32Bytes((int)originalValue);
				}
				if (originalValue is short)
				{
					return PacketWriter.GetInt16Bytes((short)originalValue);
				}
				if (originalValue is bool)
				{
					return ((bool)originalValue) ? TrueBytes : FalseBytes;
				}
				if (originalValue is System.Guid)
				{
					return PacketWriter.GuidToBytes((System.Guid)originalValue);
				}
				return null;
			}
			else
			{
				if (originalValue is DateConverter)
				{
					if (prm.GetDataType() == 17)
					{
						((DateConverter)originalValue).fY(2);
					}
					else if (prm.GetDataType() == 5)
					{
						((DateConverter)originalValue).fY(1);
					}
				}
				string text;
				if (originalValue is string)
				{
					text = (string)originalValue;
				}
				else if (originalValue is bool)
				{
					// bool is sent as the text "1" or "0". Strings pass through unchanged, and any
					// other value is formatted by the connection's w.
					text = ((bool)originalValue) ? "1" : "0";
				}
				else
				{
					text = request.GetConnection().w(originalValue);
				}
				return EncodeText(text);
			}
		}
		private string statementName;
		private string queryText;
		private EvdeFen.Sql.QueryParameterCollection parameters;
		private ObjectList2<short> resultFormats = new ObjectList2<short>();
		/// <summary>
		/// Indexed by data type plus 100, so types from -100 to 2099 can be looked up.
		/// </summary>
		private static bool[] binaryTypes = new bool[2200];
		private static byte[] TrueBytes = new byte[]
		{
			1
		};
		private static byte[] FalseBytes = new byte[1];
		static StoredProcedureCommand()
		{
			binaryTypes[101] = true;
			binaryTypes[113] = true;
			binaryTypes[111] = true;
			binaryTypes[110] = true;
			binaryTypes[103] = true;
		}
		/// <summary>
		/// Example: type 1 maps to index 101, which is set, so it is binary. Type 2100 maps to
		/// 2200, past the end, and reports false instead of throwing.
		/// </summary>
		private static bool IsBinaryType(int i)
		{
			i += 100;
			return i >= 0 && i < binaryTypes.Length && binaryTypes[i];
		}
	}
}
