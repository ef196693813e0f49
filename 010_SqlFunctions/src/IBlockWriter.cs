/*
 * Certificate and status callbacks. Certificates arrive with their encoded bytes, subject and
 * issuer, and messages come with zero, one or two accompanying values.
 */
namespace SqlFunctions
{
    internal interface IBlockWriter
    {
        void ReceiveCertificate(byte[] encoded, string subject, string issuer, string serialNumber, int status, int flags);

        /// <summary>
        /// Unlike ReceiveCertificate, this takes a bool accept in place of the status and flag
        /// codes.
        /// </summary>
        void CollectCertificate(byte[] encoded, string subject, string issuer, string serialNumber, bool accept);

        void OnStatus(int code, string message);

        void ReceiveCertificateInfo(string subject, int status, string message, int flags);

        void OnError(int code, string message, string detail);

        void OnMessage(string message);
    }
}
