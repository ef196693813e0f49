/*
 * Decodes an encoded body part in stages. DecodeChunk passes raw input through a CmsPemExtractor,
 * base64-decodes it when needed, and feeds it to a CmsDecoder together with any bytes the decoder
 * left unconsumed last time. The CmsDecoder is built with this object, which is an IByteWriter.
 * Data given to Write is batched in 64 KB and passed through DrainBuffer to the parent's
 * ProcessDecompressed or ProcessEncapsulated, as doSMIME selects.
 */
using System;

namespace SqlFunctions
{
    internal sealed class EncodedPartDecoder : IByteWriter
    {
        private IBlockCipher m_parent = null;
        private CmsDecoder decomp = null;
        /// <summary>
        /// Bytes the CmsDecoder has not yet consumed; they are put in front of the next chunk.
        /// </summary>
        private byte[] incompData = new byte[0];//left over data
        private int bufPos = 0;
        private byte[] buff = new byte[0x10000];
        private ChunkBuffer tmpIn = new ChunkBuffer();

        private Base64Decoder m_b64decoder = null;

        private CmsPemExtractor m_DataReader = new CmsPemExtractor();
        private bool doSMIME = false;

        internal EncodedPartDecoder(IBlockCipher parent, string header, bool doSMIME)
        {
            m_parent = parent;
            this.doSMIME = doSMIME;
            decomp = new CmsDecoder(this);

            header = header.ToLower();

            // Base64 is detected only by this exact lowercased text, with one space after the
            // colon.
            if (header.Contains("content-transfer-encoding: base64"))
            {
                m_b64decoder = new Base64Decoder();
            }
        }

        public int DecodeChunk(byte[] b, int off, int len)
        {
            try
            {
                // When the extractor accepts the input, its data replaces the caller's bytes; an
                // empty result returns 0 without decoding, and a base64 decoder is created once
                // the extractor reports finished if none exists yet.
                if (m_DataReader.Process(b, off, len))
                {
                    b = m_DataReader.GetData();
                    off = m_DataReader.GetOffset();
                    len = m_DataReader.GetRemaining();

                    if (len == 0)
                    {
                        return 0;
                    }

                    if (m_b64decoder == null && m_DataReader.IsFinished())
                        m_b64decoder = new Base64Decoder();

                }

                if (m_b64decoder != null)
                {
                    b = m_b64decoder.Decode(b, off, len);
                    off = 0;
                    len = b.Length;
                }

                // The leftover and new bytes are joined; with 10 leftover, 100 new and Ok
                // returning 90, 20 bytes are kept, and 90 is returned, a count of the joined
                // buffer rather than of the caller's input.
                byte[] runOn = new byte[incompData.Length + len];
                HelperUtilities.CopyIfNonEmpty(incompData, 0, runOn, 0, incompData.Length);
                HelperUtilities.CopyIfNonEmpty(b, off, runOn, incompData.Length, len);

                int processed = decomp.Ok(runOn, 0);
                incompData = new byte[runOn.Length - processed];

                HelperUtilities.CopyIfNonEmpty(runOn, processed, incompData, 0, runOn.Length - processed);

                return processed;
            }
            catch (Exception e)
            {
                // Error code 447 is rethrown as "Missing data." and every other failure as code
                // 501.
                if (e is CryptoException && (((CryptoException)e).o() == 447))
                    throw new SmimeWrapException(e, 447, "Missing data.");
                else
                    throw new SmimeWrapException(e, 501, "Decompression failed.");
            }
        }

        public void Write(byte[] b, int off, int len)
        {
            // When the incoming bytes would reach the buffer size (exactly filling it counts), the
            // buffered and new bytes are joined and drained at once; otherwise they are appended.
            if (bufPos + len >= buff.Length)
            {
                byte[] allData = new byte[bufPos + len];
                HelperUtilities.CopyIfNonEmpty(buff, 0, allData, 0, bufPos);
                HelperUtilities.CopyIfNonEmpty(b, off, allData, bufPos, len);
                DrainBuffer(allData, 0, allData.Length, false);
                bufPos = 0;
            }
            else
            {
                HelperUtilities.CopyIfNonEmpty(b, off, buff, bufPos, len);
                bufPos += len;
            }
        }

        private void DrainBuffer(byte[] b, int off, int len, bool lastIn)
        {
            this.tmpIn.r(b, off, len);

            int reallyWrote = 0;
            byte[] outp = new byte[0x10000];

            // tmpIn is read in pieces of up to 64 KB until G returns 0; Write always passes lastIn
            // as false.
            while ((reallyWrote = tmpIn.G(outp, 0, outp.Length)) > 0)
            {
                if (doSMIME == false)
                {
                    m_parent.ProcessDecompressed(outp, 0, reallyWrote, lastIn);
                }
                else
                {
                    m_parent.ProcessEncapsulated(outp, 0, reallyWrote, lastIn);
                }
            }
        }
    }
}
