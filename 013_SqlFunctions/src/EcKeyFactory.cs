/*
 * Turns elliptic curve key specs into key objects that keep the domain parameters plus either the
 * public point or the private value. Callers get an instance through the base factory, pass a spec
 * to the matching generate method, and then ask the key for its encoding. The public encoding
 * names the curve by an object identifier derived from the domain parameters and appends the
 * point's affine coordinates. Equality needs the exact same runtime type and compares the
 * parameters together with the point or value.
 */
using System;

namespace SqlFunctions
{
    internal sealed class EcKeyFactory : KeyEncoderFactory
    {

        internal EcKeyFactory() : base(null)
        {
        }

        internal EcKeyFactory(string x509Alg) : base(x509Alg)
        {
        }

        /// <summary>
        /// Only an EcPublicKeySpec passes, so the key constructor sees a spec that has already
        /// passed that spec's own null and infinity checks; null or any other spec throws.
        /// </summary>
        public override IPublicKey GeneratePublic(IKeySpec keySpec)
        {
            if (!(keySpec is EcPublicKeySpec))
            {
                throw new Exception("KeySpec must be an EC public key spec.");
            }

            IPublicKey myKeyObj = new EcPublicKey((EcPublicKeySpec)keySpec);
            return myKeyObj;
        }

        /// <summary>
        /// A null or non-EC spec throws before any key is built; the spec constructor has already
        /// rejected a null value or null parameters.
        /// </summary>
        public override AsymmetricKey GeneratePrivate(IKeySpec keySpec)
        {
            if (!(keySpec is EcPrivateKeySpec))
            {
                throw new Exception("KeySpec must be an EC public key spec.");
            }

            AsymmetricKey myKeyObj = new EcPrivateKey((EcPrivateKeySpec)keySpec);
            return myKeyObj;
        }

        #region Key Classes
        /// <summary>
        /// ECPublic key
        /// </summary>
        private sealed class EcPublicKey : IEcPublicKey, IPublicKey, IEncodableKey, IEcKey
        {

            /// <summary>
            /// Keeps the same parameter and point objects the spec holds, since the spec's
            /// accessors return its fields directly.
            /// </summary>
            internal EcPublicKey(EcPublicKeySpec keySpec)
            {
                parameters = keySpec.Parameters();
                point = keySpec.Point();
            }

            public EcDomainParameters DomainParameters()
            {
                return parameters;
            }

            public EcPoint Point()
            {
                return point;
            }

            #region SubjectPublicKeyInfo
            /// <summary>
            /// The integer fp computed from the domain parameters feeds both the curve identifier
            /// lookup and the point encoding, so the named curve and the coordinate bytes refer to
            /// the same curve.
            /// </summary>
            public byte[] Encode()
            {
                AsnElement myDerEncoder = new AsnElement();
                myDerEncoder.MM("1.2.840.10045.2.1");

                int fp = EcPointEncoding.O(parameters);

                myDerEncoder.MM(CngEcDsa.OidFromCurveId(fp));
                byte[] encodedParams = myDerEncoder.Fc();

                myDerEncoder = new AsnElement();
                myDerEncoder.A(encodedParams, 48);

                // The encoded point goes into the BIT STRING after a leading zero unused-bits byte,
                // as in the RSA and DSA encoders.
                byte[] encodedPoint = EcPointEncoding.g(point.AffineX().V(), point.AffineY().V(), fp);
                // For example, a 65-byte encodedPoint gives a 66-byte array whose index 0 is still
                // 0.
                byte[] encodedPublicKey = new byte[encodedPoint.Length + 1];
                Array.Copy(encodedPoint, 0, encodedPublicKey, 1, encodedPoint.Length);

                myDerEncoder.A(encodedPublicKey, 3);
                myDerEncoder.Fm();


                byte[] result = myDerEncoder.Fc();
                return result;
            }
            #endregion

            public override int GetHashCode()
            {
                int result = parameters.GetHashCode() << 5 + point.GetHashCode();
                return result;
            }

            /// <summary>
            /// Unlike the DSA and RSA keys, this requires the exact same runtime type.
            /// EcDomainParameters does not override Equals, so two keys match only when they share
            /// the same parameters object and have equal points.
            /// </summary>
            public override bool Equals(object objToCompare)
            {
                if (object.ReferenceEquals(null, objToCompare))
                {
                    return false;
                }

                if (object.ReferenceEquals(this, objToCompare))
                {
                    return true;
                }

                if (objToCompare.GetType() != GetType())
                {
                    return false;
                }

                IEcPublicKey myObj = (IEcPublicKey)objToCompare;
                bool result = myObj.DomainParameters().Equals(parameters) && myObj.Point().Equals(point);
                return result;
            }


            #region Private
            private EcDomainParameters parameters = null;
            private EcPoint point = null;
            #endregion
        }
        /// <summary>
        /// ECPrivate key
        /// </summary>
        private sealed class EcPrivateKey : IEcPrivateKey, AsymmetricKey, IEncodableKey, IEcKey
        {

            /// <summary>
            /// Keeps the spec's parameters object and scalar by reference; the spec constructor has
            /// already rejected nulls.
            /// </summary>
            internal EcPrivateKey(EcPrivateKeySpec keySpec)
            {
                parameters = keySpec.Parameters();
                value = keySpec.Value();
            }

            public EcDomainParameters DomainParameters()
            {
                return parameters;
            }

            public BigInteger Value()
            {
                return value;
            }

            #region PrivateKeyInfo
            public byte[] Encode()
            {
                byte[] result = null;
                return result;
            }
            #endregion

            public override int GetHashCode()
            {
                int result = parameters.GetHashCode() << 5 + value.GetHashCode();
                return result;
            }

            /// <summary>
            /// Same exact-type rule as the public key; the parameters are compared by reference,
            /// because EcDomainParameters keeps the default Equals, and the scalar is compared
            /// through its own Equals.
            /// </summary>
            public override bool Equals(object objToCompare)
            {
                if (object.ReferenceEquals(null, objToCompare))
                {
                    return false;
                }

                if (object.ReferenceEquals(this, objToCompare))
                {
                    return true;
                }

                if (objToCompare.GetType() != GetType())
                {
                    return false;
                }

                IEcPrivateKey myObj = (IEcPrivateKey)objToCompare;
                bool result = myObj.DomainParameters().Equals(parameters) && myObj.Value().Equals(value);
                return result;
            }


            #region Private Storage
            private EcDomainParameters parameters = null;
            private BigInteger value = null;
            #endregion
        }
        #endregion
    }
}
