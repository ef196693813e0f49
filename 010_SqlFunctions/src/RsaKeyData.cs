using System;
using System.Collections;
using System.Security;
using System.Security.Cryptography;

namespace SqlFunctions
{
    /// <remarks>
    /// The RSA key store class.
    /// </remarks>
    internal sealed class RsaKeyData : StoreEntryBase
    {
        /// <summary>
        /// The public modulus.
        /// </summary>
        public BigNumber Modulus = null;
        /// <summary>
        /// The public exponent.
        /// </summary>
        public BigNumber PublicExponent = null;
        /// <summary>
        /// The private exponent.
        /// </summary>
        public BigNumber PrivateExponent = null;
        /// <summary>
        /// The first prime.
        /// </summary>
        public BigNumber Prime1 = null;
        /// <summary>
        /// The second prime.
        /// </summary>
        public BigNumber Prime2 = null;
        /// <summary>
        /// The dP value (D mod P-1).
        /// </summary>
        public BigNumber Exponent1 = null;
        /// <summary>
        /// The dQ value (D mod Q-1).
        /// </summary>
        public BigNumber Exponent2 = null;
        /// <summary>
        /// The inverse of Q.
        /// </summary>
        public BigNumber Coefficient = null;

        public RsaKeyData()
        {
            Position = 1; // RSA key
        }

        /// <summary>
        /// Validates the key data.
        /// </summary>
        public void Initialize(string b)
        {
            var exc = "";

            // Validate inputs
            if (Modulus == null)
            {
                exc = "RSA key data contained no modulus.";
                throw new CryptoException(280, exc);
            }
            if (PublicExponent == null && PrivateExponent == null)
            {
                exc = "RSA key data contained no public or private values.";
                throw new CryptoException(280, exc);
            }

            // Any failure while building the keys, including a null field reaching a BigNumber
            // call, is reported as the same error 280 and the original exception is discarded.
            try
            {
                // The second argument is passed straight through to the key-factory lookup.
                AsymmetricKeyFactory algInstance = StoreEntryBase.CreateLookup("RSA", b);

                // Public Key
                if (PublicExponent != null)
                {
                    CertData = algInstance.GeneratePublic(new RsaPublicKeySpec(Modulus, PublicExponent));
                }

                // Private Key
                if (PrivateExponent != null)
                {
                    // The CRT form is used only when the public exponent and both primes are
                    // present; otherwise the key is built from the modulus and private exponent
                    // alone.
                    if (PublicExponent != null && Prime1 != null && Prime2 != null)
                    {
                        // Each missing CRT value is derived here, for example dP = D mod (P - 1);
                        // with D = 7 and P = 5 that gives 7 mod 4 = 3. Supplied values are kept as
                        // they are.
                        if (Exponent1 == null)
                            Exponent1 = PrivateExponent.G(Prime1.S(BigNumber.css));
                        if (Exponent2 == null)
                            Exponent2 = PrivateExponent.G(Prime2.S(BigNumber.css));
                        if (Coefficient == null)
                            Coefficient = Prime2.x(Prime1);
                        KeyData = algInstance.GeneratePrivate(new RsaPrivateCrtKeySpec(Modulus, PublicExponent, PrivateExponent, Prime1, Prime2, Exponent1, Exponent2, Coefficient));
                    }
                    else
                    {
                        // CRT parameters are missing
                        KeyData = algInstance.GeneratePrivate(new RsaPrivateKeySpec(Modulus, PrivateExponent));
                    }
                }
            }
            catch (Exception)
            {
                exc = "Could not validate RSA key data.";
                throw new CryptoException(280, exc);
            }
        }

        #region StoreEntryBase overrides

        /// <summary>
        /// Gets the key size of this key.
        /// </summary>
        public override int GetKind()
        {
            // Returns 0 when there is no modulus, so callers cannot tell a missing key from a
            // zero-length key.
            var rval = (Modulus != null) ? Modulus.n() : 0;
            return rval;
        }

        #endregion
    }
    /// <remarks>
    /// The DSA key store class.
    /// </remarks>
    internal sealed class DsaKeyData : StoreEntryBase
    {
        /// <summary>
        /// The private value, X.
        /// </summary>
        public BigNumber PrivateValue = null;
        /// <summary>
        /// The parameter, P.
        /// </summary>
        public BigNumber Prime = null;
        /// <summary>
        /// The parameter, Q.
        /// </summary>
        public BigNumber SubPrime = null;
        /// <summary>
        /// The parameter, G.
        /// </summary>
        public BigNumber Generator = null;
        /// <summary>
        /// The public value, Y.
        /// </summary>
        public BigNumber PublicValue = null;

        public DsaKeyData()
        {
            Position = 2; // DSA key
        }

        /// <summary>
        /// Validates the key data.
        /// </summary>
        public void Initialize(string a)
        {
            var exc = "";

            // Validate inputs
            if (Prime == null || SubPrime == null || Generator == null)
            {
                exc = "DSA key data is missing one or more parameters.";
                throw new CryptoException(280, exc);
            }
            if (PublicValue == null && PrivateValue == null)
            {
                exc = "DSA key data contained no public or private values.";
                throw new CryptoException(280, exc);
            }
            // Y is derived before the try block, so a failure in this derivation escapes with its
            // own exception type rather than error 280.
            if (PublicValue == null)
                PublicValue = Generator.U(PrivateValue, Prime);
            try
            {
                AsymmetricKeyFactory algInstance = StoreEntryBase.CreateLookup("DSA", a);

                // Public Key
                if (PublicValue != null)
                {
                    CertData = algInstance.GeneratePublic(new DsaPublicKeySpec(PublicValue, Prime, SubPrime, Generator));
                }

                // Private Key
                if (PrivateValue != null)
                {
                    KeyData = algInstance.GeneratePrivate(new DsaPrivateKeySpec(PrivateValue, Prime, SubPrime, Generator));
                }
            }
            catch (Exception)
            {
                exc = "Could not validate DSA key data.";
                throw new CryptoException(280, exc);
            }
        }

        #region StoreEntryBase overrides

        /// <summary>
        /// Gets the key size of this key.
        /// </summary>
        public override int GetKind()
        {
            // Size comes from P; returns 0 when P is not set.
            var rval = (Prime != null) ? Prime.n() : 0;
            return rval;
        }

        #endregion
    }
    /// <summary>
    /// The class represents an EdDSA algorithm type.
    /// </summary>
    internal sealed class EdDsaAlgorithm
    {
        private int algorithm;

        /// <param name="type">Algorithm type, one of the values 3 to 6.</param>
        public EdDsaAlgorithm(int type)
        {
            // Accepts only the four type values 3 to 6; anything else is rejected before a key
            // object is built.
            if (type != 3 &&
                type != 4 &&
                type != 5 &&
                type != 6)
            {
                throw new CryptoException(280, "Invalid EdDSA algorithm.");
            }

            algorithm = type;
        }

        public int GetAlgorithm()
        {
            var rval = algorithm;
            return rval;
        }
    }
    /// <remarks>
    /// Key storage using Curve25519 and Curve448.
    /// </remarks>
    internal sealed class EdDsaKeyData : StoreEntryBase
    {
        /// <summary>
        /// The EdDSA algorithm type.
        /// </summary>
        public int AlgorithmId;
        /// <summary>
        /// The public value.
        /// </summary>
        public byte[] PublicKey;
        /// <summary>
        /// The private value.
        /// </summary>
        public byte[] PrivateKey;
        /// <summary>
        /// The EdDSA context value, a UTF-8 string. Normally not used.
        /// </summary>
        public string Context;

        public EdDsaKeyData()
        {
        }

        /// <summary>
        /// Creates a new instance of this object and initializes it with the
        /// parameters provided.
        /// </summary>
        /// <param name="type">See AlgorithmId field.</param>
        /// <param name="publicData">Public value.</param>
        /// <param name="privateData">Private value.</param>
        /// <param name="context">The EdDSA context value, a UTF-8 string. Normally not used. Can be null.</param>
        /// <param name="variant">The variant of the algorithm, a UTF-8 string. Can be null.</param>
        public EdDsaKeyData(int type, byte[] publicData, byte[] privateData, string context, string variant)
        {
            AlgorithmId = type;
            PublicKey = publicData;
            PrivateKey = privateData;
            Context = context;

            // Validation runs inside the constructor, so a bad combination of arguments throws
            // from new.
            InitializeKey(variant);
        }

        #region StoreEntryBase overrides

        /// <summary>
        /// Gets the key size of this key.
        /// </summary>
        public override int GetKind()
        {
            int rval;

            // The public key length wins when both keys exist; the private length is used only for
            // keys that are private only.
            if (CertData != null)
            {
                rval = ((EdDsaPublicKey)CertData).GetKeyLength();
            }
            else if (KeyData != null)
            {
                rval = ((EdDsaPrivateKey)KeyData).GetPrivateKeyLength();
            }
            else
            {
                rval = 0;
            }
            return rval;
        }

        #endregion

        #region Data validation

        /// <summary>
        /// Validates the key data.
        /// </summary>
        /// <param name="variant">The variant of the algorithm, a UTF-8 string. Can be null.</param>
        public void InitializeKey(string variant)
        {
            EdDsaAlgorithm type;

            // Validate inputs
            if (PrivateKey == null && PublicKey == null)
            {
                // Thrown without error code 280, unlike the other validation failures in this
                // method.
                throw new CryptoException("EdDsa key data contained no public or private values.");
            }

            // Position is set here and not in the constructor, so a key built with the
            // parameterless constructor keeps the base default until InitializeKey runs.
            this.Position = 4;
            // The algorithm type is checked outside the try, so an invalid type surfaces as the
            // EdDsaAlgorithm message rather than the generic validation message.
            type = new EdDsaAlgorithm(this.AlgorithmId);

            try
            {
                // Public Key
                if (PublicKey != null)
                {
                    CertData = new EdDsaPublicKey(PublicKey, type);
                }

                // Private Key
                if (PrivateKey != null)
                {
                    // The public value is passed along even when it is null; a key that is private
                    // only is allowed.
                    this.KeyData = new EdDsaPrivateKey(PrivateKey, PublicKey, Context, type);
                }
            }
            catch (Exception)
            {
                throw new CryptoException(280, "Could not validate EdDSA key data.");
            }
        }

        /// <summary>
        /// Converts an EdDSA algorithm value into the corresponding OID.
        /// </summary>
        /// <param name="type">The encapsulated EdDSA algorithm type.</param>
        /// <returns>Corresponding OID, ex. "1.3.101.112" for type 3.</returns>
        public static string GetOid(int type)
        {
            string rval;
            // Only types 3 and 4 map to an OID; types 5 and 6 give an empty string, which then
            // goes into the encoded key.
            if (type == 3)
            {
                rval = "1.3.101.112";
            }
            else if (type == 4)
            {
                rval = "1.3.101.113";
            }
            else
            {
                rval = "";
            }

            return rval;
        }

        #endregion
    }
    /// <remarks>
    /// Storage of NIST curve key data.
    /// </remarks>
    internal sealed class EcKeyData : StoreEntryBase
    {
        /// <summary>
        /// The X coordinate of the public point.
        /// </summary>
        public BigNumber PointX = null;
        /// <summary>
        /// The Y coordinate of the public point.
        /// </summary>
        public BigNumber PointY = null;
        /// <summary>
        /// The private value.
        /// </summary>
        public BigNumber PrivateScalar = null;
        /// <summary>
        /// The curve identifier.
        /// </summary>
        public int CurveId = -1;

        public EcKeyData()
        {
            Position = 3; // ECDSA key
        }

        /// <summary>
        /// Validates the key data.
        /// </summary>
        public void Initialize(string a)
        {
            var exc = "";

            // Validate inputs
            if (CurveId == -1)
            {
                exc = "EC key data contained no EC parameter.";
                throw new CryptoException(280, exc);
            }
            // A public point counts only when both coordinates are set; a lone X or Y is treated
            // as absent.
            if ((PointX == null || PointY == null) && PrivateScalar == null)
            {
                exc = "EC key data contained no public or private values.";
                throw new CryptoException(280, exc);
            }

            try
            {
                string encoding = EcKeyPair.OidFromIndex(CurveId);
                EcDomainParameters ecDomain = GetCurveParameters(CurveId);

                // Public key
                if (PointX != null && PointY != null)
                {
                    CertData = new EcPublicKey(PointX, PointY, ecDomain, encoding);
                }

                if (PrivateScalar != null)
                {
                    // The private key may be built with null coordinates; its GetKey later reads
                    // them.
                    KeyData = new EcPrivateKey(PrivateScalar, PointX, PointY, ecDomain, encoding);
                }
            }
            catch (Exception)
            {
                exc = "Could not validate EC key data.";
                throw new CryptoException(280, exc);
            }
        }

        #region StoreEntryBase overrides

        /// <summary>
        /// Gets the key size of this key.
        /// </summary>
        public override int GetKind()
        {
            var rval = 0;

            // The private scalar size is preferred. A scalar with leading zero bits can report
            // fewer bits than the curve size.
            if (PrivateScalar != null)
            {
                rval = PrivateScalar.n();
            }
            else if (PointX != null)
            {
                rval = PointX.n();
            }

            return rval;
        }

        #endregion

        #region Key encoding functions
        /// <summary>
        /// Creates an elliptic curve domain parameter object according to the encoding type.
        /// </summary>
        /// <param name="a">The curve identifier.</param>
        /// <exception cref="CryptoException">When the curve type is not supported. </exception>
        /// <returns>The elliptic curve parameters according to the encoding type.</returns>
        public static EcDomainParameters GetCurveParameters(int a)
        {

            try
            {
                // Converts the platform CryptographicException into CryptoException 280; other
                // exception types pass through unchanged.
                return BuildCurveParameters(a);
            }
            catch (System.Security.Cryptography.CryptographicException exc)
            {
                throw new CryptoException(280, exc.Message);
            }


        }

        /// <summary>
        /// Creates an elliptic curve domain parameter object according to the encoding type.
        /// </summary>
        /// <param name="encodingType">The curve identifier.</param>
        /// <exception cref="System.Security.Cryptography.CryptographicException">When the curve type is not supported. </exception>
        /// <returns>The elliptic curve parameters according to the encoding type.</returns>
        public static EcDomainParameters BuildCurveParameters(int encodingType)
        {
            int algIDCTypeCurve = -1;

            // Only ids 0, 1 and 2 are passed on; every other id becomes -1, which the lookup is
            // expected to reject with null.
            if (encodingType == 0)
                algIDCTypeCurve = 0;
            else if (encodingType == 1)
                algIDCTypeCurve = 1;
            else if (encodingType == 2)
                algIDCTypeCurve = 2;

            var algIDCTypeCurveObj = CurveParameters.I(algIDCTypeCurve);


            // Check if the alg ID is not supported

            if (algIDCTypeCurveObj == null)
                throw new System.Security.Cryptography.CryptographicException("Error decoding key: Unsupported EC curve.");


            // Set the curve parameter
            var fieldParams = new EcCurve(new PositiveValueWrapper(new BigNumber(1, algIDCTypeCurveObj.f)),
                                                                    new BigNumber(1, algIDCTypeCurveObj.j),
                                                                    new BigNumber(1, algIDCTypeCurveObj.L),
                                                                    null
                                                                    );


            // Set the domain parameters

            var domainParams = new EcDomainParameters(fieldParams,
                                        new EcPoint(new BigNumber(1, algIDCTypeCurveObj.cov), new BigNumber(1, algIDCTypeCurveObj.cow)),
                                        new BigNumber(1, algIDCTypeCurveObj.Q),
                                        algIDCTypeCurveObj.o
                                       );


            return domainParams;
        }

        /// <summary>
        /// Gets the encoding type from the curve name.
        /// </summary>
        /// <param name="oid">The curve name.</param>
        /// <returns>The encoding type of the curve name.</returns>
        public static int GetCurveIdFromName(string oid)
        {
            int type;

            if (oid == null)
            {
                type = -1;
            }
            else
            if (StringHelper.CK(oid, "nistp256"))
            {
                type = 0;
            }
            else
            if (StringHelper.CK(oid, "nistp384"))
            {
                type = 1;
            }
            else
            if (StringHelper.CK(oid, "nistp521"))
            {
                type = 2;
            }
            else
            {
                type = -1;
            }

            return type;
        }

        /// <summary>
        /// Gets the curve name from encoding type.
        /// </summary>
        /// <param name="type">The encoding type.</param>
        /// <returns>The curve name of the encoding type.</returns>
        public static string GetCurveNameFromId(int type)
        {
            string oid;

            if (type == -1)
            {
                oid = null;
            }
            else
            {
                string native = null;

                // An id other than -1, 0, 1 or 2 also yields null.
                if (type == 0)
                    native = "nistp256";
                else
                if (type == 1)
                    native = "nistp384";
                else
                if (type == 2)
                    native = "nistp521";

                oid = native;
            }

            return oid;
        }


        /// <summary>
        /// Gets the infered elliptic curve type from the curve parameters set of a public generator.
        /// </summary>
        /// <param name="a">The elliptic curve set parameter of the public generator.</param>
        /// <returns>The elliptic curve type according to the curve parameters.</returns>
        public static int GetCurveIdFromParameters(EcDomainParameters a)
        {

            PositiveValueWrapper fp;
            CurveParameters algIDCvType;
            int encodingType;

            if (a == null)
            {
                encodingType = -1;
            }
            else
            {

                // The cast assumes the curve field is a PositiveValueWrapper, as
                // BuildCurveParameters creates it; any other field type throws
                // InvalidCastException.
                fp = (PositiveValueWrapper)a.GetCurve().GetField();

                algIDCvType =
                new CurveParameters(GetBytesOrNull(fp.GetSource()),
                    GetBytesOrNull(a.GetCurve().GetCoefficientA()),
                    GetBytesOrNull(a.GetCurve().GetCoefficientB()),
                    GetBytesOrNull(a.GetGenerator().GetX()),
                    GetBytesOrNull(a.GetGenerator().GetY()),
                    GetBytesOrNull(a.GetOrder()),
                    a.GetCurve().GetSeed()
                    );

                int alg = algIDCvType.y();


                // Results other than 0, 1 or 2 are reported as -1.
                if (alg == 0)
                    encodingType = 0;
                else if (alg == 1)
                    encodingType = 1;
                else if (alg == 2)
                    encodingType = 2;
                else encodingType = -1;

            }

            return encodingType;

        }



        /// <summary>
        /// Gets the byte representation of a number value, or null.
        /// </summary>
        /// <param name="a">The BigNumber object containing the number value.</param>
        /// <returns>Byte representation of the number value.</returns>
        protected internal static byte[] GetBytesOrNull(BigNumber a)
        {
            byte[] rval;

            if (a == null)
            {
                rval = null;
            }
            else
            {
                rval = a.T();
            }

            return rval;
        }
        #endregion
    }
    /// <remarks>
    /// The EC data encapsulation class public data.
    /// </remarks>
    internal sealed class EcPublicKey : IPathNodeCollection, AsymmetricKey, IKeyedNode, IPathNodeFactory
    {
        private EcPoint point;
        private EcDomainParameters domainParameters;
        private string curveOid;

        /// <summary>
        /// Creates a new instance of this object and initializes it with the parameters provided.
        /// </summary>
        /// <param name="a">X coordinate of the EC point.</param>
        /// <param name="b">Y coordinate of the EC point.</param>
        /// <param name="c">EC curve parameters.</param>
        /// <param name="d">Curve OID.</param>
        public EcPublicKey(BigNumber a, BigNumber b, EcDomainParameters c, string d)
        {
            point = new EcPoint(a, b);
            domainParameters = c;
            curveOid = d;
        }

        #region QIEcKeyPairParams Members

        /// <summary>
        /// Gets the EC public key parameters.
        /// </summary>
        public EcPoint GetPoint()
        {
            return point;
        }

        #endregion

        #region QIEcPublicKeyInfo Members

        /// <summary>
        /// Encodes the public ECDSA key into ECPublicKey format described in RFC 5480 (value only).
        /// </summary>
        /// <returns>The ASN.1 encoded public key.</returns>
        public byte[] GetKey()
        {
            EcKeyPair ecValues = new EcKeyPair();

            ecValues.SetAlgorithmByOid(curveOid);
            // Coordinates are padded or trimmed to the curve's byte length so that the point
            // encoding has a fixed width.
            ecValues.publicX = EcKeyPair.PadOrTrim(point.GetX().T(), ecValues.KeyLengthBytes());
            ecValues.publicY = EcKeyPair.PadOrTrim(point.GetY().T(), ecValues.KeyLengthBytes());

            // False is passed to the point encoding, selecting its uncompressed form (X and Y both
            // present).
            byte[] ecEncodedValue = ecValues.EncodePoint(false);

            reN asn1ECValues = new reN();
            asn1ECValues.W = curveOid;
            asn1ECValues.V = ecEncodedValue;

            byte[] encodedValue = asn1ECValues.r();

            return encodedValue;
        }

        /// <summary>
        /// Gets the GF(p) domain parameters.
        /// </summary>
        public EcDomainParameters GetCurve()
        {
            return domainParameters;
        }

        #endregion

        #region Object override

        public override bool Equals(object a)
        {
            bool rval;
            if (!(a is EcPublicKey))
            {
                rval = false;
            }
            else
            {
                var other = (EcPublicKey)a;
                // Equality compares the coordinates and the OID but not the domain parameters.
                // GetHashCode stays the object default, so equal keys can give different hashes.
                rval = point.GetX().Equals(other.point.GetX()) &&
                    point.GetY().Equals(other.point.GetY()) &&
                    curveOid.Equals(other.curveOid);
            }

            return rval;
        }

        public override int GetHashCode()
        {
            int rval = base.GetHashCode();
            return rval;
        }
        #endregion
    }
    /// <remarks>
    /// The EC data encapsulation class private data with public Q.
    /// </remarks>
    internal sealed class EcPrivateKey : IPathNodeStore, IPrivateKey, IKeyedNode, IPathNodeFactory
    {
        protected internal BigNumber PrivateScalar = null;
        protected internal BigNumber PointX = null;
        protected internal BigNumber PointY = null;
        private EcDomainParameters domainParameters;
        private string curveOid;

        /// <summary>
        /// Creates a new instance of this object and initializes it with the parameters provided.
        /// </summary>
        /// <param name="a">d value.</param>
        /// <param name="c">X coordinate of the EC point.</param>
        /// <param name="d">Y coordinate of the EC point.</param>
        /// <param name="f">EC curve parameters.</param>
        /// <param name="g">Curve OID.</param>
        public EcPrivateKey(BigNumber a, BigNumber c, BigNumber d, EcDomainParameters f, string g)
        {
            PrivateScalar = a;
            PointX = c;
            PointY = d;
            domainParameters = f;
            curveOid = g;
        }

        #region QIEcKeyPairParams Members

        /// <summary>
        /// Gets the d value.
        /// </summary>
        public BigNumber GetPrivateScalar()
        {
            return PrivateScalar;
        }

        #endregion

        #region QIEcPublicKeyInfo Members

        /// <summary>
        /// Encodes the private ECDSA key into the ECPrivateKey form (value only.)
        /// </summary>
        public byte[] GetKey()
        {
            KeyAgreementInfo priv = new KeyAgreementInfo();

            priv.KeyParameters = new EcKeyPair();
            priv.KeyParameters.SetAlgorithmByOid(curveOid);
            // PointX and PointY are encoded only when the key holds a public point.
            priv.KeyParameters.privateScalar = EcKeyPair.PadOrTrim(PrivateScalar.T(), priv.KeyParameters.KeyLengthBytes());
            if (PointX != null && PointY != null)
            {
                priv.KeyParameters.publicX = EcKeyPair.PadOrTrim(PointX.T(), priv.KeyParameters.KeyLengthBytes());
                priv.KeyParameters.publicY = EcKeyPair.PadOrTrim(PointY.T(), priv.KeyParameters.KeyLengthBytes());
            }

            byte[] encodedValue = priv.r();

            return encodedValue;
        }

        /// <summary>
        /// Gets the encoded EC Domain parameters.
        /// </summary>
        public EcDomainParameters GetCurve()
        {
            return domainParameters;
        }
        #endregion
    }
    /// <remarks>
    /// The data encapsultation class for the Ed25519 and Ed448 suite of EdDSA public keys.
    /// </remarks>
    internal sealed class EdDsaPublicKey : AsymmetricKey, IKeyedNode
    {
        private EdDsaAlgorithm algorithm;
        private byte[] keyBytes;

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        /// <param name="a">Public key value.</param>
        /// <param name="c">The EdDSA algorithm.</param>
        public EdDsaPublicKey(byte[] a, EdDsaAlgorithm c)
        {
            algorithm = c;
            keyBytes = a;
        }

        #region QIEdDsaPublicKeyParams Members

        /// <summary>
        /// Gets the length of the public key value.
        /// </summary>
        public int GetKeyLength()
        {
            var rval = keyBytes == null ? 0 : keyBytes.Length;
            return rval;
        }
        #endregion

        #region QIEdDsaPublicKeyInfo Members

        /// <summary>
        /// Encodes the public key in ASN1 encoding.
        /// </summary>
        /// <returns>The ASN1 encoded key.</returns>
        public byte[] GetKey()
        {
            rem asn1PublicInfo = new rem();

            asn1PublicInfo.J = EdDsaKeyData.GetOid(algorithm.GetAlgorithm());
            asn1PublicInfo.S = keyBytes;

            byte[] rval = asn1PublicInfo.r();
            return rval;
        }
        /// <summary>
        /// Gets the EdDSA algorithm.
        /// </summary>
        public EdDsaAlgorithm GetAlgorithm()
        {
            var rval = algorithm;
            return rval;
        }
        /// <summary>
        /// Gets the public key value.
        /// </summary>
        public byte[] GetKeyBytes()
        {
            byte[] rval = keyBytes;
            return rval;
        }

        #endregion

        #region Object overrides
        public override bool Equals(object a)
        {
            bool rval;
            if (!(a is EdDsaPublicKey))
            {
                rval = false;
            }
            else
            {
                EdDsaPublicKey that = (EdDsaPublicKey)a;

                // Only the key bytes are compared; the algorithm type is ignored.
                rval = ByteBuffer5.I(GetKeyBytes(), that.GetKeyBytes());
            }

            return rval;
        }

        public override int GetHashCode()
        {
            int rval = base.GetHashCode();
            return rval;
        }
        #endregion
    }
    /// <remarks>
    /// The class implements the storage of the Edwards curve private key suite for EdDSA including Curve25519 and Curve448.
    /// </remarks>
    internal sealed class EdDsaPrivateKey : IPrivateKey, IKeyedNode
    {
        private EdDsaAlgorithm algorithm;

        private byte[] privateKey;
        private byte[] publicKey;

        private string context;

        /// <summary>
        /// Creates a new instance of this class and initializes it with the parameters provided.
        /// </summary>
        /// <param name="a">Private value.</param>
        /// <param name="b">Public value.</param>
        /// <param name="c">EdDSA context value, UTF-8 string. Can be null.</param>
        /// <param name="d">The encapsulated EdDSA algorithm.</param>

        public EdDsaPrivateKey(byte[] a, byte[] b, string c, EdDsaAlgorithm d)
        {
            algorithm = d;

            privateKey = a;
            publicKey = b;

            context = c;
        }

        /// <summary>
        /// Gets the length of the private key value.
        /// </summary>
        public int GetPrivateKeyLength()
        {
            var rval = privateKey == null ? 0 : privateKey.Length;
            return rval;
        }

        #region QIEdDsaPublicKeyInfo Members

        /// <summary>
        /// Encodes the private key in ASN1 encoding.
        /// </summary>
        /// <returns>The ASN1 encoded key.</returns>
        public byte[] GetKey()
        {
            ProtectedKeyData asn1PrivateInfo = new ProtectedKeyData();

            asn1PrivateInfo.ContainerName = EdDsaKeyData.GetOid(algorithm.GetAlgorithm());
            // The private bytes are stored in the field named PublicKeyBlob and the public bytes
            // in PrivateKeyBlob; the encoder reads them under these names.
            asn1PrivateInfo.PublicKeyBlob = privateKey;
            asn1PrivateInfo.PrivateKeyBlob = publicKey;

            byte[] rval = asn1PrivateInfo.r();
            return rval;
        }

        /// <summary>
        /// Gets the private key value.
        /// </summary>
        public byte[] GetPrivateKeyBytes()
        {
            var rval = privateKey;
            return rval;
        }

        /// <summary>
        /// Gets the EdDSA algorithm.
        /// </summary>
        public EdDsaAlgorithm GetAlgorithm()
        {
            var rval = algorithm;
            return rval;
        }
        #endregion
    }
    /// <summary>
    /// The structure implements data storage for keys.
    /// </summary>
    internal sealed class KeyMaterialStore
    {
        /// <summary>
        /// The format of the data storage structure.
        /// </summary>
        public int KeyType;
        /// <summary>
        /// The RSA key format in managed code.
        /// </summary>
        public RSAParameters RsaParams = new RSAParameters();
        /// <summary>
        /// The DSA key format in managed code.
        /// </summary>
        public DSAParameters DsaParams = new DSAParameters();
        /// <summary>
        /// The ECDSA key format.
        /// </summary>
        public EcKeyPair EcParams = new EcKeyPair();
        /// <summary>
        /// The EdDSA key format.
        /// </summary>
        public EcKeyPair EdParams = new EcKeyPair();
        /// <summary>
        /// The hashtable of additional key data name-value pairs.
        /// </summary>
        public Hashtable Attributes = new Hashtable();

        public KeyMaterialStore()
        {
            Reset();
        }

        /// <summary>
        /// Gets whether this structure has private data.
        /// </summary>
        public bool HasKeyData()
        {
            bool rval;
            // Key types: 1 RSA, 2 DSA, 3 NIST curve, 4 EdDSA. Any other value, including 0 after
            // Reset, never counts as private data.
            switch (this.KeyType)
            {
                case 1:
                    // RSA counts as private when D is present, or when all of P, Q, DP and DQ are
                    // present even without D. Arrays of length zero count as absent.
                    rval = RsaParams.Modulus != null
                        && RsaParams.Modulus.Length > 0
                        && (
                           (RsaParams.D != null && RsaParams.D.Length > 0)
                           ||
                           (RsaParams.P != null && RsaParams.P.Length > 0
                             && RsaParams.Q != null && RsaParams.Q.Length > 0
                             && RsaParams.DP != null && RsaParams.DP.Length > 0
                             && RsaParams.DQ != null && RsaParams.DQ.Length > 0)
                           );
                    break;
                case 2:
                    // DSA needs the full domain P, Q and G plus X; Y is not required because it
                    // can be derived later.
                    rval = DsaParams.P != null
                        && DsaParams.P.Length > 0
                        && DsaParams.Q != null
                        && DsaParams.Q.Length > 0
                        && DsaParams.G != null
                        && DsaParams.G.Length > 0
                        && DsaParams.X != null
                        && DsaParams.X.Length > 0;
                    break;
                case 3:
                    rval = EcParams.privateScalar != null && EcParams.privateScalar.Length > 0;
                    break;
                case 4:
                    rval = this.EdParams.edwardsPrivateKey != null && this.EdParams.edwardsPrivateKey.Length > 0;
                    break;
                default:
                    rval = false;
                    break;
            }
            return rval;
        }

        /// <summary>
        /// Gets whether this structure contains an RSA key.
        /// </summary>
        public bool IsRsa()
        {
            var rval = (this.KeyType == 1);
            return rval;
        }

        /// <summary>
        /// Gets whether this structure contains a DSA key.
        /// </summary>
        public bool IsDsa()
        {
            var rval = (this.KeyType == 2);
            return rval;
        }

        /// <summary>
        /// Gets whether this structure contains an NIST curve key.
        /// </summary>
        public bool IsEcdsa()
        {
            var rval = (this.KeyType == 3);
            return rval;
        }

        /// <summary>
        /// Gets whether this structure contains an EdDSA key.
        /// </summary>
        public bool IsEdDsa()
        {
            var rval = (this.KeyType == 4);
            return rval;
        }

        /// <summary>
        /// Gets the public key parameters.
        /// </summary>
        public RSAParameters ExportRsaPublicParameters()
        {

            if (this.KeyType != 1)
                throw new CryptoException(288, "Cannot export RSA parameters from a non-RSA key store.");

            return new RSAParameters()
            {
                Exponent = RsaParams.Exponent,
                Modulus = RsaParams.Modulus
            };
        }

        /// <summary>
        /// Gets the private key parameters.
        /// </summary>
        public RSAParameters ExportRsaPrivateParameters()
        {

            RSAParameters priv;

            if (this.KeyType != 1)
                throw new CryptoException(288, "Cannot export RSA parameters from a non-RSA key store.");

            if (!HasKeyData())
                throw new CryptoException(288, "Cannot export RSA private parameters.");

            // Update CRT components, if needed.
            priv = new RSAParameters();
            priv.Exponent = RsaParams.Exponent;
            priv.Modulus = RsaParams.Modulus;
            priv.P = RsaParams.P;
            priv.Q = RsaParams.Q;
            priv.DP = RsaParams.DP;
            priv.DQ = RsaParams.DQ;
            priv.InverseQ = RsaParams.InverseQ;
            priv.D = RsaParams.D;
            // Fills in DP, DQ and InverseQ only when D, Exponent, P and Q are all present; a key
            // held only in CRT form, without D, is returned unchanged.
            priv = CompleteRsaParameters(priv);
            return priv;

        }

        /// <summary>
        /// Gets the public key parameters.
        /// </summary>
        public DSAParameters ExportDsaPublicParameters()
        {
            DSAParameters dsaParams;

            if (this.KeyType != 2)
                throw new CryptoException(288, "Cannot export DSA parameters from a non-DSA key store.");

            dsaParams = new DSAParameters();
            dsaParams.P = DsaParams.P;
            dsaParams.Q = DsaParams.Q;
            dsaParams.G = DsaParams.G;
            // A missing Y is derived from X and written back into DsaParams, so this export
            // changes the stored state as well as the result.
            if (DsaParams.Y == null)
            {
                if (DsaParams.X != null)
                    DsaParams = CompleteDsaParameters(DsaParams);
                else
                    throw new CryptoException(280, "DSA key data contained no public or private values.");
            }
            dsaParams.Y = DsaParams.Y;
            return dsaParams;
        }

        /// <summary>
        /// Gets the private key parameters.
        /// </summary>
        public DSAParameters ExportDsaPrivateParameters()
        {
            DSAParameters dsaParams;

            if (this.KeyType != 2)
                throw new CryptoException(288, "Cannot export DSA parameters from a non-DSA key store.");

            if (!HasKeyData())
                throw new CryptoException(288, "Cannot export DSA private parameters.");

            dsaParams = new DSAParameters();
            // Always goes through completion and stores the result, so Y is present after any
            // private export.
            DsaParams = CompleteDsaParameters(DsaParams);
            dsaParams.P = DsaParams.P;
            dsaParams.Q = DsaParams.Q;
            dsaParams.G = DsaParams.G;
            dsaParams.Y = DsaParams.Y;
            dsaParams.X = DsaParams.X;
            return dsaParams;
        }

        /// <summary>
        /// Gets the public NIST curve key parameters.
        /// </summary>
        public EcKeyPair ExportEcdsaPublicParameters()
        {
            EcKeyPair rval;


            if (this.KeyType != 3)
                throw new CryptoException(288, "Cannot export ECDSA parameters from a non-ECDSA key store.");



            rval = new EcKeyPair();

            rval.curveId = this.EcParams.curveId;
            rval.curveParameters = this.EcParams.curveParameters;
            rval.publicX = this.EcParams.publicX;
            rval.publicY = this.EcParams.publicY;

            return rval;
        }

        /// <summary>
        /// Gets the private NIST curve key parameters.
        /// </summary>
        public EcKeyPair ExportEcdsaPrivateParameters()
        {
            EcKeyPair rval;

            if (this.KeyType != 3)
                throw new CryptoException(288, "Cannot export ECDSA parameters from a non-ECDSA key store.");

            if (!HasKeyData())
                throw new CryptoException(288, "Cannot export ECDSA private parameters.");

            rval = new EcKeyPair();

            rval.curveId = this.EcParams.curveId;
            rval.curveParameters = this.EcParams.curveParameters;
            rval.publicX = this.EcParams.publicX;
            rval.publicY = this.EcParams.publicY;
            rval.privateScalar = this.EcParams.privateScalar;

            return rval;
        }
        /// <summary>
        /// Gets the EdDSA public key parameters.
        /// </summary>
        public EcKeyPair ExportEdDsaPublicParameters()
        {
            EcKeyPair rval;

            if (this.KeyType != 4)
                throw new CryptoException(288, "Cannot export EdDSA parameters from a non-EdDSA key store.");

            if (!EdParams.HasPublicKey())
                throw new CryptoException(288, "Cannot export EdDSA public parameters.");

            rval = new EcKeyPair();

            rval.curveId = this.EdParams.curveId;
            rval.curveParameters = this.EdParams.curveParameters;
            rval.edwardsPublicKey = this.EdParams.edwardsPublicKey;

            return rval;
        }


        /// <summary>
        /// Gets the EdDSA private key parameters.
        /// </summary>
        public EcKeyPair ExportEdDsaPrivateParameters()
        {
            EcKeyPair rval;

            if (this.KeyType != 4)
                throw new CryptoException(288, "Cannot export EdDSA parameters from a non-EdDSA key store.");

            if (!EdParams.HasPrivateKey())
                throw new CryptoException(288, "Cannot export EdDSA private parameters.");

            rval = new EcKeyPair();

            rval.curveId = this.EdParams.curveId;
            rval.curveParameters = this.EdParams.curveParameters;
            rval.edwardsPublicKey = this.EdParams.edwardsPublicKey;
            rval.edwardsPrivateKey = this.EdParams.edwardsPrivateKey;

            return rval;
        }

        /// <summary>
        /// Gets the derived key size.
        /// </summary>
        public int GetKeySize()
        {
            int rval;

            if (IsRsa())
            {
                // Rounds the byte length to the nearest multiple of 8: a 256-byte modulus gives
                // 256, and a 257-byte modulus with a leading sign byte gives (257 + 4) / 8 * 8 =
                // 256. The result is a byte count, not bits.
                rval = (RsaParams.Modulus.Length + 4) / 8 * 8;
            }
            else if (IsDsa())
            {
                // Same rounding as the RSA case, applied to the DSA prime P.
                rval = (DsaParams.P.Length + 4) / 8 * 8;
            }
            else if (IsEcdsa())
            {
                rval = EcParams.KeyLengthBytes();
            }
            else if (IsEdDsa())
            {
                rval = this.EdParams.KeyLengthBytes();
            }
            else
            {
                rval = 0;
            }
            return rval;
        }

        /// <summary>
        /// Initializes this object.
        /// </summary>
        public void Reset()
        {
            // Everything is replaced with fresh objects instead of being cleared in place, so
            // parameter objects taken out by earlier exports are not changed.
            this.KeyType = 0;
            RsaParams = new RSAParameters();
            DsaParams = new DSAParameters();
            this.EcParams = new EcKeyPair();
            this.EdParams = new EcKeyPair();
            Attributes.Clear();
        }

        /// <summary>
        /// Finalizes an RSA private parameters CRT components.
        /// </summary>
        /// <param name="c">The RSA key parameters.</param>
        /// <returns>An RSA key parameters structure containing DP, DQ, and InverseQ.</returns>
        private RSAParameters CompleteRsaParameters(RSAParameters c)
        {
            string exc;
            BigNumber dBig, pBig, qBig;
            RSAParameters rval;

            if (c.Modulus == null)
            {
                exc = "RSA key data contained no modulus.";
                throw new CryptoException(280, exc);
            }

            if (c.Exponent == null && c.D == null)
            {
                exc = "RSA key data contained no public or private values.";
                throw new CryptoException(280, exc);
            }

            try
            {
                if (c.D != null)
                {
                    if (c.Exponent != null && c.P != null && c.Q != null)
                    {
                        dBig = new BigNumber(1, c.D);
                        pBig = new BigNumber(1, c.P);
                        qBig = new BigNumber(1, c.Q);

                        // Each CRT value is computed only when missing, so values that were
                        // supplied are kept as given and are not checked against D.
                        if (c.DP == null)
                            c.DP = dBig.G(pBig.S(BigNumber.css)).T();
                        if (c.DQ == null)
                            c.DQ = dBig.G(qBig.S(BigNumber.css)).T();
                        if (c.InverseQ == null)
                            c.InverseQ = qBig.x(pBig).T();

                    }
                }
            }
            catch (Exception)
            {
                exc = "Could not validate RSA key data.";
                throw new CryptoException(280, exc);
            }

            rval = c;
            return rval;
        }

        /// <summary>
        /// Finalizes the DSA public value.
        /// </summary>
        /// <param name="c">The DSA key parameters.</param>
        /// <returns>A DSA key parameters structure containing Y.</returns>
        private DSAParameters CompleteDsaParameters(DSAParameters c)
        {
            string exc;
            BigNumber hBig, pBig, xBig;
            DSAParameters rval;

            // P and Q are read from the DsaParams field while G, X and Y come from the argument;
            // the only callers pass DsaParams, so the two are the same.
            if (DsaParams.P == null || DsaParams.Q == null || c.G == null)
            {
                exc = "DSA key data is missing one or more parameters.";
                throw new CryptoException(280, exc);
            }
            if (c.Y == null && c.X == null)
            {
                exc = "DSA key data contained no public or private values.";
                throw new CryptoException(280, exc);
            }

            // Y is derived as G raised to the power X, modulo P; with G = 2, X = 3 and P = 11, Y =
            // 8 mod 11 = 8.
            if (c.Y == null)
            {
                hBig = new BigNumber(1, c.G);
                pBig = new BigNumber(1, c.P);
                xBig = new BigNumber(1, c.X);
                c.Y = hBig.U(xBig, pBig).T();
            }
            rval = c;
            return rval;
        }

        /// <summary>
        /// Gets the key name associated with this key data.
        /// </summary>
        public string GetKeyName()
        {
            string rval;

            // The name is kept under a reserved attribute key; a store that has no name returns an
            // empty string rather than null.
            if (!Attributes.ContainsKey("__KEY_NAME__"))
            {
                rval = "";
            }
            else
            {
                rval = (string)ArrayCopier.h(Attributes, "__KEY_NAME__");
            }

            return rval;
        }

        /// <summary>
        /// Sets the key name associated with this key instance.
        /// </summary>
        /// <param name="c">A name value.</param>
        public void SetKeyName(string c)
        {
            ArrayCopier.q(Attributes, "__KEY_NAME__", c);
        }
    }
    /// <summary>
    /// HMAC helper methods.
    /// </summary>
    internal sealed class HmacHelper
    {

        /// <summary>
        /// Do a HMAC hash operation.
        /// </summary>
        /// <param name="a">Hash algorithm to use.</param>
        /// <param name="b">Key to use for creating hash.</param>
        /// <param name="c">Plaintext data to hash.</param>
        /// <returns></returns>
        internal static byte[] ComputeHmac(System.Security.Cryptography.HashAlgorithm a,
            byte[] b,
            byte[] c)
        {
            int blockSize = GetBlockSize(a);
            byte[] ikeypad = new byte[blockSize];
            int num;

            // Both pads index the key up to blockSize, so the key must already be at least
            // blockSize bytes long; PrepareKey produces a buffer of exactly that size.
            for (num = 0; num < blockSize; num++)
                ikeypad[num] = (byte)(b[num] ^ 0x36);

            byte[] okeypad = new byte[blockSize];
            for (num = 0; num < blockSize; num++)
                okeypad[num] = (byte)(b[num] ^ 0x5C);

            // Inner hash covers (key XOR 0x36) followed by the message; the outer hash covers (key
            // XOR 0x5C) followed by the inner digest. For SHA-256 the outer input is 64 + 32 = 96
            // bytes.
            byte[] data1 = new byte[blockSize + c.Length];
            HelperUtilities.CopyIfNonEmpty(ikeypad, 0, data1, 0, blockSize);
            HelperUtilities.CopyIfNonEmpty(c, 0, data1, blockSize, c.Length);
            // The same HashAlgorithm instance computes both hashes; ComputeHash is called on whole
            // arrays, so no partial state carries over between the two calls.
            byte[] hash1 = a.ComputeHash(data1);
            byte[] data2 = new byte[blockSize + hash1.Length];
            HelperUtilities.CopyIfNonEmpty(okeypad, 0, data2, 0, blockSize);
            HelperUtilities.CopyIfNonEmpty(hash1, 0, data2, blockSize, hash1.Length);
            byte[] retdata = a.ComputeHash(data2);
            return retdata;
        }


        internal static byte[] PrepareKey(System.Security.Cryptography.HashAlgorithm a, byte[] b)
        {
            int blockSize = GetBlockSize(a);

            // A key longer than the block is hashed first, then it is zero-padded to the block
            // size. A 20-byte key with SHA-256 becomes 20 key bytes followed by 44 zero bytes.
            if (b.Length > blockSize)
                b = a.ComputeHash(b);

            byte[] keyBuffer = new byte[blockSize];
            HelperUtilities.CopyIfNonEmpty(b, 0, keyBuffer, 0, Math.Min(blockSize, b.Length));
            return keyBuffer;
        }

        /// <summary>
        /// Given a hash algorithm, returns the block size (in bytes) that it uses
        /// </summary>
        /// <param name="a">The hash alg</param>
        /// <returns>Block size in bytes</returns>
        internal static int GetBlockSize(System.Security.Cryptography.HashAlgorithm a)
        {
            // The block size defaults to 64 bytes
            int rval;


            // Anything not matched here falls through to 64 bytes. The 128-byte check matches
            // SHA512 and SHA384 subclasses.
            if (a is System.Security.Cryptography.MD5)
            {
                rval = 64;
            }
            else if (a is System.Security.Cryptography.SHA1)
            {
                rval = 64;
            }
            else if (a is System.Security.Cryptography.SHA256)
            {
                rval = 64;
            }
            else if (a is System.Security.Cryptography.SHA512 || a is System.Security.Cryptography.SHA384)
            {
                rval = 128;
            }
            else
            {
                rval = 64;
            }
            return rval;

        }
    }
    /// <summary>
    /// Represents a packet of data used in key exchange and as the payload to a packet transport packet.
    /// </summary>
    internal class PacketBuffer
    {
        protected internal byte[] Buffer = new byte[0];
        protected internal int DataLength = 0;
        protected internal IntegerCodec Codec = null;
        protected internal int Position = 0;

        internal PacketBuffer()
        {
            Codec = this.CreateIntegerCodec();
        }

        internal PacketBuffer(byte[] in_buffer, int in_start, int in_count)
            : this()
        {
            this.SetSegment(in_buffer, in_start, in_count);
        }

        internal PacketBuffer(byte[] in_buffer)
            : this(in_buffer, 0, in_buffer.Length)
        {
        }

        internal PacketBuffer(int in_count)
            : this(new byte[in_count])
        {
            this.DataLength = 0;
        }

        protected internal virtual IntegerCodec CreateIntegerCodec()
        {
            IntegerCodec rval = new DefaultIntegerCodec();
            return rval;
        }

        /// <summary>
        /// Entirely resets the buffer and stream to contain the specified buffer.
        /// </summary>
        /// <param name="c">The buffer to set.</param>
        public void SetBuffer(byte[] c)
        {
            this.Buffer = c;
            this.DataLength = c.Length;
        }

        /// <summary>
        /// Entirely resets the buffer and stream to contain the specified buffer.
        /// </summary>
        /// <param name="c">The buffer to set.</param>
        /// <param name="f">The index to start reading.</param>
        /// <param name="g">The count of characters to read.</param>
        public void SetSegment(byte[] c, int f, int g)
        {
            // When the whole array is given it is stored without a copy, so later changes to the
            // caller's array show up in the packet.
            if (f == 0 && g == c.Length)
            {
                this.SetBuffer(c);
            }
            else
            {
                this.SetBuffer(StringHelper.r(c, f, g));
            }
        }

        /// <summary>
        /// Gets the byte at the specified index.
        /// </summary>
        /// <param name="c">The index of the byte.</param>
        /// <returns>The byte value at the specified index.</returns>
        public byte GetByteAt(int c)
        {
            byte rval = this.Buffer[c];
            return rval;
        }

        /// <summary>
        /// Sets an Int16 (short) value in the stream, but does not increment
        /// the internal stream cursor.
        /// </summary>
        /// <param name="c">The index of the value to set.</param>
        /// <param name="f">The Int16 value to set.</param>
        public void WriteUInt16At(int c, long f)
        {
            Codec.WriteInteger(f, Buffer, c, 2);
        }

        /// <summary>
        /// Gets an Int16 (short) value from the stream, but does not increment
        /// the internal stream cursor.
        /// </summary>
        /// <param name="c">The index to get the value from.</param>
        /// <returns>The value of the Int16 at the index.</returns>
        public int ReadInt16At(int c)
        {
            // The cast to short sign-extends: the bytes FF FF read back as -1, not 65535.
            int rval = (int)(short)Codec.ReadInteger(this.Buffer, c, 2);
            return rval;
        }

        /// <summary>
        /// Sets an Int32 (int) value in the stream, but does not increment
        /// the internal stream cursor.
        /// </summary>
        /// <param name="c">The index of the value to set.</param>
        /// <param name="f">The Int32 value to set.</param>
        public void WriteUInt32At(int c, long f)
        {
            Codec.WriteInteger(f, Buffer, c, 4);
        }

        /// <summary>
        /// Sets a 24-bit value in the stream, but does not increment
        /// the internal stream cursor.
        /// </summary>
        /// <param name="c">The index of the value to set.</param>
        /// <param name="f">The 24-bit value to set.</param>
        public void WriteUInt24At(int c, int f)
        {
            Codec.WriteInteger(f, Buffer, c, 3);
        }

        /// <summary>
        /// Gets a 24-bit value from the stream, but does not increment
        /// the internal stream cursor.
        /// </summary>
        /// <param name="c">The index to get the value from.</param>
        /// <returns>The 24-bit value at the index.</returns>
        public int ReadUInt24At(int c)
        {
            int rval = (int)this.Codec.ReadInteger(this.Buffer, c, 3);
            return rval;
        }

        /// <summary>
        /// Gets a copy of the bytes starting at inStart and ending at inStart + inCount.
        /// </summary>
        /// <param name="c">The inclusive start index.</param>
        /// <param name="f">The number of bytes to copy.</param>
        /// <returns>A copy of the byte data.</returns>
        public byte[] GetBytesAt(int c, int f)
        {
            byte[] rval = StringHelper.r(this.Buffer, c, f);
            return rval;
        }

        /// <summary>
        /// Gets the current length of the packet.
        /// </summary>
        public virtual int GetLength()
        {
            int rval = this.DataLength;
            return rval;
        }

        /// <summary>
        /// Copies a block of memory from the internal buffer to an external array.
        /// </summary>
        /// <param name="c">The source memory index.</param>
        /// <param name="f">Length of the destination memory.</param>
        /// <param name="g">The array to copy to.</param>
        /// <param name="i">The destination array index.</param>
        public virtual void CopyTo(int c, int f, byte[] g, int i)
        {
            // The copy is clamped to both the readable data and the destination space, so it can
            // copy fewer bytes than requested without reporting it.
            f = Math.Min(this.DataLength - c, f);
            f = Math.Min(g.Length - i, f);
            HelperUtilities.CopyIfNonEmpty(this.Buffer, c, g, i, f);
        }

        /// <summary>
        /// Gets the current byte position of the internal packet cursor.
        /// </summary>
        public int GetPosition()
        {
            int rval = this.Position;
            return rval;
        }

        /// <summary>
        /// Sets the current byte position of the internal packet cursor.
        /// </summary>
        public void SetPosition(int c)
        {
            this.Position = c;
        }

        /// <summary>
        /// Increments the inner byte position by the given count.
        /// This is useful for performance.
        /// </summary>
        /// <param name="c">The number of bytes to increment.</param>
        public void Advance(int c)
        {
            this.Position += c;
        }

        /// <summary>
        /// Resets the packet contents and stream to zero length.
        /// </summary>
        public void Clear()
        {
            this.Buffer = new byte[0];
            this.Position = this.DataLength = 0;
        }

        /// <summary>
        /// Resets the internal position marker to zero.
        /// </summary>
        public void ResetPosition()
        {
            this.Position = 0;
        }

        /// <summary>
        /// Gets the remaining length of the input buffer.
        /// </summary>
        public int GetRemaining()
        {
            int rval = this.GetLength() - this.GetPosition();
            return rval;
        }

        /// <summary>
        /// Gets the entire buffer as a byte array.
        /// </summary>
        public virtual byte[] ToArray()
        {
            byte[] rval;
            if (this.DataLength == this.Buffer.Length)
            {
                // When the buffer is exactly full the internal array itself is returned, not a
                // copy.
                rval = this.Buffer;
            }
            else
            {
                rval = StringHelper.r(this.Buffer, 0, this.DataLength);
            }
            return rval;
        }

        /// <summary>
        /// Gets the internal data buffer, by reference (could be longer than the packet's actual length).
        /// Use GetLength to get the actual length of the data within the buffer.
        /// </summary>
        public byte[] GetBuffer()
        {
            byte[] rval = this.Buffer;
            return rval;
        }

        /// <summary>
        /// Gets the portion of the buffer from the given index to the end.
        /// </summary>
        /// <param name="c">The index to start from.</param>
        /// <returns>The portion of the buffer from the given index to the end.</returns>
        public byte[] GetBytesFrom(int c)
        {
            byte[] rval = StringHelper.r(this.Buffer, c, this.DataLength - c);
            return rval;
        }

        /// <summary>
        /// Checks the size of the packet's internal buffer and expands the buffer to
        /// the desired size,if necessary.
        /// </summary>
        /// <param name="c">The requested amount of additional space.</param>
        protected internal void EnsureCapacity(int c)
        {
            // Capacity is measured from Position, not DataLength: writing after SetPosition moved
            // the cursor back needs no growth, and the new array keeps only bytes before the
            // cursor.
            int newCount = this.Position + c - this.Buffer.Length;
            if (newCount > 0)
            {
                byte[] newData = new byte[this.Buffer.Length + newCount];
                HelperUtilities.CopyIfNonEmpty(this.Buffer, 0, newData, 0, this.Position);
                this.Buffer = newData;
            }
        }

        /// <summary>
        /// Adds all the bytes provided to the internal buffer.
        /// </summary>
        /// <param name="c">The byte array of to append to the buffer.</param>
        public void WriteBytes(byte[] c)
        {
            this.WriteBytesRange(c, 0, c.Length);
        }

        /// <summary>
        /// Puts the provided bytes, in the specified range, into the internal buffer.
        /// </summary>
        /// <param name="c">The byte array of data to append to the buffer.</param>
        /// <param name="f">The start index of the data to copy from the source array.</param>
        /// <param name="g">The number of bytes to add to the buffer.</param>
        public void WriteBytesRange(byte[] c, int f, int g)
        {
            EnsureCapacity(g);
            HelperUtilities.CopyIfNonEmpty(c, f, this.Buffer, this.Position, g);
            this.Position += g;
            this.DataLength += g;
        }

        /// <summary>
        /// Adds a string to the buffer (with null termination char)
        /// </summary>
        /// <param name="c">The string to add</param>
        public void WriteCString(string c)
        {
            byte[] sc = StringHelper.ta(c);
            int bytesToCopy;

            // Stops at the first zero byte in the encoded string, so anything after an embedded
            // null is dropped.
            for (bytesToCopy = 0; (bytesToCopy < sc.Length) && (sc[bytesToCopy] != '\0'); bytesToCopy++)
                ;

            WriteBytesRange(sc, 0, bytesToCopy);

            this.WriteByteFromInt(0);
        }

        #region Add/Get, WRITE mode ONLY

        /// <summary>
        /// Adds a single byte the buffer.
        /// </summary>
        /// <param name="c">The Byte value to add.</param>
        public void WriteByteFromInt(int c)
        {
            this.WriteByte((byte)c);
        }

        /// <summary>
        /// Adds a single byte to the buffer.
        /// </summary>
        /// <param name="c">The Byte value to add.</param>
        public void WriteByte(byte c)
        {
            EnsureCapacity(1);
            this.Buffer[this.Position++] = c;
            this.DataLength++;
        }

        /// <summary>
        /// Adds a 16-bit value to the buffer.
        /// </summary>
        /// <param name="c">The Int16 value to add.</param>
        public void WriteUInt16(int c)
        {
            this.WriteNumber(c, 2);
        }

        /// <summary>
        /// Adds a 16-bit value to the buffer.
        /// </summary>
        /// <param name="c">The Int16 value to add.</param>
        public void WriteInt16(short c)
        {
            this.WriteNumber(c, 2);
        }

        /// <summary>
        /// Adds a 24-bit value to the buffer.
        /// </summary>
        /// <param name="c">The Int32 value to add.</param>
        public void WriteUInt24(int c)
        {
            this.WriteNumber(c, 3);
        }

        /// <summary>
        /// Adds a 32-bit value to the buffer.
        /// </summary>
        /// <param name="c">The Int32 value to add.</param>
        public void WriteUInt32(int c)
        {
            this.WriteNumber(c, 4);
        }

        /// <summary>
        /// Adds a 32-bit value to the buffer.
        /// </summary>
        /// <param name="c">The Int32 value to add.</param>
        public void WriteUInt32Value(long c)
        {
            this.WriteNumber(c, 4);
        }

        /// <summary>
        /// Adds a 64-bit value to the buffer.
        /// </summary>
        /// <param name="c">The Int64 value to add.</param>
        public void WriteUInt64(long c)
        {
            this.WriteNumber(c, 8);
        }

        /// <summary>
        /// Adds a value of the given byte count to the buffer.
        /// </summary>
        /// <param name="c">The value to add.</param>
        /// <param name="f">The number of bytes to write.</param>
        private void WriteNumber(long c, int f)
        {
            EnsureCapacity(f);
            Codec.WriteInteger(c, this.Buffer, this.Position, f);
            this.Position += f;
            this.DataLength += f;
        }

        /// <summary>
        /// Adds string data to the buffer, with a preceeding 32-bit length value and without a null terminator.
        /// </summary>
        /// <param name="c">The string value to add.</param>
        public void WriteStringWithLength(string c)
        {
            this.WriteBytesWithLength(StringHelper.ta(c));
        }

        /// <summary>
        /// Adds binary data to the buffer with a preceeding 32-bit length value.
        /// </summary>
        /// <param name="c">The byte array value to add.</param>
        public virtual void WriteBytesWithLength(byte[] c)
        {
            this.WriteLengthPrefixed(c, 0, c.Length);
        }

        /// <summary>
        /// Adds binary data to the buffer with a preceeding 32-bit length value.
        /// The binary data is taken by copy from the array based on the given start and count.
        /// </summary>
        /// <param name="c">The byte array to copy from.</param>
        /// <param name="f">The start index to copy from.</param>
        /// <param name="g">The number of bytes to copy.</param>
        public void WriteLengthPrefixed(byte[] c, int f, int g)
        {
            // Reserves room for the 4-byte length and the data together before writing either.
            EnsureCapacity(g + 4);
            this.WriteUInt32(g);
            this.WriteBytesRange(c, f, g);
        }

        /// <summary>
        /// Adds the given number of bytes to the buffer.
        /// </summary>
        /// <param name="c">The number of bytes to add.</param>
        public void WriteReserved(int c)
        {
            EnsureCapacity(c);
            CipherFactory.J(this.Buffer, this.Position, c);
            this.Position += c;
            this.DataLength += c;
        }

        #endregion

        #region Read/Seek, READ mode Only

        /// <summary>
        /// Throws when fewer than the requested bytes are left between the cursor and DataLength.
        /// </summary>
        protected internal void EnsureReadable(int c)
        {
            if (this.Position + c > this.DataLength)
            {
                throw new CryptoException(0, "Packet too short.");
            }
        }

        /// <summary>
        /// Reads up to the given number of bytes into an array and returns the number read.
        /// </summary>
        /// <param name="c">The array to read into.</param>
        /// <param name="f">The index in the array to start at.</param>
        /// <param name="g">The number of bytes to read.</param>
        public int ReadBytesInto(byte[] c, int f, int g)
        {
            // Reads only what is left after the cursor; a short read is reported through the
            // return value, not an exception.
            g = Math.Min(this.DataLength - this.Position, g);
            HelperUtilities.CopyIfNonEmpty(this.Buffer, this.Position, c, f, g);
            this.Position += g;
            int rval = g;
            return rval;
        }

        /// <summary>
        /// Gets the next series of bytes as a byte array.
        /// </summary>
        /// <param name="c">The number of bytes to read.</param>
        public byte[] ReadBytes(int c)
        {
            EnsureReadable(c);
            byte[] temp = new byte[c];
            this.ReadBytesInto(temp, 0, c);
            byte[] rval = temp;
            return rval;
        }

        /// <summary>
        /// Gets all the remaining data in the buffer as a byte array.
        /// </summary>
        public byte[] ReadRemaining()
        {
            byte[] rval = this.ReadBytes(this.DataLength - this.Position);
            return rval;
        }

        /// <summary>
        /// Reads a null-terminated 8-bit string from the buffer at the current cursor position.
        /// </summary>
        public string ReadCString()
        {
            int stringEnd;
            // The loop stops at DataLength, so the check below can never fire; a string with no
            // terminator is returned up to the end of the data and the cursor moves one past
            // DataLength.
            for (stringEnd = this.Position; (stringEnd < this.DataLength) && (this.Buffer[stringEnd] != '\0'); stringEnd++)
                ;
            if (stringEnd > this.DataLength)
            {
                string exc = "Could not find null terminator for string.";
                throw new CryptoException(0, exc);
            }


            string rval = StringHelper.rg(Buffer, this.Position, stringEnd - this.Position);
            // Moves past the terminator byte.
            this.Position = stringEnd + 1; // skip null
            return rval;
        }

        /// <summary>
        /// Gets an 8-bit unsigned integer from the buffer, and increments the buffer cursor.
        /// </summary>
        public byte ReadByte()
        {
            EnsureReadable(1);
            byte rval = this.Buffer[this.Position++];
            return rval;
        }

        /// <summary>
        /// Gets an integer of the given byte count from the buffer, and increments the buffer cursor.
        /// </summary>
        public long ReadUnsigned(int c)
        {
            EnsureReadable(c);
            long rval = this.Codec.ReadInteger(this.Buffer, this.Position, c);
            this.Position += c;
            return rval;
        }

        /// <summary>
        /// Gets a 2-byte word from the buffer, and increments the buffer cursor.
        /// </summary>
        public short ReadInt16()
        {
            short rval = (short)ReadUnsigned(2);
            return rval;
        }

        /// <summary>
        /// Gets a 3-byte word from the buffer, and increments the buffer cursor.
        /// </summary>
        public int ReadUInt24()
        {
            int rval = (int)ReadUnsigned(3);
            return rval;
        }

        /// <summary>
        /// Gets a 4-byte dword from the buffer, and increments the buffer cursor.
        /// </summary>
        public int ReadUInt32()
        {
            // Values of 2^31 and above wrap to negative numbers after the cast.
            int rval = (int)ReadUnsigned(4);
            return rval;
        }

        /// <summary>
        /// Gets an 8-byte value from the buffer, and increments the buffer cursor.
        /// </summary>
        public long ReadUInt64()
        {
            long rval = ReadUnsigned(8);
            return rval;
        }

        /// <summary>
        /// Gets a string from the buffer of the format [int32 length](char data)[...] and increments the buffer cursor.
        /// </summary>
        public string ReadString()
        {
            string rval = StringHelper.tS(this.ReadLengthPrefixedBytes());
            return rval;
        }

        /// <summary>
        /// Gets a byte array from the buffer of the format [int32 length](char data)[...] and increments the buffer cursor.
        /// </summary>
        public virtual byte[] ReadLengthPrefixedBytes()
        {
            // The length is read as a signed 32-bit value; a length above the remaining data fails
            // in EnsureReadable.
            byte[] rval = this.ReadBytes(this.ReadUInt32());
            return rval;
        }

        /// <summary>
        /// Gets a byte array from the buffer of bits used for an integer.
        /// </summary>
        public virtual byte[] ReadBitLengthBytes()
        {
            // The length is given in bits and rounded up to whole bytes: 9 bits need 2 bytes, 256
            // bits need 32.
            byte[] rval = this.ReadBytes((this.ReadUInt32() + 7) / 8);
            return rval;
        }

        #endregion
    }

    /// <summary>
    /// Represents a packet of data used in key exchange and as
    /// the payload to a packet transport packet, using the alternate integer codec.
    /// </summary>
    internal sealed class AlternatePacketBuffer : PacketBuffer
    {
        /// <summary>
        /// The base constructor calls the virtual CreateIntegerCodec, so this class uses the
        /// alternate codec from the start, before any data is set.
        /// </summary>
        internal AlternatePacketBuffer()
        {
        }

        internal AlternatePacketBuffer(byte[] in_buffer, int in_start, int in_count)
            : this()
        {
            this.SetSegment(in_buffer, in_start, in_count);
        }

        internal AlternatePacketBuffer(byte[] in_buffer)
            : this(in_buffer, 0, in_buffer.Length)
        {
        }

        #region PacketBuffer overrides

        protected internal override IntegerCodec CreateIntegerCodec()
        {
            IntegerCodec rval = new AlternateIntegerCodec();
            return rval;
        }

        #endregion
    }
    /// <summary>
    /// The base class to compute int by endianness.
    /// </summary>
    internal abstract class IntegerCodec
    {
        protected IntegerCodec()
        {
        }

        /// <summary>
        /// Writes the given value to a byte array.
        /// </summary>
        /// <param name="p0">The value to write.</param>
        /// <param name="p1">The buffer to which to write the value.</param>
        /// <param name="p2">The offset of the needed bytes.</param>
        /// <param name="p3">The number of needed bytes.</param>
        public abstract void WriteInteger(long p0, byte[] p1, int p2, int p3);

        /// <summary>
        /// Compute the long by given 8 bit array.
        /// </summary>
        /// <param name="p0">The buffer to compute.</param>
        /// <param name="p1">The offset of the needed bytes.</param>
        /// <param name="p2">The number of needed bytes.</param>
        /// <returns>The long form computed by given 8 bit array.</returns>
        public abstract long ReadInteger(byte[] p0, int p1, int p2);
    }
    /// <summary>
    /// Default integer codec.
    /// </summary>
    internal sealed class DefaultIntegerCodec : IntegerCodec
    {
        public override void WriteInteger(long value, byte[] buffer, int offset, int n)
        {
            StringHelper.W(value, buffer, offset, n);
        }

        public override long ReadInteger(byte[] buffer, int offset, int n)
        {
            long value;
            value = StringHelper.rQ(buffer, offset, n);
            return value;
        }

        public DefaultIntegerCodec()
        {
        }
    }
    /// <summary>
    /// Alternate integer codec.
    /// </summary>
    internal sealed class AlternateIntegerCodec : IntegerCodec
    {
        public override void WriteInteger(long value, byte[] buffer, int offset, int n)
        {
            StringHelper.K(value, buffer, offset, n);
        }

        public override long ReadInteger(byte[] buffer, int offset, int n)
        {
            long value;
            value = StringHelper.rI(buffer, offset, n);
            return value;
        }

        public AlternateIntegerCodec()
        {
        }
    }
}
