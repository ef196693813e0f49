/*
 * Turns DSA key specs into key objects that keep the domain values p, q and g plus one key value,
 * compare by value, and produce DER-style byte arrays. A caller gets an instance from the base
 * factory, passes a public or private spec to the matching generate method, and then calls Encode
 * on the returned key. Each key reads the spec once in its constructor and puts p, q and g into a
 * nested immutable holder, so later calls use only that holder and the stored key value. Both
 * encodings nest the domain values inside an algorithm identifier and place the key value after
 * it.
 */
using System;

namespace SqlFunctions
{
    internal sealed class DsaKeyFactory : KeyEncoderFactory
    {

        /// <summary>
        /// Leaves the inherited algorithm string null; the base factory's lookup uses the string
        /// constructor below instead.
        /// </summary>
        internal DsaKeyFactory() : base(null)
        {
        }

        internal DsaKeyFactory(string x509Alg) : base(x509Alg)
        {
        }

        /// <summary>
        /// The class is sealed, so only an exact DsaPublicKeySpec passes; a null spec fails the is
        /// test too and throws here rather than inside the key constructor.
        /// </summary>
        public override IPublicKey GeneratePublic(IKeySpec keySpec)
        {
            if (!(keySpec is DsaPublicKeySpec))
            {
                throw new Exception("KeySpec must be a DSA public key spec.");
            }

            IPublicKey myKeyObj = new DsaPublicKey((DsaPublicKeySpec)keySpec);
            return myKeyObj;
        }

        /// <summary>
        /// Same guard as the public path but for DsaPrivateKeySpec; null or any other spec throws
        /// before a key is built.
        /// </summary>
        public override AsymmetricKey GeneratePrivate(IKeySpec keySpec)
        {
            if (!(keySpec is DsaPrivateKeySpec))
            {
                throw new Exception("KeySpec must be a DSA public key spec.");
            }

            AsymmetricKey myKeyObj = new DsaPrivateKey((DsaPrivateKeySpec)keySpec);
            return myKeyObj;
        }

        #region Key Params
        /// <summary>
        /// Immutable holder for p, q and g shared by both key kinds; the values are stored as
        /// given, with no null or range checks.
        /// </summary>
        private sealed class DsaParameterValues : IDsaParameters
        {

            internal DsaParameterValues(BigInteger myP, BigInteger myQ, BigInteger myG)
            {
                prime = myP;
                subprime = myQ;
                generator = myG;
            }

            public BigInteger Prime()
            {
                return prime;
            }

            public BigInteger Subprime()
            {
                return subprime;
            }

            public BigInteger Generator()
            {
                return generator;
            }

            #region Variables
            private BigInteger prime = null;
            private BigInteger subprime = null;
            private BigInteger generator = null;
            #endregion
        }
        #endregion

        #region Key Classes
        /// <summary>
        /// Public key storing the spec's PublicValue and a fresh parameter holder; it keeps no
        /// reference to the spec after construction.
        /// </summary>
        private sealed class DsaPublicKey : IDsaPublicKey, IDsaKey, IPublicKey, IEncodableKey
        {

            internal DsaPublicKey(DsaPublicKeySpec keySpec)
            {
                publicValue = keySpec.PublicValue();
                parameters = new DsaKeyFactory.DsaParameterValues(keySpec.Prime(), keySpec.Subprime(), keySpec.Generator());
            }

            public BigInteger PublicValue()
            {
                return publicValue;
            }

            public IDsaParameters Parameters()
            {
                return parameters;
            }


            #region SubjectPublicKeyInfo
            /// <summary>
            /// Builds three layers in order: p, q and g (in that order) under tag 2; those bytes
            /// under tag 48 after the algorithm object identifier; then the public value under tag
            /// 2. Tags 2, 48 and 3 are the DER numbers for INTEGER, SEQUENCE and BIT STRING.
            /// </summary>
            public byte[] Encode()
            {
                AsnElement myDerEncoder = new AsnElement();

                myDerEncoder.A(parameters.Prime().V(), 2);
                myDerEncoder.A(parameters.Subprime().V(), 2);
                myDerEncoder.A(parameters.Generator().V(), 2);
                byte[] paramsBytes = myDerEncoder.Fc();

                myDerEncoder = new AsnElement();
                myDerEncoder.MM("1.2.840.10040.4.1");
                myDerEncoder.A(paramsBytes, 48);
                byte[] algID = myDerEncoder.Fc();

                //pub key, y
                myDerEncoder = new AsnElement();
                myDerEncoder.A(publicValue.V(), 2);
                byte[] pkey = myDerEncoder.Fc();

                // new byte[] starts zeroed and the copy begins at index 1, so index 0 stays 0, the
                // unused-bits count a BIT STRING begins with; a 131-byte pkey gives a 132-byte
                // array whose first byte is 0.
                byte[] pkeyPadded = new byte[pkey.Length + 1];
                Array.Copy(pkey, 0, pkeyPadded, 1, pkey.Length);

                //SubjectPublicKeyInfo
                myDerEncoder = new AsnElement();
                // The algorithm identifier must come before the key bits, the order the
                // SubjectPublicKeyInfo layout expects.
                myDerEncoder.A(algID, 48);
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
            /// Accepts any IDsaPublicKey, not only this class, and compares p, q, g and the public
            /// value in that order; the &amp;&amp; chain stops at the first mismatch, and null
            /// fails the is test and returns false.
            /// </summary>
            public override bool Equals(object objToCompare)
            {
                if (!(objToCompare is IDsaPublicKey))
                {
                    return false;
                }

                IDsaPublicKey myObj = (IDsaPublicKey)objToCompare;
                IDsaParameters myParams = myObj.Parameters();
                bool result = myParams.Prime().Equals(parameters.Prime()) && myParams.Subprime().Equals(parameters.Subprime()) && myParams.Generator().Equals(parameters.Generator()) && myObj.PublicValue().Equals(publicValue);
                return result;
            }


            private BigInteger publicValue = null;
            private IDsaParameters parameters = null;
        }

        /// <summary>
        /// Private counterpart with the same parameter handling; it stores the spec's PrivateValue
        /// instead of a public value.
        /// </summary>
        private sealed class DsaPrivateKey : IDsaPrivateKey, IDsaKey, AsymmetricKey, IEncodableKey
        {

            internal DsaPrivateKey(DsaPrivateKeySpec keySpec)
            {
                privateValue = keySpec.PrivateValue();
                parameters = new DsaKeyFactory.DsaParameterValues(keySpec.Prime(), keySpec.Subprime(), keySpec.Generator());
            }

            public BigInteger PrivateValue()
            {
                return privateValue;
            }

            public IDsaParameters Parameters()
            {
                return parameters;
            }

            #region DSAPrivateKey
            /// <summary>
            /// Encodes p, q, g and the algorithm identifier the same way the public key does, then
            /// puts the private value under tag 2 and places it under tag 4 (the DER OCTET STRING
            /// number) with no leading zero byte.
            /// </summary>
            public byte[] Encode()
            {
                AsnElement myDerEncoder = new AsnElement();
                myDerEncoder.A(parameters.Prime().V(), 2);
                myDerEncoder.A(parameters.Subprime().V(), 2);
                myDerEncoder.A(parameters.Generator().V(), 2);
                byte[] paramsBytes = myDerEncoder.Fc();

                myDerEncoder = new AsnElement();
                myDerEncoder.MM("1.2.840.10040.4.1");
                myDerEncoder.A(paramsBytes, 48);
                byte[] algID = myDerEncoder.Fc();

                myDerEncoder = new AsnElement();
                myDerEncoder.A(privateValue.V(), 2);
                byte[] skey = myDerEncoder.Fc();

                //PrivateKeyInfo
                myDerEncoder = new AsnElement();
                myDerEncoder.MS(0);
                myDerEncoder.A(algID, 48);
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
            /// Matches any IDsaPrivateKey on p, q, g and the private value; null or a different key
            /// kind returns false.
            /// </summary>
            public override bool Equals(object objToCompare)
            {
                if (!(objToCompare is IDsaPrivateKey))
                {
                    return false;
                }

                IDsaPrivateKey myObj = (IDsaPrivateKey)objToCompare;
                IDsaParameters myParams = myObj.Parameters();
                bool result = myParams.Prime().Equals(parameters.Prime()) && myParams.Subprime().Equals(parameters.Subprime()) && myParams.Generator().Equals(parameters.Generator()) && myObj.PrivateValue().Equals(privateValue);
                return result;
            }


            private BigInteger privateValue = null;
            private IDsaParameters parameters = null;
        }
        #endregion
    }
}
