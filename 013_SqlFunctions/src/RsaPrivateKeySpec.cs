/*
 * Holds a modulus and private exponent exactly as passed. It is not sealed, so the RSA factory
 * tests for its subclass first to pick the full key.
 */
namespace SqlFunctions
{
    internal class RsaPrivateKeySpec : IKeySpec
    {
        private BigInteger modulus = null;
        private BigInteger privateExponent = null;

        public RsaPrivateKeySpec(BigInteger myModulus, BigInteger myPrivateExponent)
        {
            modulus = myModulus;
            privateExponent = myPrivateExponent;
        }

        public BigInteger Modulus()
        {
            return modulus;
        }

        public BigInteger PrivateExponent()
        {
            return privateExponent;
        }
    }
}
