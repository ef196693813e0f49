/*
 * Builds a finally block from a script element: construction checks where it sits, Visit runs each
 * child's visitor in order, and Compile emits the children through a DefaultCodeBuilder.
 */
namespace SqlFunctions
{
	internal sealed class FinallyElement : IDocumentVisitor {

		private ElementNode element;
		private string name = null;

		public FinallyElement(ElementNode node) {
			this.element = node;
			name = Descriptor.ResolveName(node);
			StatementFactory.Create(this.element.K());
			// Placement is allowed only when the node returned by element.K() matches one of the
			// four call, item-parent, render or script descriptors; StatementFactory.Create runs
			// on that node before the check.
			bool allowed = CallKeyword.Definition.Matches(this.element.K().e())
				|| ItemParentRules.byw.Matches(this.element.K().e())
				|| RenderKeyword.Info.Matches(this.element.K().e())
				|| ScriptElement.ScriptTagDescriptor.Matches(this.element.K().e());
			if (!allowed)
				throw new ScriptException(this.GetName(), this.GetName() + " is not allowed as a child of " + this.element.K().x() + ".", this.element);
		}

		public void Visit(RequestContext context) {
			context.eG(this.element.P);
			context.o(this);
			try {
				try {
					ValueList children = this.element.W();
					IValueSource iterator = children.x();
					while (iterator.YO()) {
						ElementNode child = (ElementNode)iterator.Yi();
						IDocumentVisitor visitor = (IDocumentVisitor)child.cgp;
						if (visitor != null)
							visitor.Visit(context);
					}
				} catch (LogException ex) {
					// A LogException from any child is handed to context.F with this visitor and
					// then rethrown, so callers still see it; context.G(this) runs in the finally
					// on every exit.
					context.F((IDocumentVisitor)this, ex);
					throw;
				}
			} finally {
				context.G(this);
			}
		}

		public string GetName() {
			return name;
		}

		public void Compile(CodeBuilder builder) {
			// Other builders get NotSupported instead of output.
			if (builder is DefaultCodeBuilder)
				CompileChildren((DefaultCodeBuilder)builder);
			else
				builder.NotSupported(this.GetName());
		}

		private void CompileChildren(DefaultCodeBuilder builder) {
			builder.LineComment(this.GetName()).NewLine();
			ValueList children = this.element.W();
			IValueSource iterator = children.x();
			while (iterator.YO()) {
				ElementNode child = (ElementNode)iterator.Yi();
				IDocumentVisitor visitor = (IDocumentVisitor)child.cgp;
				if (visitor != null)
					visitor.Compile(builder);
			}
		}

		internal static KeywordDefinition Descriptor = new KeywordDefinition("finally", "mirorel:finally", "api:finally", "arc:finally", new string[0]);
	}
}
