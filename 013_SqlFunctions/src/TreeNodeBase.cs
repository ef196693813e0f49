/*
 * An abstract tree node that holds a key, a SQL statement and a list of child nodes, and links
 * upward to a source node through its base class. Forwarding visits the children before the node
 * itself, so a dispatcher sees the tree in post-order. Rendering first gives the executor the
 * tables of this node's statement, then emits the subtree starting at depth zero, then turns on
 * batching.
 */
namespace SqlFunctions {
    using EvdeFen.Sql;
    using System;

    internal abstract class TreeNodeBase<TKey> : ResultForwarder<TKey> {
        private ItemList<IVisitable<TKey>> children;
        private SqlStatement statement;
        private TKey key;

        protected abstract void EmitNode(int depth, IQueryExecutor executor);

        protected TreeNodeBase(TKey key, SqlStatement statement, IVisitable<TKey> source)
            : base(source) {
            this.children = new ItemList<IVisitable<TKey>>();
            this.statement = statement;
            this.key = key;
        }

        private SqlTable GetTable() {
            SqlTable table = this.ExtractTable(this.GetStatement());
            return table;
        }

        protected TKey GetKey() {
            TKey result = this.key;
            return result;
        }

        public ItemList<IVisitable<TKey>> GetChildren() {
            ItemList<IVisitable<TKey>> result = this.children;
            return result;
        }

        public SqlStatement GetStatement() {
            SqlStatement result = this.statement;
            return result;
        }

        protected int GetDepth() {
            int depth = 0;
            // Counts source links until a null source: a node with no source has depth 0, and a
            // node whose source has no source has depth 1.
            for (IVisitable<TKey> node = this.GetSource(); node != null; node = node.GetSource(), depth++) {
            }
            return depth;
        }

        protected void TryClearChildren() {
            // Any exception from ClearChildren, including one from an override, is swallowed, and
            // the list may be left partly cleared.
            try {
                this.ClearChildren(this.children);
            }
            catch (Exception) {
            }
        }

        protected virtual void ClearChildren(ItemList<IVisitable<TKey>> list) {
            list.Clear();
        }

        protected override void ForwardTo<TResult>(DispatcherBase<TResult, TKey> dispatcher) {
            using (SourceEnumerator<IVisitable<TKey>> enumerator = this.GetChildren().GetTypedEnumerator()) {
                while (enumerator.MoveNext()) {
                    enumerator.Current.Forward<TResult>(dispatcher);
                }
            }
            // The node is visited only after all its children have forwarded, so leaves reach the
            // dispatcher first.
            dispatcher.Visit(this, this.GetKey());
        }

        public void Render(IQueryExecutor executor) {
            this.WriteTableList(executor);
            // Emission starts at depth 0, while the table list is recorded at the source-chain
            // depth from GetDepth.
            this.EmitTree(0, executor);
            executor.SetBatching(true);
        }

        public void WriteTableList(IQueryExecutor executor) {
            ItemList<SqlTable> tables = this.CollectTables(executor, this.GetStatement());
            executor.SetTables(this.GetDepth(), tables);
        }

        private void EmitTree(int depth, IQueryExecutor executor) {
            IVisitable<TKey> child;
            using (SourceEnumerator<IVisitable<TKey>> enumerator = this.GetChildren().GetTypedEnumerator()) {
                while (enumerator.MoveNext()) {
                    child = enumerator.Current;
                    // Children that are not TreeNodeBase with the same key type are skipped here
                    // but still take part in forwarding.
                    if (child is TreeNodeBase<TKey>) {
                        ((TreeNodeBase<TKey>)child).EmitTree(depth + 1, executor);
                    }
                }
            }
            // Runs after every child's subtree, so deeper nodes are emitted first, each child at
            // its parent's depth plus one.
            this.EmitNode(depth, executor);
        }

        /// <summary>
        /// The default returns at most one table, taken from the stored statement through
        /// ExtractTable, and an empty list when that table is null.
        /// </summary>
        protected virtual ItemList<SqlTable> CollectTables(IQueryExecutor executor, SqlStatement statement) {
            ItemList<SqlTable> tables = new ItemList<SqlTable>();
            SqlTable table = this.GetTable();
            ItemList<SqlTable> result;
            if (table != null) {
                tables.Add(table);
            }
            result = tables;
            return result;
        }

        protected virtual SqlTable ExtractTable(SqlStatement statement) {
            SqlTable table = statement.GetTable();
            return table;
        }
    }
}
