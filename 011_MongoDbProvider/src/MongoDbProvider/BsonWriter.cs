/*
 * Serializes elements into BSON bytes held in 2048-byte chunks. A caller opens an element with
 * WriteStartElement, which writes its type byte and name and, for types 3 and 4, a zero int32
 * whose offset is kept in a new frame. SetValue puts the value on that frame, and CloseElement
 * takes a frame from FramePool.Rent and writes its value, or for a container a closing zero and
 * the patched length. Errors inside these calls are logged to the ITextWriter, if any, and not
 * thrown. The finished bytes come from ToByteArray or WriteTo, and their count from GetLength.
 */
namespace MongoDbProvider {
    using System;
    using System.Globalization;
    using System.Text;
    using System.Data;

#pragma warning disable 109, 162, 219, 414

    #region Declaration
    internal class BsonWriter : BsonWriterBase {
        private ITextWriter textWriter;
        private ItemList<byte[]> chunks;
        private BsonWriter.ChunkBuffer chunk;
        /// <summary>
        /// Total bytes appended so far, which is also the offset of the next byte;
        /// WriteStartElement and WriteString record it for later patching.
        /// </summary>
        private long length;
        /// <summary>
        /// Every archived chunk is exactly this size, which PatchByte relies on to find an offset.
        /// </summary>
        private int chunkSize;
        private BsonWriter.FramePool frames;
        /// <summary>
        /// The frame that SetValue writes into: the last frame opened or the last one closed.
        /// </summary>
        private BsonWriter.WriteFrame currentFrame;
        private StringEncoder encoder;
        private byte[] scratch = new byte[8];
        /// <summary>
        /// Scratch text for parsing two hex digits at a time in object ids.
        /// </summary>
        private TextBuffer hexText = new TextBuffer();

        public BsonWriter(ITextWriter writer){
            this.textWriter = writer;
            this.chunkSize = 2048;
            this.chunks = new ItemList<byte[]>();
            this.length = 0L;
            this.frames = new BsonWriter.FramePool();
            this.currentFrame = new BsonWriter.WriteFrame();
            this.encoder = new StringEncoder("utf-8", this);
        }

        /// <summary>
        /// A named element gets its type byte and then its name as a C string, while a null name is
        /// accepted only for type 3 and otherwise the error is logged. For types 3 and 4 the
        /// current length is recorded before a zero int32 placeholder, which CloseElement later
        /// overwrites; other types keep Position -1.
        /// </summary>
        public void WriteStartElement(string name, int type){
            long position = -1L;
            try {
                bool named = name != null;
                if(named){
                    this.WriteByte(((int)(type)));
                    this.WriteCString(name);
                }else {
                    named = type == 3;
                    if(!named){
                        throw ErrorMessageProvider.CreateError("", "The element name can't be empty.", new object[0]);
                    }
                }
                bool container = ((type == 3) || (type == 4));
                if(container){
                    position = this.length;
                    this.WriteInt32(0);
                }
            }catch(Exception ex) {
                this.OnError(0, StringUtil.Pd(ex));
            }
            // A frame is recorded even when the writes above failed, so frames are still added for
            // every element opened.
            BsonWriter.WriteFrame frame = new BsonWriter.WriteFrame();
            frame.Name = name;
            frame.Type = type;
            frame.Position = position;
            this.currentFrame = frame;
            this.frames.Return(frame);
        }
        /// <summary>
        /// Opens the outermost document: type 3 with no name, so only the length placeholder is
        /// written.
        /// </summary>
        public void WriteStartDocument(){
            this.WriteStartElement(null, 3);
        }
        /// <summary>
        /// Sets the value on currentFrame, which right after WriteStartElement is the frame just
        /// opened.
        /// </summary>
        public void SetValue(object value){
            this.currentFrame.Value = value;
        }
        /// <summary>
        /// Writes the value of the frame from frames.Rent; any failure, including an unsupported
        /// type, is only logged through OnError.
        /// </summary>
        public void CloseElement(){
            BsonWriter.WriteFrame frame = this.frames.Rent();
            try {
                this.WriteValue(frame);
            }catch(Exception ex) {
                this.OnError(0, StringUtil.Pd(ex));
            }
            this.currentFrame = frame;
        }
        public void CloseCurrent(){
            this.CloseElement();
        }
        /// <summary>
        /// The total is the number of full chunks times chunkSize plus the bytes in the current
        /// chunk: 2 archived chunks and 100 bytes give 4196.
        /// </summary>
        public byte[] ToByteArray(){
            int total = ((this.chunks.MW() * this.chunkSize) + this.chunk.GetCount());
            byte[] result = new byte[total];
            byte[] part;
            int offset = 0;
            for(int index = 0; index < this.chunks.MW(); index++){
                part = this.chunks.sV(index);
                Clock.j(part, 0, result, offset, part.Length);
                offset += part.Length;
            }
            part = this.chunk.ToArray();
            Clock.j(part, 0, result, offset, part.Length);
            return result;
        }
        /// <summary>
        /// Writes the archived chunks in order, then a copy of the filled part of the current
        /// chunk; a null writer does nothing.
        /// </summary>
        public void WriteTo(IBinaryWriter writer){
            if(writer != null){
                for(int index = 0; index < this.chunks.MW(); index++){
                    writer.WriteByteArray(this.chunks.sV(index));
                }
                writer.WriteByteArray(this.chunk.ToArray());
            }
        }
        public int GetLength(){
            int total = 0;
            for(int index = 0; index < this.chunks.MW(); index++){
                total += this.chunks.sV(index).Length;
            }
            total += this.chunk.GetCount();
            return total;
        }
        /// <summary>
        /// Errors are dropped when no ITextWriter was given.
        /// </summary>
        protected internal virtual void OnError(int code, string message){
            bool hasWriter = (this.textWriter != null);
            if(hasWriter){
                this.textWriter.LogError(code, message);
            }
        }
        /// <summary>
        /// Writes the value bytes for frame.Type, converting string values where the type allows
        /// it, and returns 12 for an object id and 0 otherwise. Types 6, 12, 14 and 15 throw, and
        /// any exception is rethrown as a new error built from StringUtil.Pd of it.
        /// </summary>
        private int WriteValue(BsonWriter.WriteFrame frame){
            object value = frame.Value;
            int written = 0;
            byte[] bytes;
            string text;
            byte[] objectId;
            object[] args;
            try {
                int type = frame.Type;
                bool isString;
                switch (type){
                    case 1:
                        isString = value is string;
                        if(isString){
                            this.WriteDouble(StringUtil.p(((string)(value)), 0.0));
                        }else {
                            // A non-string value is unboxed directly, so a boxed value of another
                            // numeric type fails the cast and ends in the catch below.
                            this.WriteDouble(((double)(value)));
                        }
                        break;
                    case 19:
                        isString = value is string;
                        if(isString){
                            // decimal.Parse reads the text with the current culture's number
                            // format.
                            this.WriteDecimal(decimal.Parse(((string)(value))));
                        }else {
                            this.WriteDecimal(((decimal)(value)));
                        }
                        break;
                    case 2:
                        isString = value is string;
                        if(isString){
                            this.WriteString(((string)(value)));
                        }else {
                            // A non-string value is written through ToString, and null as an empty
                            // string.
                            bool hasValue = value != null;
                            if(hasValue){
                                this.WriteString(value.ToString());
                            }else {
                                this.WriteString(string.Empty);
                            }
                        }
                        break;
                    case 65535:
                        this.WriteCString(((string)(value)));
                        break;
                    case 3:
                    case 4:
                        // Closing a container writes the zero terminator, then patches in the size
                        // from the placeholder through this zero. Example: a document opened at 0
                        // that holds one int32 element named "a" (1 + 2 + 4 bytes) gets 4 + 7 + 1
                        // = 12.
                        this.WriteByte(0);
                        int size = ((int)(this.length - frame.Position));
                        this.PatchInt32(frame.Position, size);
                        break;
                    case 5:
                        bytes = null;
                        isString = frame.Value is string;
                        if(isString){
                            text = ((string)(frame.Value));
                            // An empty or null string gives an empty body; any other value must be
                            // a byte array.
                            bytes = ((text != null) && (text.Length > 0)?StringUtil.ok(text):new byte[0]);
                        }else {
                            bytes = ((byte[])(frame.Value));
                        }
                        this.WriteInt32(bytes.Length);
                        // The subtype byte is always 0, whatever the value.
                        int subtype = 0;
                        this.WriteByte(subtype);
                        this.WriteBytes(bytes);
                        break;
                    case 6:
                        args = new object[1];
                        args[0] = "BSON_TYPE_UNDEFINED";
                        throw ErrorMessageProvider.CreateError("", "The type is not supported. ({0})", args);
                    case 7:
                        text = ((string)(value));
                        // Only 24-character text is accepted; each pair of characters becomes one
                        // byte through a hex parse, so "0a" gives 10.
                        bool valid = ((text != null) && (text.Length == 24));
                        if(valid){
                            objectId = new byte[12];
                            for(int index = 0; index < 12; index++){
                                this.hexText.lz(text[index * 2]);
                                this.hexText.lz(text[(index * 2) + 1]);
                                objectId[index] = ((byte)(int.Parse(this.hexText.ToString(), NumberStyles.AllowHexSpecifier)));
                                this.hexText.F(0);
                            }
                            this.WriteBytes(objectId);
                        }else {
                            args = new object[2];
                            args[0] = value;
                            args[1] = "OBJECT_ID";
                            throw ErrorMessageProvider.CreateError("", "'{0}' is invalid value for type '{1}'.", args);
                        }
                        written = 12;
                        break;
                    case 8:
                        isString = value is string;
                        if(isString){
                            bool parsed = StringUtil.ev(((string)(value)), false);
                            if(parsed){
                                this.WriteByte(1);
                            }else {
                                this.WriteByte(0);
                            }
                        }else {
                            bool flag = ((bool)(value));
                            if(flag){
                                this.WriteByte(1);
                            }else {
                                this.WriteByte(0);
                            }
                        }
                        break;
                    case 9:
                        isString = value is string;
                        if(isString){
                            this.WriteInt64(StringUtil.ee(((string)(value)), 0L));
                        }else {
                            this.WriteInt64((long)(value));
                        }
                        break;
                    // Types 10, 255 and 127 write no value bytes.
                    case 10:
                        break;
                    case 11:
                        this.WriteCString(((string)(value)));
                        // The pattern is always followed by the fixed options text "im", whatever
                        // the value.
                        this.WriteCString("im");
                        break;
                    case 12:
                        args = new object[1];
                        args[0] = "BSON_TYPE_DBPOINTER";
                        throw ErrorMessageProvider.CreateError("", "The type is not supported. ({0})", args);
                    case 13:
                        this.WriteString(((string)(value)));
                        break;
                    case 14:
                        args = new object[1];
                        args[0] = "BSON_TYPE_SYMBOL";
                        throw ErrorMessageProvider.CreateError("", "The type is not supported. ({0})", args);
                    case 15:
                        args = new object[1];
                        args[0] = "BSON_TYPE_CODE_W_S";
                        throw ErrorMessageProvider.CreateError("", "The type is not supported. ({0})", args);
                    case 16:
                        isString = value is string;
                        if(isString){
                            this.WriteInt32(StringUtil.eD(((string)(value)), 0));
                        }else {
                            this.WriteInt32(((int)(value)));
                        }
                        break;
                    case 17:
                        isString = value is string;
                        if(isString){
                            this.WriteInt64(StringUtil.ee(((string)(value)), 0L));
                        }else {
                            this.WriteInt64((long)(value));
                        }
                        break;
                    case 18:
                        isString = value is string;
                        if(isString){
                            this.WriteInt64(StringUtil.ee(((string)(value)), 0L));
                        }else {
                            this.WriteInt64((long)(value));
                        }
                        break;
                    case 255:
                        break;
                    case 127:
                        break;
                    default:
                        args = new object[1];
                        args[0] = frame.Type;
                        throw ErrorMessageProvider.CreateError("", "The type is not supported. ({0})", args);
                }
            }catch(Exception ex) {
                throw ErrorMessageProvider.CreateError("", StringUtil.Pd(ex), new object[0]);
            }
            return written;
        }
        /// <summary>
        /// Keeps only the low 8 bits of value.
        /// </summary>
        private void WriteByte(int value){
            this.scratch[0] = ((byte)(byte.MaxValue & value));
            this.AppendBytes(this.scratch, 0, 1);
        }
        /// <summary>
        /// Little-endian: 0x01020304 is written as 04 03 02 01.
        /// </summary>
        private void WriteInt32(int value){
            this.scratch[0] = ((byte)(byte.MaxValue & value));
            this.scratch[1] = ((byte)((byte.MaxValue & (value >> 8))));
            this.scratch[2] = ((byte)((byte.MaxValue & (value >> 16))));
            this.scratch[3] = ((byte)((byte.MaxValue & (value >> 24))));
            this.AppendBytes(this.scratch, 0, 4);
        }
        /// <summary>
        /// Overwrites four bytes already written, in the same little-endian order as WriteInt32;
        /// the position must be below length.
        /// </summary>
        private void PatchInt32(long position, int value){
            this.PatchByte(position, ((byte)(byte.MaxValue & value)));
            this.PatchByte(position + 1L, ((byte)((byte.MaxValue & (value >> 8)))));
            this.PatchByte(position + 2L, ((byte)((byte.MaxValue & (value >> 16)))));
            this.PatchByte(position + 3L, ((byte)((byte.MaxValue & (value >> 24)))));
        }
        /// <summary>
        /// Finds the chunk by division: with chunkSize 2048, position 4100 is chunk 2, offset 4. An
        /// index at or past the archived count means the current chunk.
        /// </summary>
        private void PatchByte(long position, byte value){
            int chunkIndex = ((int)(position / ((long)((this.chunkSize)))));
            int offset = ((int)(position % ((long)((this.chunkSize)))));
            bool inCurrent = chunkIndex >= this.chunks.MW();
            byte[] target;
            if(!inCurrent){
                target = this.chunks.sV(chunkIndex);
                target[offset] = value;
            }else {
                this.chunk.SetByte(offset, value);
            }
        }
        /// <summary>
        /// Same little-endian order, over eight bytes.
        /// </summary>
        private void WriteInt64(long value){
            this.scratch[0] = ((byte)((byte.MaxValue & value)));
            this.scratch[1] = ((byte)((byte.MaxValue & (value >> 8))));
            this.scratch[2] = ((byte)((byte.MaxValue & (value >> 16))));
            this.scratch[3] = ((byte)((byte.MaxValue & (value >> 24))));
            this.scratch[4] = ((byte)((byte.MaxValue & (value >> 32))));
            this.scratch[5] = ((byte)((byte.MaxValue & ((value >> 40)))));
            this.scratch[6] = ((byte)((byte.MaxValue & ((value >> 48)))));
            this.scratch[7] = ((byte)((byte.MaxValue & ((value >> 56)))));
            this.AppendBytes(this.scratch, 0, 8);
        }
        /// <summary>
        /// The text ends at a zero byte, so a value that contains a zero would be cut short when
        /// read back by BsonReader.
        /// </summary>
        private void WriteCString(string value){
            this.encoder.m(value);
            this.encoder.x();
            this.WriteByte(0);
        }
        /// <summary>
        /// The int32 placeholder is patched with the number of bytes appended after it, counting
        /// the final zero; text appended as two bytes gives a prefix of 3.
        /// </summary>
        private void WriteString(string value){
            long lengthPosition = this.length;
            this.WriteInt32(0);
            long start = this.length;
            this.encoder.m(value);
            this.encoder.x();
            this.WriteByte(0);
            long end = this.length;
            this.PatchInt32(lengthPosition, ((int)(end - start)));
        }
        private void WriteDouble(double value){
            // BitConverter gives the bytes in the machine's byte order.
            byte[] bytes = BitConverter.GetBytes(((double)(value)));
            this.WriteBytes(bytes);
        }
        private void WriteDecimal(decimal value){
            // Low 64 bits first, then high, each little-endian.
            long[] bits = DecimalBitsConverter.ToBits(value);
            this.WriteInt64(bits[0]);
            this.WriteInt64(bits[1]);
        }
        private void WriteBytes(byte[] bytes){
            this.AppendBytes(bytes, 0, bytes.Length);
        }
        /// <summary>
        /// Creates the first chunk on demand, fills the current chunk, and whenever it is full
        /// archives it with TakeArray and continues. Example: with 2040 bytes used, appending 20
        /// copies 8, archives 2048 bytes and puts 12 in the emptied chunk.
        /// </summary>
        private void AppendBytes(byte[] bytes, int offset, int count){
            bool missing = this.chunk == null;
            if(missing){
                this.chunk = new BsonWriter.ChunkBuffer(((int)(this.chunkSize)));
            }
            int total = count;
            while(true){
                int copied = this.chunk.Append(bytes, offset, count);
                if(copied >= count){
                    break;
                }
                this.chunks.Add(this.chunk.TakeArray());
                offset += copied;
                count -= copied;
            }
            // length grows by the full count only once every part is placed.
            this.length += ((long)((total)));
        }
        /// <summary>
        /// Appends raw bytes at the current end, with no type or length framing.
        /// </summary>
        public void WriteBuffer(byte[] bytes, int offset, int count){
            this.AppendBytes(bytes, offset, count);
        }
        private sealed class ChunkBuffer {
            private byte[] buffer;
            private int count;
            private int capacity;
            public ChunkBuffer(int capacity){
                this.capacity = capacity;
                this.buffer = new byte[capacity];
            }
            public int GetCount(){
                int result = this.count;
                return result;
            }
            /// <summary>
            /// Copies as much as fits and returns that count; AppendBytes loops when the result is
            /// shorter than asked.
            /// </summary>
            public int Append(byte[] bytes, int offset, int length){
                int free = this.buffer.Length - this.count;
                int copied = length;
                bool tooLong = copied > free;
                if(tooLong){
                    copied = free;
                }
                Clock.j(bytes, offset, this.buffer, this.count, copied);
                this.count += copied;
                return copied;
            }
            public byte[] ToArray(){
                byte[] result = new byte[this.count];
                Clock.j(this.buffer, 0, result, 0, result.Length);
                return result;
            }
            /// <summary>
            /// Returns a copy of the filled part and empties the buffer for reuse, keeping the
            /// backing array.
            /// </summary>
            public byte[] TakeArray(){
                byte[] bytes = this.ToArray();
                this.count = 0;
                byte[] result = bytes;
                return result;
            }
            /// <summary>
            /// The index is relative to this chunk and may be any slot, filled or not.
            /// </summary>
            public void SetByte(int index, byte value){
                this.buffer[index] = value;
            }
        }
        /// <summary>
        /// Root, with type 3, goes into the stack first; Return adds each opened frame, and Rent
        /// takes frames back for CloseElement.
        /// </summary>
        private sealed class FramePool {
            public BsonWriter.WriteFrame Root = new BsonWriter.WriteFrame();
            private ItemStack<BsonWriter.WriteFrame> stack = new ItemStack<BsonWriter.WriteFrame>();
            public FramePool(){
                this.Root.Type = 3;
                this.stack.S(this.Root);
            }
            public BsonWriter.WriteFrame Rent(){
                BsonWriter.WriteFrame frame = this.stack.T();
                return frame;
            }
            public void Return(BsonWriter.WriteFrame frame){
                this.stack.S(frame);
            }
        }
        /// <summary>
        /// Position is the offset of a container's length placeholder, or -1 for other types.
        /// </summary>
        private sealed class WriteFrame {
            public string Name;
            public int Type;
            public object Value;
            public long Position;
        }
    }
    #endregion
}
