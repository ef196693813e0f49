/*
 * Runs a continue element: the constructor resolves the element's name and rejects any attributes.
 * Visit calls context.o with itself, then always leaves by throwing BreakStatement, and calls
 * context.G in a finally block on the way out. Compile emits a thrown MIRORELContinueException for
 * a DefaultCodeBuilder and reports any other builder through NotSupported.
 */
namespace SqlFunctions
{
  internal sealed class BreakStatement : ScriptException
  {
    public BreakStatement(ElementNode node) : base("mirorel:break", "mirorel:break can only be used within a loop or call.", node)
    {
    }
  }
  internal sealed class ContinueStatement : IDocumentVisitor
  {
    private ElementNode element;
    private string name = null;
    public ContinueStatement(ElementNode node)
    {
      element = node;
      name = ContinueKeyword.ResolveName(node);
      // An element counts as attribute-free when cgh is null or cgh.T() returns zero; anything
      // else throws.
      bool noAttributes = node.cgh == null || node.cgh.T() == 0;
      if (!noAttributes)
        throw new ScriptException(this.GetName(), this.GetName() + " should not have any attributes.", element);
    }
    public void Visit(RequestContext context)
    {
      context.eG(element.P);
      context.o(this);
      // The throw always leaves the method, so the finally is the only place where context.G is
      // paired with the earlier context.o.
      try
      {
        throw new BreakStatement(element);
      }
      finally
      {
        context.G(this);
      }
    }
    public string GetName()
    {
      return name;
    }
    public void Compile(CodeBuilder builder)
    {
      if (builder is DefaultCodeBuilder)
      {
        WriteContinue((DefaultCodeBuilder)builder);
      }
      else
      {
        builder.NotSupported(this.GetName());
      }
    }
    private void WriteContinue(DefaultCodeBuilder builder)
    {
      // The element text is emitted ahead of the throw only when an element is held.
      if (element != null)
      {
        builder.AppendRaw(element).NewLine();
      }
      builder.Append("throw new MIRORELContinueException(null)").EndStatement();
    }
    internal static KeywordDefinition ContinueKeyword = new KeywordDefinition("continue", "mirorel:continue", "api:continue", "arc:continue", new string[] {});
  }
}
