/*
 * Groups an elliptic curve, a base point, its order and a cofactor, and refuses construction when
 * any reference is null, when the order's U() is not 1, or when the cofactor is not above zero.
 */
using System;

namespace SqlFunctions
{
    internal sealed class EcDomainParameters
    {
        #region Constructor
        /// <summary>
        /// Checks run in argument order, so with both curve and point null the curve is reported;
        /// the cofactor test rejects 0 and negatives, e.g. d = 0 throws while d = 1 passes.
        /// </summary>
        public EcDomainParameters(EcCurve a, EcPoint b, BigInteger c, int d)
        {
            if (a == null)
            {
                throw new NullReferenceException("Curve is null");
            }

            if (b == null)
            {
                throw new NullReferenceException("G is null");
            }

            if (c == null)
            {
                throw new NullReferenceException("N is null");
            }

            if (c.U() != 1)
            {
                throw new ArgumentException("N is not positive");
            }

            if (d <= 0)
            {
                throw new ArgumentException("H is not positive");
            }

            curve = a;
            generator = b;
            order = c;
            cofactor = d;
        }
        #endregion

        /// <summary>
        /// Returns curve.
        /// </summary>
        public EcCurve Curve()
        {
            return curve;
        }

        public EcPoint Generator()
        {
            return generator;
        }

        public BigInteger Order()
        {
            return order;
        }

        #region Private Data
        private EcCurve curve = null;
        private EcPoint generator = null;
        private BigInteger order = null;
        private int cofactor = 0;
        #endregion
    }
}
