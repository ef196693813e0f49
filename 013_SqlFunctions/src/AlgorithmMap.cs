/*
 * Holds a fixed table that pairs algorithm names with OID strings, and resolves a name to its OID
 * by a linear, exact-match search. SmimeMessage passes it upper-cased cipher and digest names such
 * as "AESCBC256" or "SHA-256". A name the table lacks comes back unchanged, and so does an OID
 * already in dotted form.
 */
namespace SqlFunctions
{
	internal sealed class AlgorithmMap
	{
		public string Name = "";
		public string Oid = "";
		/// <summary>
		/// Several names share one OID: RC2, RC2CBC40 and RC2CBC128 all map to 1.2.840.113549.3.2.
		/// The key size therefore cannot be recovered from the OID alone, so SmimeMessage.GetConfig
		/// derives it from the name before resolving.
		/// </summary>
		private static AlgorithmMap[] Entries = new AlgorithmMap[]{new AlgorithmMap ("RC2", "1.2.840.113549.3.2"), new AlgorithmMap ("RC2CBC40", "1.2.840.113549.3.2"), new AlgorithmMap ("RC2CBC64", "1.2.840.113549.3.2"), new AlgorithmMap ("RC2CBC128", "1.2.840.113549.3.2"), new AlgorithmMap ("SHA1", "1.3.14.3.2.26"), new AlgorithmMap ("MD2", "1.2.840.113549.2.2"), new AlgorithmMap ("MD5", "1.2.840.113549.2.5"), new AlgorithmMap ("MD2RSA", "1.2.840.113549.1.1.2"), new AlgorithmMap ("MD4RSA", "1.2.840.113549.1.1.3"), new AlgorithmMap ("MD5RSA", "1.2.840.113549.1.1.4"), new AlgorithmMap ("SHA1RSA", "1.2.840.113549.1.1.5"), new AlgorithmMap ("RC2CBC", "1.2.840.113549.3.2"), new AlgorithmMap ("RC4", "1.2.840.113549.3.4"), new AlgorithmMap ("DES", "1.3.14.3.2.7"), new AlgorithmMap ("3DES", "1.2.840.113549.3.7"), new AlgorithmMap ("DESCBC", "1.3.14.3.2.7"), new AlgorithmMap ("3DESCBC", "1.2.840.113549.3.7"), new AlgorithmMap ("DES_EDE3_CBC", "1.2.840.113549.3.7"), new AlgorithmMap ("AES", "2.16.840.1.101.3.4.1.2"), new AlgorithmMap ("AESCBC128", "2.16.840.1.101.3.4.1.2"), new AlgorithmMap ("AESCBC192", "2.16.840.1.101.3.4.1.22"), new AlgorithmMap ("AESCBC256", "2.16.840.1.101.3.4.1.42"), new AlgorithmMap ("SHA256", "2.16.840.1.101.3.4.2.1"), new AlgorithmMap ("SHA-256", "2.16.840.1.101.3.4.2.1"), new AlgorithmMap("SHA384", "2.16.840.1.101.3.4.2.2"), new AlgorithmMap ("SHA-384", "2.16.840.1.101.3.4.2.2"), new AlgorithmMap ("SHA512", "2.16.840.1.101.3.4.2.3"), new AlgorithmMap ("SHA-512", "2.16.840.1.101.3.4.2.3"), new AlgorithmMap ("SHA224", "2.16.840.1.101.3.4.2.4"), new AlgorithmMap ("SHA-224", "2.16.840.1.101.3.4.2.4")};

		public AlgorithmMap (string name, string oid)
		{
			Name = name;
			Oid = oid;
		}

		/// <summary>
		/// The comparison uses string.Equals, which is ordinal and case-sensitive. "SHA-256" yields
		/// 2.16.840.1.101.3.4.2.1, while "sha-256" finds nothing and is returned as given. Null and
		/// empty input come back untouched, and the first matching entry wins.
		/// </summary>
		internal static string ResolveOid (string name)
		{
			bool empty = name == null || name.Length <= 0;
			string result;
			if (empty) {
				result = name;
			}
			else {
				result = name;
				for (int index = 0; index < Entries.Length; index++) {
					if (name.Equals (Entries [index].Name)) {
						result = Entries [index].Oid;
						break;
					}
				}
			}
			return result;
		}
	}
}
