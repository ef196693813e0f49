using System;

namespace SqlFunctions
{
    /// <summary>
    /// A prime field GF(p). It only checks that p is positive, not that p is prime.
    /// </summary>
    internal sealed class PrimeField : IFiniteField
    {
        /// <summary>
        /// Constructs a prime field.
        /// </summary>
        /// <param name="p">
        /// The prime defining the prime field.
        /// </param>
        /// <remarks>
        /// <c>p</c> must be a positive number.  If <c>p</c> is not prime,
        /// results from cryptographic operations are undefined.
        /// </remarks>
        /// <exception cref="ArgumentException">
        /// Thrown if <b>p</b> is not positive.
        /// </exception>
        public PrimeField(BigInteger p)
        {
            if (p == null)
            {
                throw new NullReferenceException("P is null");
            }

            // p must be strictly positive, so zero and negative values are rejected.
            if (p.U() != 1)
            {
                throw new ArgumentException("P is not positive");
            }
            prime = p;
        }

        /// <summary>
        /// Returns the number of bits required to represent an element in the field.
        /// </summary>
        /// <returns>
        /// The number of bits required to represent an element in the field (the bit length of p).
        /// </returns>
        public int BitLength()
        {
            int result = prime.B();
            return result;
        }

        /// <summary>
        /// Returns the prime ( <b>p</b> ) specifying this prime field.
        /// </summary>
        /// <returns>
        /// The prime defining the prime field.
        /// </returns>
        public BigInteger Characteristic()
        {
            return prime;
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

            // Return true if the fields "p" are the same.
            PrimeField other = (PrimeField)obj;
            return prime.Equals(other.prime);
        }

        public override int GetHashCode()
        {
            return prime.GetHashCode();
        }
        #endregion

        #region Private Data
        private BigInteger prime = null;
        #endregion
    }
}
