/*
 * Runs a default element, either by visiting its children or by compiling them. The constructor
 * checks the parent with RuleValidator and throws a ScriptException when the element may not sit
 * under that parent. Visit runs each child's attached visitor in document order, reports any
 * LogException through context.F before rethrowing it, and always calls context.G at the end.
 * Compile writes a line comment naming the element and then compiles the children the same way.
 */
namespace SqlFunctions
{
  internal sealed class DefaultStatement : IDocumentVisitor
  {
    private ElementNode element;
    private string name = null;

    internal static KeywordDefinition DefaultKeyword = new KeywordDefinition("default", "mirorel:default", "api:default", "arc:default", new string[] {});

    public DefaultStatement(ElementNode node)
    {
      element = node;
      name = DefaultKeyword.ResolveName(node);
      // StatementFactory.Create is called on the parent before the check, and its result is not
      // kept.
      StatementFactory.Create(element.K());
      if (!RuleValidator.i.K(element.K().e()))
      {
        throw new ScriptException(this.GetName(), this.GetName() + " cannot be a child of " + element.K().x() + ".", element);
      }
    }
    public void Visit(RequestContext context)
    {
      context.eG(element.P);
      context.o(this);
      try
      {
        try
        {
          ValueList children = element.W();
          IValueSource iterator = children.x();
          while (iterator.YO())
          {
            ElementNode child = (ElementNode)iterator.Yi();
            // Children with no visitor in cgp are skipped in both Visit and WriteChildren.
            IDocumentVisitor visitor = (IDocumentVisitor)child.cgp;
            if (visitor != null)
            {
              visitor.Visit(context);
            }
          }
        }
        catch (LogException error)
        {
          context.F((IDocumentVisitor)this, error);
          // The bare throw rethrows the original exception with its stack trace after context.F
          // has seen it.
          throw;
        }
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
        WriteChildren((DefaultCodeBuilder)builder);
      }
      else
      {
        builder.NotSupported(this.GetName());
      }
    }
    private void WriteChildren(DefaultCodeBuilder builder)
    {
      builder.LineComment(this.GetName()).NewLine();
      ValueList children = element.W();
      IValueSource iterator = children.x();
      while (iterator.YO())
      {
        ElementNode child = (ElementNode)iterator.Yi();
        IDocumentVisitor visitor = (IDocumentVisitor)child.cgp;
        if (visitor != null)
        {
          visitor.Compile(builder);
        }
      }
    }
  }
}
