namespace WebReports.Rest
{
    using System;
    using System.Web;
    using System.Security.Cryptography;
    using System.Text;
    using WebReports.Api;
    using WebReports.Api.Common;

    public class Authorization
    {
        /// <summary>
        /// Confirms whether the request is authorized, otherwise throws an unauthorized exception
        /// </summary>
        /// <param name="api"></param>
        public static void EnforceAuthorization(Api api, bool sidExists = true)
        {
            ValidateAuthorization(api, true, sidExists);
        }

        /// <summary>
        /// Determines if the request is authorized but does not throw an exception
        /// </summary>
        /// <param name="api"></param>
        /// <returns></returns>
        public static bool IsAuthorized(Api api, bool sidExists = true)
        {
            return ValidateAuthorization(api, false, sidExists);
        }

        /// <summary>
        /// Validates whether or not the authorization header exists, and if it does
        /// determine whether or not the key is valid
        /// </summary>
        /// <param name="api"></param>
        /// <param name="mustBeAuthorized"></param>
        /// <returns></returns>
        private static bool ValidateAuthorization(Api api, bool mustBeAuthorized, bool sidExists = true)
        {
            RESTErrorHandler errorHandler = new RESTErrorHandler();
            string authUser = api.SetupData.General.UserId;
            string authRESTKey = api.SetupData.General.RESTKey;
            // check whether proper headers were included
            string authHeader = HttpContext.Current.Request.Headers["Authorization"];
            if (string.IsNullOrWhiteSpace(authHeader))
            {
                if (mustBeAuthorized)
                {
                    errorHandler.LogSilentError("Authorization", "Client did not provide the Authorization header.");
                    throw new LanvalinRestException(LanvalinRestExceptionId.NoAuthHeader);
                }
                return false;
            }
            string[] splitHeader = authHeader.Split(' ');
            if (splitHeader.Length == 2)
            {
                if (splitHeader[0].ToLower() != "lanvalinkey" && splitHeader[0].ToLower() != "basic" && splitHeader[0].ToLower() != "debug")
                {
                    errorHandler.LogSilentError("Authorization", "Client provided an invalid Authorization header. Valid authorization schemes are LanvalinKey and Basic - provide one of these in the Authorization header.");
                }
                switch (splitHeader[0].ToLower())
                {
                    case "lanvalinkey":
                        if (IsValidLanvalinKeyAuthorization(authUser, authRESTKey, splitHeader[1], sidExists))
                        {
                            return true;
                        }
                        break;
                    case "basic":
                        if (IsValidBasicAuthorization(authUser, authRESTKey, splitHeader[1]))
                        {
                            return true;
                        }
                        break;
                }
                
            }
            else
            {
                if (splitHeader.Length > 1)
                {
                    errorHandler.LogSilentError("Authorization", "Client provided an invalid Authorization header. The header value contained more than one space - it should only contain one space.");
                }
                else
                {
                    errorHandler.LogSilentError("Authorization", "Client provided an invalid Authorization header. The header value contained no spaces - it should contain one space.");
                }
            }
            // set the unauthorized response and throw the exception when authorization is required
            if (mustBeAuthorized)
            {
                throw new LanvalinRestException(LanvalinRestExceptionId.UnAuthorized);
            }
            return false;
        }


        /// <summary>
        /// Determines whether the given authUser and authRESTKey are valid for the constructed
        /// request hash
        /// </summary>
        /// <param name="authUser"></param>
        /// <param name="authRESTKey"></param>
        /// <param name="credentials"></param>
        /// <returns></returns>
        private static bool IsValidLanvalinKeyAuthorization(string authUser, string authRESTKey, string credentials, bool sidExists = true)
        {
            RESTErrorHandler errorHandler = new RESTErrorHandler();
            HttpRequest request = HttpContext.Current.Request;

            string dateStr;
            if (request.Headers["X-Lanvalin-Date"] != null)
            {
                dateStr = request.Headers["X-Lanvalin-Date"];
            }
            else if (request.Headers["Date"] != null)
            {
                dateStr = request.Headers["Date"];
            }
            else
            {
                dateStr = "";
            }
            DateTime date = string.IsNullOrWhiteSpace(dateStr) ? DateTime.UtcNow : DateTime.Parse(dateStr);
            // If the date is more than 15 minutes in the past, the request fails.
            if (DateTime.UtcNow.Subtract(date).TotalMinutes > 15)
            {
                return false;
            }
            // construct whole request toward an HMAC hash to check
            string requestToHash = request.HttpMethod.ToUpper() + "\n" // HTTP Method
                + request.Url.AbsolutePath + "\n" // URL Request Path (everything after the domain)
                + request.ContentLength + "\n" // Content-Length (slightly odd, but true interpretation of HTTP/1.1 spec)
                + (request.ContentType != null ? request.ContentType : "") + "\n" // content type (since this is an edge case, nothing should be sent if it doesn't appear in the header)
                + (request.Headers["Content-MD5"] != null ? request.Headers["Content-MD5"] : "") + "\n" // Content-MD5 just in case (also an edgecase)
                + (sidExists ? HttpContext.Current.Items["SID"] : "") + "\n" // The SID is used to identify which instance of the api to use
                + dateStr + "\n"; // no milliseconds - and the date always needs to exist in the request header

            // compare credentials hashed by secret access key to authorization header credentials

            // check whether the structure of the credentials part of the authorization header is
            // in correct format
            string[] credentialSplit = credentials.Split(':');
            if (credentialSplit.Length != 2 || authUser != credentialSplit[0])
            {
                if (credentialSplit.Length > 2)
                {
                    errorHandler.LogSilentError("Authorization", "LanvalinKey - The user provided malformed credentials that contained more than one \":\".");
                }
                if (credentialSplit.Length < 2)
                {
                    errorHandler.LogSilentError("Authorization", "LanvalinKey - The user provided malformed credentials that did not contain \":\".");
                }
                if (authUser != credentialSplit[0])
                {
                    errorHandler.LogSilentError("Authorization", "LanvalinKey - The config UserId did not match the userID specified in the Authorization header.");
                }
                return false;
            }
            // hash the combined string using the HMAC combination of SHA256 and the secret access key
            HMACSHA256 hasher = new HMACSHA256(Encoding.UTF8.GetBytes(authRESTKey));
            byte[] byteHashData = Encoding.UTF8.GetBytes(requestToHash);
            string hashString = Convert.ToBase64String(hasher.ComputeHash(byteHashData));

            // will compare angainst the secret access key
            if (!hashString.Equals(credentialSplit[1]))
            {
                errorHandler.LogSilentError("Authorization", "LanvalinKey - The user provided an invalid key. Ensure that the correct REST key is being used to hash and that the LanvalinKey is being constructed correctly.");
                errorHandler.LogSilentError("Authorization", "LanvalinKey Request Data - " + string.Format("Method: {0}, Absolute Path: {1}, Content Length: {2}, Content Type: {3}, Content-MD5: {4}, SID: {5}, Date: {6}",
                    request.HttpMethod.ToUpper(),
                    request.Url.AbsolutePath,
                    request.ContentLength,
                    request.ContentType != null ? request.ContentType : "(ContentType was null)",
                    request.Headers["Content-MD5"] != null ? request.Headers["Content-MD5"] : "(Content-MD5 was null)",
                    sidExists ? HttpContext.Current.Items["SID"] : "(No SID)",
                    dateStr != "" ? dateStr : "(Date and X-Lanvalin-Date are empty)"));
            }
            return hashString.Equals(credentialSplit[1]);

        }

        /// <summary>
        /// Determine for Basic whether or not authUser and authRESTKey are valid for the
        /// base 64 encoded string
        /// </summary>
        /// <param name="authUser"></param>
        /// <param name="authRESTKey"></param>
        /// <param name="credentials"></param>
        /// <returns></returns>
        private static bool IsValidBasicAuthorization(string authUser, string authRESTKey, string credentials)
        {
            RESTErrorHandler errorHandler = new RESTErrorHandler();
            byte[] byteBasicHash = Convert.FromBase64String(credentials);
            string basicHash = Encoding.UTF8.GetString(byteBasicHash);
            if (basicHash == null)
            {
                errorHandler.LogSilentError("Authorization", "Basic Auth - The credentials provided could not be decoded by Base64.");
                return false;
            }
            // validate that the credential is in format userId:password
            string[] credentialSplit = basicHash.Split(':');
            if (credentialSplit.Length != 2)
            {
                if (credentialSplit.Length > 2)
                {
                    errorHandler.LogSilentError("Authorization", "Basic Auth - The user provided malformed credentials that contained more than one \":\".");
                }
                if (credentialSplit.Length < 2)
                {
                    errorHandler.LogSilentError("Authorization", "Basic Auth - The user provided malformed credentials that did not contain \":\".");
                }
                return false;
            }
            // return the equivalence against the userId and password
            if (authUser != credentialSplit[0])
            {
                errorHandler.LogSilentError("Authorization", "Basic Auth - The config UserId did not match the userID specified in the Authorization header.");
            }
            if (authRESTKey != credentialSplit[1])
            {
                errorHandler.LogSilentError("Authorization", "Basic Auth - The config REST Key did not match the one specified in the Authorization header.");
            }
            return (authUser == credentialSplit[0] && authRESTKey == credentialSplit[1]);

        }



    }
}
