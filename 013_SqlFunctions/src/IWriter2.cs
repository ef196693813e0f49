/*
 * Chunk writes and certificate additions that carry a name, type and path, plus status, header and
 * flush callbacks.
 */
namespace SqlFunctions {
  internal interface IWriter2 {
    void WriteChunk(byte[] data, string name, string type, string path, int offset, int count);
    void AddCertificate(byte[] data, string name, string type, string path, bool flag);
    void OnStatus(int code, string text);
    void OnHeader(string name, int index, string value, int flags);
    void Flush(string text);
  }
}
