/*
 * Converts key material between several in-memory and encoded forms: RSA, DSA, EC and
 * Edwards-curve parameters become DER and PEM in the PKCS#1, SubjectPublicKeyInfo and PKCS#8
 * layouts, and decoded public-key structures become key objects. Every encoder builds its output
 * on an Asn1Node tree and passes the result through StringHelper.ToPem. A KeyMaterialStore holds
 * one key at a time, and its KeyType selects the branch: 1 for RSA, 2 for DSA, 3 for EC and 4 for
 * Edwards curves. Keys can reach the store from store entries or from PuTTY PPK text, and the
 * store can export them back. Other helpers convert subject alternative names, extension
 * attributes, OID lists and key-usage bits between their encoded and text forms.
 */
namespace SqlFunctions;

internal sealed partial class CertificateInputParser
{
    /// <summary>
    /// Writes the RSA fields in PKCS#1 order: version (private only), modulus, exponent, D, P, Q,
    /// DP, DQ, InverseQ. A null or empty field is left out rather than written as zero, so every
    /// field after it moves up one position. With asPem the label reads "RSA PRIVATE KEY" or "RSA
    /// PUBLIC KEY", depending on isPrivate.
    /// </summary>
    public static byte[] BuildRsaKeyDer(System.Security.Cryptography.RSAParameters parameters, bool asPem)
    {
        Asn1Node node = new Asn1Node();
        node.MakeSequence();
        // The key counts as private when D is present, or when both primes P and Q are present. A
        // key with only one prime and no D is written as a public key.
        bool isPrivate = ((parameters.D != null && parameters.D.Length > 0) || ((parameters.P != null && parameters.P.Length > 0) && (parameters.Q != null && parameters.Q.Length > 0)));
        byte[] result;
        if (isPrivate)
        {
            // The leading version 0 INTEGER is what marks the private structure, so it must be
            // written before the modulus.
            node.WriteInteger(0);
        }
        // Each field is copied as an unsigned INTEGER, so a high-order byte of 0x80 or more does
        // not make the value read as negative.
        if (parameters.Modulus != null && parameters.Modulus.Length > 0)
        {
            node.WriteUnsignedInteger(parameters.Modulus);
        }
        if (parameters.Exponent != null && parameters.Exponent.Length > 0)
        {
            node.WriteUnsignedInteger(parameters.Exponent);
        }
        if (parameters.D != null && parameters.D.Length > 0)
        {
            node.WriteUnsignedInteger(parameters.D);
        }
        if (parameters.P != null && parameters.P.Length > 0)
        {
            node.WriteUnsignedInteger(parameters.P);
        }
        if (parameters.Q != null && parameters.Q.Length > 0)
        {
            node.WriteUnsignedInteger(parameters.Q);
        }
        if (parameters.DP != null && parameters.DP.Length > 0)
        {
            node.WriteUnsignedInteger(parameters.DP);
        }
        if (parameters.DQ != null && parameters.DQ.Length > 0)
        {
            node.WriteUnsignedInteger(parameters.DQ);
        }
        if (parameters.InverseQ != null && parameters.InverseQ.Length > 0)
        {
            node.WriteUnsignedInteger(parameters.InverseQ);
        }
        // The label must match isPrivate because readers choose the structure by the PEM header.
        if (asPem)
        {
            result = StringHelper.ToPem(node.GetEncoded(), "RSA " + (isPrivate ? "PRIVATE" : "PUBLIC") + " KEY");
        }
        else
        {
            result = node.GetEncoded();
        }
        return result;
    }

    /// <summary>
    /// Wraps the PKCS#1 DER from BuildRsaKeyDer in a generic envelope. For a private key this is
    /// version 0, an AlgorithmIdentifier and an OCTET STRING. For a public key it is an
    /// AlgorithmIdentifier and a BIT STRING. The privacy test repeats the one in BuildRsaKeyDer, so
    /// the envelope and the inner structure always agree.
    /// </summary>
    public static string ExportRsaPem(System.Security.Cryptography.RSAParameters parameters)
    {
        Asn1Node root = new Asn1Node();
        root.MakeSequence();

        bool isPrivate = ((parameters.D != null && parameters.D.Length > 0) || ((parameters.P != null && parameters.P.Length > 0) && (parameters.Q != null && parameters.Q.Length > 0)));
        // The inner DER is requested without PEM so it can be embedded as raw bytes.
        byte[] keyDer = BuildRsaKeyDer(parameters, false);
        // The version must come before the AlgorithmIdentifier, so it is written first, for
        // private keys only.
        if (isPrivate)
        {
            root.WriteInteger(0);
        }
        Asn1Node algorithm = new Asn1Node();
        algorithm.MakeSequence();
        // This is the rsaEncryption OID, the same value GetAlgorithmName maps to "RSA_RSA". RSA
        // requires an explicit NULL parameter after it.
        algorithm.WriteOid("1.2.840.113549.1.1.1");
        algorithm.WriteNull();
        root.WriteNode(algorithm);
        if (isPrivate)
        {
            // Tag 4 (OCTET STRING) carries the private PKCS#1 bytes, and tag 3 (BIT STRING)
            // carries the public ones.
            root.WriteWrapped(keyDer, 4);
        }
        else
        {
            root.WriteBitString(keyDer, 3);
        }
        // The label is chosen by the same isPrivate flag as the envelope, so a caller can tell
        // from the PEM header which layout follows.
        string pem = StringHelper.ToAsciiString(StringHelper.ToPem(root.GetEncoded(), isPrivate ? "PRIVATE KEY" : "PUBLIC KEY"));
        return pem;
    }

    /// <summary>
    /// Same envelope as ExportRsaPem, but the DSA domain parameters P, Q and G go inside the
    /// AlgorithmIdentifier. The key itself is a single INTEGER: X for a private key, Y for a public
    /// key.
    /// </summary>
    public static string ExportDsaPem(System.Security.Cryptography.DSAParameters parameters)
    {
        Asn1Node root = new Asn1Node();
        root.MakeSequence();
        // Only the private value X decides privacy. A store with both X and Y exports just X, and
        // Y is not written.
        bool isPrivate = parameters.X != null && parameters.X.Length > 0;
        if (isPrivate)
        {
            root.WriteInteger(0);
        }
        Asn1Node algorithm = new Asn1Node();
        algorithm.MakeSequence();
        algorithm.WriteOid("1.2.840.10040.4.1");
        Asn1Node domain = new Asn1Node();
        domain.MakeSequence();
        // P, Q and G are written without presence checks, so they must be set. The order P, Q, G
        // is the one LoadPublicKey reads back as First, Second and Third value.
        domain.WriteUnsignedInteger(parameters.P);
        domain.WriteUnsignedInteger(parameters.Q);
        domain.WriteUnsignedInteger(parameters.G);
        algorithm.WriteNode(domain);
        root.WriteNode(algorithm);
        if (isPrivate)
        {
            // A node with no sequence marking encodes just the one INTEGER, which is then wrapped
            // in an OCTET STRING.
            Asn1Node privateValue = new Asn1Node();
            privateValue.WriteUnsignedInteger(parameters.X);
            root.WriteWrapped(privateValue.GetEncoded(), 4);
        }
        else
        {
            // The public value Y is encoded as an INTEGER and placed inside a BIT STRING.
            Asn1Node publicValue = new Asn1Node();
            publicValue.WriteUnsignedInteger(parameters.Y);
            root.WriteBitString(publicValue.GetEncoded(), 3);
        }
        string pem = StringHelper.ToAsciiString(StringHelper.ToPem(root.GetEncoded(), isPrivate ? "PRIVATE KEY" : "PUBLIC KEY"));
        return pem;
    }

    /// <summary>
    /// Builds either a PKCS#8 private key or a SubjectPublicKeyInfo for NIST curves. It uses the
    /// nested Begin/End calls, and these must stay balanced. The curve OID is the
    /// AlgorithmIdentifier parameter, and the public point is always written uncompressed.
    /// </summary>
    public static string ExportEcPem(EcKeyPair key, bool publicOnly)
    {
        // Only curve ids 0, 1 and 2 are supported. Any other id returns an empty string instead of
        // throwing.
        if (key.curveId != 0 && key.curveId != 1 && key.curveId != 2)
        {
            return "";
        }
        // Even when a private scalar exists, publicOnly forces the public layout.
        bool isPrivate = !publicOnly && (key.privateScalar != null && key.privateScalar.Length > 0);
        Asn1Node node = new Asn1Node();
        // This is the byte length of one coordinate: 32 for P-256, 48 for P-384 and 66 for P-521.
        // The last is 521 bits rounded up to whole bytes, since (521+7)/8 = 66.
        int coordinateLength = 32;
        // This outer sequence stays open until the EndSequence just before encoding, and every
        // other Begin call inside it has a matching End.
        node.BeginSequence();
        if (isPrivate)
        {
            node.WriteInteger(0);
        }
        node.BeginSequence();
        node.WriteOid(CngEcAlgorithm.EcPublicKeyOid);
        if (key.curveId == 0)
        {
            node.WriteOid(EcKeyPair.NistP256Oid);
            coordinateLength = 32;
        }
        else if (key.curveId == 1)
        {
            node.WriteOid(EcKeyPair.Secp384r1Oid);
            coordinateLength = 48;
        }
        else
        {
            node.WriteOid(EcKeyPair.Secp521r1Oid);
            coordinateLength = 66;
        }
        node.EndSequence();
        if (isPrivate)
        {
            // Opens the PKCS#8 privateKey OCTET STRING (tag 4). Its content is the ECPrivateKey
            // sequence that follows.
            node.BeginTagged(4);
            node.BeginSequence();
            // The ECPrivateKey structure has version 1, unlike the outer PKCS#8 version 0.
            node.WriteInteger(1);
            // The scalar is written as stored, without padding to coordinateLength. Its length is
            // whatever the EcKeyPair holds.
            node.WritePrimitive(key.privateScalar, 4);
            // The optional public key is added only when both coordinates are non-empty. Otherwise
            // the ECPrivateKey holds just the version and the scalar.
            if (key.publicX != null && key.publicX.Length > 0 && key.publicY != null && key.publicY.Length > 0)
            {
                // Uncompressed point: a 0x04 byte, then X and Y, each padded or trimmed to
                // coordinateLength. For P-256 that is 1 + 32 + 32 = 65 bytes.
                ByteBuffer5 point = new ByteBuffer5();
                point.AppendByte(4);
                point.AppendBytes(EcKeyPair.PadOrTrim(key.publicX, coordinateLength));
                point.AppendBytes(EcKeyPair.PadOrTrim(key.publicY, coordinateLength));
                // Tag 161 is 0xA1, the context-specific constructed [1] that wraps the optional
                // public key BIT STRING in ECPrivateKey.
                node.BeginTagged(161);
                node.WriteBitString(point.ToArray(), 3);
                node.EndTagged();
            }
            node.EndSequence();
            node.EndTagged();
        }
        else
        {
            // The public form writes the same 0x04 || X || Y point straight into the
            // SubjectPublicKeyInfo BIT STRING.
            ByteBuffer5 publicPoint = new ByteBuffer5();
            publicPoint.AppendByte(4);
            publicPoint.AppendBytes(EcKeyPair.PadOrTrim(key.publicX, coordinateLength));
            publicPoint.AppendBytes(EcKeyPair.PadOrTrim(key.publicY, coordinateLength));
            node.WriteBitString(publicPoint.ToArray(), 3);
        }
        node.EndSequence();
        string pem = StringHelper.ToAsciiString(StringHelper.ToPem(node.GetEncoded(), isPrivate ? "PRIVATE KEY" : "PUBLIC KEY"));
        return pem;
    }

    /// <summary>
    /// Encodes Ed25519 or Ed448 keys. The AlgorithmIdentifier holds only the OID, with no
    /// parameters. The private key is a nested OCTET STRING, optionally followed by the public key.
    /// Families other than 25519 and 448 return an empty string.
    /// </summary>
    public static string ExportEdPem(EcKeyPair key, bool publicOnly)
    {
        if (!key.Is25519Family() && !key.Is448Family())
        {
            return "";
        }
        bool isPrivate = !publicOnly && (key.edwardsPrivateKey != null && key.edwardsPrivateKey.Length > 0);
        bool hasPublic = key.edwardsPublicKey != null && key.edwardsPublicKey.Length > 0;
        Asn1Node node = new Asn1Node();
        node.BeginSequence();
        if (isPrivate)
        {
            // Version 1 announces the trailing public key and version 0 means there is none. The
            // version must agree with the hasPublic branch below.
            node.WriteInteger(hasPublic ? 1 : 0);
        }
        node.BeginSequence();
        node.WriteOid(key.GetAlgorithmOid());
        node.EndSequence();
        if (isPrivate)
        {
            // Tag 4 opens the outer privateKey OCTET STRING, and WritePrimitive with tag 4 puts
            // the raw key in an inner OCTET STRING. The raw key is therefore wrapped twice.
            node.BeginTagged(4);
            node.WritePrimitive(key.edwardsPrivateKey, 4);
            node.EndTagged();
            if (hasPublic)
            {
                ByteBuffer5 publicBits = new ByteBuffer5();
                // The leading 0 is the BIT STRING unused-bits count. The bytes are written by hand
                // because the implicit [1] tag below replaces the BIT STRING tag.
                publicBits.AppendByte(0);
                publicBits.AppendBytes(key.edwardsPublicKey);
                // Tag 129 is 0x81, the context-specific primitive [1] that carries the public key
                // in the private-key structure.
                node.WritePrimitive(publicBits.ToArray(), 129);
            }
        }
        else
        {
            // The public-only layout puts the raw public key bytes in an ordinary BIT STRING.
            node.WriteBitString(key.edwardsPublicKey, 3);
        }
        node.EndSequence();
        string pem = StringHelper.ToAsciiString(StringHelper.ToPem(node.GetEncoded(), isPrivate ? "PRIVATE KEY" : "PUBLIC KEY"));
        return pem;
    }

    /// <summary>
    /// Splits on commas into kind:value pairs and maps each kind prefix to a context-specific
    /// GeneralName tag. Parts are not trimmed, so whitespace around a comma stays part of the kind
    /// or the value. Unsupported kinds and malformed parts throw CryptoException.
    /// </summary>
    public static GeneralNameList ParseSubjectAltNames(string names)
    {
        GeneralNameList list = new GeneralNameList();
        string[] parts = StringHelper.Split(names, ",");
        for (int i = 0; i < parts.Length; i++)
        {
            string part = parts[i];
            int separator = part.IndexOf(':');
            // A separator of -1 (no colon) or 0 (empty kind) is rejected.
            if (separator <= 0 || separator >= part.Length)
            {
                throw new CryptoException("Bad format in SubjectAltNames");
            }
            string kind = StringHelper.Substring(part, 0, separator).ToLower();
            string value = StringHelper.SubstringFrom(part, separator + 1);
            int tag = 0;
            GeneralName generalName = new GeneralName();
            generalName.Value = value;
            AsnElement element = generalName;
            // Kinds match by prefix after lower-casing, so both "DNS" and "dnsName" select tag 2.
            // The order of the tests decides which branch wins.
            if (kind.StartsWith("email"))
            {
                tag = 1;
            }
            else if (kind.StartsWith("uri"))
            {
                tag = 6;
            }
            else if (kind.StartsWith("dns"))
            {
                tag = 2;
            }
            else if (kind.StartsWith("rid"))
            {
                tag = 8;
            }
            else if (kind.StartsWith("ip"))
            {
                tag = 7;
            }
            else if (kind.StartsWith("dirname"))
            {
                // Directory names and other names are recognised here but not supported, so they
                // throw. This is the same outcome as an unknown kind.
                throw new CryptoException(kind + " not supported.");
            }
            else if (kind.StartsWith("othername"))
            {
                throw new CryptoException(kind + " not supported.");
            }
            else
            {
                throw new CryptoException(kind + " not supported.");
            }
            // OR-ing in 128 sets the context-specific class bit. DNS tag 2 becomes 130 (0x82) and
            // IP tag 7 becomes 135 (0x87).
            element.SetTag(tag | 128);
            list.AddChild(element);
        }
        GeneralNameList result = list;
        return result;
    }

    /// <summary>
    /// Decodes a GeneralNames DER blob and joins the entries as "kind:value" with commas. The kind
    /// prefixes are the ones ParseSubjectAltNames accepts, plus "dirname". Entries whose Value is
    /// null are skipped entirely, and they add no comma.
    /// </summary>
    public static string FormatSubjectAltNames(byte[] encoded)
    {
        GeneralNameList list = new GeneralNameList();
        list.Decode(encoded);
        string text = "";
        for (int i = 0; i < list.CountChildren(); i++)
        {
            GeneralName name = (GeneralName)list.GetChild(i);
            if (name.Value != null)
            {
                if (text.Length > 0)
                {
                    text += ",";
                }
                switch (name.TagNumber)
                {
                // Tag 0 appends the value with no prefix.
                case 0:
                    break;
                case 1:
                    text += "email:";
                    break;
                case 2:
                    text += "dns:";
                    break;
                // Tag 4 is printed as "dirname:", even though ParseSubjectAltNames refuses that
                // kind.
                case 4:
                    text += "dirname:";
                    break;
                case 6:
                    text += "uri:";
                    break;
                case 7:
                    text += "ip:";
                    break;
                case 8:
                    text += "rid:";
                    break;
                // Tags 3 and 5, and any tag above 8, stop the whole conversion with an exception
                // instead of being skipped.
                default:
                    throw new CryptoException("SubjectAltName type is not supported.");
                }
                text += name.Value;
            }
        }
        string result = text;
        return result;
    }

    /// <summary>
    /// Rounds the bit length up to a whole number of bytes and returns it in bits. A 2047-bit value
    /// gives (2047+7)/8*8 = 2048, and a 1-bit value gives 8.
    /// </summary>
    public static int GetKeySizeInBits(byte[] value)
    {
        int bitLength = new BigNumber(value).BitLength();
        int size = (bitLength + 7) / 8 * 8;
        return size;
    }

    /// <summary>
    /// Takes the size from the modulus for RSA, from the integer for the PlainInteger form that
    /// LoadPublicKey treats as DSA, and from the whole BitString content for the other forms.
    /// Unrecognised element types return 0.
    /// </summary>
    public static int GetKeySize(NameValueElement info)
    {
        AsnElement keyElement = info.PublicKeyData;
        int size;
        if (keyElement is RsaPublicKey)
        {
            size = GetKeySizeInBits(((RsaPublicKey)keyElement).Modulus.Content);
        }
        else if (keyElement is PlainInteger)
        {
            size = GetKeySizeInBits(((PlainInteger)keyElement).Content);
        }
        else if (keyElement is BitString)
        {
            size = GetKeySizeInBits(((BitString)keyElement).Content);
        }
        else
        {
            size = 0;
        }
        return size;
    }

    /// <summary>
    /// Maps the AlgorithmIdentifier OID to a fixed name. The two Edwards OIDs both map to "EdDSA",
    /// and any other OID gives an empty string.
    /// </summary>
    public static string GetAlgorithmName(NameValueElement info)
    {
        string oid = info.AlgorithmIdentifier.Algorithm.DottedValue;
        string name;
        if (oid.Equals("1.2.840.113549.1.1.1"))
        {
            name = "RSA_RSA";
        }
        else if (oid.Equals("1.2.840.10040.4.1"))
        {
            name = "X957_DSA";
        }
        else if (oid.Equals("1.2.840.10045.2.1"))
        {
            name = "IdEcPublicKey";
        }
        else if (oid.Equals("1.3.101.112") || oid.Equals("1.3.101.113"))
        {
            name = "EdDSA";
        }
        else
        {
            name = "";
        }
        return name;
    }

    /// <summary>
    /// Selects the factory through the "BCFIPS" provider when FIPS mode is on, and the default
    /// factory otherwise. Any failure is rethrown as CryptographicException, keeping only the
    /// message text.
    /// </summary>
    public static AsymmetricKeyFactory CreateAsymmetricAlgorithm(string algorithm)
    {
        AsymmetricKeyFactory factory;
        try
        {
            if (FipsChecker.IsFipsEnabled())
            {
                factory = AsymmetricKeyFactory.CreateKeyFactory(algorithm, "BCFIPS");
            }
            else
            {
                factory = AsymmetricKeyFactory.Create(algorithm);
            }
        }
        catch (System.Exception ex)
        {
            throw new System.Security.Cryptography.CryptographicException(ex.Message);
        }
        return factory;
    }

    /// <summary>
    /// Chooses the key type from the element type of the decoded public key. RSA takes modulus and
    /// exponent, DSA takes Y plus P, Q and G from the algorithm parameters, and the BitString case
    /// covers EC and Edwards keys. A failure in any branch becomes CryptoException 280 with a fixed
    /// message.
    /// </summary>
    public static AsymmetricKey LoadPublicKey(NameValueElement info)
    {
        AsymmetricKey key = null;
        AsnElement keyElement = info.PublicKeyData;
        if (keyElement is RsaPublicKey)
        {
            try
            {
                AsymmetricKeyFactory factory = CreateAsymmetricAlgorithm("RSA");
                BigNumber modulus = new BigNumber(1, ((RsaPublicKey)keyElement).Modulus.Content);
                BigNumber exponent = new BigNumber(1, ((RsaPublicKey)keyElement).PublicExponent.Content);
                key = factory.GeneratePublic(new RsaPublicKeySpec(modulus, exponent));
            }
            catch (System.Exception)
            {
                string message = "Could not validate key data.";
                throw new CryptoException(280, message);
            }
        }
        else if (keyElement is PlainInteger)
        {
            try
            {
                // For DSA the domain parameters are re-encoded from the AlgorithmIdentifier and
                // decoded as a triple in P, Q, G order, the order ExportDsaPem writes.
                IntegerTriple domain = new IntegerTriple();
                domain.Decode(info.AlgorithmIdentifier.Parameters.Encode());
                BigNumber publicValue = new BigNumber(1, ((PlainInteger)keyElement).Content);
                BigNumber prime = new BigNumber(1, domain.FirstValue.Content);
                BigNumber subprime = new BigNumber(1, domain.SecondValue.Content);
                BigNumber generator = new BigNumber(1, domain.ThirdValue.Content);
                IKeySpec spec = new DsaPublicKeySpec(publicValue, prime, subprime, generator);
                AsymmetricKeyFactory factory = CreateAsymmetricAlgorithm("DSA");
                key = factory.GeneratePublic(spec);
            }
            catch (System.Exception)
            {
                string message = "Could not validate key data.";
                throw new CryptoException(280, message);
            }
        }
        else if (keyElement is BitString)
        {
            try
            {
                // EC keys name their curve in the parameters. When no parameters are present, the
                // algorithm OID itself is used as the curve OID, which is the case for Edwards
                // keys.
                string curveOid = "";
                AsnElement parameters = info.AlgorithmIdentifier.Parameters;
                if (parameters.IsPresent)
                {
                    curveOid = ((ObjectIdentifier)parameters).DottedValue;
                }
                if (!parameters.IsPresent)
                {
                    parameters = info.AlgorithmIdentifier.Algorithm;
                    curveOid = ((ObjectIdentifier)parameters).DottedValue;
                }
                int curveIndex = EcKeyPair.IndexFromOid(curveOid);
                // Edwards keys take the BitString content directly as the public key. All other
                // curves go through point decoding.
                if (curveOid.Equals(EcKeyPair.Ed25519Oid) || curveOid.Equals(EcKeyPair.Ed448Oid))
                {
                    EdDsaAlgorithm algorithm = new EdDsaAlgorithm(curveIndex);
                    key = new EdDsaPublicKey(keyElement.Content, algorithm);
                }
                else
                {
                    EcDomainParameters domainParameters = EcKeyData.GetCurveParameters(curveIndex);
                    // The point is normalised before ImportPoint splits it into X and Y, and those
                    // coordinates then build the EcPublicKey.
                    byte[] point = CipherFactory.NormalizeEcPoint(keyElement.Content);
                    EcKeyPair pair = new EcKeyPair();
                    pair.SetAlgorithmByOid(curveOid);
                    pair.ImportPoint(point);
                    key = new EcPublicKey(new BigNumber(1, pair.publicX), new BigNumber(1, pair.publicY), domainParameters, curveOid);
                }
            }
            catch (System.Exception)
            {
                string message = "Could not validate key data.";
                throw new CryptoException(280, message);
            }
        }
        else
        {
            // This throw is outside any try, so an unknown element type reports its own message
            // instead of the generic validation error.
            throw new CryptoException(280, "Unrecognized public key format.");
        }
        return key;
    }

    /// <summary>
    /// Re-encodes the whole SubjectPublicKeyInfo and labels it "PUBLIC KEY".
    /// </summary>
    public static string ExportPublicKeyPem(NameValueElement info)
    {
        string pem = StringHelper.ToAsciiString(StringHelper.ToPem(info.Encode(), "PUBLIC KEY"));
        return pem;
    }

    /// <summary>
    /// Reads extensions out of request attributes. Only attributes whose type equals the OID
    /// compared below are read, and only their first value. Each extension inside is an OID, an
    /// optional criticality element and a value, and each one is copied into an ExtensionEntry.
    /// </summary>
    public static ExtensionEntryList ParseExtensionAttributes(AttributeEntrySet attributes)
    {
        ExtensionEntryList extensions = new ExtensionEntryList();
        for (int i = 0; i < attributes.CountChildren(); i++)
        {
            AttributeSequence attribute = (AttributeSequence)attributes.GetChild(i);
            string type = attribute.attributeType.DottedValue;
            if (!type.Equals("1.2.840.113549.1.9.14"))
            {
                continue;
            }
            AsnElement value = attribute.attributeValues.GetChild(0);
            Asn1Node reader = new Asn1Node(value.Content);
            int index = 0;
            Asn1Node entry = null;
            // The number of extensions is not read up front. The loop stops at the first index
            // where GetNode throws.
            while (true)
            {
                try
                {
                    entry = reader.GetNode(index);
                }
                catch (System.Exception)
                {
                    break;
                }
                string oid = entry.GetOid(0);
                Asn1Node valueNode = entry.GetNode(1);
                Asn1Node criticalNode = null;
                // If a third child exists, the entry has a criticality flag. The second child
                // becomes the flag and the third the value. Otherwise the lookup throws, which is
                // swallowed, and the second child stays the value.
                try
                {
                    Asn1Node lastNode = entry.GetNode(2);
                    criticalNode = valueNode;
                    valueNode = lastNode;
                }
                catch (System.Exception)
                {
                }
                ExtensionEntry extension = new ExtensionEntry();
                extension.IdentifierItem.DottedValue = oid;
                // Both the value and the criticality keep the child's EncodedBytes, not a
                // re-parsed form.
                extension.ValueItem.Content = valueNode.EncodedBytes;
                extension.CriticalityItem.IsPresent = criticalNode != null;
                if (criticalNode != null)
                {
                    extension.CriticalityItem.Content = criticalNode.EncodedBytes;
                }
                extensions.AddChild(extension);
                index++;
            }
        }
        return extensions;
    }

    public static HeaderList ConvertExtensions(ExtensionEntryList extensions)
    {
        HeaderList list = new HeaderList();
        for (int i = 0; i < extensions.CountChildren(); i++)
        {
            ExtensionEntry extension = (ExtensionEntry)extensions.GetChild(i);
            // An extension is critical only when the criticality item has content whose first byte
            // is nonzero. An absent flag gives false.
            list.Add(new CertificateExtension(extension.IdentifierItem.DottedValue, extension.ValueItem.Content, extension.CriticalityItem.HasContent() && extension.CriticalityItem.Content[0] != 0));
        }
        HeaderList result = list;
        return result;
    }

    /// <summary>
    /// Decodes a sequence of OIDs into a dotted-string list joined with ", ". Null or empty input
    /// returns "".
    /// </summary>
    public static string DecodeStringList(byte[] encoded)
    {
        if (encoded == null || encoded.Length == 0)
        {
            return "";
        }
        string text = "";
        ObjectIdentifierList list = new ObjectIdentifierList();
        list.Decode(encoded);
        for (int i = 0; i < list.CountChildren(); i++)
        {
            text = text + (text.Length > 0 ? ", " : "") + ((ObjectIdentifier)list.GetChild(i)).DottedValue;
        }
        string result = text;
        return result;
    }

    /// <summary>
    /// The reverse of DecodeStringList: each comma-separated entry is trimmed and set as a dotted
    /// OID, and the list is encoded as one sequence.
    /// </summary>
    public static byte[] EncodeStringList(string values)
    {
        ObjectIdentifierList list = new ObjectIdentifierList();
        string[] parts = StringHelper.Split(values, ",");
        for (int i = 0; i < parts.Length; i++)
        {
            string part = parts[i].Trim();
            ObjectIdentifier oid = new ObjectIdentifier();
            oid.DottedValue = part;
            list.AddChild(oid);
        }
        byte[] result = list.Encode();
        return result;
    }

    public static int GetKeyUsageBits(byte[] encoded)
    {
        if (encoded == null || encoded.Length == 0)
        {
            return 0;
        }
        BitString bits = new BitString();
        bits.Decode(encoded);
        int value = StringHelper.ToInt32(bits.Content, 0, bits.Content.Length);
        // Only the low 8 bits of the integer built from the BitString content are kept. Any higher
        // bits are dropped.
        int result = value & 255;
        return result;
    }

    /// <summary>
    /// ORs together the KeyUsageValues entry whose KeyUsageNames entry matches each trimmed,
    /// comma-separated name, ignoring case. The two arrays are paired by index. Unknown names are
    /// ignored, and repeated names have no extra effect.
    /// </summary>
    public static int ParseKeyUsage(string usage)
    {
        int flags = 0;
        string[] parts = StringHelper.Split(usage, ",");
        for (int i = 0; i < parts.Length; i++)
        {
            string part = parts[i].Trim();
            for (int k = 0; k < KeyUsageNames.Length; k++)
            {
                if (StringHelper.EqualsIgnoreCase(part, KeyUsageNames[k]))
                {
                    flags |= KeyUsageValues[k];
                }
            }
        }
        int result = flags;
        return result;
    }

    /// <summary>
    /// Walks KeyUsageValues in table order and names each value whose bits are all set. Any bits
    /// left over are written as an "Other Purposes" hex suffix.
    /// </summary>
    public static string FormatKeyUsage(int usage)
    {
        if (usage == 0)
        {
            return "";
        }
        string text = "";
        for (int i = 0; i < KeyUsageValues.Length; i++)
        {
            // A value is named only when every one of its bits is present in usage.
            if ((usage & KeyUsageValues[i]) == KeyUsageValues[i])
            {
                if (text.Length > 0)
                {
                    text += ", ";
                }
                text += KeyUsageNames[i];
            }
            // Each table value's bits are cleared whether or not it matched. A value that was only
            // partly set is therefore dropped silently and does not reach "Other Purposes".
            usage &= ~KeyUsageValues[i];
        }
        if (usage != 0)
        {
            if (text.Length > 0)
            {
                text += ", ";
            }
            // After the table pass, the bits still set belong to no table entry. They are printed
            // as hex through StringHelper.ToHex with a width argument of 4.
            text = text + "Other Purposes: " + StringHelper.ToHex(usage, 4);
        }
        string result = text;
        return result;
    }

    /// <summary>
    /// Returns the file contents, or CryptoSettingsBase.EmptyBytes when the file does not exist.
    /// Any failure while opening or reading is reported as CryptoException 305 with the file name.
    /// </summary>
    public static byte[] ReadFileBytes(string path)
    {
        FileEntry2 file = new FileEntry2(path);
        if (!file.Exists())
        {
            return CryptoSettingsBase.EmptyBytes;
        }
        ByteBuffer5 buffer = new ByteBuffer5();
        byte[] chunk = new byte[65536];
        int read = 0;
        FileInput input = null;
        try
        {
            input = new FileInput(file);
            // Reads in 64 KiB chunks and appends only the bytes actually read, so the last short
            // chunk adds no stale data.
            while ((read = input.Read(chunk)) > 0)
            {
                buffer.AppendRange(chunk, 0, read);
            }
            input.Close();
        }
        catch (System.Exception)
        {
            throw new CryptoException(305, "Could not read file (" + file.GetName() + ").");
        }
        finally
        {
            // If an exception skipped the Close inside the try, the stream is closed here. Errors
            // from this second Close are ignored.
            if (input != null)
            {
                try { input.Close(); } catch (System.Exception) { }
            }
        }
        return buffer.ToArray();
    }

    // Encrypt the specified byte[] using PKCS8
    public static byte[] EncryptPkcs8Key(string password, byte[] data)
    {
        // prepare
        int iterations = 2048;
        // Builds a PKCS#8 EncryptedPrivateKeyInfo from the inside out. The PBKDF2 parameters are
        // salt and iteration count, the cipher parameters are the cipher OID and IV, and PBES2
        // holds both, all followed by the ciphertext OCTET STRING. HMAC-SHA1 is passed to
        // EncryptPbes2 but is not written in the parameters, because it is PBKDF2's default PRF.
        // The values written here must match the ones used for encryption.
        string pbes2Oid = "1.2.840.113549.1.5.13";
        string pbkdf2Oid = "1.2.840.113549.1.5.12";
        string cipherOid = "1.2.840.113549.3.7";
        // A fresh random salt and IV are drawn on every call, so the same key and password give
        // different output each time. The 8-byte IV matches the DES-EDE3 block size.
        byte[] salt = CipherFactory.GetRandomBytes(8);
        byte[] iv = CipherFactory.GetRandomBytes(8);

        // begin
        Asn1Node node = new Asn1Node();
        node.WriteOctetString(salt); // Salt - Octet String
        node.WriteInteger(iterations); // Iteration Count - Integer
        node.MakeSequence(); // Constructed

        Asn1Node child = new Asn1Node();
        child.WriteOid(pbkdf2Oid); // PBKDF2 - String
        child.WriteNode(node); // Sequence
        child.MakeSequence(); // Constructed

        node = new Asn1Node();
        node.WriteNode(child); // Sequence
        child = new Asn1Node();
        child.WriteOid(cipherOid); // DES-EDE3-CBC - String
        child.WriteOctetString(iv); // IV - Octet String
        child.MakeSequence(); // Constructed

        node.WriteNode(child); // Sequence
        node.MakeSequence(); // Constructed

        child = new Asn1Node();
        child.WriteOid(pbes2Oid); // PBES2 - String
        child.WriteNode(node); // Sequence
        child.MakeSequence(); // Constructed

        node = new Asn1Node();
        node.WriteNode(child); // Sequence

        // The salt, iteration count and IV passed here are the same values written into the
        // parameters, which is what lets a reader derive the same key.
        byte[] encrypted = EncryptPbes2(data, password, "DES-EDE3-CBC", salt, "hmacsha1", iterations, iv);

        node.WriteOctetString(encrypted);
        node.MakeSequence();

        byte[] result = node.GetEncoded();
        return result;
    }


    /// <summary>
    /// Gets a SubjectPublicKeyInfo by a round trip. The store's public PEM is exported, the PEM
    /// armour is stripped and the DER is decoded. RSA and DSA parameters are first completed in
    /// place through ref, so the store itself is changed.
    /// </summary>
    public static NameValueElement DecodePublicKey(KeyMaterialStore store)
    {
        NameValueElement info = new NameValueElement();
        if (store.IsRsa())
        {
            CipherFactory.CompleteRsaParameters(ref store.RsaParams);
        }
        if (store.IsDsa())
        {
            CipherFactory.CompleteDsaParameters(ref store.DsaParams);
        }
        byte[] der = StringHelper.FromPem(StringHelper.GetBytes(ExportUnencryptedPkcs8(store)), "PUBLIC KEY");
        info.Decode(der);
        NameValueElement result = info;
        return result;
    }

    /// <summary>
    /// Re-wraps the structure as "PUBLIC KEY" PEM and hands it to ImportPemPrivateKey to load into
    /// the store.
    /// </summary>
    public static void ImportPublicKey(KeyMaterialStore store, NameValueElement info)
    {
        string pem = StringHelper.ToAsciiString(StringHelper.ToPem(info.Encode(), "PUBLIC KEY"));
        ImportPemPrivateKey(store, pem);
    }

    /// <summary>
    /// Each call fills a new store, so nothing carries over between calls. The resulting entry is
    /// given an empty name.
    /// </summary>
    public static StoreEntryBase ImportPrivateKeyFromPem(string pem)
    {
        KeyMaterialStore store = new KeyMaterialStore();
        ImportPemPrivateKeyData(store, pem);
        StoreEntryBase entry = ToAsymmetricAlgorithm(store, "");
        return entry;
    }

    public static StoreEntryBase ImportPublicKeyFromPem(string pem)
    {
        KeyMaterialStore store = new KeyMaterialStore();
        ImportPemPublicKey(store, pem);
        StoreEntryBase entry = ToAsymmetricAlgorithm(store, "");
        return entry;
    }

    /// <summary>
    /// Copies the store's parameters into an entry object chosen by KeyType. Null or empty
    /// parameters are skipped, so the corresponding properties are left as the new entry has them.
    /// A KeyType outside 1 to 4 returns null.
    /// </summary>
    public static StoreEntryBase ToAsymmetricAlgorithm(KeyMaterialStore store, string name)
    {
        StoreEntryBase entry = null;
        if (store.KeyType == 1)
        {
            RsaKeyData rsa = new RsaKeyData();
            if (store.RsaParams.Modulus != null && store.RsaParams.Modulus.Length > 0)
            {
                rsa.Modulus = new BigNumber(1, store.RsaParams.Modulus);
            }
            if (store.RsaParams.Exponent != null && store.RsaParams.Exponent.Length > 0)
            {
                rsa.PublicExponent = new BigNumber(1, store.RsaParams.Exponent);
            }
            if (store.RsaParams.D != null && store.RsaParams.D.Length > 0)
            {
                rsa.PrivateExponent = new BigNumber(1, store.RsaParams.D);
            }
            if (store.RsaParams.P != null && store.RsaParams.P.Length > 0)
            {
                rsa.Prime1 = new BigNumber(1, store.RsaParams.P);
            }
            if (store.RsaParams.Q != null && store.RsaParams.Q.Length > 0)
            {
                rsa.Prime2 = new BigNumber(1, store.RsaParams.Q);
            }
            if (store.RsaParams.DP != null && store.RsaParams.DP.Length > 0)
            {
                rsa.Exponent1 = new BigNumber(1, store.RsaParams.DP);
            }
            if (store.RsaParams.DQ != null && store.RsaParams.DQ.Length > 0)
            {
                rsa.Exponent2 = new BigNumber(1, store.RsaParams.DQ);
            }
            if (store.RsaParams.InverseQ != null && store.RsaParams.InverseQ.Length > 0)
            {
                rsa.Coefficient = new BigNumber(1, store.RsaParams.InverseQ);
            }
            rsa.Initialize(name);
            entry = rsa;
        }
        else if (store.KeyType == 3)
        {
            EcKeyData ec = new EcKeyData();
            // The EC point and curve id are copied only when both coordinates are present. Without
            // them, CurveId is not set from the store.
            if (store.EcParams.publicX != null && store.EcParams.publicY != null && store.EcParams.publicX.Length > 0 && store.EcParams.publicY.Length > 0)
            {
                ec.PointX = new BigNumber(1, store.EcParams.publicX);
                ec.PointY = new BigNumber(1, store.EcParams.publicY);
                ec.CurveId = store.EcParams.curveId;
            }
            if (store.EcParams.privateScalar != null && store.EcParams.privateScalar.Length > 0)
            {
                ec.PrivateScalar = new BigNumber(1, store.EcParams.privateScalar);
            }
            ec.Initialize(name);
            entry = ec;
        }
        else if (store.KeyType == 4)
        {
            // Edwards keys take their comment from the store's "comment" attribute. A missing
            // comment becomes an empty string.
            string comment = (string)ArrayCopier.GetValue((System.Collections.IDictionary)store.Attributes, "comment");
            entry = new EdDsaKeyData(store.EdParams.curveId, store.EdParams.edwardsPublicKey, store.EdParams.edwardsPrivateKey, comment == null ? "" : comment, name);
        }
        else if (store.KeyType == 2)
        {
            DsaKeyData dsa = new DsaKeyData();
            if (store.DsaParams.P != null && store.DsaParams.P.Length > 0)
            {
                dsa.Prime = new BigNumber(1, store.DsaParams.P);
            }
            if (store.DsaParams.Q != null && store.DsaParams.Q.Length > 0)
            {
                dsa.SubPrime = new BigNumber(1, store.DsaParams.Q);
            }
            if (store.DsaParams.G != null && store.DsaParams.G.Length > 0)
            {
                dsa.Generator = new BigNumber(1, store.DsaParams.G);
            }
            if (store.DsaParams.Y != null && store.DsaParams.Y.Length > 0)
            {
                dsa.PublicValue = new BigNumber(1, store.DsaParams.Y);
            }
            if (store.DsaParams.X != null && store.DsaParams.X.Length > 0)
            {
                dsa.PrivateValue = new BigNumber(1, store.DsaParams.X);
            }
            dsa.Initialize(name);
            entry = dsa;
        }
        StoreEntryBase result = entry;
        return result;
    }

    /// <summary>
    /// A store with key data gets the private export with an empty password. That skips encryption
    /// and returns plain "PRIVATE KEY" PEM. Other stores get the public export.
    /// </summary>
    public static string ExportPrivateKeyPem(KeyMaterialStore store)
    {
        string pem = store.HasKeyData() ? ExportEncryptedPkcs8(store, "") : ExportUnencryptedPkcs8(store);
        return pem;
    }

    /// <summary>
    /// The public-key form for every type. RSA and DSA use their public parameters, and EC and
    /// Edwards keys are exported with publicOnly set, so the output is always labelled "PUBLIC
    /// KEY".
    /// </summary>
    public static string ExportUnencryptedPkcs8(KeyMaterialStore store)
    {
        string pem;
        switch (store.KeyType)
        {
        case 1:
            pem = ExportRsaPem(store.ExportRsaPublicParameters());
            break;
        case 2:
            pem = ExportDsaPem(store.ExportDsaPublicParameters());
            break;
        case 3:
            pem = ExportEcPem(store.ExportEcdsaPublicParameters(), true);
            break;
        case 4:
            pem = ExportEdPem(store.ExportEdDsaPublicParameters(), true);
            break;
        default:
            throw new CryptoException(288, "Cannot export to PKCS8.");
        }
        return pem;
    }

    /// <summary>
    /// Exports the private form for the key type. Only a non-empty password encrypts it.
    /// </summary>
    public static string ExportEncryptedPkcs8(KeyMaterialStore store, string password)
    {
        string pem;
        switch (store.KeyType)
        {
        case 1:
            pem = ExportRsaPem(store.ExportRsaPrivateParameters());
            break;
        case 2:
            pem = ExportDsaPem(store.ExportDsaPrivateParameters());
            break;
        case 3:
            pem = ExportEcPem(store.ExportEcdsaPrivateParameters(), false);
            break;
        case 4:
            pem = ExportEdPem(store.ExportEdDsaPrivateParameters(), false);
            break;
        default:
            throw new CryptoException(288, "Cannot export to PKCS8.");
        }
        string result;
        // A null or empty password returns the unencrypted "PRIVATE KEY" PEM unchanged.
        if (StringHelper.IsNullOrEmpty(password))
        {
            result = pem;
        }
        else
        {
            // Encryption needs the raw DER, so the PEM armour is removed, PBES2 is applied, and
            // the result is re-armoured as "ENCRYPTED PRIVATE KEY".
            byte[] der = StringHelper.FromPem(StringHelper.GetBytes(pem), "PRIVATE KEY");
            byte[] encrypted = EncryptPkcs8Key(password, der);
            result = StringHelper.ToUtf8String(StringHelper.ToPem(encrypted, "ENCRYPTED PRIVATE KEY"));
        }
        return result;
    }

    /// <summary>
    /// Clears the store, then fills the parameter set that matches entry.Position, storing each
    /// non-null value as unsigned bytes. If Position is not 1 to 4, the store is left reset and
    /// empty.
    /// </summary>
    public static void LoadKeyAlgorithm(KeyMaterialStore store, StoreEntryBase entry)
    {
        store.Reset();
        if (entry.Position == 1)
        {
            RsaKeyData rsa = (RsaKeyData)entry;
            store.KeyType = 1;
            if (rsa.PublicExponent != null)
            {
                store.RsaParams.Exponent = rsa.PublicExponent.ToUnsignedBytes();
            }
            if (rsa.Modulus != null)
            {
                store.RsaParams.Modulus = rsa.Modulus.ToUnsignedBytes();
            }
            if (rsa.Prime1 != null)
            {
                store.RsaParams.P = rsa.Prime1.ToUnsignedBytes();
            }
            if (rsa.Prime2 != null)
            {
                store.RsaParams.Q = rsa.Prime2.ToUnsignedBytes();
            }
            if (rsa.Exponent1 != null)
            {
                store.RsaParams.DP = rsa.Exponent1.ToUnsignedBytes();
            }
            if (rsa.Exponent2 != null)
            {
                store.RsaParams.DQ = rsa.Exponent2.ToUnsignedBytes();
            }
            if (rsa.Coefficient != null)
            {
                store.RsaParams.InverseQ = rsa.Coefficient.ToUnsignedBytes();
            }
            if (rsa.PrivateExponent != null)
            {
                store.RsaParams.D = rsa.PrivateExponent.ToUnsignedBytes();
            }
        }
        else if (entry.Position == 2)
        {
            DsaKeyData dsa = (DsaKeyData)entry;
            store.KeyType = 2;
            if (dsa.Prime != null)
            {
                store.DsaParams.P = dsa.Prime.ToUnsignedBytes();
            }
            if (dsa.SubPrime != null)
            {
                store.DsaParams.Q = dsa.SubPrime.ToUnsignedBytes();
            }
            if (dsa.Generator != null)
            {
                store.DsaParams.G = dsa.Generator.ToUnsignedBytes();
            }
            if (dsa.PublicValue != null)
            {
                store.DsaParams.Y = dsa.PublicValue.ToUnsignedBytes();
            }
            if (dsa.PrivateValue != null)
            {
                store.DsaParams.X = dsa.PrivateValue.ToUnsignedBytes();
            }
        }
        else if (entry.Position == 3)
        {
            EcKeyData ec = (EcKeyData)entry;
            store.KeyType = ec.Position;
            // The curve id is set before the coordinates because KeyLengthBytes depends on it.
            // Each value is padded or trimmed to that length.
            store.EcParams.curveId = ec.CurveId;
            if (ec.PointX != null)
            {
                store.EcParams.publicX = EcKeyPair.PadOrTrim(ec.PointX.ToUnsignedBytes(), store.EcParams.KeyLengthBytes());
            }
            if (ec.PointY != null)
            {
                store.EcParams.publicY = EcKeyPair.PadOrTrim(ec.PointY.ToUnsignedBytes(), store.EcParams.KeyLengthBytes());
            }
            if (ec.PrivateScalar != null)
            {
                store.EcParams.privateScalar = EcKeyPair.PadOrTrim(ec.PrivateScalar.ToUnsignedBytes(), store.EcParams.KeyLengthBytes());
            }
        }
        else if (entry.Position == 4)
        {
            EdDsaKeyData ed = (EdDsaKeyData)entry;
            store.KeyType = ed.Position;
            store.EdParams.curveId = ed.AlgorithmId;
            // The public and private Edwards keys are copied only when the entry reports the
            // matching certificate or key data.
            if (ed.GetCertData() != null)
            {
                store.EdParams.edwardsPublicKey = ed.PublicKey;
            }
            if (ed.GetKeyData() != null)
            {
                store.EdParams.edwardsPrivateKey = ed.PrivateKey;
            }
        }
    }

    /// <summary>
    /// Loads a PuTTY PPK file into the store. It parses the fields, decrypts the private blob,
    /// checks the Private-MAC and then reads the key values from the public and private blobs in
    /// SSH wire order. The MAC check comes before any key parsing, so a tampered file or a wrong
    /// password fails early with CryptoException 280.
    /// </summary>
    public static void ImportPuttyPrivateKey(KeyMaterialStore store, string content, string password)
    {
        PpkDocument document = SecondaryStore.Parse(content);
        if (!document.HasKnownEncoding())
        {
            throw new CryptoException(271, "Cannot open certificate store: PPK encoding method is unknown.");
        }
        string encryption = document.GetField(7);
        string publicLines = document.GetField(10);
        string privateLines = document.GetField(12);
        // Both blobs are base64 text split across lines. The private blob is decrypted with the
        // password and the declared encryption before the MAC is computed over it.
        PacketBuffer privateBuffer = new PacketBuffer(DecryptPpkPrivateBlob(DecodeBase64(StringHelper.NormalizeLines(privateLines)), password, encryption));
        PacketBuffer publicBuffer = new PacketBuffer(DecodeBase64(StringHelper.NormalizeLines(publicLines)));
        // Private-MAC: HMAC-SHA1 keyed by SHA1 of the label and, when encrypted, the password; a version 1 file covers only the private blob.
        PacketBuffer macData = new PacketBuffer();
        macData.WriteBytesWithLength(StringHelper.ToAsciiBytes(document.GetField(2)));
        macData.WriteBytesWithLength(StringHelper.ToAsciiBytes(encryption));
        macData.WriteBytesWithLength(StringHelper.ToAsciiBytes(document.GetField(8).TrimEnd('\r')));
        macData.WriteBytesWithLength(publicBuffer.ToArray());
        macData.WriteBytesWithLength(privateBuffer.ToArray());
        byte[] macKey = new System.Security.Cryptography.SHA1Managed().ComputeHash(StringHelper.ToAsciiBytes("putty-private-key-file-mac-key" + (StringHelper.EqualsIgnoreCase(encryption, "none") ? "" : password)));
        // A file whose field 1 is "1" is MACed over the decrypted private blob alone. Any other
        // value uses the length-prefixed field list built above.
        byte[] mac = new System.Security.Cryptography.HMACSHA1(macKey).ComputeHash(document.GetField(1) == "1" ? privateBuffer.ToArray() : macData.ToArray());
        // The MAC is turned into hex without dashes and compared ignoring case with the stored
        // value. A wrong password also fails here, because both the MAC key and the decrypted blob
        // depend on it.
        if (!StringHelper.EqualsIgnoreCase(System.BitConverter.ToString(mac).Replace("-", ""), document.GetField(13)))
        {
            throw new CryptoException(280, ExportErrorMessage);
        }
        string algorithm = "";
        try
        {
            // The public blob starts with the algorithm name, and that name decides how the rest
            // of both blobs is read.
            algorithm = publicBuffer.ReadString();
        }
        catch (CryptoException ex)
        {
            string message = "Cannot open certificate store: Unknown key structure. Please verify that the PEM data is correctly encoded.";
            throw new CryptoException(ex, 271, message);
        }
        if (StringHelper.EqualsIgnoreCase(algorithm, "ssh-rsa"))
        {
            store.KeyType = 1;
            try
            {
                store.RsaParams.Exponent = publicBuffer.ReadLengthPrefixedBytes();
                store.RsaParams.Modulus = publicBuffer.ReadLengthPrefixedBytes();
                // After the name, the public blob holds e and then n. The private blob holds d, p,
                // q and the CRT coefficient, in that order.
                store.RsaParams.D = privateBuffer.ReadLengthPrefixedBytes();
                store.RsaParams.P = privateBuffer.ReadLengthPrefixedBytes();
                store.RsaParams.Q = privateBuffer.ReadLengthPrefixedBytes();
                store.RsaParams.InverseQ = privateBuffer.ReadLengthPrefixedBytes();
            }
            catch (System.Exception)
            {
                throw new CryptoException(280, ExportErrorMessage);
            }
        }
        else if (StringHelper.EqualsIgnoreCase(algorithm, "ssh-dss"))
        {
            store.KeyType = 2;
            try
            {
                store.DsaParams.P = publicBuffer.ReadLengthPrefixedBytes();
                store.DsaParams.Q = publicBuffer.ReadLengthPrefixedBytes();
                store.DsaParams.G = publicBuffer.ReadLengthPrefixedBytes();
                store.DsaParams.Y = publicBuffer.ReadLengthPrefixedBytes();
                store.DsaParams.X = privateBuffer.ReadLengthPrefixedBytes();
            }
            catch (System.Exception)
            {
                throw new CryptoException(280, ExportErrorMessage);
            }
        }
        else if (StringHelper.EqualsIgnoreCase(algorithm, "ssh-ed25519") || StringHelper.EqualsIgnoreCase(algorithm, "ssh-ed448"))
        {
            store.KeyType = 4;
            byte[] privateKey, publicKey;
            try
            {
                privateKey = privateBuffer.ReadLengthPrefixedBytes();
                publicKey = publicBuffer.ReadLengthPrefixedBytes();
            }
            catch (System.Exception)
            {
                throw new CryptoException(280, ExportErrorMessage);
            }
            // The Edwards curve id is 3 for "ssh-ed25519" and 4 for "ssh-ed448".
            store.EdParams.curveId = StringHelper.EqualsIgnoreCase(algorithm, "ssh-ed25519") ? 3 : 4;
            store.EdParams.edwardsPublicKey = publicKey;
            store.EdParams.edwardsPrivateKey = privateKey;
        }
        else if (StringHelper.EqualsIgnoreCase(algorithm, "ecdsa-sha2-nistp256") || StringHelper.EqualsIgnoreCase(algorithm, "ecdsa-sha2-nistp384") || StringHelper.EqualsIgnoreCase(algorithm, "ecdsa-sha2-nistp521"))
        {
            store.KeyType = 3;
            try
            {
                // The ECDSA public blob repeats the curve name, then holds the point. The point is
                // split into coordinates by ImportPoint, and the private blob holds only the
                // scalar.
                store.EcParams.curveId = EcKeyData.GetCurveIdFromName(publicBuffer.ReadString());
                store.EcParams.ImportPoint(publicBuffer.ReadLengthPrefixedBytes());
                store.EcParams.privateScalar = privateBuffer.ReadLengthPrefixedBytes();
            }
            catch (System.Exception)
            {
                throw new CryptoException(280, ExportErrorMessage);
            }
        }
        else
        {
            // Any other algorithm name is rejected with CryptoException 271, and no key type is
            // set.
            throw new CryptoException(271, "Cannot open certificate store: Unrecognized SSH public key algorithm.");
        }
    }
}
