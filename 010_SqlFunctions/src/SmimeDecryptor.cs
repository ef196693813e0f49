/*
 * Decrypts CMS enveloped data that is streamed in through Write. On the first Write, Decipher
 * picks the recipient info that matches the configured subject key id, RecipientCert, or one of
 * the certificates in m_certs. It then decrypts that recipient's encrypted key with the
 * certificate's private key and builds a PKCS7-padded ICryptoTransform for the content algorithm.
 * Later writes stage ciphertext in a 64 KB buffer, and DecryptBlocks transforms it while holding
 * back a trailing block in chainIv, passing the plaintext to parentOut.ProcessIncoming. decomp
 * must already hold EnvelopedData when the first Write arrives.
 */
using System;

namespace SqlFunctions
{
    /// <summary>
    /// A class to decipher SMIME encrypted and enveloped data.
    /// </summary>
    internal sealed class SmimeDecryptor : IByteWriter
    {
        /// <summary>
        /// Candidate certificates; entries are cast to ChainCertEntry, and the private key is
        /// loaded from the entry chosen by the matching code.
        /// </summary>
        HeaderList m_certs;
        IBlockCipher parentOut = null;

        CmsDecoder decomp = null;

        System.Security.Cryptography.ICryptoTransform decryptor = null;
        /// <summary>
        /// Passed to MatchIssuer, where a non-null ArrayCopier.h result replaces an attribute OID
        /// in the issuer text it builds.
        /// </summary>
        protected internal System.Collections.Hashtable CertificateMap = null;

        int ivLength = 0;
        /// <summary>
        /// Ciphertext held back by DecryptBlocks between calls; ivLength is how many of its bytes
        /// are valid, and it starts at 0, so the first call carries nothing.
        /// </summary>
        byte[] chainIv = null;

        int tmpBufLength = 0;
        byte[] tmpBufArray = new byte[1 << 16];

        string keyEncryptionName = "";
        string recipientCert = "";
        string subjKeyId = "";
        string contentAlgorithm = "";

        /// <summary>
        /// fallBackToRc2 lets a failed non-OAEP key decryption go on with a substitute key,
        /// fallbackTripped records that this happened, and rsaOaep makes a non-OAEP recipient an
        /// error.
        /// </summary>
        bool fallBackToRc2 = false;
        bool fallbackTripped = false;
        bool rsaOaep = false;

        ByteBuffer5 m_bufBits = new ByteBuffer5();
        int secretKeyBits = 0;

        IChunkSink listener = null;
        IChunkWriter logWriter = null;

        public void Write(byte[] b, int off, int len)
        {
            // The decryptor is built lazily on the first write; if Decipher throws, decryptor
            // stays null and the next Write tries again.
            if (!(decryptor != null))
            {
                Decipher();
            }

            // Batching works like a threshold: below 64 KB the bytes are appended, otherwise the
            // buffered and new bytes are joined and decrypted together.
            if (tmpBufLength + len >= tmpBufArray.Length)
            {
                byte[] allData = new byte[tmpBufLength + len];
                HelperUtilities.CopyIfNonEmpty(tmpBufArray, 0, allData, 0, tmpBufLength);
                HelperUtilities.CopyIfNonEmpty(b, off, allData, tmpBufLength, len);
                DecryptBlocks(allData, 0, allData.Length);
                tmpBufLength = 0;
            }
            else
            {
                HelperUtilities.CopyIfNonEmpty(b, off, tmpBufArray, tmpBufLength, len);
                tmpBufLength += len;
            }


        }

        private static bool MatchIssuer(string issuer, ConstructedOctetString iss, System.Collections.Hashtable names, string[] issuerSN)
        {
            bool matched = false;
            // An RDN counts as matched only when each of its attribute values appears as a
            // substring of issuer; the result is true if any RDN matches, and an RDN with no
            // attributes never matches.
            HeaderList rdns = iss.chunked.a.B;
            for (int k = 0; k < rdns.F(); k++)
            {
                NameSequence rdn = (NameSequence)rdns.K(k);
                HeaderList attrs = rdn.B;
                bool allFound = attrs.F() > 0;
                for (int z = 0; z < attrs.F(); z++)
                {
                    NameAttribute attr = (NameAttribute)attrs.K(z);
                    string oid = attr.identifier.b;
                    string value = "";
                    // Values with tag 30 are decoded as UTF-16BE; tag 12 and all other tags go
                    // through different StringHelper conversions.
                    if (attr.h.F == 30)
                    {
                        value = StringHelper.Cw(attr.h.b, "UTF-16BE");
                    }
                    else if (attr.h.F == 12)
                    {
                        value = StringHelper.ty(attr.h.b);
                    }
                    else
                    {
                        value = StringHelper.tS(attr.h.b);
                    }

                    if (issuer.IndexOf(value) == -1)
                    {
                        allFound = false;
                    }

                    if (ArrayCopier.h(names, oid) != null)
                    {
                        oid = (string)ArrayCopier.h(names, oid);
                    }

                    // Each "name=value" pair is put in front of the text already there, so
                    // attributes CN=A and then O=B produce "O=B, CN=A".
                    issuerSN[0] = oid + "=" + value + (issuerSN[0].Length > 0 ? ", " + issuerSN[0] : issuerSN[0]);
                }
                matched = matched || allFound;
            }
            return matched;
        }

        /// <summary>
        /// Initializes decryptor for the given encryption inputs.
        /// </summary>
        private void Decipher()
        {
            // Picks the recipient info and builds the content decryptor; any failure is rethrown
            // as SmimeException 192, with the original code added when it was a CryptoException.
            Log(logWriter, 1, "DECRYPT", "Initializing decryptor");
            string issuer = "";
            byte[] serial_bytes = null;
            byte[] subjKeyIdBytes = null;

            try
            {
                //certificate has been specified
                if (this.subjKeyId != null && this.subjKeyId.Length > 0)
                {
                    ChainCertEntry wildcard = new ChainCertEntry(7, this.subjKeyId, "", "*");
                    issuer = wildcard.Oy();
                    serial_bytes = StringHelper.tW(wildcard.OG());

                    subjKeyIdBytes = wildcard.wr();
                }
                else if (recipientCert != null && recipientCert.Length > 0) //use specific cert
                {
                    ChainCertEntry wildcard = new ChainCertEntry(6, recipientCert, "", "*");

                    issuer = wildcard.Oy();
                    serial_bytes = StringHelper.tW(wildcard.OG());
                    subjKeyIdBytes = wildcard.wr();
                }
                else //no default cert specified
                {
                    // Fails with 201 only if StringHelper.nn holds for every certificate's OG()
                    // value and every wr() is null or empty; an empty m_certs leaves both flags
                    // true and fails.
                    bool allIssuerFail = true, allSubjKeyFail = true;
                    for (int x = 0; x < m_certs.F(); x++)
                    {
                        ChainCertEntry tmp = (ChainCertEntry)m_certs.K(x);
                        if (allIssuerFail)
                        {
                            allIssuerFail = StringHelper.nn(tmp.OG());
                        }

                        if (allSubjKeyFail)
                        {
                            allSubjKeyFail = (tmp.wr() == null || tmp.wr().Length == 0);
                        }
                    }

                    if (allIssuerFail && allSubjKeyFail)
                    {
                        throw new CryptoException(201, "No recipient info " + "could be matched with this certificate.  " +
                                "Please select another certificate or set the RecipientCert configuration.");
                    }
                }

                //Ensure that we are trying to decrypt encrypted-data.
                if (!(decomp.o.f is EnvelopedData))
                {
                    throw new CryptoException(193, "Data is not encrypted data!");
                }

                EnvelopedData envData = (EnvelopedData)decomp.o.f;

                LogRecipientInfos(logWriter, envData, "DECRYPT");

                //First, check the sepecified algorithm.
                if (!envData.T.E.b.Equals("1.2.840.113549.1.7.1"))
                {
                    throw new CryptoException(193, "Unrecognized encrypted content type.");
                }

                contentAlgorithm = envData.T.g.q.b;

                if (!(contentAlgorithm.Equals("1.2.840.113549.3.7") || contentAlgorithm.Equals("1.2.840.113549.3.2") ||
                    contentAlgorithm.Equals("1.2.840.113549.3.4") || contentAlgorithm.Equals("1.3.14.3.2.7") ||
                    contentAlgorithm.Equals("2.16.840.1.101.3.4.1.2") || contentAlgorithm.Equals("2.16.840.1.101.3.4.1.22") ||
                    contentAlgorithm.Equals("2.16.840.1.101.3.4.1.42")))
                {
                    throw new CryptoException(194, "Unrecognized encryption algorithm.");
                }

                AsnElement sp3 = envData.T.g.G;

                byte[] initV = null;
                int rc2_vLen = 0;

                // For 3DES, DES and AES the algorithm parameter octets are the IV; for RC2 they
                // are parsed to get the IV; RC4 leaves initV null.
                if (contentAlgorithm.Equals("1.2.840.113549.3.7") || contentAlgorithm.Equals("1.3.14.3.2.7") ||
                    contentAlgorithm.StartsWith("2.16.840.1.101.3.4.1"))
                {
                    initV = sp3.b;
                }
                else if (contentAlgorithm.Equals("1.2.840.113549.3.2"))
                {
                    byte[] byt = sp3.r();

                    Rc2Parameters rc2 = new Rc2Parameters();
                    rc2.y(byt);

                    initV = rc2.parameters.b;
                    rc2_vLen = rc2.GetEffectiveKeyBits();
                }

                // AES needs a 16-byte IV and the other block ciphers need 8; RC4 skips both
                // checks, so its null initV is never read here.
                if (contentAlgorithm.StartsWith("2.16.840.1.101.3.4.1") && initV.Length != 16)
                {
                    throw new CryptoException(192, "Length of initialization vector must be 16.");
                }

                if (!contentAlgorithm.Equals("1.2.840.113549.3.4")
                    && !contentAlgorithm.StartsWith("2.16.840.1.101.3.4.1")
                        && initV.Length != 8)
                {
                    throw new CryptoException(192, "Length of initialization vector must be 8.");
                }

                //check for recipient info
                if (envData.v.CountChildren() == 0)
                {
                    throw new CryptoException(192, "No RecipientInfos specified!");
                }

                RecipientInfo matchedRi = null;
                int matchedIdx = -1;
                int matchedCertIdx = -1;
                string infoStuff = "";

                //Look through all recipient infos.
                for (int i = 0; i < envData.v.CountChildren(); i++)
                {
                    RecipientInfo ri = (RecipientInfo)envData.v.GetChild(i);

                    byte[] serial = ri.X.definite.b;

                    byte[] riSubjId = ri.j.b;
                    // The serial is normalized through BigNumber before comparison, so the same
                    // number compares equal whether or not it is encoded with a leading zero byte.
                    byte[] sp1 = new BigNumber(1, serial).T();

                    string rid1 = StringHelper.tJ(sp1).ToUpper();
                    string[] issuerOut = new string[] { "" };

                    bool issuerAndSerialMatched = false, subjectKeyMatched = false;
                    bool issuerAndSerial = false, subjectKey = false;
                    // Matching order for each recipient: serial equal to serial_bytes (issuer then
                    // checked by MatchIssuer), else subject key id equal to subjKeyIdBytes, else a
                    // search of m_certs that also updates issuer and serial_bytes for the logs.
                    if (serial_bytes != null && CertificateInputParser.ByteArraysEqual(sp1, serial_bytes))
                    {
                        issuerAndSerial = true;
                        issuerAndSerialMatched = MatchIssuer(issuer, ((RecipientInfo)envData.v.GetChild(i)).X, this.CertificateMap, issuerOut);
                        matchedIdx = i;
                        // For configured-certificate matches, the key is later loaded from the
                        // last entry of m_certs.
                        matchedCertIdx = m_certs.F() - 1;
                    }
                    else if (subjKeyIdBytes != null && subjKeyIdBytes.Length > 0 && BytesEqual(riSubjId, subjKeyIdBytes))
                    {
                        subjectKey = subjectKeyMatched = true;
                        matchedIdx = i;
                        matchedCertIdx = m_certs.F() - 1;
                    }
                    else
                    {
                        int foundCertIdx = CertsContains(((RecipientInfo)envData.v.GetChild(i)).X, riSubjId, m_certs, issuerOut);
                        //foundCertIdx means the recipientInfo was matched with one of the supplied certificates
                        if (foundCertIdx >= 0)
                        {
                            matchedCertIdx = foundCertIdx;
                            subjectKey = subjectKeyMatched = true;
                            matchedIdx = i;
                            issuer = ((ChainCertEntry)m_certs.K(matchedCertIdx)).Oy();
                            serial_bytes = StringHelper.tW(((ChainCertEntry)m_certs.K(matchedCertIdx)).OG());
                        }
                    }

                    // Details are raised for every recipient examined, matched or not.
                    if (listener != null)
                    {
                        listener.RaiseDetails(issuerOut[0], rid1, StringHelper.tJ(riSubjId).ToUpper(), contentAlgorithm);
                    }

                    //last check on subjKeyId
                    if (!subjectKeyMatched && !issuerAndSerial && !subjectKey)
                    {
                        int lastCertIdx = CertsContains(((RecipientInfo)envData.v.GetChild(i)).X, riSubjId, m_certs, issuerOut);
                        //lastCertIdx means the recipientInfo was matched with one of the supplied certificates
                        if (lastCertIdx >= 0)
                        {
                            matchedCertIdx = lastCertIdx;
                            subjectKey = subjectKeyMatched = true;
                            matchedIdx = i;
                            issuer = ((ChainCertEntry)m_certs.K(matchedCertIdx)).Oy();
                            serial_bytes = StringHelper.tW(((ChainCertEntry)m_certs.K(matchedCertIdx)).OG());
                        }
                    }

                    if (StringHelper.nn(issuerOut[0]))
                    {
                        issuerAndSerialMatched = MatchIssuer(issuer, ((RecipientInfo)envData.v.GetChild(i)).X, this.CertificateMap, issuerOut);
                    }

                    // A serial match also needs the issuer to match, while a subject key match is
                    // enough alone; the first full match ends the loop.
                    if (((issuerAndSerial && issuerAndSerialMatched) || subjectKey && subjectKeyMatched))
                    {
                        matchedRi = (RecipientInfo)envData.v.GetChild(i);
                        break;
                    }

                    // Recipients that did not fully match are added to the text the error event
                    // reports.
                    infoStuff += "\r\nRecipient SerialNumber: " + rid1 + ";  ";
                    infoStuff += "Recipient Issuer: " + issuerOut[0];
                }

                // If some recipient matched only by serial, the last index recorded is still used.
                if (matchedRi == null && matchedIdx != -1)
                    matchedRi = (RecipientInfo)envData.v.GetChild(matchedIdx);

                if (matchedRi == null)
                {
                    string decodeError = "This certificate cannot be used to decrypt this message. The message can be decrypted with one of the following certificates:" +
                        infoStuff;
                    // The full list of usable certificates goes to the status event; the thrown
                    // message only points to it.
                    if (listener != null)
                        listener.RaiseStatus(201, decodeError);

                    throw new CryptoException(201, "This certificate cannot be used to decrypt this message. Check the error event for more detailed information.");
                }

                Log(logWriter, 1, "DECRYPT", "RecipientInfo " + matchedIdx + " Matched");
                Log(logWriter, 1, "DECRYPT", "Matched Issuer      : " + CertificateInputParser.Ox(issuer));
                Log(logWriter, 1, "DECRYPT", "Matched SerialNumber: " + StringHelper.tJ(serial_bytes));
                Log(logWriter, 1, "DECRYPT", "Encryption algorithm: " + contentAlgorithm + " (" + CertificateInputParser.Ol(contentAlgorithm) + ")");
                Log(logWriter, 3, "DECRYPT", "EncryptedKey        : (" + matchedRi.g.b.Length + " bytes) " + StringHelper.tJ(matchedRi.g.b));

                byte[] encKey = matchedRi.g.b;

                ChainCertEntry wildc = (ChainCertEntry)m_certs.K(matchedCertIdx);

                byte[] bytes = null;

                this.keyEncryptionName = OidResolver.ResolveEncryptionName(matchedRi.J.q.b);

                bool cryptoStuff = false;

                // Two key-encryption OIDs are accepted; the second sets cryptoStuff, which makes
                // the code read OAEP parameters and is passed to CipherFactory.t, and any other
                // OID fails with 194.
                if (matchedRi.J.q.b.Equals("1.2.840.113549.1.1.1"))
                {
                    cryptoStuff = false;
                }
                else if (matchedRi.J.q.b.Equals("1.2.840.113549.1.1.7"))
                {
                    cryptoStuff = true;
                }
                else
                {
                    throw new CryptoException(194, "Unrecognized secret key encryption algorithm (OID: " + matchedRi.J.q.b + "). Please use RSA.");
                }

                object privkey = null;

                // Which of the two private-key loaders is used depends on wildc.OS() being 3.
                if (wildc.OS() == 3)
                {
                    privkey = CertificateInputParser.p(wildc);
                }
                else
                {
                    privkey = CertificateInputParser.M(wildc);
                }

                byte[] oaepParams = null;

                string hashAlg = null, encParam = null;

                if (cryptoStuff == true)
                {
                    // The hash and parameter-hash names are resolved only when present, and
                    // oaepParams is set only when its bytes are present and non-empty.
                    OaepParams sp4 = (OaepParams)matchedRi.J.G;
                    if (sp4 != null)
                    {
                        if (sp4.W != null)
                        {
                            hashAlg = OidResolver.ResolveHashName(sp4.W.q.b);
                        }

                        if (sp4.H != null)
                        {
                            encParam = OidResolver.ResolveHashName(sp4.H.C.q.b);
                        }

                        if (sp4.x != null && sp4.x.G != null && sp4.x.G.b != null && sp4.x.G.b.Length > 0)
                        {
                            oaepParams = sp4.x.G.b;
                        }
                    }
                }
                else if (rsaOaep == true)
                {
                    throw new CryptoException(192, "S/MIME message was not encrypted with RSAES-OAEP.");
                }

                try
                {
                    bytes = CipherFactory.t(privkey, encKey, cryptoStuff, oaepParams, hashAlg, encParam);
                    // For example, a 24-byte content key gives 192 bits.
                    secretKeyBits = bytes.Length * 8;

                    Log(logWriter, 3, "DECRYPT", "Decrypted secret key: (" + bytes.Length + " bytes)");
                }
                catch (Exception outt)
                {
                    // Only for non-OAEP recipients with fallBackToRc2 set: an array of
                    // ResolveKeySize bits (for example 128 bits, 16 bytes) is passed to
                    // CipherFactory.qR and used as the key; a negative size rethrows the original
                    // error.
                    if (cryptoStuff == false && fallBackToRc2)
                    {
                        int countBits = OidResolver.ResolveKeySize(contentAlgorithm);
                        if (countBits < 0)
                            throw outt;

                        bytes = new byte[countBits / 8];

                        CipherFactory.qR(bytes);

                        fallbackTripped = true;
                    }
                    else
                    {
                        throw outt;
                    }
                }

                //THIS IS BEGINNING OF CONTENT DECRYPTION PORTION
                System.Security.Cryptography.SymmetricAlgorithm symKey = null;

                if (contentAlgorithm.Equals("1.2.840.113549.3.7")) //"3des"
                {
                    symKey = CipherFactory.p("3des");
                }
                else if (contentAlgorithm.Equals("1.2.840.113549.3.2")) //"rc2"
                {
                    symKey = CipherFactory.p("rc2");
                }
                else if (contentAlgorithm.Equals("1.3.14.3.2.7")) //des
                {
                    symKey = CipherFactory.p("des");
                }
                else if (contentAlgorithm.Equals("1.2.840.113549.3.4")) //rc4
                {
                    symKey = CipherFactory.p("rc4");
                }
                else if (contentAlgorithm.StartsWith("2.16.840.1.101.3.4.1"))//"aes"
                {
                    symKey = CipherFactory.p("aes");
                }

                // CipherFactory.M receives PKCS7 padding before the decryptor is created from the
                // key and IV.
                CipherFactory.M(symKey, System.Security.Cryptography.PaddingMode.PKCS7);
                decryptor = symKey.CreateDecryptor(bytes, initV);

                // chainIv is sized to one input block, the most DecryptBlocks ever holds back.
                chainIv = new byte[decryptor.InputBlockSize];
            }
            catch (Exception ex)
            {
                string message = "Unable to decrypt message: " + CryptoException.W(ex);
                if (ex is CryptoException)
                {
                    message = message + " (Code " + ((CryptoException)ex).o() + ")";
                }
                throw new SmimeException(192, message);
            }
        }

        private int CertsContains(ConstructedOctetString iss, byte[] skey, HeaderList certs, string[] issuerSN)
        {
            int idx = -1;
            // Returns the index of the first certificate that matches by serial and issuer or by
            // subject key id, and -1 for a null or empty list or when nothing matches.
            if (certs == null || certs.F() == 0)
            {
                return -1;
            }

            byte[] serial = new BigNumber(1, iss.definite.b).T();

            for (int i = 0; i < certs.F(); i++)
            {
                ChainCertEntry wildcard = (ChainCertEntry)certs.K(i);
                string hexSer = wildcard.OG();
                // Odd-length hex gets a leading zero before conversion, so "ABC" becomes "0ABC".
                hexSer = ((hexSer.Length % 2) == 1) ? ("0" + hexSer) : hexSer;

                if (!StringHelper.nn(hexSer))
                {
                    byte[] wildSerial = StringHelper.tW(hexSer);

                    if (CertificateInputParser.ByteArraysEqual(serial, wildSerial) && MatchIssuer(wildcard.Oy(), iss, this.CertificateMap, issuerSN))
                    {
                        idx = i;
                        break;
                    }
                }

                byte[] subj = wildcard.wr();
                if (subj != null && subj.Length > 0)
                {
                    if (BytesEqual(skey, subj))
                    {
                        idx = i;
                        break;
                    }
                }
            }

            return idx;
        }//close CertsContains

        public static void LogRecipientInfos(IChunkWriter listener, EnvelopedData m_encData, string processPhase)
        {
            // Returns at once unless the writer's level is at least 2 and W() is true; the
            // encrypted key is written only at level 3.
            if (listener == null || listener.x() < 2 || !listener.W())
                return;

            Log(listener, 2, processPhase, "RecipientInfo count: " + m_encData.v.CountChildren());

            for (int i = 0; i < m_encData.v.CountChildren(); i++)
            {
                RecipientInfo ri1 = (RecipientInfo)m_encData.v.GetChild(i);
                Log(listener, 2, processPhase, "-----BEGIN RecipientInfo " + i + "-----");
                Log(listener, 2, processPhase, "CMSVersion      : " + ri1.P.b);

                // A recipient with a subject key id logs only that id; otherwise its issuer and
                // serial are logged.
                if (ri1.j.b.Length > 0)
                {
                    Log(listener, 2, processPhase, "SubjectKeyIdentifier   : " + StringHelper.tJ(ri1.j.b));
                }
                else
                {
                    Log(listener, 2, processPhase, "Issuer          : " + CertificateInputParser.y(ri1.X.chunked.a));
                    Log(listener, 2, processPhase, "SerialNumber    : " + StringHelper.tJ(ri1.X.definite.b));
                }

                Log(listener, 2, processPhase, "KeyEncryptionAlg: " + ri1.J.q.b + " (" + CertificateInputParser.Ol(ri1.J.q.b) + ")");
                Log(listener, 3, processPhase, "EncryptedKey    : (" + ri1.g.b.Length + " bytes) " + StringHelper.tJ(ri1.g.b));

                Log(listener, 2, processPhase, "-----END RecipientInfo " + i + "-----");
            }

            Log(listener, 2, processPhase, "ContentEncryptionAlg: " + m_encData.T.g.q.b + " (" + CertificateInputParser.Ol(m_encData.T.g.q.b) + ") ");
        }

        private void DecryptBlocks(byte[] b, int off, int len)
        {
            m_bufBits.e();
            m_bufBits.C(chainIv, 0, ivLength);
            m_bufBits.C(b, off, off + len);

            // Holds back the remainder modulo the block size, or a full block when the data is
            // aligned, so the final padded block is never transformed here. With 16-byte blocks,
            // J() giving 56 holds 8 and transforms 48, and J() giving 64 holds 16 and transforms
            // 48.
            ivLength = (m_bufBits.J() % decryptor.InputBlockSize);
            ivLength = ivLength > 0 ? ivLength : decryptor.InputBlockSize;

            int processed = m_bufBits.J() - ivLength;

            HelperUtilities.CopyIfNonEmpty(m_bufBits.K(), processed, chainIv, 0, ivLength);

            byte[] dump = new byte[processed];

            int amtRead = 0;

            try
            {
                amtRead = decryptor.TransformBlock(m_bufBits.K(), 0, processed, dump, 0);
            }
            catch (Exception nRa)
            {
                // Transform errors are rethrown as SmimeException 220.
                throw new SmimeException(220, "Unknown crypto error: " + CryptoException.W(nRa));
            }

            // Each batch goes to the parent with last set to false.
            parentOut.ProcessIncoming(dump, 0, amtRead, false);
        }

        public static bool BytesEqual(byte[] a, byte[] b)
        {
            // Two nulls count as equal, one null as unequal; otherwise lengths and then every byte
            // are compared.
            if (a == null && b == null)
            {
                return true;
            }

            if (a == null || b == null)
            {
                return false;
            }

            if (a.Length != b.Length)
            {
                return false;
            }


            for (int i = 0; i < a.Length; i++)
            {
                if (a[i] != b[i])
                {
                    return false;
                }

            }

            return true;
        }

        //Check to see if the log is on
        private static void Log(IChunkWriter listener, int verbosity, string phase, string msgOut)
        {
            // A message is written only when the writer exists, its level x() is at least the
            // given verbosity, and W() is true.
            if (listener != null && listener.x() >= verbosity && listener.W())
                listener.q(verbosity, msgOut, phase);
        }
    }
}
