/*
 * Visitor base that drops null nodes and hands each non-null node to the subclass's VisitNode,
 * while keeping a wrapped visitor that subclasses reach through GetInner.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
	internal abstract class DelegatingVisitor<TResult> : IVisitor<TResult> {

		private IVisitor<TResult> inner;

		protected abstract void VisitNode<TNode>(VisitorNode<TNode, TResult> node);

		public DelegatingVisitor(IVisitor<TResult> inner) {
			this.inner = inner;
		}

		public void Visit<TNode>(VisitorNode<TNode, TResult> node) {
			if (node != null) {
				this.VisitNode<TNode>(node);
			}
		}

		public IVisitor<TResult> GetInner() {
			return inner;
		}
	}
}
