/*
 * A NamedItemCollection of ForeignKeyInfo that starts empty, treats every pair of items as equal
 * in CompareItems, gives each item a null key name, and exports its items through ToArray.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
    internal class ForeignKeyList : NamedItemCollection<ForeignKeyInfo> {
        public ForeignKeyList() : base(new ForeignKeyInfo[] {
        }) {
        }

        public ForeignKeyInfo[] ToArray() {
            ForeignKeyInfo[] tmp0066 = this.items.ToArray();

            return tmp0066;
        }

        public override int CompareItems(ForeignKeyInfo a, ForeignKeyInfo b) {
            return 0;
        }

        protected internal override string GetKeyName(ForeignKeyInfo m) {
            return null;
        }
    }
}
