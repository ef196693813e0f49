/*
 * Holds a key and value byte array with a creation stamp from ArrayHelper.N() and an optional tag.
 * HashToText turns the key into the text that EntryCache uses as its table key.
 */
namespace SqlFunctions
{
    internal sealed class CacheEntry2
    {
        private byte[] key;

        private byte[] value;

        private long created;

        private string tag;

        public CacheEntry2(byte[] key, byte[] value)
        {
            this.key = key;
            this.value = value;
            this.created = ArrayHelper.N();
        }

        public byte[] GetKey()
        {
            return this.key;
        }

        public byte[] GetValue()
        {
            return this.value;
        }

        public void SetTag(string tag)
        {
            this.tag = tag;
        }

        public bool HasTag(string tag)
        {
            // A null argument gives false even when no tag was ever set.
            if (tag == null)
            {
                return false;
            }
            return tag.Equals(this.tag);
        }

        public string ComputeKey()
        {
            return CacheEntry2.HashToText(this.key);
        }

        public bool IsLive()
        {
            // A null or empty key makes the entry dead, whatever its age.
            if (this.key == null || this.key.Length == 0)
            {
                return false;
            }
            // Live only while N() stays below created plus MaxAgeMs; created at 1000 with N() at
            // 36001000 is already dead.
            return ArrayHelper.N() < created + CacheEntry2.MaxAgeMs;
        }

        public bool IsOlderThan(CacheEntry2 other)
        {
            if (other == null)
            {
                // A null rival counts as newer, so the first entry Evict sees becomes its oldest.
                return true;
            }
            return this.created < other.created;
        }

        public static string HashToText(byte[] data)
        {
            return StringUtil.fL(Base64Codec.A(data, true));
        }

        public bool KeyMatches(byte[] other)
        {
            if (other.Length != this.key.Length)
            {
                return false;
            }
            for (int i = 0; i < other.Length; i++)
            {
                if (other[i] != this.key[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Static and writable, so a change shifts the liveness of every existing entry at once.
        /// </summary>
        public static long MaxAgeMs = 36000000L;
    }
}
