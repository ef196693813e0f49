/*
 * Collections used when grouping and mapping expressions. KeyedSortedMap keeps its entries sorted
 * by the keys' structural comparison, and ColumnAliasMap2 builds on it to map node sets to row
 * lists, storing null keys under one shared placeholder key. ExpressionList2 carries a flag and an
 * owner key into each nested list it creates. NestedEntryIndex groups mapper entries per integer
 * key, dropping entries with the same count and depth.
 */
using System.Collections.Generic;

namespace SqlFunctions
{
	internal class KeyedSortedMap<TKey, TValue> : OrderedStore<TKey, TValue>, IKeyedCollection<TKey, TValue> where TKey : INodeBuilder
	{
		public KeyedSortedMap() : base(new KeyComparer())
		{
		}

		#region IKeyedCollection Members

		public System.Collections.Generic.ICollection<TKey> GetKeys()
		{
			System.Collections.Generic.ICollection<TKey> keys = Keys;

			return keys;
		}

		public System.Collections.Generic.ICollection<TValue> GetValues()
		{
			System.Collections.Generic.ICollection<TValue> self = Values;

			return self;
		}

		#endregion

		/**
		 * Compares keys by their structure, placing null first.
		 */
		public sealed class KeyComparer : System.Collections.Generic.IComparer<TKey>
		{
			public int Compare(TKey x, TKey y)
			{
				// A null x sorts before any non-null y; int.MinValue + 1 is negative yet can still
				// be negated without overflow. A non-null x is compared by its own
				// CompareStructure, including against null.
				int result = (x == null) ? (y == null) ? 0 : int.MinValue + 1 : x.CompareStructure(y); 

				return result;
			}
		}
	}

	/// <summary>
	/// A sorted map keyed by node sets, with a stand-in key for null
	/// </summary>
	internal class ColumnAliasMap2 : KeyedSortedMap<INodeSet, ISqlRowList>, ISqlSourceMap, IKeyedCollection<INodeSet, ISqlRowList>
	{
		/// <summary>
		/// One shared instance, so every null key passed in lands on the same entry.
		/// </summary>
		private static GroupNode pseudoNullKey = new PseudoNullKey();

		#region ISqlSourceMap Members

		public void TryAddEntry(INodeSet key, ISqlRowList rows)
		{
			if (key == null) {
				key = pseudoNullKey;			
			}

			// The first row list stored for a key is kept; later adds for that key are ignored.
			if (!ContainsKey(key)) {
				Add(key, rows);			
			}
		}

		public ISqlRowList GetEntry(INodeSet expression)
		{
			if (expression == null) {
				expression = pseudoNullKey;			
			}

			ISqlRowList v = GetValue22(expression);

			return v;
		}

		public void RemoveKeys(RecordList<INodeSet> collection)
		{
			// A null collection removes every entry rather than none.
			if (collection == null) {
				Clear();			
			} else {
				foreach (INodeSet expr in collection) {
					Remove(expr == null ? pseudoNullKey : expr);
				}
			}
		}

		public bool IsEmpty()
		{
			bool empty = (Count == 0);
			return empty;
		}

		#endregion

		/// <summary>
		/// Stands in for a null key
		/// </summary>
		private sealed class PseudoNullKey : GroupNode
		{
			public PseudoNullKey() : base("pseudonull", null)
			{
			}

			public override int GetHashCode()
			{
				int hash = 0;
				return hash;
			}
		}
	}

	/// <summary>
	/// Expression list that carries a flag and the key it belongs to
	/// </summary>
	internal class ExpressionList2 : ExpressionList, ISqlRowList, IMapper
	{
		private bool flagged;
		private INodeSet key;

		public ExpressionList2(int size, bool flag, INodeSet owner) : base (size)
		{
			flagged = flag;
			key = owner;
		}

		private ExpressionList2(ExpressionList2 self, int depth) : base (self, depth)
		{
			flagged = self.flagged;
			key = self.key;
		}

		/**
		 * Returns the flag set when the list was created.
		 */
		public bool IsFlagged()
		{
			bool result = flagged;

			return result;
		}

		public void ClearFlag()
		{
			flagged = false;
		}

		/**
		 * Returns the key the list belongs to.
		 */
		public INodeSet GetKey()
		{
			INodeSet result = key;

			return result;
		}

		protected override ExpressionList CreateNested()
		{
			// Nested lists inherit the flag and key and sit one depth deeper.
			ExpressionList nested = new ExpressionList2(this, GetDepth() + 1);

			return nested;
		}
	}

	/// <summary>
	/// Case-insensitive string comparer.
	/// </summary>
	internal class CaseInsensitiveComparer : System.Collections.Generic.IComparer<string>
	{
		#region IComparer<string> Members

		public int Compare(string x, string y)
		{
			// Compares with the current culture, ignoring case.
			int result = string.Compare(x, y, true);

			return result;
		}

		#endregion
	}

	internal class NestedEntryIndex : System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<int, IMapper>>
	{
		public void AddEntry(int key, IMapper entry)
		{
			System.Collections.Generic.Dictionary<int, IMapper> entries;
			// Packs count and depth into one id, e.g. count 5 at depth 2 gives 20000005; an entry
			// whose id already exists under the key is not added again.
			int id = entry.GetCount() + (entry.GetDepth() * 10000000);
			bool present = ContainsKey(key);

			if (present) {
				entries = base[key];

				if (entries.ContainsKey(id)) {
					return;				
				}
			} else {
				entries = new System.Collections.Generic.Dictionary<int, IMapper>();
				Add(key, entries);
			}

			entries.Add(id, entry);
		}

		public RecordList<IMapper> GetAllEntries()
		{
			RecordList<IMapper> all = new RecordList<IMapper>();

			// The result order follows the dictionaries' enumeration order.
			foreach (System.Collections.Generic.Dictionary<int, IMapper> map in Values) {
				foreach (IMapper att in map.Values) {
					all.Add(att);				
				}
			}

			RecordList<IMapper> result = all;

			return result;
		}
	}
}
