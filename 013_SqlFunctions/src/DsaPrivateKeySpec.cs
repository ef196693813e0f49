/*
 * Holds the four values of a DSA private key exactly as passed, with no null or range checks; the
 * DSA factory reads them once through the accessors when it builds a key.
 */
namespace SqlFunctions
{
    internal sealed class DsaPrivateKeySpec : IKeySpec
    {

        #region Constructors
        /// <summary>
        /// The first argument is what PrivateValue returns; p, q and g follow in that order, the
        /// same order the key's encoding writes them.
        /// </summary>
        public DsaPrivateKeySpec(BigInteger y, BigInteger p, BigInteger q, BigInteger g)
        {
            privateValue = y;
            prime = p;
            subprime = q;
            generator = g;
        }
        #endregion


        public BigInteger PrivateValue()
        {
            return privateValue;
        }

        public BigInteger Prime()
        {
            return prime;
        }

        public BigInteger Subprime()
        {
            return subprime;
        }

        public BigInteger Generator()
        {
            return generator;
        }

        #region Variables
        private BigInteger privateValue = null;
        private BigInteger prime = null;
        private BigInteger subprime = null;
        private BigInteger generator = null;
        #endregion
    }
}
