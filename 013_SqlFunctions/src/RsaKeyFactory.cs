/*
 * Turns RSA key specs into key objects and serializes some of them. A public spec becomes a key
 * holding a modulus and exponent pair. A private spec becomes either a plain key with modulus and
 * private exponent or, when the spec carries the prime factors and their exponents too, a key
 * holding all eight values. The public key and the full private key encode by wrapping an
 * algorithm identifier and their integers in nested tagged structures. Keys compare by value
 * against other objects of the matching interface.
 */
using System;

namespace SqlFunctions
{
    internal sealed class RsaKeyFactory : KeyEncoderFactory
    {

        internal RsaKeyFactory() : base(null)
        {
        }

        internal RsaKeyFactory(string x509Alg) : base(x509Alg)
        {
        }

        /// <summary>
        /// Only RsaPublicKeySpec passes; a null or other spec throws.
        /// </summary>
        public override IPublicKey GeneratePublic(IKeySpec keySpec)
        {
            if (!(keySpec is RsaPublicKeySpec))
            {
                throw new Exception("KeySpec must be an RSA public key spec.");
            }

            IPublicKey myKeyObj = new RsaPublicKey((RsaPublicKeySpec)keySpec);
            return myKeyObj;
        }

        /// <summary>
        /// The subclass test has to come after the base test and before the plain construction: an
        /// RsaPrivateCrtKeySpec also passes the RsaPrivateKeySpec test, and without the second
        /// check it would lose its extra six values.
        /// </summary>
        public override AsymmetricKey GeneratePrivate(IKeySpec keySpec)
        {
            if (!(keySpec is RsaPrivateKeySpec))
            {
                throw new Exception("KeySpec must be an RSA public key spec.");
            }

            if (keySpec is RsaPrivateCrtKeySpec)
            {
                AsymmetricKey myKeyObj = new RsaPrivateCrtKey((RsaPrivateCrtKeySpec)keySpec);
                return myKeyObj;
            }

            AsymmetricKey myKeyObj2 = new RsaPrivateKey((RsaPrivateKeySpec)keySpec);
            return myKeyObj2;
        }

        /// <summary>
        /// Holds the modulus and public exponent, read once from the spec.
        /// </summary>
        private sealed class RsaPublicKey : IRsaPublicKey, IPublicKey, IEncodableKey, IAsymmetricKey
        {
            private BigInteger modulus = null;
            private BigInteger publicExponent = null;

            internal RsaPublicKey(RsaPublicKeySpec keySpec)
            {
                modulus = keySpec.Modulus();
                publicExponent = keySpec.PublicExponent();
            }

            public BigInteger PublicExponent()
            {
                return publicExponent;
            }

            public BigInteger Modulus()
            {
                return modulus;
            }

            #region RSAPublicKey
            /// <summary>
            /// Writes the algorithm identifier first, then the modulus and public exponent under
            /// tag 2 in that order, then places both under tag 48 with the key bytes under tag 3
            /// after a zero byte.
            /// </summary>
            public byte[] Encode()
            {
                AsnElement myDerEncoder = new AsnElement();
                myDerEncoder.MM("1.2.840.113549.1.1.1");
                myDerEncoder.Fh();
                byte[] paramBytes = myDerEncoder.Fc();

                //RSAPublicKey
                myDerEncoder = new AsnElement();
                myDerEncoder.A(modulus.V(), 2);
                myDerEncoder.A(publicExponent.V(), 2);
                myDerEncoder.Fm();
                byte[] pkey = myDerEncoder.Fc();

                // Index 0 holds the unused-bits count a BIT STRING begins with; a 270-byte pkey
                // yields 271 bytes with 0 first and the copy starting at index 1.
                byte[] pkeyPadded = new byte[pkey.Length + 1];
                Array.Copy(pkey, 0, pkeyPadded, 1, pkey.Length);
                pkeyPadded[0] = 0;

                myDerEncoder = new AsnElement();
                //SubjectPublicKeyInfo
                myDerEncoder.A(paramBytes, 48);
                myDerEncoder.A(pkeyPadded, 3);
                myDerEncoder.Fm();
                byte[] encodedPublicKey = myDerEncoder.Fc();
                return encodedPublicKey;
            }
            #endregion

            public override int GetHashCode()
            {
                int result = base.GetHashCode();
                return result;
            }

            /// <summary>
            /// Matches any IRsaPublicKey, including other classes, on modulus and exponent; null
            /// fails the is test and returns false.
            /// </summary>
            public override bool Equals(object objToCompare)
            {
                if (!(objToCompare is IRsaPublicKey))
                {
                    return false;
                }

                IRsaPublicKey myObj = (IRsaPublicKey)objToCompare;
                bool result = myObj.Modulus().Equals(modulus) && myObj.PublicExponent().Equals(publicExponent);
                return result;
            }
        }

        /// <summary>
        /// Plain private key holding only the modulus and private exponent.
        /// </summary>
        private sealed class RsaPrivateKey : IRsaPrivateKey, AsymmetricKey, IEncodableKey, IAsymmetricKey
        {
            private BigInteger modulus = null;
            private BigInteger privateExponent = null;

            internal RsaPrivateKey(RsaPrivateKeySpec keySpec)
            {
                modulus = keySpec.Modulus();
                privateExponent = keySpec.PrivateExponent();
            }

            public BigInteger PrivateExponent()
            {
                return privateExponent;
            }

            public BigInteger Modulus()
            {
                return modulus;
            }

            #region RSAPrivateKey
            public byte[] Encode()
            {
                byte[] result = null;
                return result;
            }
            #endregion

            public override int GetHashCode()
            {
                int result = base.GetHashCode();
                return result;
            }

            /// <summary>
            /// Compares modulus and private exponent against any IRsaPrivateKey. Since
            /// RsaPrivateCrtKey also implements that interface, a plain key can equal a full key
            /// with the same two values, while the full key's own Equals requires IRsaPrivateCrtKey
            /// and compares all eight values.
            /// </summary>
            public override bool Equals(object objToCompare)
            {
                if (!(objToCompare is IRsaPrivateKey))
                {
                    return false;
                }

                IRsaPrivateKey myObj = (IRsaPrivateKey)objToCompare;
                bool result = myObj.Modulus().Equals(modulus) && myObj.PrivateExponent().Equals(privateExponent);
                return result;
            }
        }

        /// <summary>
        /// Full private key storing all eight values from the spec, each read once in the
        /// constructor.
        /// </summary>
        private sealed class RsaPrivateCrtKey : IRsaPrivateCrtKey, IRsaPrivateKey, AsymmetricKey, IEncodableKey, IAsymmetricKey
        {
            private BigInteger modulus = null;
            private BigInteger privateExponent = null;
            private BigInteger publicExponent = null;
            private BigInteger primeP = null;
            private BigInteger primeQ = null;
            private BigInteger primeExponentP = null;
            private BigInteger primeExponentQ = null;
            private BigInteger crtCoefficient = null;

            internal RsaPrivateCrtKey(RsaPrivateCrtKeySpec keySpec)
            {
                modulus = keySpec.Modulus();
                privateExponent = keySpec.PrivateExponent();
                publicExponent = keySpec.PublicExponent();
                primeP = keySpec.PrimeP();
                primeQ = keySpec.PrimeQ();
                primeExponentP = keySpec.PrimeExponentP();
                primeExponentQ = keySpec.PrimeExponentQ();
                crtCoefficient = keySpec.CrtCoefficient();
            }

            public BigInteger PublicExponent()
            {
                return publicExponent;
            }

            public BigInteger PrimeP()
            {
                return primeP;
            }

            public BigInteger PrimeQ()
            {
                return primeQ;
            }

            public BigInteger PrimeExponentP()
            {
                return primeExponentP;
            }

            public BigInteger PrimeExponentQ()
            {
                return primeExponentQ;
            }

            public BigInteger CrtCoefficient()
            {
                return crtCoefficient;
            }

            public BigInteger PrivateExponent()
            {
                return privateExponent;
            }

            public BigInteger Modulus()
            {
                return modulus;
            }

            #region RSAPrivateKey
            /// <summary>
            /// Writes the eight integers in the order modulus, public exponent, private exponent,
            /// p, q, the two prime exponents and the coefficient. The fields carry no names, so a
            /// reader finds each one by its position and the order must stay as it is.
            /// </summary>
            public byte[] Encode()
            {
                AsnElement myDerEncoder = new AsnElement();
                myDerEncoder.MM("1.2.840.113549.1.1.1");
                myDerEncoder.Fh();
                byte[] paramBytes = myDerEncoder.Fc();

                //RSAPrivateKey
                myDerEncoder = new AsnElement();
                myDerEncoder.MS(0);
                myDerEncoder.A(modulus.V(), 2);
                myDerEncoder.A(publicExponent.V(), 2);
                myDerEncoder.A(privateExponent.V(), 2);
                myDerEncoder.A(primeP.V(), 2);
                myDerEncoder.A(primeQ.V(), 2);
                myDerEncoder.A(primeExponentP.V(), 2);
                myDerEncoder.A(primeExponentQ.V(), 2);
                myDerEncoder.A(crtCoefficient.V(), 2);
                myDerEncoder.Fm();
                byte[] skey = myDerEncoder.Fc();


                myDerEncoder = new AsnElement();
                //PrivateKeyInfo
                myDerEncoder.MS(0);
                myDerEncoder.A(paramBytes, 48);
                // Tag 4 is the DER OCTET STRING number; unlike the public encoding, the inner
                // bytes get no leading zero byte.
                myDerEncoder.A(skey, 4);
                myDerEncoder.Fm();
                byte[] encodedPrivateKey = myDerEncoder.Fc();
                return encodedPrivateKey;
            }
            #endregion

            public override int GetHashCode()
            {
                int result = base.GetHashCode();
                return result;
            }

            /// <summary>
            /// Requires an IRsaPrivateCrtKey and compares all eight values; the &amp;&amp; chain
            /// stops at the first mismatch.
            /// </summary>
            public override bool Equals(object objToCompare)
            {
                if (!(objToCompare is IRsaPrivateCrtKey))
                {
                    return false;
                }

                IRsaPrivateCrtKey myObj = (IRsaPrivateCrtKey)objToCompare;
                bool result = myObj.Modulus().Equals(modulus) && myObj.PublicExponent().Equals(publicExponent) && myObj.PrivateExponent().Equals(privateExponent) && myObj.PrimeP().Equals(primeP) && myObj.PrimeQ().Equals(primeQ) && myObj.PrimeExponentP().Equals(primeExponentP) && myObj.PrimeExponentQ().Equals(primeExponentQ) && myObj.CrtCoefficient().Equals(crtCoefficient);
                return result;
            }
        }
    }
}
