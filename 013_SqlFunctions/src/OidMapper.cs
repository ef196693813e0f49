/*
 * Maps OID strings to algorithm names. GetHashAlgorithmName recognises six hash OIDs and throws on
 * anything else, while GetSignatureAlgorithmName chooses between two RSA signature names.
 */
namespace SqlFunctions {
    internal sealed class OidMapper
	{
        public static string GetHashAlgorithmName(string a)
		{
			string result;
			bool flag = !(a == "1.2.840.113549.2.5");
			if (flag)
			{
				flag = !(a == "1.3.14.3.2.26");
				if (flag)
				{
					flag = !(a == "2.16.840.1.101.3.4.2.1");
					if (flag)
					{
						flag = !(a == "2.16.840.1.101.3.4.2.2");
						if (flag)
						{
							flag = !(a == "2.16.840.1.101.3.4.2.3");
							if (flag)
							{
								flag = !(a == "2.16.840.1.101.3.4.2.4");
								if (flag)
								{
									// Every unmatched value, null included, ends here; for example
									// "1.2.3" throws with the message "Unknown hash oid:1.2.3".
									throw new TlsException("Unknown hash oid:" + a);
								}
								result = "sha224";
							}
							else
							{
								result = "sha512";
							}
						}
						else
						{
							result = "sha384";
						}
					}
					else
					{
						result = "sha256";
					}
				}
				else
				{
					result = "sha1";
				}
			}
			else
			{
				result = "md5";
			}
			return result;
		}
        public static string GetSignatureAlgorithmName(string a)
		{
			string result;
			// Only this one OID returns "RSASSA-PSS"; every other input, null and unrelated OIDs
			// included, yields "RSASSA-PKCS1-v1_5".
			if (!(a == "1.2.840.113549.1.1.10"))
			{
				result = "RSASSA-PKCS1-v1_5";
			}
			else
			{
				result = "RSASSA-PSS";
			}
			return result;
		}
	}
}
