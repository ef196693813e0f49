/*
 * Holds the four DSA public components y, p, q and g as passed, for DsaKeyFactory.GeneratePublic
 * to copy into a key object.
 */
namespace SqlFunctions
{
    /// <summary>A DSA public key spec: public value y, prime p, subprime q and generator g.</summary>
    /// <seealso cref="BigNumber">
    /// </seealso>
    internal sealed class DsaPublicKeySpec : IKeySpec
    {
        private BigNumber publicValue = null;
        private BigNumber prime = null;
        private BigNumber subprime = null;
        private BigNumber generator = null;

        /// <summary>
        /// No validation is done: null or inconsistent values are accepted and fail only once a key
        /// built from them is encoded or compared.
        /// </summary>
        public DsaPublicKeySpec(BigNumber y, BigNumber p, BigNumber q, BigNumber g)
        {
            publicValue = y;
            this.prime = p;
            subprime = q;
            generator = g;
        }

        public BigNumber GetPublicValue()
        {
            BigNumber value = publicValue;
            return value;
        }

        public BigNumber GetPrime()
        {
            BigNumber value = this.prime;
            return value;
        }

        public BigNumber GetSubprime()
        {
            BigNumber value = subprime;
            return value;
        }

        public BigNumber GetGenerator()
        {
            BigNumber value = generator;
            return value;
        }
    }
}
