/*
 * Represents a continue keyword node, which must carry no attributes. When run, it records the
 * node's line as the current depth, sends a begin notice, throws a BreakException built from the
 * node, and always sends the end notice from the finally block. Serializing writes the node's
 * source and a throw statement, but only for a DefaultCodeBuilder; any other builder is told the
 * keyword is unsupported.
 */
namespace SqlFunctions {
  internal sealed class ContinueStatement : IDataBinding {
    private ScriptNode source;
    private string name = null;

    public ContinueStatement(ScriptNode a) {
      source = a;
      name = ContinueStatement.ContinueKeyword.QualifiedName(a);

      // Attributes are rejected in the constructor, so the error is raised when the node is bound
      // rather than when it runs.
      if (a.Attributes != null && a.Attributes.GetCount() != 0){
        throw new ParseFailure(GetKeywordName(), GetKeywordName() + " should not have any attributes.", this.source);
      }

    }

    public void Execute2(RequestContext a) {
      a.SetDepth(this.source.Line);
      a.NotifyBegin(this);
      try{
        throw new BreakException(this.source);
      }
      finally {
        a.NotifyEnd(this);
      }

    }

    public string GetKeywordName() {
      string q = name;

      return q;
    }

    public void Serialize(CodeBuilder a) {
      if (a is DefaultCodeBuilder){
        toRSBx((DefaultCodeBuilder) a);
      }
      else {
        a.Unsupported(GetKeywordName());
      }

    }

    private void toRSBx(DefaultCodeBuilder tcf) {
      if (this.source != null){
        tcf.WriteSource(this.source).NewLine();
      }

      tcf.Write("throw new MIRORELContinueException(null)").EndStatement();

    }

    internal static KeywordScope ContinueKeyword = new KeywordScope("continue", "mirorel:continue",
      "api:continue", "arc:continue", new string[0]);

  }
}
