/*
 * Serializes a list of merged JSON elements into a single text, writing each element in order and
 * pretty-printing when the flag is set.
 */
namespace SqlFunctions {

 internal class JsonStreamAggregates {
    private ValueList mergedNode;
    protected internal bool WriteRoot = false;
    protected internal bool WriteNames = false;
    protected internal bool PrettyPrint = true;

    public JsonStreamAggregates() {
     this.mergedNode = new ValueList();
    }

    public override string ToString() {
      SqlTextBuilder sb = new SqlTextBuilder();
      for(int i = 0; i < this.mergedNode.T(); i++) {
        ((JsonElement) this.mergedNode.S(i)).WriteTo("", sb, this.PrettyPrint);
      }

      string ret;
      // An output that is only an empty array or empty object becomes an empty string.
      if (sb.ToString().Equals("[]") || sb.ToString().Equals("{}")) {
        ret = "";
      } else {
        ret = sb.ToString();
      }

      return ret;
    }
 }
}
