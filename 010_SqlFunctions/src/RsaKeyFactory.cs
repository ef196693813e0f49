/*
 * Turns RSA key specs into key objects that report their components and produce DER encodings.
 * GeneratePublic wraps an RsaPublicKeySpec in RsaPublicKey, while GeneratePrivate picks
 * RsaPrivateCrtKey for the CRT spec and RsaPrivateKey for the plain private spec. Each key class
 * copies its numbers at construction and exposes them through interfaces whose method names don't
 * match the RSA roles. Equals between keys therefore depends on the fixed name-to-component
 * mapping noted for each class below.
 */
using System;
using System.Security.Cryptography;

namespace SqlFunctions
{
    /// <summary>Creates RSA public and private keys from key specs.</summary>
    /// <remarks>
    /// This class wraps RSA key specs inside public and private key objects,
    /// which can be encoded in DER form.
    /// </remarks>
    /// <seealso cref="BigNumber">
    /// </seealso>
    internal sealed class RsaKeyFactory : AsymmetricKeyFactory
    {
        internal RsaKeyFactory()
            : base(null)
        {
        }

        /// <summary>
        /// The provider string is handed to the base constructor, which stores it as algorithmName;
        /// this class never reads it.
        /// </summary>
        internal RsaKeyFactory(string provider)
            : base(provider)
        {
        }

        public override AsymmetricKey GeneratePublic(IKeySpec keySpec)
        {
            // Only an RsaPublicKeySpec is accepted; null or any other spec throws a plain
            // Exception.
            bool isMatch = keySpec is RsaPublicKeySpec;
            if (!isMatch)
            {
                throw new Exception("KeySpec must be an RSA public key spec.");
            }

            AsymmetricKey key = new RsaPublicKey((RsaPublicKeySpec)keySpec);
            return key;
        }

        public override IPrivateKey GeneratePrivate(IKeySpec keySpec)
        {
            // RsaPrivateCrtKeySpec derives from RsaPrivateKeySpec, so this first test passes for
            // both kinds of spec, and the test below separates them.
            bool isMatch = keySpec is RsaPrivateKeySpec;
            if (!isMatch)
            {
                throw new Exception("KeySpec must be an RSA public key spec.");
            }

            // The CRT subtype must be tested before the plain cast. Otherwise a CRT spec would
            // become an RsaPrivateKey and lose e, p, q and the CRT values.
            isMatch = !(keySpec is RsaPrivateCrtKeySpec);
            IPrivateKey key;
            if (!isMatch)
            {
                key = new RsaPrivateCrtKey((RsaPrivateCrtKeySpec)keySpec);
            }
            else
            {
                key = new RsaPrivateKey((RsaPrivateKeySpec)keySpec);
            }

            return key;
        }

        /// <summary>
        /// GetName returns the modulus n and NextEntry returns the public exponent e; Equals relies
        /// on this mapping.
        /// </summary>
        private sealed class RsaPublicKey : INodeEntry, AsymmetricKey, IKeyedNode, INamedNode
        {
            private BigNumber modulus = null;

            private BigNumber publicExponent = null;

            internal RsaPublicKey(RsaPublicKeySpec spec)
            {
                modulus = spec.GetModulus();
                this.publicExponent = spec.GetPublicExponent();
            }

            public BigNumber NextEntry()
            {
                BigNumber value = this.publicExponent;
                return value;
            }

            public BigNumber GetName()
            {
                BigNumber value = modulus;
                return value;
            }

            public byte[] GetKey()
            {
                // Builds a SubjectPublicKeyInfo-shaped encoding: an algorithm part built from the
                // rsaEncryption OID, then n and e as INTEGERs (0x02) inside a BIT STRING (0x03),
                // and finally both parts in one outer structure.
                Asn1Node node = new Asn1Node();
                node.ty("1.2.840.113549.1.1.1");
                node.aT();
                byte[] algorithm = node.aP();
                node = new Asn1Node();
                node.C(modulus.T(), 0x02);
                node.C(this.publicExponent.T(), 0x02);
                node.ax();
                byte[] keyData = node.aP();
                // The first byte of BIT STRING content is the unused-bits count. It is 0 because
                // keyData is whole bytes, and keyData follows it starting at index 1.
                byte[] bitString = new byte[keyData.Length + 1];
                Array.Copy(keyData, 0, bitString, 1, keyData.Length);
                bitString[0] = 0;
                node = new Asn1Node();
                node.C(algorithm, (byte)0x30);
                node.C(bitString, 0x03);
                node.ax();
                byte[] bytes = node.aP();
                return bytes;
            }

            public override int GetHashCode()
            {
                int hash = base.GetHashCode();
                return hash;
            }

            public override bool Equals(object obj)
            {
                INodeEntry other;
                bool equal;
                // Any INodeEntry with an equal modulus and public exponent compares equal,
                // whatever its class.
                bool isMatch = obj is INodeEntry;
                if (!isMatch)
                {
                    equal = false;
                }
                else
                {
                    other = (INodeEntry)obj;
                    equal = other.GetName().Equals(modulus) && other.NextEntry().Equals(this.publicExponent);
                }

                return equal;
            }
        }

        /// <summary>
        /// Plain private key: GetName returns n and GetIndex returns d, and no CRT values are kept.
        /// </summary>
        private sealed class RsaPrivateKey : IIndexedNode, IPrivateKey, IKeyedNode, INamedNode
        {
            private BigNumber modulus = null;

            private BigNumber privateExponent = null;

            internal RsaPrivateKey(RsaPrivateKeySpec spec)
            {
                this.modulus = spec.GetModulus();
                this.privateExponent = spec.GetPrivateExponent();
            }

            public BigNumber GetIndex()
            {
                BigNumber value = this.privateExponent;
                return value;
            }

            public BigNumber GetName()
            {
                BigNumber value = this.modulus;
                return value;
            }

            public byte[] GetKey()
            {
                byte[] encoded = null;
                return encoded;
            }

            public override int GetHashCode()
            {
                int hash = base.GetHashCode();
                return hash;
            }

            public override bool Equals(object obj)
            {
                IIndexedNode other;
                bool equal;
                // Matches any IIndexedNode by n and d, so an RsaPrivateCrtKey with the same n and
                // d also compares equal here.
                bool isMatch = obj is IIndexedNode;
                if (!isMatch)
                {
                    equal = false;
                }
                else
                {
                    other = (IIndexedNode)obj;
                    equal = other.GetName().Equals(this.modulus) && other.GetIndex().Equals(this.privateExponent);
                }

                return equal;
            }
        }

        /// <summary>RSA private key in the Chinese Remainder Theorem representation.</summary>
        /// <seealso cref="BigNumber">
        /// </seealso>
        private sealed class RsaPrivateCrtKey : INodeCollection, IIndexedNode, IPrivateKey, IKeyedNode, INamedNode
        {
            private BigNumber modulus = null;

            private BigNumber privateExponent = null;

            private BigNumber publicExponent = null;

            private BigNumber primeP = null;

            private BigNumber primeQ = null;

            private BigNumber primeExponentP = null;

            private BigNumber primeExponentQ = null;

            private BigNumber crtCoefficient = null;

            internal RsaPrivateCrtKey(RsaPrivateCrtKeySpec spec)
            {
                // The casts to RsaPrivateKeySpec matter. The CRT spec hides GetModulus and
                // GetPrivateExponent with `new` methods that return d mod (q-1) and the CRT
                // coefficient. Because hiding is not virtual, calling through the base type
                // reaches the versions that return n and d. The two uncast calls below reach the
                // hiding methods and so read those two CRT values.
                modulus = ((RsaPrivateKeySpec)spec).GetModulus();
                this.privateExponent = ((RsaPrivateKeySpec)spec).GetPrivateExponent();
                publicExponent = spec.GetPublicExponent();
                primeP = spec.GetPrimeP();
                primeQ = spec.GetPrimeQ();
                primeExponentP = spec.GetPrimeExponentP();
                primeExponentQ = spec.GetModulus();
                crtCoefficient = spec.GetPrivateExponent();
            }

            /// <summary>
            /// The accessors map as follows, and Equals uses this mapping: First is e, Last is p,
            /// Previous is q, Next is d mod (p-1), Parent is d mod (q-1), Child is the CRT
            /// coefficient, GetIndex is d and GetName is n.
            /// </summary>
            public BigNumber First()
            {
                BigNumber value = publicExponent;
                return value;
            }

            public BigNumber Last()
            {
                BigNumber value = primeP;
                return value;
            }

            public BigNumber Previous()
            {
                BigNumber value = primeQ;
                return value;
            }

            public BigNumber Next()
            {
                BigNumber value = primeExponentP;
                return value;
            }

            public BigNumber Parent()
            {
                BigNumber value = primeExponentQ;
                return value;
            }

            public BigNumber Child()
            {
                BigNumber value = crtCoefficient;
                return value;
            }

            public BigNumber GetIndex()
            {
                BigNumber value = this.privateExponent;
                return value;
            }

            public BigNumber GetName()
            {
                BigNumber value = modulus;
                return value;
            }

            public byte[] GetKey()
            {
                // Encodes n, e, d, p, q, d mod (p-1), d mod (q-1) and the CRT coefficient as
                // INTEGERs in that order, the field order of a PKCS#1 RSAPrivateKey, after
                // node.ta(0). The result goes into an OCTET STRING (0x04) placed after the
                // rsaEncryption algorithm SEQUENCE.
                Asn1Node node = new Asn1Node();
                node.ty("1.2.840.113549.1.1.1");
                node.aT();
                byte[] algorithm = node.aP();
                node = new Asn1Node();
                node.ta(0);
                node.C(modulus.T(), 0x02);
                node.C(publicExponent.T(), 0x02);
                node.C(this.privateExponent.T(), 0x02);
                node.C(primeP.T(), 0x02);
                node.C(primeQ.T(), 0x02);
                node.C(primeExponentP.T(), 0x02);
                node.C(primeExponentQ.T(), 0x02);
                node.C(crtCoefficient.T(), 0x02);
                node.ax();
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
                int hash = base.GetHashCode();
                return hash;
            }

            public override bool Equals(object obj)
            {
                INodeCollection other;
                bool equal;
                // Only an INodeCollection can match, and all eight components must be equal.
                bool isMatch = obj is INodeCollection;
                if (!isMatch)
                {
                    equal = false;
                }
                else
                {
                    other = (INodeCollection)obj;
                    equal = other.GetName().Equals(modulus) && other.First().Equals(publicExponent) && other.GetIndex().Equals(this.privateExponent) && other.Last().Equals(primeP) && other.Previous().Equals(primeQ) && other.Next().Equals(primeExponentP) && other.Parent().Equals(primeExponentQ) && other.Child().Equals(crtCoefficient);
                }

                return equal;
            }
        }
    }
}
