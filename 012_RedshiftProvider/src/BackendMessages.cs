/*
 * Reassembles a backend byte stream into whole length-prefixed packets and turns each packet into
 * a message object that parses its body. BufferedPacketWriter.TryWrite passes bytes to Consume,
 * which gathers a five-byte header (a type byte, then a length read from index 1), fills a pooled
 * buffer up to the packet length and has Push queue it under syncRoot. On the reading side,
 * BackendMessage.ReadResponse calls TakeBuffer, which waits on the same lock when the queue is
 * empty. The writer sleeps while the queued byte total is over a limit, and the reader
 * recalculates that limit from ThroughputEstimator once the queue drains below sampleSize.
 * ReadResponse checks the length field, copies the body after the header, and CreateMessage
 * chooses the subclass from the type byte; each subclass reads its fields from that body in
 * BuildPayload.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

using EvdeFen.Sql;

namespace RedshiftProvider
{
    // Collects the incoming byte stream into whole packets and queues them for the reader,
    // slowing the writer down when too much data is waiting.
    internal class BufferedPacketWriter : IBlockReader
    {
        /// <summary>
        /// Header of the packet being assembled: the type byte at index 0 and the four length bytes
        /// from index 1.
        /// </summary>
        private byte[] header;
        /// <summary>
        /// Count of header bytes gathered so far; the header is complete at 5.
        /// </summary>
        private int headerBytesRead;
        /// <summary>
        /// Pooled buffer for the packet being assembled; Push sets it to null between packets.
        /// </summary>
        private PacketBuffer current;
        /// <summary>
        /// Set by Push once queuedBytes exceeds queueLimit; cleared by TakeBuffer when queuedBytes
        /// falls below sampleSize, or by ResetLimit.
        /// </summary>
        private bool throttled;
        /// <summary>
        /// Running sum of m() over queued packets, added in Push and subtracted in TakeBuffer, both
        /// under syncRoot.
        /// </summary>
        private long queuedBytes;
        /// <summary>
        /// -1 while no complete header is held; otherwise the total packet size, type byte
        /// included.
        /// </summary>
        private int expectedLength;
        private bool finished;
        /// <summary>
        /// Attempt count for both waiting loops: Push's 50 ms sleeps and TakeBuffer's timed waits.
        /// </summary>
        private int timeout;
        private RedshiftConnection2 connection;
        /// <summary>
        /// Set by every Push and cleared at the end of every TakeBuffer, so a waiting reader leaves
        /// its loop after a fresh push.
        /// </summary>
        private bool dataPushed;
        /// <summary>
        /// Guards queue, queuedBytes and dataPushed, and is the object that Push signals and
        /// TakeBuffer waits on.
        /// </summary>
        private object syncRoot = new object();
        private BufferPool pool = new BufferPool(1024, 8192, 65536);
        private Queue<PacketBuffer> queue = new Queue<PacketBuffer>();
        /// <summary>
        /// Initially 5120000 bytes; TakeBuffer replaces it with the measured estimate plus 102400.
        /// </summary>
        private long queueLimit = 5120000L;
        /// <summary>
        /// Queue size below which the reader clears the throttle; starting at 102400 gives a wide
        /// gap between setting and clearing it.
        /// </summary>
        private long sampleSize = 102400L;
        private ThroughputEstimator estimator = new ThroughputEstimator();

        public BufferedPacketWriter(RedshiftConnection2 connection)
        {
            this.timeout = connection.GetTimeout();
            header = new byte[5];
            this.headerBytesRead = 0;
            expectedLength = -1;
            this.connection = connection;
        }

        // Length of the packet including its type byte, or -1 while the header is incomplete
        private int GetPacketLength()
        {
            if (headerBytesRead < 5)
            {
                return -1;
            }

            // the length counts its own 4 bytes and must leave room for the type byte
            int length = PacketWriter.ReadInt32(header, 1);
            // int.MaxValue is rejected because the length + 1 below would overflow.
            if (length < 4 || length == int.MaxValue)
            {
                throw new System.Exception("Broken server packet");
            }
            // Example: a length field of 10 gives 11, which is one type byte, four length bytes
            // and six body bytes; a field of 4 gives 5, a packet that is only its header.
            return length + 1;
        }

        // Copies as many bytes as still fit into the header and returns how many were copied
        private int ReadHeader(byte[] buffer, int offset, int length)
        {
            // Example: with 3 header bytes held and 5 offered, only 2 are copied, so body bytes
            // never land in the header.
            int count = Math.Min(header.Length - headerBytesRead, length);
            SystemHelper.CopyArray(buffer, offset, header, headerBytesRead, count);
            headerBytesRead += count;
            return count;
        }

        /// <summary>
        /// A chunk may end inside a header, inside a body, or hold several packets. A partial
        /// header stays in header and headerBytesRead until the next call. Bytes past the end of
        /// the current packet go to a recursive call, so one call can push several packets.
        /// </summary>
        private void Consume(byte[] buffer, int offset, int length)
        {
            int remaining = length;

            if (expectedLength == -1)
            {
                // While finished is set, the header is a single byte. Otherwise up to 5 bytes are
                // offered and ReadHeader takes only what the header still lacks: with 2 bytes held
                // and a 10-byte chunk, 3 are taken.
                int headerBytes = finished ? 1 : length < 5 ? length : 5;
                headerBytes = ReadHeader(buffer, offset, headerBytes);
                offset += headerBytes;
                remaining -= headerBytes;

                expectedLength = finished ? 1 : GetPacketLength();
                // The header is still short, so nothing is allocated yet; the next chunk completes
                // it.
                if (expectedLength == -1)
                {
                    return;
                }

                // Allocate a pooled buffer sized to the whole packet and start it with the header
                current = pool.u(expectedLength);
                current.i(header, 0, headerBytesRead);
            }

            // If the rest of the chunk fits within needed, all of it goes into current and the
            // packet is pushed once current.R() reaches expectedLength. Otherwise exactly needed
            // bytes go in and the surplus starts the next packet.
            int needed = expectedLength - current.R();
            if (remaining <= needed)
            {
                current.i(buffer, offset, remaining);
                if (current.R() >= expectedLength)
                {
                    Push();
                }
            }
            else
            {
                // needed is 0 when current.R() already equals expectedLength after the header was
                // written, for example with a length field of 4.
                if (needed > 0)
                {
                    current.i(buffer, offset, needed);
                }
                Push();
                remaining -= needed;
                if (remaining > 0)
                {
                    // offset + needed is the first byte after the packet just pushed; the
                    // recursion then starts with a fresh header.
                    Consume(buffer, offset + needed, remaining);
                }
            }
        }

        /// <summary>
        /// Queues the finished packet, resets the header state and signals syncRoot under the lock.
        /// The throttling sleep runs after the lock is released, so the reader can still enter
        /// TakeBuffer and drain the queue.
        /// </summary>
        private void Push()
        {
            lock (syncRoot)
            {
                if (finished)
                {
                    // This path enqueues the result of current.i(1) without adding to queuedBytes,
                    // and clears finished so that only one packet is treated this way.
                    queue.Enqueue(current.i(1));
                    finished = false;
                }
                else
                {
                    queue.Enqueue(current);
                    queuedBytes += current.m();
                }

                // reset the header for the next packet
                expectedLength = -1;
                header[0] = 0;
                header[1] = 0;
                header[2] = 0;
                header[3] = 0;
                header[4] = 0;
                headerBytesRead = 0;
                current = null;
                // Lets a TakeBuffer that is waiting on an empty queue stop its loop.
                dataPushed = true;

                // Example: with the initial limit, 5200000 queued bytes set throttled, while
                // 5000000 do not.
                if (queuedBytes > queueLimit)
                {
                    throttled = true;
                }

                // Signals syncRoot, the object that TakeBuffer waits on.
                ProtocolRunner.PulseWaiter(syncRoot);
            }

            // while too much data is waiting, give the reader time to catch up
            int attempts = this.timeout;
            // Sleeps at most timeout × 50 ms; a timeout of 30 caps the pause at 1.5 s. The loop
            // also stops early when the reader clears throttled or empties the queue.
            while (throttled && attempts > 0 && queue.Count > 0)
            {
                Thread.Sleep(50);
                attempts--;
            }
        }

        /// <summary>
        /// Always reports success; an exception from Consume, such as a broken length field,
        /// reaches the caller.
        /// </summary>
        public bool TryWrite(byte[] buffer, int offset, int count)
        {
            Consume(buffer, offset, count);
            return true;
        }

        /// <summary>
        /// Makes the next header a single byte long, and that packet a one-byte packet.
        /// </summary>
        public void MarkFinished()
        {
            finished = true;
        }

        // Takes the next packet from the queue, waiting for one if none is there
        public PacketBuffer TakeBuffer()
        {
            lock (syncRoot)
            {
                try
                {
                    int waiting = queue.Count;

                    if (waiting < 1)
                    {
                        int attempts = this.timeout;
                        while (!dataPushed && attempts > 0 && connection.ValidateSession(true))
                        {
                            ProtocolRunner.WaitTimed(syncRoot, 1);
                            attempts--;
                        }
                        ProtocolHandler<ProtocolRequest>.CheckTimeout(attempts);
                    }

                    if (queue.Count == 0)
                    {
                        return null;
                    }

                    PacketBuffer buffer = queue.Dequeue();
                    // The estimator counts every byte handed to the reader, which is what Estimate
                    // later turns into a rate.
                    queuedBytes -= buffer.m();
                    estimator.AddBytes((long)buffer.m());
                    return buffer;
                }
                finally
                {
                    // This runs on the null return too, so each call clears dataPushed and
                    // re-checks the throttle.
                    dataPushed = false;

                    // Example with the initial values: throttling starts above 5120000 queued
                    // bytes and is lifted only once fewer than 102400 remain.
                    if (queuedBytes < sampleSize)
                    {
                        if (throttled)
                        {
                            // adjust the queue limit to the measured throughput
                            long estimate = estimator.Estimate();
                            // Estimates under 102400 are ignored. Example: an estimate of 300000
                            // sets sampleSize to 300000 and queueLimit to 402400.
                            if (estimate >= 102400L)
                            {
                                sampleSize = estimate;
                                queueLimit = estimate + 102400L;
                            }
                            // MarkTime starts a new timing interval only after a throttled period.
                            estimator.MarkTime();
                        }
                        throttled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Clearing the flag ends a sleeping Push loop at its next check.
        /// </summary>
        public void ResetLimit()
        {
            throttled = false;
        }
    }

    /// <summary>
    /// Compares the time per byte of the last two intervals and nudges the byte total of the latest
    /// interval up or down by step.
    /// </summary>
    internal sealed class ThroughputEstimator
    {
        private int step = 1024;
        private long[] ticks = new long[2];
        private double[] rates = new double[2];
        private double[] deltas = new double[2];
        /// <summary>
        /// The count starts at 1 and is reset to 1 so that the division in Estimate never divides
        /// by zero; the returned total includes that extra byte.
        /// </summary>
        private long bytes = 1L;

        public ThroughputEstimator()
        {
        }

        public void AddBytes(long count)
        {
            bytes += count;
        }

        public void MarkTime()
        {
            ticks[0] = DateTime.Now.Ticks;
        }

        public long Estimate()
        {
            ticks[1] = DateTime.Now.Ticks;

            float timeDifference = ticks[1] - ticks[0];

            rates[0] = rates[1];
            // Ticks per byte for the interval just ended; the previous rate moves to rates[0].
            rates[1] = timeDifference / bytes;

            deltas[0] = deltas[1];
            // deltas hold the change in rate between successive calls, and delta below is the
            // change between those changes.
            deltas[1] = rates[1] - rates[0];

            long total = bytes;
            bytes = 1L;

            // Example: a previous delta of -2 and a new delta of -1 give delta 1 > 0 with
            // deltas[1] < 0, so the result is total + 1024. Positive deltas[1] with rising delta
            // gives total - 1024, and any other case returns total unchanged.
            double delta = deltas[1] - deltas[0];

            if (delta > 0.0)
            {
                if (deltas[1] < 0.0)
                {
                    return total + step;
                }
                if (deltas[1] > 0.0)
                {
                    return total - step;
                }
            }
            return total;
        }
    }

    internal abstract class BackendMessage : PacketWriter
    {
        protected BackendMessage()
        {
        }

        /// <summary>
        /// Returns one parsed message per call and throws when TakeBuffer yields null. Data is
        /// copied out of the pooled buffer before buffer.i() is called, so parsing works only on
        /// the copy.
        /// </summary>
        public static BackendMessage ReadResponse(ProtocolRequest log, BufferedPacketWriter stream)
        {
            // Take the next packet from the stream and create the message that matches its type.
            PacketBuffer buffer = stream.TakeBuffer();

            if (buffer == null)
            {
                throw new System.Exception("Failed to read server response");
            }

            byte[] data = buffer.a();

            // A single byte is the answer to the SSL request
            if (buffer.R() == 1)
            {
                SslResponseMessage packet = new SslResponseMessage(data[0]);
                buffer.i();
                return packet;
                
            }
            else
            {
                // the message type
                byte c = data[0];

                // the length that follows the type, including the 4 length bytes
                int length = ReadInt32(data, 1);

                // Example: when buffer.R() is 11, six body bytes follow the header, so a length of
                // 10 passes (6 ≤ 6) and 12 fails (8 > 6).
                if (length < 4 || length - 4 > buffer.R() - 5)
                {
                    buffer.i();
                    throw new System.Exception("Broken server packet");
                }

                // The body excludes the four length bytes, so a length of 4 yields an empty array.
                byte[] trailingData = new byte[length - 4];
                SystemHelper.CopyArray(data, 5, trailingData, 0, trailingData.Length);

                buffer.i();


                // find the type of message to create 
                BackendMessage packet = CreateMessage(c);

                // parse trailing data
                if (packet != null)
                {
                    packet.Prepare(trailingData, log);
                }

                return packet;
            }


        }


        // factory method, finds the type of message that needs to be created.
        private static BackendMessage CreateMessage(byte b)
        {

            BackendMessage instance = null;
            if (TypeCategory.Range.MatchesByte(b))
            {
                instance = new AuthenticationMessage();
            }
            else if (TypeCategory.Key.MatchesByte(b))
            {
                instance = new BackendKeyDataMessage();
            }
            else if (TypeCategory.Simple.MatchesByte(b))
            {
                instance = new ParameterStatusMessage();
            }
            else if (TypeCategory.Time.MatchesByte(b))
            {
                instance = new RowDescriptionMessage();
            }
            else if (TypeCategory.Domain.MatchesByte(b))
            {
                instance = new DataRowMessage();
            }
            else if (TypeCategory.Numeric.MatchesByte(b))
            {
                instance = new NoDataMessage();
            }
            else if (TypeCategory.Enumerated.MatchesByte(b))
            {
                instance = new ErrorResponseMessage();
            }
            else if (TypeCategory.ClassKind.MatchesByte(b))
            {
                instance = new CommandCompleteMessage();
            }
            else if (TypeCategory.Zone.MatchesByte(b))
            {
                instance = new ReadyForQueryMessage();
            }
            else if (TypeCategory.Ordinal1.MatchesByte(b))
            {
                instance = new ParseCompleteMessage();
            }
            else if (TypeCategory.Ordinal2.MatchesByte(b))
            {
                instance = new BindCompleteMessage();
            }
            else if (TypeCategory.Ordinal3.MatchesByte(b))
            {
                instance = new PortalSuspendedMessage();
            }
            else if (TypeCategory.Small.MatchesByte(b))
            {
                instance = new CopyDoneMessage();
            }
            else if (TypeCategory.Group.MatchesByte(b))
            {
                instance = new CopyInResponseMessage();
            }
            else if (TypeCategory.NotNull.MatchesByte(b))
            {
                instance = new NoticeResponseMessage();
            }
            else if (TypeCategory.Input.MatchesByte(b))
            {
                instance = new EmptyQueryResponseMessage(true);
            }

            if (instance == null)
            {
                throw new System.Exception(string.Format("Unknown packet {0}", b));
            }
            return instance;
        }

        protected internal override string GetEncodingName(ProtocolRequest log)
        {
            return log.GetEncodingName();
        }

        // find the index just after the next null terminator
        protected internal int FindNullIndex(byte[] buffer, int fromIndex)
        {
            // Scanning starts at fromIndex + 1, so the byte at fromIndex is never tested. Example:
            // for bytes a, b, 0, c and fromIndex 0, the zero is found at 2 and 3 is returned.
            // Callers decode end - start - 1 bytes to drop the terminator. It throws when no zero
            // follows.
            int nextIndex = fromIndex;
            do
            {
                nextIndex++;
            } while (nextIndex < buffer.Length && buffer[nextIndex] != 0);

            if (nextIndex >= buffer.Length)
            {
                throw new System.Exception("Broken server packet");
            }

            fromIndex = nextIndex + 1;

            return fromIndex;
        }


    }

    internal sealed class ErrorResponseMessage : BackendMessage
    {
        private string Message;

        public ErrorResponseMessage()
        {
        }

        public override SingleByteCode GetTypeCode()
        {
            return TypeCategory.Enumerated;
        }

        /// <summary>
        /// Each field is a one-byte type followed by a null-terminated value. The loop stops before
        /// the final byte, which is not parsed as a field.
        /// </summary>
        protected internal override byte[] BuildPayload(byte[] buffer, ProtocolRequest log)
        {
            ItemList<string[]> info = new ItemList<string[]>();

            int index = 0;
            while (index < buffer.Length - 1)
            {
                string fieldType = DecodeString(buffer, index, 1);
                index++;
                int end = FindNullIndex(buffer, index);
                string fieldValue = DecodeString(buffer, index, end - index - 1);
                index = end;
                info.Add(new string[]{fieldType, fieldValue});
            }

            bool interrupted = false;
            SqlTextBuilder text = new SqlTextBuilder();

            // Add the fields to the message
            ListEnumerator<string[]> enumerator = info.K();
            try
            {
                // Text is appended in the order the fields arrive. Fields passing StringUtil3.x
                // against "M", "P" and "H" add the server text, the character position and the
                // extra text. The "R" test sets interrupted, and the last R field decides it.
                while (enumerator.MoveNext())
                {
                    string[] item = enumerator.Current;
                    {
                        string fieldType = item[0];
                        if (StringUtil3.x(fieldType, "M"))
                        {
                            text.IT("Server error: ").IT(item[1]);
                        }

                        if (StringUtil3.x(fieldType, "P"))
                        {
                            text.IT(" (Character ").IT(item[1]).IT(")");
                        }

                        if (StringUtil3.x(fieldType, "H"))
                        {
                            text.IT(". ").IT(item[1]);
                        }

                        if (StringUtil3.x(fieldType, "R"))
                        {
                            string fieldValue = item[1];
                            interrupted = StringUtil3.x(fieldValue, "ProcessInterrupts");
                        }


                    }
                }
            }

            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }

            Message = text.ToString();
            // The text is always logged at level 3 and becomes GetErrorText. It is added to the
            // request's messages only when interrupted stayed false.
            ProtocolRunner.LogLine(3, log.GetConnection(), Message);
            if (!interrupted)
            {
                log.AddMessage(Message);
            }

            return buffer;
        }
        public string GetErrorText()
        {
            return Message;
        }
    }

    internal sealed class AuthenticationMessage : BackendMessage
    {
        private int Authentication;
        private byte[] Salt;

        public AuthenticationMessage()
        {
        }

        public override SingleByteCode GetTypeCode()
        {
            return TypeCategory.Range;
        }

        public byte[] GetPayload2()
        {
            return Salt;
        }

        /// <summary>
        /// The code is the first four bytes. Code 4 keeps bytes 4 and 5 as Salt, and code 5 keeps
        /// every byte after the first four. For any other code Salt stays null.
        /// </summary>
        protected internal override byte[] BuildPayload(byte[] buffer, ProtocolRequest log)
        {
            Authentication = ReadInt32(buffer, 0);
            if (GetPayload())
            {
                Salt = new byte[2];
                Salt[0] = buffer[4];
                Salt[1] = buffer[5];
            }
            else if (IsMd5Required())
            {
                Salt = new byte[buffer.Length - 4];
                for (int i = 0; i < Salt.Length; i++)
                {
                    Salt[i] = buffer[i + 4];
                }
            }
            return buffer;
        }

        public bool IsOk()
        {
            return Authentication == 0;
        }

        public bool IsCleartextRequired()
        {
            return Authentication == 3;
        }

        /// <summary>
        /// Declared with new, so it hides the base member of the same name; it only tests for code
        /// 4.
        /// </summary>
        public new bool GetPayload()
        {
            return Authentication == 4;
        }

        public bool IsMd5Required()
        {
            return Authentication == 5;
        }
    }

    internal sealed class SslResponseMessage : BackendMessage
    {

        private bool SslRequired;

        public SslResponseMessage(byte b)
        {
            // Only a byte of 83 sets the flag; every other byte leaves it false.
            SslRequired = b == 83;
        }

        public override SingleByteCode GetTypeCode()
        {
            return TypeCategory.Single;
        }
        protected internal override byte[] BuildPayload(byte[] buffer, ProtocolRequest log)
        {
            return buffer;
        }

        public bool AcceptsSsl()
        {
            return SslRequired;
        }


    }

    internal sealed class BackendKeyDataMessage : BackendMessage
    {
        private int ProcessId;
        private int SecretKey;

        public BackendKeyDataMessage()
        {
        }

        public override SingleByteCode GetTypeCode()
        {
            return TypeCategory.Key;
        }

        /// <summary>
        /// Reads two ints at offsets 0 and 4, so the body must hold at least 8 bytes.
        /// </summary>
        protected internal override byte[] BuildPayload(byte[] buffer, ProtocolRequest log)
        {
            ProcessId = ReadInt32(buffer, 0);
            SecretKey = ReadInt32(buffer, 4);
            return buffer;
        }

        public int GetProcessId()
        {
            return ProcessId;
        }

        public int GetSecretKey()
        {
            return SecretKey;
        }

    }



    internal sealed class ParameterStatusMessage : BackendMessage
    {
        private string Name;
        private string Value;

        public ParameterStatusMessage()
        {
        }

        public override SingleByteCode GetTypeCode()
        {
            return TypeCategory.Simple;
        }

        /// <summary>
        /// Example: for t, z, 0, U, T, C, 0 (length 7), the name ends at 3. Because 3 &lt; 6, the
        /// value is decoded from 3 with length 3. A body ending right after the name gives an empty
        /// Value.
        /// </summary>
        protected internal override byte[] BuildPayload(byte[] buffer, ProtocolRequest log)
        {
            int end = FindNullIndex(buffer, 0);
            Name = DecodeString(buffer, 0, end - 1);

            // check for values
            if (end < buffer.Length - 1)
            {
                int old = end;
                end = FindNullIndex(buffer, old);

                // values
                Value = DecodeString(buffer, old, end - old - 1); 
            }
            else
            {
                Value = "";
            }

            return buffer;
        }


        public string GetName()
        {
            return Name;
        }


        public string GetValue()
        {
            return Value;
        }

    }

    internal sealed class ReadyForQueryMessage : BackendMessage
    {
        private string DataAsString;

        public ReadyForQueryMessage()
        {
        }

        public override SingleByteCode GetTypeCode()
        {
            return TypeCategory.Zone;
        }

        protected internal override byte[] BuildPayload(byte[] buffer, ProtocolRequest log)
        {
            // Only the first body byte is kept, as a one-character string.
            DataAsString = DecodeString(buffer, 0, 1);
            return buffer;
        }


        /// <summary>
        /// Values passing StringUtil3.x against "T" and "E" map to the two transaction states;
        /// anything else, including null, is Idle.
        /// </summary>
        public ProtocolMode GetTransactionStatus()
        {
            string val = DataAsString;

            if (StringUtil3.x(val, "T"))
            {
                return ProtocolMode.InTransaction;
            }
            if (StringUtil3.x(val, "E"))
            {
                return ProtocolMode.FailedTransaction;
            }
            return ProtocolMode.Idle;
        }

    }

    internal sealed class CommandCompleteMessage : BackendMessage
    {
        private string Tag;

        public CommandCompleteMessage()
        {
        }

        public override SingleByteCode GetTypeCode()
        {
            return TypeCategory.ClassKind;
        }

        /// <summary>
        /// The tag is the text up to the first zero after index 0; anything after it is ignored.
        /// </summary>
        protected internal override byte[] BuildPayload(byte[] buffer, ProtocolRequest log)
        {
            int index = 0;

            int end = FindNullIndex(buffer, index);

            Tag = DecodeString(buffer, index, end - index - 1);


            return buffer;
        }

        public string GetCommandTag()
        {
            return Tag;
        }
    }


    /// <summary>
    /// Column metadata of a result set returned to the data reader.
    /// </summary>

    internal sealed class RowDescriptionMessage : BackendMessage
    {
        MetaInfo[] columns;

        public RowDescriptionMessage()
        {
        }

        public override SingleByteCode GetTypeCode()
        {
            return TypeCategory.Time;
        }

        /// <summary>
        /// Each column entry holds a name, a table OID and 14 more bytes. A catalog match skips
        /// those 14 bytes at once, while the fallback reads them as 2 + 4 + 2 + 4 + 2, so both
        /// paths stay aligned. The catalog is queried once per column with a table OID above zero.
        /// </summary>
        protected internal override byte[] BuildPayload(byte[] buffer, ProtocolRequest log)
        {

            int offset = 0;
            int columnCount = ReadInt16(buffer, offset);

            offset += 2;

            // Create an array of MetaInfo - one index per field
            MetaInfo[] meta = new MetaInfo[columnCount];

            // Case-insensitive matching applies only when the request is a CommandRequest whose
            // tag is empty.
            bool igCase = (log is CommandRequest command) && command.GetTag().Equals("");

            try
            {
                for (int index = 0; index < columnCount; index++)
                {
                    // Find the columnName
                    int end = FindNullIndex(buffer, offset);
                    string name = DecodeString(buffer, offset, end - offset - 1);
                    offset = end;


                    // find the tableOid
                    int tableOid = ReadInt32(buffer, offset);
                    offset += 4;


                    string tableOidString = System.Convert.ToString(tableOid);

                    // a tableOid of zero means the column does not come from a table
                    ColumnInfo[] infoCols;
                    if (tableOid > 0)
                    {
                        infoCols = log.GetConnection().GetColumns(null, null, tableOidString, igCase, true);
                    }
                    else
                    {
                        infoCols = null;
                    }

                    MetaInfo info = null;

                    // Match the column names from the table's columns, if there is a match
                    // the metadata of the table column is used
                    if (!(infoCols == null))
                    {
                        foreach (ColumnInfo info2 in infoCols)
                        {
                            // The first catalog column whose name equals the server's name exactly
                            // wins.
                            if (name.Equals(info2.GetColumnName()))
                            {
                                info = InfoUtilities.ConvertToMetaInfo(info2);
                                offset += 14;
                                break;
                            }
                        }
                    }

                    if (info == null)
                    {
                        // skip the column attribute number
                        offset += 2;

                        // type OID
                        int typeOid = ReadInt32(buffer, offset);
                        offset += 4;

                        // type size
                        short typeSize = ReadInt16(buffer, offset);
                        offset += 2;

                        // skip the type modifier and the format code
                        offset += 4;
                        offset += 2;

                        // find the type name
                        string typeId = CatalogQueryHelper.LookupName(typeOid, log.GetConnection(), false);

                        int typeCode = PgColumnReader.GetNativeTypeCode(typeId, typeSize);
                        int charLength = PgColumnReader.ResolveCharLength(typeSize, typeId, typeCode);
                        int precision = PgColumnReader.ResolvePrecision(-1, typeCode, charLength);
                        int decimalDigits = PgColumnReader.ResolveScale(-1, typeId, typeCode);



                        ItemList<string> ur = new ItemList<string>();

                        ur.Add("native type");
                        ur.Add(typeId);

                        ur.Add("table OID");
                        ur.Add(tableOidString);

                        // The column name is used for both name arguments, and the extra list
                        // pairs "native type" and "table OID" with their values.
                        info = new MetaInfo(index, "", "", "", "", name, name, typeCode, 0, charLength, precision, decimalDigits, false, false, false, true, true, false, false, null, null, ur);

                    }
                    else
                    {
                        // Rebuilds the catalog metadata with this result's index and the name as
                        // the server reported it.
                        info = MetaInfo.CreateFrom(index, info.GetTableName(),
                                info.GetTableAlias(), name, name, info);
                    }

                    meta[index] = info;

                }
            }
            finally
            {
                // The auxiliary connection is closed even when a lookup throws; columns is
                // assigned only after every column parsed.
                log.GetConnection().CloseAuxConnection();
            }
            columns = meta;

            return buffer;
        }

        public MetaInfo[] GetColumns()
        {
            return columns;
        }
    }


    internal sealed class NoDataMessage : BackendMessage
    {
        public NoDataMessage()
        {
        }

        public override SingleByteCode GetTypeCode()
        {
            return TypeCategory.Numeric;
        }
        protected internal override byte[] BuildPayload(byte[] buffer, ProtocolRequest log)
        {
            return buffer;
        }
    }

    internal sealed class NoticeResponseMessage : BackendMessage
    {
        private string[] col = new string[]{"",""};

        public NoticeResponseMessage()
        {
        }

        public override SingleByteCode GetTypeCode()
        {
            return TypeCategory.NotNull;
        }

        /// <summary>
        /// Only the first field is read. A body starting with zero leaves col as two empty strings
        /// and produces no output.
        /// </summary>
        protected internal override byte[] BuildPayload(byte[] buffer, ProtocolRequest log)
        {
            int index;

            if (buffer[0] != (byte)0)
            {
                // the field type
                col[0] = DecodeString(buffer, 0, 1);

                index = FindNullIndex(buffer, 0);
                // Example: for M, h, i, 0, FindNullIndex returns 4, so 2 bytes from index 1 give
                // "hi".
                col[1] = DecodeString(buffer, 1, index - 2);

                // col is the same array that GetNotice returns, so later notices overwrite what
                // was handed out.
                log.GetOutput().j(col);
            } 

            return buffer;
        }

        public string[] GetNotice()
        {
            return col;
        }
    }


    internal sealed class EmptyQueryResponseMessage : BackendMessage
    {
        private bool echo;

        public EmptyQueryResponseMessage(bool a)
        {
        echo = a;
        }
        public override SingleByteCode GetTypeCode()
        {
            return TypeCategory.Input;
        }

        /// <summary>
        /// The only construction, in CreateMessage, passes true, so parsing this message throws.
        /// </summary>
        protected internal override byte[] BuildPayload(byte[] buffer, ProtocolRequest log)
        {
            if (echo)
            {
                throw new System.Exception("Query sentence is empty");   
            }
            return buffer;
        }
    }

    internal sealed class DataRowMessage : BackendMessage
    {
        public DataRowMessage()
        {
        }

        public override SingleByteCode GetTypeCode()
        {
            return TypeCategory.Domain;
        }

        /// <summary>
        /// The body is kept as it is; the column values are decoded later by ReadRows.
        /// </summary>
        protected internal override byte[] BuildPayload(byte[] buffer, ProtocolRequest log)
        {
            return buffer;
        }
        // The row is read on request rather than while the message is parsed.

        public ItemList<object> ReadRows(System.Text.Encoding encoding)
        {
            // Layout: an int16 column count, then for each column an int32 size followed by that
            // many bytes. Example: count 2, then size 3 with "abc" and size -1 give ["abc", null],
            // with the offset moving 2, 6, 9, 13.
            byte[] buffer = GetPayload();

            int offsetHere = 0;

            // Number of columns returned in the row
            int count = ReadInt16(buffer, offsetHere);

            // create row with the same size as the number of columns
            ItemList<object> row = new ItemList<object>(count);

            offsetHere += 2;

            // loop through each column and add them to a row
            for (int i = 0; i < count; i++)
            {
                // Get the byte size to add to the row
                int size = ReadInt32(buffer, offsetHere);

                offsetHere += 4;

                // null values are given a -1 size
                if (size == -1)
                {
                    row.Add(null);
                }
                else
                {

                    // return the values as strings
                    row.Add(DecodeValue(buffer, offsetHere, size, encoding));

                    // need to update the byte size for the next field.
                    offsetHere += size;
                }
            }

            return row;
        }

        private object DecodeValue(byte[] buffer, int offset, int length, System.Text.Encoding encoding)
        {
            // Every non-null value is returned as a string in the given encoding, with no type
            // conversion.
            return encoding.GetString(buffer, offset, length);
        }

    }

    internal sealed class ParseCompleteMessage : BackendMessage
    {
        public ParseCompleteMessage()
        {
        }

        public override SingleByteCode GetTypeCode()
        {
            return TypeCategory.Ordinal1;
        }
        protected internal override byte[] BuildPayload(byte[] buffer, ProtocolRequest log)
        {
            return buffer;
        }
    }

    internal sealed class BindCompleteMessage : BackendMessage
    {
        public BindCompleteMessage()
        {
        }

        public override SingleByteCode GetTypeCode()
        {
            return TypeCategory.Ordinal2;
        }
        protected internal override byte[] BuildPayload(byte[] buffer, ProtocolRequest log)
        {
            return buffer;
        }
    }

    internal sealed class PortalSuspendedMessage : BackendMessage
    {
        public PortalSuspendedMessage()
        {
        }

        public override SingleByteCode GetTypeCode()
        {
            return TypeCategory.Ordinal3;
        }
        protected internal override byte[] BuildPayload(byte[] buffer, ProtocolRequest log)
        {
            return buffer;
        }
    }

    internal sealed class CopyDoneMessage : BackendMessage
    {
        public CopyDoneMessage()
        {
        }

        public override SingleByteCode GetTypeCode()
        {
            return TypeCategory.Small;
        }
        protected internal override byte[] BuildPayload(byte[] buffer, ProtocolRequest log)
        {
            return buffer;
        }
    }

    internal sealed class CopyInResponseMessage : BackendMessage
    {
        private int format;
        private int[] columnFormats;
        private int columnCount;

        public CopyInResponseMessage()
        {
        }

        public override SingleByteCode GetTypeCode()
        {
            return TypeCategory.Group;
        }

        /// <summary>
        /// Layout: one format byte, an int16 column count, then one int16 per column. The count
        /// sits at offset 1, so formats are read at 3, 5, 7 and so on.
        /// </summary>
        protected internal override byte[] BuildPayload(byte[] buffer, ProtocolRequest log)
        {
            int offset = 0;
            format = buffer[offset];
            offset++;
            columnCount = ReadInt16(buffer, offset);
            columnFormats = new int[columnCount];
            for (int i = 0; i < columnCount; i++)
            {
                offset += 2;
                columnFormats[i] = ReadInt16(buffer, offset);
            }
            return buffer;
        }
    }

}
