/*
 * Turns range-valued children into a series of concrete groups. AddFlattened and ReplaceChild set
 * the range flag and record the largest range count. Expand is called first with true to restart,
 * then with false, and each call yields the next group with no exhausted range child, or null when
 * done.
 */
using System.Collections.Generic;
namespace SqlFunctions {
	internal class GroupNode : QueryNode, INodeSet, INodeBuilder, IList<ColumnDescriptor>, ColumnDescriptor {
		private bool rangeBased;
		private int rangeCount = 0;
		private int rangeIndex = 0;
		public GroupNode(bool c, string f, INode g, int[] i, int[] j) : base(f, g, c, i, j) {
		}
		protected GroupNode(string c, INode f) : base(c, f) {
		}
		public override void AddFlattened(ColumnDescriptor c) {
			base.AddFlattened(c);
			if ((object)c is IRangeNode) {
				rangeBased = true;
				IRangeNode f = (IRangeNode)(object)c;
				int g = f.GetRangeCount();
				// Keeps the largest count seen, so children with ranges of 2 and 5 leave
				// rangeCount at 5.
				if (this.rangeCount < g) {
					this.rangeCount = g;
				}
			}
		}
		public override void ReplaceChild(IChildNode c, IChildNode f) {
			base.ReplaceChild(c, f);
			rangeBased = rangeBased || (object)f is WindowFunction;
		}
		public override bool IsRangeBased() {
			bool c = rangeBased;
			return c;
		}
		public INodeSet Expand(bool c) {
			if (!IsRangeBased()) {
				// A node without ranges expands to itself once, on the restarting call only.
				return c ? this : null;
			}
			if (c) {
				rangeIndex = 0;
			}
			if (rangeIndex >= this.rangeCount) {
				return null;
			}
			// With more than one step, a new node is cleared and refilled at each step; with one
			// step, this node is returned unchanged.
			bool f = this.rangeCount > 1;
			GroupNode g = f ? QueryNode.Create(this.ToArray(), this.GetLabel(), this.GetParent(), GetWeights(), GetOffsets()) : this;
			GroupNode i;
			do {
				i = g;
				if (f) {
					i.Clear();
				}
				using (ItemEnumerator<ColumnDescriptor> j = CreateEnumerator()) {
					while (j.MoveNext()) {
						ColumnDescriptor k = j.Current;
						ColumnDescriptor c2 = k;
						if ((object)k is IRangeNode) {
							IRangeNode m = (IRangeNode)(object)k;
							c2 = m.GetRangeValue(rangeIndex);
							// An exhausted range drops the whole step, and the loop moves on to
							// the next index.
							if (m.IsExhausted()) {
								i = null;
								break;
							}
						}
						if (f) {
							i.AddFlattened(c2);
						}
					}
				}
				rangeIndex++;
			}
			while (rangeIndex < this.rangeCount && i == null);
			return i;
		}
		public override void Accept(ISqlSourceMap c) {
			if (c == null || !IsRangeBased()) {
				return;
			}
			using (IEnumerator<INodeSet> q = c.GetKeys().GetEnumerator()) {
				while (q.MoveNext()) {
					INodeSet f = q.Current;
					using (IEnumerator<ColumnDescriptor> p = f.GetEnumerator()) {
						while (p.MoveNext()) {
							ColumnDescriptor g = p.Current;
							if ((object)g is IRangeNode && ((IRangeNode)(object)g).IsExhausted()) {
								// One exhausted range column invalidates the map entry for that
								// key.
								c.GetValue22(f).Invalidate();
								break;
							}
						}
					}
				}
			}
		}
	}
	internal class IndexNode : GroupNode {
		/// <summary>
		/// The same array serves as both weights and offsets.
		/// </summary>
		public IndexNode(int[] c) : base(true, "", (INode)null, c, c) {
		}
		public override int CompareWith(ColumnDescriptor c) {
			int f = this.CompareStructure((INodeBuilder)(IndexNode)(object)c);
			return f;
		}
	}
}
