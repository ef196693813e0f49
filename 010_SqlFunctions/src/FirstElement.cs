/*
 * Builds a first block that is valid only inside a call or enum element and carries no attributes.
 * At run time it visits each child's visitor in order. At compile time it emits them through a
 * DefaultCodeBuilder.
 */
namespace SqlFunctions
{
	internal sealed class FirstElement : IDocumentVisitor {

		private ElementNode element;
		private string name = null;

		public FirstElement(ElementNode node) {
			element = node;
			name = Descriptor.ResolveName(node);
			StatementFactory.Create(element.K());
			// The type test reads cgp of the node from element.K(), after StatementFactory.Create
			// has run on that node.
			bool allowed = element.K().cgp is CallKeyword || element.K().cgp is EnumElement;
			if (!allowed) {
				throw new ScriptException(this.GetName(),
					this.GetName() + " can only be within " + KeywordDefinition.Qualify(this.GetName(), "call") + " or " + KeywordDefinition.Qualify(this.GetName(), "enum") + ".",
					element);
			}
			// A null cgh counts as having no attributes.
			if (!(node.cgh == null || node.cgh.T() == 0))
				throw new ScriptException(this.GetName(), this.GetName() + " should not have any attributes.", element);
		}

		public void Visit(RequestContext context) {
			context.eG(element.P);
			context.o(this);
			try {
				try {
					ValueList children = element.W();
					IValueSource iterator = children.x();
					while (iterator.YO()) {
						ElementNode child = (ElementNode)iterator.Yi();
						IDocumentVisitor visitor = (IDocumentVisitor)child.cgp;
						if (visitor != null)
							visitor.Visit(context);
					}
				} catch (LogException ex) {
					// A LogException from a child is reported to context.F with this visitor and
					// then rethrown; context.G(this) runs on every exit, normal or not.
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
			if (builder is DefaultCodeBuilder)
				CompileChildren((DefaultCodeBuilder)builder);
			else
				builder.NotSupported(this.GetName());
		}

		private void CompileChildren(DefaultCodeBuilder builder) {
			builder.LineComment(this.GetName()).NewLine();
			ValueList children = element.W();
			IValueSource iterator = children.x();
			while (iterator.YO()) {
				ElementNode child = (ElementNode)iterator.Yi();
				// Children with a null cgp are skipped, both here and in Visit.
				IDocumentVisitor visitor = (IDocumentVisitor)child.cgp;
				if (visitor != null)
					visitor.Compile(builder);
			}
		}

		internal static KeywordDefinition Descriptor = new KeywordDefinition("first", "mirorel:first", "api:first", "arc:first", new string[0]);
	}
}
