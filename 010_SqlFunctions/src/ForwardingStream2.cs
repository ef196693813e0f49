/*
 * Exposes an IStreamWriter2 on a ZipArchiveReader by passing each call to the object in
 * EntryCount. FlushPending first applies a non-zero CentralDirectoryOffset to Reader, t and
 * EntryCount. Close closes the reader base before EntryCount.
 */
namespace SqlFunctions
{
  internal sealed class ForwardingStream2 : ZipArchiveReader, IStreamWriter2
  {
    public void SetLeading(bool value)
    {
      this.EntryCount.SetLeading(value);
    }

    public void SetTrailing(bool value)
    {
      this.EntryCount.SetTrailing(value);
    }

    public override void Close()
    {
      base.Close();
      this.EntryCount.Close();
    }

    public void FlushPending(EntryHeader entry)
    {
      // Zero means no offset is pending. Clearing it afterwards makes this block run once per
      // offset, before the entry flush that follows.
      if (this.CentralDirectoryOffset != 0L)
      {
        this.Reader.a(this.CentralDirectoryOffset);
        this.t.C(this.CentralDirectoryOffset);
        this.EntryCount.SetLength(this.CentralDirectoryOffset);
        this.EntryCount.q();
        this.CentralDirectoryOffset = 0L;
      }
      this.EntryCount.FlushPending(entry);
    }

    public void WriteBlock(byte[] buffer, int offset, int count)
    {
      this.EntryCount.WriteBlock(buffer, offset, count);
    }

    public void SetLimit(int limit)
    {
      this.EntryCount.SetLimit(limit);
    }

    public void SetOffset(int offset)
    {
      this.EntryCount.SetOffset(offset);
    }

    public void Finish()
    {
      this.EntryCount.Finish();
    }

    public void Flush()
    {
      this.EntryCount.Flush();
    }

    public void SetName(string name)
    {
      this.EntryCount.SetName(name);
    }

    public void SetLength(long length)
    {
      this.EntryCount.SetLength(length);
    }
  }
}
