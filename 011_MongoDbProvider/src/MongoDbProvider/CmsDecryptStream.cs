/*
 * Decrypts CMS enveloped content that arrives in chunks. The first DecryptChunk call runs
 * InitializeDecryptor. It checks that message holds enveloped data with an accepted content
 * algorithm and IV. It then picks a RecipientInfo that matches either the configured recipient
 * certificate or an entry of certificates, unwraps the content key with OAEP or without it, and
 * builds decryptor. Later chunks gather in a 4096-byte buffer until they would fill it, then go
 * through TransformAndWrite. That method keeps the last partial or whole block back in
 * pendingBlock and writes the rest to output. Every setup failure surfaces as CryptoException2
 * with code 192.
 */
using System;
using System.Net.Cache;
using System.Collections;
using System.Security.Cryptography;

namespace MongoDbProvider
{
    /// <summary>
    /// Decrypts CMS enveloped data using the configured recipient certificates.
    /// </summary>
    internal sealed class CmsDecryptStream : DecryptorBase
    {
        /// <summary>
        /// Candidate certificates, searched when the configured certificate does not match. When
        /// the configured certificate matches by serial or key id, the entry at the highest index
        /// is the one whose private key is used.
        /// </summary>
        private CertificateList certificates;
        private IDecompressOutput output;
        private Pkcs7SignedData message;

        /// <summary>
        /// Stays null until the first DecryptChunk call succeeds in setup; a non-null value is what
        /// stops InitializeDecryptor from running again.
        /// </summary>
        private ICryptoTransform decryptor;

        /// <summary>
        /// Optional map from distinguished-name attribute names to the names written into issuer
        /// text; attributes without an entry keep their own name.
        /// </summary>
        protected internal Hashtable CertificateAliases = null;
        /// <summary>
        /// pendingCount bytes of pendingBlock are ciphertext held back from the previous
        /// TransformAndWrite; pendingBlock is sized to one decryptor input block during setup.
        /// </summary>
        private int pendingCount = 0;
        private byte[] pendingBlock = null;
        /// <summary>
        /// Small chunks collect here until adding the next one would reach buffer.Length.
        /// </summary>
        private int bufferedCount = 0;
        private byte[] buffer = new byte[4096];
        private string contentAlgorithm = null;

        /// <summary>
        /// When set, takes precedence over fallbackRecipientCert as the certificate whose serial,
        /// issuer and key id are compared with each RecipientInfo.
        /// </summary>
        private string recipientCert = null;
        private string keyEncryptionAlgorithmName = null;
        private string fallbackRecipientCert = null;
        /// <summary>
        /// When set and a non-OAEP key unwrap throws, a replacement content key of the algorithm's
        /// expected size is used instead, and usedRandomKey records that.
        /// </summary>
        private bool useRandomKeyOnFailure = false;
        private bool usedRandomKey = false;
        /// <summary>
        /// When set, messages whose key was wrapped without OAEP are rejected.
        /// </summary>
        private bool requireOaep = false;
        private ByteArrayUtil workBuffer = new ByteArrayUtil();
        /// <summary>
        /// Bit length of the unwrapped content key, e.g. a 16-byte key gives 128; it stays 0 when
        /// the replacement key path is taken.
        /// </summary>
        private int contentKeyBits = 0;
        private DecryptionEvents events = null;
        private ILogger2 logger = null;

        /// <summary>
        /// message, certificates and output must be set before the first call, because the
        /// decryptor is built lazily from them and output receives the plaintext.
        /// </summary>
        public void DecryptChunk(byte[] data, int offset, int count)
        {
            if (decryptor == null)
            {
                InitializeDecryptor();
            }

            // Reaching the threshold sends held and new bytes through together. For example, 4000
            // held plus 96 new equals 4096 and is transformed as one 4096-byte array, while 95 new
            // bytes would only be appended. Below the threshold nothing reaches the decryptor yet.
            if (bufferedCount + count >= buffer.Length)
            {
                // Sized exactly to the held bytes followed by the new ones, so it can exceed 4096
                // when a large chunk arrives.
                byte[] combined = new byte[bufferedCount + count];
                ArrayUtil.m(buffer, 0, combined, 0, bufferedCount);
                ArrayUtil.m(data, offset, combined, bufferedCount, count);

                TransformAndWrite(combined, 0, combined.Length);

                // Everything held has been handed on, so collecting starts from empty again.
                bufferedCount = 0;
            }
            else
            {
                ArrayUtil.m(data, offset, buffer, bufferedCount, count);
                bufferedCount += count;
            }

        }
        /// <summary>
        /// Tests whether the issuer text contains every attribute value of at least one name group
        /// of the recipient's issuer. A group with no attributes never matches, and a value found
        /// anywhere in issuer counts. Each attribute is also prepended to issuerName[0] as
        /// name=value with ', ', so the order reverses: C=US then O=Org gives 'O=Org, C=US'. Text
        /// keeps growing across calls that share the array.
        /// </summary>
        private static bool MatchesIssuer(string issuer, RecipientCertificate recipientCertificate, Hashtable aliases, string[] issuerName)
        {
            bool matched = false;

            CertificateList groups = recipientCertificate.f.y.T;

            for (int i = 0; i < groups.g(); i++)
            {
                RecipientGroup group = (RecipientGroup)groups.H(i);

                CertificateList attributes = group.T;
                bool groupMatched = attributes.g() > 0;

                for (int k = 0; k < attributes.g(); k++)
                {
                    DistinguishedNameAttribute attribute = (DistinguishedNameAttribute)attributes.H(k);

                    string attributeName = attribute.E.o;

                    String attributeValue = "";

                    // Tag 30 values are decoded as UTF-16 big-endian; every other tag goes through
                    // nd.
                    if (attribute.p.dpu == 30)
                    {
                        // Unicode
                        attributeValue = ByteUtilities.dA(attribute.p.W, "UTF-16BE");
                    }
                    else
                    {
                        attributeValue = ByteUtilities.nd(attribute.p.W);
                    }

                    if (issuer.IndexOf(attributeValue) == -1)
                    {
                        // One missing value fails the group, but the remaining attributes are
                        // still processed so issuerName gets the full name.
                        groupMatched = false;
                    }

                    if (DictionaryHelper.c(aliases, attributeName) != null)
                    {
                        attributeName = (string)DictionaryHelper.c(aliases, attributeName);
                    }

                    issuerName[0] = attributeName + "=" + attributeValue + (issuerName[0].Length > 0 ? ", " + issuerName[0] : issuerName[0]);
                }

                // Groups are OR-ed, so one fully matching group is enough.
                matched |= groupMatched;
            }

            return matched;
        }


        /// <summary>
        /// Runs on the first chunk and again on later chunks only if an earlier attempt threw. It
        /// identifies the recipient certificate, validates the envelope, unwraps the content key
        /// and leaves decryptor and pendingBlock ready for TransformAndWrite.
        /// </summary>
        private void InitializeDecryptor()
        {
            Log(logger, 1, "DECRYPT", "Initializing decryptor");

            // issuer, serialNumber and subjectKeyId describe the certificate to match. They stay
            // empty or null when neither configured certificate is given, leaving only the list
            // search able to match.
            string issuer = "";
            byte[] serialNumber = null;
            byte[] subjectKeyId = null;

            try
            {
                if (recipientCert != null && recipientCert.Length > 0)
                {
                    CertificateWrapper cert = new CertificateWrapper(7, recipientCert, "", "*");
                    issuer = cert.Ug();
                    serialNumber = ByteUtilities.nE(cert.Uc());
                    subjectKeyId = cert.UU();
                }
                else if (fallbackRecipientCert != null && fallbackRecipientCert.Length > 0)
                {
                    CertificateWrapper cert = new CertificateWrapper(6, fallbackRecipientCert, "", "*");
                    issuer = cert.Ug();
                    serialNumber = ByteUtilities.nE(cert.Uc());
                    subjectKeyId = cert.UU();
                }
                else
                {
                    // Each flag stays true only while every certificate checked so far gives a
                    // true ni result or a null or empty key id; once false, it is not recomputed.
                    // An empty certificates list leaves both flags true and fails with code 201.
                    bool noSerials = true;
                    bool noKeyIds = true;

                    for (int i = 0; i < certificates.g(); i++)
                    {
                        CertificateWrapper cert = (CertificateWrapper)certificates.H(i);

                        if (noSerials)
                        {
                            noSerials = ByteUtilities.ni(cert.Uc());
                        }

                        if (noKeyIds)
                        {
                            noKeyIds = (cert.UU() == null || cert.UU().Length == 0);
                        }
                    }

                    if (noSerials && noKeyIds)
                    {
                        throw new CryptoException(201, "No recipient info could be matched with this certificate.  Please select another certificate or set the RecipientCert configuration.");
                    }
                }




                // The checks below throw CryptoException with codes 193, 194 or 192. The outer
                // catch rewraps them, so callers see code 192, with the inner code only in the
                // message text.
                if (!(message.L.K is EnvelopedData))
                {
                    throw new CryptoException(193, "Data is not encrypted data!");
                }

                EnvelopedData envelopedData = (EnvelopedData)message.L.K;

                TraceRecipients(logger, envelopedData, "DECRYPT");

                if (!envelopedData.elq.J.o.Equals("1.2.840.113549.1.7.1"))
                {
                    throw new CryptoException(193, "Unrecognized encrypted content type.");
                }

                // Only the identifiers later mapped to 3des, rc2, des, rc4 and aes pass this
                // check; anything else is rejected before key unwrapping.
                contentAlgorithm = envelopedData.elq.K.e.o;

                if (!contentAlgorithm.Equals("1.2.840.113549.3.7") && !contentAlgorithm.Equals("1.2.840.113549.3.2") && !contentAlgorithm.Equals("1.2.840.113549.3.4") && !contentAlgorithm.Equals("1.3.14.3.2.7") && !contentAlgorithm.Equals("2.16.840.1.101.3.4.1.2") && !contentAlgorithm.Equals("2.16.840.1.101.3.4.1.22") && !contentAlgorithm.Equals("2.16.840.1.101.3.4.1.42"))
                {
                    throw new CryptoException(194, "Unrecognized encryption algorithm.");
                }

                DerEncoder parameters = envelopedData.elq.K.x;

                // For the rc4 identifier neither branch below runs, so iv stays null and
                // rc2KeyBits stays 0.
                byte[] iv = null;
                int rc2KeyBits = 0;

                if (contentAlgorithm.Equals("1.2.840.113549.3.7") || contentAlgorithm.Equals("1.3.14.3.2.7") || contentAlgorithm.StartsWith("2.16.840.1.101.3.4.1"))
                {
                    // content-encryption alg is DES-EDE3-CBC, DES-CBC, or some form of AES
                    iv = parameters.W;
                }
                else if (contentAlgorithm.Equals("1.2.840.113549.3.2"))
                {
                    // content-encryption alg is RC2-CBC
                    byte[] encodedParameters = parameters.H();
                    Rc2Parameters rc2Parameters = new Rc2Parameters();
                    rc2Parameters.H(encodedParameters);
                    iv = rc2Parameters.e.W;
                    rc2KeyBits = rc2Parameters.x();
                }

                // AES identifiers need a 16-byte IV. The next check requires 8 bytes for the 3des,
                // des and rc2 identifiers and skips rc4.
                if (contentAlgorithm.StartsWith("2.16.840.1.101.3.4.1") && iv.Length != 16)
                {
                    throw new CryptoException(192, "Length of initialization vector must be 16.");
                }

                if (!contentAlgorithm.Equals("1.2.840.113549.3.4") && !contentAlgorithm.StartsWith("2.16.840.1.101.3.4.1") && iv.Length != 8)
                {
                    throw new CryptoException(192, "Length of initialization vector must be 8.");
                }

                // An envelope without RecipientInfos offers no content key, so it is rejected
                // before matching.
                if (envelopedData.d.H() == 0)
                {
                    throw new CryptoException(192, "No RecipientInfos specified!");
                }

                // loop thru recipientInfos and try to decrypt
                RecipientInfo matchedRecipient = null;
                // matchedIndex records the latest RecipientInfo that matched by any means, even
                // one later rejected for an issuer mismatch. certIndex points into certificates at
                // the key holder.
                int matchedIndex = -1;
                int certIndex = -1;
                string unmatchedInfo = "";

                // The loop stops at the first RecipientInfo accepted by the check at the end of
                // its body.
                for (int i = 0; i < envelopedData.d.H(); i++)
                {
                    // RecipientInfo
                    RecipientInfo recipient = (RecipientInfo)envelopedData.d.g(i);

                    byte[] recipientSerial = recipient.N.x.W;
                    byte[] recipientKeyId = recipient.O.W;

                    // serialBytes is built by wrapping the raw serial in Asn1Integer. It is what
                    // every serial comparison and the hex shown in events and errors use.
                    byte[] serialBytes = new Asn1Integer(1, recipientSerial).O();
                    string serialHex = ByteUtilities.nu(serialBytes).ToUpper();

                    String[] issuerName = new String[] { "" };

                    bool serialMatched = false;
                    bool issuerMatched = false;
                    bool keyIdMatched = false;
                    bool certMatched = false;

                    // A serial match against the configured certificate still needs MatchesIssuer
                    // to succeed before it is accepted. certIndex becomes g() - 1, the highest
                    // index the certificate loops reach.
                    if (serialNumber != null && KeyParser.fa(serialBytes, serialNumber))
                    {
                        serialMatched = true;

                        issuerMatched = MatchesIssuer(issuer, ((RecipientInfo)envelopedData.d.g(i)).N, CertificateAliases, issuerName);

                        matchedIndex = i;
                        certIndex = certificates.g() - 1;
                    }
                    else if (subjectKeyId != null && subjectKeyId.Length > 0 && BytesEqual(recipientKeyId, subjectKeyId))
                    {
                        // A key identifier match is accepted on its own, without any issuer check.
                        keyIdMatched = true;

                        matchedIndex = i;
                        certIndex = certificates.g() - 1;
                    }
                    else
                    {
                        // no RecipientID matches, lets loop thru recipientInfos
                        int foundIndex = FindCertificate(((RecipientInfo)envelopedData.d.g(i)).N, recipientKeyId, certificates, issuerName);

                        // A hit in the list replaces issuer and serialNumber with that
                        // certificate's values, and the later log lines report those.
                        if (foundIndex >= 0)
                        {
                            certIndex = foundIndex;
                            certMatched = true;
                            matchedIndex = i;
                            issuer = ((CertificateWrapper)certificates.H(certIndex)).Ug();
                            serialNumber = ByteUtilities.nE(((CertificateWrapper)certificates.H(certIndex)).Uc());
                        }
                    }

                    // The event fires for every RecipientInfo examined, matched or not, with the
                    // issuer text built so far.
                    if (events != null)
                    {
                        events.Ws(issuerName[0], serialHex, ByteUtilities.nu(recipientKeyId).ToUpper(), contentAlgorithm);
                    }

                    if (!certMatched && !serialMatched && !keyIdMatched)
                    {
                        // last chance.  try all of the recipient info entries until we find one that matches
                        int lastIndex = FindCertificate(((RecipientInfo)envelopedData.d.g(i)).N, recipientKeyId, certificates, issuerName);
                        if (lastIndex >= 0)
                        {
                            certIndex = lastIndex;
                            certMatched = true;
                            matchedIndex = i;
                            issuer = ((CertificateWrapper)certificates.H(certIndex)).Ug();
                            serialNumber = ByteUtilities.nE(((CertificateWrapper)certificates.H(certIndex)).Uc());
                        }
                    }

                    if (ByteUtilities.ni(issuerName[0]))
                    {
                        issuerMatched = MatchesIssuer(issuer, ((RecipientInfo)envelopedData.d.g(i)).N, CertificateAliases, issuerName);
                    }

                    // Acceptance rule: serial plus issuer, or key identifier alone, or a list hit.
                    // Anything else is added to unmatchedInfo for the error report.
                    if ((serialMatched && issuerMatched) || keyIdMatched || certMatched)
                    {
                        matchedRecipient = (RecipientInfo)envelopedData.d.g(i);
                        break;
                    }
                    else
                    {
                        unmatchedInfo += "\r\nRecipient SerialNumber: " + serialHex + ";  ";
                        unmatchedInfo += "Recipient Issuer: " + issuerName[0];
                    }
                }

                // Fallback when nothing was accepted: a RecipientInfo whose serial matched but
                // whose issuer did not is still used. For example, a serial match at index 1 with
                // MatchesIssuer false leaves matchedIndex at 1, and that entry is chosen.
                if (matchedRecipient == null && matchedIndex != -1)
                {
                    matchedRecipient = (RecipientInfo)envelopedData.d.g(matchedIndex);
                }

                // The detailed recipient list goes only to the error event; the exception carries
                // the shorter message.
                if (matchedRecipient == null)
                {
                    String details = "This certificate cannot be used to decrypt this message. The message can be decrypted with one of the following certificates:" + unmatchedInfo;
                    if (events != null)
                    {
                        events.de(201, details);
                    }

                    throw new CryptoException(201, "This certificate cannot be used to decrypt this message. Check the error event for more detailed information.");
                }


                Log(logger, 1, "DECRYPT", "RecipientInfo " + matchedIndex + " Matched");
                Log(logger, 1, "DECRYPT", "Matched Issuer      : " + KeyParser.EC(issuer));
                Log(logger, 1, "DECRYPT", "Matched SerialNumber: " + ByteUtilities.nu(serialNumber));
                Log(logger, 1, "DECRYPT", "Encryption algorithm: " + contentAlgorithm + " (" + KeyParser.EY(contentAlgorithm) + ")");
                Log(logger, 3, "DECRYPT", "EncryptedKey        : (" + matchedRecipient.k.W.Length + " bytes) " + ByteUtilities.nu(matchedRecipient.k.W));

                byte[] encryptedKey = matchedRecipient.k.W;
                CertificateWrapper certificate = (CertificateWrapper)certificates.H(certIndex);
                byte[] contentKey = null;

                keyEncryptionAlgorithmName = OidMap.D(matchedRecipient.v.e.o);

                bool useOaep;

                // Only two key-encryption identifiers are accepted: the first unwraps without
                // OAEP, the second with OAEP. Any other fails with code 194.
                if (matchedRecipient.v.e.o.Equals("1.2.840.113549.1.1.1"))
                {
                    useOaep = false;
                }
                else if (matchedRecipient.v.e.o.Equals("1.2.840.113549.1.1.7"))
                {
                    useOaep = true;
                }
                else
                {
                    throw new CryptoException(194, "Unrecognized secret key encryption algorithm (OID: " + matchedRecipient.v.e.o + "). Please use RSA.");
                }

                object privateKey = null;

                // The value UH() returns decides whether KeyParser.B or KeyParser.L loads the
                // private key.
                if (certificate.UH() == 3)
                {
                    privateKey = KeyParser.B(certificate);
                }
                else
                {
                    privateKey = KeyParser.L(certificate);
                }

                byte[] oaepLabel = null;
                string oaepHash = null;
                string mgfHash = null;
                // The OAEP hash, mask generation hash and label are each read only when present;
                // missing ones are passed to the unwrap call as null.
                if (useOaep)
                {
                    OaepParameters oaepParameters = (OaepParameters)matchedRecipient.v.x;

                    if (oaepParameters != null)
                    {
                        if (oaepParameters.Q != null)
                        {
                            oaepHash = OidMap.L(oaepParameters.Q.e.o);
                        }

                        if (oaepParameters.M != null)
                        {
                            mgfHash = OidMap.L(oaepParameters.M.e.e.o);
                        }

                        // An empty label is treated the same as no label.
                        if (oaepParameters.f != null && oaepParameters.f.x != null && oaepParameters.f.x.W != null && oaepParameters.f.x.W.Length > 0)
                        {
                            oaepLabel = oaepParameters.f.x.W;
                        }
                    }
                }
                else
                {
                    if (requireOaep)
                    {
                        throw new CryptoException(192, "S/MIME message was not encrypted with RSAES-OAEP.");
                    }
                }

                try
                {
                    contentKey = CryptoProvider.u(privateKey, encryptedKey, useOaep, oaepLabel, oaepHash, mgfHash);

                    contentKeyBits = contentKey.Length * 8;

                    Log(logger, 3, "DECRYPT", "Decrypted secret key: (" + contentKey.Length + " bytes)");
                }
                catch (Exception keyError)
                {
                    // The replacement key path applies only to non-OAEP unwrapping with
                    // useRandomKeyOnFailure set. In every other case the original exception
                    // reaches the outer catch.
                    if (!useOaep && useRandomKeyOnFailure)
                    {
                        int expectedKeyBits = OidMap.x(contentAlgorithm);
                        // A negative result from OidMap.x leaves no key size to use, so the
                        // original failure propagates.
                        if (expectedKeyBits < 0)
                        {
                            throw keyError;
                        }

                        // Sized from the bit count, e.g. 128 bits gives a 16-byte key, which
                        // CryptoProvider.x receives before use.
                        contentKey = new byte[expectedKeyBits / 8];

                        CryptoProvider.x(contentKey);
                        usedRandomKey = true;
                    }
                    else
                    {
                        throw keyError;
                    }
                }


                SymmetricAlgorithm algorithm = null;

                // Each accepted content identifier maps to one algorithm name. All AES identifiers
                // share 'aes' and differ only in the length of contentKey.
                if (contentAlgorithm.Equals("1.2.840.113549.3.7"))
                {
                    algorithm = CryptoProvider.p("3des");
                }
                else if (contentAlgorithm.Equals("1.2.840.113549.3.2"))
                {
                    algorithm = CryptoProvider.p("rc2");
                }
                else if (contentAlgorithm.Equals("1.3.14.3.2.7"))
                {
                    algorithm = CryptoProvider.p("des");
                }
                else if (contentAlgorithm.Equals("1.2.840.113549.3.4"))
                {
                    algorithm = CryptoProvider.p("rc4");
                }
                else if (contentAlgorithm.StartsWith("2.16.840.1.101.3.4.1"))
                {
                    algorithm = CryptoProvider.p("aes");
                }


                CryptoProvider.v(algorithm, PaddingMode.PKCS7);

                decryptor = algorithm.CreateDecryptor(contentKey, iv);

                // pendingBlock holds at most one input block, which matches the most
                // TransformAndWrite keeps back.
                pendingBlock = new byte[decryptor.InputBlockSize];
            }
            catch (Exception ex)
            {
                // Every setup failure is rewrapped here with code 192. A CryptoException's own
                // code survives only as text, e.g. ' (Code 201)'.
                string errorMessage = "Unable to decrypt message: " + CryptoException.n(ex);

                if (ex is CryptoException)
                {
                    errorMessage = errorMessage + " (Code " + ((CryptoException)ex).R() + ")";
                }

                throw new CryptoException2(192, errorMessage);
            }
        }


        /// <summary>
        /// Returns the index of the first candidate that matches either by serial plus
        /// MatchesIssuer or by a non-empty key identifier equal to recipientKeyId. It returns -1
        /// for a null or empty list or when nothing matches. Serial is tried before key id for each
        /// candidate, and issuerName keeps accumulating text from each MatchesIssuer call.
        /// </summary>
        private int FindCertificate(RecipientCertificate recipientCertificate, byte[] recipientKeyId, CertificateList candidates, string[] issuerName)
        {
            int found = -1;

            if (candidates == null || candidates.g() == 0)
            {
                return -1;
            }

            byte[] recipientSerial = new Asn1Integer(1, recipientCertificate.x.W).O();

            for (int i = 0; i < candidates.g(); i++)
            {
                CertificateWrapper candidate = (CertificateWrapper)candidates.H(i);

                string serialHex = candidate.Uc();
                // Odd-length text gets a leading zero, e.g. 'ABC' becomes '0ABC', so it has an
                // even number of characters before nE.
                serialHex = serialHex.Length % 2 == 1 ? "0" + serialHex : serialHex;

                if (!ByteUtilities.ni(serialHex))
                {
                    byte[] candidateSerial = ByteUtilities.nE(serialHex);

                    if (KeyParser.fa(recipientSerial, candidateSerial) && MatchesIssuer(candidate.Ug(), recipientCertificate, CertificateAliases, issuerName))
                    {
                        found = i;
                        break;
                    }
                }

                byte[] candidateKeyId = candidate.UU();

                // A candidate without a key identifier never matches by key id, even when
                // recipientKeyId is empty too.
                if (candidateKeyId != null && candidateKeyId.Length > 0)
                {
                    if (BytesEqual(recipientKeyId, candidateKeyId))
                    {
                        found = i;
                        break;
                    }
                }
            }

            return found;
        }






        #region utility

        /// <summary>
        /// Logs each RecipientInfo's version, identifier, key-encryption algorithm and encrypted
        /// key, then the content algorithm. It returns at once unless the logger exists, n() holds
        /// and I() is at least 2. The encrypted key line also needs level 3, because Log filters
        /// it.
        /// </summary>
        public static void TraceRecipients(ILogger2 logger, EnvelopedData envelopedData, string category)
        {
            if (logger == null || logger.I() < 2 || !logger.n())
            {
                return;
            }

            Log(logger, 2, category, "RecipientInfo count: " + envelopedData.d.H());


            for (int i = 0; i < envelopedData.d.H(); i++)
            {
                RecipientInfo recipient = (RecipientInfo)envelopedData.d.g(i);

                Log(logger, 2, category, "-----BEGIN RecipientInfo " + i + "-----");
                Log(logger, 2, category, "CMSVersion      : " + recipient.l.J);
                // A non-empty subject key identifier is shown instead of issuer and serial.
                if (recipient.O.W.Length > 0)
                {
                    Log(logger, 2, category, "SubjectKeyIdentifier   : " + ByteUtilities.nu(recipient.O.W));
                }
                else
                {
                    Log(logger, 2, category, "Issuer          : " + KeyParser.w(recipient.N.f.y));
                    Log(logger, 2, category, "SerialNumber    : " + ByteUtilities.nu(recipient.N.x.W));
                }
                Log(logger, 2, category, "KeyEncryptionAlg: " + recipient.v.e.o + " (" + KeyParser.EY(recipient.v.e.o) + ")");
                Log(logger, 3, category, "EncryptedKey    : (" + recipient.k.W.Length + " bytes) " + ByteUtilities.nu(recipient.k.W));
                Log(logger, 2, category, "-----END RecipientInfo " + i + "-----");

            }


            Log(logger, 2, category, "ContentEncryptionAlg: " + envelopedData.elq.K.e.o + " (" + KeyParser.EY(envelopedData.elq.K.e.o) + ") ");
        }




        /// <summary>
        /// Decrypts all but the tail of the pending and new ciphertext. The tail kept is the
        /// remainder modulo the block size, or a whole block when the remainder is 0, so between 1
        /// and block-size bytes stay pending. With 16-byte blocks, 40 accumulated bytes keep 8 and
        /// transform 32, and 48 keep 16 and transform 32.
        /// </summary>
        private void TransformAndWrite(byte[] data, int offset, int count)
        {
            workBuffer.F();
            workBuffer.B(pendingBlock, 0, this.pendingCount);
            workBuffer.B(data, offset, offset + count);


            this.pendingCount = workBuffer.D() % decryptor.InputBlockSize;
            this.pendingCount = this.pendingCount > 0 ? this.pendingCount : decryptor.InputBlockSize;

            int transformLength = workBuffer.D() - this.pendingCount;

            // The held-back tail is saved into pendingBlock before the transform, ready for the
            // next call.
            ArrayUtil.m(workBuffer.x(), transformLength, pendingBlock, 0, this.pendingCount);

            byte[] plain = new byte[transformLength];

            int written = 0;
            try
            {
                written = decryptor.TransformBlock(workBuffer.x(), 0, transformLength, plain, 0);
            }
            catch (Exception ex)
            {
                // Any transform error becomes CryptoException2 with code 220.
                throw new CryptoException2(220, "Unknown crypto error: " + CryptoException.n(ex));
            }

            // Only written bytes go to output, and that count can be smaller than transformLength.
            output.WC(plain, 0, written, false);
        }





        /// <summary>
        /// Compares the contents of two buffers.
        /// </summary>
        /// <param name="first">The first buffer to use for the compare.</param>
        /// <param name="second">The second buffer to use for the compare.</param>
        /// <returns>True, if the buffers match.  Otherwise false.</returns>
      public static bool BytesEqual(byte[] first, byte[] second)
      {
        // Two nulls count as equal; a null against an array does not.
        if (first == null && second == null)
        {
          return true;
        }

        if (first == null || second == null)
        {
          return false;
        }

        if (first.Length != second.Length)
        {
          return false;
        }

        for (int i = 0; i < first.Length; i++)
        {
          if (first[i] != second[i])
          {
            return false;
          }
        }

        return true;
      }

      /// <summary>
      /// Drops the message unless the logger exists, n() holds and I() is at least level. In this
      /// class level 1 carries matching results, 2 recipient details and 3 key sizes and bytes.
      /// </summary>
      private static void Log(ILogger2 logger, int level, string category, string text)
      {
        if (logger == null || logger.I() < level || !logger.n())
        {
          return;
        }

        logger.Q(level, text, category);
      }
      #endregion
    }
}
