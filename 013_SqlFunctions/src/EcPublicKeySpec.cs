/*
 * Pairs a public elliptic curve point with its domain parameters, rejecting null for either and
 * rejecting the point at infinity, then hands both unchanged to the EC key factory.
 */
using System;

namespace SqlFunctions
{
    /// <summary>
    /// This immutable class specifies an elliptic curve public key using affine
    /// coordinates.
    /// </summary>
    /// 
    /// <see cref="EcPrivateKeySpec"/>
    internal sealed class EcPublicKeySpec : IKeySpec
    {
        #region Constructor
        public EcPublicKeySpec(EcPoint w, EcDomainParameters params_)
        {
            if (w == null)
            {
                throw new NullReferenceException("W is null");
            }

            if (params_ == null)
            {
                throw new NullReferenceException("Params is null");
            }

            // Comparing with the shared instance works because Infinity equals only itself; any
            // point built through the public constructor passes this test.
            if (w.Equals(EcPoint.Infinity))
            {
                throw new ArgumentException("W is ECPoint.POINT_INFINITY");
            }

            point = w;
            parameters = params_;
        }
        #endregion

        public EcPoint Point()
        {
            return point;
        }

        public EcDomainParameters Parameters()
        {
            return parameters;
        }

        #region Private Data
        private EcPoint point = null;
        private EcDomainParameters parameters = null;
        #endregion
    }
}
