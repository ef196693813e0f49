/*
 * Shared helpers for ColumnInfo and IndexInfo. They build, search and list the flat extra-info
 * list, where names sit at even indexes with each value right after. They also pack the seven
 * column booleans into a byte and turn ColumnInfo values into MetaInfo. Name lookups ignore case,
 * and reads fall back to the same name with OTHER: in front.
 */
using System;
using EvdeFen.SqlFunctions;

namespace EvdeFen.Sql
{
	/// <summary>
    /// InfoUtilities provides common utility functions for Driver implementations.
    /// </summary>
    public class InfoUtilities
    {
        /// <summary>
        /// Returned by ListExtraInfoNames when the list is null.
        /// </summary>
        private static string[] EMPTY = {};
        
        /// <summary>
        /// GetExtraInfo tries this prefix when the plain name is not found.
        /// </summary>
        private const String PREFIX_OTHER = "OTHER:";

        
        public static ItemList<String> CreateExtraInfo(ItemList<String> extraInfo, PropertyMap properties)
        {
			// Decided before a list may be created: a new or empty list needs no duplicate check,
			// so map keys are appended directly.
			bool searchRequired = (extraInfo != null && extraInfo.CountItems() > 0);
            if (properties != null && properties.GetCount() > 0)
            {
                // The capacity holds one name and one value per map entry.
                if ( (extraInfo == null) )
                    extraInfo = new ItemList<String>( properties.GetCount()*2 );
                    
                IObjectHolder it = properties.GetKeys();
                while (it.IsDirty())
                {
                    String key = (String) it.GetObject();
                    String val = (String) properties.GetValue(key);
                    if ( searchRequired )
                    {
						// Searched without the OTHER: fallback, so key x does not replace an entry
						// stored as OTHER:x; a new x pair is appended instead. Example:
						// ["Size","10"] merged with {"size":"20"} becomes ["Size","20"], keeping
						// the original spelling of the key.
						int pos = IndexOf( extraInfo, key, false);
						if ( pos > -1 )
						{
							extraInfo.SetItem(pos+1, val);
							continue;
						}
					}
                    
                    extraInfo.Add( key );
                    extraInfo.Add( val );
                }
            }
            
            // Returns the list it was given, now updated, when that list was non-null. Returns
            // null when the list was null and the map was null or empty.
            return extraInfo;
        }

        public static String GetExtraInfo(ItemList<String> extraInfo, string infoName)
        {
            // Example: with ["OTHER:Kind","x"], looking up "Kind" misses on the first pass,
            // retries as "OTHER:Kind" at index 0, and returns "x" from index 1.
            int pos = IndexOf(extraInfo, infoName, true);
            if (pos > -1)
                return extraInfo.GetItem(pos+1);
            return null;
        }
        
        public static ItemList<String> GetExtraInfo(ColumnInfo info)
        {
            if ( info == null )
                return null;
            else
                return info.GetExtraInfo();
        }
        
        public static String[] ListExtraInfoNames(ItemList<String> extraInfo)
        {
            String[] names = null;
            if ( extraInfo != null )
            {
                // The count is halved because entries are name/value pairs; e.g. 6 items give 3
                // names, taken from indexes 0, 2 and 4.
                names = new String[ extraInfo.CountItems() / 2];
                
                for ( int i = 0; i < extraInfo.CountItems(); i += 2)
                    names[ i/2 ] = extraInfo.GetItem(i);
            }
            
            return (names == null) ? EMPTY : names;
        }
        
        public static ItemList<String> CloneExtraInfo(ColumnInfo info)
        {
            // Builds a new list from the public lookups, so the result is a separate list from
            // info's. info must not be null.
            String[] names = info.ListExtraInfoNames();
            ItemList<String> extraInfo = new ItemList<String>();
            
            foreach (String name in names)
            {
                extraInfo.Add(name);
                extraInfo.Add(info.GetExtraInfo(name));
            }
            
            return extraInfo;
        }
        
        public static byte BuildColumnFlags(bool isDbGenerated,
                                            bool isOwnedByDB,
                                            bool isHidden,
                                            bool isNullable,
                                            bool isReadonly,
                                            bool isKey,
                                            bool isAutoIncrement)
        {
            // Example: isNullable and isKey set give 0x02 | 0x08 = 0x0A; all false gives 0.
            byte flags = 0;

            if (isHidden)
                flags |= ColumnInfo.FLAG_ISHIDDEN;

            if (isNullable)
                flags |= ColumnInfo.FLAG_ISNULLABLE;
            
            if (isReadonly)
                flags |= ColumnInfo.FLAG_ISREADONLY;
            
            if (isKey)
                flags |= ColumnInfo.FLAG_ISKEY;
            
            if (isAutoIncrement)
                flags |= ColumnInfo.FLAG_ISAUTOINCREMENT;
            
            if (isDbGenerated)
                flags |= ColumnInfo.FLAG_ISDBGENERATED;
            
            if (isOwnedByDB)
                flags |= ColumnInfo.FLAG_ISOWNEDBYDB;
            
            return flags;
        }
        
        public static MetaInfo[] ConvertToMetaInfos(ColumnInfo[] infos)
        {
            // A null array gives an empty array, not null.
            if (infos == null)
                return new MetaInfo[0];
            else
            {
                MetaInfo[] metas = new MetaInfo[infos.Length];
                
                for (int i = 0; i < infos.Length; i++)
                    metas[i] = MetaInfo.CreateFrom(infos[i].GetOrdinal(), infos[i].GetTableName(), infos[i].GetTableName(), infos[i].GetColumnName(), infos[i].GetColumnName(), infos[i]);
	    
                return metas;
            }
        }
        
        public static MetaInfo ConvertToMetaInfo(ColumnInfo info)
        {
            if (info == null)
                return null;
            else
                return MetaInfo.CreateFrom(info.GetOrdinal(), info.GetTableName(), info.GetTableName(), info.GetColumnName(), info.GetColumnName(), info);
        }
        
        // private methods
        private static int IndexOf(ItemList<String> extraInfo, String infoName, bool searchInOther)
        {
            // A null list or name finds nothing and gives -1.
            if (extraInfo != null && infoName != null)
            {
                int size = extraInfo.CountItems();
                // Steps by two so that only names are compared, never values.
                for (int i = 0; i < size; i += 2)
                {
                    string key = extraInfo.GetItem(i);
                    if (infoName.Equals(key, StringComparison.OrdinalIgnoreCase))
                        return i;
                }

                // Retries once with OTHER: in front. Passing false stops further recursion, and a
                // name that already has the prefix is not retried.
                if ( searchInOther && !HasPrefix(infoName, PREFIX_OTHER) )
					return IndexOf(extraInfo, PREFIX_OTHER + infoName, false);
            }
            
            return -1;
        }

        private static bool HasPrefix(string str, string prefix)
        {
			if (str == null || prefix == null)
				return false;
				
			// The string must be longer than the prefix, so "OTHER:" alone does not count, but
			// "other:Kind" does because case is ignored.
			if ( str.Length <= prefix.Length )
				return false;
				
			if ( str.IndexOf(":") == -1 )
				return false;
				
			return str.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);
		}
	}
}
