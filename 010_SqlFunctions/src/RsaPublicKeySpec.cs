namespace SqlFunctions
{
	/// <summary>A public RSA key spec consists of a public exponent and modulus.</summary>
	/// <remarks>
	/// An RSA public key consists of a public exponent and modulus. This
	/// class holds the two components.
	/// </remarks>
	/// <seealso cref="BigNumber">
	/// </seealso>
	internal sealed class RsaPublicKeySpec : IKeySpec
	{
		private BigNumber modulus = null;

		private BigNumber publicExponent = null;

		/// <summary>
		/// Both values are stored as given, without null checks.
		/// </summary>
		public RsaPublicKeySpec(BigNumber modulusValue, BigNumber exponentValue)
		{
			modulus = modulusValue;
			publicExponent = exponentValue;
		}

		/**
		* Returns the modulus.
		*/

		public BigNumber GetModulus()
		{
			BigNumber model = modulus;
			return model;
		}

		/**
		* Returns the public exponent.
		*/

		public BigNumber GetPublicExponent()
		{
			BigNumber model = publicExponent;
			return model;
		}
	}

	/// <summary>A private RSA key spec consists of a modulus and private exponent.</summary>
	/// <remarks>
	/// An RSA private key consists of a modulus and private exponent. This
	/// class holds the two components.
	/// </remarks>
	/// <seealso cref="BigNumber">
	/// </seealso>
	internal class RsaPrivateKeySpec : IKeySpec
	{
		private BigNumber modulus = null;

		private BigNumber privateExponent = null;

		public RsaPrivateKeySpec(BigNumber modulusValue, BigNumber exponentValue)
		{
			modulus = modulusValue;
			privateExponent = exponentValue;
		}

		/**
		* Returns the modulus.
		*/

		public BigNumber GetModulus()
		{
			BigNumber model = modulus;
			return model;
		}

		/**
		* Returns the private exponent.
		*/

		public BigNumber GetPrivateExponent()
		{
			BigNumber model = privateExponent;
			return model;
		}
	}

	/// <summary>
	/// An RSA private key spec in the Chinese Remainder Theorem representation.
	/// </summary>
	/// <remarks>
	/// <para>
	/// The fields are as follows:
	/// <ul type="bullet">
	/// <li>The modulus <i>n</i> = <i>p</i> * <i>q</i>.</li>
	/// <li>The public exponent <i>e</i>.</li>
	/// <li>The private exponent <i>d</i>.</li>
	/// <li>The prime factor <i>p</i> of <i>n</i>.</li>
	/// <li>The prime factor <i>q</i> of <i>n</i>.</li>
	/// <li>The exponent <i>d</i> mod (<i>p</i>-1).</li>
	/// <li>The exponent <i>d</i> mod (<i>q</i>-1).</li>
	/// <li>The CRT coefficient.</li>
	/// </ul>
	/// </para>
	/// </remarks>
	/// <seealso cref="BigNumber">
	/// </seealso>
	internal sealed class RsaPrivateCrtKeySpec : RsaPrivateKeySpec
	{
		/// <summary>
		/// The modulus and private exponent are held in the base class; this class holds the
		/// remaining CRT fields.
		/// </summary>
		private BigNumber publicExponent = null;

		private BigNumber primeP = null;

		private BigNumber primeQ = null;

		private BigNumber primeExponentP = null;

		private BigNumber primeExponentQ = null;

		private BigNumber crtCoefficient = null;

		/**
		* 
		* @param modulus - n
		* @param publicExponent - e
		* @param privateExponent - d
		* @param primeP - p
		* @param primeQ - q
		* @param primeExponentP - d mod (p-1)
		* @param primeExponentQ - d mod (q-1)
		* @param crtCoefficient - The CRT coefficient
		*/

		public RsaPrivateCrtKeySpec(BigNumber modulus, BigNumber publicExponentValue, BigNumber privateExponent, BigNumber primePValue, BigNumber primeQValue, BigNumber primeExponentPValue, BigNumber primeExponentQValue, BigNumber crtCoefficientValue) 
            : base(modulus, privateExponent)
		{
			publicExponent = publicExponentValue;
			primeP = primePValue;
			primeQ = primeQValue;
			this.primeExponentP = primeExponentPValue;
			primeExponentQ = primeExponentQValue;
			crtCoefficient = crtCoefficientValue;
		}

		/**
		* Returns the public exponent.
		*/

		public BigNumber GetPublicExponent()
		{
			BigNumber model = publicExponent;
			return model;
		}

		/**
		* Returns prime P.
		*/

		public BigNumber GetPrimeP()
		{
			BigNumber model = primeP;
			return model;
		}

		/**
		* Returns prime Q.
		*/

		public BigNumber GetPrimeQ()
		{
			BigNumber model = primeQ;
			return model;
		}

		/**
		* Returns exponent1 known as d mod (p-1).
		*/

		public BigNumber GetPrimeExponentP()
		{
			BigNumber model = this.primeExponentP;
			return model;
		}

		/**
		* Returns exponent2 known as d mod (q-1).
		*/

		public new BigNumber GetModulus()
		{
			BigNumber model = primeExponentQ;
			return model;
		}

		/**
		* Returns the CRT coefficient.
		*/

		public new BigNumber GetPrivateExponent()
		{
			BigNumber model = crtCoefficient;
			return model;
		}
	}
}
