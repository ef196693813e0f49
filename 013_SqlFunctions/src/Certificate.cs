/*
 * Parses and formats dates with a fixed list of en-US patterns, wraps a stream for byte-level
 * reading and writing, and represents a certificate loaded from one of several store kinds. A
 * Certificate is either built empty and editable, or built from a store type, store bytes,
 * password and subject. In that second case the settings string is applied first, then CreateStore
 * picks a store implementation, opens it and loads the certificate details into info. Most
 * accessors read from info or certStore and fall back to empty values when it is null. Validity
 * checks format and reparse dates through DateValue, so every date string involved must match one
 * of its patterns.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using Microsoft.Win32;

namespace SqlFunctions
{
    /// <summary>
    /// Holds one DateTime and formats it through the shared en-US rules in FormatDate, so instance
    /// output and static parsing agree on culture.
    /// </summary>
    internal sealed class DateValue
    {
        private DateTime value;

        /// <summary>
        /// Formats the current local time; DateValue() defaults to DateTime.Now.
        /// </summary>
        public static string FormatNow(string format)
        {
            string text = new DateValue().FormatValue(format);
            return text;
        }

        /// <summary>
        /// ParseExact tries these patterns as a set, so a string is accepted if any one of them
        /// matches. "MM/dd/yyyy HH:mm:ss" and "dd-MMM-yyyy HH:mm:ss" are included, so output from
        /// ToString and CompareValidity can be parsed back.
        /// </summary>
        public static string[] DateFormats = new string[]{"ddd, d MMM yy HH:mm:ss zzz", "ddd, d MMM yyyy HH:mm:ss zzz", "d MMM yy HH:mm:ss zzz", "d MMM yyyy HH:mm:ss zzz", "MM/dd/yyyy HH:mm:ss", "ddd, d MMM yy HH:mm:ss zz", "ddd, d MMM yyyy HH:mm:ss zz", "ddd, d MMM yy HH:mm:ss zzz", "ddd, d MMM yyyy HH:mm:ss zzz", "ddd, d MMM yy HH:mm:ss z", "ddd, d MMM yyyy HH:mm:ss z", "ddd, dd MMM yyyy HH:mm:ss 'GMT'", "dddd, MMMM dd, yyyy h:mm:ss tt", "dddd, MMMM dd yyyy h:mm tt", "R", "s", "U", "u", "G", "g", "F", "f", "yyMMddHHmmssZ", "yyyyMMddHHmmssZ", "yyMMddHHmmsszzzz", "yyyyMMddHHmmsszzzz", "yyyyMMddHHmmssffff", "dd-MMM-yyyy HH:mm:ss"};
        /// <summary>
        /// Parsing and formatting always use en-US month and day names, whatever the machine
        /// culture is.
        /// </summary>
        private static DateTimeFormatInfo UsFormat = new CultureInfo("en-US").DateTimeFormat;

        /// <summary>
        /// Default entry point: parses against DateFormats with the daylight-saving adjustment
        /// turned on.
        /// </summary>
        internal static DateTime ParseDateString(string text)
        {
            DateTime date = ParseDateWithAdjust(text, true);
            return date;
        }

        internal static DateTime ParseDateWithAdjust(string text, bool adjustDaylight)
        {
            DateTime date = ParseExactDate(text, DateFormats, adjustDaylight);
            return date;
        }

        /// <summary>
        /// Parses with leading, trailing and inner white space allowed, then may shift the result
        /// by one hour. Any parse failure, including a null or empty text, is turned into
        /// TlsException 202.
        /// </summary>
        internal static DateTime ParseExactDate(string text, string[] formats, bool adjustDaylight)
        {
            DateTime date;
            try
            {
                date = DateTime.ParseExact(text, formats, (IFormatProvider)UsFormat, DateTimeStyles.AllowWhiteSpaces);
                // The adjustment is skipped when SynchronizedComponent.IsNonWindowsMono() is true,
                // because it depends on the Windows registry.
                if (adjustDaylight && !SynchronizedComponent.IsNonWindowsMono())
                {
                    try
                    {
                        RegistryKey key = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\TimeZoneInformation");
                        if (key != null)
                        {
                            // A missing DisableAutoDaylightTimeSet value is read as 0, so the
                            // adjustment stays on unless the value is exactly 1.
                            bool autoDaylightDisabled = ((int)(key.GetValue("DisableAutoDaylightTimeSet", (object)0))) == 1;
                            if (!autoDaylightDisabled)
                            {
                                TimeZone zone = TimeZone.CurrentTimeZone;
                                // Moves the parsed time onto the current daylight-saving offset.
                                // For example, a July date parsed during a northern winter is
                                // shifted back one hour, and a January date parsed during summer
                                // is shifted forward one hour. When both times share the same DST
                                // state, nothing changes.
                                if (zone.IsDaylightSavingTime(date) && !zone.IsDaylightSavingTime(DateTime.Now))
                                {
                                    date = date.AddHours(-1.0);
                                }
                                else if (!zone.IsDaylightSavingTime(date) && zone.IsDaylightSavingTime(DateTime.Now))
                                {
                                    date = date.AddHours(1.0);
                                }
                            }
                            key.Close();
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception)
            {
                throw new TlsException(202, "Date string is in an unknown format.");
            }

            return date;
        }

        /// <summary>
        /// Formats with en-US rules, then removes the colon from any numeric offset, so "+05:30"
        /// becomes "+0530". An invalid format string ends in TlsException 202, because the catch
        /// falls through to the throw.
        /// </summary>
        internal static string FormatDate(DateTime date, string format)
        {
            try
            {
                string text = date.ToString(format, (IFormatProvider)UsFormat);
                return RegexReplacer.Replace(text, "([+-]\\d\\d):(\\d\\d)", "$1$2");
            }
            catch (Exception)
            {
            }
            throw new TlsException(202, "Could not understand date format string.");
        }

        private static DateTime ZeroDate = new DateTime(0L);
        public DateValue() : this(DateTime.Now) { }
        public DateValue(DateTime date)
        {
            value = date;
        }

        /// <summary>
        /// Treats the argument as milliseconds since the Unix epoch in UTC and stores it as local
        /// time; for example, 86400000 is 1970-01-02 00:00 UTC, converted to the local zone.
        /// </summary>
        public DateValue(long milliseconds)
        {
            DateTime date = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            date = date.AddMilliseconds((double)milliseconds);
            value = date.ToLocalTime();
        }

        /// <summary>
        /// Uses a pattern that is also in DateFormats, so ParseDateString can read the result back.
        /// </summary>
        public override string ToString()
        {
            string text = this.FormatValue("MM/dd/yyyy HH:mm:ss");
            return text;
        }

        public string FormatValue(string format)
        {
            string text = FormatDate(this.GetValue(), format);
            return text;
        }

        public DateTime GetValue()
        {
            DateTime date = value;
            return date;
        }
    }

    /// <summary>
    /// Wraps a Stream with read and write helpers; the implicit conversions let it stand in for a
    /// Stream and back, and a null maps to null in both directions.
    /// </summary>
    internal class StreamWrapper2
    {
        protected internal Stream BaseStream;
        internal StreamWrapper2(Stream stream)
        {
            BaseStream = stream;
        }

        /// <summary>
        /// Without a stream argument, the wrapper writes to a new in-memory buffer, which
        /// ToByteArray and ReadToEnd can return.
        /// </summary>
        internal StreamWrapper2() : this((Stream)new MemoryStream()) { }
        public static implicit operator Stream (StreamWrapper2 wrapper)
        {
            Stream stream = wrapper != null ? wrapper.BaseStream : null;
            return stream;
        }

        public static implicit operator StreamWrapper2 (Stream stream)
        {
            StreamWrapper2 wrapper = stream == null ? null : new StreamWrapper2(stream);
            return wrapper;
        }

        public virtual bool IsSeekable()
        {
            bool canSeek = BaseStream.CanSeek;
            return canSeek;
        }

        /// <summary>
        /// Bytes left between Position and Length. The mask keeps the result non-negative within
        /// int range; for example, Length 10 and Position 4 give 6. It needs a seekable stream,
        /// since Length and Position are read.
        /// </summary>
        public virtual int RemainingLength()
        {
            int remaining = (int)(BaseStream.Length - BaseStream.Position & 2147483647L);
            return remaining;
        }

        /// <summary>
        /// Seeks relative to the current position, so the argument is a skip distance, not an
        /// absolute offset; it returns the new absolute position.
        /// </summary>
        public virtual long SeekTo(long offset)
        {
            long position = BaseStream.Seek(offset, SeekOrigin.Current);
            return position;
        }

        public virtual int ReadByte()
        {
            int value = BaseStream.ReadByte();
            return value;
        }

        public virtual int ReadBuffer(byte[] buffer)
        {
            int count = ReadChunk(buffer, 0, buffer.Length);
            return count;
        }

        /// <summary>
        /// Returns -1 instead of 0 when the stream has no more data, so callers test for a negative
        /// result to detect the end.
        /// </summary>
        public virtual int ReadChunk(byte[] buffer, int offset, int count)
        {
            int read = BaseStream.Read(buffer, offset, count);
            int result = read == 0 ? -1 : read;
            return result;
        }

        public virtual void WriteString(string text)
        {
            this.WriteBytes(StringUtil.GetBytes(text));
        }

        public virtual void WriteInt(int value)
        {
            BaseStream.WriteByte((byte)value);
        }

        public virtual void WriteLong(long value)
        {
            BaseStream.WriteByte((byte)value);
        }

        public virtual void WriteChar(char value)
        {
            BaseStream.WriteByte((byte)value);
        }

        public virtual void WriteChunk(byte[] buffer, int offset, int count)
        {
            BaseStream.Write(buffer, offset, count);
        }

        public virtual void WriteBytes(byte[] buffer)
        {
            WriteChunk(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Only a MemoryStream can give its bytes back; for any other stream this returns null.
        /// </summary>
        public virtual byte[] ToByteArray()
        {
            byte[] bytes = BaseStream is MemoryStream ? ((MemoryStream)BaseStream).ToArray() : null;
            return bytes;
        }

        public virtual void CloseStream()
        {
            if (BaseStream != null)
            {
                BaseStream.Close();
            }
        }

        public virtual void Flush()
        {
            BaseStream.Flush();
        }

        /// <summary>
        /// For a MemoryStream, ToArray returns the whole buffer regardless of the current position.
        /// Any other stream is read from its current position to the end in 16 KB chunks.
        /// </summary>
        public virtual byte[] ReadToEnd()
        {
            if (BaseStream is MemoryStream)
            {
                return ((MemoryStream)BaseStream).ToArray();
            }

            using (MemoryStream buffer = new MemoryStream())
            {
                byte[] chunk = new byte[16384];
                int count;
                while ((count = BaseStream.Read(chunk, 0, chunk.Length)) > 0)
                {
                    buffer.Write(chunk, 0, count);
                }

                return buffer.ToArray();
            }
        }
    }

    /// <summary>
    /// One certificate extension: an identifier string, its encoded value bytes and a critical
    /// flag. An instance made through the constructor keeps the references it was given.
    /// </summary>
    internal sealed class CertExtension : AuthenticationBase
    {
        private string oid = "";
        private byte[] value = new byte[0];
        private bool critical = false;
        public CertExtension(string extensionOid, byte[] extensionValue, bool isCritical)
        {
            oid = extensionOid;
            value = extensionValue;
            critical = isCritical;
        }

        public string GetOid()
        {
            string result = oid;
            return result;
        }

        public byte[] GetValue()
        {
            byte[] result = value;
            return result;
        }

        public bool IsCritical()
        {
            bool result = critical;
            return result;
        }

        public void SetValue(byte[] newValue)
        {
            value = StringUtil.CopyBytes(newValue);
        }

        /// <summary>
        /// MemberwiseClone is shallow, so the clone and the original share the same value array
        /// until SetValue replaces it on one of them.
        /// </summary>
        public override object Clone()
        {
            object copy = MemberwiseClone();
            return copy;
        }
    }

    /// <summary>
    /// Holds a certificate's parsed details in info and the store it came from in certStore.
    /// Extension edits and key-usage edits are allowed only while isNew is true, and isNew is true
    /// only when the parameterless constructor is used or SetLoaded(true) is called.
    /// </summary>
    internal sealed class Certificate : AuthenticationBase, IStoreFields, System.IDisposable
    {
        /// <summary>
        /// Names of the four fields that describe where this certificate is stored.
        /// </summary>
        string[] IStoreFields.GetNames()
        {
            string[] names = new string[4];
            names[0] = "StoreType";
            names[1] = "Store";
            names[2] = "StorePassword";
            names[3] = "Subject";
            return names;
        }

        bool IStoreFields.IsValid() { bool valid = true; return valid; }
        /// <summary>
        /// Closes the store opened by CreateStore, if there is one. A clone made by Clone shares
        /// the same store, so disposing either one closes it for both.
        /// </summary>
        public void Dispose()
        {
            if (certStore != null)
            {
                certStore.Close();
            }
        }

        /// <summary>
        /// Cached certificate bytes. GetCertificateData fills this lazily when it is empty, and
        /// CreateStore can set it from storeData for some file store types.
        /// </summary>
        private byte[] encoded = PlatformInfo.EmptyBytes;
        /// <summary>
        /// Store bytes used when no store is given; LoadFromStore replaces them.
        /// </summary>
        private byte[] storeData = StringUtil.GetBytes("MY");
        private string keyPassword = "";
        private string alias = "";
        private string storePassword = "";
        private string subject = "";
        /// <summary>
        /// -1 means the key type has not been worked out yet; GetKeyType replaces it on first use.
        /// </summary>
        private int keyType = -1;
        private int storeType = 0;
        private EncryptionOptions info = null;
        private AttributeList extensions = null;
        private CertificateStore certStore = null;
        private bool isNew = false;
        private bool isOpen = false;
        private int dnFormat = 0;
        /// <summary>
        /// Default for UseInternalSecurityAPI: the internal API is used unless
        /// SynchronizedComponent.PlatformSecurity is set. A settings line can override it.
        /// </summary>
        private bool useInternalApi = !SynchronizedComponent.PlatformSecurity;
        private bool persistPfxKey = true;
        private string config = "";
        /// <summary>
        /// Creates an empty certificate with fresh options and isNew set, so its extensions and key
        /// usage can be set.
        /// </summary>
        public Certificate()
        {
            isNew = true;
            this.info = new EncryptionOptions();
        }

        /// <summary>
        /// Wraps existing options without a store; isNew is false, so the setters that check it
        /// will throw.
        /// </summary>
        public Certificate(EncryptionOptions options)
        {
            this.info = options;
            isNew = false;
        }

        public Certificate(int type, byte[] store, string password, string certSubject, byte[] certData) : this(type, store, password, certSubject, certData, "") { }
        /// <summary>
        /// Calls this() for default options, clears isNew, then applies settings before loading.
        /// That order matters, because PersistPFXKey and UseInternalSecurityAPI decide which store
        /// CreateStore builds.
        /// </summary>
        public Certificate(int type, byte[] store, string password, string certSubject, byte[] certData, string settings) : this()
        {
            isNew = false;
            ApplyConfig(settings, false);
            LoadFromStore(type, store, password, certSubject, certData);
        }

        public Certificate(int type, string store, string password, string certSubject) : this(type, StringUtil.ToByteArray(store), password, certSubject, PlatformInfo.EmptyBytes)
        {
        }

        /// <summary>
        /// Loads from raw certificate bytes as store type 9, with no password and subject "*".
        /// </summary>
        public Certificate(byte[] certData) : this(9, certData, "", "*", PlatformInfo.EmptyBytes)
        {
        }

        /// <summary>
        /// Loads from certificate text as store type 8, with no password and subject "*".
        /// </summary>
        public Certificate(string certData) : this(8, StringUtil.ToByteArray(certData), "", "*", PlatformInfo.EmptyBytes)
        {
        }

        /// <summary>
        /// Reads newline-separated "name=value" style lines through ConfigReader. A trailing
        /// carriage return is removed from each line, and lines with unrecognized names are
        /// ignored. The raw settings text is stored even when it is empty. With reload set, the
        /// store is rebuilt from the saved parameters so the new settings take effect.
        /// </summary>
        private void ApplyConfig(string settings, bool reload)
        {
            config = settings;
            if (StringUtil.IsNullOrEmpty(settings))
            {
                return;
            }

            string[] lines = StringUtil.Split(settings, "\n", true, false);
            for (int index = 0; index < lines.Length; index++)
            {
                string line = lines[index];
                if (line.EndsWith("\r"))
                {
                    line = StringUtil.Substring(line, 0, line.Length - 1);
                }

                ConfigReader reader = new ConfigReader(line);
                if (reader.IsName("PersistPFXKey"))
                {
                    persistPfxKey = reader.GetBool();
                }
                else if (reader.IsName("UseInternalSecurityAPI"))
                {
                    useInternalApi = reader.GetBool();
                }
                else if (reader.IsName("DNFormat"))
                {
                    dnFormat = reader.GetInt();
                }
            }

            if (reload)
            {
                LoadFromStore(storeType, storeData, storePassword, subject, encoded);
            }
        }

        /// <summary>
        /// Saves the load parameters so ApplyConfig can replay them, then opens the store and loads
        /// the certificate. The store password is also kept as the private-key password for
        /// GetPrivateKey.
        /// </summary>
        private void LoadFromStore(int type, byte[] store, string password, string certSubject, byte[] certData)
        {
            storeType = type;
            storeData = StringUtil.CopyBytes(store);
            storePassword = password;
            subject = certSubject;
            encoded = StringUtil.CopyBytes(certData);
            keyPassword = password;
            this.CreateStore();
            this.info = certStore.LoadCertificate(certSubject, certData);
            alias = certSubject;
            isOpen = true;
        }

        /// <summary>
        /// The order of the checks decides the store. Types 11 and 12 always get ExternalKeyStore.
        /// If the internal API is not allowed, every other type goes to PlatformCertificateStore.
        /// Otherwise types 0 and 1 go to the system store, any other type of 6 or more goes to the
        /// file store, and types 2 and 3 go to the PFX store. Types 4 and 5, and negative types,
        /// throw TlsException 271.
        /// </summary>
        private void CreateStore()
        {
            if (storeType == 11 || storeType == 12)
            {
                certStore = new ExternalKeyStore();
            }
            else if (!CanUseInternalApi())
            {
                certStore = new PlatformCertificateStore();
                ((PlatformCertificateStore)certStore).SetPersistKey(persistPfxKey);
            }
            else if (storeType == 0 || storeType == 1)
            {
                certStore = new SystemCertificateStore();
            }
            else if (storeType >= 6)
            {
                certStore = new FileCertificateStore();
                // For file store types other than 6, 8, 13, 14, 16 and 18, non-empty store bytes
                // are also treated as the certificate bytes. For example, type 9 from the byte[]
                // constructor fills encoded here, but type 8 does not.
                if (!(storeData.Length <= 0 || storeType == 6 || storeType == 8 || storeType == 13 || storeType == 14 || storeType == 16 || storeType == 18))
                {
                    encoded = StringUtil.CopyBytes(storeData);
                }
            }
            else if (storeType == 3 || storeType == 2)
            {
                certStore = new PfxCertificateStore();
            }
            else
            {
                throw new TlsException(271, "Store type not supported.");
            }

            // Every branch that does not throw ends here, so the chosen store is always opened
            // with the same type, bytes and password.
            certStore.Open(storeType, storeData, storePassword);
        }

        /// <summary>
        /// Reloads info from the already open store; it needs CreateStore to have run first, so
        /// certStore must not be null.
        /// </summary>
        public void OpenSource(string certSubject, string certData)
        {
            this.info = certStore.LoadCertificate(certSubject, certData);
        }

        public CertificateStore GetStore()
        {
            CertificateStore store = certStore;
            return store;
        }

        /// <summary>
        /// Returns an empty table when no store was created, instead of null.
        /// </summary>
        public Hashtable GetStoreCertificates()
        {
            Hashtable certificates = certStore == null ? new Hashtable() : certStore.GetCertificates();
            return certificates;
        }

        public bool IsLoaded()
        {
            bool result = isNew;
            return result;
        }

        public void SetLoaded(bool value)
        {
            isNew = value;
        }

        /// <summary>
        /// For stores of types 2 and 3 that are not platform stores, the chain is built from PEM
        /// text taken from the store bytes, with extraPem appended. Other stores are asked for
        /// their chain directly. Any failure, including one raised by GetStoreChain, is rethrown as
        /// TlsException 274.
        /// </summary>
        public Certificate[] BuildChain(string extraPem)
        {
            if (certStore is PlatformCertificateStore)
            {
                return GetStoreChain();
            }

            if (certStore == null)
            {
                return null;
            }

            try
            {
                if (storeType == 2 || storeType == 3)
                {
                    string[] pem = new string[] { "" };
                    KeyFormats.ExtractCertificatePem(StringUtil.GetString(storeData), storePassword, pem);
                    if (!StringUtil.IsNullOrEmpty(extraPem))
                    {
                        pem[0] = pem[0] + extraPem;
                    }

                    // Line endings are normalized to LF; CRLF is replaced first so it does not
                    // become two line feeds.
                    pem[0] = pem[0].Replace("\r\n", "\n");
                    pem[0] = pem[0].Replace("\r", "\n");
                    AttributeList chain = new AttributeList();
                    // The leaf is a new Certificate made from this certificate's raw bytes,
                    // through the byte[] constructor, that is, store type 9.
                    Certificate leaf = new Certificate(this.IsValid());
                    KeyFormats.BuildCertificateChain(leaf, pem[0], chain);
                    return (Certificate[])chain.ToArray(typeof(Certificate));
                }

                return GetStoreChain();
            }
            catch (Exception ex)
            {
                throw new TlsException(274, "Unable to retrieve certificate chain: " + TlsException.GetMessage(ex));
            }
        }

        /// <summary>
        /// Asks the store for the chain, using the value of info.Issuer() as the lookup key.
        /// Returns null when no store exists.
        /// </summary>
        public Certificate[] GetStoreChain()
        {
            if (certStore == null)
            {
                return null;
            }

            try
            {
                return certStore.GetChain(this.info.Issuer());
            }
            catch (Exception ex)
            {
                throw new TlsException(274, "Unable to retrieve certificate chain: " + TlsException.GetMessage(ex));
            }
        }

        /// <summary>
        /// Returns cached bytes when there are any. Otherwise takes the raw bytes from IsValid():
        /// store types 13 and 10 keep them as they are, and other types wrap non-empty bytes as a
        /// PEM "CERTIFICATE" block. Empty raw bytes leave the cache empty, so the next call tries
        /// again.
        /// </summary>
        public byte[] GetCertificateData()
        {
            if (encoded == null || encoded.Length == 0)
            {
                byte[] raw = this.IsValid();
                if (storeType == 13 || storeType == 10)
                {
                    encoded = raw;
                }
                else if (raw.Length > 0)
                {
                    encoded = StringUtil.ToPem(raw, "CERTIFICATE");
                }
            }

            return encoded;
        }

        /// <summary>
        /// Returns the raw certificate bytes from info.Salt(), or an empty array when there are no
        /// options. GetCertificateData and BuildChain rely on it.
        /// </summary>
        public byte[] IsValid()
        {
            byte[] data = this.info == null ? PlatformInfo.EmptyBytes : this.info.Salt();
            return data;
        }

        public string GetAltNames()
        {
            byte[] value = GetExtensionValue("2.5.29.17");
            if (value != null && value.Length > 0)
            {
                return KeyFormats.FormatSubjectAltNames(value);
            }

            return "";
        }

        /// <summary>
        /// Encodes the given names as the subjectAltName extension. It goes through
        /// SetExtensionValue, so it throws once the certificate is loaded.
        /// </summary>
        public void SetAltNames(string names)
        {
            DerNode node = KeyFormats.ParseSubjectAltNames(names);
            SetExtensionValue("2.5.29.17", node.Encode());
        }

        /// <summary>
        /// Loads the extension list on first use and returns the value of the first entry with a
        /// matching identifier. A missing extension, or missing options, gives an empty array, not
        /// null.
        /// </summary>
        public byte[] GetExtensionValue(string oid)
        {
            if (extensions == null)
            {
                GetExtensions();
            }

            if (extensions != null)
            {
                for (int index = 0; index < extensions.GetCount(); index++)
                {
                    CertExtension extension = (CertExtension)extensions.GetItem(index);
                    if (oid.Equals(extension.GetOid()))
                    {
                        return extension.GetValue();
                    }
                }
            }

            return PlatformInfo.EmptyBytes;
        }

        /// <summary>
        /// Replaces the value of the first matching extension, or appends a new non-critical one.
        /// Edits go into the list cached from info, so later reads through GetExtensions see them.
        /// When there are no options and so no list, the call does nothing.
        /// </summary>
        public void SetExtensionValue(string oid, byte[] value)
        {
            if (!isNew)
            {
                throw new TlsException(202, "This property may not be set when a certificate is loaded.");
            }

            if (extensions == null)
            {
                GetExtensions();
            }

            if (extensions == null)
            {
                return;
            }

            for (int index = 0; index < extensions.GetCount(); index++)
            {
                CertExtension extension = (CertExtension)extensions.GetItem(index);
                if (oid.Equals(extension.GetOid()))
                {
                    extension.SetValue(value);
                    return;
                }
            }

            extensions.Add((object)new CertExtension(oid, StringUtil.CopyBytes(value), false));
        }

        /// <summary>
        /// Fetches the list from info once and caches it; while info is null, the result stays null
        /// and each call tries again.
        /// </summary>
        public AttributeList GetExtensions()
        {
            if (extensions == null && this.info != null)
            {
                extensions = this.info.Attributes();
            }

            AttributeList list = extensions;
            return list;
        }

        public string GetSerialNumber()
        {
            string text = this.info == null ? "" : this.info.Container();
            return text;
        }

        public string GetNotBefore()
        {
            string text = this.info == null ? "" : this.info.Algorithm();
            return text;
        }

        public string GetNotAfter()
        {
            string text = this.info == null ? "" : this.info.Oid();
            return text;
        }

        /// <summary>
        /// Formats the current time with a pattern from DateFormats and parses it back, so the
        /// current time and the two validity dates go through the same parse and daylight
        /// adjustment. Returns -1 before the start of validity, 1 after its end, and 0 within it,
        /// bounds included. An unparseable date throws TlsException 202.
        /// </summary>
        public int CompareValidity()
        {
            DateTime now = DateValue.ParseDateString(DateValue.FormatNow("dd-MMM-yyyy HH:mm:ss"));
            DateTime notBefore = DateValue.ParseDateString(this.GetNotBefore());
            DateTime notAfter = DateValue.ParseDateString(this.GetNotAfter());
            if (now.CompareTo(notBefore) < 0)
            {
                return -1;
            }

            if (now.CompareTo(notAfter) > 0)
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// With no options, returns the stored subject. Otherwise, DNFormat 1 selects
        /// info.Password(), and any other value selects info.Prefix().
        /// </summary>
        public string GetKeyAlgorithm()
        {
            if (this.info == null)
            {
                return subject;
            }

            return dnFormat == 1 ? this.info.Password() : this.info.Prefix();
        }

        public string GetAlias()
        {
            string text = alias;
            return text;
        }

        public string GetSignatureAlgorithm()
        {
            if (this.info == null)
            {
                return "";
            }

            // DNFormat 1 selects info.Label(), and any other value selects info.Subject().
            return dnFormat == 1 ? this.info.Label() : this.info.Subject();
        }

        public bool HasPrivateKey()
        {
            bool result = certStore != null && certStore.HasPrivateKey(this.info.Issuer());
            return result;
        }

        public string ExportPrivateKey()
        {
            string text = certStore == null ? "" : certStore.ExportPrivateKey(subject, encoded);
            return text;
        }

        /// <summary>
        /// Returns 0 without caching when there is no store. Otherwise it asks the store once, and
        /// if the store answers -1, it maps the key algorithm name. For example, "X957_DSA" gives
        /// 2, an empty name gives 0, and an unknown name gives 255. The first answer is cached in
        /// keyType and never worked out again.
        /// </summary>
        public int GetKeyType()
        {
            if (certStore == null)
            {
                return 0;
            }

            if (keyType == -1)
            {
                keyType = certStore.GetKeyType();
                if (keyType == -1)
                {
                    string oid = GetKeyAlgorithmOid();
                    if (oid == null || oid.Length == 0)
                    {
                        keyType = 0;
                    }
                    else if (oid.Equals("RSA_RSA"))
                    {
                        keyType = 1;
                    }
                    else if (oid.Equals("X957_DSA"))
                    {
                        keyType = 2;
                    }
                    else if (oid.Equals("IdEcPublicKey"))
                    {
                        keyType = 3;
                    }
                    else if (oid.Equals("EdDSA"))
                    {
                        keyType = 4;
                    }
                    else
                    {
                        keyType = 255;
                    }
                }
            }

            return keyType;
        }

        public string GetKeyAlgorithmOid()
        {
            string text = this.info == null ? "" : this.info.Name();
            return text;
        }

        public string GetKeyParameters()
        {
            string text = this.info == null ? "" : this.info.Description();
            return text;
        }

        public string GetKeyValue()
        {
            string text = this.info == null ? "" : this.info.FriendlyName();
            return text;
        }

        public string GetSubjectDn()
        {
            string text = this.info.Suffix();
            return text;
        }

        public string GetIssuerDn()
        {
            string text = this.info.Content();
            return text;
        }

        public string GetThumbprintHash()
        {
            string text = this.info.Hash();
            return text;
        }

        /// <summary>
        /// Lists the name of each set bit from the high bit down. For example, flags 160 (128 + 32)
        /// give "Digital Signatures, Key Encryption". No key usage extension gives an empty string.
        /// </summary>
        public string GetKeyUsageNames()
        {
            int flags = GetKeyUsageFlags();
            string names = "";
            if (flags != 0)
            {
                for (int index = 0; index < KeyUsageBits.Length; index++)
                {
                    if ((flags & KeyUsageBits[index]) == KeyUsageBits[index])
                    {
                        if (names.Length > 0)
                        {
                            names += ", ";
                        }

                        names += KeyUsageNames[index];
                    }

                    flags &= ~KeyUsageBits[index];
                }
            }

            if (flags != 0)
            {
                if (names.Length > 0)
                {
                    names += ", ";
                }

                names = names + "Other Purposes: " + StringUtil.ToHex(flags, 4);
            }

            return names;
        }

        /// <summary>
        /// Splits the text on commas, trims each part and compares it to KeyUsageNames ignoring
        /// case. It ORs the matching bits together; unrecognized parts are ignored. If nothing
        /// matches, the flags are 0, and SetKeyUsageFlags removes the extension.
        /// </summary>
        public void SetKeyUsageNames(string names)
        {
            if (!isNew)
            {
                throw new TlsException(202, "This property may not be set when a certificate is loaded.");
            }

            int flags = 0;
            string[] parts = StringUtil.SplitList(names, ",");
            for (int index = 0; index < parts.Length; index++)
            {
                string part = parts[index].Trim();
                for (int bit = 0; bit < KeyUsageNames.Length; bit++)
                {
                    if (StringUtil.EqualsIgnoreCase(part, KeyUsageNames[bit]))
                    {
                        flags |= KeyUsageBits[bit];
                    }
                }
            }

            SetKeyUsageFlags(flags);
        }

        public int GetKeyUsageFlags()
        {
            byte[] value = GetExtensionValue("2.5.29.15");
            if (value == null || value.Length == 0)
            {
                return 0;
            }

            DerBitString bits = new DerBitString();
            bits.Decode(value);
            int flags = StringUtil.ToInt32(bits.Bits, 0, bits.Bits.Length);
            return flags & 255;
        }

        /// <summary>
        /// Positive flags are stored as a two-byte bit string in the keyUsage extension. Zero or
        /// negative flags remove the first keyUsage entry instead, if the list has one.
        /// </summary>
        public void SetKeyUsageFlags(int flags)
        {
            if (!isNew)
            {
                throw new TlsException(202, "This property may not be set when a certificate is loaded.");
            }

            if (flags > 0)
            {
                DerBitString bits = new DerBitString();
                bits.Bits = StringUtil.IntToBytes(flags, 2);
                SetExtensionValue("2.5.29.15", bits.Encode());
                return;
            }

            if (extensions == null)
            {
                GetExtensions();
            }

            if (extensions == null)
            {
                return;
            }

            for (int index = 0; index < extensions.GetCount(); index++)
            {
                CertExtension extension = (CertExtension)extensions.GetItem(index);
                if ("2.5.29.15".Equals(extension.GetOid()))
                {
                    extensions.RemoveItem(index);
                    return;
                }
            }
        }

        public IKeyData GetPrivateKey()
        {
            IKeyData key = certStore == null ? null : certStore.GetPrivateKey(this.info.Issuer(), keyPassword);
            return key;
        }

        public IKeyParameters GetKeyPair()
        {
            IKeyParameters key = certStore == null ? null : certStore.GetKeyPair(subject, encoded);
            return key;
        }

        public IntPtr GetHandle()
        {
            IntPtr handle = certStore == null ? IntPtr.Zero : certStore.GetHandle();
            return handle;
        }

        public string GetMd5Hash()
        {
            string text = GetFingerprint("MD5");
            return text;
        }

        /// <summary>
        /// Builds an SSH-style public key blob for key types 1 to 4 and hashes it. "SHA1" and
        /// "SHA256" are matched ignoring case, and anything else uses the default hash that
        /// GetMd5Hash relies on. The hex output is split into colon-separated pairs, so "ab12cd"
        /// becomes "ab:12:cd". Other key types, or no key at all, give an empty string.
        /// </summary>
        public string GetFingerprint(string algorithm)
        {
            string fingerprint = "";
            try
            {
                ByteBuffer4 blob = new ByteBuffer4();
                IKeyParameters key = this.GetKeyPair();
                // When the store has no key pair but an exported private key exists, the key is
                // read from a temporary Certificate built from that export.
                if (key == null && ExportPrivateKey().Length > 0)
                {
                    Certificate keyCertificate = new Certificate(StringUtil.ToRawBytes(ExportPrivateKey()));
                    key = keyCertificate.GetKeyPair();
                }

                if (key != null)
                {
                    int type = GetKeyType();
                    if (type == 1)
                    {
                        IRowWriter rsaKey = (IRowWriter)key;
                        blob.WriteString("ssh-rsa");
                        blob.WriteBytesWithLength(rsaKey.NextRow().GetEncoded());
                        blob.WriteBytesWithLength(rsaKey.WriteValue().GetEncoded());
                    }
                    else if (type == 2)
                    {
                        ICursorProvider dsaKey = (ICursorProvider)key;
                        blob.WriteString("");
                        blob.WriteBytesWithLength(dsaKey.GetReader().GetP().GetEncoded());
                        blob.WriteBytesWithLength(dsaKey.GetReader().GetQ().GetEncoded());
                        blob.WriteBytesWithLength(dsaKey.GetReader().GetG().GetEncoded());
                        blob.WriteBytesWithLength(dsaKey.GetCursor().GetEncoded());
                    }
                    else if (type == 3)
                    {
                        SshEcdsaKey.WriteSshEcdsaKey((IBlobSource)key, blob);
                    }
                    else if (type == 4)
                    {
                        EdDsaPublicKeyData edKey = (EdDsaPublicKeyData)key;
                        AsymmetricKey sshKey = new AsymmetricKey();
                        sshKey.Curve = edKey.GetCurve().GetEncoded();
                        sshKey.PublicKey = edKey.GetPublicBytes();
                        SshEd25519Key.WriteSshEdDsaKey(sshKey, blob);
                    }
                }

                if (blob.GetDataLength() > 0)
                {
                    byte[] data = blob.ToArray();
                    int hashId;
                    if (StringUtil.EqualsIgnoreCase(algorithm, "SHA1"))
                    {
                        hashId = 7;
                    }
                    else if (StringUtil.EqualsIgnoreCase(algorithm, "SHA256"))
                    {
                        hashId = 15;
                    }
                    else
                    {
                        hashId = 6;
                    }

                    byte[] hex = StringUtil.Transform(8, StringUtil.Transform(hashId, data));
                    int index = 0;
                    while (index < hex.Length)
                    {
                        fingerprint += (char)hex[index++];
                        fingerprint += (char)hex[index++];
                        if (index < hex.Length)
                        {
                            fingerprint += ":";
                        }
                    }
                }
            }
            catch (TlsException)
            {
            }

            return fingerprint;
        }

        public bool HasSource()
        {
            bool result = this.info != null && this.info.IsEncrypted();
            return result;
        }

        /// <summary>
        /// True when the UseInternalSecurityAPI setting is on or platform security is off; when it
        /// is false, CreateStore uses the platform store for types other than 11 and 12.
        /// </summary>
        public bool CanUseInternalApi()
        {
            bool result = useInternalApi || !SynchronizedComponent.PlatformSecurity;
            return result;
        }

        /// <summary>
        /// Shallow copy: the clone shares info, the extension list and the open store with the
        /// original.
        /// </summary>
        public override object Clone()
        {
            object copy = MemberwiseClone();
            return copy;
        }

        /// <summary>
        /// Indexes match KeyUsageNames entry for entry, from the highest bit (128) down to the
        /// lowest (1), so both arrays must change together.
        /// </summary>
        protected internal static int[] KeyUsageBits = new int[]{128, 64, 32, 16, 8, 4, 2, 1};
        protected internal static string[] KeyUsageNames = new string[]{"Digital Signatures", "Key Authentication", "Key Encryption", "Data Encryption", "Key Agreement", "Certificate Signing", "Key Signing", "Encryption Only"};
    }
}
