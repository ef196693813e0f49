/*
 * Turns key and certificate input in several text and binary forms into key parameter records,
 * certificate entries and raw bytes. Key types use one numbering across CreateKeyParameters,
 * MapOidToKeyType and ParseXmlKey: 1 for RSA, 2 for DSA, 3 for the ECDSA curves and 4 for
 * Ed25519/Ed448. PEM text is read by a line-based state machine in TryReadPemBlocks, built on
 * ReadPemLine, SkipWhitespace, IsBase64Text and ParsePemHeaders. That state machine fills three
 * parallel lists, which GetPemBlockBytes then searches by label. Other helpers read algorithm OIDs
 * from DER structures, follow a certificate chain through candidate PEM certificates, decode EC
 * curve and point data and pick a certificate by name.
 */
using System;
using System.Security.Cryptography;

namespace SqlFunctions
{
    internal sealed partial class CertificateInputParser
    {
        /// <summary>
        /// Builds a KeyMaterialStore for the algorithm named by c, with d handed to CipherFactory.v
        /// before the parameters are read back through CipherFactory.h with true. A name that falls
        /// through every branch ends in CryptographicException rather than an empty store, and so
        /// does an ECDSA or ED prefix with an unlisted curve.
        /// </summary>
        public static KeyMaterialStore CreateKeyParameters(string c, int d)
        {
            KeyMaterialStore j = new KeyMaterialStore();
            if (StringHelper.CK(c, "RSA"))
            {
                AsymmetricAlgorithm m = CipherFactory.qm("RSA");
                CipherFactory.v(m, d);
                RSAParameters n = (RSAParameters)CipherFactory.h(m, true);
                j.KeyType = 1;
                j.RsaParams = n;
            }
            else if (StringHelper.CK(c, "DSA"))
            {
                AsymmetricAlgorithm m = CipherFactory.qm("DSA");
                CipherFactory.v(m, d);
                DSAParameters w = (DSAParameters)CipherFactory.h(m, true);
                j.KeyType = 2;
                j.DsaParams = w;
            }
            else if (c.ToUpper().StartsWith("ECDSA"))
            {
                // The curve id given to SetCurveId is 0, 1 or 2 for the three ECDSA curves and 3
                // or 4 for Ed25519 and Ed448 below; all five are set on an object created with the
                // name "ECDSA", so the id alone tells the curves apart.
                int aa;
                if (StringHelper.CK(c, "ECDSA_P256"))
                {
                    aa = 0;
                }
                else if (StringHelper.CK(c, "ECDSA_P384"))
                {
                    aa = 1;
                }
                else if (StringHelper.CK(c, "ECDSA_P521"))
                {
                    aa = 2;
                }
                else
                {
                    throw new CryptographicException("Unsupported public key algorithm.");
                }
                AsymmetricAlgorithm m = CipherFactory.qm("ECDSA");
                ((CngEcAlgorithm)m).SetCurveId(aa);
                EcKeyPair ab = (EcKeyPair)CipherFactory.h(m, true);
                j.KeyType = 3;
                j.EcParams = ab;
            }
            else if (c.ToUpper().StartsWith("ED"))
            {
                int aa;
                if (StringHelper.CK(c, "Ed25519"))
                {
                    aa = 3;
                }
                else if (StringHelper.CK(c, "Ed448"))
                {
                    aa = 4;
                }
                else
                {
                    throw new CryptographicException("Unsupported public key algorithm.");
                }
                // Edwards curves reuse the ECDSA algorithm object; only the curve id, KeyType 4
                // and the EdParams slot set them apart from the branch above.
                AsymmetricAlgorithm m = CipherFactory.qm("ECDSA");
                ((CngEcAlgorithm)m).SetCurveId(aa);
                EcKeyPair ad = (EcKeyPair)CipherFactory.h(m, true);
                j.KeyType = 4;
                j.EdParams = ad;
            }
            else
            {
                throw new CryptographicException("Unsupported public key algorithm.");
            }
            return j;
        }

        /// <summary>
        /// Succeeds only when the first element under c carries DER tag 48 (SEQUENCE) and its own
        /// first element carries tag 6 (OBJECT IDENTIFIER); am() of that element is then returned.
        /// Any other shape, and any exception while parsing, yields an empty string, so callers
        /// cannot tell malformed input from an absent OID.
        /// </summary>
        public static string ReadSequenceOid(byte[] c)
        {
            try
            {
                Asn1Node d = new Asn1Node(c);
                d.aQ();
                if (d.ad() > 0 && d.tb(0).v == 48)
                {
                    d.tb(0).aQ();
                    if (d.tb(0).ad() > 0 && d.tb(0).tb(0).v == 6)
                    {
                        return d.tb(0).tb(0).am();
                    }
                }
            }
            catch (Exception)
            {
            }
            return "";
        }

        /// <summary>
        /// Same idea as ReadSequenceOid, but the outer structure must hold at least two elements:
        /// tag 2 (INTEGER) first, then tag 48 (SEQUENCE). The OID is taken from inside the second
        /// element, the shape of a version-prefixed structure such as a PKCS#8 private key info.
        /// Mismatches and exceptions give an empty string.
        /// </summary>
        public static string ReadVersionedOid(byte[] c)
        {
            try
            {
                Asn1Node d = new Asn1Node(c);
                d.aQ();
                if (d.ad() >= 2 && d.tb(0).v == 2 && d.tb(1).v == 48)
                {
                    d.tb(1).aQ();
                    if (d.tb(1).ad() > 0 && d.tb(1).tb(0).v == 6)
                    {
                        return d.tb(1).tb(0).am();
                    }
                }
            }
            catch (Exception)
            {
            }
            return "";
        }

        public static int MapOidToKeyType(string c)
        {
            int d = 0;
            int j;
            if (c.Equals("1.2.840.113549.1.1.1"))
            {
                d = 1;
            }
            else if (c.Equals("1.2.840.10040.4.1"))
            {
                d = 2;
            }
            else if (c.Equals("1.2.840.10045.2.1"))
            {
                d = 3;
            }
            else if (c.Equals("1.3.101.112") || c.Equals("1.3.101.113"))
            {
                d = 4;
            }
            else
            {
                d = 0;
            }
            j = d;
            return j;
        }

        /// <summary>
        /// Adds c to j, then extends j link by link. At each step it looks among the PEM
        /// certificates in d for one whose Ox(Oe()) equals the current entry's Ox(Oy()) and that
        /// passes wr on the two wy() values.
        /// </summary>
        public static void AppendChainCandidates(ChainCertEntry c, string d, HeaderList j)
        {
            j.Add(c);
            // When StringHelper.nn(d) holds, j gains only c.
            if (StringHelper.nn(d))
            {
                return;
            }
            string[] m = SplitPemCertificates(d);
            HeaderList n = new HeaderList();
            for (int w = 0; w < m.Length; w++)
            {
                // Each candidate is wrapped with the fixed arguments 7, "" and "*"; list n is used
                // up as the chain grows.
                ChainCertEntry aa = new ChainCertEntry(7, m[w], "", "*");
                n.Add(aa);
            }
            ChainCertEntry ab = c;
            // Every pass either removes one entry from n and repeats or stops, so the loop ends
            // within as many passes as there were candidates; a matched entry becomes ab, the link
            // to extend from next.
            while (true)
            {
                string ad = Ox(ab.Oy());
                int w;
                for (w = 0; w < n.F(); w++)
                {
                    ChainCertEntry aa = (ChainCertEntry)n.K(w);
                    try
                    {
                        if (Ox(aa.Oe()).Equals(ad)
                        && wr(ab.wy(), aa.wy()))
                        {
                            ab = aa;
                            j.Add(aa);
                            break;
                        }
                    }
                    catch (CryptographicException)
                    {
                        // A CryptographicException also leaves w below n.F(), so the candidate
                        // that threw is removed without being added, and the search resumes from
                        // the same ab.
                        break;
                    }
                }
                // w reaches n.F() only when the scan found no match and hit no exception, which
                // ends the chain.
                if (w < n.F())
                {
                    n.l(w);
                    continue;
                }
                break;
            }
        }

        /// <summary>
        /// Both null counts as equal and exactly one null as unequal; otherwise each array becomes
        /// a BigNumber with sign argument 1, and the two are compared through BigNumber.Equals
        /// rather than element by element.
        /// </summary>
        public static bool ByteArraysEqual(byte[] c, byte[] d)
        {
            bool n;
            if (c == null && d == null)
            {
                n = true;
            }
            else if (c == null || d == null)
            {
                n = false;
            }
            else
            {
                BigNumber j = new BigNumber(1, c);
                BigNumber m = new BigNumber(1, d);
                n = j.Equals(m);
            }
            return n;
        }

        /// <summary>
        /// Builds EcDomainParameters from c. The BigNumber read from m is wrapped in
        /// PositiveValueWrapper, and together with two further BigNumbers and the optional af it
        /// forms the EcCurve. After that come the point bytes, the BigNumber an and the integer ao.
        /// </summary>
        public static EcDomainParameters DecodeEcPrivateKey(byte[] c)
        {
            EcDomainParameters d = null;
            Asn1Node j = new Asn1Node(c);
            j.aa();
            Asn1Node m = new Asn1Node(j.ar());
            m.ab();
            BigNumber n = new BigNumber(1, m.ar());
            PositiveValueWrapper w = new PositiveValueWrapper(n);
            Asn1Node aa = new Asn1Node(j.ar());
            BigNumber ab = new BigNumber(1, aa.ar());
            BigNumber ad = new BigNumber(1, aa.ar());
            byte[] af = null;
            // af stays null when aa.x() is true, and EcCurve then receives null.
            if (!aa.x())
            {
                af = aa.ak();
            }
            EcCurve ag = new EcCurve(w, ab, ad, af);
            byte[] ah = j.ar();
            // The point must start with 4, the uncompressed form in which X and Y of equal length
            // follow. For a 65-byte point, ai is (65 - 1) / 2 = 32, so X is bytes 1 to 32 and Y is
            // bytes 33 to 64. Compressed points starting with 2 or 3 are rejected with
            // CryptoException.
            int ai = (ah.Length - 1) / 2;
            byte[] aj = new byte[ai];
            byte[] ak = new byte[ai];
            if (ah[0] == 4)
            {
                HelperUtilities.CopyIfNonEmpty(ah, 1, aj, 0, ai);
                HelperUtilities.CopyIfNonEmpty(ah, 1 + ai, ak, 0, ai);
            }
            else
            {
                throw new CryptoException("Unsupported ECPoint format.");
            }
            EcPoint am = new EcPoint(new BigNumber(1, aj), new BigNumber(1, ak));
            BigNumber an = new BigNumber(1, j.ar());
            // ao defaults to 1 and is replaced by j.aa() only when j.x() is false.
            int ao = 1;
            if (!j.x())
            {
                ao = j.aa();
            }
            d = new EcDomainParameters(ag, am, an, ao);
            return d;
        }

        /// <summary>
        /// Accepts XML only if it mentions DSAKeyValue, RSAKeyValue or X509Data, parses it with
        /// MetadataEngine and walks the tree, adding certificate handles to d and key stores to j.
        /// If the markers are absent, or the walk finds nothing, it throws CryptoException 271.
        /// </summary>
        public static void ParseXmlKey(string c, HeaderList d, HeaderList j)
        {
            if (c.IndexOf("DSAKeyValue") >= 0 || c.IndexOf("RSAKeyValue") >= 0 || c.IndexOf("X509Data") >= 0)
            {
                MetadataEngine m = new MetadataEngine(null, new object());
                m.fn(true);
                m.fK(c);
                // n serves as a stack: the last entry is taken each time, and an element with no
                // handled name pushes all its children. Siblings are therefore visited in reverse,
                // so d and j receive results last-to-first relative to the document.
                HeaderList n = new HeaderList();
                if (m.dpz != null)
                {
                    n.Add(m.dpz);
                }
                while (n.F() > 0)
                {
                    IColumnInfo w = (IColumnInfo)n.K(n.F() - 1);
                    n.l(n.F() - 1);
                    if (w.y("X509Data"))
                    {
                        // An X509Data element without an X509Certificate child adds nothing, and
                        // the walk never descends into X509Data, RSAKeyValue or DSAKeyValue
                        // elements.
                        IColumnInfo aa = w.I("X509Certificate");
                        if (aa != null)
                        {
                            d.Add(new CertificateHandle(StringHelper.h(aa.b())));
                        }
                    }
                    else if (w.y("RSAKeyValue"))
                    {
                        KeyMaterialStore ab = new KeyMaterialStore();
                        ab.KeyType = 1;
                        // Children with other names are ignored, and a missing child leaves that
                        // RSAParameters field at its default.
                        for (int ad = 0; ad < w.q(); ad++)
                        {
                            IColumnInfo af = w.b(ad);
                            if (af.y("Modulus"))
                            {
                                ab.RsaParams.Modulus = StringHelper.h(af.b());
                            }
                            else if (af.y("Exponent"))
                            {
                                ab.RsaParams.Exponent = StringHelper.h(af.b());
                            }
                            else if (af.y("D"))
                            {
                                ab.RsaParams.D = StringHelper.h(af.b());
                            }
                            else if (af.y("P"))
                            {
                                ab.RsaParams.P = StringHelper.h(af.b());
                            }
                            else if (af.y("Q"))
                            {
                                ab.RsaParams.Q = StringHelper.h(af.b());
                            }
                            else if (af.y("DP"))
                            {
                                ab.RsaParams.DP = StringHelper.h(af.b());
                            }
                            else if (af.y("DQ"))
                            {
                                ab.RsaParams.DQ = StringHelper.h(af.b());
                            }
                            else if (af.y("InverseQ"))
                            {
                                ab.RsaParams.InverseQ = StringHelper.h(af.b());
                            }
                        }
                        j.Add(ab);
                    }
                    else if (w.y("DSAKeyValue"))
                    {
                        KeyMaterialStore ab = new KeyMaterialStore();
                        ab.KeyType = 2;
                        // Children are matched by name onto the DSAParameters fields; unknown
                        // names are skipped and absent ones stay at their default.
                        for (int ad = 0; ad < w.q(); ad++)
                        {
                            IColumnInfo af = w.b(ad);
                            if (af.y("P"))
                            {
                                ab.DsaParams.P = StringHelper.h(af.b());
                            }
                            else if (af.y("Q"))
                            {
                                ab.DsaParams.Q = StringHelper.h(af.b());
                            }
                            else if (af.y("G"))
                            {
                                ab.DsaParams.G = StringHelper.h(af.b());
                            }
                            else if (af.y("Y"))
                            {
                                ab.DsaParams.Y = StringHelper.h(af.b());
                            }
                            else if (af.y("X"))
                            {
                                ab.DsaParams.X = StringHelper.h(af.b());
                            }
                        }
                        j.Add(ab);
                    }
                    else
                    {
                        for (int ad = 0; ad < w.q(); ad++)
                        {
                            n.Add(w.b(ad));
                        }
                    }
                }
                // Reaching this check means a marker was present; finding no usable element is
                // still reported as an unknown encoding.
                if (d.F() <= 0 && j.F() <= 0)
                {
                    throw new CryptoException(271, "Cannot open certificate store: XML encoding method is unknown.");
                }
            }
            else
            {
                throw new CryptoException(271, "Cannot open certificate store: XML encoding method is unknown.");
            }
        }

        /// <summary>
        /// Picks a certificate from c by comparing d against y(w.r.f.q.a) of each entry, skipping
        /// null entries. A null, empty or "*" d selects the first non-null entry. An entry that
        /// passes either wb test returns at once, even if an earlier entry matched only as a
        /// case-insensitive substring. The first substring match is returned only when no entry
        /// passes a wb test, and -1 comes back for an empty list, an all-null list or no match.
        /// </summary>
        public static int FindCertificateIndex(HeaderList c, string d)
        {
            int j;
            if (c.F() == 0)
            {
                j = -1;
            }
            else
            {
                int m = -1;
                for (int n = 0; n < c.F(); n++)
                {
                    if (c.K(n) == null)
                    {
                        continue;
                    }
                    CertificateAsn w = (CertificateAsn)c.K(n);
                    string aa = y(w.r.f.q.a);
                    if (d == null || d.Length == 0 || d.Equals("*"))
                    {
                        return n;
                    }
                    if (wb(aa, d) || wb(Ox(aa), Ox(d)))
                    {
                        return n;
                    }
                    if (m < 0)
                    {
                        if (aa.ToLower().Contains(d.ToLower())
                         || Ox(aa).ToLower().Contains(Ox(d.ToLower())))
                        {
                            m = n;
                        }
                    }
                }
                j = m;
            }
            return j;
        }

        /// <summary>
        /// Reads one line from d into j[0] and returns the index just past its line break; the
        /// one-element array carries the text back besides the index. CRLF skips two characters, a
        /// lone CR or LF skips one, and at the end of c the index stays at c.Length. For "AB\r\nCD"
        /// read from 0 the result is 4.
        /// </summary>
        private static int ReadPemLine(string c, int d, string[] j)
        {
            j[0] = "";
            int m;
            for (m = d; m < c.Length && c[m] != '\r' && c[m] != '\n'; m++)
            {
            }
            j[0] = StringHelper.J(c, d, m);
            int n;
            if (m + 1 < c.Length && c[m] == '\r' && c[m + 1] == '\n')
            {
                n = m + 2;
            }
            else if (m < c.Length)
            {
                n = m + 1;
            }
            else
            {
                n = m;
            }
            return n;
        }

        /// <summary>
        /// Accepts only A-Z, a-z, 0-9, '+' and '/', with '=' allowed only as the last one or two
        /// characters: "QUJD==" passes, "QU=J" and "A=B" fail. An empty string passes, so blank
        /// lines inside a PEM body are accepted.
        /// </summary>
        private static bool IsBase64Text(string c)
        {
            for (int d = 0; d < c.Length; d++)
            {
                char j = c[d];
                if (j != '/' && j != '+' && (j < '0' || j > '9') && (j < 'a' || j > 'z') && (j < 'A' || j > 'Z'))
                {
                    if (j == '=' && d + 1 == c.Length)
                    {
                        return true;
                    }
                    if (j == '=' && d + 2 == c.Length && c[d + 1] == '=')
                    {
                        return true;
                    }
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the first index at or after d that is not a space, tab, CR or LF, or c.Length if
        /// none remains.
        /// </summary>
        private static int SkipWhitespace(string c, int d)
        {
            while (d < c.Length && (c[d] == ' ' || c[d] == '\t' || c[d] == '\r' || c[d] == '\n'))
            {
                d++;
            }
            return d;
        }

        /// <summary>
        /// Splits "Name: value" lines separated by CRLF, trims both parts and passes each pair to
        /// ArrayCopier.q with the table. For "A: 1\r\nB: 2" the pairs are A with 1 and B with 2.
        /// Null text, or text yielding no pair, returns null instead of an empty table.
        /// </summary>
        private static System.Collections.Hashtable ParsePemHeaders(string c)
        {
            System.Collections.Hashtable d = new System.Collections.Hashtable();
            if (c != null && c.Length > 0)
            {
                // The loop runs only while a ':' lies at or after j, which keeps the key scan
                // below from running past the end.
                for (int j = 0; j < c.Length && c.IndexOf(':', j) > 0; )
                {
                    string m = "";
                    string n = "";
                    for (; c[j] != ':'; j++)
                    {
                        m += c[j];
                    }
                    for (j++; j < c.Length && c[j] == ' '; j++)
                    {
                    }
                    for (; j < c.Length && c[j] != '\r'; j++)
                    {
                        // A backslash right before CRLF marks a continuation: j += 2 lands on the
                        // LF and the loop increment steps past it. All three characters are
                        // dropped, and the next line joins the value.
                        if (c[j] == '\\' && j + 2 < c.Length && c[j + 1] == '\r' && c[j + 2] == '\n')
                        {
                            j += 2;
                            continue;
                        }
                        n += c[j];
                    }
                    // Skips the CR and LF that end a value; this assumes CRLF, which matches the
                    // "\r\n" TryReadPemBlocks puts between header lines.
                    j += 2;
                    m = m.Trim();
                    n = n.Trim();
                    ArrayCopier.q(d, m, n);
                }
            }
            System.Collections.Hashtable w = d.Count > 0 ? d : null;
            return w;
        }

        /// <summary>
        /// Scans c for PEM blocks with a state machine in aa: 0 seeks a dashed line, 1 checks for
        /// BEGIN, 2 peeks at the first inner line, 3 gathers headers, 4 gathers Base64 lines and 5
        /// checks the END line. Each complete block adds its label to d, its header table or null
        /// to j and its bytes to m, all at the same index. The first malformed line sets ai and
        /// stops the scan, and the result is true whenever at least one block completed, even if a
        /// later one failed.
        /// </summary>
        public static bool TryReadPemBlocks(string c, HeaderList d, HeaderList j, HeaderList m)
        {
            int n = 0;
            int w = c.Length;
            int aa = 0;
            string ab = "";
            System.Collections.Hashtable ad = null;
            byte[] af = null;
            string[] ag = new string[1];
            ag[0] = "";
            string ah = "";
            string ai = null;
            ByteBuffer4 aj = null;
            while (n < w && ai == null)
            {
                if (aa == 0)
                {
                    ab = "";
                    ah = "";
                    n = SkipWhitespace(c, n);
                    n = ReadPemLine(c, n, ag);
                    ag[0] = ag[0].Trim();
                    // Lines that do not both start and end with four dashes are skipped, so text
                    // before and between blocks is ignored.
                    if (!ag[0].StartsWith("----") || !ag[0].EndsWith("----"))
                    {
                        continue;
                    }
                    aa = 1;
                }
                if (aa == 1)
                {
                    string ak = ag[0];
                    for (int am = 0; am < ak.Length && ak[am] == '-'; am++)
                    {
                        ah += ak[am];
                    }
                    // ah is the run of leading dashes; it must be four or five long and also end
                    // the line, so "-----BEGIN CERTIFICATE-----" gives five. ah is kept, so the
                    // END line must use the same run.
                    if ((ah.Length == 4 || ah.Length == 5) && ak.EndsWith(ah))
                    {
                        ak = StringHelper.J(ak, ah.Length, ak.Length - ah.Length).Trim();
                        if (ak.StartsWith("BEGIN "))
                        {
                            ab = StringHelper.Cb(ak, "BEGIN ".Length).Trim();
                            aa = 2;
                            continue;
                        }
                    }
                    ai = "Invalid begin: " + ak;
                }
                else if (aa == 2)
                {
                    // The line is read without advancing n, so state 3 or 4 reads it again as its
                    // own first line.
                    ReadPemLine(c, n, ag);
                    ag[0] = ag[0].Trim();
                    aj = new ByteBuffer4();
                    ad = null;
                    if (IsBase64Text(ag[0]))
                    {
                        aa = 4;
                    }
                    else if (ag[0].Contains(":"))
                    {
                        aa = 3;
                    }
                    else
                    {
                        ai = "Invalid PEM line: " + ag[0];
                    }
                }
                else if (aa == 3)
                {
                    n = ReadPemLine(c, n, ag);
                    ag[0] = ag[0].Trim();
                    if (ag[0].Length > 0)
                    {
                        // A Base64-looking line ends the headers unless aj.of("\\") holds for the
                        // text gathered so far; in that case it is kept as header text.
                        if (!aj.of("\\") && IsBase64Text(ag[0]))
                        {
                            ad = ParsePemHeaders(aj.o());
                            aj.C(ag[0]);
                            aa = 4;
                        }
                        else
                        {
                            if (aj.y() > 0)
                            {
                                aj.o("\r\n");
                            }
                            aj.o(ag[0]);
                        }
                    }
                    else
                    {
                        // A blank line ends the headers, and aj is reset through aj.q() before the
                        // body is gathered.
                        ad = ParsePemHeaders(aj.o());
                        aj.q();
                        aa = 4;
                    }
                }
                else if (aa == 4 || aa == 5)
                {
                    if (aa == 4)
                    {
                        n = ReadPemLine(c, n, ag);
                        ag[0] = ag[0].Trim();
                        // Empty lines pass IsBase64Text and are absorbed here; if c ends inside a
                        // body, the loop runs out without adding that block.
                        if (IsBase64Text(ag[0]))
                        {
                            aj.o(ag[0]);
                            continue;
                        }
                        // The first non-Base64 line ends the body, and that same line is then
                        // checked as the END line in state 5.
                        af = StringHelper.h(aj.ToString());
                        aa = 5;
                    }
                    string an = ag[0];
                    if (an.StartsWith(ah) && an.EndsWith(ah))
                    {
                        an = StringHelper.J(an, ah.Length, an.Length - ah.Length).Trim();
                        // The END line must carry the same dash run and "END " followed by the
                        // BEGIN label; otherwise ai is set.
                        if (an.Equals("END " + ab))
                        {
                            d.Add(ab);
                            j.Add(ad);
                            m.Add(af);
                            aa = 0;
                            continue;
                        }
                    }
                    ai = "Invalid end: " + an;
                }
            }
            bool ao = d.F() > 0;
            return ao;
        }

        /// <summary>
        /// The Contains checks are a quick filter before the full parse. The bytes returned belong
        /// to the first block whose label equals d exactly; null comes back when no such block
        /// exists or TryReadPemBlocks completed no block.
        /// </summary>
        public static byte[] GetPemBlockBytes(string c, string d)
        {
            if (c.Contains("BEGIN " + d) && c.Contains("END " + d))
            {
                HeaderList j = new HeaderList();
                HeaderList m = new HeaderList();
                HeaderList n = new HeaderList();
                if (!TryReadPemBlocks(c, j, m, n))
                {
                    return null;
                }
                for (int w = 0; w < j.F(); w++)
                {
                    if (d.Equals(j.K(w)))
                    {
                        return (byte[])n.K(w);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Forwards c, d and j to ParseInput with the last three arguments null.
        /// </summary>
        public static void ImportKey(CertificateStore c, byte[] d, string j)
        {
            ParseInput(c, d, j, null, null, null);
        }
    }
}
