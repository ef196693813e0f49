/*
 * Holds the request id, the id being responded to, the operation code and a returned count of one
 * message, all set in the constructor; the three accessor methods return the first three as
 * stored.
 */
#pragma warning disable

#region IMPORTED NAMESPACES


#endregion

namespace MongoDbProvider
{
	internal class MessageHeader
	{
		private int requestId;

		private int responseTo;

		private int opCode;

		private int numberReturned;

		public MessageHeader(int requestId, int responseTo, int opCode, int numberReturned)
		{
			this.requestId = requestId;
			this.responseTo = responseTo;
			this.opCode = opCode;
			this.numberReturned = numberReturned;
		}

		/// <summary>
		/// Gets the request ID.
		/// </summary>
		/// <returns>The request ID.</returns>
		public int RequestId()
		{
			int result = requestId;
			return result;
		}

		public int ResponseTo()
		{
			int result = this.responseTo;
			return result;
		}

		public int OpCode()
		{
			int result = opCode;
			return result;
		}
	}
}
