/*
 * Interns strings taken from a SqlTextBuilder range so that equal runs return the same cached
 * string instance. Find hashes the range by the method hashKind picks and walks the chain in
 * bucket hash & mask. On a miss it builds the string with StringUtil2.r and prepends it through
 * Add. The table starts at 32 buckets and doubles in Grow; the hash seed comes from Clock.x() at
 * construction.
 */
namespace SqlFunctions
{
internal class SubstringCache
{
  private Entry[] buckets;
  private int count;
  private int mask;
  private int seed;
  private int hashKind;
  private int compareMode;
  public SubstringCache() 
    : this(0, 0)
  {
  }
  public SubstringCache(int hashKind, int compareMode) {
    this.hashKind = hashKind;
    this.compareMode = compareMode;
    this.mask = 31;
    this.buckets = new Entry[this.mask + 1];
    this.seed = (int) Clock.x();
  }
  public string Get(SqlTextBuilder source) {
    string text = this.Find(source, 0, source.U());
    return text;
  }
  public string Find(SqlTextBuilder binaryStringRef, int offset, int length) {
    if (length == 0)
    {
      return "";
    }

    int num = 0;
    // Kind 0 hashes the whole run, kind 1 only its back half, kind 2 three sampled positions plus
    // the length; any other value throws ArgumentException, but only for non-empty lookups since
    // length 0 returns first.
    switch (this.hashKind)
    {
      case 0:
        num = this.HashForward(binaryStringRef, offset, length);
        break;
      case 1:
        num = this.HashBackHalf(binaryStringRef, offset, length);
        break;
      case 2:
        num = this.HashSampled(binaryStringRef, offset, length);
        break;
      default:
        throw new System.ArgumentException("hashKind");
    }

    Entry entry = this.buckets[num & this.mask];
    while (entry != null)
    {
      // The stored hash is compared first so that Matches runs only on likely hits.
      if (((entry.Hash == num) && this.Matches(entry.Text, binaryStringRef, offset, length)))
      {
        return entry.Text;
      }
      entry = entry.Next;
    }
    string strings = StringUtil2.r(binaryStringRef, offset, offset + length);
    return this.Add(strings, binaryStringRef, num);
  }
  private int HashForward(SqlTextBuilder source, int offset, int length) {
    int i = this.seed + length;
    i += source.d(offset) ^ (i << 7);
    // The loop bound is offset + length, so every character of the run is hashed.
    for (int j = offset + 1; j < offset + length; j++)
      i += source.d(j) ^ (i << 7);
    i -= i >> 17;
    i -= i >> 11;
    i -= i >> 5;
    int k = i;
    return k;
  }
  private int HashBackHalf(SqlTextBuilder source, int offset, int length) {
    int i = this.seed + length;
    // j runs from length - 1 down to length / 2: for length 5 that hashes positions 4, 3 and 2;
    // for length 1 just position 0.
    for (int j = length - 1; j >= length / 2; j--)
      i += source.d(offset + j) ^ (i << 7);
    i -= i >> 17;
    i -= i >> 11;
    i -= i >> 5;
    int k = i;
    return k;
  }
  private int HashSampled(SqlTextBuilder source, int offset, int length) {
    int i = this.seed;
    // For length 5 the samples are offset, offset + 2 and offset + 4; for length 1 all three are
    // offset.
    i = ((31 * i) * source.d(offset).GetHashCode());
    i = ((31 * i) * source.d(offset + (length / 2)).GetHashCode());
    i = ((31 * i) * source.d(offset + (length - 1)).GetHashCode());
    i = ((31 * i) * length);
    int j = i;
    return j;
  }
  private string Add(string text, SqlTextBuilder source, int hash) {
    int i = hash & this.mask;
    Entry newEntry = new Entry(text, hash, this.buckets[i]);
    this.buckets[i] = newEntry;
    int num;
    // num is the count before this add, so growth triggers when count reaches mask + 1: the 32nd
    // entry in 32 buckets moves the table to 64.
    this.count = (num = this.count) + 1;
    if (num == this.mask)
      this.Grow();
    string str = text;
    return str;
  }
  private void Grow() {
    int num = (this.mask << 1) + 1;
    Entry[] entryArray = new Entry[num + 1];
    Entry[] entryArray2 = this.buckets;
    for (int index = 0; index < entryArray2.Length; index++)
    {
      Entry newEntry = entryArray2[index];
      while (newEntry != null)
      {
        // Each entry is re-bucketed by its stored hash under the wider mask and pushed onto the
        // front of its new chain, so chain order can reverse.
        int num3 = newEntry.Hash & num;
        Entry newEntry2 = newEntry.Next;
        newEntry.Next = entryArray[num3];
        entryArray[num3] = newEntry;
        newEntry = newEntry2;
      }
    }
    this.buckets = entryArray;
    this.mask = num;
  }
  private bool Matches(string text, SqlTextBuilder source, int offset, int length) {
    if (text.Length != length)
    {
      return false;
    }
    int j;
    // Only the scan direction differs between modes; after the length check both compare every
    // position.
    if (this.compareMode == 0)
    {
      for (j = 0; j < text.Length; j++)
      {
        if (source.d(offset + j) != text[j])
        {
          return false;
        }
      }
    }
    else
    {
      for (j = length - 1; j >= 0; j--)
      {
        if (source.d(offset + j) != text[j])
        {
          return false;
        }
      }
    }
    return true;
  }
  internal sealed class Entry
  {
    public string Text;
    public int Hash;
    public Entry Next;
    public Entry(string text, int hash, Entry next) {
      this.Text = text;
      this.Hash = hash;
      this.Next = next;
    }
  }
  
}
}
