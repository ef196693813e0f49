/*
 * Maps a public provider name to a property catalog wrapped in a ValueCursor. Lookup finds the
 * name's index in ProviderNames, takes the key at the same index in providerKeys, and has
 * CreateProvider build a new catalog for that key.
 */
using System;
using System.Windows.Forms;

namespace SqlFunctions
{
    internal class ProviderRegistry
    {
        /// <summary>
        /// Must stay in step with providerKeys: entry i of one array pairs with entry i of the
        /// other.
        /// </summary>
        public static readonly string[] ProviderNames;
        private static readonly string[] providerKeys;

        public static ValueCursor Lookup(string a)
        {
            int b = -1;
            // Compares case-insensitively under the current culture, and the first match wins. A
            // null name matches nothing, so Lookup returns null.
            for (int c = 0; c < ProviderNames.Length; c++)
            {
                if (ProviderNames[c].Equals(a, System.StringComparison.CurrentCultureIgnoreCase))
                {
                    b = c;
                    break;
                }
            }
            if (b == -1)
            {
                return null;
            }
            // For example, "Sync" matches index 3, which gives the key "synch" and a new
            // ConnectionPropertyCatalog.
            INameProvider d = CreateProvider(providerKeys[b]);
            // Covers a key that has no branch in CreateProvider. Every key listed in providerKeys
            // has one.
            if (d == null)
            {
                return null;
            }
            return new ValueCursor(d);
        }

        private static INameProvider CreateProvider(string a)
        {
            // Each call builds a new instance, so separate lookups never share a catalog.
            if ("ado".Equals(a, StringComparison.CurrentCultureIgnoreCase))
            {
                return new AdoPropertyCatalog();
            }
            else if ("datahubh".Equals(a, StringComparison.CurrentCultureIgnoreCase))
            {
                return new PropertyCatalog();
            }
            else if ("odatah".Equals(a, StringComparison.CurrentCultureIgnoreCase))
            {
                return new PropertyCatalog2();
            }
            else if ("synch".Equals(a, StringComparison.CurrentCultureIgnoreCase))
            {
                return new ConnectionPropertyCatalog();
            }
            else if ("connector".Equals(a, StringComparison.CurrentCultureIgnoreCase))
            {
                return new ConnectorPropertyCatalog();
            }
            return null;
        }

        static ProviderRegistry()
        {
            ProviderNames = new string[] {
                   "ado",
                   "cloudhub",
                   "apiserver",
                   "sync",
                   "arcesb"
                };
            providerKeys = new string[] {
                    "ado",
                    "datahubh",
                    "odatah",
                    "synch",
                    "connector"
                };
        }
    }
}
