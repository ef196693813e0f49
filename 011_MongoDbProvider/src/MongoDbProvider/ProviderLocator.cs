/*
 * Maps a product name to a provider object. FindProvider finds the name in ProductNames, ignoring
 * case, and takes the class key at the same index in providerClassNames. CreateProvider then
 * builds the matching ProviderBase, which is wrapped in a ProviderHandle. An unknown name returns
 * null.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Windows.Forms;
namespace MongoDbProvider
{
	internal class ProviderLocator
	{
		public static readonly string[] ProductNames = new string[5]
		{
			"ado",
			"cloudhub",
			"apiserver",
			"sync",
			"arcesb"
		};

		/// <summary>
		/// This array is read by index alongside ProductNames, so both must keep the same length
		/// and order. For example, "sync" at index 3 maps to "synch".
		/// </summary>
		private static readonly string[] providerClassNames = new string[5]
		{
			"ado",
			"datahubh",
			"odatah",
			"synch",
			"connector"
		};

		public static ProviderHandle FindProvider(string errname)
		{
			int num = -1;
			for (int i = 0; i < ProductNames.Length; i++)
			{
				if (ProductNames[i].Equals(errname, StringComparison.CurrentCultureIgnoreCase))
				{
					num = i;
					break;
				}
			}
			ProviderHandle result;
			if (num == -1)
			{
				result = null;
			}
			else
			{
				ProviderBase pv = CreateProvider(providerClassNames[num]);
				result = ((pv != null) ? new ProviderHandle(pv) : null);
			}
			return result;
		}

		/// <summary>
		/// Each call creates a new instance. A key with no branch returns null, which FindProvider
		/// turns into a null handle.
		/// </summary>
		private static ProviderBase CreateProvider(string className)
		{
			if ("ado".Equals(className, StringComparison.CurrentCultureIgnoreCase))
			{
				return new ConnectionPropertyCatalog();
			}
			if ("datahubh".Equals(className, StringComparison.CurrentCultureIgnoreCase))
			{
				return new ConnectionPropertyCatalog2();
			}
			if ("odatah".Equals(className, StringComparison.CurrentCultureIgnoreCase))
			{
				return new MongoDbPropertyCatalog();
			}
			if ("synch".Equals(className, StringComparison.CurrentCultureIgnoreCase))
			{
				return new ConnectionMetadataProvider();
			}
			if ("connector".Equals(className, StringComparison.CurrentCultureIgnoreCase))
			{
				return new MongoDbConnectionProperties();
			}
			return null;
		}
	}
}
