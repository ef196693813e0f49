/*
 * Abstract base whose subclasses report a table's depth and build a TreeNode for a table at a
 * given index. Each instance creates its own private DialectSettings holding defaults: keyword
 * "PERIOD", separator ".", quoting off and no alias position table.
 */
namespace SqlFunctions {
    internal abstract class IdentifierDialect {
        private IdentifierDialect.DialectSettings settings;

        protected internal abstract int GetTableDepth(EvdeFen.Sql.SqlTable table);

        protected internal abstract TreeNode BuildNode(EvdeFen.Sql.SqlTable table, int idx);

        public IdentifierDialect() {
            this.settings = new IdentifierDialect.DialectSettings();
        }

        private sealed class DialectSettings {
            public string keyword;
            public string separator;
            public bool useQuotes;
            public TypedHashtable<string, int> aliasPositions;

            public DialectSettings() {
                this.keyword = "PERIOD";
                this.separator = ".";
                this.useQuotes = false;
                this.aliasPositions = null;
            }
        }
    }
}
