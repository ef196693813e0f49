/*
 * Translates an algorithm name such as "SHA256" into its dotted object identifier string by
 * scanning a fixed table from the start. Input with no matching entry is returned unchanged.
 */
namespace SqlFunctions {
	internal sealed class AlgorithmOidMap {
		public string Name = "";
		public string Oid = "";
		public AlgorithmOidMap(string name, string oid) {
			this.Name = name;
			this.Oid = oid;
		}
		/// <summary>
		/// Several names share one identifier, for example "SHA256" and "SHA-256", or "DES" and
		/// "DESCBC". Every name in the table is distinct, so the first match is also the only one.
		/// </summary>
		static AlgorithmOidMap[] Entries = new AlgorithmOidMap[] {new AlgorithmOidMap("RC2", "1.2.840.113549.3.2"), new AlgorithmOidMap("RC2CBC40", "1.2.840.113549.3.2"), new AlgorithmOidMap("RC2CBC64", "1.2.840.113549.3.2"), new AlgorithmOidMap("RC2CBC128", "1.2.840.113549.3.2"), new AlgorithmOidMap("SHA1", "1.3.14.3.2.26"), new AlgorithmOidMap("MD2", "1.2.840.113549.2.2"), new AlgorithmOidMap("MD5", "1.2.840.113549.2.5"), new AlgorithmOidMap("MD2RSA", "1.2.840.113549.1.1.2"), new AlgorithmOidMap("MD4RSA", "1.2.840.113549.1.1.3"), new AlgorithmOidMap("MD5RSA", "1.2.840.113549.1.1.4"), new AlgorithmOidMap("SHA1RSA", "1.2.840.113549.1.1.5"), new AlgorithmOidMap("RC2CBC", "1.2.840.113549.3.2"), new AlgorithmOidMap("RC4", "1.2.840.113549.3.4"), new AlgorithmOidMap("DES", "1.3.14.3.2.7"), new AlgorithmOidMap("3DES", "1.2.840.113549.3.7"), new AlgorithmOidMap("DESCBC", "1.3.14.3.2.7"), new AlgorithmOidMap("3DESCBC", "1.2.840.113549.3.7"), new AlgorithmOidMap("DES_EDE3_CBC", "1.2.840.113549.3.7"), new AlgorithmOidMap("AES", "2.16.840.1.101.3.4.1.2"), new AlgorithmOidMap("AESCBC128", "2.16.840.1.101.3.4.1.2"), new AlgorithmOidMap("AESCBC192", "2.16.840.1.101.3.4.1.22"), new AlgorithmOidMap("AESCBC256", "2.16.840.1.101.3.4.1.42"), new AlgorithmOidMap("SHA256", "2.16.840.1.101.3.4.2.1"), new AlgorithmOidMap("SHA-256", "2.16.840.1.101.3.4.2.1"), new AlgorithmOidMap("SHA384", "2.16.840.1.101.3.4.2.2"), new AlgorithmOidMap("SHA-384", "2.16.840.1.101.3.4.2.2"), new AlgorithmOidMap("SHA512", "2.16.840.1.101.3.4.2.3"), new AlgorithmOidMap("SHA-512", "2.16.840.1.101.3.4.2.3"), new AlgorithmOidMap("SHA224", "2.16.840.1.101.3.4.2.4"), new AlgorithmOidMap("SHA-224", "2.16.840.1.101.3.4.2.4")};
		internal static string MapToOid(string name) {
			// Null and empty input are handed straight back, so callers get null or "" rather than
			// an exception.
			if (name == null || name.Length <= 0) {
				return name;
			}
			for (int index = 0; index < Entries.Length; index++) {
				// string.Equals compares ordinally and is case-sensitive, so "sha256" matches
				// nothing and falls through.
				if (name.Equals(Entries[index].Name)) {
					return Entries[index].Oid;
				}
			}
			// An unmatched string, including one already in dotted form, comes back untouched, so
			// callers may pass either a name or an identifier.
			return name;
		}
	}
}
