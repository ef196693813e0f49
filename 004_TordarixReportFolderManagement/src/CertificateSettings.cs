/*
 * Holds one report's signature options as plain properties with no logic. IsSignatureReq is
 * nullable, so an unset value stays null instead of zero.
 */
namespace Tordarix.ReportFolderManagement
{
    public class CertificateSettings
    {
        public string ReportName { set; get; }
        public int? IsSignatureReq { set; get; }
        public string SerialNumber { set; get; }
        public string Position { set; get; }
        public string Location { set; get; }
        public string Password { set; get; }
        public string Reason { set; get; }
        public string ImagePath { set; get; }
        public string SignaturePage { set; get; }
        public string SignedBy { set; get; }
    }
}
