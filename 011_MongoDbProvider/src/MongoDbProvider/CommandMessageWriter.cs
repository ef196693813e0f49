/*
 * Adds null-terminated strings to the buffered writer: WriteCString writes the bytes returned by
 * EncodeUtf8 and then one zero byte, the form MessageBuilder uses for its "database.collection"
 * names.
 */
using EvdeFen;
using MongoDbProvider;

namespace MongoDbProvider {
internal sealed class CommandMessageWriter : BufferedMessageWriter {
		public CommandMessageWriter() : base() {
		}

		public CommandMessageWriter(int b) : base(b) {
		}

		public void WriteCString(string b) {
			byte[] array = CommandMessageWriter.EncodeUtf8(b);
			this.WriteByteArray(array);
			this.WriteByte(0);
		}

		internal static byte[] EncodeUtf8(string b) {
			byte[] result = StringHelper.n(b, "utf-8");
			return result;
		}
	}
}
