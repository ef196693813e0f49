/*
 * Describes one catalog by its name plus a list of extra info entries, which are read through
 * InfoUtilities. Instances are not changed after construction. Clone returns a new object that
 * shares the same extra info list. Equals compares catalog names only, through StringUtil2.J, and
 * two null names count as equal.
 */
using System.Collections.Generic;
using SqlFunctions;

namespace EvdeFen.Sql
{
    public sealed class CatalogInfo : IExtraInfo
    {
        private readonly string _catalogName;
        private readonly IList<string> _extraInfo;

        public CatalogInfo(string catalogName, IList<string> extraInfo)
        {
            this._catalogName = catalogName;
            this._extraInfo = extraInfo;
        }


        /// <summary>
        /// Wraps each name in a CatalogInfo with no extra info, keeping array order; a null array
        /// gives null and an empty one gives an empty array.
        /// </summary>
        public static CatalogInfo[] Build(string[] catalogs)
        {
            if (catalogs != null)
            {
                CatalogInfo[] catalogInfos = new CatalogInfo[catalogs.Length];
                for (int i = 0; i < catalogs.Length; i++)
                {
                    catalogInfos[i] = new CatalogInfo(catalogs[i], null);
                }
                return catalogInfos;
            }
            else
            {
                return null;
            }
        }


        public string GetCatalogName()
        {
            return this._catalogName;
        }

        public string GetExtraInfo(string infoName)
        {
            return InfoUtilities.GetExtraInfo(_extraInfo, infoName);
        }

        public string[] ListExtraInfoNames()
        {
            return InfoUtilities.ListExtraInfoNames(_extraInfo);
        }

        public CatalogInfo Clone()
        {
            CatalogInfo t = new CatalogInfo(_catalogName, _extraInfo);
            return t;
        }


        public override bool Equals(object obj)
        {
            if (obj is CatalogInfo) {
                CatalogInfo info = (CatalogInfo)obj;
                return EqualIgnoreCase(GetCatalogName(), info.GetCatalogName());
            }
            return false;
        }

        /// <summary>
        /// A null first name matches only a null second name; otherwise StringUtil2.J decides.
        /// </summary>
        private bool EqualIgnoreCase(string str1, string str2) {
            if (str1 == null) {
                return (str2 == null);
            } else {
                return StringUtil2.J(str1, str2);
            }
        }

        public override int GetHashCode() { return base.GetHashCode(); }
    }
}
