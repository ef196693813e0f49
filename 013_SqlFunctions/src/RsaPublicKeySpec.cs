/*
 * Holds a modulus and public exponent exactly as passed, with no checks; the RSA factory copies
 * both into a public key, which encodes the modulus first.
 */
namespace SqlFunctions
{
    internal sealed class RsaPublicKeySpec : IKeySpec
    {
        private BigInteger modulus = null;
        private BigInteger publicExponent = null;

        public RsaPublicKeySpec(BigInteger myModulus, BigInteger myPublicExponent)
        {
            modulus = myModulus;
            publicExponent = myPublicExponent;
        }

        public BigInteger Modulus()
        {
            return modulus;
        }

        public BigInteger PublicExponent()
        {
            return publicExponent;
        }
    }
}
