/*
 * Wraps one certificate together with the store provider it was loaded from, and exposes its
 * fields, extensions and key details. The loading constructors record the store type, store bytes,
 * password and subject, choose an IBlockHandler from the store type and the native-store setting,
 * open it, and then ask it for the certificate. The other constructors wrap an existing or empty
 * certificate with no provider, so calls that need a provider return null, false, empty or zero.
 * Extensions are read once from the certificate and cached, and every setter requires isNew to be
 * true. Dispose closes the provider's store.
 */
namespace MongoDbProvider
{
   using System;

   internal sealed class CertificateProxy : ICertificateSource, IStoreFieldNames, IDisposable
   {
      /// <summary>
      /// Gets the fixed properties.
      /// </summary>
      string[] IStoreFieldNames.f()
      {
         string[] r = new[]{"StoreType", "Store", "StorePassword", "Subject"};
         return r;
      }

      /// <summary>
      /// Always answers true.
      /// </summary>
      bool IStoreFieldNames.n()
      {
         bool x = true;
         return x;
      }

      /// <summary>
      /// Releases all resources used by this object.
      /// </summary>
      public void Dispose()
      {
         // A wrapper built without loading has no provider, so there is no store to close.
         if (provider != null)
         {
            provider.CloseStore();
         }
      }

      /// <summary>
      /// This is the cached encoded certificate. GetEncodedCertificate fills it only when it is
      /// null or empty, and CreateProvider may overwrite it from the store bytes.
      /// </summary>
      private byte[] certificateBytes = ByteConstants.H;
      private byte[] store = BinaryHelper.vC("MY");
      private string keyPassword = "";
      private string loadedSubject = "";
      private string storePassword = "";
      private string subject = "";
      /// <summary>
      /// A value of -1 means the algorithm code has not been resolved yet. GetKeyAlgorithmCode
      /// replaces it on first use and keeps the result.
      /// </summary>
      private int keyAlgorithmCode = -1;
      private int storeType = 0;
      private ICertificateData certificate = null;
      /// <summary>
      /// These two arrays are parallel: KeyUsageBits[i] is the flag for KeyUsageNames[i], from bit
      /// 7 (128) down to bit 0 (1). Reordering one without the other breaks both GetKeyUsageText
      /// and SetKeyUsage.
      /// </summary>
      protected internal static int[] KeyUsageBits = {128, 64, 32, 16, 8, 4, 2, 1};
      protected internal static string[] KeyUsageNames = {"Digital Signatures", "Key Authentication", "Key Encryption", "Data Encryption", "Key Agreement", "Certificate Signing", "Key Signing", "Encryption Only"};
      /// <summary>
      /// This stays null until LoadExtensions first reads it from the certificate.
      /// </summary>
      private ExtensionList2 extensions = null;
      private IBlockHandler provider = null;
      private bool isNew = false;
      private bool isLoaded = false;
      /// <summary>
      /// This is only consulted through CanUseNativeStore, which ORs it with !ManagerSettings.cca.
      /// Setting it to false therefore has an effect only when cca is true.
      /// </summary>
      private bool useNativeStore = !ManagerSettings.cca;

      public CertificateProxy()
      {
         // A fresh, empty certificate is the only state in which the extension and key-usage
         // setters are allowed.
         isNew = true;
         certificate = new ICertificateData();
      }

      public CertificateProxy(ICertificateData ci)
      {
         certificate = ci;
         isNew = false;
      }

      /// <summary>
      /// Takes the native-store preference from ManagerSettings.cca instead of from the caller.
      /// </summary>
      public CertificateProxy(int t, byte[] ch, string pass, string st, byte[] ba) :
         this(t, ch, pass, st, ba, !ManagerSettings.cca)
      {
      }

      /// <summary>
      /// Chaining to this() first builds an empty certificate and marks it new. Load then replaces
      /// that certificate and the flag is cleared. useNativeStore must be assigned before Load,
      /// because CreateProvider reads it.
      /// </summary>
      public CertificateProxy(int t, byte[] c, string pass, string subj, byte[] pwba, bool j) : this()
      {
         useNativeStore = j;
         isNew = false;
         Load(t, c, pass, subj, pwba);
      }

      public CertificateProxy(int t, string c, string pass, string subj) : this(t,
         BinaryHelper.vj(c), pass, subj, ByteConstants.H)
      {
      }

      /// <summary>
      /// Loads as store type 9 with subject "*". Trace: when the native store is allowed, type 9
      /// reaches the PEM branch of CreateProvider, and since 9 is neither 6 nor 8, a non-empty
      /// store also becomes certificateBytes.
      /// </summary>
      public CertificateProxy(byte[] c) : this(9, c, "", "*", ByteConstants.H)
      {
      }

      /// <summary>
      /// The store password is also used as the key password, which GetCertificateContext later
      /// passes on. The provider must exist and be open before GetCertificateInfo runs.
      /// loadedSubject and isLoaded are set only if every earlier step succeeds.
      /// </summary>
      private void Load(int t, byte[] ch, string pass, string st, byte[] ba)
      {
         storeType = t;
         store = BinaryHelper.x(ch);
         storePassword = pass;
         subject = st;
         certificateBytes = BinaryHelper.x(ba);
         keyPassword = pass;
         CreateProvider();
         certificate = provider.GetCertificateInfo(st, ba);
         loadedSubject = st;
         isLoaded = true;
      }

      private void CreateProvider()
      {
         // The branch order decides the provider. Types 11 and 12 get the PFX provider even when
         // the native store is disallowed. Otherwise a disallowed native store sends every type to
         // the memory provider. After that, 0 and 1 go to CertificateStore2, 6 and above to PEM,
         // and 2 and 3 to KeyStoreProvider. Types 4 and 5, and negative values, throw error 271.
         if ((storeType == 11) || (storeType == 12))
         {
            provider = new PfxStoreProvider();
         }
         else if (CanUseNativeStore() == false)
         {
            provider = new MemoryStoreProvider();
         }
         else if ((storeType == 0) || (storeType == 1))
         {
            provider = new CertificateStore2();
         }
         else if (storeType >= 6)
         {
            provider = new PemStoreProvider();
            if (store.Length > 0)
            {
               // For PEM types other than 6 and 8, the store bytes themselves become the encoded
               // certificate.
               if ((storeType != 6) && (storeType != 8))
               {
                  certificateBytes = BinaryHelper.x(store);
               }
            }
         }
         else if ((storeType == 3) || (storeType == 2))
         {
            provider = new KeyStoreProvider();
         }
         else
         {
            throw new ExceptionFormatter(271, "Store type not supported.");
         }

         // Every provider chosen above is opened with the same type, store bytes and password
         // before it is used.
         provider.OpenStore(storeType, store, storePassword);
      }

      public IBlockHandler GetProvider()
      {
         IBlockHandler pn = provider;
         return pn;
      }

      public bool IsNewCertificate()
      {
         bool t = isNew;
         return t;
      }

      public void SetIsNewCertificate(bool value)
      {
         isNew = value;
      }

      public CertificateProxy[] GetChain()
      {
         CertificateProxy[] result;
         if (provider == null)
         {
            result = null;
         }
         else
         {
            try
            {
               // Any failure from the provider is rethrown as error 274, with the inner
               // exception's text built by ExceptionFormatter.k.
               result = provider.GetCertificateChain(certificate.S());
            }
            catch (Exception exc)
            {
               throw new ExceptionFormatter(274, "Unable to retrieve certificate chain: " + ExceptionFormatter.k(exc));
            }
         }

         return result;
      }

      public byte[] GetEncodedCertificate()
      {
         byte[] result;
         // The encoding is built lazily from the raw data and cached. Store types 13 and 10 keep
         // the raw bytes unchanged, while others pass them through BinaryHelper.p with the
         // "CERTIFICATE" label. If the raw data is empty and the type is not 13 or 10, the field
         // is left as it was and returned.
         if (((certificateBytes == null)) || (certificateBytes.Length == 0))
         {
            byte[] ba = GetRawData();
            if (((storeType == 13)) || ((storeType == 10)))
            {
               certificateBytes = ba;
            }
            else if (ba.Length > 0)
            {
               certificateBytes = BinaryHelper.p(ba, "CERTIFICATE");
            }
         }

         result = certificateBytes;
         return result;
      }

      /// <summary>
      /// Returns the certificate data in DER format.
      /// </summary>
      /// <returns>Byte Array</returns>
      public byte[] GetRawData()
      {
         byte[] result;
         if (certificate == null)
         {
            result = ByteConstants.H;
         }
         else
         {
            result = certificate.a();
         }

         return result;
      }

      public string GetSubjectAlternativeName()
      {
         byte[] ba = this.GetExtensionValue("2.5.29.17");
         string result;
         if ((ba != null) && (ba.Length > 0))
         {
            result = CertificateEncoder.bs(ba);
         }
         else
         {
            result = "";
         }

         return result;
      }

      public void SetSubjectAlternativeName(string s)
      {
         // This goes through SetExtensionValue, so it throws unless the certificate is new.
         ExtensionEncoding sb = CertificateEncoder.bG(s);
         SetExtensionValue("2.5.29.17", sb.i());
      }

      /// <summary>
      /// Find an extended attribute in an X.509 certificate.
      /// </summary>
      /// <param name="s">Object identifier</param>
      /// <returns>Returns a byte array</returns>
      public byte[] GetExtensionValue(string s)
      {
         byte[] ba = ByteConstants.H;
         if (extensions == null)
         {
            LoadExtensions();
         }

         if (extensions != null)
         {
            int i;
            // The search is linear and stops at the first entry whose OID equals s. If the
            // extensions cannot be loaded, the default value is returned.
            for (i = 0; i < extensions.v(); i++)
            {
               CertificateExtension2 gv = (CertificateExtension2) extensions.q(i);
               if (s.Equals(gv.L()))
               {
                  ba = gv.J();
                  break;
               }
            }
         }

         byte[] result = ba;
         return result;
      }

      /// <summary>
      /// Set your own value of the specified extension attribute of the
      /// certificate.
      /// </summary>
      /// <param name="oid">The object identifier.</param>
      /// <param name="data">Byte Array.</param>
      public void SetExtensionValue(string oid, byte[] data)
      {
         // Error 202 blocks any change to a loaded or wrapped certificate.
         if (!isNew)
         {
            throw new ExceptionFormatter(202,
               "This property may not be set when a certificate is loaded.");
         }

         if (extensions == null)
         {
            LoadExtensions();
         }

         if (extensions != null)
         {
            int i;
            // An existing entry with the same OID is updated in place, so no duplicates are added.
            // An unknown OID is appended as a non-critical extension. If the certificate yields no
            // extension list, nothing is stored and no error is raised.
            for (i = 0; i < extensions.v(); i++)
            {
               CertificateExtension2 gv = (CertificateExtension2) extensions.q(i);
               if (oid.Equals(gv.L()))
               {
                  gv.n(data);
                  return;
               }
            }

            extensions.Add(new CertificateExtension2(oid, BinaryHelper.x(data), false));
         }
      }

      /// <summary>
      /// Returns extended attribute list.  Returns a collection of extension attributes.
      /// </summary>
      /// <returns>Collection containing extensions</returns>
      public ExtensionList2 LoadExtensions()
      {
         // The list is read from the certificate only once. Later calls return the cached list,
         // including any edits made by the setters.
         if ((extensions == null) && (certificate != null))
         {
            extensions = certificate.g();
         }

         return extensions;
      }

      public string GetThumbprint()
      {
         string result;
         if (certificate == null)
         {
            result = "";
         }
         else
         {
            result = certificate.F();
         }

         return result;
      }

      /// <summary>
      /// Returns the valid from field of the certificate.
      /// </summary>
      public string GetNotBefore()
      {
         string result;
         if (certificate == null)
         {
            result = "";
         }
         else
         {
            result = certificate.q();
         }

         return result;
      }

      /// <summary>
      /// Returns the valid to field of the certificate.
      /// </summary>
      public string GetNotAfter()
      {
         string result;
         if (certificate == null)
         {
            result = "";
         }
         else
         {
            result = certificate.B();
         }

         return result;
      }

      /// <summary>
      /// Determines whether certificate is currently valid compared to the
      /// system time.
      /// </summary>
      /// <returns>-1 if certificate begins after the system time, 0 if
      /// certificate is within the system time, 1 if certificate expires before the
      /// system time.</returns>
      public int GetValidityStatus()
      {
         // The current timestamp from DateParser and both validity bounds are converted with
         // DateParser.x. A time exactly equal to either bound counts as valid and returns 0.
         DateTime cur = DateParser.x(DateParser.B("dd-MMM-yyyy HH:mm:ss"));
         DateTime from = DateParser.x(GetNotBefore());
         DateTime till = DateParser.x(GetNotAfter());
         int result;

         if (cur.CompareTo(from) < 0)
            result = -1;
         else if (cur.CompareTo(till) > 0)
            result = 1;
         else
            result = 0;

         return result;
      }

      public string GetFriendlyName()
      {
         string result;
         if (certificate == null)
         {
            // With no certificate, the subject given at load time is returned instead of an empty
            // string.
            result = subject;
         }
         else
         {
            result = certificate.c();
         }

         return result;
      }

      /// <summary>
      /// Returns the subject of the certificate.
      /// </summary>
      public string GetSubjectDistinguishedName()
      {
         string result;
         if (certificate == null)
         {
            result = "";
         }
         else
         {
            result = certificate.Y();
         }

         return result;
      }

      public bool HasPrivateKey()
      {
         bool result;
         if (provider == null)
         {
            result = false;
         }
         else
         {
            result = provider.HasPrivateKeyFor(certificate.S());
         }

         return result;
      }

      public string ExportPrivateKey()
      {
         string result;
         if (provider == null)
         {
            result = "";
         }
         else
         {
            // This uses the stored subject and encoded bytes, not the certificate object.
            result = provider.ExportPublicKeyPem(subject, certificateBytes);
         }

         return result;
      }

      public int GetKeyAlgorithmCode()
      {
         int result;
         if (provider == null)
         {
            result = 0;
         }
         else
         {
            // The provider's default key number is used first. Only if it also answers -1 is the
            // code derived from the algorithm name: empty gives 0, "RSA_RSA" gives 1, "X957_DSA"
            // gives 2, and any other name gives 255. With no provider, 0 is returned and nothing
            // is cached.
            if (keyAlgorithmCode == -1)
            {
               keyAlgorithmCode = provider.GetDefaultKeyNumber();
               if (keyAlgorithmCode == -1)
               {
                  string ss = GetKeyAlgorithm();
                  if ((ss == null) || (ss.Length == 0))
                  {
                     keyAlgorithmCode = 0;
                  }
                  else if (ss.Equals("RSA_RSA"))
                  {
                     keyAlgorithmCode = 1;
                  }
                  else if (ss.Equals("X957_DSA"))
                  {
                     keyAlgorithmCode = 2;
                  }
                  else
                  {
                     keyAlgorithmCode = 255;
                  }
               }
            }

            result = keyAlgorithmCode;
         }

         return result;
      }

      public string GetKeyAlgorithm()
      {
         string result;
         if (certificate == null)
         {
            result = "";
         }
         else
         {
            result = certificate.E();
         }

         return result;
      }

      public string GetSignatureAlgorithm()
      {
         string result;
         if (certificate == null)
         {
            result = "";
         }
         else
         {
            result = certificate.H();
         }

         return result;
      }

      public string GetIssuer()
      {
         string result;
         if (certificate == null)
         {
            result = "";
         }
         else
         {
            result = certificate.k();
         }

         return result;
      }

      public string GetKeyUsageText()
      {
         int p = GetKeyUsageFlags();
         string s = "";
         if (p != 0)
         {
            // Each bit is tested in table order and the matching name is appended with ", ". For
            // example, flags 160 (128 + 32) give "Digital Signatures, Key Encryption". Each bit is
            // cleared from p after it is tested.
            for (int i = 0; i < KeyUsageBits.Length; i++)
            {
               if ((p & KeyUsageBits[i]) == KeyUsageBits[i])
               {
                  if (s.Length > 0)
                  {
                     s = s + ", ";
                  }

                  s = s + KeyUsageNames[i];
               }

               p = p & (~(KeyUsageBits[i]));
            }
         }

         if (p != 0)
         {
            if (s.Length > 0)
            {
               s = s + ", ";
            }

            s = s + "Other Purposes: " + BinaryHelper.ju(p, 4);
         }

         string result = s;
         return result;
      }

      public void SetKeyUsage(string s)
      {
         if (!isNew)
         {
            throw new ExceptionFormatter(202,
               "This property may not be set when a certificate is loaded.");
         }

         int i = 0;
         string[] ss = BinaryHelper.jx(s, ",");
         int k;

         // The input is split on commas and each part is trimmed. Every part is compared with
         // every name through BinaryHelper.jE, and each match ORs in its bit. Unmatched parts are
         // ignored and repeated ones change nothing. If no part matches, the flags are 0, which
         // removes the extension.
         for (k = 0; k < ss.Length; k++)
         {
            string t = ss[k].Trim();
            int j;
            for (j = 0; j < KeyUsageNames.Length; j++)
            {
               if (BinaryHelper.jE(t, KeyUsageNames[j]))
               {
                  i = i | KeyUsageBits[j];
               }
            }
         }

         SetKeyUsageFlags(i);
      }

      public int GetKeyUsageFlags()
      {
         byte[] ba = GetExtensionValue("2.5.29.15");
         int result;

         if ((ba == null) || (ba.Length == 0))
         {
            result = 0;
         }
         else
         {
            KeyUsageExtension asn1object = new KeyUsageExtension();
            asn1object.B(ba);
            int t =
               BinaryHelper.a(asn1object.cgo, 0, asn1object.cgo.Length);
            result = t & 255;
         }

         return result;
      }

      public void SetKeyUsageFlags(int b)
      {
         if (!isNew)
         {
            throw new ExceptionFormatter(202,
               "This property may not be set when a certificate is loaded.");
         }

         // A positive value is encoded into a new key usage extension. Zero or a negative value
         // instead deletes the first key usage entry, if one exists.
         if (b > 0)
         {
            KeyUsageExtension o = new KeyUsageExtension();
            o.cgo = BinaryHelper.k(b, 2);
            SetExtensionValue("2.5.29.15", o.i());
         }
         else
         {
            if (extensions == null)
            {
               LoadExtensions();
            }

            if (extensions != null)
            {
               int i;
               for (i = 0; i < extensions.v(); i++)
               {
                  CertificateExtension2 gv = (CertificateExtension2) extensions.q(i);
                  if ("2.5.29.15".Equals(gv.L()))
                  {
                     extensions.i(i);
                     break;
                  }
               }
            }
         }
      }

      public PublicKeyContext GetCertificateContext()
      {
         if (provider == null)
         {
            return null;
         }

         // Signing uses the key password, which Load sets equal to the store password.
         return provider.CreateSigningKey(certificate.S(), keyPassword);
      }

      public KeyPairContext GetKeyContainer()
      {
         if (provider == null)
         {
            return null;
         }

         return provider.CreatePublicKey(subject, certificateBytes);
      }

      public nint GetNativeHandle()
      {
         nint p;
         if (provider == null)
         {
            p = System.IntPtr.Zero;
         }
         else
         {
            p = provider.GetHandle();
         }

         return p;
      }

      public bool IsStoreBacked()
      {
         bool result;
         // False when there is no certificate. Otherwise the certificate itself decides.
         result = (certificate != null)
                              && certificate
                                 .v();

         return result;
      }

      public bool CanUseNativeStore()
      {
         // True whenever ManagerSettings.cca is false, whatever preference was passed to the
         // constructor.
         bool o = useNativeStore || !ManagerSettings.cca;
         return o;
      }

      public override object Clone()
      {
         // MemberwiseClone copies only references, so a clone shares its provider, certificate and
         // extension list with the original. Disposing either one closes the store used by both.
         object r = MemberwiseClone();
         return r;
      }
   }
}
