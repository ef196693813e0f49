/*
 * Passes each IEncoderSink call straight to the object held in base.j. Only FinishWrapped and
 * FlushPendingThenWrite do more work.
 */
namespace RedshiftProvider {
    internal sealed class ForwardingStream : ArchiveCore, IEncoderSink {
        public void SetFlushEnabled(bool enabled)
        {
            base.j.SetFlushEnabled(enabled);
        }
        public void SetLeaveOpen(bool leaveOpen)
        {
            base.j.SetLeaveOpen(leaveOpen);
        }
        public override void FinishWrapped()
        {
            // The base class finishes before j does.
            base.FinishWrapped();
            base.j.FinishWrapped();
        }
        public void FlushPendingThenWrite(EntryHeader header)
        {
            // A non-zero base.U is passed to o.d and c.f, written to j as a long and followed by
            // j.m, all before the header is written.
            if (base.U != 0L)
            {
                base.o.d(base.U);
                base.c.f(base.U);
                base.j.WriteLong(base.U);
                base.j.m();
                // Clearing U means a second call with nothing new pending writes only the header.
                base.U = 0L;
            }
            base.j.FlushPendingThenWrite(header);
        }
        public void WriteBytes(byte[] buffer, int off, int len)
        {
            base.j.WriteBytes(buffer, off, len);
        }
        public void WriteInt(int value)
        {
            base.j.WriteInt(value);
        }
        public void WriteShort(int value)
        {
            base.j.WriteShort(value);
        }
        public void ResetStream()
        {
            base.j.ResetStream();
        }
        public void CloseSegment()
        {
            base.j.CloseSegment();
        }
        public void WriteString(string s)
        {
            base.j.WriteString(s);
        }
        public void WriteLong(long l)
        {
            base.j.WriteLong(l);
        }
    }
}
