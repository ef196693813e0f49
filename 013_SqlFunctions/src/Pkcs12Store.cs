/*
 * Parses a PKCS12 store. Open records the password in R and walks the PFX's safes, decrypting
 * protected ones before ReadSafeBags turns each bag into a CertificateEntry or a KeyEntry. Private
 * keys stay encrypted after loading. Each key method finds a KeyEntry by alias with FindKey and
 * decrypts it again through Decrypt, which reads whatever password R holds at that moment.
 * DecodePrivateKey, GetKeyType and GetPrivateKeyParameters each overwrite the shared keyAlgorithm
 * field, and later branching depends on it.
 */
using System;

namespace SqlFunctions {
	/// <summary>
    /// Implements support for PKCS12 files.
	/// </summary>
	internal sealed class Pkcs12Store : CertificateStoreBase {
		/// <summary>
		/// Holds the algorithm OID of the last private key decrypted. It means nothing until one of
		/// the decrypting methods has run.
		/// </summary>
		private string keyAlgorithm = "";
		private ObjectList keys = new ObjectList();

		protected internal Pkcs12Store() {
		}

		/// <summary>
		/// The password, the data and the store type are recorded before any parsing. Save
		/// therefore still knows whether to write through A or to replace it, even when the input
		/// turns out to be empty.
		/// </summary>
		public override void Open(int storeType, byte[] data, string password) {

			R = password;
			A = Utf8Encoder.r(data);
			crh = storeType;

			// For type 2 the bytes returned by CertificateChainHelper.RK are parsed instead of the
			// argument. A null or empty result, like empty data for other types, leaves the store
			// without entries and raises no error.
			if (storeType == 2) {
				byte[] fileData = CertificateChainHelper.RK(Utf8Encoder.xU(data));
				if(fileData == null || fileData.Length == 0) return;
				data = fileData;
			} else if (data.Length == 0) return;

			if (!Utf8Encoder.xi(data)) {
				data = Utf8Encoder.e(1, data);
			}
			// Decryption failures surface as ExceptionFormatter too, so a wrong password and a
			// malformed file get the same message.
			try {
				ReadAuthenticatedSafes(data);
			} catch (ExceptionFormatter ex) {
				throw new ExceptionFormatter(ex,"Cannot open certificate store: Invalid format or the specified password is not correct.");
			}

		}

		/// <summary>
		/// The value pfx.h.u.g is used only when it is a ContentsBag, and its octets are parsed as
		/// a list of ContentInfo items. A ContentsBag item is read as safe bags directly. A
		/// ShroudedKeyBag item is first decrypted with the algorithm OID and parameters it carries.
		/// Items of any other kind are skipped.
		/// </summary>
		private void ReadAuthenticatedSafes(byte[] data) {
			// Read in a list of AuthenticatedSafes
			Pfx pfx = new Pfx();
			pfx.L(data);

			SafeBagSequence safes = new SafeBagSequence();
			if(pfx.h.u.g is ContentsBag) safes.L(((ContentsBag)pfx.h.u.g).j);

			for(int i=0;i<safes.K();i++) {
				ContentInfo content = (ContentInfo) safes.O(i);

				if(content.u.g is ContentsBag) {
					this.ReadSafeBags(((ContentsBag)content.u.g).j);
				} else if(content.u.g is ShroudedKeyBag) {
					ShroudedKeyBag bag = (ShroudedKeyBag) content.u.g;
                    string algorithm = bag.i.c.D.D;
                    Asn1Value parameters = bag.i.c.E;
					byte[] decrypted = Decrypt(bag.i.W.j, algorithm, parameters);

					this.ReadSafeBags(decrypted);
				}
			}
		}
		/// <summary>
		/// Only CertificateBag and EncryptedPrivateKeyInfo bags are kept. A certificate bag counts
		/// only when its type OID is 1.2.840.113549.1.9.22.1, and its value octets are then decoded
		/// as an X509CertificateData.
		/// </summary>
		private void ReadSafeBags(byte[] data) {
			// Read in a list of SafeBags
			SafeContentsList bags = new SafeContentsList();
			bags.L(data);

			for(int i=0;i<bags.K();i++) {
				SafeBagEntry bag = (SafeBagEntry) bags.O(i);
				if(bag.D.g is CertificateBag) {
					CertificateBag certificateBag = (CertificateBag) bag.D.g;
					if (certificateBag.F.D.Equals("1.2.840.113549.1.9.22.1")) {
						X509CertificateData certificate = new X509CertificateData();
						certificate.L(((OctetStringValue)certificateBag.G.g).j);

						CertificateEntry entry = new CertificateEntry();
						entry.LocalKeyId = GetAttribute(bag.S.p, "1.2.840.113549.1.9.21");
						entry.FriendlyName = GetAttribute(bag.S.p, "1.2.840.113549.1.9.20");
						entry.Certificate = certificate;
                        W.Add(entry);
					}
				}
				else if(bag.D.g is EncryptedPrivateKeyInfo) {
					KeyEntry key = new KeyEntry();
					// A key's Alias comes from the same attribute OID as a certificate's
					// LocalKeyId. Equal strings are what pair keys with certificates in FindKey
					// and ExportCertificates.
					key.Alias = GetAttribute(bag.S.p, "1.2.840.113549.1.9.21");
					key.FriendlyName = GetAttribute(bag.S.p, "1.2.840.113549.1.9.20");
					key.EncryptedKey = (EncryptedPrivateKeyInfo) bag.D.g;
					keys.Add(key);
				}
			}
		}

		/// <summary>
		/// Finds the first attribute with the matching OID whose value has the expected tag. A
		/// match with another tag is passed over and the search goes on. The result is an empty
		/// string when nothing fits, including for an OID other than these two.
		/// </summary>
		private string GetAttribute(ObjectList attributes, string oid) {
            for (int i = 0; i < attributes.GetCount(); i++)
            {
                Pkcs12Attribute attribute = (Pkcs12Attribute)attributes.GetItem(i);
                if (attribute.D.D.Equals(oid))
                {
                    Asn1Value value = attribute.I.O(0);
                    byte[] bytes = value.j;
                    // An OCTET STRING (tag 4) is turned into text by concatenating the strings
                    // Utf8Encoder.h returns for its bytes.
                    if (oid.Equals("1.2.840.113549.1.9.21") && value.o == 4)
                    {
                        string keyId = string.Concat(Utf8Encoder.h(bytes, 0, bytes.Length));
                        return keyId;
                    }
                    else if (oid.Equals("1.2.840.113549.1.9.20") && value.o == 30)
                    {
                        // A BMPString (tag 30) is decoded as UTF-16BE and its trailing NUL
                        // characters are removed one at a time, so "Cert\0\0" becomes "Cert".
                        string name = Utf8Encoder.FY(bytes, "UTF-16BE");
                        while(name.Length > 0 && name[name.Length-1] == 0)
                        {
                            name = name.Substring(0, name.Length-1);
                        }
                        return name;
                    }
                }
            }
            return "";
        }

		/// <summary>
		/// The loop never exits early, so the last match wins. "*" picks the last entry, and a name
		/// found inside B's string picks the last such entry. An entry passing the Utf8Encoder.FU
		/// test against encoded also replaces the choice.
		/// </summary>
		public override string GetAlias(string name, byte[] encoded) {
			CertificateEntry found = null;
			for(int i=0;i<W.GetCount();i++) {
				CertificateEntry entry = (CertificateEntry) W.GetItem(i);
				if(name.Equals("*")) found = entry;
				else if(CertificateStoreBase.B(entry.Certificate).IndexOf(name) > -1) found = entry;
				if(Utf8Encoder.FU(encoded, g(entry.Certificate))) found = entry;
			}
			string alias = CertificateStoreBase.y(found.Certificate);

			return alias;
		}

		/// <summary>
		/// The stored password is tried first, and a failure with any password other than "" or
		/// "\0" propagates. For those two, a throw or an output failing AsnElement.ME leads to one
		/// retry with the other form. For example, R = "" fails, R becomes "\0", and a retry whose
		/// output passes ME becomes the result.
		/// </summary>
		private byte[] Decrypt(byte[] data, string algorithm, Asn1Value parameters) {
            byte[] result = null;
            Exception firstError = null;
            try
            {
                result = DecryptWithPassword(data, algorithm, parameters);
            }
            catch (ExceptionFormatter ex)
            {
                if (!(R.Equals("") || R.Equals("\0"))) throw;
                firstError = ex;
            }

            if((R.Equals("") || R.Equals("\0")) && (result == null || !AsnElement.ME(result)))
            {
                string savedPassword = R;
                try
                {
                    R = R.Equals("") ? "\0" : "";
                    byte[] retry = DecryptWithPassword(data, algorithm, parameters);
                    if (AsnElement.ME(retry)) result = retry;
                }
                catch (Exception)
                {
                }
                finally
                {
                    // R is restored whether the retry succeeded or not, so later key lookups still
                    // use the caller's password. Errors from the retry are discarded.
                    R = savedPassword;
                }
            }
            if (result == null) throw firstError;
            return result;
        }

        /// <summary>
        /// The six OIDs map in turn to 128, 40, 192, 128, 128 and 40 bits, so keyBits/8 asks the
        /// derivation for 16, 5 or 24 key bytes. Any other OID leaves keyBits at 0.
        /// </summary>
        private byte[] DecryptWithPassword(byte[] data, string algorithm, Asn1Value parameters) {
			int keyBits = 0;
			if(algorithm.Equals("1.2.840.113549.1.12.1.1")) {
				keyBits = 128;
			} else if(algorithm.Equals("1.2.840.113549.1.12.1.2")) {
				keyBits = 40;
			} else if(algorithm.Equals("1.2.840.113549.1.12.1.3")) {
				keyBits = 192;
			} else if(algorithm.Equals("1.2.840.113549.1.12.1.4")) {
				keyBits = 128;
			} else if(algorithm.Equals("1.2.840.113549.1.12.1.5")) {
				keyBits = 128;
			} else if(algorithm.Equals("1.2.840.113549.1.12.1.6")) {
				keyBits = 40;
			}

			byte[] encodedParameters = parameters.r();
			PbeParameters pbe = new PbeParameters();
			pbe.L(encodedParameters);

			// The derivation is configured from the PBE parameters, with SHA1 and the current
			// password R. The IV is always 8 bytes, drawn from the same parameter value as the
			// key.
			Pkcs12KeyDerivation derivation = new Pkcs12KeyDerivation();
			derivation.Q(pbe.M.j);
			derivation.O("SHA1");
            derivation.J(R);

            try {
				byte[] key = derivation.r(pbe.b.D, keyBits/8);
				byte[] iv = derivation.x(pbe.b.D, 8);
                System.Security.Cryptography.ICryptoTransform transform = null;

                // The first two OIDs go to LegacyCipher.f with the key alone. The middle two use
                // 3des and the last two use rc2, both set up through CryptoHelper with PKCS7
                // padding and CBC mode. For rc2, keyBits is also passed to CryptoHelper.U.
                if (algorithm.Equals("1.2.840.113549.1.12.1.1") || algorithm.Equals("1.2.840.113549.1.12.1.2")) {
					// RC4
					return LegacyCipher.f(data, key);
                } else if (algorithm.Equals("1.2.840.113549.1.12.1.3") || algorithm.Equals("1.2.840.113549.1.12.1.4")) {
                    System.Security.Cryptography.SymmetricAlgorithm tripleDes = CryptoHelper.W("3des");
                    CryptoHelper.Q(tripleDes, System.Security.Cryptography.PaddingMode.PKCS7);
                    CryptoHelper.g(tripleDes, System.Security.Cryptography.CipherMode.CBC);
                    transform = tripleDes.CreateDecryptor(key, iv);
                    return transform.TransformFinalBlock(data, 0, data.Length);
				} else if(algorithm.Equals("1.2.840.113549.1.12.1.5") || algorithm.Equals("1.2.840.113549.1.12.1.6")) {
                    System.Security.Cryptography.SymmetricAlgorithm rc2 = CryptoHelper.W("rc2");
                    CryptoHelper.Q(rc2, System.Security.Cryptography.PaddingMode.PKCS7);
                    CryptoHelper.g(rc2, System.Security.Cryptography.CipherMode.CBC);
                    CryptoHelper.U(rc2, keyBits);
                    transform = rc2.CreateDecryptor(key, iv);
					return transform.TransformFinalBlock(data, 0, data.Length);
				}
            } catch (Exception ex) {
                // Every failure is reported as error 271, including the bad-padding
                // CryptographicException that a wrong key commonly causes.
                throw new ExceptionFormatter(ex, 271, "Cannot open certificate store: The specified password is not correct.");
            }
            return SessionBase.EmptyBytes;
        }

        public override void SetPassword(string password) {
            throw new ExceptionFormatter(702, "Not implemented.");
        }

        private KeyEntry FindKey(string alias) {
            for(int i=0;i<keys.GetCount();i++) {
                KeyEntry entry = (KeyEntry) keys.GetItem(i);
                if (entry.Alias.Equals(alias)) return entry;
            }
            return null;
        }

        /// <summary>
		/// Extracts the specified private key to a string in the PEM format.
		/// </summary>
		/// <param name="alias">Name of the certificate, whose private key is to be extracted.</param>
		/// <param name="password">Password for the private key. Specify and empty string for no password.</param>
		/// <returns>PEM-formatted private key or an empty string if the key type is not supported.</returns>
		public override string GetPrivateKeyPem(string alias, string password) {
			// The PEM label is chosen from keyAlgorithm, which DecodePrivateKey has just set. Any
			// failure becomes error 289, and an unrecognised algorithm gives an empty string.
			KeyEntry entry = FindKey(alias);
			if (entry == null) {
				throw new ExceptionFormatter(289, "Unable to parse private key");
			}

			try {
				byte[] keyData = this.DecodePrivateKey(entry.EncryptedKey);

				if(keyAlgorithm.Equals("1.2.840.113549.1.1.1")) {
					return Utf8Encoder.xr(Utf8Encoder.I(keyData, "PRIVATE KEY"));
				} else if(keyAlgorithm.Equals("1.2.840.10040.4.1")) {
					return Utf8Encoder.xr(Utf8Encoder.I(keyData, "DSA PRIVATE KEY"));
				}
			} catch (Exception) {
				throw new ExceptionFormatter(289, "Unable to parse private key");
			}
			return "";
		}

		private byte[] DecodePrivateKey(EncryptedPrivateKeyInfo encryptedKey) {
			byte[] decrypted = null;

			if (encryptedKey != null) {
				string algorithm = encryptedKey.M.D.D;
				Asn1Value parameters = encryptedKey.M.E;
				decrypted = Decrypt(encryptedKey.U.j, algorithm, parameters);
			}

            PrivateKeyInfo info = new PrivateKeyInfo();
			info.L(decrypted);

			keyAlgorithm = info.p.D.D;
            byte[] rawKey, result;
            // For the RSA OID a fresh PrivateKeyInfo is built with U.D set to 0, the same
            // algorithm OID and the inner key octets, and then encoded. No other field of the
            // decoded structure is carried over. The DSA OID returns the decrypted bytes as they
            // are, and any other OID gives null.
            if(keyAlgorithm.Equals("1.2.840.113549.1.1.1")) {
			    rawKey = Utf8Encoder.r(info.L.j);

			    info = new PrivateKeyInfo();
			    info.U.D = 0;
			    info.p.D.D = keyAlgorithm;
			    info.L.j = rawKey;
			    result = Utf8Encoder.r(info.r());
			} else if(keyAlgorithm.Equals("1.2.840.10040.4.1")) {
                result = Utf8Encoder.r(decrypted);
			} else result = null;

			return result;
		}

		/// <summary>
		/// Checks if the specified certificate contains a private key.
		/// </summary>
		/// <param name="alias">The name of the certificate to check.</param>
		/// <returns>True if a private key was found or false otherwise.</returns>
		public override bool ContainsKey(string alias) {
			return (FindKey(alias) != null);
		}

		/// <summary>
		/// Gets the friendly name of the private key of the specified certificate.
		/// </summary>
		/// <param name="alias">The name of the certificate whose private key is looked up.</param>
		/// <returns>Friendly name of the private key or an empty string if no key was found.</returns>
		public override string GetKeyFriendlyName(string alias) {
			KeyEntry entry = FindKey(alias);
			return (entry == null) ? "" : entry.FriendlyName;
		}

		/// <summary>
		/// Gets the type of the first private key in the file.
		/// </summary>
		/// <returns>1 for RSA, 2 for DSA or -1 otherwise.</returns>
		public override int GetKeyType() {
			// Only the first KeyEntry decides the result, and it has to be decrypted to do so. A
			// wrong password therefore throws here instead of returning -1. With no keys the
			// method returns -1 without decrypting anything.
			if(keys.GetCount() > 0) {
				EncryptedPrivateKeyInfo encryptedKey = ((KeyEntry) keys.GetItem(0)).EncryptedKey;
				byte[] decrypted = null;

				string algorithm = encryptedKey.M.D.D;
				Asn1Value parameters = encryptedKey.M.E;
					
				decrypted = Decrypt(encryptedKey.U.j, algorithm, parameters);
                PrivateKeyInfo info = new PrivateKeyInfo();
				info.L(decrypted);

				keyAlgorithm = info.p.D.D;
				if(keyAlgorithm.Equals("1.2.840.113549.1.1.1")) {
					return 1;
				} else if(keyAlgorithm.Equals("1.2.840.10040.4.1")) {
					return 2;
				}
			}
			return -1;
		}

		/// <summary>
		/// Returns a private key contained in the PKCS12 file as a key object used in the 
		/// .NET encryption functions.
		/// </summary>
		/// <param name="alias">Name of the certificate which contains the private key.</param>
		/// <param name="password">Password for the private key.</param>
		/// <returns>Private key object.</returns>
		public override AsymmetricKey GetPrivateKeyParameters(string alias, string password) {
			KeyEntry entry = FindKey(alias);
			if (entry == null) {
				throw new ExceptionFormatter(289, "Unable to parse private key");
			}

			try {
				byte[] decrypted = null;

				if (entry.EncryptedKey != null) {
					string algorithm = entry.EncryptedKey.M.D.D;
					Asn1Value parameters = entry.EncryptedKey.M.E;
					decrypted = Decrypt(entry.EncryptedKey.U.j, algorithm, parameters);
				}

				PrivateKeyInfo info = new PrivateKeyInfo();
				info.L(decrypted);

				IKeySpec keySpec;
				KeyEncoderFactory factory;
				keyAlgorithm = info.p.D.D;
				// All eight components are read as unsigned magnitudes (sign 1). They are passed
				// to RsaPrivateCrtKeySpec in the order modulus, exponents, primes, prime exponents
				// and coefficient.
				if(keyAlgorithm.Equals("1.2.840.113549.1.1.1")) {
					RsaPrivateKeyStructure rsaKey = new RsaPrivateKeyStructure();
					rsaKey.L(info.L.j);
					BigInteger modulus = new BigInteger(1, rsaKey.S.j);
					BigInteger publicExponent = new BigInteger(1, rsaKey.M.j);
					BigInteger privateExponent = new BigInteger(1, rsaKey.csq.j);
					BigInteger primeP = new BigInteger(1, rsaKey.h.j);
					BigInteger primeQ = new BigInteger(1, rsaKey.csr.j);
					BigInteger primeExponentP = new BigInteger(1, rsaKey.E.j);
					BigInteger primeExponentQ = new BigInteger(1, rsaKey.Q.j);
					BigInteger crtCoefficient = new BigInteger(1, rsaKey.G.j);

					keySpec = new RsaPrivateCrtKeySpec(modulus, publicExponent, privateExponent, primeP, primeQ, primeExponentP, primeExponentQ, crtCoefficient);

					factory = KeyEncoderFactory.GetInstance("RSA");
					return factory.GeneratePrivate(keySpec);
				} else if(keyAlgorithm.Equals("1.2.840.10040.4.1")) {
					// The domain values come from the algorithm parameters, re-encoded and parsed
					// as DsaPrivateKeyStructure. The private value comes from the key octets,
					// parsed as DsaKeyValue.
					DsaPrivateKeyStructure dsaParameters = new DsaPrivateKeyStructure();
                    dsaParameters.L(info.p.E.r());
					DsaKeyValue dsaKey = new DsaKeyValue();
					dsaKey.L(info.L.j);

					BigInteger privateValue = new BigInteger(1, dsaKey.j);
					BigInteger prime = new BigInteger(1, dsaParameters.p.j);
					BigInteger subprime = new BigInteger(1, dsaParameters.H.j);
					BigInteger generator = new BigInteger(1, dsaParameters.n.j);

					keySpec = new DsaPrivateKeySpec(privateValue, prime, subprime, generator);

					factory = KeyEncoderFactory.GetInstance("DSA");
					return factory.GeneratePrivate(keySpec);
				}
			} catch (Exception) {
				throw new ExceptionFormatter(289, "Unable to parse private key");
			}

			// This is reached when the OID matches neither branch, so the caller gets null rather
			// than an exception.
			return null;
		}

		/// <summary>
		/// Each certificate is written with the CERTIFICATE PEM label. Its key flag is true when
		/// some KeyEntry's Alias equals the entry's LocalKeyId.
		/// </summary>
		public override void ExportCertificates(CertificateWriter writer) {
			for(int i=0;i<W.GetCount();i++) {
				X509CertificateData certificate = ((CertificateEntry)W.GetItem(i)).Certificate;
				writer.t(Utf8Encoder.I(this.g(certificate), "CERTIFICATE"), CertificateStoreBase.B(certificate), e(certificate), this.t(certificate), ContainsKey(((CertificateEntry)W.GetItem(i)).LocalKeyId));
            }
		}

		/// <summary>
		/// The selection is the same last-match-wins loop as GetAlias, but with no match the method
		/// returns null.
		/// </summary>
		public override All GetCertificateObject(string name, byte[] encoded) {
			CertificateEntry found = null;
			for(int i=0;i<W.GetCount();i++) {
				CertificateEntry entry = (CertificateEntry) W.GetItem(i);
				if(name.Equals("*")) found = entry;
				else if(CertificateStoreBase.B(entry.Certificate).IndexOf(name) > -1) found = entry;
				if(Utf8Encoder.FU(encoded, this.g(entry.Certificate))) found = entry;
			}
			if (found == null) {
				return null;
			} else {
				return this.us(found.Certificate);
			}
		}

		/// <summary>
		/// The output is built with the current password R. A store opened with type 2 writes it
		/// through an OutputStream made from A, while any other store replaces A with it. Failures
		/// become error 291 carrying the formatted original exception.
		/// </summary>
		public override void Save(string name, int mode, int size, int period, Certificate certificate, CertificateInfo certificateInfo, ObjectList attributes, string algorithm, int flags, string label) {
			try {
				byte[] output = CertificateChainHelper.g(name, mode, R, size, period, certificate, certificateInfo, attributes, flags, label);
				if(crh == 2) {
					OutputStream stream = new OutputStream(Utf8Encoder.xU(A));
					stream.dY(output);
					stream.dP();
				} else {
					A = Utf8Encoder.r(output);
				}
			} catch (Exception ex) {
				throw new ExceptionFormatter(291, ExceptionFormatter.L(ex));
			}
		}

	}
}
