/*
 * A list of column values that also serves as an IMapper row, flattening nested rows into itself
 * as values are added. Besides the items it keeps three counters. mHashCode, reported by GetCount,
 * starts at the constructor size and grows through AddRange instead of tracking the item count.
 * mLevel is reported by GetRowCount, and mCurrentIndex is the depth, which each nested copy raises
 * by one. ComputeHash mixes mHashCode into the element hash; GetHashCode uses the elements alone.
 */
using System;
namespace SqlFunctions
{

internal class ExpressionList
	: RecordList<ColumnDescriptor>, IMapper
{
	private int mHashCode;

	/// <summary>
	/// A top-level list has depth 1.
	/// </summary>
	private int mCurrentIndex = 1;

	private int mLevel = 0;

	/*
	 * The id of this instance.
	 */
	private int mId = sIdCount++;

	/**
	 * Create an instance with specified size.
	 * @param size the size of the record. The size CAN grow later as required.
	 */
	public ExpressionList(int size)
	{
		mHashCode = size;
        mLevel = size;
        this.mCurrentIndex = 1;
    }

	/**
	 * Constructs a list containing the elements of another list and the specified index number.
	 * @param inResultRecord The result record.
	 * @param inIndex int The index.
	 */
	protected ExpressionList(IMapper inResultRecord, int inIndex)
	{
		// Copies the source's items, flattened, plus its count and row count; the depth comes from
		// inIndex.
		foreach(ColumnDescriptor recordObject in inResultRecord)
		{
			this.AddFlattened(recordObject);
		}
		mHashCode = inResultRecord.GetCount();
		this.mLevel = inResultRecord.GetRowCount();
		this.mCurrentIndex = inIndex;
	}

	public int GetCount() { return mHashCode; }
	public int GetDepth() { return mCurrentIndex; }
	public int GetRowCount() { return mLevel; }
	public void SetRowCount(int level) { this.mLevel = level; }
	protected virtual ExpressionList CreateNested()
	{
		/*-----------------------------------------------------
		 * Create a new instance with current plusIndex
		 *-----------------------------------------------------*/
		ExpressionList newRecord = new ExpressionList(this, this.mCurrentIndex + 1);

		return newRecord;
	}
	public IMapper CreateNestedList()
	{
		IMapper newRecord = this.CreateNested();

		return newRecord;
	}

	public virtual void AddFlattened(ColumnDescriptor inObject)
	{
		// Only one level is flattened: items of a nested IMapper are added as they are, even if
		// they are IMapper themselves.
		if (inObject is IMapper)
		{
			foreach (ColumnDescriptor aggregateObject in (IMapper) inObject)
			{
				Add(aggregateObject);
			}
		}
		else
		{
			Add(inObject);
		}
	}

	public void InsertFirst(ColumnDescriptor inObject) { InsertAt(0, inObject); }

	public override int GetHashCode()
	{
		int result = 1;
		ItemEnumerator<ColumnDescriptor> items = CreateEnumerator();
		try
		{
			while (items.MoveNext())
			{
				object iObject = items.Current;
				result = 31 * result + (iObject == null ? 0 : iObject.GetHashCode());
			}
		}
		finally
		{
			if (items != null)
			{
				((IDisposable)items).Dispose();
			}
		}
		return result;
	}

	/*-----------------------------------------------------
	 * Rehashing algorithm
	 *-----------------------------------------------------*/
	private static int sIdCount = 0;

	private static long mHashSequence = 0xfffffffbL;

	private long getHash(long value)
	{
		// Below the modulus, returns the value squared modulo it, mirrored to the modulus minus
		// that for values above half the modulus. Larger values pass through. Example: getHash(3)
		// is 9.
		if (value < mHashSequence)
		{
			long k = value*value%mHashSequence;
			return (value <= mHashSequence/2) ? k : (mHashSequence - k);
		}

		return value;
	}

	/*-----------------------------------------------------
	 * The exact clone hashing algorithm
	 *-----------------------------------------------------*/
	public int ComputeHash()
	{
		int result = mHashCode + 1;
		ItemEnumerator<ColumnDescriptor> items = CreateEnumerator();
		try
		{
			while (items.MoveNext())
			{
				Object iObject = items.Current;
				result = 31 * result + (iObject == null ? 0 : iObject.GetHashCode());
			}
		}
		finally
		{
			if (items != null)
			{
				((IDisposable)items).Dispose();
			}
		}
		return result;
	}

	public void AddRange(IMapper inRecord)
	{
		foreach (ColumnDescriptor recordObject in inRecord)
		{
			this.AddFlattened(recordObject);
		}
		// Example: a record with GetCount 3 gives getHash(3) = 9, then getHash(1000009) =
		// 3585588569. The int cast wraps that to -709378727 before it is added.
		mHashCode += (int) this.getHash(this.getHash(inRecord.GetCount()) + 1000000);
	}

	public object GetHashValue()
	{
		object result = GetHashCode();
		return result;
	}

	public int GetInstanceId()
	{
		return mId;
	}
}
}
