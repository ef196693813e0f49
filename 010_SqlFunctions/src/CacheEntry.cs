/*
 * Records one query registration: a new random GUID string as its key, two names and options
 * captured at construction, and a mutable active flag and usage counter. Clone copies every field,
 * keeping the same Id and the same owner reference.
 */
namespace SqlFunctions
{
    internal class CacheEntry
    {
        public readonly string Id;

        public readonly string DisplayName;

        public readonly string OriginalName;

        public readonly FlexibleDateTime Options;

        public bool IsActive;

        public long UsageCount;

        private readonly object owner;

        /// <summary>
        /// The display name comes from the query context's uq() and the original name from the
        /// query's parser. A new entry starts inactive with a count of zero.
        /// </summary>
        public CacheEntry(DataQueryBase query, FlexibleDateTime options)
            : this(query, query.GetContext().uq(), query.parser.GetOriginal(), NewId(), options, false, 0L)
        {
        }

        private CacheEntry(object owner, string displayName, string originalName, string id, FlexibleDateTime options, bool isActive, long usageCount)
        {
            this.owner = owner;
            Id = id;
            Options = options;
            IsActive = isActive;
            UsageCount = usageCount;
            DisplayName = displayName;
            OriginalName = originalName;
        }

        public object GetOwner()
        {
            return owner;
        }

        public CacheEntry Clone()
        {
            return new CacheEntry(owner, DisplayName, OriginalName, Id, Options, IsActive, UsageCount);
        }

        private static string NewId()
        {
            return System.Guid.NewGuid().ToString();
        }
    }
}
