/*
 * Assembles binary request messages and the BSON command documents they carry. A wire message is a
 * 16-byte header of four little-endian ints (total length, request id a, zero, opcode 2004 or
 * 2005) followed by a body. Most builders write the body into one CommandMessageWriter first so
 * its length is known, then copy it behind the header in a second writer.
 * BuildQueryMessageFromStatement instead writes a zero length and patches it afterwards, and
 * ReadHeader parses the fixed-size reply header.
 */
using System;
using EvdeFen;
using MongoDbProvider;

namespace MongoDbProvider {
internal sealed class MessageBuilder {
		private MessageBuilder() {
		}

		/// <summary>
		/// Parameter o sets flag bit 4. The body is the flags, the C-string b + "." + d, the ints h
		/// and l, then e and g as raw bytes. WriteQueryBody runs outside the try below and reports
		/// its own failures.
		/// </summary>
		public static byte[] BuildQueryMessage(int a, string b, string d, byte[] e, byte[] g, int h, int l, bool o) {
			CommandMessageWriter writer = new CommandMessageWriter();
			int num = 0;
			if (o)
			{
				num |= 4;
			}
			MessageBuilder.WriteQueryBody(writer, num, b + "." + d, h, l, e, g);
			byte[] result;
			try {
				CommandMessageWriter message = new CommandMessageWriter();
				byte[] array = writer.ToArray();
				// The length counts the header too, so a 40-byte body gives 16 + 40 = 56.
				int num2 = 16 + array.Length;
				MessageBuilder.WriteHeader(message, 2004, a, 0, num2);
				message.WriteByteArray(array);
				result = message.ToArray();
			} catch (Exception e2) {
				throw MessageResources.CreateException("createQueryMessage", "Create Client Request Message Failure: {0}.", new object[]
				{
					StringUtil.Pd(e2)
				});
			}
			return result;
		}

		/// <summary>
		/// Writes the same query layout straight from a ReadRequest into one writer. When
		/// Parameters is not null it replaces HeaderBytes both in the size estimate and in the
		/// body. IsStreaming sets bit 4 and IsReadOnly sets bit 16.
		/// </summary>
		public static byte[] BuildQueryMessageFromStatement(int a, ReadRequest b) {
			// 28 is the 16-byte header plus the flags, Skip and MaxRows ints, and the 2 added
			// below is the "." and the closing zero. String lengths are counted in chars, so the
			// figure is only the value handed to the writer's constructor.
			int num = 28;
			bool flag = b.Parameters != null;
			if (flag)
			{
				num += b.Parameters.GetLength();
			}
			else
			{
				num += b.HeaderBytes.Length;
			}
			num += b.Payload.Length;
			num += b.Query.Length + b.Name.Length + 2;
			CommandMessageWriter writer = new CommandMessageWriter(num);
			int num2 = 0;
			flag = b.IsStreaming;
			if (flag)
			{
				num2 |= 4;
			}
			flag = b.IsReadOnly;
			if (flag)
			{
				num2 |= 16;
			}
			byte[] result;
			try {
				int num3 = 0;
				// The length goes out as 0 here and is replaced once the whole message exists.
				MessageBuilder.WriteHeader(writer, 2004, a, 0, num3);
				writer.WriteInt32(num2);
				writer.WriteCString(string.Concat(new string[]
				{
					b.Query,
					".",
					b.Name
				}));
				writer.WriteInt32(b.Skip);
				writer.WriteInt32(b.MaxRows);
				flag = (b.Parameters != null);
				if (flag)
				{
					b.Parameters.WriteTo(writer);
				}
				else
				{
					writer.WriteByteArray(b.HeaderBytes);
				}
				writer.WriteByteArray(b.Payload);
				byte[] array = writer.ToArray();
				// Overwrites the first four bytes with the real total, little-endian, so the
				// header is right whatever the estimate was.
				MessageWriter.PutInt32(array, 0, array.Length);
				result = array;
			} catch (Exception e) {
				throw MessageResources.CreateException("createQueryMessage", "Create Client Request Message Failure: {0}.", new object[]
				{
					StringUtil.Pd(e)
				});
			}
			return result;
		}

		/// <summary>
		/// Works like BuildQueryMessage, with q also setting bit 16 and the outer writer built with
		/// the final length.
		/// </summary>
		public static byte[] BuildQueryMessageWithFlags(int a, string b, string d, byte[] e, byte[] g, int h, int l, bool o, bool q) {
			CommandMessageWriter writer = new CommandMessageWriter();
			int num = 0;
			bool flag = o;
			if (flag)
			{
				num |= 4;
			}
			flag = q;
			if (flag)
			{
				num |= 16;
			}
			MessageBuilder.WriteQueryBody(writer, num, b + "." + d, h, l, e, g);
			byte[] result;
			try {
				byte[] array = writer.ToArray();
				int num2 = 16 + array.Length;
				CommandMessageWriter message = new CommandMessageWriter(num2);
				MessageBuilder.WriteHeader(message, 2004, a, 0, num2);
				message.WriteByteArray(array);
				result = message.ToArray();
			} catch (Exception e2) {
				throw MessageResources.CreateException("createQueryMessage", "Create Client Request Message Failure: {0}.", new object[]
				{
					StringUtil.Pd(e2)
				});
			}
			return result;
		}

		/// <summary>
		/// Produces the document {count: a}, which CalculateOffset sends to "$cmd". Each command
		/// builder starts the document, then starts, sets and closes each element, and closes the
		/// document before ToByteArray.
		/// </summary>
		public static byte[] BuildCountCommand(string a) {
			BsonWriter bson = new BsonWriter(null);
			bson.WriteStartDocument();
			bson.WriteStartElement("count", 2);
			bson.SetValue(a);
			bson.CloseElement();
			bson.CloseCurrent();
			byte[] result = bson.ToByteArray();
			return result;
		}

		/// <summary>
		/// Writes g, d, e, b in that order. Callers pass (opcode, request id, 0, total length), so
		/// the length comes first on the wire and the opcode last.
		/// </summary>
		private static void WriteHeader(CommandMessageWriter a, int b, int d, int e, int g) {
			try {
				a.WriteInt32(g);
				a.WriteInt32(d);
				a.WriteInt32(e);
				a.WriteInt32(b);
			} catch (Exception e2) {
				throw MessageResources.CreateException("writeHeader", "Create Client Request Message Failure: {0}.", new object[]
				{
					StringUtil.Pd(e2)
				});
			}
		}

		/// <summary>
		/// A null h or l fails inside the try, because WriteByteArray reads Length, and is reported
		/// under "writeQueryBody".
		/// </summary>
		private static void WriteQueryBody(CommandMessageWriter a, int b, string d, int e, int g, byte[] h, byte[] l) {
			try {
				a.WriteInt32(b);
				a.WriteCString(d);
				a.WriteInt32(e);
				a.WriteInt32(g);
				a.WriteByteArray(h);
				a.WriteByteArray(l);
			} catch (Exception e2) {
				throw MessageResources.CreateException("writeQueryBody", "Create Client Request Message Failure: {0}.", new object[]
				{
					StringUtil.Pd(e2)
				});
			}
		}

		public static byte[] BuildInfoCommand() {
			BsonWriter bson = new BsonWriter(null);
			bson.WriteStartDocument();
			bson.WriteStartElement("buildinfo", 1);
			bson.SetValue("1");
			bson.CloseElement();
			bson.CloseCurrent();
			byte[] result = bson.ToByteArray();
			return result;
		}

		/// <summary>
		/// A value of 4 or more for a adds nameOnly and authorizedCollections, both true.
		/// </summary>
		public static byte[] BuildListCollectionsCommand(int a) {
			BsonWriter bson = new BsonWriter(null);
			bson.WriteStartDocument();
			bson.WriteStartElement("listCollections", 1);
			bson.SetValue("1");
			bson.CloseElement();
			if (a >= 4)
			{
				bson.WriteStartElement("nameOnly", 8);
				bson.SetValue(true);
				bson.CloseElement();
				bson.WriteStartElement("authorizedCollections", 8);
				bson.SetValue(true);
				bson.CloseElement();
			}
			bson.CloseCurrent();
			byte[] result = bson.ToByteArray();
			return result;
		}

		public static byte[] BuildListDatabasesCommand() {
			BsonWriter bson = new BsonWriter(null);
			bson.WriteStartDocument();
			bson.WriteStartElement("listDatabases", 16);
			bson.SetValue("1");
			bson.CloseElement();
			bson.CloseCurrent();
			byte[] result = bson.ToByteArray();
			return result;
		}

		/// <summary>
		/// The body is a zero int, the "b.d" C-string, int e and long g, behind a header with
		/// opcode 2005.
		/// </summary>
		public static byte[] BuildGetMoreMessage(int a, string b, string d, int e, long g) {
			byte[] result;
			try {
				CommandMessageWriter writer = new CommandMessageWriter();
				writer.WriteInt32(0);
				writer.WriteCString(b + "." + d);
				writer.WriteInt32(e);
				writer.WriteInt64(g);
				byte[] array = writer.ToArray();
				int num = 16 + array.Length;
				CommandMessageWriter message = new CommandMessageWriter();
				MessageBuilder.WriteHeader(message, 2005, a, 0, num);
				message.WriteByteArray(array);
				result = message.ToArray();
			} catch (Exception e2) {
				throw MessageResources.CreateException("createGetMoreMessage", "Create Client Request Message Failure: {0}.", new object[]
				{
					StringUtil.Pd(e2)
				});
			}
			return result;
		}

		/// <summary>
		/// e is stored as decimal text (42 gives "42"), and batchSize is added only when h is
		/// positive. The document is sent as a query on b's "$cmd" with an empty second array, the
		/// ints 0 and -1, and g as the bit-4 option.
		/// </summary>
		public static byte[] BuildGetMoreCommand(int a, string b, string d, long e, bool g, int h) {
			BsonWriter bson = new BsonWriter(null);
			bson.WriteStartDocument();
			bson.WriteStartElement("getMore", 18);
			bson.SetValue("" + e);
			bson.CloseElement();
			bson.WriteStartElement("collection", 2);
			bson.SetValue(d);
			bson.CloseElement();
			if (h > 0)
			{
				bson.WriteStartElement("batchSize", 16);
				bson.SetValue(h);
				bson.CloseElement();
			}
			bson.CloseCurrent();
			byte[] result = MessageBuilder.BuildQueryMessage(a, b, MessageBuilder.CommandCollection, bson.ToByteArray(), new byte[0], 0, -1, g);
			return result;
		}

		public static byte[] BuildReplSetStatusCommand() {
			BsonWriter bson = new BsonWriter(null);
			bson.WriteStartDocument();
			bson.WriteStartElement("replSetGetStatus", 16);
			bson.SetValue("1");
			bson.CloseElement();
			bson.CloseCurrent();
			byte[] result = bson.ToByteArray();
			return result;
		}

		/// <summary>
		/// Reads 36 bytes from offset b: four ints for the MessageHeader, then an int, a long and
		/// two ints for the ReplyHeader. Any exception becomes a ProviderException tagged
		/// "readHeader".
		/// </summary>
		public static ReplyHeader ReadHeader(byte[] a, int b) {
			ReplyHeader result;
			try {
				int i = PacketReaderBase.GetInt32At(a, b);
				b += 4;
				int i2 = PacketReaderBase.GetInt32At(a, b);
				b += 4;
				int i3 = PacketReaderBase.GetInt32At(a, b);
				b += 4;
				int i4 = PacketReaderBase.GetInt32At(a, b);
				b += 4;
				MessageHeader qgM = new MessageHeader(i, i2, i3, i4);
				int i5 = PacketReaderBase.GetInt32At(a, b);
				b += 4;
				long num = PacketReaderBase.GetInt64(a, b);
				b += 8;
				int i6 = PacketReaderBase.GetInt32At(a, b);
				b += 4;
				int i7 = PacketReaderBase.GetInt32At(a, b);
				ReplyHeader header = new ReplyHeader(qgM, i5, num, i6, i7);
				result = header;
			} catch (Exception e) {
				throw new ProviderException("readHeader", StringUtil.Pd(e));
			}
			return result;
		}

		private static string DbNameKey = "dbname";

		private static string FullCollectionNameKey = "fullCollectionName";

		public static string SystemProfileCollection = "system.profile";

		public static string SystemUsersCollection = "system.users";

		public static string SystemJsCollection = "system.js";

		public static string CommandCollection = "$cmd";

		public static string AdminDatabase = "admin";

		public static string GetNonceCommand = "getnonce";
	}
}
