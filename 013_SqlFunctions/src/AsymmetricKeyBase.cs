/*
 * Holds the common state of a parsed asymmetric key: subclasses set KeyType in their constructors,
 * store the result of CreatePublicKey in KeyParameters and the result of CreatePrivateKey in
 * KeyData, and get their factory through CreateAlgorithm.
 */
using System.Runtime.CompilerServices;
using SqlFunctions;

namespace SqlFunctions
{
	internal abstract class AsymmetricKeyBase
	{
		public abstract int BitLength();

		public IKeyData GetKeyData()
		{
			IKeyData result = KeyData;
			return result;
		}

		public IKeyParameters GetKeyParameters()
		{
			IKeyParameters result = KeyParameters;
			return result;
		}

		public int GetKeyType()
		{
			int result = KeyType;
			return result;
		}

		/// <summary>
		/// A null or empty attribute selects ForAlgorithm(algorithm); any other value is passed on
		/// to Create.
		/// </summary>
		protected internal static AsymmetricKeyFactory CreateAlgorithm(string algorithm, string attribute)
		{
			AsymmetricKeyFactory result;
			if (attribute != null && attribute.Length > 0)
			{
				result = AsymmetricKeyFactory.Create(algorithm, attribute);
			}
			else
			{
				result = AsymmetricKeyFactory.ForAlgorithm(algorithm);
			}
			return result;
		}

		protected internal IKeyData KeyData = null;

		protected internal IKeyParameters KeyParameters = null;

		protected internal int KeyType = 0;

		protected AsymmetricKeyBase()
		{
		}
	}
}
