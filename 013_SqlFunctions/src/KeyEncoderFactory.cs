/*
 * Picks a concrete RSA, DSA or EC key factory by an exact, case-sensitive algorithm name and
 * passes an optional second name to it, where it is stored as Algorithm. Subclasses turn specs
 * into key objects through the two abstract methods.
 */
using System;

namespace SqlFunctions
{
    internal abstract class KeyEncoderFactory
    {

        public static KeyEncoderFactory GetInstance(string algorithm)
        {
            KeyEncoderFactory myKeyObj = KeyEncoderFactory.CreateForAlgorithm(algorithm, null);
            return myKeyObj;
        }

        /// <summary>
        /// string.Equals is case-sensitive, so "rsa" falls through and throws; a null algorithm
        /// throws NullReferenceException on the first comparison. GetInstance passes null for
        /// keyAlg.
        /// </summary>
        public static KeyEncoderFactory CreateForAlgorithm(string algorithm, string keyAlg)
        {
            if (algorithm.Equals("RSA"))
            {
                KeyEncoderFactory myKeyObj = new RsaKeyFactory(keyAlg);
                return myKeyObj;
            }

            if (algorithm.Equals("DSA"))
            {
                KeyEncoderFactory myKeyObj = new DsaKeyFactory(keyAlg);
                return myKeyObj;
            }

            if (algorithm.Equals("EC"))
            {
                KeyEncoderFactory myKeyObj = new EcKeyFactory(keyAlg);
                return myKeyObj;
            }

            throw new Exception("Unknown private key algorithm: " + keyAlg);
        }

        public abstract IPublicKey GeneratePublic(IKeySpec keySpec);
        public abstract AsymmetricKey GeneratePrivate(IKeySpec keySpec);

        protected string Algorithm = null;

        protected KeyEncoderFactory(string keyAlg)
        {
            Algorithm = keyAlg;
        }
    }
}
