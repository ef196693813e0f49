/*
 * Writes one MIME body part to a destination as its bytes stream in. The constructor parses the
 * part's raw headers and picks a base64 or quoted-printable decoder, or none, from
 * Content-Transfer-Encoding. It then works out a file name and extension and chooses where output
 * goes: a supplied stream, an in-memory ByteCollector, or a newly created file in the folder.
 * Write calls stage bytes in a 64 KB buffer. Each flush copies the undecoded bytes to the optional
 * s_stream and sends decoded bytes to m_out, and Close pushes the last partial buffer.
 */
using System;

namespace SqlFunctions
{
    internal sealed class AttachmentWriter : IStreamSource
    {
        /// <summary>
        /// Optional second sink; each flush gives it the undecoded bytes before they are decoded
        /// for m_out.
        /// </summary>
        private IStreamSource s_stream = null;
        /// <summary>
        /// Destination for decoded bytes, chosen once in the constructor and used by every flush.
        /// </summary>
        private IStreamSource m_out = null;
        private int buff_pos = 0;
        /// <summary>
        /// Staging buffer of 0x10000 (65536) bytes; decoding runs once per buffer load, not once
        /// per Write call.
        /// </summary>
        private byte[] buff = new byte[0x10000];
        private string mimeType = "";
        /// <summary>
        /// Path of the file the constructor created; stays "" when output goes to a stream or
        /// memory, and is used to delete the file if the listener call fails.
        /// </summary>
        private string fileWritten = "";
        private string mimeName = "";
        /// <summary>
        /// At most one of the two decoders is set; when neither is set, flushes pass bytes through
        /// unchanged.
        /// </summary>
        private Base64Decoder m_b64decoder = null;
        private Base64Decoder2 m_qpDecomp = null;

        /// <summary>
        /// Filled on Close only when output went to a ByteCollector; otherwise it keeps this empty
        /// array.
        /// </summary>
        private byte[] outputDigest = new byte[0];

        /// <summary>
        /// contentOption sets where to look for a name when Content-Disposition has none: 2 uses
        /// the part's own Content-Type, 1 uses the separate contentType header text, and -1 tries
        /// both in that order; other values add no fallback.
        /// </summary>
        public AttachmentWriter(string folder, string rawMime, bool qpDecode, IStreamSource str, IStreamSource sOut, IChunkSink listener, string contentType, int contentOption)
        {
            s_stream = str;

            HeaderList head = new HeaderList();
            HeaderParser.C(head, rawMime);

            // The header value is lowercased so the encoding check ignores case; base64 is always
            // decoded, but quoted-printable is decoded only when qpDecode is true.
            string contentTransEncoding = SmimeMessage.ComputeDigest(head, "Content-Transfer-Encoding").ToLower();

            if (contentTransEncoding.Equals("base64"))
            {
                m_b64decoder = new Base64Decoder();
            }
            else if (qpDecode == true && contentTransEncoding.Equals("quoted-printable"))
            {
                m_qpDecomp = new Base64Decoder2();
            }

            mimeType = SmimeMessage.ComputeDigest(head, "Content-Type").ToLower();

            bool missingName = false;
            bool nameSanitized = false;
            bool nameDeduplicated = false;

            string con = GetNameFromMime(SmimeMessage.ComputeDigest(head, "Content-Disposition"));
            missingName = StringHelper.nn(con);
            // Parse errors in this fallback are swallowed, so a failure leaves missingName true
            // and the next source is still tried.
            if (missingName && (contentOption == 2 || contentOption == -1))
            {
                try
                {
                    // Content-Type is searched for filename first; when the check on that result
                    // holds, the name parameter of the same header is tried instead.
                    con = GetNameFromMime(SmimeMessage.ComputeDigest(head, "Content-Type"));
                    if (StringHelper.nn(con))
                    {
                        con = GetNameFromMimeT(SmimeMessage.ComputeDigest(head, "Content-Type"), "name");
                    }
                    missingName = StringHelper.nn(con);
                }
                catch (Exception)
                {
                }
            }

            // This second fallback reads a separately supplied header block, and it runs only when
            // the check on contentType does not hold.
            if (missingName && !StringHelper.nn(contentType) && (contentOption == 1 || contentOption == -1))
            {
                try
                {
                    HeaderList head2 = new HeaderList();
                    HeaderParser.C(head2, contentType);
                    con = GetNameFromMime(SmimeMessage.ComputeDigest(head2, "Content-Disposition"));
                    if (StringHelper.nn(con))
                    {
                        con = GetNameFromMimeT(SmimeMessage.ComputeDigest(head2, "Content-Type"), "name");
                    }
                    missingName = StringHelper.nn(con);
                }
                catch (Exception)
                {
                }
            }

            string reCon = con;
            con = FixContentName(con);

            // nameSanitized is set only when a name was found and FixContentName changed it, so a
            // missing name is never reported as sanitized.
            if (!missingName && con != reCon)
            {
                nameSanitized = true;
            }

            if (folder.Length > 0)
            {
                new FileEntry2(folder).TryCreateDirectory();
            }

            string FileExt = "";
            string FileNa = "";
            // The default extension depends on substrings tested in this order, so a type that
            // contains both "edifact" and "xml" gets ".edifact".
            if (mimeType.IndexOf("x12") > -1)
            {
                FileExt = ".x12";
            }
            else if (mimeType.IndexOf("edifact") > -1)
            {
                FileExt = ".edifact";
            }
            else if (mimeType.IndexOf("xml") > -1)
            {
                FileExt = ".xml";
            }
            else
            {
                FileExt = ".edi";
            }

            // A found name is split at its first dot, and the extension taken from the name
            // replaces the MIME-derived one; a name with no dot gets no extension at all.
            if (con != null && !con.Equals(""))
            {
                int dotLoc;
                if ((dotLoc = con.IndexOf(".")) != -1)
                {
                    FileNa = System.IO.Path.Combine(folder, StringHelper.J(con, 0, dotLoc));
                    FileExt = StringHelper.Cb(con, dotLoc);
                }
                else
                {
                    FileNa = System.IO.Path.Combine(folder, con);
                    FileExt = "";
                }
            }
            else
            {
                // Without a name, the base comes from FileNameUtil.J and the MIME-derived
                // extension is kept.
                FileNa = System.IO.Path.Combine(folder, FileNameUtil.J(""));
            }
            mimeName = con;

            // For this content type the name, folder, listener and sOut are all cleared, so the
            // checks below send the content to an in-memory ByteCollector.
            if (mimeType.ToLower().IndexOf("application/ediint-cert-exchange+xml") > -1)
            {
                mimeName = "";
                folder = "";
                listener = null;
                sOut = null;
            }

            // Destination priority: a supplied stream, then memory when the folder is empty, then
            // a file.
            if (sOut != null)
            {
                m_out = sOut;
            }
            else if (folder.Equals(""))
            {
                m_out = new ByteCollector();
            }
            else
            {
                try
                {
                    // FilenameMangle creates the file as well as choosing its path;
                    // nameDeduplicated becomes true when a "-duplicate-N" suffix was needed.
                    fileWritten = FilenameMangle(FileNa, FileExt);
                    m_out = new FileWriteStream(fileWritten);
                    nameDeduplicated = !fileWritten.Equals(FileNa + FileExt);
                }
                catch (Exception nD)
                {
                    throw new CryptoException(304, CryptoException.W(nD));
                }
            }

            try
            {
                // The listener is called only when it implements IRemoteWriter; it receives the
                // final name, the type and the three flags.
                if (listener != null && listener is IRemoteWriter)
                {
                    ((IRemoteWriter)listener).G(mimeName, mimeType, missingName, nameSanitized, nameDeduplicated);
                }
            }
            catch (CryptoException ex)
            {
                // If the listener throws CryptoException, the output is closed and the file just
                // created is deleted before rethrowing, so no partial file remains.
                try
                {
                    m_out.Close();
                }
                catch (System.IO.IOException)
                {
                }

                try
                {
                    if (!StringHelper.nn(fileWritten))
                    {
                        FileEntry2 file = new FileEntry2(fileWritten);
                        if (file.Exists())
                            file.TryDelete();
                    }
                }
                catch (Exception)
                {
                }
                throw ex;
            }
        }

        public override void WriteByte(int b)
        {
            // The buffer is flushed only when it is full and another byte arrives, so a full
            // buffer waits for the next write or for Flush.
            if (buff_pos >= buff.Length)
            {
                this.flushToNext();
            }

            buff[buff_pos++] = (byte)b;
        }

        public override void Write(byte[] b)
        {
            this.Write(b, 0, b.Length);
        }

        public override void Write(byte[] b, int off, int len)
        {

            // Copies in pieces no larger than the free space; with buff_pos at 65000 and len 2000,
            // it copies 536 bytes, flushes, then copies the other 1464.
            int n = 0;
            while (n < len)
            {
                if (buff_pos >= buff.Length)
                {
                    this.flushToNext();
                }

                int amtAdded = Math.Min(buff.Length - buff_pos, len - n);
                HelperUtilities.CopyIfNonEmpty(b, off, buff, buff_pos, amtAdded);
                buff_pos += amtAdded;
                off += amtAdded;
                n += amtAdded;
            }
        }

        private void flushToNext()
        {
            if (s_stream != null)
            {
                // The raw bytes reach s_stream before any decoding, so s_stream sees the encoded
                // form.
                s_stream.Write(buff, 0, buff_pos);
            }

            if (m_b64decoder != null)//decode base64
            {
                // Each call decodes only the bytes staged since the previous flush.
                m_out.Write(m_b64decoder.Decode(buff, 0, buff_pos));
            }
            else if (m_qpDecomp != null)
            {
                m_out.Write(m_qpDecomp.DecodeBase64(buff, 0, buff_pos));
            }
            else//(else) straight passthrough
            {
                m_out.Write(buff, 0, buff_pos);
            }

            // Resetting the count makes the buffer reusable; a Flush with nothing staged writes
            // zero bytes.
            buff_pos = 0;
        }

        public override void Flush()
        {
            flushToNext();

            if (s_stream != null)
            {
                s_stream.Flush();
            }

            m_out.Flush();
        }

        public override void Close()
        {
            // Flush errors are swallowed so that both streams are still closed.
            try
            {
                this.Flush();
            }
            catch (Exception)
            {
            }

            // The collected bytes are read before m_out is closed.
            if (m_out is ByteCollector)
                outputDigest = ((ByteCollector)m_out).d();

            if (s_stream != null)
                s_stream.Close();

            m_out.Close();
        }

        private string GetNameFromMime(string contentDisp)
        {
            string mimeName = GetNameFromMimeT(contentDisp, "filename");
            return mimeName;
        }

        private string GetNameFromMimeT(string contentDisp, string key)
        {
            string mimeName = null;
            // Only a semicolon after the first character triggers Cb from the next position, so in
            // "attachment; filename=a.xml" the parameter text after the semicolon is what
            // MimeParams.J parses and MimeParams.C searches by key.
            int scDx = contentDisp.IndexOf(";");
            if (scDx > 0)
                contentDisp = StringHelper.Cb(contentDisp, scDx + 1);
            HeaderList parameters = MimeParams.J(contentDisp);
            mimeName = MimeParams.C(parameters, key);

            return mimeName;
        }

        private string FilenameMangle(string fileNoExt, string fileExt)
        {
            string maybe = fileNoExt + fileExt;
            FileEntry2 file1 = new FileEntry2(maybe);
            // A candidate is accepted only if it does not exist and TryCreateNewFile succeeds; for
            // example, if "in/a.xml" exists, the next try is "in/a-duplicate-1.xml", then
            // "-duplicate-2" and so on.
            if (!file1.Exists() && file1.TryCreateNewFile())
            {
                return maybe;
            }
            int cnt = 1;
            while (true)
            {
                maybe = fileNoExt + "-duplicate-" + cnt + fileExt;
                file1 = new FileEntry2(maybe);
                if (!file1.Exists() && file1.TryCreateNewFile()) break;
                cnt++;
                if (!(cnt <= 1000))
                {
                    break;
                }
            }
            return maybe;
        }

        private string FixContentName(string nameVar)
        {
            ByteBuffer4 sb2 = new ByteBuffer4();
            sb2.C(nameVar);

            int backSlashIdx = sb2.oU('\\');
            int fwdSlashIdx = sb2.oU('/');

            // Of the two slash positions, the later one is used, and the position after it is
            // passed to oo.
            int bestIdx = backSlashIdx > fwdSlashIdx ? backSlashIdx : fwdSlashIdx;

            if (bestIdx >= 0)
            {
                sb2.oo(bestIdx + 1);
            }

            // Each of the seven characters ? < > : * | and " is passed to y with an empty
            // replacement.
            sb2.y("?", "");
            sb2.y("<", "");
            sb2.y(">", "");
            sb2.y(":", "");
            sb2.y("*", "");
            sb2.y("|", "");
            sb2.y("\"", "");

            string Cvt = sb2.o();

            return Cvt;
        }
    }
}
