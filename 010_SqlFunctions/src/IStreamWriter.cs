/*
 * Response-style writer: headers added or set, status code and description, content type, timeout,
 * buffering, and text or byte output.
 */
namespace SqlFunctions
{
    internal interface IStreamWriter
    {
        void AddHeader(string name, string value);

        void SetHeader(string name, string value);

        void Clear();

        void SetStatus(int code, string description);

        bool IsBuffered();

        void SetTimeout(int timeout);

        int GetTimeout();

        void SetContentType(string contentType);

        /// <summary>
        /// Write and Append both take text; Write also has a byte-slice overload.
        /// </summary>
        void Write(string text);

        void Append(string text);

        void Write(byte[] buffer, int offset, int count);

        void SetBuffered(bool buffered);

        string GetContentType();
    }
}
