/*
 * Parsed fixed 36-byte header of a reply, holding the message header, flag bits, the cursor id the
 * reply leaves open, a starting position and a returned count. ChunkedReader reads the cursor id
 * and the count to drive paging.
 */
namespace MongoDbProvider
{
	internal class ReplyHeader
	{
		private MessageHeader header;

		private int flags;

		private long cursorEnd;
		
		private int startingFrom;

		private int cursorSize;

		private CompositeKey key;

		protected internal ReplyHeader(MessageHeader requestID, int flags, long cursorEnd, int fromDoc, int cursorSize)
		{
			header = requestID;
			this.flags = flags;
			this.cursorEnd = cursorEnd;
			startingFrom = fromDoc;
			this.cursorSize = cursorSize;
			CreateKey();
		}

		private void CreateKey()
		{
			key = new CompositeKey(cursorEnd, startingFrom, cursorSize);
		}

		public MessageHeader GetOwner()
		{
			return header;	
		}

		public bool IsChunked()
		{
			// Tests the flag bit with value 2.
			return (flags & 2) > 0;
		}

		public int GetSequence()
		{
			return cursorSize;
		}

		public long GetOffset()
		{
			return cursorEnd;	
		}

		public static ReplyHeader ReadHeader(StreamBuffer stream, int requestID)
        {
			byte[] headerBA = new byte[36];
									
			// A read returning zero or fewer bytes raises an exception naming the request id;
			// otherwise the header is parsed from offset 0 of the buffer.
			int rretVal = stream.Read(headerBA);       
			
            if (rretVal <= 0)
            {
                throw MessageResources.CreateException("readHeader", "Unable to read the header of reply message response to {0}.", requestID);
            }
			
			ReplyHeader header = MessageBuilder.ReadHeader(headerBA, 0);

			return header;
		}
	}
}
