/*
 * Keeps a process-wide registry of CacheEntry objects keyed by Id, guarded by locking on the
 * dictionary. A query registers once and is then looked up, flagged, counted and removed by Id.
 * Register reuses the entry already owned by the same query object, so repeated calls return the
 * same Id. Lookups hand out clones, while the flag and counter methods change the stored entry; a
 * clone keeps the values it had when copied.
 */
namespace SqlFunctions
{
    internal class EntryCache
    {
        public static string Register(DataQueryBase query, FlexibleDateTime options)
        {
            lock (entries)
            {
                // Called while the lock is held. Owners are compared by reference, not by value.
                CacheEntry entry = FindByOwner(query);
                if (entry == null)
                {
                    entry = new CacheEntry(query, options);
                    entries.Put(entry.Id, entry);
                }
                return entry.Id;
            }
        }

        public static CacheEntry[] FindMatches(string displayName, string id)
        {
            lock (entries)
            {
                RecordList<CacheEntry> matches = new RecordList<CacheEntry>();
                // When StringUtil.Xh(id) is false, the Id is looked up directly; otherwise all
                // entries are scanned.
                if (!StringUtil.Xh(id))
                {
                    CacheEntry entry = Find(id);
                    // A null displayName matches any entry.
                    if (entry != null && (displayName == null || StringUtil.sx(entry.DisplayName, displayName)))
                    {
                        matches.Add(entry.Clone());
                    }
                }
                else
                {
                    IValueSource keys = entries.GetKeyList();
                    while (keys.YO())
                    {
                        CacheEntry entry = entries.GetItem((string)keys.Yi());
                        // In the scan, a null displayName or null id matches any value of that
                        // field.
                        if ((displayName == null || StringUtil.sx(displayName, entry.DisplayName))
                            && (id == null || StringUtil.sx(id, entry.Id)))
                        {
                            matches.Add(entry.Clone());
                        }
                    }
                }
                return matches.ToArray();
            }
        }

        /// <summary>
        /// Null or unknown ids read as false.
        /// </summary>
        public static bool GetFlag(string id)
        {
            if (id != null)
            {
                lock (entries)
                {
                    CacheEntry entry = Find(id);
                    if (entry != null)
                    {
                        return entry.IsActive;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Null or unknown ids are ignored without error.
        /// </summary>
        public static void SetFlag(string id, bool value)
        {
            if (id != null)
            {
                lock (entries)
                {
                    CacheEntry entry = Find(id);
                    if (entry != null)
                    {
                        entry.IsActive = value;
                    }
                }
            }
        }

        public static void AddToCounter(string id, long amount)
        {
            if (id != null)
            {
                lock (entries)
                {
                    CacheEntry entry = Find(id);
                    if (entry != null)
                    {
                        // Changes the stored entry, so later FindMatches clones see the new total.
                        entry.UsageCount += amount;
                    }
                }
            }
        }

        /// <summary>
        /// Removing an id that is not registered does nothing.
        /// </summary>
        public static void Unregister(string id)
        {
            lock (entries)
            {
                if (entries.ContainsKey(id))
                {
                    entries.Remove(id);
                }
            }
        }

        public static CacheEntry FindByOwner(DataQueryBase query)
        {
            IValueSource keys = entries.GetKeyList();
            while (keys.YO())
            {
                CacheEntry entry = entries.GetItem((string)keys.Yi());
                if (entry.GetOwner() == (object)query)
                {
                    return entry;
                }
            }
            return null;
        }

        /// <summary>
        /// C# lock is re-entrant for the same thread, so calling this from inside the other
        /// methods' locks does not deadlock.
        /// </summary>
        private static CacheEntry Find(string id)
        {
            lock (entries)
            {
                if (entries.ContainsKey(id))
                {
                    return entries.GetItem(id);
                }
                return null;
            }
        }

        /// <summary>
        /// Shared by all callers and also used as the lock object.
        /// </summary>
        private static TypedHashtable<string, CacheEntry> entries = new TypedHashtable<string, CacheEntry>();
    }
}
