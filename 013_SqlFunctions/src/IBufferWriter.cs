/*
 * A text-and-byte buffer that takes header, encoding, content type, capacity and auto-flush
 * settings, accepts text lines and byte ranges, and reports its length, whether it is empty, and
 * its text.
 */
namespace SqlFunctions {
  internal interface IBufferWriter {
    void SetHeader(string name, string value);
    void AddHeader(string name, string value);
    void Clear();
    void WriteLine(int index, string text);
    bool IsEmpty();
    void SetCapacity(int capacity);
    int GetLength();
    void Write(string text);
    void SetEncoding(string encoding);
    void SetContentType(string contentType);
    void WriteBytes(byte[] buffer, int offset, int count);
    void SetAutoFlush(bool value);
    string ReadText();
  }
}
