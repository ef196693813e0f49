/*
 * Signs a PDF byte array with a certificate found in the certificate store by issuer name, and
 * returns the signed bytes. SignPDF loads the document, with a password only when one is given,
 * and picks the page and corner of the visible signature from short codes. It then builds and logs
 * the signature text, loads the certificate and applies the signature. GetSignaturePosition turns
 * a two-letter code into a position, and any failure reaches the caller as a plain Exception
 * carrying only the original message.
 */
using SignLib.Certificates;
using SignLib.Pdf;
using System;
using System.Web;

namespace ObroNix
{
    public class ObroNix
    {
       public ObroNix()
        {
        }

        public Byte[] SignPDF(Byte[] pdfData, string pdfPassword, string CName, string position, string location, string signedBy, string pagestobesigned, string reason, string signatureImagePath, string signaturePages)
        {
            try
            {
                var pdfSig = new PdfSignature("ea1cb4e3894ecb51c46f");
                if (string.IsNullOrEmpty(pdfPassword))
                    pdfSig.LoadPdfDocument(pdfData);
                else
                    pdfSig.LoadPdfDocument(pdfData, pdfPassword);
                // A null position gives TopRight. Any other string, including an empty one, goes
                // through GetSignaturePosition, which also falls back to TopRight.
                var signaturePosition = position != null ? GetSignaturePosition(position): SignaturePosition.TopRight;

                // A null or empty page code puts the signature on every page.
                if (string.IsNullOrEmpty(signaturePages))
                {
                    pdfSig.SignatureAppearsOnAllPages = true;
                }
                else
                {
                    // Page codes are matched exactly and are case-sensitive, unlike position
                    // codes. "F" means page 1 and "L" means the last page. Every other value,
                    // including "A", means all pages.
                    if(signaturePages== "F")
                    {
                        pdfSig.SignatureAppearsOnAllPages = false;
                        pdfSig.SignaturePage = 1;
                    }
                    else if(signaturePages == "L")
                    {
                        pdfSig.SignatureAppearsOnAllPages = false;
                        // The page count is read from the document loaded above, so loading must
                        // happen before this point.
                        pdfSig.SignaturePage = pdfSig.DocumentProperties.NumberOfPages;
                    }
                    else if(signaturePages == "A")
                        pdfSig.SignatureAppearsOnAllPages = true;
                    else
                        pdfSig.SignatureAppearsOnAllPages = true;
                }

                pdfSig.SignaturePosition = signaturePosition;
                // The date uses the current culture's month abbreviation in
                // day/month/four-digit-year form.
                pdfSig.SignatureText = "Signed by: " + signedBy + "\n" +
                                   "Date: " + System.DateTime.Now.ToString("dd/MMM/yyyy");
                // The Location and Reason lines are added only for non-null values, so an empty
                // string still adds the label with nothing after it.
                pdfSig.SignatureText = location != null ? pdfSig.SignatureText + "\nLocation: " + location : pdfSig.SignatureText;
                pdfSig.SignatureText = reason != null ? pdfSig.SignatureText + "\nReason: " + reason : pdfSig.SignatureText;
                WebReports.Api.Common.Logger.Instance("Lanvalin Logger").Info("Digital signature SignatureText : " + pdfSig.SignatureText);
                pdfSig.OldStyleAdobeSignature = true;
                pdfSig.DigitalSignatureCertificate = DigitalCertificate.LoadCertificate(false, DigitalCertificateSearchCriteria.IssuerName, CName, true);
                // A missing certificate throws inside the try, so it is rewrapped by the catch
                // below like any other error.
                if (pdfSig.DigitalSignatureCertificate == null)
                    throw new Exception("Digital certificate not found.");
                return pdfSig.ApplyDigitalSignature();
            }
            catch(Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }


        /// <summary>
        /// Trims and upper-cases the code before comparing it, so " bl" matches BottomLeft. Unknown
        /// codes give TopRight.
        /// </summary>
        private SignaturePosition GetSignaturePosition(string strPosition)
        {
            if (strPosition.ToUpper().Trim() == "BL")
                return SignaturePosition.BottomLeft;
            else if (strPosition.ToUpper().Trim() == "BR")
                return SignaturePosition.BottomRight;
            else if (strPosition.ToUpper().Trim() == "BM")
                return SignaturePosition.BottomMiddle;
            else if (strPosition.ToUpper().Trim() == "TL")
                return SignaturePosition.TopLeft;
            else if (strPosition.ToUpper().Trim() == "TR")
                return SignaturePosition.TopRight;
            else if (strPosition.ToUpper().Trim() == "TM")
                return SignaturePosition.TopMiddle;
            else
                return SignaturePosition.TopRight;
        }
    }
}
