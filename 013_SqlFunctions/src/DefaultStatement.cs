/*
 * Represents a default keyword node, which must sit directly under a select element; otherwise the
 * constructor throws a ParseFailure naming the actual parent. When run, it executes each child
 * node's binding in order, skips children that have none, and wraps the work in begin and end
 * notices. A DetailedException from a child is reported against this statement and then rethrown,
 * and the end notice is sent in every case. Serializing writes a comment with the keyword name,
 * followed by each child's own code, and only a DefaultCodeBuilder is supported.
 */
namespace SqlFunctions {
  internal sealed class DefaultStatement : IDataBinding {
    private ScriptNode servSuper;
    private string name = null;

    public DefaultStatement(ScriptNode ase) {
      servSuper = ase;
      this.name = DefaultStatement.DefaultKeyword.QualifiedName(ase);
      OperationFactory.Create(servSuper.GetParent());
      if (!SelectElement.Keywords.Matches(servSuper.GetParent().GetName())){
        throw new ParseFailure(GetKeywordName(), GetKeywordName() + " cannot be a child of " + servSuper.GetParent().GetQualifiedName() + ".", servSuper);
      }
    }

    public void Execute2(RequestContext tec) {
      tec.SetDepth(servSuper.Line);
      tec.NotifyBegin(this);

      try {
        try {
          ObjectList children = servSuper.GetChildren();
          IObjectHolder ie = children.CreateIterator();
          while (ie.IsDirty()){
            ScriptNode ase = (ScriptNode) ie.GetObject();
            IDataBinding exec = (IDataBinding) ase.Binding;
            if (exec != null){
              exec.Execute2(tec);
            }
          }
        }
        catch (DetailedException oe) {
          tec.ReportError(this, oe);
          // A bare throw rethrows the same exception with its stack trace, so enclosing statements
          // also see and report it.
          throw;
        }
      }
      finally {
        tec.NotifyEnd(this);
      }
    }

    public string GetKeywordName() {
      string rs = this.name;

      return rs;
    }

    public void Serialize(CodeBuilder tf) {
      if (tf is DefaultCodeBuilder){
        fromRSBx((DefaultCodeBuilder) tf);
      }
      else {
        tf.Unsupported(GetKeywordName());
      }

    }

    private void fromRSBx(DefaultCodeBuilder tcf) {
      tcf.WriteComment(GetKeywordName()).NewLine();

      ObjectList children = servSuper.GetChildren();
      IObjectHolder ie = children.CreateIterator();
      while (ie.IsDirty()){
        ScriptNode ase = (ScriptNode) ie.GetObject();
        IDataBinding fp = (IDataBinding) ase.Binding;
        if (fp != null){
          fp.Serialize(tcf);
        }
      }
    }

    internal static KeywordScope DefaultKeyword = new KeywordScope("default", "mirorel:default",
      "api:default", "arc:default", new string[0]);
  }
}
