/*
 * Base for composite expression nodes. It holds children and an optional parent, and compares
 * nodes by structure using per-position weights and offsets. Prepare pads both arrays to one entry
 * per child before CompareStructure indexes them. Copy, MapChildren and ReduceChildren rebuild a
 * node as a new parentless GroupNode with the same label and arrays, and refill it child by child
 * through AddFlattened. Flag queries climb the parent chain, and the root answers false. Each
 * instance takes a sequential number from a static counter at construction.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;
namespace SqlFunctions {
	internal abstract class QueryNode : ExpressionList, IChildNode, INode, IMatchable, INodeBuilder, IList<ColumnDescriptor>, ColumnDescriptor {
		private INode parent;
		private bool ignoreCount;
		private string label;
		private int[] weights;
		private int[] offsets;
		public static GroupNode Create(bool c, string f, INode g, int[] i, int[] j) {
			GroupNode k = new GroupNode(c, f, g, i, j);
			return k;
		}
		private int position = -1;
		protected QueryNode(string c, INode f, bool g, int[] i, int[] j) : base(instanceCounter++) {
			parent = f;
			this.ignoreCount = g;
			label = c;
			weights = i;
			this.offsets = j;
		}
		protected QueryNode(string c, INode f) : this(c, f, false, (int[])null, (int[])null) {
		}
		protected QueryNode(string c, INode f, bool g) : this(c, f, g, (int[])null, (int[])null) {
		}
		/// <summary>
		/// Returns the array unchanged when it already covers every item. Otherwise it copies the
		/// existing entries and fills the rest with 1, so {3,2} with four items becomes {3,2,1,1},
		/// and null becomes all ones.
		/// </summary>
		private int[] PadWeights(int[] c) {
			if (c != null && !(c.Length < this.CountItems())) {
				return c;
			}
			int[] f = new int[this.CountItems()];
			int g = 0;
			if (c != null) {
				for (; g < c.Length; g++) {
					f[g] = c[g];
				}
			}
			for (; g < f.Length; g++) {
				f[g] = 1;
			}
			return f;
		}
		/// <summary>
		/// Returns the ignoreCount flag, not an array; Expand passes it on as the copy's flag.
		/// </summary>
		protected bool ToArray() {
			bool c = this.ignoreCount;
			return c;
		}
		protected int[] GetWeights() {
			int[] c = weights;
			return c;
		}
		protected int[] GetOffsets() {
			int[] c = this.offsets;
			return c;
		}
		public void Ignore(object c) {
		}
		public bool ContainsAny(object c) {
			INode f;
			if (c == null) {
				return false;
			}
			// Searches a snapshot list of the children, so a null argument or an empty node yields
			// false.
			ItemEnumerator<IChildNode> j = this.ToChildList().CreateEnumerator();
			try {
				for (; j.MoveNext(); ) {
					f = j.Current;
					if (((IMatchable)f).ContainsAny(c)) {
						return true;
					}
				}
			}
			finally {
				if (j != null) {
					((IDisposable)j).Dispose();
				}
			}
			return false;
		}
		public bool ContainsAny(RecordList<object> c) {
			object f;
			if (c == null) {
				return false;
			}
			ItemEnumerator<object> j = c.CreateEnumerator();
			try {
				for (; j.MoveNext(); ) {
					f = j.Current;
					// True as soon as any element of the list is contained in some child.
					if (ContainsAny(f)) {
						return true;
					}
				}
			}
			finally {
				if (j != null) {
					((IDisposable)j).Dispose();
				}
			}
			return false;
		}
		public virtual INodeBuilder Copy(bool c) {
			// The copy has no parent and no children; callers add children afterwards.
			INodeBuilder f = Create(c, label, null, weights, this.offsets);
			return f;
		}
		public INode GetParent() {
			INode c = parent;
			return c;
		}
		public virtual void ReplaceChild(IChildNode c, IChildNode f) {
			// A null old child means append. Otherwise the new child takes the old one's index,
			// found by reference, and nothing changes if it is absent.
			if (c == null) {
				Add(f);
				return;
			}
			int g = 0;
			ItemEnumerator<ColumnDescriptor> k = CreateEnumerator();
			try {
				for (; k.MoveNext(); ) {
					ColumnDescriptor i = k.Current;
					if ((object)i == (object)c) {
						Remove(c);
						InsertAt(g, f);
						// Returns right after the list changes, so the enumerator is never
						// advanced over the altered list.
						return;
					}
					g++;
				}
			}
			finally {
				if (k != null) {
					((IDisposable)k).Dispose();
				}
			}
		}
		public bool AllChildrenPass() {
			ItemEnumerator<ColumnDescriptor> g = CreateEnumerator();
			try {
				while (g.MoveNext()) {
					ColumnDescriptor c = g.Current;
					if (!((INode)(object)c).AllChildrenPass()) {
						return false;
					}
				}
			}
			finally {
				if (g != null) {
					((IDisposable)g).Dispose();
				}
			}
			// An empty node passes.
			return true;
		}
		public virtual bool IsTerminal() {
			bool c = false;
			return c;
		}
		public virtual bool IsOptional() {
			bool c = false;
			return c;
		}
		public bool IsEmpty() {
			bool c = false;
			return c;
		}
		public bool IsMultiValued() {
			bool c = false;
			return c;
		}
		public bool HasFlaggedAncestor() {
			bool c = this.GetParent() != null && this.GetParent().HasFlaggedAncestor();
			return c;
		}
		public bool HasMarkedAncestor() {
			bool c = this.GetParent() != null && this.GetParent().HasMarkedAncestor();
			return c;
		}
		public virtual bool IsRangeBased() {
			// Unless overridden, range status comes from the nearest ancestor; a node without a
			// parent is not range-based.
			bool c = this.GetParent() != null && this.GetParent().IsRangeBased();
			return c;
		}
		public virtual void Visit(ISqlSourceMap c) {
		}
		public void Prepare(IJoinPlan c) {
			// Pads both arrays before recursing into the children.
			weights = this.PadWeights(weights);
			this.offsets = this.PadWeights(this.offsets);
			ItemEnumerator<ColumnDescriptor> g = CreateEnumerator();
			try {
				for (; g.MoveNext(); ) {
					ColumnDescriptor f = g.Current;
					((INode)(IChildNode)(object)f).Prepare(c);
				}
			}
			finally {
				if (g != null) {
					((IDisposable)g).Dispose();
				}
			}
		}
		public ColumnDescriptor MapChildren(IMapper c) {
			// Keeps this node's ignoreCount, while ReduceChildren always copies with false.
			INodeBuilder f = Copy(this.ignoreCount);
			ItemEnumerator<ColumnDescriptor> k = CreateEnumerator();
			try {
				for (; k.MoveNext(); ) {
					ColumnDescriptor g = k.Current;
					ColumnDescriptor i = ((INode)(IChildNode)(object)g).MapChildren(c);
					f.AddFlattened(i);
				}
			}
			finally {
				if (k != null) {
					((IDisposable)k).Dispose();
				}
			}
			ColumnDescriptor j = f;
			return j;
		}
		public ColumnDescriptor Identity(IMapper c) {
			ColumnDescriptor f = this;
			return f;
		}
		public ColumnDescriptor ReduceChildren(IMapper c) {
			INodeBuilder f = Copy(false);
			ItemEnumerator<ColumnDescriptor> j = CreateEnumerator();
			try {
				for (; j.MoveNext(); ) {
					ColumnDescriptor g = j.Current;
					f.AddFlattened(((INode)(IChildNode)(object)g).Identity(c));
				}
			}
			finally {
				if (j != null) {
					((IDisposable)j).Dispose();
				}
			}
			ColumnDescriptor i = f;
			return i;
		}
		public void IgnoreValue(object c) {
		}
		public void IgnoreKey(object c) {
		}
		public bool AllChildrenReady() {
			ItemEnumerator<ColumnDescriptor> g = CreateEnumerator();
			try {
				while (g.MoveNext()) {
					ColumnDescriptor c = g.Current;
					if (!c.AllChildrenReady()) {
						return false;
					}
				}
			}
			finally {
				if (g != null) {
					((IDisposable)g).Dispose();
				}
			}
			return true;
		}
		public virtual int CompareWith(ColumnDescriptor c) {
			// Any node ranks before null, and otherwise the hash codes are subtracted.
			int f = c == null ? int.MaxValue : GetHashCode() - c.GetHashCode();
			return f;
		}
		public int CompareStructure(INodeBuilder c) {
			if (c == null) {
				return int.MaxValue;
			}
			if ((object)this == (object)c) {
				return 0;
			}
			int f = 0;
			// Walks only the positions that both lists share.
			while (f < this.CountItems() && f < c.Count) {
				ColumnDescriptor i = GetAt(f);
				ColumnDescriptor g = c.GetAt(f);
				int j = i.CompareWith(g);
				if (j != 0) {
					// The first differing position decides. With weight 3, offset 2, a child
					// result of -1 and neither child ready, the result is -6.
					j *= weights[f];
					if (!g.AllChildrenReady() && !i.AllChildrenReady()) {
						j *= this.offsets[f];
					}
					return j;
				}
				f++;
			}
			// When all shared positions match, size decides unless counts are ignored: 3 items
			// against 5 gives -2.
			int k = (!this.ignoreCount) ? (this.GetCount() - c.GetCount()) : 0;
			return k;
		}
		public int GetDefaultCode() {
			int c = ValueOperations.ValueTypeCode.Null.GetOrdinal();
			return c;
		}
		public int DefaultPriority() {
			int c = -99;
			return c;
		}
		public RecordList<IChildNode> ToChildList() {
			RecordList<IChildNode> c = new RecordList<IChildNode>();
			ItemEnumerator<ColumnDescriptor> i = CreateEnumerator();
			try {
				for (; i.MoveNext(); ) {
					ColumnDescriptor f = i.Current;
					c.Add((IChildNode)(object)f);
				}
			}
			finally {
				if (i != null) {
					((IDisposable)i).Dispose();
				}
			}
			RecordList<IChildNode> g = c;
			return g;
		}
		public string GetTypeName() {
			string c = null;
			return c;
		}
		public string GetAlias2() {
			string c = null;
			return c;
		}
		public int GetPosition() {
			int c = position;
			return c;
		}
		public void SetPosition(int c) {
			position = c;
		}
		public void Reserve(int c) {
		}
		public int GetMaxSize() {
			int c = int.MaxValue;
			return c;
		}
		public ColumnInfo GetColumnInfo(int c, int f) {
			// An index outside the children describes the node itself, with a null alias replaced
			// by an empty string; a valid index delegates to that child at index 0.
			if (f < 0 || f >= this.CountItems()) {
				string g = this.GetAlias2();
				if (g == null) {
					g = "";
				}
				ColumnInfo i = new MetaInfo(c, "", "", g, g, this.GetLabel(), GetTypeName(), 13, 0, this.CountItems(), 0, 0, false, false, false, true, true, false, false, null, null, null);
				return i;
			}
			ColumnInfo j = ((IChildNode)(object)GetAt(f)).GetColumnInfo(c, 0);
			return j;
		}
		public string GetLabel() {
			string c = label;
			return c;
		}
		public INode[] CollectLeaves() {
			RecordList<INode> c = new RecordList<INode>();
			ItemEnumerator<IChildNode> m = this.ToChildList().CreateEnumerator();
			try {
				for (; m.MoveNext(); ) {
					INode g = m.Current;
					// Leaves are gathered child by child in order, so the result is the
					// concatenation of each child's leaves.
					INode[] i = g.CollectLeaves();
					INode[] w = i;
					int y = 0;
					while (y < w.Length) {
						INode j = w[y];
						c.Add(j);
						y++;
					}
				}
			}
			finally {
				if (m != null) {
					((IDisposable)m).Dispose();
				}
			}
			INode[] k = c.ToTypedArray(typeof(INode));
			return k;
		}
		public bool IsSameAs(INode c) {
			// Labels are compared first, and structural equivalence is checked only when they
			// match.
			if (!StringUtil.NamesEqual(this.GetLabel(), c.GetLabel())) {
				return false;
			}
			bool f = ExpressionBase.AreEquivalent(this, c);
			return f;
		}
		public void Attach(ColumnDescriptor c) {
		}
		public ColumnDescriptor GetPrevious() {
			ColumnDescriptor c = null;
			return c;
		}
		public virtual bool IsVariadic() {
			bool c = false;
			return c;
		}
		public bool IsNullable() {
			bool c = false;
			return c;
		}
		public void SetWeights(int[] c, int[] f) {
			// The arrays are stored as given and are padded only when Prepare next runs.
			weights = c;
			this.offsets = f;
		}
		public virtual void Accept(ISqlSourceMap c) {
		}
		private static int instanceCounter = 0;
	}
}
