using System;

namespace SqlFunctions
{
    /// <summary>Base class of factories that build asymmetric keys from key specs.</summary>
    /// <remarks>
    /// <para>
    /// All key factories extend this class and implement its
    /// abstract methods.
    /// </para>
    /// </remarks>
    internal abstract class AsymmetricKeyFactory
    {
        /// <summary>
        /// Builds a public key object from a spec; each factory expects its own spec type.
        /// </summary>
        public abstract AsymmetricKey GeneratePublic(IKeySpec keySpec);

        public abstract IPrivateKey GeneratePrivate(IKeySpec keySpec);

        protected string algorithmName = null;

        protected AsymmetricKeyFactory(string name)
        {
            algorithmName = name;
        }

        /**
        * Returns a key factory for the specified algorithm.
        *
        * @param algorithm the name of the algorithm to use, "RSA" or "DSA".
        * @return the new key factory.
        */

        public static AsymmetricKeyFactory Create(string algorithm) 
        { 
            AsymmetricKeyFactory ret = CreateKeyFactory(algorithm, null); 
            return ret; 
        }

        /**
        * Returns a key factory for the specified algorithm and provider.
        *
        * @param algorithm the name of the algorithm to use, "RSA" or "DSA".
        *
        * @param provider the string name of the provider.
        *
        * @return the new key factory.
        */
        public static AsymmetricKeyFactory CreateKeyFactory(string algorithm, string provider)
        {
            AsymmetricKeyFactory factory;
            // The match is exact and case-sensitive; "rsa" is rejected.
            if (algorithm.Equals(new System.String(new char[] { 'R', 'S', 'A' })))
            {
                // The provider string is passed on as the algorithmName field.
                factory = new RsaKeyFactory(provider);
            }
            else if (algorithm.Equals(new System.String(new char[] { 'D', 'S', 'A' })))
            {
                factory = new DsaKeyFactory(provider);
            }
            else
            {
                throw new Exception("Unknown private key algorithm: " + algorithm);
            }

            return factory;
        }
    }
}
