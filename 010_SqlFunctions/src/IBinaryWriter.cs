/*
 * Event-raising contract for status, directory-style entries, integer progress and certificate
 * details.
 */
namespace SqlFunctions
{
    internal interface IBinaryWriter
    {
        void RaiseStatus(int code, string message);

        void RaiseEntry(int index, string name, string type, bool isDirectory, string owner, string group, string modified);

        void RaiseProgress(int current, int total);

        /// <summary>
        /// Certificate events carry the encoded certificate and the key as raw byte arrays, with
        /// integer status and flag codes.
        /// </summary>
        void RaiseCertificate(byte[] encoded, string subject, byte[] key, string issuer, int status, int flags);
    }
}
