/*
 * Tree node that holds a payload, column metadata and a list of child nodes.
 */
using EvdeFen.Sql;

namespace MongoDbProvider {
  /// <summary>
  /// A node that holds a payload and a list of child nodes.
  /// </summary>
  internal partial class ResultNode {
    protected internal object payload;
    private EvdeFen.Sql.ColumnInfo column;
    private ResultNode.fv details;

    internal ResultNode() {
    }

    public virtual int ChildCount() {
      return children.MW();
    }

    public virtual ResultNode GetChild(int index) {
      return children.sV(index);
    }

    public virtual void AddChild(ResultNode child) {
      this.children.Add(child);
    }

    /// <summary>
    /// The copy is shallow: payload, column, details and the children list are shared, so AddChild
    /// on a clone also adds to the original's children.
    /// </summary>
    public virtual ResultNode Clone() {
      ResultNode duplicate = new ResultNode();
      duplicate.CopyFrom(this);
      return duplicate;
    }

    protected internal void CopyFrom(ResultNode original) {
      this.payload = original.payload;
      this.column = original.column;
      this.details = original.details;
      this.payload = original.payload;
      this.children = original.children;
    }

    /// <summary>
    /// Starts empty for every new node; CopyFrom replaces it with the source node's list.
    /// </summary>
    private ItemList<ResultNode> children = new ItemList<ResultNode>();
  }
}
