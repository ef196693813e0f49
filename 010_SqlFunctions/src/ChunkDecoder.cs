/*
 * Decodes a byte stream that arrives in arbitrary chunks into characters and passes each decoded
 * run to an ICharSink. One System.Text.Decoder is kept across Write calls, so a multi-byte
 * sequence split between chunks is completed on the next call. Unconsumed bytes are held in
 * pending and fed in first. Characters pass through a bufferSize char array (4096 by default).
 */
namespace SqlFunctions
{
internal sealed class ChunkDecoder
{
  private ICharSink sink;
  private System.Text.Decoder decoder;
  private byte[] pending;
  private char[] chars;
  private char replacement;
  public ChunkDecoder(string encodingName, ICharSink sink) 
    : this(4096, encodingName, null, sink)
  {
  }

  public ChunkDecoder(int bufferSize, string encodingName, string replacementText, ICharSink sink) {
    this.sink = sink;
    // With replacement text, undecodable bytes become that text; without it, the exception
    // fallback makes Convert throw DecoderFallbackException on invalid input.
    if (!string.IsNullOrEmpty(replacementText))
    {
      this.decoder = System.Text.Encoding.GetEncoding(StringUtil.qb(encodingName), new System.Text.EncoderExceptionFallback(), new System.Text.DecoderReplacementFallback(replacementText)).GetDecoder();
    }
    else
    {
      this.decoder = System.Text.Encoding.GetEncoding(StringUtil.qb(encodingName), new System.Text.EncoderExceptionFallback(), new System.Text.DecoderExceptionFallback()).GetDecoder();
    }
    this.chars = new char[bufferSize];
    // replacement is set only when the StringUtil.st check on encodingName and "utf-8" passes;
    // otherwise it stays '\0' and Emit leaves the buffer unchanged.
    if (StringUtil.st(encodingName, "utf-8") && !string.IsNullOrEmpty(replacementText))
    {
      this.replacement = replacementText[0];
    }
  }

  public void Write(byte[] buffer, int offset, int count) {
    if (this.pending != null)
    {
      this.FlushPending();
    }
    int index = count;
    bool flag = false;
    while (!flag && (index > 0))
    {
      int num2;
      int num3;
      // flush is false so the decoder keeps a partial trailing sequence for the next call; the
      // loop repeats because each pass fills at most chars.Length characters.
      this.decoder.Convert(buffer, offset, index, this.chars, 0, this.chars.Length, false, out num2, out num3, out flag);
      offset += num2;
      index -= num2;
      this.Emit(num3);
    }
    if (index > 0)
    {
      this.pending = new byte[index];
      System.Array.Copy(buffer, offset, this.pending, 0, index);
    }
    else
    {
      this.pending = null;
    }
  }

  private bool HasReplacement() {
    bool flag = this.replacement != '\0';
    return flag;
  }

  private void FlushPending() {
    bool flag = false;
    int num2;
    int num3;
    this.decoder.Convert(this.pending, 0, this.pending.Length, this.chars, 0, this.chars.Length, false, out num2, out num3, out flag);
    this.Emit(num3);
  }

  private void Emit(int count) {
    if ((this.sink != null) && (count > 0))
    {
      int index = 0;
      while (true)
      {
        if (!this.HasReplacement() || (index >= count))
        {
          this.sink.OnCharacters(this.chars, 0, count);
          break;
        }
        // When a replacement character is set, every U+FFFD in the decoded run is overwritten with
        // it before the sink sees the buffer.
        if (this.chars[index] == 0xfffd)
        {
          this.chars[index] = this.replacement;
        }
        index++;
      }
    }
  }
}
}
