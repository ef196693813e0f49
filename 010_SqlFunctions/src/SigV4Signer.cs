/*
 * Implements AWS Signature Version 4 request signing, plus conversions between friendly region
 * names and AWS region codes. BuildAuthorizationHeader is the entry point. It builds the
 * credential scope and the signed-header list, then hashes a canonical request made from the
 * method, URL, payload and headers. That hash is wrapped in the string to sign, which is signed
 * with a key derived from the secret key, date, region and service. The region helpers share
 * RegionDomains, which both validates names and supplies the domain suffix used by
 * BuildEndpointHost. All members are static and the constructor is private.
 */
using System;
using System.Data.Common;
using System.Security.Cryptography;
using System.Security.Permissions;

namespace SqlFunctions
{
    internal class SigV4Signer
    {
        /// <summary>
        /// Keys are the lower-case region names that ToAwsRegionCode accepts. Values are the domain
        /// suffix after amazonaws.; it is com.cn only for beijing and ningxia.
        /// </summary>
        public static TypedHashtable<string, string> RegionDomains = new TypedHashtable<string, string>();
        static SigV4Signer()
        {
            RegionDomains.Put("ohio", "com");
            RegionDomains.Put("northernvirginia", "com");
            RegionDomains.Put("northerncalifornia", "com");
            RegionDomains.Put("oregon", "com");
            RegionDomains.Put("capetown", "com");
            RegionDomains.Put("hongkong", "com");
            RegionDomains.Put("mumbai", "com");
            RegionDomains.Put("osaka-local", "com");
            RegionDomains.Put("seoul", "com");
            RegionDomains.Put("singapore", "com");
            RegionDomains.Put("sydney", "com");
            RegionDomains.Put("tokyo", "com");
            RegionDomains.Put("central", "com");
            RegionDomains.Put("beijing", "com.cn");
            RegionDomains.Put("ningxia", "com.cn");
            RegionDomains.Put("frankfurt", "com");
            RegionDomains.Put("ireland", "com");
            RegionDomains.Put("london", "com");
            RegionDomains.Put("milan", "com");
            RegionDomains.Put("paris", "com");
            RegionDomains.Put("stockholm", "com");
            RegionDomains.Put("bahrain", "com");
            RegionDomains.Put("saopaulo", "com");
            RegionDomains.Put("govcloudeast", "com");
            RegionDomains.Put("govcloudwest", "com");
        }
        private SigV4Signer()
        {
        }

        /// <summary>
        ///     Converts a name to an EC2 region endpoint (https://docs.aws.amazon.com/general/latest/gr/rande.html#ec2_region).
        /// </summary>
        /// <param name="region">such as ohio, northernvirginia, northerncalifornia, etc</param>
        /// <returns>Converted name such as us-east-2, us-east-1, us-west-1, etc</returns>
        public static string ToAwsRegionCode(string region)
        {
            // Validates against RegionDomains, so only its names pass; an unknown name throws a
            // 400 error before any mapping happens.
            string code = ToAwsRegionCodeChecked(region, RegionDomains);
            return code;
        }

        /// <summary>
        ///     Converts a name to an EC2 region endpoint (https://docs.aws.amazon.com/general/latest/gr/rande.html#ec2_region).
        /// </summary>
        /// <param name="region">such as ohio, northernvirginia, northerncalifornia, etc</param>
        /// <param name="regions">the regions that are used to check if the given region name is valid</param>
        /// <returns>Converted name such as us-east-2, us-east-1, us-west-1, etc</returns>
        public static string ToAwsRegionCodeChecked(string region, TypedHashtable<string, string> regions)
        {
            string code = "";
            // Validation comes first, so an unknown name fails with the list of accepted names. A
            // null region throws on its ToLower call there.
            ValidateRegion(region, regions);

            // Lower-casing lets Ohio and OHIO both map to us-east-2. A name that passes validation
            // but has no branch below returns an empty string; this can happen only with a custom
            // regions table. isolatedglobal and isolatedb can be reached only that way, because
            // RegionDomains lacks them.
            region = region.ToLower();
            if (region.Equals("ohio"))
            {
                code = "us-east-2";
            }
            else if (region.Equals("northernvirginia"))
            {
                code = "us-east-1";
            }
            else if (region.Equals("northerncalifornia"))
            {
                code = "us-west-1";
            }
            else if (region.Equals("oregon"))
            {
                code = "us-west-2";
            }
            else if (region.Equals("capetown"))
            {
                code = "af-south-1";
            }
            else if (region.Equals("hongkong"))
            {
                code = "ap-east-1";
            }
            else if (region.Equals("mumbai"))
            {
                code = "ap-south-1";
            }
            else if (region.Equals("osaka-local"))
            {
                code = "ap-northeast-3";
            }
            else if (region.Equals("seoul"))
            {
                code = "ap-northeast-2";
            }
            else if (region.Equals("singapore"))
            {
                code = "ap-southeast-1";
            }
            else if (region.Equals("sydney"))
            {
                code = "ap-southeast-2";
            }
            else if (region.Equals("tokyo"))
            {
                code = "ap-northeast-1";
            }
            else if (region.Equals("central"))
            {
                code = "ca-central-1";
            }
            else if (region.Equals("beijing"))
            {
                code = "cn-north-1";
            }
            else if (region.Equals("ningxia"))
            {
                code = "cn-northwest-1";
            }
            else if (region.Equals("frankfurt"))
            {
                code = "eu-central-1";
            }
            else if (region.Equals("ireland"))
            {
                code = "eu-west-1";
            }
            else if (region.Equals("london"))
            {
                code = "eu-west-2";
            }
            else if (region.Equals("milan"))
            {
                code = "eu-south-1";
            }
            else if (region.Equals("paris"))
            {
                code = "eu-west-3";
            }
            else if (region.Equals("stockholm"))
            {
                code = "eu-north-1";
            }
            else if (region.Equals("bahrain"))
            {
                code = "me-south-1";
            }
            else if (region.Equals("saopaulo"))
            {
                code = "sa-east-1";
            }
            else if (region.Equals("govcloudeast"))
            {
                code = "us-gov-east-1";
            }
            else if (region.Equals("govcloudwest"))
            {
                code = "us-gov-west-1";
            }
            else if (region.Equals("isolatedglobal"))
            {
                code = "us-iso-east-1";
            }
            else if (region.Equals("isolatedb"))
            {
                code = "us-isob-east-1";
            }

            return code;
        }

        /// <summary>
        ///     Converts a region code to the upper-case region name for Amazon EC2 (https://docs.aws.amazon.com/general/latest/gr/rande.html#ec2_region).
        /// </summary>
        /// <param name="region">such as us-east-2, us-east-1, us-west-1, etc</param>
        /// <returns>Converted name such as OHIO, NORTHERNVIRGINIA, NORTHERNCALIFORNIA, etc; NORTHERNVIRGINIA when no region is given and empty when the code is unknown</returns>
        public static string ToRegionName(string region)
        {
            // Matching on the code is exact and case-sensitive. Null or empty gives
            // NORTHERNVIRGINIA, external-1 is treated like us-east-1, and an unknown code gives an
            // empty string; for example, us-east-2 becomes OHIO.
            string name = "";
            if (StringUtil.IsNullOrEmpty(region))
            {
                name = "NORTHERNVIRGINIA";
            }
            else if (region.Equals("us-east-2"))
            {
                name = "ohio";
            }
            else if (region.Equals("external-1") || region.Equals("us-east-1"))
            {
                name = "northernvirginia";
            }
            else if (region.Equals("us-west-1"))
            {
                name = "northerncalifornia";
            }
            else if (region.Equals("us-west-2"))
            {
                name = "oregon";
            }
            else if (region.Equals("af-south-1"))
            {
                name = "capetown";
            }
            else if (region.Equals("ap-east-1"))
            {
                name = "hongkong";
            }
            else if (region.Equals("ap-south-1"))
            {
                name = "mumbai";
            }
            else if (region.Equals("ap-northeast-3"))
            {
                name = "osaka-local";
            }
            else if (region.Equals("ap-northeast-2"))
            {
                name = "seoul";
            }
            else if (region.Equals("ap-southeast-1"))
            {
                name = "singapore";
            }
            else if (region.Equals("ap-southeast-2"))
            {
                name = "sydney";
            }
            else if (region.Equals("ap-northeast-1"))
            {
                name = "tokyo";
            }
            else if (region.Equals("ca-central-1"))
            {
                name = "central";
            }
            else if (region.Equals("cn-north-1"))
            {
                name = "beijing";
            }
            else if (region.Equals("cn-northwest-1"))
            {
                name = "ningxia";
            }
            else if (region.Equals("eu-central-1"))
            {
                name = "frankfurt";
            }
            else if (region.Equals("eu-west-1"))
            {
                name = "ireland";
            }
            else if (region.Equals("eu-west-2"))
            {
                name = "london";
            }
            else if (region.Equals("eu-south-1"))
            {
                name = "milan";
            }
            else if (region.Equals("eu-west-3"))
            {
                name = "paris";
            }
            else if (region.Equals("eu-north-1"))
            {
                name = "stockholm";
            }
            else if (region.Equals("me-south-1"))
            {
                name = "bahrain";
            }
            else if (region.Equals("sa-east-1"))
            {
                name = "saopaulo";
            }
            else if (region.Equals("us-gov-east-1"))
            {
                name = "govcloudeast";
            }
            else if (region.Equals("us-gov-west-1"))
            {
                name = "govcloudwest";
            }

            // Upper-casing makes the result differ in case from the lower-case keys of
            // RegionDomains, so callers lower-case it again, as BuildEndpointHost does.
            return name.ToUpper();
        }

        /// <summary>
        /// Throws a 400 error unless region matches a key of regions ignoring case. The list in the
        /// message holds only the names scanned before the loop stops. When nothing matches, that
        /// is every key, comma-separated in the order the key source returns them.
        /// </summary>
        private static void ValidateRegion(string region, TypedHashtable<string, string> regions)
        {
            bool found = false;
            string lowerRegion = region.ToLower();
            SqlTextBuilder known = new SqlTextBuilder();
            IValueSource names = StringUtil.GetKeySource<string, string>(regions);
            while (names.HasNext())
            {
                string name = (string)names.Next();
                if (known.GetLength() > 0)
                {
                    known.Append(",");
                }

                known.Append(name);
                if (lowerRegion.Equals(name.ToLower()))
                {
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                throw ErrorMessages4.CreateError("400", ErrorMessages4.FormatMessage("Unknown region [{0}], please select one of the following: [{1}].", new object[] { region, known.ToString() }));
            }
        }

        /// <summary>
        ///     Returns the endpoint host for a region, such as "us-east-1.amazonaws.com".
        /// </summary>
        public static string BuildEndpointHost(string region)
        {
            // Accepts either form. A name such as beijing is used as is, and a code such as
            // us-east-1 is first turned back into the name northernvirginia, giving
            // us-east-1.amazonaws.com; beijing gives cn-north-1.amazonaws.com.cn. An empty region
            // ends up as us-east-1.amazonaws.com, and an unknown code becomes an empty name that
            // throws the unknown-region error.
            if (!RegionDomains.ContainsKey(region.ToLower()))
            {
                region = ToRegionName(region).ToLower();
            }
            return ToAwsRegionCode(region) + ".amazonaws." + RegionDomains.GetItem(region);
        }

        /// <summary>
        ///     The main method for signing AWS requests.
        /// </summary>
        public static string BuildAuthorizationHeader(string service, string accessKey, string secretKey, FlexibleDateTime date, string region, string method, string url, string payload, ColumnCollection headers)
        {
            // Produces AWS4-HMAC-SHA256
            // Credential=<accessKey>/<yyyyMMdd>/<region>/<service>/aws4_request,
            // SignedHeaders=host;..., Signature=<signature>. The header list here and the
            // canonical request both come from BuildSignedHeaders with the same inputs, so they
            // name the same headers.
            SqlTextBuilder header = new SqlTextBuilder();
            header.Append("AWS4-HMAC-SHA256");
            header.Append(" Credential=");
            header.Append(accessKey).Append("/");
            header.Append(BuildCredentialScope(service, date, region)).Append(",");
            header.Append(" SignedHeaders=").Append(JoinSignedHeaders(BuildSignedHeaders(headers, url, HashPayloadHex(payload))));

            // These steps must run in this order, because the canonical request hash feeds the
            // string to sign, and the string to sign is the last HMAC input in ComputeSignature.
            string canonicalRequestHash = BuildCanonicalRequest(method, url, payload, headers);
            string stringToSign = BuildStringToSign(service, date, region, canonicalRequestHash);
            string signature = ComputeSignature(service, secretKey, date, region, stringToSign);
            header.Append(", Signature=").Append(signature);

            string result = header.ToString();
            return result;
        }

        /// <summary>
        ///     Task 1: Create a Canonical Request For Signature Version 4
        /// </summary>
        public static string BuildCanonicalRequest(string method, string url, string payload, ColumnCollection headers)
        {
            // The canonical request text holds, each on its own line, the method, the path, the
            // canonical query, the header lines, a blank line, the signed-header list and the
            // payload hash. The method returns the hash of that text, not the text itself.
            SqlTextBuilder request = new SqlTextBuilder();
            request.Append(method.ToUpper()).Append("\n");

            MailSession parser = new MailSession();
            parser.SetKeyword(url);

            // The string returned here is treated as a path with an optional query after '?'.
            string path = parser.GetStatus();

            string query = "";
            int queryStart = path.IndexOf('?');
            // The query is split off only when '?' is followed by at least one character. A
            // trailing '?' stays in the path and the query line is left empty.
            if (queryStart != -1 && queryStart + 1 < path.Length)
            {
                query = CanonicalizeQueryString(StringUtil2.Substring(path, queryStart + 1));
                path = StringUtil2.SubstringRange(path, 0, queryStart);
            }

            // One leading slash is removed because the line below always writes one, so /a/b and
            // a/b both give /a/b.
            if (path.IndexOf('/') == 0)
            {
                path = StringUtil2.Substring(path, 1);
            }

            request.Append("/").Append(path).Append("\n");
            request.Append(query).Append("\n");

            SqlTextBuilder canonicalHeaders = new SqlTextBuilder();
            string payloadHash = HashPayloadHex(payload);
            ColumnCollection signedHeaders = BuildSignedHeaders(headers, url, payloadHash);
            // Header names are taken in sorted order and written lower-case with trimmed values,
            // for example host:<host> followed by x-amz-date:<timestamp>. The value lookup uses
            // the encoded name, which equals the key for names made only of letters, digits and
            // -_.~.
            string[] names = StringUtil.GetSortedKeys(signedHeaders);
            for (int index = 0; index < names.Length; index++)
            {
                string name = names[index];
                string encodedName = UriEncode(name, true);
                string value = (string)signedHeaders.Get(encodedName);
                value = value.Trim();
                canonicalHeaders.Append(encodedName.ToLower()).Append(":").Append(value).Append("\n");
            }

            // Each header line already ends in a newline, so this extra newline leaves the blank
            // line that separates the headers from the signed-header list.
            request.Append(canonicalHeaders).Append("\n");
            request.Append(JoinSignedHeaders(signedHeaders)).Append("\n");
            request.Append(payloadHash);

            string hash = HashPayloadHex(request.ToString());
            return hash;
        }

        private static string ComputeSignature(string service, string secretKey, FlexibleDateTime date, string region, string stringToSign)
        {
            // The signing key is derived by chaining HMAC-SHA256. The secret prefixed with AWS4
            // keys the date in yyyyMMdd form, and each result keys the next input: region,
            // service, then aws4_request. The final key signs stringToSign.
            string key = "AWS4" + secretKey;
            key = CryptoHelper.HmacString(key, date.Format("yyyyMMdd"), "SHA256");
            key = CryptoHelper.HmacString(key, region, "SHA256");
            key = CryptoHelper.HmacString(key, service, "SHA256");
            key = CryptoHelper.HmacString(key, "aws4_request", "SHA256");
            key = CryptoHelper.HmacString(key, stringToSign, "SHA256");

            // The final HMAC output is encoded by BinaryCodec in the same mode that HashPayloadHex
            // uses for hashes.
            string signature = StringUtil.GetRawString(BinaryCodec.Encode(StringUtil.GetRawBytes(key), 8));
            return signature;
        }

        public static string BuildCredentialScope(string service, FlexibleDateTime date, string region)
        {
            // For example, service sts with region us-east-1 gives
            // <yyyyMMdd>/us-east-1/sts/aws4_request. The same scope appears in the Credential
            // field and in the string to sign, so both must use the same date.
            string scope = date.Format("yyyyMMdd") + "/" + region + "/" + service + "/aws4_request";
            return scope;
        }

        public static string BuildStringToSign(string service, FlexibleDateTime date, string region, string canonicalRequestHash)
        {
            // Four lines: the algorithm name, the timestamp in yyyyMMdd'T'HHmmss'Z' form, the
            // credential scope and the canonical request hash. The date must be the same instant
            // that is sent as x-amz-date.
            string stringToSign = "AWS4-HMAC-SHA256\n" + date.Format("yyyyMMdd'T'HHmmss'Z'") + "\n" + BuildCredentialScope(service, date, region) + "\n" + canonicalRequestHash;
            return stringToSign;
        }

        /// <summary>
        /// Names are sorted, lower-cased and joined with semicolons, so host and x-amz-date give
        /// host;x-amz-date; an empty collection gives an empty string.
        /// </summary>
        private static string JoinSignedHeaders(ColumnCollection headers)
        {
            SqlTextBuilder joined = new SqlTextBuilder();
            string[] names = StringUtil.GetSortedKeys(headers);
            for (int index = 0; index < names.Length; index++)
            {
                string name = names[index];
                if (joined.GetLength() > 0)
                {
                    joined.Append(";");
                }

                joined.Append(name.ToLower());
            }

            string result = joined.ToString();
            return result;
        }

        /// <summary>
        ///     Encapsulates the logic to determine what should be escaped about a character and return this value.
        /// </summary>
        public static string UriEncode(string input, bool encodeSlash)
        {
            // Letters, digits and _ - ~ . are kept. A slash becomes %2F only when encodeSlash is
            // true and is kept otherwise, and every other character goes to PercentEncodeChar; for
            // example, a/b gives a%2Fb with encodeSlash and a/b without it.
            SqlTextBuilder encoded = new SqlTextBuilder();
            for (int index = 0; index < input.Length; index++)
            {
                char ch = input[index];
                if (ch >= 'A' && ch <= 'Z' || ch >= 'a' && ch <= 'z' || ch >= '0' && ch <= '9' || ch == '_' || ch == '-' || ch == '~' || ch == '.')
                {
                    encoded.Append(ch);
                }
                else if (ch == '/')
                {
                    encoded.Append(encodeSlash ? "%2F" : "" + ch);
                }
                else
                {
                    encoded.Append(StringUtil.PercentEncodeChar(ch, 1, false));
                }
            }

            string result = encoded.ToString();
            return result;
        }

        public static string HashPayloadHex(string payload)
        {
            string hash;
            try
            {
                // Hashes the UTF-8 bytes with SHA-256. An empty payload still yields the hash of
                // zero bytes, which is what a GET request signs.
                byte[] bytes = StringUtil.GetUtf8Bytes(payload);

                hash = StringUtil.GetAsciiString(BinaryCodec.Encode(CryptoHelper.Sha256Hash(bytes), 8));
            }
            catch (System.Exception)
            {
                // Any exception yields an empty hash instead of propagating, so signing carries on
                // with an empty payload hash line.
                hash = "";
            }

            return hash;
        }

        private static string CanonicalizeQueryString(string query)
        {
            SqlTextBuilder result = new SqlTextBuilder();
            string[] pairs = StringUtil.SplitString(query, true, '&');

            GrowList<string> sorted = new GrowList<string>();
            foreach (string pair in pairs)
            {
                // Pairs without '=', or whose name is empty because '=' is at index 0, are dropped
                // entirely.
                if (pair.IndexOf('=') > 0)
                {
                    string name = StringUtil2.SubstringRange(pair, 0, pair.IndexOf('='));
                    // The value is decoded and then escaped again, so encoded and raw values are
                    // both brought to UriEscape's form. The name is kept as it was.
                    string value = StringUtil.UriEscape(StringUtil.UrlDecode(StringUtil2.Substring(pair, pair.IndexOf('=') + 1)), true);

                    int position;
                    // This is an insertion sort: the new pair goes before the first stored entry
                    // whose text is not less than the name, or at the end if there is none. For
                    // example, with b=2&a=1, b=2 is added first, then a sorts before b=2, giving
                    // a=1&b=2.
                    for (position = 0; position < sorted.Size(); position++)
                    {
                        if (StringUtil2.Compare(name, sorted.ItemAt(position)) < 1)
                        {
                            sorted.Insert(position, name + "=" + value);
                            break;
                        }
                    }

                    if (position == sorted.Size())
                    {
                        sorted.Add(name + "=" + value);
                    }
                }
            }

            for (int index = 0; index < sorted.Size(); index++)
            {
                result.Append(index > 0 ? "&" : "").Append(sorted.Get(index));
            }

            string canonical = result.ToString();
            return canonical;
        }

        /// <summary>
        ///     Copies the given headers and sets the host header, and the payload hash header when it is present.
        /// </summary>
        private static ColumnCollection BuildSignedHeaders(ColumnCollection headers, string url, string payloadHash)
        {
            // The host header is always set from the URL. x-amz-content-sha256 is overwritten with
            // the computed hash only when the caller already supplied that header.
            ColumnCollection result = (ColumnCollection)headers.Clone();
            UriWrapper uri = new UriWrapper(url);
            string host = uri.GetHost();
            // A non-default port is appended, so port 8443 gives myhost:8443, while the default
            // port leaves the bare host.
            if (!uri.IsDefaultPort())
            {
                host = host + ":" + uri.GetPort();
            }

            result.Put("host", host);
            if (headers.ContainsKey("x-amz-content-sha256"))
            {
                result.Put("x-amz-content-sha256", payloadHash);
            }

            return result;
        }
    }
}
