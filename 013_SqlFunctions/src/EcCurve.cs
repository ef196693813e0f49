using System;
using System.Linq;

namespace SqlFunctions
{
    /// <summary>
    /// Specifies an elliptic curve by its field and the two coefficients
    /// of its equation.
    /// </summary>
    ///
    /// <remarks>
    /// The curve consists of the field (<i>F</i>), the two coefficients
    /// <i>a</i> and <i>b</i> of the Weierstrass equation defining the curve,
    /// and optionally the seed from which the coefficients were derived.
    /// </remarks>
    ///
    internal sealed class EcCurve
    {
        #region Contructor
        public EcCurve(IFiniteField f, BigInteger a, BigInteger b, byte[] seed)
        {
            if (f == null)
            {
                throw new NullReferenceException("field is null");
            }

            if (a == null)
            {
                throw new NullReferenceException("first coefficient is null");
            }

            if (b == null)
            {
                throw new NullReferenceException("second coefficient is null");
            }

            // For a prime field, each coefficient must lie in the range 0 to p−1. Other field
            // types are not checked.
            CheckCoefficient(f, a, "first coefficient");
            CheckCoefficient(f, b, "second coefficient");


            field = f;
            coefficientA = a;
            coefficientB = b;
            if (seed != null)
            {
                // The seed is stored through Utf8Encoder.r, and Seed() passes it through the same
                // call again.
                this.seed = Utf8Encoder.r(seed);
            }

        }
        #endregion

        /// <summary>
        /// Returns the field (GF) the elliptic curve was generated over.
        /// </summary>
        /// <remarks>
        /// The G F must not be null.  
        /// </remarks>
        /// 
        ///
        /// <returns>
        /// The field (GF) specified by this domain parameter object.
        /// </returns>

        public IFiniteField Field()
        {
            return field;
        }

        /// <summary>
        /// Returns the first coefficient of the elliptic curve equation.
        /// </summary>
        /// <remarks>
        /// The coefficient must not be null.  The coefficient may or 
        /// may not be a well known value.
        /// </remarks>
        /// 
        /// <returns>
        /// The coefficient of the elliptic curve equation.
        /// </returns>

        public BigInteger CoefficientA()
        {
            return coefficientA;
        }

        /// <summary>
        /// Returns the second coefficient of the elliptic curve equation.
        /// </summary>
        /// <remarks>
        /// The coefficient must not be null.  The coefficient may or 
        /// may not be a well known value.
        /// </remarks>
        /// 
        /// <returns>
        /// The second coefficient of the elliptic curve equation.
        /// </returns>

        public BigInteger CoefficientB()
        {
            return coefficientB;
        }

        /// <summary>
        /// Returns the seed from which the curve's defining constants were
        /// generated or null if the curve's
        /// defining constants were not generated verifiably at random.
        /// </summary>
        ///
        /// <returns>
        /// The seed used to generate this elliptic curve.
        /// </returns>
        public byte[] Seed()
        {
            return seed == null ? null : Utf8Encoder.r(seed);
        }


        #region Override Methods
        public override bool Equals(object obj)
        {
            if (object.ReferenceEquals(null, obj))
            {
                return false;
            }

            if (object.ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }

            // Return true if they have the same field, first coefficient, second coefficient, and seed.
            EcCurve other = (EcCurve)obj;
            // The seeds are compared byte by byte. A null seed equals only another null seed.
            return field.Equals(other.field) &&
             coefficientA.Equals(other.coefficientA) &&
             coefficientB.Equals(other.coefficientB) &&
              (seed == null ? other.seed == null : other.seed != null && seed.SequenceEqual(other.seed));
        }


        public override int GetHashCode()
        {
            // Each term is shifted separately, because of the parentheses. The seed adds only its
            // length, so curves that differ only in seed bytes share a hash.
            return
             (field.GetHashCode() << 6) +
             (coefficientA.GetHashCode() << 4) +
             (coefficientB.GetHashCode() << 2) +
              (seed == null ? 0 : seed.Length);
        }
        #endregion

        #region Private Methods
        private static void CheckCoefficient(IFiniteField A, BigInteger x, string qualifiedName)
        {
            if (A is PrimeField)
            {
                // The coefficient must be smaller than the prime.
                BigInteger P = ((PrimeField)A).Characteristic();
                // The coefficient passes only when P compares as greater than x. For example, with
                // p = 23, x = 23 fails and x = 22 passes.
                if (P.xC(x) != 1)
                {
                    throw new ArgumentException(qualifiedName + " is too large");
                }

                // Check that the coefficient is not negative.
                if (x.U() < 0)
                {
                    throw new ArgumentException(qualifiedName + " is negative");
                }
            }
        }
        #endregion

        #region Private Elements
        private IFiniteField field = null;
        private BigInteger coefficientA = null;
        private BigInteger coefficientB = null;
        private byte[] seed = null;
        #endregion
    }
}
