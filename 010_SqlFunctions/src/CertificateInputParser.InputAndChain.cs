/*
 * Turns certificate or key input, given either inline or as a short file path, into entries in a
 * CertificateStore. It tries PEM blocks first, then DER (PFX, X.509, P7B), XML, PPK, JWK and SSH
 * public key forms in a fixed order, and reports the detected format code through a one-element
 * array. It also checks a certificate against its chain and a list of PEM CA certificates:
 * validity period, trust through ChainBuilder, optional CRL revocation downloaded over HTTP(S),
 * server name, and an allowed signature-algorithm list. It returns a numeric status and fills
 * one-element text arrays. Helpers split concatenated PEM certificates, test for base64 text and
 * map format codes to labels.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Windows.Forms;
using System.Transactions;
using System.Security.Permissions;
using System.Net;
using System.Runtime.CompilerServices;
using System.Security;
using System.Management;
using System.Xml.XPath;

namespace SqlFunctions
{
    sealed partial class CertificateInputParser
    {
        #region Fields

        public static int[]     KeyUsageValues;
        public static string    CertificateLabel;
        public static string    PrivateKeyLabel;
        /// <summary>
        /// Message text that ParseInput compares against a failed PPK import's message; on a match,
        /// parsing stops at once instead of falling through to the JWK and SSH attempts.
        /// </summary>
        public static string    ExportErrorMessage;
        public static ParseOptions FallbackStore;

        #endregion

        #region Public Methods

        /// <summary>
        /// Fills store from data and, when the optional one-element arrays are given, reports in
        /// fromFile[0] whether data was a file path and in format[0] the detected format code. PEM
        /// input is split into blocks, each becoming its own StoreEntry; other input goes through a
        /// chain of try/catch attempts where the first success wins. Every entry's RawBytes holds a
        /// re-encoded form (PEM certificate, exported key PEM or the original bytes) for later
        /// export. Failures are written to log when it is not null rather than thrown, except where
        /// a called parser throws outside a try block in the PEM branch.
        /// </summary>
        public static void ParseInput(CertificateStore store, byte[] data, string password, ByteBuffer4 log, bool[] fromFile, int[] format)
        {
            // The store is emptied first, so entries from an earlier call never mix with this
            // input.
            store.Reset();
            bool isInline = true;
            // Out values are set to their defaults up front so they are meaningful even when no
            // format is recognised: fromFile false and format 0.
            if(fromFile != null)
            {
                fromFile[0] = false;
            }
            if(format != null)
            {
                format[0] = 0;
            }
            // Only input shorter than 1024 bytes is considered as a possible file path. It is
            // decoded as UTF-8, and if a file of that name exists its contents replace data.
            // Longer input is always treated as the certificate or key itself.
            if(data.Length < 1024)
            {
                string path = StringHelper.ToUtf8String(data);
                if (new FileEntry2(path).Exists())
                {
                    if(log != null)
                    {
                        log.Append("Input data is in file format.\r\n");
                    }
                    data = CertificateInputParser.ReadFileBytes(path);
                    if(fromFile != null)
                    {
                        fromFile[0] = true;
                    }
                    // isInline picks between the two codes of each format pair below; for example,
                    // PEM reports 7 when inline and 6 when read from a file.
                    isInline = false;
                }
            }
            // This ASCII text is reused by the PEM, XML, PPK, JWK and SSH-line parsers. Even after
            // base64 decoding further down, those text parsers still see the original text, not
            // the decoded bytes.
            string text = StringHelper.ToAsciiString(data);
            // TryReadPemBlocks fills these three lists in parallel, so index i gives one block's
            // tag, its header table (if any) and its decoded body.
            HeaderList headers = new HeaderList();
            HeaderList tags = new HeaderList();
            HeaderList bodies = new HeaderList();
            if (CertificateInputParser.TryReadPemBlocks(text, tags, headers, bodies))
            {
                if (log != null)
                {
                    log.Append("Parsed PEM input data successfully.\r\n");
                }
                // These remember the last certificate and the last private key seen, so that a
                // pair can be combined into a PFX after the loop.
                CertificateHandle certificate = null;
                KeyMaterialStore privateKey = null;
                int i = 0;
                while (i < tags.GetCount())
                {
                    // A fresh key object per block; branches that do not use it simply drop it.
                    KeyMaterialStore key = new KeyMaterialStore();
                    string tag = (string)tags.GetItem(i);
                    Hashtable headerTable = (Hashtable)headers.GetItem(i);
                    byte[] body = (byte[])bodies.GetItem(i);
                    if (log != null)
                    {
                        log.Append("current tag: " + tag + "\r\n");
                    }
                    // Tag comparisons are exact and case-sensitive. Since format[0] is overwritten
                    // per block, the last recognised block decides the reported format.
                    if (tag.Equals("PKCS7"))
                    {
                        Pkcs7Reader pkcs7 = new Pkcs7Reader();
                        pkcs7.LoadCertificates(body);
                        if (format != null)
                        {
                            format[0] = (isInline ? 12 : 11);
                        }
                        StoreEntry entry = new StoreEntry();
                        entry.Pkcs7Source = pkcs7;
                        entry.RawBytes = data;
                        store.AddEntry(entry);
                    }
                    else if (tag.Equals("CERTIFICATE"))
                    {
                        // Each CERTIFICATE block overwrites certificate, so with several
                        // certificates only the last one can take part in the PFX pairing below.
                        certificate = new CertificateHandle(body);
                        if (format != null)
                        {
                            format[0] = (isInline ? 7 : 6);
                        }
                        StoreEntry keyEntry = new StoreEntry();
                        keyEntry.Certificate = certificate;
                        // The decoded body is wrapped back into a CERTIFICATE PEM block for
                        // RawBytes, so the stored bytes are PEM even though the handle was built
                        // from DER.
                        keyEntry.RawBytes = StringHelper.ToPemBytes(body, "CERTIFICATE");
                        store.AddEntry(keyEntry);
                    }
                    else if (tag.Equals("SSH2 ENCRYPTED PRIVATE KEY"))
                    {
                        CertificateInputParser.ImportSsh2EncryptedKey(key, body, password);
                        if (format != null)
                        {
                            format[0] = (isInline ? 7 : 6);
                        }
                        StoreEntry keyEntry = new StoreEntry();
                        keyEntry.Key = key;
                        // Key entries store the key re-exported through ExportPrivateKeyPem, not
                        // the original block text.
                        keyEntry.RawBytes = StringHelper.ToAsciiBytes(CertificateInputParser.ExportPrivateKeyPem(key));
                        store.AddEntry(keyEntry);
                    }
                    else if (tag.Equals("SSH2 PUBLIC KEY"))
                    {
                        CertificateInputParser.ImportSshPublicKeyBlob(key, body);
                        if (format != null)
                        {
                            format[0] = (isInline ? 7 : 6);
                        }
                        StoreEntry keyEntry = new StoreEntry();
                        keyEntry.Key = key;
                        keyEntry.RawBytes = StringHelper.ToAsciiBytes(CertificateInputParser.ExportPrivateKeyPem(key));
                        store.AddEntry(keyEntry);
                    }
                    else if (tag.Equals("OPENSSH PRIVATE KEY"))
                    {
                        CertificateInputParser.ImportOpenSshPrivateKey(key, body, password);
                        if (format != null)
                        {
                            format[0] = (isInline ? 7 : 6);
                        }
                        StoreEntry keyEntry = new StoreEntry();
                        keyEntry.Key = key;
                        keyEntry.RawBytes = StringHelper.ToAsciiBytes(CertificateInputParser.ExportPrivateKeyPem(key));
                        store.AddEntry(keyEntry);
                    }
                    else if (tag.Equals("ENCRYPTED PRIVATE KEY") || tag.Equals("PRIVATE KEY"))
                    {
                        // Both PKCS#8 tags share one decoder; the fourth argument tells it whether
                        // the body is encrypted and needs password.
                        CertificateInputParser.DecodePkcs8Key(key, body, false, tag.Equals("ENCRYPTED PRIVATE KEY"), password);
                        if (format != null)
                        {
                            format[0] = (isInline ? 7 : 6);
                        }
                        StoreEntry keyEntry = new StoreEntry();
                        keyEntry.Key = key;
                        keyEntry.RawBytes = StringHelper.ToAsciiBytes(CertificateInputParser.ExportPrivateKeyPem(key));
                        store.AddEntry(keyEntry);
                        // Only private key branches set privateKey, so a public key block never
                        // counts toward the certificate-plus-key pairing.
                        privateKey = key;
                    }
                    else if (tag.Equals("PUBLIC KEY"))
                    {
                        // The public key import takes PEM text, so the decoded body is re-wrapped
                        // under its own tag and converted back to a string first.
                        CertificateInputParser.ImportPemPublicKey(key, StringHelper.ToAsciiString(StringHelper.ToPemBytes(body, "PUBLIC KEY")));
                        if (format != null)
                        {
                            format[0] = (isInline ? 7 : 6);
                        }
                        StoreEntry keyEntry = new StoreEntry();
                        keyEntry.Key = key;
                        keyEntry.RawBytes = StringHelper.ToAsciiBytes(CertificateInputParser.ExportPrivateKeyPem(key));
                        store.AddEntry(keyEntry);
                    }
                    else
                    {
                        // The remaining tags may be traditional PEM keys encrypted with a DEK-Info
                        // header. When no such header exists, cipherName and iv stay null and are
                        // passed that way to DecryptPemBody.
                        string cipherName = null;
                        byte[] iv = null;
                        if (headerTable != null && ArrayCopier.GetValue(headerTable, "DEK-Info") != null)
                        {
                            // DEK-Info has the form "cipher,hexIV"; for a value such as
                            // "X,0011AABB" the first part becomes cipherName and the hex part is
                            // converted to bytes.
                            string[] dekInfo = StringHelper.Split((string)ArrayCopier.GetValue(headerTable, "DEK-Info"), ",", true);
                            cipherName = dekInfo[0];
                            // The IV bytes are passed through FitLength with length 8 before use.
                            iv = StringHelper.FitLength(8, StringHelper.HexToBytes(dekInfo[1]));
                        }
                        if (tag.Equals("RSA PRIVATE KEY"))
                        {
                            // The body is replaced by DecryptPemBody's result before DER import,
                            // so the importer always receives the output of that call.
                            body = CertificateInputParser.DecryptPemBody(body, password, cipherName, iv, false);
                            // RSA, DSA and EC private keys share one DER importer and differ only
                            // in the type number passed here.
                            CertificateInputParser.ImportDerKeyOfType(key, 1, body);
                            if (format != null)
                            {
                                format[0] = (isInline ? 7 : 6);
                            }
                            StoreEntry keyEntry = new StoreEntry();
                            keyEntry.Key = key;
                            keyEntry.RawBytes = StringHelper.ToAsciiBytes(CertificateInputParser.ExportPrivateKeyPem(key));
                            store.AddEntry(keyEntry);
                            privateKey = key;
                        }
                        else if (tag.Equals("DSA PRIVATE KEY"))
                        {
                            body = CertificateInputParser.DecryptPemBody(body, password, cipherName, iv, false);
                            CertificateInputParser.ImportDerKeyOfType(key, 2, body);
                            if (format != null)
                            {
                                format[0] = (isInline ? 7 : 6);
                            }
                            StoreEntry keyEntry = new StoreEntry();
                            keyEntry.Key = key;
                            keyEntry.RawBytes = StringHelper.ToAsciiBytes(CertificateInputParser.ExportPrivateKeyPem(key));
                            store.AddEntry(keyEntry);
                            privateKey = key;
                        }
                        else if (tag.Equals("EC PRIVATE KEY"))
                        {
                            body = CertificateInputParser.DecryptPemBody(body, password, cipherName, iv, false);
                            CertificateInputParser.ImportDerKeyOfType(key, 3, body);
                            if (format != null)
                            {
                                format[0] = (isInline ? 7 : 6);
                            }
                            StoreEntry keyEntry = new StoreEntry();
                            keyEntry.Key = key;
                            keyEntry.RawBytes = StringHelper.ToAsciiBytes(CertificateInputParser.ExportPrivateKeyPem(key));
                            store.AddEntry(keyEntry);
                            privateKey = key;
                        }
                        else if (tag.Equals("RSA PUBLIC KEY"))
                        {
                            CertificateInputParser.ImportPemPublicKey(key, StringHelper.ToAsciiString(StringHelper.ToPemBytes(body, "RSA PUBLIC KEY")));
                            if (format != null)
                            {
                                format[0] = (isInline ? 7 : 6);
                            }
                            StoreEntry keyEntry = new StoreEntry();
                            keyEntry.Key = key;
                            keyEntry.RawBytes = StringHelper.ToAsciiBytes(CertificateInputParser.ExportPrivateKeyPem(key));
                            store.AddEntry(keyEntry);
                        }
                        else if (tag.Equals("DSA PUBLIC KEY"))
                        {
                            CertificateInputParser.ImportPemPublicKey(key, StringHelper.ToAsciiString(StringHelper.ToPemBytes(body, "DSA PUBLIC KEY")));
                            if (format != null)
                            {
                                format[0] = (isInline ? 7 : 6);
                            }
                            StoreEntry keyEntry = new StoreEntry();
                            keyEntry.Key = key;
                            keyEntry.RawBytes = StringHelper.ToAsciiBytes(CertificateInputParser.ExportPrivateKeyPem(key));
                            store.AddEntry(keyEntry);
                        }
                        else if (tag.Equals("EC PUBLIC KEY"))
                        {
                            CertificateInputParser.ImportPemPublicKey(key, StringHelper.ToAsciiString(StringHelper.ToPemBytes(body, "EC PUBLIC KEY")));
                            if (format != null)
                            {
                                format[0] = (isInline ? 7 : 6);
                            }
                            StoreEntry keyEntry = new StoreEntry();
                            keyEntry.Key = key;
                            keyEntry.RawBytes = StringHelper.ToAsciiBytes(CertificateInputParser.ExportPrivateKeyPem(key));
                            store.AddEntry(keyEntry);
                        }
                        else if (tag.Equals("SECURITY KEY"))
                        {
                            Pkcs11Store securityKey = new Pkcs11Store();
                            // A SECURITY KEY block is loaded from the whole input text, not from
                            // this block's body, and the entry keeps the full original data.
                            securityKey.LoadFromText(text, password);
                            if (format != null)
                            {
                                format[0] = 20;
                            }
                            StoreEntry entry = new StoreEntry();
                            entry.Pkcs11Source = securityKey;
                            entry.RawBytes = data;
                            store.AddEntry(entry);
                        }
                        else if (log != null)
                        {
                            // Unknown tags add no entry. They are only reported, and only when a
                            // log is present.
                            log.Append("Unknown PEM tag (" + tag + ") was ignored.\r\n");
                        }
                    }
                    i++;
                }
                // The PFX is built only when the input has exactly two blocks and one is a
                // certificate and one a private key. It is then imported into the store as well,
                // alongside the two separate entries already added.
                if (tags.GetCount() == 2 && certificate != null && privateKey != null)
                {
                    // The certificate's raw DER and the private key are packed into a PFX
                    // protected with the same password the caller supplied.
                    byte[] pfx = CertificateInputParser.CreatePfx(certificate.Structure.RawData, password, privateKey, null);
                    CertificateInputParser.ImportKey(store, pfx, password);
                    if (format != null)
                    {
                        format[0] = (isInline ? 7 : 6);
                    }
                }
            }
            else
            {
                // Non-PEM input that is pure base64 is decoded first, so base64 DER and raw DER
                // reach the ASN.1 attempts the same way.
                if (CertificateInputParser.IsBase64Text2(text))
                {
                    data = StringHelper.FromBase64(text);
                }
                bool parsed = false;
                // DER data is tried as PFX, then X.509 certificate, then P7B. The order matters
                // because each later attempt runs only if every earlier one threw.
                if (Asn1Node.IsDerEncoded(data, true))
                {
                    try
                    {
                        Pkcs12Reader pkcs12 = new Pkcs12Reader();
                        pkcs12.ParsePkcs12(data, password);
                        if (format != null)
                        {
                            format[0] = (isInline ? 3 : 2);
                        }
                        StoreEntry pfxEntry = new StoreEntry();
                        pfxEntry.Pkcs12Source = pkcs12;
                        pfxEntry.RawBytes = data;
                        store.AddEntry(pfxEntry);
                        if (log != null)
                        {
                            log.Append("Successfully parsed ASN.1 input data as PFX certificate.\r\n");
                        }
                        parsed = true;
                    }
                    catch (Exception ex)
                    {
                        if (log != null)
                        {
                            log.Append("Parsing ASN.1 input data as PFX certificate failed: " + CryptoException.GetMessage(ex) + "\r\n");
                        }
                        // A CryptoException with code 500 from the PFX parser ends the whole call
                        // at once: format is still reported as PFX, but no entry is added and no
                        // other format is tried.
                        if (ex is CryptoException && ((CryptoException)ex).GetCode() == 500)
                        {
                            if (format != null)
                            {
                                format[0] = (isInline ? 3 : 2);
                            }
                            return;
                        }
                    }
                    // Reached only when the PFX attempt failed; the certificate entry stores data
                    // re-wrapped as a CERTIFICATE PEM block.
                    if (!parsed)
                    {
                        try
                        {
                            CertificateHandle derCertificate = new CertificateHandle(data);
                            if (format != null)
                            {
                                format[0] = (isInline ? 7 : 6);
                            }
                            StoreEntry certEntry = new StoreEntry();
                            certEntry.Certificate = derCertificate;
                            certEntry.RawBytes = StringHelper.ToPemBytes(data, "CERTIFICATE");
                            store.AddEntry(certEntry);
                            if (log != null)
                            {
                                log.Append("Successfully parsed ASN.1 input data as X509 certificate.\r\n");
                            }
                            parsed = true;
                        }
                        catch (Exception ex)
                        {
                            if (log != null)
                            {
                                log.Append("Parsing ASN.1 input data as X509 certificate failed: " + CryptoException.GetMessage(ex) + "\r\n");
                            }
                        }
                    }
                    // P7B is the last DER attempt; its entry keeps the raw bytes unchanged.
                    if (!parsed)
                    {
                        try
                        {
                            Pkcs7Reader p7b = new Pkcs7Reader();
                            p7b.LoadCertificates(data);
                            if (format != null)
                            {
                                format[0] = (isInline ? 12 : 11);
                            }
                            StoreEntry p7bEntry = new StoreEntry();
                            p7bEntry.Pkcs7Source = p7b;
                            p7bEntry.RawBytes = data;
                            store.AddEntry(p7bEntry);
                            if (log != null)
                            {
                                log.Append("Successfully parsed ASN.1 input data as P7B certificate.\r\n");
                            }
                            parsed = true;
                        }
                        catch (Exception ex)
                        {
                            if (log != null)
                            {
                                log.Append("Parsing ASN.1 input data as P7B certificate failed: " + CryptoException.GetMessage(ex) + "\r\n");
                            }
                        }
                    }
                }
                // The XML attempt runs on the original text even when the input was DER that no
                // DER parser accepted.
                if (!parsed)
                {
                    try
                    {
                        HeaderList xmlCertificates = new HeaderList();
                        HeaderList xmlKeys = new HeaderList();
                        // ParseXmlKey fills two lists, and each certificate and each key found
                        // becomes its own entry.
                        CertificateInputParser.ParseXmlKey(text, xmlCertificates, xmlKeys);
                        if (format != null)
                        {
                            format[0] = (isInline ? 17 : 16);
                        }
                        for (int index = 0; index < xmlCertificates.GetCount(); index++)
                        {
                            StoreEntry certEntry = new StoreEntry();
                            certEntry.Certificate = (CertificateHandle)xmlCertificates.GetItem(index);
                            certEntry.RawBytes = StringHelper.ToPemBytes(certEntry.Certificate.GetEncoded(), "CERTIFICATE");
                            store.AddEntry(certEntry);
                        }
                        for (int index = 0; index < xmlKeys.GetCount(); index++)
                        {
                            StoreEntry keyEntry = new StoreEntry();
                            keyEntry.Key = (KeyMaterialStore)xmlKeys.GetItem(index);
                            keyEntry.RawBytes = StringHelper.ToAsciiBytes(CertificateInputParser.ExportPrivateKeyPem(keyEntry.Key));
                            store.AddEntry(keyEntry);
                        }
                        if (log != null)
                        {
                            log.Append("Successfully parsed ASCII input data as XML.\r\n");
                        }
                        parsed = true;
                    }
                    catch (Exception ex)
                    {
                        if (log != null)
                        {
                            log.Append("Parsing input data as XML failed: " + CryptoException.GetMessage(ex) + "\r\n");
                        }
                    }
                }
                // Reached only after every earlier attempt failed; PPK key files are parsed from
                // text and may need password.
                if (!parsed)
                {
                    try
                    {
                        KeyMaterialStore textKey = new KeyMaterialStore();
                        CertificateInputParser.ImportPuttyPrivateKey(textKey, text, password);
                        if (format != null)
                        {
                            format[0] = (isInline ? 15 : 14);
                        }
                        StoreEntry keyEntry = new StoreEntry();
                        keyEntry.Key = textKey;
                        keyEntry.RawBytes = StringHelper.ToAsciiBytes(CertificateInputParser.ExportPrivateKeyPem(textKey));
                        store.AddEntry(keyEntry);
                        if (log != null)
                        {
                            log.Append("Successfully parsed ASCII input data as PPK.\r\n");
                        }
                        parsed = true;
                    }
                    catch (Exception ex)
                    {
                        if (log != null)
                        {
                            log.Append("Parsing input data as PPK failed: " + CryptoException.GetMessage(ex) + "\r\n");
                        }
                        // A failure whose message equals ExportErrorMessage ends parsing with
                        // format set to PPK, without trying JWK or SSH.
                        if (CryptoException.GetMessage(ex).Equals(CertificateInputParser.ExportErrorMessage))
                        {
                            if (format != null)
                            {
                                format[0] = (isInline ? 15 : 14);
                            }
                            return;
                        }
                    }
                }
                // JWK parsing takes only the text and no password.
                if (!parsed)
                {
                    try
                    {
                        KeyMaterialStore textKey = new KeyMaterialStore();
                        CertificateInputParser.ImportJwkKey(textKey, text);
                        if (format != null)
                        {
                            format[0] = (isInline ? 19 : 18);
                        }
                        StoreEntry keyEntry = new StoreEntry();
                        keyEntry.Key = textKey;
                        keyEntry.RawBytes = StringHelper.ToAsciiBytes(CertificateInputParser.ExportPrivateKeyPem(textKey));
                        store.AddEntry(keyEntry);
                        if (log != null)
                        {
                            log.Append("Successfully parsed ASCII input data as JWK.\r\n");
                        }
                        parsed = true;
                    }
                    catch (Exception ex)
                    {
                        if (log != null)
                        {
                            log.Append("Parsing input data as JWK failed: " + CryptoException.GetMessage(ex) + "\r\n");
                        }
                    }
                }
                // A single-line SSH public key is tried next; unlike the other pairs, these use 10
                // for inline data and 13 for file data.
                if (!parsed)
                {
                    try
                    {
                        KeyMaterialStore textKey = new KeyMaterialStore();
                        CertificateInputParser.ImportSshPublicKeyLine(textKey, text);
                        if (format != null)
                        {
                            format[0] = (isInline ? 10 : 13);
                        }
                        StoreEntry keyEntry = new StoreEntry();
                        keyEntry.Key = textKey;
                        keyEntry.RawBytes = StringHelper.ToAsciiBytes(CertificateInputParser.ExportPrivateKeyPem(textKey));
                        store.AddEntry(keyEntry);
                        if (log != null)
                        {
                            log.Append("Successfully parsed ASCII input data as OpenSSH public key.\r\n");
                        }
                        parsed = true;
                    }
                    catch (Exception ex)
                    {
                        if (log != null)
                        {
                            log.Append("Parsing input data as OpenSSH public key failed: " + CryptoException.GetMessage(ex) + "\r\n");
                        }
                    }
                }
                // The final attempt reads data rather than text, so base64-decoded input is parsed
                // here as a headerless SSH public key blob.
                if (!parsed)
                {
                    try
                    {
                        KeyMaterialStore textKey = new KeyMaterialStore();
                        CertificateInputParser.ImportSshPublicKeyBlob(textKey, data);
                        if (format != null)
                        {
                            format[0] = (isInline ? 10 : 13);
                        }
                        StoreEntry keyEntry = new StoreEntry();
                        keyEntry.Key = textKey;
                        keyEntry.RawBytes = StringHelper.ToAsciiBytes(CertificateInputParser.ExportPrivateKeyPem(textKey));
                        store.AddEntry(keyEntry);
                        if (log != null)
                        {
                            log.Append("Successfully parsed ASCII input data as SSH public key without header.\r\n");
                        }
                        parsed = true;
                    }
                    catch (Exception ex)
                    {
                        if (log != null)
                        {
                            log.Append("Parsing input data as SSH public key without header failed: " + CryptoException.GetMessage(ex) + "\r\n");
                        }
                    }
                }
                // With no log, total failure leaves the store empty and format at 0 with no other
                // signal.
                if (!parsed && log != null)
                {
                    log.Append("All attempts to parse the input data failed.\n");
                }
            }
        }

        /// <summary>
        /// Returns true when value, ignoring surrounding whitespace, is base64 text: only A-Z, a-z,
        /// 0-9, '+' and '/' characters, broken only by whitespace runs that contain a line break.
        /// An optional one or two '=' may follow, and the total of data and padding characters must
        /// be a non-zero multiple of 4. For example, "QUJD\nREVG" gives count 8 and passes, "QUJD
        /// REVG" fails because its gap has no newline, and "QUJDRA=" fails with count 7.
        /// </summary>
        public static bool IsBase64Text2(string value)
        {
            int position = 0;
            int length = value.Length;
            char c = ' ';
            // Input that is empty or all whitespace returns false here.
            position = CertificateInputParser.SkipWhitespace(value, position);
            if (position >= length)
            {
                return false;
            }
            int count = 0;
            bool hadNewLine = false;
            // Each pass consumes a run of base64 characters and then decides what the stopping
            // character c allows.
            while (true)
            {
                // Characters are checked by exclusion: anything that is not '/', '+', a digit or
                // an ASCII letter ends the run, and c keeps that character.
                while (position < length)
                {
                    c = value[position];
                    if (c != '/' && c != '+')
                    {
                        if (c < '0' || c > '9')
                        {
                            if (c < 'a' || c > 'z')
                            {
                                if (c < 'A' || c > 'Z')
                                {
                                    break;
                                }
                            }
                        }
                    }
                    position++;
                    count++;
                }
                // Reaching the end inside a run means no padding, so only the count check remains.
                if (position >= length)
                {
                    break;
                }
                // A whitespace gap is allowed only if it contains CR or LF; gaps made only of
                // spaces or tabs make the text fail.
                if (c.Equals(' ') || c.Equals('\t') || c.Equals('\r') || c.Equals('\n'))
                {
                    hadNewLine = false;
                    // c is refreshed only while in bounds, so when the gap runs to the end of
                    // value the loop stops on the position check.
                    while (position < length && (c.Equals(' ') || c.Equals('\t') || c.Equals('\r') || c.Equals('\n')))
                    {
                        hadNewLine = (hadNewLine || c.Equals('\r') || c.Equals('\n'));
                        position++;
                        if (position < length)
                        {
                            c = value[position];
                        }
                    }
                    if (position >= length)
                    {
                        break;
                    }
                    if (!hadNewLine)
                    {
                        return false;
                    }
                }
                else if (c.Equals('='))
                {
                    // Padding counts toward the total, so "QUJDRA==" has count 8 and passes.
                    // Scanning stops after at most two '=' characters, and anything but whitespace
                    // after them fails the end check.
                    position++;
                    count++;
                    if (position < length && value[position] == '=')
                    {
                        position++;
                        count++;
                    }
                    break;
                }
                else
                {
                    // Any other character, such as '-' or '.', means the text is not base64.
                    return false;
                }
            }
            position = CertificateInputParser.SkipWhitespace(value, position);
            // Only trailing whitespace may follow the last accepted character.
            return (position >= length && count > 0 && count % 4 == 0);
        }

        /// <summary>
        /// Maps a format code to a display label. Each pair of codes shares one label; ParseInput
        /// uses the odd code of a pair for inline data and the even one for file data, except SSH
        /// public keys, which use 10 inline and 13 from file. Code 99 gives "Auto", and any code
        /// not listed gives "Unknown".
        /// </summary>
        public static string FormatLabel(int format)
        {
            string result;
            switch (format)
            {
            case 0:
                result = "User";
                break;
            case 1:
                result = "Machine";
                break;
            case 2:
            case 3:
                result = "PFX";
                break;
            case 4:
            case 5:
                result = "JKS";
                break;
            case 6:
            case 7:
                result = "PEM";
                break;
            case 8:
            case 9:
                result = "Public Key";
                break;
            case 11:
            case 12:
                result = "P7B";
                break;
            case 10:
            case 13:
                result = "SSH Public Key";
                break;
            case 14:
            case 15:
                result = "PPK";
                break;
            case 16:
            case 17:
                result = "XML";
                break;
            case 18:
            case 19:
                result = "JWK";
                break;
            case 99:
                result = "Auto";
                break;
            default:
                result = "Unknown";
                break;
            }
            return result;
        }

        /// <summary>
        /// Splits pemText into pieces, each starting at a BEGIN CERTIFICATE marker. Text before the
        /// first marker becomes its own first piece, and text with no marker yields one piece
        /// holding all of it. For "X" followed by two certificates, the result is "X", the first
        /// certificate and the second certificate.
        /// </summary>
        public static string[] SplitPemCertificates(string pemText)
        {
            StringList list = new StringList();
            int startIndex = 0;
            int num = 0;
            while (true)
            {
                // The search starts at num, which is one past the last hit, so a marker at
                // position 0 is found but not split off.
                num = pemText.IndexOf("-----BEGIN CERTIFICATE-----", num);
                // A marker after the current piece's start closes that piece. A marker exactly at
                // startIndex (only possible at 0) adds nothing and just advances the search.
                if (num > startIndex)
                {
                    list.Add(StringHelper.SubstringRange(pemText, startIndex, num));
                    startIndex = num;
                }
                else if (num < 0)
                {
                    // startIndex never goes below 0, so the remaining tail is always added as the
                    // last piece.
                    if (startIndex >= 0)
                    {
                        list.Add(StringHelper.SubstringFrom(pemText, startIndex));
                    }
                    break;
                }
                // Moving one past the hit keeps IndexOf from finding the same marker again.
                num++;
            }
            return list.ToArray();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Fetches url with an HTTP GET and returns the body bytes. Any exception is swallowed, so
        /// a failed request returns whatever was buffered, often nothing, and callers see an empty
        /// array rather than an error.
        /// </summary>
        private static byte[] DownloadBytes(string url)
        {
            HttpWebRequest httpWebRequest = null;
            HttpWebResponse httpWebResponse = null;
            MemoryStream memoryStream = new MemoryStream();
            byte[] result;
            try
            {
                httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
                httpWebRequest.Method = "GET";
                // Redirects are followed, so a CRL URL that forwards elsewhere still yields the
                // final body.
                httpWebRequest.AllowAutoRedirect = true;
                httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                // Only a 200 response has its body read; any other status that does not throw
                // returns an empty array.
                if (httpWebResponse.StatusCode == HttpStatusCode.OK)
                {
                    Stream responseStream = httpWebResponse.GetResponseStream();
                    byte[] buffer = new byte[4096];
                    // The body is copied in 4096-byte chunks until Read returns 0.
                    for (int i = responseStream.Read(buffer, 0, buffer.Length); i > 0; i = responseStream.Read(buffer, 0, buffer.Length))
                    {
                        memoryStream.Write(buffer, 0, i);
                    }
                }
            }
            catch
            {
            }
            finally
            {
                if (httpWebResponse != null)
                {
                    // The response is closed in all cases, including after a failed read.
                    httpWebResponse.Close();
                }
            }
            // The array is built after the try block, so the return value comes from the memory
            // stream whatever happened above.
            result = memoryStream.ToArray();
            return result;
        }

        /// <summary>
        /// Same as VerifyCertificateChainEx with the revocation check turned off.
        /// </summary>
        public static uint VerifyCertificateChain(ChainCertEntry certificate, HeaderList chain, string caCertificates, string usage, int flags, string serverName, string signatureAlgorithms, string[] errorText, string[] statusText)
        {
            return CertificateInputParser.VerifyCertificateChainEx(certificate, chain, caCertificates, usage, flags, serverName, signatureAlgorithms, errorText, statusText, false);
        }

        /// <summary>
        /// Checks certificate step by step and returns a ChainStatus code, putting a readable
        /// reason in statusText[0]. errorText[0] is written only when chain building throws. The
        /// validity, trust and revocation results can be replaced by later steps: the server name
        /// check runs only while the status is still Ok, while the signature-algorithm check runs
        /// regardless and returns 280 directly when it fails. chain holds PEM strings;
        /// caCertificates is a concatenated PEM list used as the trusted set.
        /// </summary>
        public static uint VerifyCertificateChainEx(ChainCertEntry certificate, HeaderList chain, string caCertificates, string usage, int flags, string serverName, string signatureAlgorithms, string[] errorText, string[] statusText, bool checkRevocation)
        {
            uint num = ChainStatus.Ok;
            statusText[0] = "OK";
            // Bit 1 of flags skips the validity-period check; the same flags are also passed to
            // ChainBuilder.Verify.
            if ((flags & 1) == 0)
            {
                int validity = certificate.CheckValidity();
                if (validity != 0)
                {
                    statusText[0] = "A required certificate is not within its validity period.";
                    num = ChainStatus.NotTimeValid;
                }
            }
            // The chain PEM strings are joined with CRLF into one text so they can be loaded as a
            // single entry.
            string chainText = "";
            for (int i = 0; i < chain.GetCount(); i++)
            {
                if (chainText.Length > 0)
                {
                    chainText += "\r\n";
                }
                chainText += (string)chain.GetItem(i);
            }
            try
            {
                ChainBuilder builder = new ChainBuilder();
                ChainCertEntry chainEntry = certificate;
                // With more than one chain item, the combined chain text replaces the single
                // certificate as the entry to verify, keeping the leaf's subject.
                if (chain.GetCount() > 1 && chainText.Length > 0)
                {
                    chainEntry = new ChainCertEntry(9, chainText, "", certificate.GetSubject());
                }
                // Trust and revocation are checked only if the validity check passed, so an
                // expired certificate reports NotTimeValid without building a chain.
                if (num == ChainStatus.Ok)
                {
                    if (!StringHelper.IsNullOrEmpty(caCertificates))
                    {
                        // Each PEM piece of caCertificates becomes a trusted entry. Without CA
                        // text, the builder is used without calling SetTrustedCertificates.
                        string[] pems = CertificateInputParser.SplitPemCertificates(caCertificates);
                        HeaderList trusted = new HeaderList();
                        for (int i = 0; i < pems.Length; i++)
                        {
                            trusted.Add(new ChainCertEntry(7, pems[i], "", "*"));
                        }
                        builder.SetTrustedCertificates(trusted);
                    }
                    // Any non-zero result from Verify is reported as UntrustedRoot, whatever the
                    // builder's specific reason.
                    if (builder.Verify(chainEntry, usage, flags) != 0)
                    {
                        num = ChainStatus.UntrustedRoot;
                        statusText[0] = "A certification chain processed correctly but terminated in a root certificate not trusted by the trust provider.";
                    }
                    // Revocation is checked even when trust verification failed, and a revocation
                    // error overwrites the UntrustedRoot status.
                    if (checkRevocation)
                    {
                        try
                        {
                            // The leaf is checked with index 0; chain items from index 1 are then
                            // each checked with their own index, which CheckRevocation uses as the
                            // starting point when searching for the CRL issuer.
                            CertificateInputParser.CheckRevocation(certificate, 0, chainEntry, chain, caCertificates);
                            for (int i = 1; i < chain.GetCount(); i++)
                            {
                                ChainCertEntry entry = new ChainCertEntry(9, (string)chain.GetItem(i), "", "*");
                                CertificateInputParser.CheckRevocation(entry, i, chainEntry, chain, caCertificates);
                            }
                            if (!StringHelper.IsNullOrEmpty(caCertificates))
                            {
                                string[] pems = CertificateInputParser.SplitPemCertificates(caCertificates);
                                for (int i = 1; i < pems.Length; i++)
                                {
                                    ChainCertEntry entry = new ChainCertEntry(9, pems[i], "", "*");
                                    CertificateInputParser.CheckRevocation(entry, i, chainEntry, chain, caCertificates);
                                }
                            }
                        }
                        catch (CryptoException ex)
                        {
                            // The CryptoException's code and description become the result, for
                            // example 280 for a revoked certificate or a CRL signature mismatch.
                            num = (uint)ex.GetCode();
                            statusText[0] = ex.GetDescription();
                        }
                    }
                }
            }
            catch (Exception ex2)
            {
                // Other exceptions, including non-crypto failures during revocation, land here.
                // They turn the status into UntrustedRoot only if no earlier step had already set
                // a failure.
                errorText[0] = "Error verifying certificate chain: " + CryptoException.GetMessage(ex2);
                if (num == ChainStatus.Ok)
                {
                    num = ChainStatus.UntrustedRoot;
                    statusText[0] = errorText[0];
                }
            }
            // The server name must match either the subject or one of the subject alternative
            // names; on a mismatch the status becomes 275.
            if (num == ChainStatus.Ok && !StringHelper.IsNullOrEmpty(serverName))
            {
                if (!ChainStatus.MatchesSubject(certificate.GetSubject(), serverName) && !ChainStatus.MatchesAltNames(certificate.GetAltNames(), serverName))
                {
                    num = 275u;
                    statusText[0] = "Server name does not match server certificate";
                }
            }
            // When signatureAlgorithms is given, the certificate's signature algorithm name is
            // mapped to a hash and signature pair and checked against that list. This check
            // returns 280 directly, replacing any earlier status.
            if (!StringHelper.IsNullOrEmpty(signatureAlgorithms) && certificate != null && certificate.GetSignatureAlgorithm() != null)
            {
                string algorithm = certificate.GetSignatureAlgorithm().Trim();
                bool allowed;
                // Names are compared case-insensitively. Several spellings map to the same pair;
                // for example, both "sha1RSA" and "RSA_SHA1RSA" become sha1 with rsa.
                if (StringHelper.EqualsIgnoreCase(algorithm, "sha1RSA"))
                {
                    allowed = CertificateInputParser.AllowsSignatureAlgorithm(signatureAlgorithms, "sha1", "rsa");
                }
                else if (StringHelper.EqualsIgnoreCase(algorithm, "DATA_STRUCTURE"))
                {
                    allowed = CertificateInputParser.AllowsSignatureAlgorithm(signatureAlgorithms, "sha1", "dsa");
                }
                else if (StringHelper.EqualsIgnoreCase(algorithm, "dsa-with-sha256"))
                {
                    allowed = CertificateInputParser.AllowsSignatureAlgorithm(signatureAlgorithms, "sha256", "dsa");
                }
                else if (StringHelper.EqualsIgnoreCase(algorithm, "RSA_MD5"))
                {
                    allowed = CertificateInputParser.AllowsSignatureAlgorithm(signatureAlgorithms, "md5", "rsa");
                }
                else if (StringHelper.EqualsIgnoreCase(algorithm, "RSA_MD5RSA"))
                {
                    allowed = CertificateInputParser.AllowsSignatureAlgorithm(signatureAlgorithms, "md5", "rsa");
                }
                else if (StringHelper.EqualsIgnoreCase(algorithm, "RSA_SHA1RSA"))
                {
                    allowed = CertificateInputParser.AllowsSignatureAlgorithm(signatureAlgorithms, "sha1", "rsa");
                }
                else if (StringHelper.EqualsIgnoreCase(algorithm, "RSA_SHA256RSA"))
                {
                    allowed = CertificateInputParser.AllowsSignatureAlgorithm(signatureAlgorithms, "sha256", "rsa");
                }
                else if (StringHelper.EqualsIgnoreCase(algorithm, "RSA_SHA384RSA"))
                {
                    allowed = CertificateInputParser.AllowsSignatureAlgorithm(signatureAlgorithms, "sha384", "rsa");
                }
                else if (StringHelper.EqualsIgnoreCase(algorithm, "RSA_SHA512RSA"))
                {
                    allowed = CertificateInputParser.AllowsSignatureAlgorithm(signatureAlgorithms, "sha512", "rsa");
                }
                else if (StringHelper.EqualsIgnoreCase(algorithm, "RSA_SHA224RSA"))
                {
                    allowed = CertificateInputParser.AllowsSignatureAlgorithm(signatureAlgorithms, "sha224", "rsa");
                }
                else if (StringHelper.EqualsIgnoreCase(algorithm, "ECDSA_SHA1"))
                {
                    allowed = CertificateInputParser.AllowsSignatureAlgorithm(signatureAlgorithms, "sha1", "ecdsa");
                }
                else if (StringHelper.EqualsIgnoreCase(algorithm, "ECDSA_SHA224"))
                {
                    allowed = CertificateInputParser.AllowsSignatureAlgorithm(signatureAlgorithms, "sha224", "ecdsa");
                }
                else if (StringHelper.EqualsIgnoreCase(algorithm, "ECDSA_SHA256"))
                {
                    allowed = CertificateInputParser.AllowsSignatureAlgorithm(signatureAlgorithms, "sha256", "ecdsa");
                }
                else if (StringHelper.EqualsIgnoreCase(algorithm, "ECDSA_SHA384"))
                {
                    allowed = CertificateInputParser.AllowsSignatureAlgorithm(signatureAlgorithms, "sha384", "ecdsa");
                }
                else if (StringHelper.EqualsIgnoreCase(algorithm, "ECDSA_SHA512"))
                {
                    allowed = CertificateInputParser.AllowsSignatureAlgorithm(signatureAlgorithms, "sha512", "ecdsa");
                }
                else
                {
                    // An algorithm name not in the table fails even if the allowed list contains
                    // "all-all".
                    statusText[0] = "Unrecognized server certificate signature algorithm (" + algorithm + ").";
                    return 280u;
                }
                // A known algorithm that the list does not allow also returns 280, and the message
                // quotes the allowed list.
                if (!allowed)
                {
                    statusText[0] = "Unsupported certificate signature algorithm (" + algorithm + "). Supported signature algorithms: " + signatureAlgorithms;
                    return 280u;
                }
            }
            return num;
        }

        /// <summary>
        /// Checks certificate against each HTTP or HTTPS CRL distribution point it lists, and
        /// throws CryptoException 280 when a CRL's signature does not verify or when the CRL lists
        /// the certificate's serial number. Returning normally means no usable CRL listed it. The
        /// issuer is first looked up in the built chain starting at index, then among the CA
        /// certificates.
        /// </summary>
        private static void CheckRevocation(ChainCertEntry certificate, int index, ChainCertEntry chainEntry, HeaderList chain, string caCertificates)
        {
            // A certificate with no distribution points produces no check at all.
            HeaderList crlUrls = certificate.GetCrlDistributionPoints();
            for (int i = 0; i < crlUrls.GetCount(); i++)
            {
                string url = ((string)crlUrls.GetItem(i)).Trim();
                if (url.StartsWith("http://") || url.StartsWith("https://"))
                {
                    AuthSafeParser crl = new AuthSafeParser();
                    // DownloadBytes returns an empty array on a failed download, and that array is
                    // what the parser receives.
                    crl.Parse(CertificateInputParser.DownloadBytes(url));
                    ChainCertEntry issuer = null;
                    // The chain is searched only when more than one chain item was supplied,
                    // starting at this certificate's own index; issuers are matched by comparing
                    // the CRL issuer name with the candidate's normalized subject.
                    if (chain.GetCount() > 1)
                    {
                        ChainCertEntry[] entries = chainEntry.GetChain();
                        int num = index;
                        while (num < entries.Length)
                        {
                            ChainCertEntry candidate = entries[num];
                            string candidateName = CertificateInputParser.NormalizeName(candidate.GetSubject());
                            if (crl.IssuerName.Equals(candidateName))
                            {
                                issuer = candidate;
                                break;
                            }
                            num++;
                        }
                    }
                    // The CA list is the fallback, searched in order with the first name match
                    // winning.
                    if (issuer == null && !StringHelper.IsNullOrEmpty(caCertificates))
                    {
                        string[] pems = CertificateInputParser.SplitPemCertificates(caCertificates);
                        for (int j = 0; j < pems.Length; j++)
                        {
                            ChainCertEntry candidate = new ChainCertEntry(7, pems[j], "", "*");
                            string candidateName = CertificateInputParser.NormalizeName(candidate.GetSubject());
                            if (crl.IssuerName.Equals(candidateName))
                            {
                                issuer = candidate;
                                break;
                            }
                        }
                    }
                    // A list whose issuer is not found cannot be verified, so it is not used.
                    if (issuer == null)
                    {
                        continue;
                    }
                    // The CRL's signed data must verify under the issuer found; a mismatch throws
                    // rather than skipping this CRL.
                    if (!CertificateInputParser.VerifySignature(crl.Signature, crl.SignedData, crl.AlgorithmOid, issuer))
                    {
                        throw new CryptoException(280, "Server CRL cert signature mismatched.");
                    }
                    if (crl.Certificates.GetCount() != 0)
                    {
                        // The certificate's serial number is decoded to bytes and compared byte by
                        // byte with each revoked serial in the CRL.
                        byte[] serialNumber = StringHelper.DecodeSerialNumber(certificate.GetSerialNumber());
                        for (int j = 0; j < crl.Certificates.GetCount(); j++)
                        {
                            // crl.Certificates and crl.CertificateNames are read at the same index
                            // j, so the message uses the entry paired with the matching serial as
                            // the revocation date.
                            if (CertificateInputParser.ByteArraysEqual((byte[])crl.Certificates.GetItem(j), serialNumber))
                            {
                                throw new CryptoException(280, "The certificate was revoked. The revocation date is: " + crl.CertificateNames.GetItem(j));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decides whether allowedList, a comma-separated list of "hash-signature" entries such as
        /// "sha256-rsa, all-ecdsa", permits the hashName and signatureName pair. Entries are
        /// lower-cased, and "all" is a wildcard on either side. The two halves are matched
        /// separately and each stays true once set, so they may come from different entries: for
        /// "sha1-dsa, sha256-rsa" the pair sha1 with rsa is allowed, its hash taken from the first
        /// entry and its signature from the second.
        /// </summary>
        private static bool AllowsSignatureAlgorithm(string allowedList, string hashName, string signatureName)
        {
            // Empty pieces and surrounding spaces are dropped, so "sha1-rsa, ,sha256-rsa" yields
            // two entries.
            string[] entries = StringHelper.SplitAndTrim(allowedList, ",", true, true);
            bool hashAllowed = false;
            bool signatureAllowed = false;
            for (int i = 0; i < entries.Length; i++)
            {
                string[] parts = StringHelper.SplitAndTrim(entries[i], "-", true, true);
                // Entries that do not split into exactly two parts on '-', such as "sha256" or
                // "a-b-c", are ignored.
                if (parts.Length == 2)
                {
                    string hash = parts[0].Trim().ToLower();
                    string signature = parts[1].Trim().ToLower();
                    // Each known hash name matches only when it equals hashName, which callers
                    // pass in lower case.
                    if (!hashAllowed)
                    {
                        if (hash.Equals("none") && hash.Equals(hashName))
                        {
                            hashAllowed = true;
                        }
                        else if (hash.Equals("md5") && hash.Equals(hashName))
                        {
                            hashAllowed = true;
                        }
                        else if (hash.Equals("sha1") && hash.Equals(hashName))
                        {
                            hashAllowed = true;
                        }
                        else if (hash.Equals("sha224") && hash.Equals(hashName))
                        {
                            hashAllowed = true;
                        }
                        else if (hash.Equals("sha256") && hash.Equals(hashName))
                        {
                            hashAllowed = true;
                        }
                        else if (hash.Equals("sha384") && hash.Equals(hashName))
                        {
                            hashAllowed = true;
                        }
                        else if (hash.Equals("sha512") && hash.Equals(hashName))
                        {
                            hashAllowed = true;
                        }
                        else if (hash.Equals("all"))
                        {
                            // "all" in the hash position accepts any requested hash.
                            hashAllowed = true;
                        }
                    }
                    if (!signatureAllowed)
                    {
                        if (signature.Equals("anonymous") && signature.Equals(signatureName))
                        {
                            signatureAllowed = true;
                        }
                        else if (signature.Equals("rsa") && signature.Equals(signatureName))
                        {
                            signatureAllowed = true;
                        }
                        else if (signature.Equals("dsa") && signature.Equals(signatureName))
                        {
                            signatureAllowed = true;
                        }
                        else if (signature.Equals("ecdsa") && signature.Equals(signatureName))
                        {
                            signatureAllowed = true;
                        }
                        else if (signature.Equals("all"))
                        {
                            signatureAllowed = true;
                        }
                    }
                    // The scan stops as soon as both halves have been matched.
                    if (hashAllowed && signatureAllowed)
                    {
                        break;
                    }
                }
            }
            // An empty list, or one with no valid entries, returns false.
            return hashAllowed && signatureAllowed;
        }

        #endregion
    }
}
