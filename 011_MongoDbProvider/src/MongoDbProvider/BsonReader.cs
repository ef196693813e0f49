/*
 * Parses BSON in pieces: each Feed call hands over a byte segment, and ParseStep moves a state
 * machine held in State until the bytes run short. The unread tail is kept in PendingBytes so that
 * an item split across calls is finished on the next call. Every read drains PendingBytes before
 * Source, so the two act as one stream. Each element is announced with OnDocumentStart; a scalar
 * then gets one value callback followed by OnFieldName, all forwarded to the IParameterBinder.
 * Entering a container pushes the current node onto NodeStack and rents a fresh one from NodePool,
 * and a zero type byte ends the container.
 */
namespace MongoDbProvider {
    using System;
    using System.Text;

#pragma warning disable 109, 162, 219, 414

    #region Declaration
    internal class BsonReader {
        /// <summary>
        /// Segment passed to the latest Feed; only indexes SegmentStart through SegmentEnd are
        /// read, and the unread rest is copied into PendingBytes when Feed ends.
        /// </summary>
        protected internal byte[] Source;
        protected internal int SegmentStart;
        /// <summary>
        /// Inclusive index of the segment's last byte, offset + count - 1: Feed(data, 10, 5) gives
        /// 14, and a count of 0 puts it one below Position, so no segment bytes count as available.
        /// </summary>
        protected internal int SegmentEnd;
        /// <summary>
        /// Next unread index in Source; it only moves once PendingBytes has no unread bytes left.
        /// </summary>
        protected internal int Position;
        /// <summary>
        /// Bytes kept from earlier Feed calls, read before any byte of Source; starts empty.
        /// </summary>
        protected internal byte[] PendingBytes;
        /// <summary>
        /// Next unread index in PendingBytes; the unread count is PendingBytes.Length -
        /// PendingOffset.
        /// </summary>
        protected internal int PendingOffset;
        /// <summary>
        /// Parser state for ParseStep: 1 waits for a new top-level document, 2 and 3 expect a
        /// container length, 4 and 5 a type byte, 7 and 8 a name, and the higher values one value
        /// kind each, as chosen by StateForType.
        /// </summary>
        protected internal int State;

        /// <summary>
        /// May be null, in which case every On... method does nothing and parsed values are
        /// dropped.
        /// </summary>
        private IParameterBinder binder;
        private BsonReader.NodeStack stack;
        /// <summary>
        /// Node of the element being read; its Name is passed to OnFieldName once the value is
        /// done.
        /// </summary>
        private BsonReader.BsonNode current;
        private ByteKeyCache nameCache;
        /// <summary>
        /// Holds the two C strings of a regular-expression value between steps; both slots go back
        /// to null once the value is reported.
        /// </summary>
        private string[] regexParts = new string[2];
        /// <summary>
        /// Shared buffer for fixed-size reads; 12 bytes covers the largest use, the object id in
        /// ReadObjectId.
        /// </summary>
        private byte[] scratch = new byte[12];
        /// <summary>
        /// Receives 24 bytes from StringUtil.I in ReadObjectId.
        /// </summary>
        private byte[] hexChars = new byte[24];
        /// <summary>
        /// Recycles nodes released at container ends.
        /// </summary>
        private BsonReader.NodePool pool = new BsonReader.NodePool();

        /// <summary>
        /// Starts in state 1 with the stack's root node as current; the caller chooses the name
        /// cache used by ReadName.
        /// </summary>
        public BsonReader(IParameterBinder binder, ByteKeyCache cache){
            this.binder = binder;
            this.PendingBytes = new byte[0];
            this.PendingOffset = 0;
            this.State = 1;
            this.stack = new BsonReader.NodeStack();
            this.current = this.stack.RootNode;
            this.nameCache = cache;
        }

        /// <summary>
        /// Uses a new ByteKeyCache of its own.
        /// </summary>
        public BsonReader(IParameterBinder binder): this(binder, new ByteKeyCache()){
        }

        /// <summary>
        /// Parses as far as the pending bytes plus the given segment allow, firing callbacks during
        /// the call, then stores the unread rest. Example: with 3 pending bytes and a 5-byte
        /// segment, 8 bytes are available to ParseStep.
        /// </summary>
        public void Feed(byte[] data, int offset, int count){
            this.Source = data;
            this.SegmentStart = offset;
            this.SegmentEnd = (offset + (count - 1));
            this.Position = offset;
            bool more;
            do {
                // ParseStep returns false only when the next item needs more bytes than are
                // available, and State is left so that the item is retried on the next Feed.
                more = this.ParseStep();
            }while(more);
            // Runs even when nothing was consumed, because Source is replaced by the next Feed and
            // unread bytes would otherwise be lost.
            this.SavePending();
        }
        /// <summary>
        /// False when there is no current node; otherwise the IsLast flag that states 7 and 8 set
        /// for it.
        /// </summary>
        public bool IsCurrentLast(){
            bool result;
            bool missing = (this.current == null);
            if(!missing){
                result = this.current.IsLast;
            }else {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Looks at the top of the node stack only when HasNodes reports false, and answers true if
        /// that node's Type is 4; ParseStep uses this to choose between ReadString and the cached
        /// ReadName for a name.
        /// </summary>
        public bool IsAtDocumentEnd(){
            BsonReader.BsonNode node = (!(this.stack.HasNodes())?this.stack.PeekNode():null);
            bool result = ((node != null) && (node.Type == (short)4));
            return result;
        }
        /// <summary>
        /// Peeks without a HasNodes check and answers true if the top node's Type is 3.
        /// </summary>
        public bool IsAtArrayEnd(){
            BsonReader.BsonNode node = this.stack.PeekNode();
            bool result = ((node != null) && (node.Type == (short)3));
            return result;
        }
        /// <summary>
        /// -1 when there is no current node; otherwise the subtype byte stored by the last binary
        /// value, or 0 on a node reset by RentNode.
        /// </summary>
        public int CurrentSubtype(){
            int result;
            bool missing = (this.current == null);
            if(!missing){
                result = this.current.Subtype;
            }else {
                result = -1;
            }
            return result;
        }
        /// <summary>
        /// Falls back to 3 when there is no current node.
        /// </summary>
        public int CurrentType(){
            int result;
            bool missing = (this.current == null);
            if(!missing){
                result = ((int)(this.current.Type));
            }else {
                result = 3;
            }
            return result;
        }
        /// <summary>
        /// Each On... method forwards to the binder when one is set, and is virtual so a subclass
        /// can take the events instead.
        /// </summary>
        protected internal virtual void OnStringValue(string value){
            bool bound = (this.binder != null);
            if(bound){
                this.binder.SetStringValue(value);
            }
        }
        protected internal virtual void OnInt64Value(long value){
            bool bound = (this.binder != null);
            if(bound){
                this.binder.SetInt64Value(value);
            }
        }
        protected internal virtual void OnInt32Value(int value){
            bool bound = (this.binder != null);
            if(bound){
                this.binder.SetInt32Value(value);
            }
        }
        protected internal virtual void OnBooleanValue(bool value){
            bool bound = (this.binder != null);
            if(bound){
                this.binder.SetBooleanValue(value);
            }
        }
        protected internal virtual void OnDecimalValue(decimal? value){
            bool bound = (this.binder != null);
            if(bound){
                this.binder.SetDecimalValue(value);
            }
        }
        protected internal virtual void OnDoubleValue(double? value){
            bool bound = (this.binder != null);
            if(bound){
                this.binder.SetDoubleValue(value);
            }
        }
        /// <summary>
        /// Called after each value with the element's name, at each container end with the
        /// container's name, and with null at the end of the outermost document.
        /// </summary>
        protected internal virtual void OnFieldName(string name){
            bool bound = (this.binder != null);
            if(bound){
                this.binder.CloseContainer(name);
            }
        }
        protected internal virtual void OnBinaryData(int type, string value){
            bool bound = (this.binder != null);
            if(bound){
                this.binder.WriteTypedValue(type, value);
            }
        }
        /// <summary>
        /// Called before each element's value with its name and type code, and with a null name and
        /// type 3 at the start of each top-level document.
        /// </summary>
        protected internal virtual void OnDocumentStart(string name, int type){
            bool bound = (this.binder != null);
            if(bound){
                this.binder.BeginElement(name, type);
            }
        }
        /// <summary>
        /// Performs one step and returns true to be called again. Each branch checks HasBytes
        /// before reading, so nothing is consumed on a false return, except where a length prefix
        /// is read first and the saved offsets are restored.
        /// </summary>
        private bool ParseStep(){
            int typeCode, savedPosition, savedOffset, length;
            string text;
            byte subtype, flag;
            byte[] raw;
            long low, high, nanMask, negativeNanMask, infinityMask, negativeInfinityMask;
            double number;
            long seconds, increment;
            string part;
            bool ready;
            switch (this.State){
                case 1:
                    ready = this.HasBytes(1);
                    if(!ready){
                        return false;
                    }
                    // Reported before the length check, with State moved to 3 right after, so a
                    // retry after too few bytes resumes at the length and does not report the
                    // document twice.
                    this.OnDocumentStart(null, 3);
                    this.State = 3;
                    ready = this.HasBytes(4);
                    if(!ready){
                        return false;
                    }
                    // The document length is read and dropped; the end is found from the zero type
                    // byte instead.
                    this.ReadInt32();
                    this.State = 4;
                    return true;
                case 2:
                case 3:
                    ready = this.HasBytes(4);
                    if(!ready){
                        return false;
                    }
                    // Containers opened by an element also start with a length, which is likewise
                    // dropped.
                    this.ReadInt32();
                    this.State = 4;
                    return true;
                case 4:
                case 5:
                    ready = this.HasBytes(1);
                    if(!ready){
                        return false;
                    }
                    // Masked to 0..255; zero marks the end of the current container.
                    typeCode = (this.ReadByte() & 255);
                    if(typeCode > 0){
                        this.current.Name = null;
                        this.current.Type = ((short)typeCode);
                        // State 4 means the first element after a length prefix, so it goes to 7
                        // and later gets IsLast true; elements read in state 5 go to 8 and get
                        // false.
                        ready = this.State == 4;
                        if(!ready){
                            this.State = 8;
                        }else {
                            this.State = 7;
                        }
                        return true;
                    }
                    // When HasNodes reports true, the zero byte closes the outermost document:
                    // OnFieldName(null) is sent, the root node becomes current, and State returns
                    // to 1 for the next document in the stream.
                    if(this.stack.HasNodes()){
                        this.State = 6;
                        this.OnFieldName(null);
                        this.current = this.stack.RootNode;
                        this.State = 1;
                        return true;
                    }
                    // Otherwise the current node goes back to the pool, the node from AcquireNode
                    // becomes current, and its name is passed to OnFieldName for the closed
                    // container.
                    this.pool.ReturnNode(this.current);
                    this.current = this.stack.AcquireNode();
                    this.OnFieldName(this.current.Name);
                    this.State = 5;
                    return true;
                case 6:
                    this.OnFieldName(null);
                    this.current = this.stack.RootNode;
                    this.State = 1;
                    return true;
                case 7:
                case 8:
                    savedPosition = this.Position;
                    savedOffset = this.PendingOffset;
                    // The length includes the terminating zero, and -1 means no zero has arrived
                    // yet; FindCStringLength consumes nothing, so the name is only read once it is
                    // complete.
                    length = this.FindCStringLength();
                    ready = (length != -1) && this.HasBytes(length);
                    if(!ready){
                        this.Position = savedPosition;
                        this.PendingOffset = savedOffset;
                        return false;
                    }
                    // When IsAtDocumentEnd is true the name is decoded with ReadString; otherwise
                    // it goes through ReadName and the name cache.
                    ready = this.IsAtDocumentEnd();
                    if(!ready){
                        this.current.Name = this.ReadName(length);
                    }else {
                        this.current.Name = this.ReadString(length);
                    }
                    ready = this.State == 7;
                    if(!ready){
                        this.current.IsLast = false;
                    }else {
                        this.current.IsLast = true;
                    }
                    this.OnDocumentStart(this.current.Name, ((int)(this.current.Type)));
                    // An unknown type code throws from StateForType here.
                    this.State = this.StateForType(((int)(this.current.Type)));
                    // States 3 and 2 come from type codes 3 and 4, which hold nested elements: the
                    // element's node is kept on the stack and a fresh node is rented for the
                    // children.
                    ready = ((this.State == 3) || (this.State == 2));
                    if(ready){
                        this.stack.PushNode(this.current);
                        this.current = this.pool.RentNode();
                    }
                    return true;
                case 9:
                    ready = this.HasBytes(12);
                    if(!ready){
                        return false;
                    }
                    // Object ids are reported as text built from their 12 bytes.
                    text = this.ReadObjectId();
                    this.OnStringValue(text);
                    this.OnFieldName(this.current.Name);
                    this.State = 5;
                    return true;
                case 10:
                case 11:
                case 12:
                    ready = this.HasBytes(4);
                    if(!ready){
                        return false;
                    }
                    // Saved before the length is read, because the length is consumed even when
                    // the body is incomplete; restoring both offsets puts the prefix back so that
                    // SavePending keeps it and the next Feed reads it again.
                    savedPosition = this.Position;
                    savedOffset = this.PendingOffset;
                    length = this.ReadInt32();
                    // A length below 1 throws, since the count must at least cover the terminating
                    // zero that ReadString drops; "hello" plus its zero gives 6.
                    BsonReader.CheckLength(length, 1);
                    ready = (length != -1) && this.HasBytes(length);
                    if(!ready){
                        this.Position = savedPosition;
                        this.PendingOffset = savedOffset;
                        return false;
                    }
                    text = this.ReadString(length);
                    this.OnStringValue(text);
                    this.OnFieldName(this.current.Name);
                    this.State = 5;
                    return true;
                case 13:
                    // A plain C string with no length prefix; FindCStringLength reads nothing, so
                    // there are no offsets to restore.
                    length = this.FindCStringLength();
                    ready = (length != -1) && this.HasBytes(length);
                    if(!ready){
                        return false;
                    }
                    text = this.ReadString(length);
                    this.OnStringValue(text);
                    this.OnFieldName(this.current.Name);
                    this.State = 5;
                    return true;
                case 14:
                    // Five bytes cover the int32 length and the subtype byte, and both are
                    // consumed before the body is checked.
                    ready = this.HasBytes(5);
                    if(!ready){
                        return false;
                    }
                    savedPosition = this.Position;
                    savedOffset = this.PendingOffset;
                    length = this.ReadInt32();
                    subtype = this.ReadByte();
                    // Zero is allowed here, so an empty body passes an empty array to
                    // StringUtil.oj.
                    BsonReader.CheckLength(length, 0);
                    ready = (length != -1) && this.HasBytes(length);
                    if(!ready){
                        this.Position = savedPosition;
                        this.PendingOffset = savedOffset;
                        return false;
                    }
                    text = StringUtil.oj(this.ReadBytes(length));
                    // The subtype is kept on the node for CurrentSubtype.
                    this.current.Subtype = subtype;
                    this.OnStringValue(text);
                    this.OnFieldName(this.current.Name);
                    this.State = 5;
                    return true;
                case 15:
                    ready = this.HasBytes(1);
                    if(!ready){
                        return false;
                    }
                    flag = this.ReadByte();
                    // Any nonzero byte counts as true.
                    ready = flag == 0;
                    if(!ready){
                        this.OnBooleanValue(true);
                    }else {
                        this.OnBooleanValue(false);
                    }
                    this.OnFieldName(this.current.Name);
                    this.State = 5;
                    return true;
                case 16:
                    // This type carries no bytes, so only a null value is reported.
                    this.OnStringValue(null);
                    this.OnFieldName(this.current.Name);
                    this.State = 5;
                    return true;
                case 17:
                    ready = this.HasBytes(4);
                    if(!ready){
                        return false;
                    }
                    this.OnInt32Value(this.ReadInt32());
                    this.OnFieldName(this.current.Name);
                    this.State = 5;
                    return true;
                case 18:
                    ready = this.HasBytes(8);
                    if(!ready){
                        return false;
                    }
                    this.OnInt64Value(this.ReadInt64());
                    this.OnFieldName(this.current.Name);
                    this.State = 5;
                    return true;
                case 19:
                    ready = this.HasBytes(16);
                    if(!ready){
                        return false;
                    }
                    // Bytes 0-7 give low and bytes 8-15 give high.
                    raw = this.ReadBytes(16);
                    low = PacketReaderBase.GetInt64(raw, 0);
                    high = PacketReaderBase.GetInt64(raw, 8);
                    nanMask = (long)8646911284551352320L;
                    negativeNanMask = (long)-576460752303423488L;
                    infinityMask = (long)8935141660703064064L;
                    negativeInfinityMask = (long)-288230376151711744L;
                    // If the high half contains every bit of any one of the four masks,
                    // OnDecimalValue gets null instead of a composed decimal.
                    ready = (((high & nanMask) != nanMask) && ((high & negativeNanMask) != negativeNanMask) && ((high & infinityMask) != infinityMask) && (high & negativeInfinityMask) != negativeInfinityMask);
                    if(!ready){
                        this.OnDecimalValue(null);
                    }else {
                        this.OnDecimalValue((decimal?)PacketReaderBase.ComposeDecimal(low, high));
                    }
                    this.OnFieldName(this.current.Name);
                    this.State = 5;
                    return true;
                case 20:
                    ready = this.HasBytes(8);
                    if(!ready){
                        return false;
                    }
                    number = this.ReadDouble();
                    // NaN is reported as null, while infinities pass through as doubles.
                    ready = double.IsNaN(number);
                    if(!ready){
                        this.OnDoubleValue((double?)number);
                    }else {
                        this.OnDoubleValue(null);
                    }
                    this.OnFieldName(this.current.Name);
                    this.State = 5;
                    return true;
                case 21:
                    ready = this.HasBytes(8);
                    if(!ready){
                        return false;
                    }
                    // The two 32-bit halves are read in wire order: the increment, then the seconds.
                    increment = ((long)this.ReadInt32());
                    seconds = ((long)this.ReadInt32());
                    // The seconds are scaled by 1000; the increment is no part of the time. For example, 10 gives 10000.
                    this.OnInt64Value((((long)(seconds)) * 1000L));
                    this.OnFieldName(this.current.Name);
                    this.State = 5;
                    return true;
                case 22:
                    ready = this.HasBytes(8);
                    if(!ready){
                        return false;
                    }
                    this.OnInt64Value(this.ReadInt64());
                    this.OnFieldName(this.current.Name);
                    this.State = 5;
                    return true;
                case 23:
                    // No bytes follow this type, so a null value is reported.
                    this.OnStringValue(null);
                    this.OnFieldName(this.current.Name);
                    this.State = 5;
                    return true;
                case 24:
                case 25:
                    // Types 255 and 127 carry no bytes either and are reported as null.
                    this.OnStringValue(null);
                    this.OnFieldName(this.current.Name);
                    this.State = 5;
                    return true;
                case 26:
                    ready = this.HasBytes(4);
                    if(!ready){
                        return false;
                    }
                    savedPosition = this.Position;
                    savedOffset = this.PendingOffset;
                    length = this.ReadInt32();
                    // The int32 counts the string bytes only; the 12 bytes that follow them are
                    // added to the availability check.
                    BsonReader.CheckLength(length, 1);
                    ready = (length != -1) && this.HasBytes((length + 12));
                    if(!ready){
                        this.Position = savedPosition;
                        this.PendingOffset = savedOffset;
                        return false;
                    }
                    // The string body and the 12-byte id are skipped and the value is reported as null.
                    this.ReadBytes((length + 12));
                    this.OnStringValue(null);
                    this.OnFieldName(this.current.Name);
                    this.State = 5;
                    return true;
                case 27:
                    ready = this.HasBytes(4);
                    if(!ready){
                        return false;
                    }
                    savedPosition = this.Position;
                    savedOffset = this.PendingOffset;
                    length = this.ReadInt32();
                    // This length counts its own 4 bytes, so at least 4 is required and length - 4
                    // bytes remain; 20 leaves 16 to skip.
                    BsonReader.CheckLength(length, 4);
                    ready = (length != -1) && this.HasBytes((length - 4));
                    if(!ready){
                        this.Position = savedPosition;
                        this.PendingOffset = savedOffset;
                        return false;
                    }
                    this.ReadBytes((length - 4));
                    this.OnStringValue(null);
                    this.OnFieldName(this.current.Name);
                    this.State = 5;
                    return true;
                case 28:
                    length = this.FindCStringLength();
                    ready = (length != -1) && this.HasBytes(length);
                    if(!ready){
                        return false;
                    }
                    // The first C string read goes to slot 0 and the second to slot 1; between the
                    // two, State stays 28 and regexParts carries the first part across Feed calls.
                    part = this.ReadString(length);
                    ready = (this.regexParts[0] != null);
                    if(!ready){
                        this.regexParts[0] = part;
                    }else {
                        this.regexParts[1] = part;
                    }
                    ready = ((this.regexParts[0] != null) && (this.regexParts[1] != null));
                    if(ready){
                        // The parts are joined as "/" + first + "/" + second, so "ab" and "i" give
                        // "/ab/i", and the slots are then cleared for the next value.
                        this.OnStringValue(((("/" + this.regexParts[0]) + "/") + this.regexParts[1]));
                        this.OnFieldName(this.current.Name);
                        this.regexParts[0] = null;
                        this.regexParts[1] = null;
                        this.State = 5;
                    }
                    return true;
                default:
                    return true;
            }
        }
        /// <summary>
        /// Maps an element type code to the state that reads its value; types 3 and 4 map to the
        /// container states 3 and 2, and any code not listed throws.
        /// </summary>
        private int StateForType(int type){
            int state;
            switch (type){
                case 1:
                    state = 20;
                    break;
                case 2:
                    state = 12;
                    break;
                case 3:
                    state = 3;
                    break;
                case 4:
                    state = 2;
                    break;
                case 5:
                    state = 14;
                    break;
                case 6:
                    state = 16;
                    break;
                case 7:
                    state = 9;
                    break;
                case 8:
                    state = 15;
                    break;
                case 9:
                    state = 22;
                    break;
                case 10:
                    state = 23;
                    break;
                case 11:
                    state = 28;
                    break;
                case 12:
                    state = 26;
                    break;
                case 13:
                    state = 10;
                    break;
                case 14:
                    state = 11;
                    break;
                case 15:
                    state = 27;
                    break;
                case 16:
                    state = 17;
                    break;
                case 17:
                    state = 21;
                    break;
                case 18:
                    state = 18;
                    break;
                case 19:
                    state = 19;
                    break;
                case 255:
                    state = 24;
                    break;
                case 127:
                    state = 25;
                    break;
                case 65535:
                    state = 13;
                    break;
                default:
                    throw new Exception(("BSONp: Unexpected BSON type " + type));
            }
            return state;
        }
        /// <summary>
        /// Throws when a length prefix is below the minimum its type allows.
        /// </summary>
        private static void CheckLength(int length, int minimum){
            if(length < minimum){
                throw new Exception(("BSONp: Invalid BSON length " + length));
            }
        }
        /// <summary>
        /// Counts the unread pending bytes plus the segment bytes from Position to SegmentEnd: 2
        /// pending, Position 7 and SegmentEnd 9 give 5.
        /// </summary>
        private bool HasBytes(int count){
            int pending = (this.PendingBytes.Length - this.PendingOffset);
            bool result = (count <= (pending + (((this.SegmentEnd - this.Position) + 1))));
            return result;
        }
        /// <summary>
        /// Builds a new array holding the unread pending bytes followed by the unread segment bytes
        /// and resets PendingOffset to 0, so a split item is kept in one place. Example: 1 pending
        /// byte with Position 12 and SegmentEnd 14 gives a 4-byte array.
        /// </summary>
        private void SavePending(){
            int remaining = ((this.SegmentEnd - this.Position) + 1);
            int pending = (this.PendingBytes.Length - this.PendingOffset);
            byte[] buffer = new byte[(remaining + pending)];
            int offset = 0;
            int start;
            bool hasPending = pending > 0;
            if(hasPending){
                start = (this.PendingBytes.Length - pending);
                Clock.j(this.PendingBytes, start, buffer, 0, pending);
                offset += pending;
            }
            Clock.j(this.Source, this.Position, buffer, offset, remaining);
            this.PendingBytes = buffer;
            this.PendingOffset = 0;
        }
        /// <summary>
        /// Takes the byte from PendingBytes while any are unread, else from Source; callers check
        /// HasBytes first.
        /// </summary>
        private byte ReadByte(){
            int pending = (this.PendingBytes.Length - this.PendingOffset);
            byte value;
            bool hasPending = pending > 0;
            if(hasPending){
                value = this.PendingBytes[this.PendingOffset];
                this.PendingOffset++;
            }else {
                value = this.Source[this.Position];
                this.Position++;
            }
            return value;
        }
        /// <summary>
        /// The bytes pass through scratch, so one value may span the pending and segment parts
        /// before PacketReaderBase.GetInt32At decodes it.
        /// </summary>
        private int ReadInt32(){
            this.ReadInto(4, this.scratch);
            int value = PacketReaderBase.GetInt32At(this.scratch, 0);
            return value;
        }
        private long ReadInt64(){
            this.ReadInto(8, this.scratch);
            long value = PacketReaderBase.GetInt64At(this.scratch, 0);
            return value;
        }
        private double ReadDouble(){
            this.ReadInto(8, this.scratch);
            double value = PacketReaderBase.GetDouble(this.scratch);
            return value;
        }
        /// <summary>
        /// Takes as much of count as PendingBytes still holds, then the rest from Source into
        /// target after the bytes already placed: a count of 4 with 1 pending byte advances
        /// PendingOffset by 1 and Position by 3.
        /// </summary>
        private void ReadInto(int count, byte[] target){
            int pending = (this.PendingBytes.Length - this.PendingOffset);
            int taken, copied;
            bool hasPending = pending > 0;
            if(hasPending){
                taken = count;
                bool fits = taken <= pending;
                if(!fits){
                    taken = pending;
                }
                Clock.j(this.PendingBytes, this.PendingOffset, target, 0, taken);
                this.PendingOffset += taken;
                copied = taken;
                taken = count - taken;
                bool rest = taken > 0;
                if(rest){
                    Clock.j(this.Source, this.Position, target, copied, taken);
                    this.Position += taken;
                }
            }else {
                Clock.j(this.Source, this.Position, target, 0, count);
                this.Position += count;
            }
        }
        private byte[] ReadBytes(int count){
            byte[] result = new byte[count];
            this.ReadInto(count, result);
            return result;
        }
        /// <summary>
        /// length includes the terminating zero, which is consumed but not decoded; with no pending
        /// bytes the text is decoded as UTF-8 straight from Source, with no array in between.
        /// </summary>
        private string ReadString(int length){
            int pending = (this.PendingBytes.Length - this.PendingOffset);
            byte[] bytes;
            string result;
            bool hasPending = pending > 0;
            if(hasPending){
                bytes = this.ReadBytes(length);
                result = PacketReaderBase.GetString(bytes, 0, (length - 1), BsonTimeConverter.Utf8);
            }else {
                result = PacketReaderBase.GetString(this.Source, this.Position, (length - 1), BsonTimeConverter.Utf8);
                this.Position += length;
            }
            return result;
        }
        /// <summary>
        /// Works like ReadString, but the name comes from nameCache.Lookup, keyed on the name's
        /// bytes without the zero.
        /// </summary>
        private string ReadName(int length){
            int pending = (this.PendingBytes.Length - this.PendingOffset);
            byte[] bytes;
            string result;
            bool hasPending = pending > 0;
            if(hasPending){
                bytes = this.ReadBytes(length);
                result = this.nameCache.Lookup(bytes, 0, (bytes.Length - 1));
            }else {
                result = this.nameCache.Lookup(this.Source, this.Position, (length - 1));
                this.Position += length;
            }
            return result;
        }
        /// <summary>
        /// Counts from 1 so that the result includes the zero byte: "ab" followed by 0 gives 3. It
        /// scans the pending bytes and then the segment without moving either offset, and returns
        /// -1 when no zero is found.
        /// </summary>
        private int FindCStringLength(){
            int length = 1;
            for(int index = this.PendingOffset; index < this.PendingBytes.Length; index++){
                if(this.PendingBytes[index] == (byte)0){
                    return length;
                }
                length++;
            }
            for(int index = this.Position; index <= this.SegmentEnd; index++){
                if(this.Source[index] == (byte)0){
                    return length;
                }
                length++;
            }
            return -1;
        }
        /// <summary>
        /// The 12 bytes go through scratch and StringUtil.I into the 24-byte hexChars, whose
        /// contents are returned as ASCII text.
        /// </summary>
        private string ReadObjectId(){
            this.ReadInto(12, this.scratch);
            StringUtil.I(this.scratch, 0, this.hexChars, 0, 12, false);
            string result = Encoding.ASCII.GetString(this.hexChars);
            return result;
        }
        /// <summary>
        /// Keeps the nodes of open containers; RootNode starts with Type 3 and is the current node
        /// whenever a top-level document begins.
        /// </summary>
        private sealed class NodeStack {
            public BsonReader.BsonNode RootNode;
            private ItemStack<BsonReader.BsonNode> items;
            public NodeStack(){
                this.RootNode = new BsonReader.BsonNode();
                this.RootNode.Type = (short)3;
                this.items = new ItemStack<BsonReader.BsonNode>();
            }
            public BsonReader.BsonNode AcquireNode(){
                BsonReader.BsonNode node = this.items.T();
                return node;
            }
            public BsonReader.BsonNode PeekNode(){
                BsonReader.BsonNode node = this.items.n();
                return node;
            }
            public void PushNode(BsonReader.BsonNode node){
                this.items.S(node);
            }
            public bool HasNodes(){
                bool result = this.items.a();
                return result;
            }
        }
        /// <summary>
        /// State for one element: the IsLast flag, the name, the type code and, for binary values,
        /// the subtype.
        /// </summary>
        private sealed class BsonNode {
            public bool IsLast;
            public string Name;
            public short Type;
            public byte Subtype;
        }
        /// <summary>
        /// RentNode reuses a returned node after resetting it, with Type -1, while a newly created
        /// node keeps the default Type 0.
        /// </summary>
        private sealed class NodePool {
            private readonly ItemStack<BsonReader.BsonNode> nodes = new ItemStack<BsonReader.BsonNode>();
            public BsonReader.BsonNode RentNode(){
                BsonReader.BsonNode node, result;
                bool empty = this.nodes.a();
                if(!empty){
                    node = this.nodes.T();
                    node.Name = null;
                    node.Type = ((short)(-1));
                    node.Subtype = 0;
                    node.IsLast = false;
                    result = node;
                }else {
                    result = new BsonReader.BsonNode();
                }
                return result;
            }
            public void ReturnNode(BsonReader.BsonNode node){
                this.nodes.S(node);
            }
        }
    }
    #endregion
}
