/*
 * Holds a name that defaults to empty, a DataHelper.XL kind that defaults to W, and a ColumnInfo
 * and an ignored-types list that stay null until set. Because the fields are public, the getters
 * and setters are only one way to reach them, and they do no validation.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
  internal class TableSchemaState : Cl {
    public string Name = "";
    public DataHelper.XL Kind = DataHelper.XL.W;
    public ColumnInfo Column = null;
    public ItemList<string> IgnoredTypes = null;
    public string GetName() {
      string name = this.Name;
      return name;
    }
    public DataHelper.XL GetKind() {
      DataHelper.XL kind = this.Kind;
      return kind;
    }
    public ColumnInfo GetColumn() {
      ColumnInfo column = this.Column;
      return column;
    }
    public ItemList<string> GetIgnoredTypes() {
      ItemList<string> types = this.IgnoredTypes;
      return types;
    }
    public void SetName(string name) {
      this.Name = name;
    }
    public void SetKind(DataHelper.XL kind) {
      this.Kind = kind;
    }
    public void SetColumn(ColumnInfo column) {
      this.Column = column;
    }
    public void SetIgnoredTypes(ItemList<string> types) {
      this.IgnoredTypes = types;
    }
  }
}
