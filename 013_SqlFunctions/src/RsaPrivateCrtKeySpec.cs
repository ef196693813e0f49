/*
 * Extends the RSA private spec with the public exponent, the two primes, their exponents and the
 * coefficient, so the RSA factory can build the full private key. The values are stored as passed,
 * with no null or consistency checks.
 */
namespace SqlFunctions
{
    internal sealed class RsaPrivateCrtKeySpec : RsaPrivateKeySpec
    {
        private BigInteger publicExponent = null;
        private BigInteger primeP = null;
        private BigInteger primeQ = null;
        private BigInteger primeExponentP = null;
        private BigInteger primeExponentQ = null;
        private BigInteger crtCoefficient = null;

        /// <summary>
        /// The modulus and private exponent go to the base class, which answers Modulus and
        /// PrivateExponent. Mind the argument order: the public exponent sits between the modulus
        /// and the private exponent.
        /// </summary>
        public RsaPrivateCrtKeySpec(BigInteger myModulus, BigInteger myPublicExponent, BigInteger myPrivateExponent, BigInteger myPrimeP, BigInteger myPrimeQ, BigInteger myPrimeExponentP, BigInteger myPrimeExponentQ, BigInteger myCrtCoefficient)
            : base(myModulus, myPrivateExponent)
        {
            publicExponent = myPublicExponent;
            primeP = myPrimeP;
            primeQ = myPrimeQ;
            primeExponentP = myPrimeExponentP;
            primeExponentQ = myPrimeExponentQ;
            crtCoefficient = myCrtCoefficient;
        }

        public BigInteger PublicExponent()
        {
            return publicExponent;
        }

        public BigInteger PrimeP()
        {
            return primeP;
        }

        public BigInteger PrimeQ()
        {
            return primeQ;
        }

        public BigInteger PrimeExponentP()
        {
            return primeExponentP;
        }

        public BigInteger PrimeExponentQ()
        {
            return primeExponentQ;
        }

        public BigInteger CrtCoefficient()
        {
            return crtCoefficient;
        }
    }
}
