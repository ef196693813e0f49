/*
 * Imports asymmetric key material into a KeyMaterialStore from several formats: JWK JSON, PEM
 * public and private keys (bare per-algorithm, SEC1-style EC and PKCS#8), encrypted PKCS#8, "SSH2
 * ENCRYPTED PRIVATE" keys, OpenSSH public key lines and blobs, and openssh-key-v1 private keys.
 * Each entry point first settles the key family and records it in KeyType. The branches pair 1
 * with RSA, 2 with DSA, 3 with EC and 4 with the OKP (Edwards/Montgomery) curves. It then fills
 * the matching parameter group on the same store: RsaParams, DsaParams, EcParams or EdParams. Text
 * formats funnel into the binary parsers: PEM private keys and decrypted PKCS#8 data end in
 * ParseKeyStructure, and SSH public key lines end in ImportSshPublicKeyBlob. Failures surface as
 * CryptoException, mostly with code 271 for unrecognized formats and 280 for decode or password
 * errors.
 */
using System.Security.Cryptography;
using System.Text;

namespace SqlFunctions
{
    internal sealed partial class CertificateInputParser
    {
        #region JWK Decode
        /// <summary>
        /// Parses a JSON Web Key into key. The reader builds a DOM so that "/json/..." paths can be
        /// selected. kty is read first to fix KeyType, then every top-level member is visited once.
        /// What a member sets depends on KeyType, so the kty step must stay before the loop.
        /// Members with unknown names are not rejected; they are still recorded in Attributes.
        /// </summary>
        public static void ImportJwkKey(KeyMaterialStore key, string json)
        {
            JsonDomReader reader = new JsonDomReader(null, new object());
            reader.SetFormatFlags(1);
            reader.SetTrackChildCounts(true);
            reader.SetBuildDom(true);
            reader.AppendText(json);
            // A missing kty and an unrecognized kty both throw code 271, so KeyType is 1, 3 or 4
            // whenever the loop below runs.
            if (reader.TrySelectNode("/json/kty"))
            {
                string kty = reader.GetNodeValueText();
                if (kty.Equals("RSA")) { key.KeyType = 1; }
                else if (kty.Equals("EC")) { key.KeyType = 3; }
                else if (kty.Equals("OKP")) { key.KeyType = 4; }
                else { throw new CryptoException(271, "Unsupported 'kty'."); }
            }
            else
            {
                throw new CryptoException(271, "No 'kty' found.");
            }
            // Selects the root object and snapshots its children, so the loop works on a fixed
            // list even though it re-selects nodes inside.
            reader.SelectNode("/json/");
            HeaderList members = reader.GetNodeSnapshot();

            for (int i = 0; i < members.GetCount(); i++)
            {
                DomNode member = (DomNode)members.GetItem(i);
                string name = member.GetName();
                // Re-selecting by name moves the reader's current node, which GetNodeValueText and
                // GetNodeOffset both read from.
                reader.SelectNode("/json/" + name);
                string value = reader.GetNodeValueText();

                // EC
                if (key.KeyType == 3)
                {
                    // EC curves map P-256, P-384 and P-521 to curveId 0, 1 and 2; any other crv
                    // throws. Coordinates and the private d are base64url-decoded as given, with
                    // no length check here.
                    if ("crv".Equals(name))
                    {
                        if ("P-256".Equals(value))
                        {
                            key.EcParams.curveId = 0;
                        }
                        else if ("P-384".Equals(value))
                        {
                            key.EcParams.curveId = 1;
                        }
                        else if ("P-521".Equals(value))
                        {
                            key.EcParams.curveId = 2;
                        }
                        else
                        {
                            throw new CryptoException(271, "Unsupported 'crv' value.");
                        }
                    }
                    else if ("x".Equals(name))
                    {
                        key.EcParams.publicX = StringHelper.Base64UrlDecode(value);
                    }
                    else if ("y".Equals(name))
                    {
                        key.EcParams.publicY = StringHelper.Base64UrlDecode(value);
                    }
                    else if ("d".Equals(name))
                    {
                        key.EcParams.privateScalar = StringHelper.Base64UrlDecode(value);
                    }
                }

                // RSA
                if (key.KeyType == 1)
                {
                    // For RSA each member's value is decoded before its name is tested. n and e
                    // are the public parts; d, p, q, dp, dq and qi only matter for private keys.
                    byte[] bytes = StringHelper.Base64UrlDecode(value);
                    if ("n".Equals(name))
                    {
                        key.RsaParams.Modulus = bytes;
                    }
                    else if ("e".Equals(name))
                    {
                        key.RsaParams.Exponent = bytes;
                    }
                    else if ("d".Equals(name))
                    {
                        key.RsaParams.D = bytes;
                    }
                    else if ("p".Equals(name))
                    {
                        key.RsaParams.P = bytes;
                    }
                    else if ("q".Equals(name))
                    {
                        key.RsaParams.Q = bytes;
                    }
                    else if ("dp".Equals(name))
                    {
                        key.RsaParams.DP = bytes;
                    }
                    else if ("dq".Equals(name))
                    {
                        key.RsaParams.DQ = bytes;
                    }
                    else if ("qi".Equals(name))
                    {
                        key.RsaParams.InverseQ = bytes;
                    }
                }

                // OKP
                if (key.KeyType == 4)
                {
                    // OKP curves: Ed25519, Ed448 and X25519 set curveId 3, 4 and 5 directly, while
                    // X448 goes through SetAlgorithmByOid with the X448 OID instead.
                    if ("crv".Equals(name))
                    {
                        if ("Ed25519".Equals(value))
                        {
                            key.EdParams.curveId = 3;
                        }
                        else if ("Ed448".Equals(value))
                        {
                            key.EdParams.curveId = 4;
                        }
                        else if ("X25519".Equals(value))
                        {
                            key.EdParams.curveId = 5;
                        }
                        else if ("X448".Equals(value))
                        {
                            key.EdParams.SetAlgorithmByOid(EcKeyPair.X448Oid);
                        }
                        else
                        {
                            throw new CryptoException(271, "Unsupported 'crv' value.");
                        }
                    }
                    else if ("x".Equals(name))
                    {
                        key.EdParams.edwardsPublicKey = StringHelper.Base64UrlDecode(value);
                    }
                    else if ("d".Equals(name))
                    {
                        key.EdParams.edwardsPrivateKey = StringHelper.Base64UrlDecode(value);
                    }
                }

                // Every member, whatever the key type, is also copied into Attributes under a key
                // built from the node offset and the member name, e.g. "JWK_" + offset + "_crv"
                // for crv.
                ArrayCopier.Put(key.Attributes, "JWK_" + reader.GetNodeOffset() + "_" + name, value);
            }
            // Only the public parts are required here: RSA needs n and e, EC needs x and y. An RSA
            // key without d still passes, and OKP keys are not checked at all.
            if (key.KeyType == 1)
            {
                if (key.RsaParams.Modulus == null || key.RsaParams.Exponent == null)
                {
                    throw new CryptoException(271, "RSA's 'n' and/or 'e' header is missing.");
                }
            }
            if (key.KeyType == 3)
            {
                if (key.EcParams.publicX == null || key.EcParams.publicY == null)
                {
                    throw new CryptoException(271, "ECDSA's 'x' and/or 'y' header is missing.");
                }
            }
        }

        #endregion

        #region PEM Decode
        /// <summary>
        /// Picks the private or public PEM path by the "PRIVATE KEY" marker and passes the
        /// resulting store entry to LoadKeyAlgorithm, which fills key from it.
        /// </summary>
        public static void ImportPemPrivateKey(KeyMaterialStore key, string pem)
        {
            StoreEntryBase entry = null;
            if (pem.Contains("PRIVATE KEY"))
            {
                entry = ImportPrivateKeyFromPem(pem);
            }
            else
            {
                entry = ImportPublicKeyFromPem(pem);
            }
            LoadKeyAlgorithm(key, entry);
        }

        /// <summary>
        /// Decodes a PKCS#8 key, optionally decrypting an encrypted container first. decode sends
        /// the bytes through NormalizeKeyData; encrypted selects password-based decryption. After
        /// that, the algorithm OID picks the key type and ImportDerKeyOfType parses the rest. Any
        /// exception from these steps, CryptoException included, is rethrown as code 271 with the
        /// "Failed to decode PKCS8 private key: " prefix.
        /// </summary>
        public static void DecodePkcs8Key(KeyMaterialStore key, byte[] data, bool decode, bool encrypted, string password)
        {
            Asn1Node asn = null;
            try
            {
                if (decode)
                {
                    data = NormalizeKeyData(data);
                }
                if (encrypted)
                {
                    // Child(0) is the outer sequence. Its element 1 is the encrypted payload, and
                    // its element 0 is the encryption AlgorithmIdentifier, whose OID picks the
                    // scheme.
                    asn = new Asn1Node(data);
                    data = asn.Child(0).ChildBytes(1);
                    string schemeOid = asn.Child(0).Child(0).GetOid();

                    Asn1Node parameters = null;
                    string cipherName = "";
                    byte[] iv = null;
                    byte[] salt = null;
                    int iterations = 0;
                    string prfName = "";

                    // PBES2: the KDF AlgorithmIdentifier sits under the scheme parameters at
                    // Child(1).Child(0), and the cipher AlgorithmIdentifier at Child(1).Child(1).
                    // Salt and iteration count come from the KDF parameters.
                    if (schemeOid.Equals("1.2.840.113549.1.5.13"))
                    {
                        string kdfOid = asn.Child(0).Child(0).Child(1).Child(0).GetOid();
                        parameters = asn.Child(0).Child(0).Child(1).Child(0).Child(1);
                        salt = parameters.GetBytes();
                        iterations = parameters.GetInt();
                        // The PRF defaults to HMAC-SHA1. It switches only when a third KDF
                        // parameter exists and carries the HMAC-SHA256 OID. Any failure reading
                        // that element, such as it being absent, leaves the default.
                        prfName = "hmacsha1";
                        try
                        {
                            if (parameters.Child(2).GetOid().Equals("1.2.840.113549.2.9"))
                            {
                                prfName = "hmacsha256";
                            }
                        }
                        catch (System.Exception)
                        {
                        }
                        Asn1Node cipherParams = asn.Child(0).Child(0).Child(1).Child(1);
                        cipherName = cipherParams.GetOid();
                        // The cipher parameters supply the IV used for CBC decryption.
                        iv = cipherParams.GetBytes();

                        // The KDF must be PBKDF2. This check runs only after the parameters were
                        // read, so a different KDF whose parameters fail to parse reaches the
                        // outer catch instead of this message.
                        if (!kdfOid.Equals("1.2.840.113549.1.5.12") || !schemeOid.Equals("1.2.840.113549.1.5.13"))
                        {
                            throw new CryptoException(271, "Failed to decode PKCS8 private key: Unsupported PBKDF or PBES2 algorithm.");
                        }
                        // Only three cipher OIDs are accepted, and they are turned into the cipher
                        // names passed to DecryptPkcs8Data; e.g. 2.16.840.1.101.3.4.1.42 becomes
                        // "AES-256-CBC".
                        if (cipherName.Equals("1.2.840.113549.3.7"))
                        {
                            cipherName = "DES-EDE3-CBC";
                        }
                        else if (cipherName.Equals("2.16.840.1.101.3.4.1.2"))
                        {
                            cipherName = "AES-128-CBC";
                        }
                        else if (cipherName.Equals("2.16.840.1.101.3.4.1.42"))
                        {
                            cipherName = "AES-256-CBC";
                        }
                        else
                        {
                            throw new CryptoException(271, "Failed to decode PKCS8 private key: Unsupported encryption algorithm. (OID: " + cipherName + ")");
                        }
                    }
                    else
                    {
                        // Any other scheme is read as PBES1: the parameters sit directly at
                        // Child(1) and hold the salt and iteration count. No IV is read, so iv
                        // stays null.
                        parameters = asn.Child(0).Child(0).Child(1);
                        salt = parameters.GetBytes();
                        iterations = parameters.GetInt();

                        // Each PBES1 OID fixes both the cipher and the digest; e.g.
                        // 1.2.840.113549.1.5.3 gives DES-CBC with MD5. Unknown OIDs throw.
                        if (schemeOid.Equals("1.2.840.113549.1.5.1"))
                        {
                            cipherName = "DES-CBC";
                            prfName = "MD2";
                        }
                        else if (schemeOid.Equals("1.2.840.113549.1.5.4"))
                        {
                            cipherName = "RC2-CBC";
                            prfName = "MD2";
                        }
                        else if (schemeOid.Equals("1.2.840.113549.1.5.3"))
                        {
                            cipherName = "DES-CBC";
                            prfName = "MD5";
                        }
                        else if (schemeOid.Equals("1.2.840.113549.1.5.6"))
                        {
                            cipherName = "RC2-CBC";
                            prfName = "MD5";
                        }
                        else if (schemeOid.Equals("1.2.840.113549.1.5.10"))
                        {
                            cipherName = "DES-CBC";
                            prfName = "SHA1";
                        }
                        else if (schemeOid.Equals("1.2.840.113549.1.5.11"))
                        {
                            cipherName = "RC2-CBC";
                            prfName = "SHA1";
                        }
                        else
                        {
                            throw new CryptoException(271, "Failed to decode PKCS8 private key: Unsupported pbesType oid: " + schemeOid + ".");
                        }
                    }

                    // The encrypted payload is replaced by its plaintext, so the steps below see a
                    // plain PrivateKeyInfo in both cases.
                    data = DecryptPkcs8Data(data, password, cipherName, salt, false, prfName, iterations, iv);
                }
                // The OID after the version field gives the key type number. The same bytes are
                // then parsed in full by ImportDerKeyOfType.
                int keyType = MapOidToKeyType(ReadVersionedOid(data));
                ImportDerKeyOfType(key, keyType, data);
            }
            catch (System.Exception ex)
            {
                throw new CryptoException(271, "Failed to decode PKCS8 private key: " + CryptoException.GetMessage(ex));
            }
        }

        /// <summary>
        /// Reads an "SSH2 ENCRYPTED PRIVATE" key in this order: a fixed 32-bit header value, a
        /// second 32-bit value that is read but not checked, the key type name, the cipher name and
        /// a length-prefixed encrypted body. The body is decrypted with the password, then parsed
        /// according to the lower-cased type name.
        /// </summary>
        public static void ImportSsh2EncryptedKey(KeyMaterialStore key, byte[] data, string password)
        {
            data = NormalizeKeyData(data);
            PacketBuffer reader = new PacketBuffer(data);
            int header = reader.ReadUInt32();
            // The first 32 bits must equal this fixed value. Anything else is rejected before any
            // decryption is tried.
            if (header != 1064303083)
            {
                string message = "Cannot open certificate store: Invalid header in \"SSH2 ENCRYPTED PRIVATE\" data.";
                throw new CryptoException(271, message);
            }
            header = reader.ReadUInt32();
            string keyTypeName = reader.ReadString();
            string cipherName = reader.ReadString();
            data = reader.ReadLengthPrefixedBytes();
            data = DecryptSsh2Data(data, password, cipherName, null, true);
            // The type name is lower-cased so the prefix checks below match regardless of case;
            // only the prefix is compared, and any text after it is ignored.
            keyTypeName = keyTypeName.ToLower();
            PacketBuffer keyReader = new PacketBuffer(data);

            if (keyTypeName.StartsWith("if-modn{sign{rsa"))
            {
                // After one skipped 32-bit value, fields are read as bit-length-prefixed integers
                // in the order exponent, D, modulus, InverseQ, Q, P. Any read failure here is
                // reported as an incorrect password with code 280.
                try
                {
                    key.KeyType = 1;
                    keyReader.ReadUInt32();
                    key.RsaParams.Exponent = keyReader.ReadBitLengthBytes();
                    key.RsaParams.D = keyReader.ReadBitLengthBytes();
                    key.RsaParams.Modulus = keyReader.ReadBitLengthBytes();
                    key.RsaParams.InverseQ = keyReader.ReadBitLengthBytes();
                    key.RsaParams.Q = keyReader.ReadBitLengthBytes();
                    key.RsaParams.P = keyReader.ReadBitLengthBytes();
                }
                catch (System.Exception)
                {
                    string message = "Error decoding key: Password was incorrect.";
                    throw new CryptoException(280, message);
                }
            }
            else if (keyTypeName.StartsWith("dl-modp{sign{dsa"))
            {
                // DSA skips two 32-bit values, then reads P, G, Q, Y and X in that order.
                try
                {
                    key.KeyType = 2;
                    keyReader.ReadUInt32();
                    keyReader.ReadUInt32();
                    key.DsaParams.P = keyReader.ReadBitLengthBytes();
                    key.DsaParams.G = keyReader.ReadBitLengthBytes();
                    key.DsaParams.Q = keyReader.ReadBitLengthBytes();
                    key.DsaParams.Y = keyReader.ReadBitLengthBytes();
                    key.DsaParams.X = keyReader.ReadBitLengthBytes();
                }
                catch (System.Exception)
                {
                    string message = "Error decoding key: Password was incorrect.";
                    throw new CryptoException(280, message);
                }
            }
            else if (keyTypeName.StartsWith("ec-modp"))
            {
                try
                {
                    // For EC only the curve and the private scalar are read; the public point is
                    // left unset. The scalar is padded or trimmed to KeyLengthBytes, which relies
                    // on curveId being set just before.
                    key.KeyType = 3;
                    keyReader.ReadUInt32();
                    keyReader.ReadUInt32();
                    key.EcParams.curveId = EcKeyData.GetCurveIdFromName(keyReader.ReadString());
                    key.EcParams.privateScalar = EcKeyPair.PadOrTrim(keyReader.ReadBitLengthBytes(), key.EcParams.KeyLengthBytes());
                }
                catch (System.Exception)
                {
                    string message = "Error decoding key: Password was incorrect.";
                    throw new CryptoException(280, message);
                }
            }
            else
            {
                throw new CryptoException(280, "Unsupported key type.");
            }
        }
        #endregion
        #region SSH Decode
        /// <summary>
        /// Accepts a one-line OpenSSH public key of the form "&lt;type&gt; &lt;base64&gt;
        /// [comment]". The type prefix here only rejects unknown lines; the blob's own algorithm
        /// string decides how ImportSshPublicKeyBlob parses it. A prefix this method accepts can
        /// therefore still be refused there.
        /// </summary>
        public static void ImportSshPublicKeyLine(KeyMaterialStore key, string line)
        {
            line = line.Trim();
            if (line.StartsWith("ssh-rsa ") ||
                line.StartsWith("ssh-dss ") ||
                line.StartsWith("ssh-dsa ") ||
                line.StartsWith("ssh-ed25519 ") ||
                line.StartsWith("ssh-ed448 ") ||
                line.StartsWith("ecdsa-sha2-nistp256 ") ||
                line.StartsWith("ecdsa-sha2-nistp384 ") ||
                line.StartsWith("ecdsa-sha2-nistp521 "))
            {
                // Locates the base64 field. start is just after the first space, and space becomes
                // the second space, or -1 when there is no comment. For "ssh-rsa AAAA x", start is
                // 8 and space is 12.
                int space = line.IndexOf(' ');
                int start = space + 1;
                space = line.IndexOf(' ', start);
                // Non-empty trimmed text after the second space is stored under "Comment".
                if (space > 0 && StringHelper.Substring(line, space + 1, line.Length).Trim().Length > 0)
                {
                    ArrayCopier.Put(key.Attributes, "Comment", StringHelper.Substring(line, space + 1, line.Length).Trim());
                }
                // With no second space, the base64 field runs to the end of the line.
                line = StringHelper.Substring(line, start, space > 0 ? space : line.Length);
                // The base64 text is passed on as bytes; ImportSshPublicKeyBlob runs it through
                // NormalizeKeyData before reading.
                ImportSshPublicKeyBlob(key, StringHelper.GetBytes(line));
            }
            else
            {
                string message = "Cannot open certificate store: Unrecognized SSH public key algorithm.";
                throw new CryptoException(271, message);
            }
        }

        /// <summary>
        /// Parses an SSH wire-format public key blob: a length-prefixed algorithm name followed by
        /// that algorithm's fields. Only public values are set, and for Ed25519 the private key is
        /// cleared to null.
        /// </summary>
        public static void ImportSshPublicKeyBlob(KeyMaterialStore key, byte[] blob)
        {
            blob = NormalizeKeyData(blob);
            PacketBuffer reader = new PacketBuffer(blob);
            string algorithm = "";
            // A failure to read even the algorithm name is reported as an unknown key structure,
            // with the inner exception kept.
            try
            {
                algorithm = reader.ReadString();
            }
            catch (CryptoException ex)
            {
                string message = "Cannot open certificate store: Unknown key structure. Please verify that the PEM data is correctly encoded.";
                throw new CryptoException(ex, 271, message);
            }
            if (StringHelper.EqualsIgnoreCase(algorithm, "ssh-rsa"))
            {
                try
                {
                    // SSH RSA blobs store the exponent before the modulus.
                    key.KeyType = 1;
                    key.RsaParams.Exponent = reader.ReadLengthPrefixedBytes();
                    key.RsaParams.Modulus = reader.ReadLengthPrefixedBytes();
                }
                catch (System.Exception)
                {
                    string message = "Error decoding key: Password was incorrect.";
                    throw new CryptoException(280, message);
                }
            }
            else if (StringHelper.EqualsIgnoreCase(algorithm, "ssh-dss"))
            {
                try
                {
                    // DSA fields follow in the order P, Q, G, Y; X never appears in a public blob.
                    key.KeyType = 2;
                    key.DsaParams.P = reader.ReadLengthPrefixedBytes();
                    key.DsaParams.Q = reader.ReadLengthPrefixedBytes();
                    key.DsaParams.G = reader.ReadLengthPrefixedBytes();
                    key.DsaParams.Y = reader.ReadLengthPrefixedBytes();
                }
                catch (System.Exception)
                {
                    string message = "Error decoding key: Password was incorrect.";
                    throw new CryptoException(280, message);
                }
            }
            else if (algorithm.StartsWith("ecdsa-sha2-"))
            {
                try
                {
                    // The curve comes from the identifier string after the algorithm name, and
                    // curveId is set before the point is imported.
                    key.KeyType = 3;
                    key.EcParams.curveId = EcKeyData.GetCurveIdFromName(reader.ReadString());
                    key.EcParams.ImportPoint(reader.ReadLengthPrefixedBytes());
                }
                catch (System.Exception)
                {
                    string message = "Error decoding key: Password was incorrect.";
                    throw new CryptoException(280, message);
                }
            }
            else if (StringHelper.EqualsIgnoreCase(algorithm, "ssh-ed25519"))
            {
                // Ed25519 is the only OKP type read here. Unlike the other branches, its read
                // errors are not wrapped.
                key.KeyType = 4;
                key.EdParams.curveId = 3;
                key.EdParams.edwardsPublicKey = reader.ReadLengthPrefixedBytes();
                key.EdParams.edwardsPrivateKey = null;
            }
            else
            {
                string message = "Cannot open certificate store: Unrecognized SSH public key algorithm.";
                throw new CryptoException(271, message);
            }
        }

        /// <summary>
        /// Parses an "openssh-key-v1" private key in order: header, cipher and KDF settings, the
        /// public key section (skipped), then the private section, decrypted when the KDF is
        /// bcrypt. Two equal check integers confirm the password, and the key fields are then read
        /// in OpenSSH order. CryptoExceptions pass through unchanged; other exceptions become code
        /// 271.
        /// </summary>
        public static void ImportOpenSshPrivateKey(KeyMaterialStore key, byte[] data, string password)
        {
            try
            {
                byte[] salt = new byte[0];
                // Sizes of 32 and 16 bytes are used for the derived key and IV by default. The key
                // buffer is resized below when the cipher name asks for a shorter AES key.
                byte[] cipherKey = new byte[32];
                byte[] iv = new byte[16];
                int rounds = 0;
                PacketBuffer reader = new PacketBuffer(data);
                string magic = reader.ReadCString();
                // The magic is a NUL-terminated string, compared case-insensitively.
                if (StringHelper.EqualsIgnoreCase(magic, "openssh-key-v1") == false)
                {
                    throw new CryptoException("Error decoding MAGIC.");
                }

                string cipherName = reader.ReadString().ToLower();
                // aes128 and aes192 shrink the key buffer to 16 and 24 bytes. Any other name keeps
                // 32 bytes, e.g. "aes256-ctr".
                if (cipherName.StartsWith("aes128"))
                {
                    cipherKey = new byte[16];
                }
                else if (cipherName.StartsWith("aes192"))
                {
                    cipherKey = new byte[24];
                }
                string kdfName = reader.ReadString();
                // With no KDF, the options field is an empty string that is skipped. Otherwise a
                // 32-bit value is skipped, then the length-prefixed salt and the round count are
                // read.
                if (StringHelper.EqualsIgnoreCase(kdfName, "none"))
                {
                    reader.ReadString();
                }
                else
                {
                    reader.ReadUInt32();
                    salt = reader.ReadLengthPrefixedBytes();
                    rounds = reader.ReadUInt32();
                }
                // Two 32-bit values are skipped so the next read lands on the public key's type
                // name. In the openssh-key-v1 layout these are the key count and the public key
                // blob length.
                reader.ReadUInt32();
                reader.ReadUInt32();

                // Key and IV are derived before the public section is skipped and are only used
                // once the private section is reached. The call is also made when the KDF is
                // "none".
                FileCertStore.DeriveBcryptKey(password, kdfName, salt, rounds, cipherKey, iv);
                string publicType = reader.ReadString();
                // The public fields are skipped per type to reach the private section length. They
                // are not stored here because the private section is read for the key values.
                if (StringHelper.EqualsIgnoreCase(publicType, "ssh-rsa"))
                {
                    reader.ReadLengthPrefixedBytes();
                    reader.ReadLengthPrefixedBytes();
                }
                else if (StringHelper.EqualsIgnoreCase(publicType, "ssh-dss"))
                {
                    reader.ReadLengthPrefixedBytes();
                    reader.ReadLengthPrefixedBytes();
                    reader.ReadLengthPrefixedBytes();
                    reader.ReadLengthPrefixedBytes();
                }
                else if (publicType.StartsWith("ecdsa-sha2-"))
                {
                    reader.ReadString();
                    reader.ReadLengthPrefixedBytes();
                }
                else if (StringHelper.EqualsIgnoreCase(publicType, "ssh-ed25519") || StringHelper.EqualsIgnoreCase(publicType, "ssh-ed448"))
                {
                    reader.ReadLengthPrefixedBytes();
                }
                // Length of the private section, used as the ciphertext size when decrypting.
                int privateLength = reader.ReadUInt32();

                // Only bcrypt triggers decryption. With any other KDF name, the private section is
                // read as it stands from the same reader.
                if (StringHelper.EqualsIgnoreCase(kdfName, "bcrypt"))
                {
                    SymmetricAlgorithm cipher = null;
                    // Only AES is supported, in CBC or CTR mode as named by a "-cbc" or "-ctr"
                    // suffix; e.g. "aes256-ctr" selects CTR with a 32-byte key.
                    if (!cipherName.StartsWith("aes"))
                    {
                        throw new CryptoException("Unsupported cipher name: " + cipherName);
                    }
                    try
                    {
                        cipher = CipherFactory.CreateAlgorithm("aes");
                    }
                    catch (System.Exception ex)
                    {
                        throw new CryptoException(271, CryptoException.GetMessage(ex));
                    }

                    if ((cipherName.IndexOf("-cbc") > 0))
                    {
                        CipherFactory.SetMode(cipher, CipherMode.CBC);
                    }
                    else if ((cipherName.IndexOf("-ctr") > 0))
                    {
                        CipherFactory.SetMode(cipher, (CipherMode)6);//CTR mode
                    }
                    else
                    {
                        throw new CryptoException("Unsupported cipher name: " + cipherName);
                    }

                    // With padding off, the decrypted output has exactly privateLength bytes.
                    CipherFactory.SetPadding(cipher, PaddingMode.None);
                    ICryptoTransform decryptor = cipher.CreateDecryptor(cipherKey, iv);
                    byte[] decrypted = decryptor.TransformFinalBlock(reader.ReadBytes(privateLength), 0, privateLength);
                    // The reader is reset onto the plaintext, so the reads below work the same
                    // whether or not the data was encrypted.
                    reader.Clear();
                    reader.SetSegment(decrypted, 0, decrypted.Length);
                }

                // Two check integers come first. A mismatch means the password was incorrect.
                int checkInt = reader.ReadUInt32();
                if (checkInt != reader.ReadUInt32())
                {
                    throw new CryptoException(280, "Error decoding key: Password was incorrect.");
                }
                string keyTypeName = reader.ReadString();
                // RSA private fields come in the order modulus, exponent, D, InverseQ, P, Q.
                if (StringHelper.EqualsIgnoreCase(keyTypeName, "ssh-rsa"))
                {
                    key.KeyType = 1;
                    key.RsaParams.Modulus = reader.ReadLengthPrefixedBytes();
                    key.RsaParams.Exponent = reader.ReadLengthPrefixedBytes();
                    key.RsaParams.D = reader.ReadLengthPrefixedBytes();
                    key.RsaParams.InverseQ = reader.ReadLengthPrefixedBytes();
                    key.RsaParams.P = reader.ReadLengthPrefixedBytes();
                    key.RsaParams.Q = reader.ReadLengthPrefixedBytes();
                }
                else if (StringHelper.EqualsIgnoreCase(keyTypeName, "ssh-dss"))
                {
                    key.KeyType = 2;
                    key.DsaParams.P = reader.ReadLengthPrefixedBytes();
                    key.DsaParams.Q = reader.ReadLengthPrefixedBytes();
                    key.DsaParams.G = reader.ReadLengthPrefixedBytes();
                    key.DsaParams.Y = reader.ReadLengthPrefixedBytes();
                    key.DsaParams.X = reader.ReadLengthPrefixedBytes();
                }
                else if (keyTypeName.StartsWith("ecdsa-sha2-"))
                {
                    // EC reads the curve name, then the public point, then the private scalar
                    // padded or trimmed to the curve's byte length.
                    key.KeyType = 3;
                    key.EcParams.curveId = EcKeyData.GetCurveIdFromName(reader.ReadString());
                    key.EcParams.ImportPoint(reader.ReadLengthPrefixedBytes());
                    key.EcParams.privateScalar = EcKeyPair.PadOrTrim(reader.ReadLengthPrefixedBytes(), key.EcParams.KeyLengthBytes());
                }
                else if (StringHelper.EqualsIgnoreCase(keyTypeName, "ssh-ed25519"))
                {
                    // Only the first half of the stored private key is kept as the seed; for a
                    // 64-byte value, the seed is bytes 0 to 31.
                    byte[] publicKey = reader.ReadLengthPrefixedBytes();
                    byte[] privateKey = reader.ReadLengthPrefixedBytes();
                    string comment = reader.ReadString();
                    byte[] seed = new byte[privateKey.Length / 2];
                    HelperUtilities.CopyIfNonEmpty(privateKey, 0, seed, 0, seed.Length);
                    key.KeyType = 4;
                    key.EdParams.curveId = 3;
                    key.EdParams.edwardsPrivateKey = seed;
                    key.EdParams.edwardsPublicKey = publicKey;
                    // The comment goes into Attributes under lowercase "comment", unlike the
                    // "Comment" key used for public key lines.
                    ArrayCopier.Put(key.Attributes, "comment", comment);
                }
                else if (StringHelper.EqualsIgnoreCase(keyTypeName, "ssh-ed448"))
                {
                    byte[] publicKey = reader.ReadLengthPrefixedBytes();
                    byte[] privateKey = reader.ReadLengthPrefixedBytes();
                    string comment = reader.ReadString();
                    // Same layout as Ed25519, but with curveId 4.
                    byte[] seed = new byte[privateKey.Length / 2];
                    HelperUtilities.CopyIfNonEmpty(privateKey, 0, seed, 0, seed.Length);
                    key.KeyType = 4;
                    key.EdParams.curveId = 4;
                    key.EdParams.edwardsPrivateKey = seed;
                    key.EdParams.edwardsPublicKey = publicKey;
                    ArrayCopier.Put(key.Attributes, "comment", comment);
                }
            }
            catch (CryptoException ex)
            {
                // CryptoExceptions raised above, such as the check-integer mismatch, keep their
                // own code and message.
                throw ex;
            }
            catch (CryptographicException ex)
            {
                throw new CryptoException(271, "Failed to decode OpenSSH private key: " + CryptoException.GetMessage(ex));
            }
            catch (System.Exception ex)
            {
                throw new CryptoException(271, "Failed to decode OpenSSH private key: " + CryptoException.GetMessage(ex));
            }
        }
        #endregion
        #region PKCS8 Public Key
        /// <summary>
        /// Imports a PEM public key. "RSA PUBLIC", "DSA PUBLIC" and "EC PUBLIC" set the type
        /// directly; a plain "PUBLIC KEY" is read as a SubjectPublicKeyInfo whose algorithm OID
        /// picks the type. The checks must stay in this order, because every specific marker also
        /// contains "PUBLIC KEY".
        /// </summary>
        public static void ImportPemPublicKey(KeyMaterialStore key, string pem)
        {
            byte[] der = null;
            bool isPkcs8 = false;
            if (pem.Contains("RSA PUBLIC"))
            {
                der = StringHelper.DecodePem(StringHelper.GetBytes(pem), "RSA PUBLIC KEY");
                key.KeyType = 1;
            }
            else if (pem.Contains("DSA PUBLIC"))
            {
                der = StringHelper.DecodePem(StringHelper.GetBytes(pem), "DSA PUBLIC KEY");
                key.KeyType = 2;
            }
            else if (pem.Contains("EC PUBLIC"))
            {
                der = StringHelper.DecodePem(StringHelper.GetBytes(pem), "EC PUBLIC KEY");
                key.KeyType = 3;
            }
            else if (pem.Contains("PUBLIC KEY"))
            {
                isPkcs8 = true;
                der = StringHelper.DecodePem(StringHelper.GetBytes(pem), "PUBLIC KEY");
                string oid = ReadSequenceOid(der);
                if (oid.Equals("1.2.840.113549.1.1.1"))
                {
                    key.KeyType = 1;
                }
                else if (oid.Equals("1.2.840.10040.4.1"))
                {
                    key.KeyType = 2;
                }
                else if (oid.Equals("1.2.840.10045.2.1"))
                {
                    key.KeyType = 3;
                }
                else if (oid.Equals("1.3.101.112") || oid.Equals("1.3.101.113") || oid.Equals(EcKeyPair.X25519Oid) || oid.Equals(EcKeyPair.X448Oid))
                {
                    key.KeyType = 4;
                }
                else
                {
                    string message = "Unknown algorithm OID: " + oid;
                    throw new CryptoException(271, message);
                }
            }
            else
            {
                throw new CryptoException(271, "Unknown key format.");
            }
            // Any exception while walking the DER is collected and turned into a single code-280
            // error with the "Error decoding key: " prefix.
            string error = "";
            try
            {
                Asn1Node asn = new Asn1Node(der);
                asn.Open();
                if (key.KeyType == 1)
                {
                    // In SubjectPublicKeyInfo, the BIT STRING at element 1 holds the SEQUENCE of
                    // modulus and exponent. The bare form is that SEQUENCE directly.
                    if (isPkcs8)
                    {
                        if ("1.2.840.113549.1.1.1".Equals(ReadSequenceOid(der)) == false)
                        {
                            throw new System.Exception("Invalid PKCS8 RSA key data.");
                        }
                        asn = new Asn1Node(asn.Element(1).GetBitString());
                        asn.Open();
                        key.RsaParams.Modulus = asn.Element(0).GetBytes();
                        key.RsaParams.Exponent = asn.Element(1).GetBytes();
                    }
                    else
                    {
                        key.RsaParams.Modulus = asn.Element(0).GetBytes();
                        key.RsaParams.Exponent = asn.Element(1).GetBytes();
                    }
                }
                else if (key.KeyType == 2)
                {
                    // DSA domain parameters P, Q and G come from the AlgorithmIdentifier's
                    // parameters, and Y is the INTEGER inside the BIT STRING.
                    if (isPkcs8)
                    {
                        if ("1.2.840.10040.4.1".Equals(ReadSequenceOid(der)) == false)
                        {
                            throw new System.Exception("Invalid PKCS8 DSA key data");
                        }
                        key.DsaParams.P = asn.Element(0).Element(1).Element(0).GetBytes();
                        key.DsaParams.Q = asn.Element(0).Element(1).Element(1).GetBytes();
                        key.DsaParams.G = asn.Element(0).Element(1).Element(2).GetBytes();
                        asn = new Asn1Node(asn.Element(1).GetBitString());
                        asn.Open();
                        key.DsaParams.Y = asn.GetBytes();
                    }
                    else
                    {
                        key.DsaParams.P = asn.Element(0).GetBytes();
                        key.DsaParams.Q = asn.Element(1).GetBytes();
                        key.DsaParams.G = asn.Element(2).GetBytes();
                        key.DsaParams.Y = asn.Element(3).GetBytes();
                    }
                }
                else if (key.KeyType == 3)
                {
                    // EC has no separate bare branch. Even "EC PUBLIC KEY" data must carry the EC
                    // OID in a SubjectPublicKeyInfo layout, or decoding fails.
                    if ("1.2.840.10045.2.1".Equals(ReadSequenceOid(der)) == false)
                    {
                        throw new System.Exception("Invalid PKCS8 ECC key data");
                    }
                    // Tag 48 is a DER SEQUENCE, meaning explicit curve parameters that are decoded
                    // and matched to a curve. Otherwise the parameters are a named-curve OID.
                    if (asn.Element(0).Element(1).GetTag() == 48)
                    {
                        EcDomainParameters parameters = DecodeEcPrivateKey(asn.Element(0).Element(1).GetBytes());
                        key.EcParams.curveId = EcKeyData.GetCurveIdFromParameters(parameters);
                    }
                    else
                    {
                        key.EcParams.SetAlgorithmByOid(asn.Element(0).Element(1).GetOid());
                    }
                    // The BIT STRING holds the encoded public point.
                    key.EcParams.ImportPoint(asn.Element(1).GetBitString());
                }
                else if (key.KeyType == 4)
                {
                    // For OKP keys, the algorithm OID itself names the curve, and the BIT STRING
                    // is the raw public key.
                    key.EdParams.SetAlgorithmByOid(asn.Element(0).Element(0).GetOid());
                    key.EdParams.edwardsPublicKey = asn.Element(1).GetBitString();
                }
                else
                {
                    throw new CryptoException(280, "Unknown key type.");
                }
            }
            catch (System.Exception ex)
            {
                error = CryptoException.GetMessage(ex);
            }
            if (StringHelper.IsNullOrEmpty(error) == false)
            {
                throw new CryptoException(280, "Error decoding key: " + error);
            }
        }

        #endregion

        #region PKCS8 Private Key
        /// <summary>
        /// Imports a PEM private key. The type comes from the marker text or, for a plain "PRIVATE
        /// KEY", from the algorithm OID after the version field. The DER then goes to
        /// ParseKeyStructure. As with public keys, the specific markers must be tested before
        /// "PRIVATE KEY".
        /// </summary>
        public static void ImportPemPrivateKeyData(KeyMaterialStore key, string pem)
        {
            byte[] der = null;
            bool isPkcs8 = false;
            if (pem.Contains("RSA PRIVATE"))
            {
                der = StringHelper.DecodePem(StringHelper.GetBytes(pem), "RSA PRIVATE KEY");
                key.KeyType = 1;
            }
            else if (pem.Contains("DSA PRIVATE"))
            {
                der = StringHelper.DecodePem(StringHelper.GetBytes(pem), "DSA PRIVATE KEY");
                key.KeyType = 2;
            }
            else if (pem.Contains("EC PRIVATE"))
            {
                der = StringHelper.DecodePem(StringHelper.GetBytes(pem), "EC PRIVATE KEY");
                key.KeyType = 3;
            }
            else if (pem.Contains("PRIVATE KEY"))
            {
                isPkcs8 = true;
                der = StringHelper.DecodePem(StringHelper.GetBytes(pem), "PRIVATE KEY");
                string oid = ReadVersionedOid(der);
                if (oid.Equals("1.2.840.113549.1.1.1"))
                {
                    key.KeyType = 1;
                }
                else if (oid.Equals("1.2.840.10040.4.1"))
                {
                    key.KeyType = 2;
                }
                else if (oid.Equals("1.2.840.10045.2.1"))
                {
                    key.KeyType = 3;
                }
                else if (oid.Equals("1.3.101.112") || oid.Equals("1.3.101.113") || oid.Equals(EcKeyPair.X25519Oid) || oid.Equals(EcKeyPair.X448Oid))
                {
                    key.KeyType = 4;
                }
                else
                {
                    string message = "Unknown algorithm OID: " + oid;
                    throw new CryptoException(271, message);
                }
            }
            else
            {
                throw new CryptoException(271, "Unknown key format.");
            }
            ParseKeyStructure(key, der, isPkcs8);
        }
        /// <summary>
        /// Parses DER for a type already known from outside. The data is treated as PKCS#8 when
        /// ReadVersionedOid finds an algorithm OID in it.
        /// </summary>
        public static void ImportDerKeyOfType(KeyMaterialStore key, int keyType, byte[] der)
        {
            key.KeyType = keyType;
            ParseKeyStructure(key, der, ReadVersionedOid(der) != "");
        }

        /// <summary>
        /// Fills key's parameters from a private key in PKCS#8 PrivateKeyInfo form or in the
        /// per-algorithm form, as chosen by isPkcs8 and the KeyType already set. Element 0 of both
        /// forms is a version field, which is why fields start at element 1. Every exception is
        /// collected and rethrown as code 280 with the "Error decoding key: " prefix.
        /// </summary>
        private static void ParseKeyStructure(KeyMaterialStore key, byte[] der, bool isPkcs8)
        {
            string error = "";
            try
            {
                Asn1Node asn = new Asn1Node(der);
                asn.Open();
                if (key.KeyType == 1)
                {
                    // PKCS#8 wraps the RSA private key SEQUENCE in the OCTET STRING at element 2.
                    // Once that is reparsed, both forms share field indexes 1 to 8.
                    if (isPkcs8)
                    {
                        if ("1.2.840.113549.1.1.1".Equals(ReadVersionedOid(der)) == false)
                        {
                            throw new System.Exception("Invalid PKCS8 RSA key data");
                        }
                        asn = new Asn1Node(asn.Element(2).GetBytes());
                        asn.Open();
                        key.RsaParams.Modulus = asn.Element(1).GetBytes();
                        key.RsaParams.Exponent = asn.Element(2).GetBytes();
                        key.RsaParams.D = asn.Element(3).GetBytes();
                        key.RsaParams.P = asn.Element(4).GetBytes();
                        key.RsaParams.Q = asn.Element(5).GetBytes();
                        key.RsaParams.DP = asn.Element(6).GetBytes();
                        key.RsaParams.DQ = asn.Element(7).GetBytes();
                        key.RsaParams.InverseQ = asn.Element(8).GetBytes();
                    }
                    else
                    {
                        key.RsaParams.Modulus = asn.Element(1).GetBytes();
                        key.RsaParams.Exponent = asn.Element(2).GetBytes();
                        key.RsaParams.D = asn.Element(3).GetBytes();
                        key.RsaParams.P = asn.Element(4).GetBytes();
                        key.RsaParams.Q = asn.Element(5).GetBytes();
                        key.RsaParams.DP = asn.Element(6).GetBytes();
                        key.RsaParams.DQ = asn.Element(7).GetBytes();
                        key.RsaParams.InverseQ = asn.Element(8).GetBytes();
                    }
                }
                else if (key.KeyType == 2)
                {
                    if (isPkcs8)
                    {
                        if ("1.2.840.10040.4.1".Equals(ReadVersionedOid(der)) == false)
                        {
                            throw new System.Exception("Invalid PKCS8 DSA key data");
                        }
                        // In PKCS#8 DSA, P, Q and G come from the AlgorithmIdentifier parameters
                        // at element 1, and element 2 wraps the private INTEGER X. Y is not set on
                        // this path.
                        key.DsaParams.P = asn.Element(1).Element(1).Element(0).GetBytes();
                        key.DsaParams.Q = asn.Element(1).Element(1).Element(1).GetBytes();
                        key.DsaParams.G = asn.Element(1).Element(1).Element(2).GetBytes();
                        asn = new Asn1Node(asn.Element(2).GetBytes());
                        asn.Open();
                        key.DsaParams.X = asn.GetBytes();
                    }
                    else
                    {
                        key.DsaParams.P = asn.Element(1).GetBytes();
                        key.DsaParams.Q = asn.Element(2).GetBytes();
                        key.DsaParams.G = asn.Element(3).GetBytes();
                        key.DsaParams.Y = asn.Element(4).GetBytes();
                        key.DsaParams.X = asn.Element(5).GetBytes();
                    }
                }
                else if (key.KeyType == 3)
                {
                    if (isPkcs8)
                    {
                        if ("1.2.840.10045.2.1".Equals(ReadVersionedOid(der)) == false)
                        {
                            throw new System.Exception("Invalid PKCS8 ECC key data");
                        }
                        // The curve is read from the AlgorithmIdentifier parameters: tag 48 means
                        // an explicit SEQUENCE of domain parameters, otherwise a named-curve OID.
                        if (asn.Element(1).Element(1).GetTag() == 48)
                        {
                            EcDomainParameters parameters = DecodeEcPrivateKey(asn.Element(1).Element(1).GetBytes());
                            key.EcParams.curveId = EcKeyData.GetCurveIdFromParameters(parameters);
                        }
                        else
                        {
                            key.EcParams.SetAlgorithmByOid(asn.Element(1).Element(1).GetOid());
                        }
                        // Element 2 is reparsed into the inner EC private key SEQUENCE, so the
                        // code below reads the same layout as an "EC PRIVATE KEY" PEM.
                        asn = asn.Element(2).ParseContent();
                        asn.Open();
                    }
                    // Element 1 is the private scalar; the optional tagged curve and public point
                    // follow it.
                    key.EcParams.privateScalar = asn.Element(1).GetBytes();
                    Asn1Node curveNode = null;
                    Asn1Node pointNode = null;
                    // With four elements, both tagged fields are present. With three, the tag
                    // decides: a constructed tag (0x20 set) with number bits 0 is the curve, 1 is
                    // the point; e.g. 0xA0 gives the curve and 0xA1 the point. With two, neither
                    // is read here.
                    if (asn.GetCount() == 4)
                    {
                        curveNode = asn.Element(2).Element(0);
                        pointNode = asn.Element(3).Element(0);
                    }
                    else if (asn.GetCount() == 3)
                    {
                        if ((asn.Element(2).GetTag() & 0x20) == 0x20 && (asn.Element(2).GetTag() & 0x0f) == 0)
                        {
                            curveNode = asn.Element(2).Element(0);
                        }
                        if ((asn.Element(2).GetTag() & 0x20) == 0x20 && (asn.Element(2).GetTag() & 0x0f) == 1)
                        {
                            pointNode = asn.Element(2).Element(0);
                        }
                    }

                    if (curveNode != null)
                    {
                        // Bit 0x10 is set in the SEQUENCE tag 0x30 but not in the OID tag 0x06, so
                        // it separates explicit parameters from a named curve. A curve found here
                        // replaces one taken from the PKCS#8 header.
                        if ((curveNode.GetTag() & 0x10) == 0x10)
                        {
                            EcDomainParameters parameters = DecodeEcPrivateKey(curveNode.GetBytes());
                            key.EcParams.curveId = EcKeyData.GetCurveIdFromParameters(parameters);
                        }
                        else
                        {
                            key.EcParams.SetAlgorithmByOid(curveNode.GetOid());
                        }
                    }
                    // Without a tagged public point, this path sets no public point.
                    if (pointNode != null)
                    {
                        key.EcParams.ImportPoint(pointNode.GetBitString());
                    }
                }
                else if (key.KeyType == 4)
                {
                    // For OKP keys, the OID in the AlgorithmIdentifier names the curve. The
                    // private key is an OCTET STRING nested in element 2's OCTET STRING, so it is
                    // unwrapped once.
                    key.EdParams.SetAlgorithmByOid(asn.Element(1).Element(0).GetOid());
                    Asn1Node seed = new Asn1Node(asn.Element(2).GetBytes());
                    seed.Unwrap();
                    key.EdParams.edwardsPrivateKey = seed.GetBytes();
                    // Optional fields after index 2 are scanned. Constructed tags such as 0xA0 are
                    // passed over, and a primitive tag with bits 0x81 set (e.g. 0x81) is taken as
                    // the public key.
                    for (int i = 3; asn.GetCount() > i; i++)
                    {
                        if ((asn.Element(i).GetTag() & 0x20) == 0x20)
                        {
                        }
                        else if ((asn.Element(i).GetTag() & 0x81) == 0x81)
                        {
                            key.EdParams.edwardsPublicKey = asn.Element(i).GetBytes();
                        }
                    }
                    // DerivePublicKey runs even when a public key was found above.
                    key.EdParams.DerivePublicKey();
                }
                else
                {
                    throw new CryptoException(280, "Unknown key type.");
                }
            }
            catch (System.Exception ex)
            {
                error = CryptoException.GetMessage(ex);
            }
            if (StringHelper.IsNullOrEmpty(error) == false)
            {
                throw new CryptoException(280, "Error decoding key: " + error);
            }
        }
        #endregion
    }
}
