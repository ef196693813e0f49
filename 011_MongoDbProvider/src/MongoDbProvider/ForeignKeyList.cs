/*
 * Array-backed collection of ForeignKeyInfo that starts empty. GetForeignKeys returns what
 * ForeignKeyLoader.J gives rather than the collection's own items.
 */
using EvdeFen.Sql;

namespace MongoDbProvider {
  internal class ForeignKeyList : ArrayBackedCollection<ForeignKeyInfo> {
    public ForeignKeyList()
      : base(new ForeignKeyInfo[0x0]) {
    }

    public ForeignKeyInfo[] GetForeignKeys() {
      return ForeignKeyLoader.J();
    }

    public override int WX(ForeignKeyInfo first, ForeignKeyInfo second) {
      return 0;
    }

    protected internal override string hs(ForeignKeyInfo item) {
      return null;
    }
  }
}
