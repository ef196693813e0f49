/*
 * Reads a name, an email, a product key and a target directory from the editor's metadata and
 * checks them. It then builds a query string for the license service and downloads the reply over
 * HTTP. The reply is written as a .lic file into that directory. With no product key, name and
 * email are required and the request takes the trial path; with a key, the key is sent in the
 * request. Every failure is raised as DetailedException, and the download and write errors carry
 * the underlying exception.
 */
using System;


namespace SqlFunctions
{
    internal sealed class LicenseRequestHandler : IQueryBuilder
    {
        public string GetName()
        {
            return null;
        }

        public void Build(ISchemaEditor args)
        {

            string sSupportName = args.GetMetadataValue("Name");
            string sSupportEmail = args.GetMetadataValue("Email");
            string ProductKey = args.GetMetadataValue("ProductKey");
            string FileLocation = args.GetMetadataValue("FileLocation");
            // True when no product key was given. Despite its name, this flag selects the trial
            // branch below and the wording "trial license" in error messages.
            bool bIsLicense = Utilities.IsNullOrEmpty(ProductKey);
            if (bIsLicense)
            {
                if (Utilities.IsNullOrEmpty(sSupportName))
                    throw new DetailedException("", "The 'Name' is required.");
                if (Utilities.IsNullOrEmpty(sSupportEmail))
                    throw new DetailedException("", "The 'Email' is required.");
            }
            // The directory is checked in order: that it is given, that it exists, then that it is
            // a directory, so a path to an ordinary file fails only at the third check.
            if (Utilities.IsNullOrEmpty(FileLocation))
                throw new DetailedException("", "The 'FileLocation' is required.");
            if (!Utilities.FileExists(FileLocation))
                throw new DetailedException("", "The location doesn't exist. '" + FileLocation + "'");
            if (!Utilities.IsDirectory(FileLocation))
                throw new DetailedException("", "The FileLocation should be a directory name.");
            string sLicenseProduct = ProviderMetadata.ProductCode;
            string sEvaluationProduct = ProviderMetadata.BuildNumber;
            string sLicenseFile = ProviderMetadata.ProviderInvariantName;
            string sLicenseServer = "lic.example/lic/";
            // Used only to word the download, validation and write error messages.
            string sResourceType = bIsLicense ? "trial license" : "license";
            string sNodeId = LicenseValidator.GetHostId();
            TextBuilder builder = new TextBuilder();
            builder.Append("");
            builder.Append(sLicenseServer);
            builder.Append("?prod=");
            builder.Append(sLicenseProduct);
            builder.Append("&nodeid=");
            builder.Append(sNodeId);
            builder.Append("");
            builder.Append(sEvaluationProduct);
            builder.Append("&uid=");
            builder.Append(sSupportName);
            builder.Append("&name=");
            builder.Append(sSupportName);
            builder.Append("&email=");
            builder.Append(sSupportEmail);
            builder.Append("&canemail=");
            builder.Append("0");
            builder.Append("&c=");
            builder.Append("1");
            builder.Append("&setup=");
            builder.Append("true");
            // The trial request adds a trial action with exp=0; the keyed request sends the
            // product key as sno and an xset action instead.
            if (bIsLicense)
            {
                builder.Append("&a=");
                builder.Append("itrial");
                builder.Append("&exp=");
                builder.Append("0");
            }
            else
            {
                builder.Append("&sno=");
                builder.Append(ProductKey);
                builder.Append("");
                builder.Append("true");
                builder.Append("&a=");
                builder.Append("xset");
            }
            HttpRequest request = new HttpRequest(null, this);

            try
            {
                ((SessionBase)request).GetProperty("EncodeURL=true");
                request.SetFollowRedirects(1);

                // Any exception from setting up or sending the request is rewrapped with the
                // resource type, keeping the original as inner exception.
                request.Get(builder.ToString());
            }
            catch (Exception ex)
            {
                throw new DetailedException("", "Unable to download " + sResourceType + " file: " + Utilities.GetExceptionMessage(ex), ex);
            }


            byte[] data = request.GetTransferredData();
            string sLicense = Utilities.ToUtf8StringOrNull(data);
            // The reply must begin with the REGEDIT4 marker; any other body is rejected, and its
            // text is shown in the message.
            if (!sLicense.StartsWith("REGEDIT4"))
            {
                throw new DetailedException("", "Invalid " + sResourceType + " data: " + sLicense);
            }
            // The file name is the provider's invariant name plus ".lic", placed inside
            // FileLocation.
            string sLicenseLocation = Utilities.CombinePath(FileLocation, sLicenseFile + ".lic");
            try
            {
                //Write the license out to the specified directory
                Utilities.WriteText(sLicense, sLicenseLocation, false);
            }
            catch (Exception ex)
            {
                throw new DetailedException("", "Unable to write " + sResourceType + " file: " + Utilities.GetExceptionMessage(ex), ex);
            }
        }
    }
}
