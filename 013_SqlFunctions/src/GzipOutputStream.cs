/*
 * Writes a gzip-framed stream: OnStart emits the header, DataTransform compresses the body into
 * Sink, and OnFinish appends the CRC and the uncompressed length. WriteChunk passes data to the
 * base stream first, then adds the same uncompressed bytes to crc and uncompressedLength.
 */
using toxkm;
using System;

namespace SqlFunctions {
    internal sealed class GzipOutputStream:TransformStream {
        internal long uncompressedLength;

        /// <summary>
        /// Keeps whole seconds, so 1999 ms becomes 1.
        /// </summary>
        internal void SetModificationTime(long milliseconds) {
            modificationTime = milliseconds / 1000L;
        }

        public void SetComment(string text) {
            comment = text;
        }

        public void SetFileName(string name) {
            fileName = name;
        }
        internal long modificationTime = 0L;
        private string comment = "";
        private string fileName = "";
        private static byte[] GzipMagic = new byte[2] {31, 139};
        private string charset = "";
        private hCl crc = new hCl();

        internal GzipOutputStream(StreamWrapper2 output,string encoding,hBz progress) {
            Sink = new hWF(output,progress);
            Transform = new DataTransform(Sink);
            base.HeaderWritten = false;
            uncompressedLength = 0L;
            charset = encoding;
        }

        protected internal override void OnStart() {
            Sink.WriteBlock(GzipMagic,0,2);
            Sink.Rk(8);
            // Flag 16 marks a non-empty comment and flag 8 a non-empty file name, which matches
            // the optional fields written below.
            int flags = 0;
            byte[] nameBytes,commentBytes;
            bool check = comment.Length <= 0;
            if (!check) {
                flags |= 16;
            }
            check = fileName.Length <= 0;
            if (!check) {
                flags |= 8;
            }
            Sink.Rk(flags);
            // While the time is still 0, one derived from DateTime.Now is used instead.
            check = !(modificationTime == 0L);
            if (!check) {
                SetModificationTime(hjC.A(DateTime.Now.Ticks));
            }
            WriteTransformByte((int) (modificationTime & 4294967295L));
            Sink.Rk(0);
            Sink.Rk(255);
            // The name is written before the comment. Each is converted by one of two StringUtil
            // routines, chosen by fY(charset), and each ends with a zero byte.
            check = fileName.Length <= 0;
            if (!check) {
                nameBytes = StringUtil.fY(charset)?StringUtil.fB(fileName):StringUtil.MJ(fileName,charset);
                Sink.WriteBlock(nameBytes,0,nameBytes.Length);
                Sink.Rk(0);
            }
            check = comment.Length <= 0;
            if (!check) {
                commentBytes = StringUtil.fY(charset)?StringUtil.fB(comment):StringUtil.MJ(comment,charset);
                Sink.WriteBlock(commentBytes,0,commentBytes.Length);
                Sink.Rk(0);
            }
        }

        public override void WriteChunk(byte[] data,int offset,int count) {
            base.WriteChunk(data,offset,count);
            crc.an(data,offset,count);
            uncompressedLength = uncompressedLength + count;
        }

        protected internal override void OnFinish() {
            // Only the low 32 bits are kept, so a 4294967297-byte input records a length of 1.
            WriteTransformByte((int) (crc.ja() & 4294967295L));
            WriteTransformByte((int) (uncompressedLength & 4294967295L));
        }
    }
}
