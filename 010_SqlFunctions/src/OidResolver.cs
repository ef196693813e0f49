/*
 * Maps dotted object identifier strings to algorithm names or key sizes by fixed string
 * comparison. The hash lookup accepts both plain digest identifiers and identifiers of signature
 * schemes that use that digest. Unknown values throw, unless the call goes through
 * TryResolveHashName. The encryption and signature lookups each test one identifier and return a
 * default name for everything else. ResolveKeySize returns -1 for identifiers it does not list.
 */
using System;
namespace SqlFunctions
{
	internal sealed class OidResolver
	{
		/// <summary>
		/// Catches every exception, including the one for an unknown identifier and the one a null
		/// argument causes at b.Equals, and returns an empty string instead.
		/// </summary>
		public static string TryResolveHashName(string b)
		{
			string result;
			try
			{
				result = OidResolver.ResolveHashName(b);
			}
			catch (Exception)
			{
				result = "";
			}
			return result;
		}
		public static string ResolveHashName(string b)
		{
			bool flag = b.Equals("1.2.840.113549.2.5");
			string result;
			if (flag)
			{
				result = "md5";
			}
			else
			{
				// Each identifier in this group, and in each group below, gives the same name; for
				// example "1.2.840.113549.1.1.5" returns "sha1".
				flag = (b.Equals("1.3.14.3.2.26") || b.Equals("1.2.840.113549.1.1.5"));
				if (flag)
				{
					result = "sha1";
				}
				else
				{
					flag = (b.Equals("2.16.840.1.101.3.4.2.1") || b.Equals("1.2.840.113549.1.1.11") || b.Equals("2.16.840.1.101.3.4.3.2"));
					if (flag)
					{
						result = "sha256";
					}
					else
					{
						flag = (b.Equals("2.16.840.1.101.3.4.2.2") || b.Equals("1.2.840.113549.1.1.12"));
						if (flag)
						{
							result = "sha384";
						}
						else
						{
							flag = (b.Equals("2.16.840.1.101.3.4.2.3") || b.Equals("1.2.840.113549.1.1.13"));
							if (flag)
							{
								result = "sha512";
							}
							else
							{
								flag = (b.Equals("2.16.840.1.101.3.4.2.4") || b.Equals("1.2.840.113549.1.1.14"));
								if (flag)
								{
									result = "sha224";
								}
								else
								{
									throw new CryptoException("Unknown hash oid:" + b);
								}
							}
						}
					}
				}
			}
			return result;
		}
		public static string ResolveEncryptionName(string b)
		{
			bool flag = b.Equals("1.2.840.113549.1.1.7");
			string result;
			if (flag)
			{
				result = "RSAES-OAEP";
			}
			else
			{
				// Any other string, including an unrecognised one, returns the PKCS1-v1_5 name;
				// ResolveSignatureName follows the same pattern.
				result = "RSAES-PKCS1-v1_5";
			}
			return result;
		}
		public static string ResolveSignatureName(string b)
		{
			bool flag = b.Equals("1.2.840.113549.1.1.10");
			string result;
			if (flag)
			{
				result = "RSASSA-PSS";
			}
			else
			{
				result = "RSASSA-PKCS1-v1_5";
			}
			return result;
		}
		public static int ResolveKeySize(string b)
		{
			bool flag = b.Equals("1.2.840.113549.3.2");
			int result;
			if (flag)
			{
				result = 128;
			}
			else
			{
				flag = b.Equals("1.2.840.113549.3.7");
				if (flag)
				{
					result = 192;
				}
				else
				{
					flag = b.Equals("1.3.14.3.2.7");
					if (flag)
					{
						result = 64;
					}
					else
					{
						flag = b.Equals("1.2.840.113549.3.4");
						if (flag)
						{
							result = 128;
						}
						else
						{
							flag = b.Equals("2.16.840.1.101.3.4.1.2");
							if (flag)
							{
								result = 128;
							}
							else
							{
								flag = b.Equals("2.16.840.1.101.3.4.1.22");
								if (flag)
								{
									result = 192;
								}
								else
								{
									flag = b.Equals("2.16.840.1.101.3.4.1.42");
									if (flag)
									{
										result = 256;
									}
									else
									{
										// No match gives -1 rather than an exception, so callers
										// must test for it.
										result = -1;
									}
								}
							}
						}
					}
				}
			}
			return result;
		}
	}
}
