using System;

namespace SqlFunctions
{
    internal sealed class Tokenizer3
    {
        // Token parsing flags
        private const int PARSE_DEFAULT = 0;
        private const int PARSE_QUOTETOKENS = 1;

        // Token types
        private const int ERROR = -1;
        private const int OPERATOR = 1;
        private const int WORD = 2;
        private const int IDENTIFIER = 3;

        // Quote states
        private const int NO_QUOTE = 0;
        private const int STRING_QUOTE = 1;
        private const int IDENTIFIER_QUOTE = 2;
        private const int QS_ESCAPE = 3;
        private const int QI_ESCAPE = 4;

        // Where we are parsing from
        private string query;

        // The index of the start of the next token
        private int position;

        // The token type of a newly parsed token
        private int tokenType;

        // Token parsing flags
        private int flags = PARSE_DEFAULT;

        // Constructor
        public Tokenizer3(string queryString, int flags)
        {
            // The query is trimmed once here, so every position reported later counts from the
            // trimmed text, not from the caller's original string.
            this.query = Utilities.TrimOrEmpty(queryString);
            this.position = 0;
            this.tokenType = ERROR;
            this.flags = flags;
        }

        // returns true if there are more tokens.
        //
        public bool HasMore()
        {
            // A null or empty query yields no tokens, so NextToken returns null straight away.
            return !Utilities.IsNullOrEmpty(query) && position < query.Length;
        }

        // Returns the next token from the string.  This method skips all characters that are not part
        // of a token, either number, parameter or string type token and returns the first token encountered.
        // If there are no tokens in the string, null is returned.
        public string NextToken()
        {
            // Each call reads one token starting at the current position and leaves the position
            // just past it. A word or number ends when a symbol follows it; that symbol is not
            // consumed, so it starts the next call.
            string token;
            if (!HasMore())
            {
                token = null;
            }
            else
            {
				// The type is reset on every call. It is set by the first character that is not
				// whitespace, and later characters are read according to that type.
				this.tokenType = ERROR;
                TextBuilder builder = new TextBuilder();
                // variable that tells what type of quote (if any) we are dealing with
                int quoted = NO_QUOTE;

                while (position < query.Length)
                {
                    char bK = query[position];

                    // need to process quoted string information
                    // All this information is here to allow us to keep quoted strings
                    // and quoted identifiers together
                    if ((flags & PARSE_QUOTETOKENS) != 0)
                    {
                        if (quoted == NO_QUOTE)
                        {
                            if (bK == '\'')
                            {
                                quoted = STRING_QUOTE;
                            }
                            else if (bK == '"')
                            {
                                quoted = IDENTIFIER_QUOTE;
                            }

                            if (quoted != NO_QUOTE)
                            {
                                // The opening quote is skipped and never appears in the token
                                // text.
                                position++;
                                continue;
                            }
                        }
                        else
                        {
                            // check for a "\" escape char
                            if (bK == '\\' && quoted != QS_ESCAPE && quoted != QI_ESCAPE)
                            {
                                // The escape state records which kind of quote to return to once
                                // the escaped character has been appended.
                                quoted = (quoted == STRING_QUOTE) ? QS_ESCAPE : QI_ESCAPE;
                            }
                            else
                            {
                                // check for an end quote
                                if ((quoted == STRING_QUOTE && bK == '\'')
                                    || (quoted == IDENTIFIER_QUOTE && bK == '"'))
                                {
                                    // The closing quote is consumed, and the token text is
                                    // returned without either quote.
                                    position++;

                                    // need to make sure we do not lose the identifier type
                                    if (tokenType == ERROR)
                                    {
                                        tokenType = IDENTIFIER;
                                    }

                                    quoted = NO_QUOTE;

                                    // tell the parser that this token is a quoted token
                                    return builder.ToString();
                                }

                                if (quoted == QS_ESCAPE)
                                {
                                    quoted = STRING_QUOTE;
                                }

                                if (quoted == QI_ESCAPE)
                                {
                                    quoted = IDENTIFIER_QUOTE;
                                }

                                // Whitespace and symbols inside quotes are kept. If the closing
                                // quote is missing, the loop runs to the end of the query and
                                // returns whatever text was collected.
                                builder.Append(bK);
                            }

                            position++;
                            continue;
                        }
                    }

                    // skip whitespace
                    if (Char.IsWhiteSpace(bK))
                    {
                        position++;
                        continue;
                    }

                    // Digits, '.' and '@' all start or extend a WORD token, so "@p1" and "1.5e"
                    // are read as single words together with any letters.
                    if (Char.IsDigit(bK) || bK == '.' || bK == '@')
                    {
                        if ((tokenType == ERROR))
                        {
                            tokenType = WORD;
                        }

                        // we have started with a number so we need to parse it out
                        if (tokenType == WORD)
                        {
                            // A leading dot gets a zero in front of it, so ".5" becomes "0.5".
                            if (bK == '.' && builder.GetLength() == 0)
                            {
                                builder.Append('0');
                            }

                            builder.Append(bK);
                        }
                        else if (tokenType == OPERATOR)
                        {
                            return builder.ToString();
                        }
                    }
                    else if (char.IsLetter(bK))
                    {
                        if ((tokenType == ERROR))
                        {
                            tokenType = WORD;
                        }

                        // we know that we are at least parsing an identifier
                        if (builder.GetLength() > 0)
                        {
                            builder.Append(bK);
                        }
                        else if (MatchKeyword("true"))
                        {
                            return "1";
                        }
                        else if (MatchKeyword("false"))
                        {
                            return "0";
                        }
                        else
                        {
                            builder.Append(bK);
                        }
                    }
                    else
                    {
                        // here we will deal with any sort of operator/symbol characters
                        if ((tokenType == ERROR))
                        {
                            tokenType = OPERATOR;
                        }

                        // A symbol ends a word without being consumed. When it starts a token, it
                        // becomes a one- or two-character operator that is returned at once.
                        if (tokenType == OPERATOR)
                        {
							builder.Append(bK);
                            switch (bK)
                            {
                                case '*':
                                    MatchNext(builder, '*');
                                    break;
                                case '<':
                                    MatchNext(builder, '=');
                                    break;
                                case '>':
                                    MatchNext(builder, '=');
                                    break;
                                case '=':
                                    // check if this is not the "=" operator
                                    if (!(MatchNext(builder, '=') || MatchNext(builder, '~') || MatchNext(builder, '#')))
                                    {
                                        throw new ParseException(position + 1, "Unknown operator.");
                                    }
                                    break;
                                case '!':
                                    MatchNext(builder, '=');
                                    break;
                                case '&':
                                    MatchNext(builder, '&');
                                    break;
                                case '|':
                                    MatchNext(builder, '|');
                                    break;
                            }

                            // MatchNext leaves the position on the second character of a
                            // two-character operator, so this step moves past the whole operator.
                            position++;
                            return builder.ToString();
                        }
                        else if (tokenType == WORD)
                        {
                            return builder.ToString();
                        }
                    }

                    position++;
                }

                // The end of the query also ends a word or number token that is still open.
                token = builder.ToString();
            }

            return token;
        }

        //
        // returns the start of the current token in the original string
        //
        public int GetPosition()
        {
            return this.position;
        }

        //
        // returns the token type of the current token
        //
        public int GetTokenType()
        {
            return this.tokenType;
        }

        // returns true if the chars in the sql string are the same as the input string
        // if this function returns true then the sql string index will be moved to
        // the end of the matched string.
        private bool MatchKeyword(string keyword)
        {
            int length = keyword.Length;
            bool match;
            // The length check keeps the substring in range. The third argument is an end index,
            // not a count.
            if (!(query.Length < this.position + length) && StringSlicer.Substring(query, position, position + length).ToLower().Equals(keyword.ToLower()))
            {
                this.position += length;
                match = true;
            }
            else
            {
                match = false;
            }

            return match;
        }

        // Appends the next character and moves past it if it equals the given character.
        private bool MatchNext(TextBuilder builder, char c)
        {
            bool result;
            // This peeks one character ahead without moving the position unless the character
            // matches. At the last character of the query it always returns false.
            if (position < (query.Length - 1) && query[position + 1] == c)
            {
                builder.Append(c);
                this.position++;
                result = true;
            }
            else
            {
                result = false;
            }

            return result;
        }
    }

    // Thrown when a query cannot be parsed; carries the position of the error.
    internal class ParseException : System.Exception
    {
        /// <summary>
        /// The error position is stored so callers can point at the place in the query where
        /// parsing failed. SetPosition lets that value be adjusted afterwards.
        /// </summary>
        private int position;

        //
        // This constructor is used to create the exception with the specified position and detail message.
        // Parameters:
        //    position - The position where the exception occurs.
        //    message  - The detail message of the exception.
        public ParseException(int position, string message) : base(message)
        {
            this.position = position;
        }

        //
        // This constructor is used to create the exception with the specified position, detail message 
        // and the cause of this exception.
        // Parameters:
        //    position - The position where the exception occurs.
        //    message  - The detail message of the exception.
        //    cause    - The cause of this exception.
        public ParseException(int position, string message, System.Exception cause) : base(message, cause)
        {
            this.position = position;
        }

        //
        // This function is used to get the parse error position of the exception.
        // Returns: The position where the exception of this class pointing out.
        public int GetPosition()
        {
            return position;
        }

        // This function is used to set the parse error position of the exception.
        // Parameters:
        //    value - New position where the exception will be pointing to.
        public void SetPosition(int value)
        {
            position = value;
        }
    }

    internal class Constants
    {
        private Constants()
        {
        }
    }

    // <summary> Class: LRUCache </summary>
    // <remarks> The least recently used cache implementation. </remarks>
    // Keeps key/values move to the head whenver get method is called.
    // When new value is added, if the LRUCache is full, the least recently 
    // used value is removed.
    internal class LruCache<TKey, TValue>
    {
        // size of cache
        private int size;
        private TypedList<TKey> keys;
        private TypedList<TValue> values;

        public LruCache() : this(20)
        {
        }

        //
        // This constructor is used to create LRUCache with given size.
        //
        // <param name="size">LRUCache initially supposed to hold elements.</param>
        public LruCache(int size)
        {
            this.size = size;
            keys = new TypedList<TKey>(size);
            values = new TypedList<TValue>(size);
        }

        //
        // Look up an entry.
        //
        // <param name="key">a look up key.</param>
        public bool ContainsKey(TKey key)
        {
            bool gotLock = false;
            bool result;
            // All methods lock on the keys list. That makes each lookup-and-reorder a single
            // atomic step across both lists.
            var lockObject = keys;
            try
            {
                System.Threading.Monitor.Enter((object)(lockObject), ref gotLock);
                result = keys.Contains((object)key);
            }
            finally
            {
                if (gotLock)
                {
                    System.Threading.Monitor.Exit((object)lockObject);
                }
            }

            return result;
        }

        //
        // Get value in the cache
        //
        // <param name="key">A look up key.</param>
        public TValue Get(TKey key)
        {
            int i;
            TValue result;
            bool gotLock = false;
            var lockObject = keys;
            try
            {
                // Monitor.Enter with ref gotLock guarantees that Exit runs only when the lock was
                // actually taken, even if an exception occurs.
                System.Threading.Monitor.Enter((object)(lockObject), ref gotLock);
                i = keys.IndexOf((object)key);
                if (i < 0)
                {
                    // A missing key throws instead of returning a default value. Callers check
                    // ContainsKey first, but under concurrency another thread may change the cache
                    // between the two calls.
                    throw new DetailedException("LRUCache", "Invalid key.");
                }

                TValue retval = values.GetElement(i);
                // A hit moves the entry to the front, so frequently read entries survive eviction.
                keys.PopAt(i);
                values.PopAt(i);
                keys.InsertAtIndex(key, 0);
                values.InsertAtIndex(retval, 0);
                result = retval;
            }
            finally
            {
                if (gotLock)
                {
                    System.Threading.Monitor.Exit((object)lockObject);
                }
            }

            return result;
        }

        //
        // Add given value with a key into the cache
        //
        // <param name="key">A look up key.</param>
        // <param name="value">A cache value.</param>
        public void Put(TKey key, TValue value)
        {
            int i;
            bool gotLock = false;
            var lockObject = keys;
            try
            {
                System.Threading.Monitor.Enter((object)(lockObject), ref gotLock);
                i = keys.IndexOf((object)key);
                // Replacing an existing key removes its old slot first, so the count does not grow
                // and nothing is evicted.
                if (i >= 0)
                {
                    keys.PopAt(i);
                    values.PopAt(i);
                }
                else
                {
                    if (keys.GetCount() == size)
                    {
                        // When the cache is full and the key is new, the least recently used entry
                        // at the end is dropped before the insert. With a size of 20, the 21st
                        // distinct key evicts the oldest one.
                        keys.PopAt(keys.GetCount() - 1);
                        values.PopAt(values.GetCount() - 1);
                    }
                }

                keys.InsertAtIndex(key, 0);
                values.InsertAtIndex(value, 0);
            }
            finally
            {
                if (gotLock)
                {
                    System.Threading.Monitor.Exit((object)lockObject);
                }
            }
        }
    }

    internal class ParserOptions
	{
			private TypedHashtable<string, CacheKey> keywords;
			private ItemList<string> names;
        public ParserOptions() : this(false)
        { }

//
// This constructor creates options with all escape processing enabled.
//
// <param name="processNamedParams">"Boolean constant indicating whether or not named parameters should be processed(true). "</param>
        public ParserOptions(bool processNamedParams) : this(true, true, true, true, true, true, true, processNamedParams)
        { }
        
        private string quoteString = "";
        private string[] extraKeywords = new string[0];
        /// <summary>
        /// These defaults apply only until the eight-argument constructor runs. Every constructor
        /// reaches that one, and it overwrites all of these except quoteString, extraKeywords and
        /// strictMode.
        /// </summary>
        private bool processFunctions = System.Boolean.Parse("True");
        private bool processProcedures = System.Boolean.Parse("True");
        private bool processIdentifiers = System.Boolean.Parse("True");
        private bool processNumerics = System.Boolean.Parse("True");
        private bool processLiterals = System.Boolean.Parse("True");
        private bool processDates = System.Boolean.Parse("True");
        private bool processTimestamps = System.Boolean.Parse("True");
        private bool strictMode = System.Boolean.Parse("False");
        private bool processNamedParams = System.Boolean.Parse("False");

        public ParserOptions(bool functions, bool procedures, bool identifiers, bool numerics, bool literals, bool dates, bool timestamps, bool namedParams)
        {
           keywords = new TypedHashtable<string, CacheKey>();
           names = new ItemList<string>();
           processFunctions = functions;
           processProcedures = procedures;
           processIdentifiers = identifiers;
           this.processNumerics = numerics;
           processLiterals = literals;
           processDates = dates;
           processTimestamps = timestamps;
           processNamedParams = namedParams;
        }
    }

    internal class CacheKey
    {
        private string name;

        //
        // Generate a hash code for an object
        // Parameters:
        //    object - the object to generate a hash code for.
        //
        //    returns - the generated hash code value
        public override int GetHashCode()
        {
            int result = this.name == null ? 0 : this.name.GetHashCode();
            return result;
        }

        //
        // Determine if two objects of this type are equal
        // Parameters:
        //    object - the object to compare with.
        //
        //    returns - true if the object values are equal, otherwise false
        public override bool Equals(object that)
        {
            bool result;
            // Two keys are equal when their names match. The argument is cast directly, so it must
            // be a CacheKey.
            if (((CacheKey)that).GetName().Equals(this.name))
            {
                result = true;
            }
            else
            {
                result = false;
            }

            return result;
        }

        //
        // Return the keyword formatted for output back to the user
        //
        //    returns - the formatted value
        public string GetName()
        {
            string result = this.name;
            return result;
        }

        private static FlexibleDateTime timestamp = new FlexibleDateTime();
    }

    internal class ByteBuffer5
    {
			private byte[] buffer;
			private int length;
			private int initialCapacity;
        /// <summary>
        /// The empty byte array instance (zero items).
        /// </summary>
        public static byte[] Empty = new byte[0];

        private string encodingName = "utf-8";

        /// <summary>
        /// True to force a garbage collection after the buffer has been enlarged.
        /// </summary>
        private bool forceGarbageCollection = false;

        /// <summary>
        /// The value 192 is binary 11000000. Masking a byte with it tests for the two high bits
        /// that start a multi-byte UTF-8 sequence.
        /// </summary>
        private static byte leadByteMask = System.Byte.Parse("192");
        
        //
        // Lead byte masks of multi-byte sequences.
        //
        private static byte[] sequenceMasks = new byte[]{192, 224, 240, 248, 252};

        /// <summary>
        /// Constructs the collector by assigning a default buffer
        /// of 256 bytes. This buffer will be expanded as necessary.
        /// </summary>
        public ByteBuffer5()
        {
            this.buffer = new byte[256];
            // A value of -1 marks the default constructor. For it, Reset keeps whatever buffer has
            // grown instead of shrinking back.
            this.initialCapacity = -1;
        }

        //
        // Constructs the collector with a buffer of the given capacity.
        //
        public ByteBuffer5(int capacity)
        {
            this.buffer = new byte[capacity];
            this.initialCapacity = capacity;
        }

        /// <summary>
        /// Resets the buffer to the original capacity and
        /// reset the current size to zero.
        /// </summary>
        public void Reset()
        {
            this.length = 0;

            // Reset allocates a new array only when the buffer has grown past a capacity that was
            // given explicitly.
            if (this.initialCapacity == -1 || this.buffer.Length == this.initialCapacity)
            {
                // leave the buffer the same
            }
            else
            {
                this.buffer = new byte[this.initialCapacity];
            }
        }

        //
        // Adds the specified bytes to the collector.
        //
        public ByteBuffer5 AppendBytes(byte[] data)
        {
            ByteBuffer5 result = this.Append(data, 0, data.Length);
            return result;
        }

        /// <summary>
        /// Adds the specified bytes to the collector.
        /// </summary>
        public ByteBuffer5 Append(byte[] data, int start, int end)
        {
            ByteBuffer5 result;
            
            // A null array is ignored. The end argument is exclusive, so the count is end minus
            // start.
            if (data != null)
            {
                int count = end - start;

                this.EnsureCapacity(count);

                SystemUtil.CopyArray(data, start, this.buffer, this.length, count);

                this.length += count;
            }
           
            result = this;

            return result;
        }

        //
        // Adds the specified byte to the collector.
        //
        public ByteBuffer5 AppendByte(byte b)
        {
            this.EnsureCapacity(1);
            ByteBuffer5 result;
            this.buffer[this.length++] = b;

            result = this;

            return result;
        }

        /// <summary>
        /// Remove the bytes between indexes start and end.
        /// </summary>
        public ByteBuffer5 RemoveRange(int start, int end)
        {
            ByteBuffer5 result;
            // A range that is empty, reversed or out of bounds is ignored silently. Bytes after
            // end are shifted down to start.
            if (0 <= start && start < end && end <= this.length)
            {
                SystemUtil.CopyArray(this.buffer, end, this.buffer, start, this.length - end);
                this.length -= (end - start);
            }

            result = this;
            return result;
        }

        // <summary>
        // This method is called just before any attempt is made to write
        // to the internal buffer. This method will ensure that the specified
        // amount of bytes can be written to the buffer without overflow,
        // growing it by a quarter beyond the required size when needed.
        // </summary>
        private void EnsureCapacity(int count)
        {
            int num = this.length + count;
            if (this.buffer.Length >= num)
            {
            }
            else
            {
                // The buffer grows to a quarter more than the size needed. For example, 250 bytes
                // plus 10 more needs 260, so the new buffer holds 325.
                byte[] enlarged = new byte[num + num / 4];
                SystemUtil.CopyArray(this.buffer, 0, enlarged, 0, this.length);
                this.buffer = enlarged;
                if (this.forceGarbageCollection)
                {
                    System.GC.Collect();
                }
            }
        }

        /// <summary>
        /// Retrieves the bytes that were collected and returns them as a byte array.
        /// </summary>
        public byte[] ToArray()
        {
            byte[] b = new byte[this.length];
            SystemUtil.CopyArray(this.buffer, 0, b, 0, this.length);
            byte[] result = b;
            return result;
        }

        /// <summary>
        /// Gets the current amount of collected bytes.
        /// </summary>
        public int GetLength()
        {
            int result = this.length;
            return result;
        }

        /// <summary>
        /// Decodes the collected bytes as utf-8 and removes them, keeping an
        /// incomplete trailing sequence in the buffer.
        /// </summary>
        public string TakeTrailingUtf8Char()
        {
            // Decoding works backwards from the end to find a multi-byte character that is still
            // incomplete. Only the complete prefix is decoded and removed.
            if (this.length == 0)
            {
                return "";
            }

            int i = 0;
            int num = 0;

            do
            {
                byte b = this.buffer[this.length - 1 - i];

                // An ASCII byte at the current scan point means nothing after it can belong to an
                // open sequence, so the whole buffer is decoded.
                if ((b & 128) == 0)
                {
                    break;
                }
                bool found = false;

                // The masks are tried from the longest sequence down, because a byte such as 0xF0
                // also matches the shorter masks.
                for (int k = ByteBuffer5.sequenceMasks.Length; k > 0; k--)
                {
                    // Continuation bytes (10xxxxxx) never match the 192 mask, so the scan keeps
                    // walking back over them until it reaches a lead byte.
                    if ((b & ByteBuffer5.sequenceMasks[k - 1]) == ByteBuffer5.sequenceMasks[k - 1])
                    {
                        // A lead byte found i positions from the end starts i+1 collected bytes.
                        // The sequence is complete when k equals i. For example, E2 82 AC at the
                        // end gives k=2 and i=2, so all of it is decoded. A tail of E2 82 gives
                        // k=2 and i=1, so those 2 bytes are kept for the next call.
                        if (k - i == 0)
                        {
                            num = 0;
                        }
                        else
                        {
                            num = i + 1;
                        }

                        found = true;
                        break;
                    }
                }

                if (found)
                {
                    break;
                }
            }
            while ((++i) < this.length);

            // If no lead byte is found in the whole buffer, num stays 0 and everything is decoded.
            string result = Utilities.DecodeBytesWithEncoding(this.buffer, 0, this.length - num, "utf-8");
            // The decoded bytes are removed from the front, so any partial tail moves to index 0
            // and can be completed by later appends.
            this.RemoveRange(0, this.length - num);

            return result;
        }
    }
}
