/*
 * Abstract base whose subclasses supply a table's column count and the ResultNode for a column
 * index. Each instance gets its own separator settings: name "PERIOD", separator ".", disabled and
 * with no lookup table.
 */
using EvdeFen.Sql;

namespace MongoDbProvider {
  internal abstract class ReferenceBuilder {

    protected internal abstract int CountColumns(SqlTable table);
    protected internal abstract ResultNode GetColumnNode(SqlTable table, int column);

    private SeparatorSettings settings;

    public ReferenceBuilder() {
      this.settings = new SeparatorSettings();
    }

    private sealed class SeparatorSettings {
      public string separatorName;
      public string separator;
      public bool isEnabled;
      public TypedHashtable<string, int> lookup;

      public SeparatorSettings() {
        this.separatorName = "PERIOD";
        this.separator = ".";
        this.isEnabled = false;
        this.lookup = null;
      }
    }
  }
}
