/*
 * Builds DSA key objects from plain component holders. DsaPrivateKeySpec carries x, p, q and g.
 * DsaKeyFactory accepts a DsaPublicKeySpec or a DsaPrivateKeySpec, checks its type and wraps it in
 * a nested DsaPublicKey or DsaPrivateKey. Each key object keeps its own value and packs p, q and g
 * into a DsaParameters instance. GetKey turns those fields into a DER byte array, and Equals
 * compares two keys by all four numbers through the IPathNodeReader or IPathNodeSink interface.
 */
using System;
using System.Security.Cryptography;

namespace SqlFunctions
{
    /// <summary>
    /// A DSA private key spec: private value x, prime p, subprime q and generator g.
    /// </summary>
    internal sealed class DsaPrivateKeySpec : IKeySpec
    {
        private BigNumber privateValue = null;

        private BigNumber prime = null;

        private BigNumber subprime = null;

        private BigNumber generator = null;

        /// <summary>
        /// Stores the four references exactly as given, with no null or range check. A null
        /// component only surfaces later, when a key built from this spec calls a method on it in
        /// GetKey or Equals.
        /// </summary>
        public DsaPrivateKeySpec(BigNumber x, BigNumber p, BigNumber q, BigNumber g)
        {
            privateValue = x;
            prime = p;
            subprime = q;
            generator = g;
        }

        public BigNumber GetPrivateValue()
        {
            BigNumber model = privateValue;
            return model;
        }

        public BigNumber GetPrime()
        {
            BigNumber model = prime;
            return model;
        }

        public BigNumber GetSubprime()
        {
            BigNumber model = subprime;
            return model;
        }

        public BigNumber GetGenerator()
        {
            BigNumber model = generator;
            return model;
        }
    }

    /// <summary>Creates DSA public and private keys from key specs.</summary>
    /// <remarks>
    /// This class wraps DSA key specs inside public and private key objects,
    /// which can be encoded in DER form.
    /// </remarks>
    /// <seealso cref="BigNumber">
    /// </seealso>
    internal sealed class DsaKeyFactory : AsymmetricKeyFactory
    {
        internal DsaKeyFactory()
            : base(null)
        {
        }

        /// <summary>
        /// The provider string goes to the base constructor, which stores it in algorithmName;
        /// nothing in this class reads it.
        /// </summary>
        internal DsaKeyFactory(string provider)
            : base(provider)
        {
        }

        public override AsymmetricKey GeneratePublic(IKeySpec keySpec)
        {
            // Only a DsaPublicKeySpec is accepted; null or any other spec makes `is` false and
            // throws a plain Exception before any key is built.
            bool isMatch = keySpec is DsaPublicKeySpec;
            if (!isMatch)
            {
                throw new Exception("KeySpec must be a DSA public key spec.");
            }

            AsymmetricKey key = new DsaPublicKey((DsaPublicKeySpec)keySpec);
            return key;
        }

        public override IPrivateKey GeneratePrivate(IKeySpec keySpec)
        {
            // Only a DsaPrivateKeySpec passes this check; null or any other spec throws before a
            // key is created.
            bool isMatch = keySpec is DsaPrivateKeySpec;
            if (!isMatch)
            {
                throw new Exception("KeySpec must be a DSA public key spec.");
            }

            IPrivateKey key = new DsaPrivateKey((DsaPrivateKeySpec)keySpec);
            return key;
        }

        /// <summary>
        /// Holds the domain parameters p, q and g that both key kinds expose through IPathSet; the
        /// getters return the stored references unchanged.
        /// </summary>
        private sealed class DsaParameters : IPathSet
        {
            private BigNumber p = null;

            private BigNumber q = null;

            private BigNumber g = null;

            internal DsaParameters(BigNumber prime, BigNumber subprime, BigNumber generator)
            {
                p = prime;
                q = subprime;
                g = generator;
            }

            public BigNumber GetP()
            {
                BigNumber model = p;
                return model;
            }

            public BigNumber GetQ()
            {
                BigNumber model = q;
                return model;
            }

            public BigNumber GetG()
            {
                BigNumber model = g;
                return model;
            }
        }

        /// <summary>
        /// Public DSA key made of y plus its own DsaParameters, both filled from the spec at
        /// construction.
        /// </summary>
        private sealed class DsaPublicKey : IPathNodeReader, IPathNodeSource, AsymmetricKey, IKeyedNode
        {
            private BigNumber publicValue = null;

            private IPathSet parameters = null;

            internal DsaPublicKey(DsaPublicKeySpec spec)
            {
                publicValue = spec.GetPublicValue();
                parameters = new DsaParameters(spec.GetPrime(), spec.GetSubprime(), spec.GetGenerator());
            }

            public BigNumber GetPublicValue()
            {
                BigNumber model = publicValue;
                return model;
            }

            public IPathSet GetParameters()
            {
                IPathSet model = parameters;
                return model;
            }

            /// <summary>
            /// Builds the DER encoding in three layers: p, q and g each go to node.C with INTEGER
            /// tag 0x02 to form parameterData; the DSA OID and parameterData as a SEQUENCE (0x30)
            /// form algorithm; finally algorithm as a SEQUENCE and y wrapped in a BIT STRING (0x03)
            /// form the outer structure, the SubjectPublicKeyInfo shape used by X.509.
            /// </summary>
            public byte[] GetKey()
            {
                Asn1Node node = new Asn1Node();
                node.C(parameters.GetP().T(), 0x02);
                node.C(parameters.GetQ().T(), 0x02);
                node.C(parameters.GetG().T(), 0x02);
                byte[] parameterData = node.aP();
                node = new Asn1Node();
                // 1.2.840.10040.4.1 is the standard object identifier for DSA keys.
                node.ty("1.2.840.10040.4.1");
                node.C(parameterData, (byte)0x30);
                byte[] algorithm = node.aP();
                node = new Asn1Node();
                node.C(publicValue.T(), 0x02);
                byte[] keyData = node.aP();
                // BIT STRING content starts with one byte that counts unused bits. A new array is
                // zero-filled, so that byte is already 0, and keyData is copied in after it at
                // index 1.
                byte[] bitString = new byte[keyData.Length + 1];
                Array.Copy(keyData, 0, bitString, 1, keyData.Length);
                keyData[0] = 0;
                node = new Asn1Node();
                node.C(algorithm, (byte)0x30);
                node.C(bitString, 0x03);
                node.ax();
                byte[] bytes = node.aP();
                return bytes;
            }

            public override int GetHashCode()
            {
                // Hashes y alone, which agrees with Equals because equal keys must share y; a null
                // y hashes to 0.
                int hash = publicValue != null ? publicValue.GetHashCode() : 0;
                return hash;
            }

            public override bool Equals(object obj)
            {
                IPathNodeReader other;
                IPathSet otherParameters;
                bool equal;
                // Any object implementing IPathNodeReader can compare equal, not only this class;
                // p, q, g and y must all match by BigNumber.Equals, called on the other object's
                // values.
                bool isMatch = obj is IPathNodeReader;
                if (!isMatch)
                {
                    equal = false;
                }
                else
                {
                    other = (IPathNodeReader)obj;
                    otherParameters = other.GetParameters();
                    equal = otherParameters.GetP().Equals(parameters.GetP()) && otherParameters.GetQ().Equals(parameters.GetQ()) && otherParameters.GetG().Equals(parameters.GetG()) && other.GetPublicValue().Equals(publicValue);
                }

                return equal;
            }
        }

        /// <summary>
        /// Private DSA key made of x plus its own DsaParameters, filled from the spec at
        /// construction.
        /// </summary>
        private sealed class DsaPrivateKey : IPathNodeSink, IPathNodeSource, IPrivateKey, IKeyedNode
        {
            private BigNumber privateValue = null;

            private IPathSet parameters = null;

            internal DsaPrivateKey(DsaPrivateKeySpec spec)
            {
                privateValue = spec.GetPrivateValue();
                parameters = new DsaParameters(spec.GetPrime(), spec.GetSubprime(), spec.GetGenerator());
            }

            public BigNumber GetPrivateValue()
            {
                BigNumber model = privateValue;
                return model;
            }

            public IPathSet GetParameters()
            {
                IPathSet model = parameters;
                return model;
            }

            public byte[] GetKey()
            {
                // Uses the same parameter and algorithm layers as the public key. Here x becomes
                // an INTEGER that goes into an OCTET STRING (0x04) after the algorithm SEQUENCE,
                // with node.ta(0) called on the outer node first; this is the shape of a PKCS#8
                // PrivateKeyInfo.
                Asn1Node node = new Asn1Node();
                node.C(parameters.GetP().T(), 0x02);
                node.C(parameters.GetQ().T(), 0x02);
                node.C(parameters.GetG().T(), 0x02);
                byte[] parameterData = node.aP();
                node = new Asn1Node();
                node.ty("1.2.840.10040.4.1");
                node.C(parameterData, (byte)0x30);
                byte[] algorithm = node.aP();
                node = new Asn1Node();
                node.C(privateValue.T(), 0x02);
                byte[] keyData = node.aP();
                node = new Asn1Node();
                node.ta(0);
                node.C(algorithm, (byte)0x30);
                node.C(keyData, 0x04);
                node.ax();
                byte[] bytes = node.aP();
                return bytes;
            }

            public override int GetHashCode()
            {
                // Hashes x alone, consistent with Equals, which requires equal x; a null x hashes
                // to 0.
                int hash = privateValue != null ? privateValue.GetHashCode() : 0;
                return hash;
            }

            public override bool Equals(object obj)
            {
                IPathNodeSink other;
                IPathSet otherParameters;
                bool equal;
                // Any IPathNodeSink with equal p, q, g and private value compares equal, whatever
                // its class.
                bool isMatch = obj is IPathNodeSink;
                if (!isMatch)
                {
                    equal = false;
                }
                else
                {
                    other = (IPathNodeSink)obj;
                    otherParameters = other.GetParameters();
                    equal = otherParameters.GetP().Equals(parameters.GetP()) && otherParameters.GetQ().Equals(parameters.GetQ()) && otherParameters.GetG().Equals(parameters.GetG()) && other.GetPrivateValue().Equals(privateValue);
                }

                return equal;
            }
        }
    }
}
