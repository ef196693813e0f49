/*
 * Splits an incoming byte stream into reply messages and copies each one into the stream
 * registered under the key taken from its header. Each message starts with a 36-byte header. State
 * kept between calls tracks the current header, the bytes still owed to it, and any partial header
 * held back.
 */
using System;

namespace MongoDbProvider
{
	internal class ResponseAssembler : IChunkReader
	{
		private int remaining;
		
        private TypedHashtable<string, StreamBuffer> readers = new TypedHashtable<string, StreamBuffer>();
        private MessageHeader currentHeader = null;
		private ByteBuffer2 pending = new ByteBuffer2();
		private StreamBuffer currentReader = null;

		public ResponseAssembler()
		{
			this.Reset();
		}

		public void RegisterReader(int rn, StreamBuffer ms1)
		{
			readers.Replace(""+rn, ms1);
		}
		
		public void RemoveReader(int rn)
		{
			readers.Extract(""+rn);	
		}
		
		/// <summary>
		/// The value from GetOwner().RequestId() is used as the full message length, header
		/// included. Example: with length 136 arriving as 100 then 50 bytes, the first call copies
		/// 36 plus 64 and leaves 36 owed. The next call copies 36 and resets, and the 14 extra
		/// bytes, too few for a header, are held in pending while 0 is returned.
		/// </summary>
		private int Consume(byte[] lx, int pos, int ol)
		{
			int jv = 0;

			if(null == currentHeader)
			{
				if (ol >= 36)
				{
					ReplyHeader rh = MessageBuilder.ReadHeader(lx, pos);										
					
					currentHeader = rh.GetOwner();
                    
					if (readers.ContainsKey(""+rh.GetOwner().OpCode()))
					{
						currentReader = readers.Get(""+rh.GetOwner().OpCode());
					}
					else
					{
                        // A reply whose key was never registered, or was already removed, raises
                        // an exception.
                        throw MessageResources.CreateException("ResponseDispatcher", "Unable to find the requestID {0}.", rh.GetOwner().OpCode());
					}

					currentReader.SetConsumedCount(rh.GetOwner().RequestId());
					
					byte[] aJ = new byte[36];
					
					Array.Copy(lx, pos, aJ, 0, aJ.Length);
					
					currentReader.Write(aJ, 0, aJ.Length);
					
					remaining = rh.GetOwner().RequestId() - aJ.Length;
					
					jv += aJ.Length;
					pos += aJ.Length;
					ol -= aJ.Length;	
				}
				else
				{
					pending.Wy(lx, pos, ol);
					return jv;
				}
			}					

			if (remaining <= ol)
			{
				byte[] news = new byte[remaining];
				Array.Copy(lx, pos, news, 0, news.Length);
				currentReader.Write(news, 0, news.Length);					
				jv += news.Length;
				
				this.Reset();				
			}
			else
			{
				if (0 == pos){
					currentReader.Write(lx, 0, ol); //avoid copying
					remaining -= ol;					
					jv += ol;
				}else{
					byte[] news = new byte[ol];
					Array.Copy(lx, pos, news, 0, news.Length);
					currentReader.Write(news, 0, news.Length);					
					remaining -= news.Length;
					jv += news.Length;
				}					
			}

            return jv;
        }

        public bool Write(byte[] lx, int pos, int ol)
        {
			byte[] lx1;
			if (pending.O() > 0)
			{
			  pending.Wy(lx, pos, ol);
				lx1 = pending.g();
				pos = 0; ol = lx1.Length;
				pending.w();
			}
			else
			{
				lx1 = lx;
			}
            
			int ir;
            while((ir=Consume(lx1, pos, ol)) > 0)
            {
                pos += ir;
                ol -= ir;                

				if (0 == ol){					
					break;
				}
            }                            

			return true;
		}

		private void Reset()
		{
			currentHeader = null;
			remaining = 0;
		}
	}
}
