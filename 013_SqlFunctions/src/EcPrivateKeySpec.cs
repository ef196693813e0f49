/*
 * Pairs an elliptic curve private scalar with its domain parameters, rejects null for either at
 * construction, and hands both unchanged to the EC key factory.
 */
using System;

namespace SqlFunctions
{
    /// <summary>
    /// This immutable class specifies an elliptic curve private key by its value <b>S</b>.
    /// </summary>
    /// 
    /// <see cref="EcPublicKeySpec"/>
    internal sealed class EcPrivateKeySpec : IKeySpec
    {
        #region Constructors
        /// <summary>
        /// The scalar is checked before the parameters, so when both are null the message names S;
        /// there is no range check against the curve order.
        /// </summary>
        public EcPrivateKeySpec(BigInteger s, EcDomainParameters params_)
        {
            if (s == null)
            {
                throw new NullReferenceException("S is null");
            }

            if (params_ == null)
            {
                throw new NullReferenceException("Params is null");
            }

            value = s;
            parameters = params_;
        }
        #endregion

        public BigInteger Value()
        {
            return value;
        }

        public EcDomainParameters Parameters()
        {
            return parameters;
        }

        #region Private Data
        private BigInteger value = null;
        private EcDomainParameters parameters = null;
        #endregion
    }
}
