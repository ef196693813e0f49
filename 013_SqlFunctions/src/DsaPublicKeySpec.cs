/*
 * Holds the four values of a DSA public key exactly as passed, with no checks; the DSA factory
 * copies them into a key object once, at construction.
 */
namespace SqlFunctions
{
    internal sealed class DsaPublicKeySpec : IKeySpec
    {

        #region Constructors


        /// <summary>
        /// The first argument is what PublicValue returns and is the value the public key's Encode
        /// writes last; p, q and g follow in that order.
        /// </summary>
        public DsaPublicKeySpec(BigInteger x, BigInteger p, BigInteger q, BigInteger g)
        {
            publicValue = x;
            prime = p;
            subprime = q;
            generator = g;
        }
        #endregion


        public BigInteger PublicValue()
        {
            return publicValue;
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
        private BigInteger publicValue = null;
        private BigInteger prime = null;
        private BigInteger subprime = null;
        private BigInteger generator = null;
        #endregion
    }
}
