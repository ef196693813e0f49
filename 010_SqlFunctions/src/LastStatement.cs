/*
 * Implements the last keyword. The constructor resolves its qualified name and rejects it when it
 * sits outside a call or enum keyword or carries attributes. Visit runs the child keywords in
 * document order, bracketed by context.o and context.G, and Compile emits the same children into a
 * DefaultCodeBuilder. Child keywords are reached through each child element's cgp, which
 * StatementFactory.Create fills in.
 */
using System;

namespace SqlFunctions
{
    /// <summary>
    /// A class for <code>&lt;last&gt;</code> keyword
    /// </summary>
    internal sealed class LastStatement : IDocumentVisitor
    {
        private ElementNode element;
        private string name = null;

        /// <summary>
        /// Creates an instance
        /// </summary>
        /// <param name="element">RsElement object for the keyword element</param>
        public LastStatement(ElementNode element)
        {
            this.element = element;
            // ResolveName picks the qualified name from the element's prefix, so the error
            // messages below use the same prefix the script used.
            name = LastStatement.Keyword.ResolveName(element);

        // Check the parent
        StatementFactory.Create(this.element.K());

        // StatementFactory.Create returns at once for an element whose cgp is already set and
        // otherwise builds and stores one. After the call above, element.K().cgp therefore holds
        // the keyword object this test inspects.
        if (!(this.element.K().cgp is CallKeyword || this.element.K().cgp is EnumElement))
		{
            // The message qualifies "call" and "enum" with KeywordDefinition.Qualify, using the
            // prefix taken from this keyword's own name.
            throw new ScriptException(this.GetName(), this.GetName() + " can only be within " + KeywordDefinition.Qualify(this.GetName(), "call") + " or " + KeywordDefinition.Qualify(this.GetName(), "enum") + ".", this.element);
        }

        // Check the attributes

        if (!(element.cgh == null || element.cgh.T() == 0))
		{
            // Construction fails unless element.cgh is null or its T() is zero.
            throw new ScriptException(this.GetName(), this.GetName() + " should not have any attributes.", this.element);
            }
        }

        /// <summary>
        /// Evaluates the keyword
        /// </summary>
        /// <param name="context">Running Transform Object</param>
        public void Visit(RequestContext context)
        {
            context.eG(element.P);
            // context.o(this) is paired with context.G(this) in the finally block, so G runs on a
            // normal exit, on a rethrown LogException and on any other exception.
            context.o(this);
            try
            {
            
                IValueSource children = element.W().x();
				while (children.YO())
				{
                    ElementNode child = (ElementNode) children.Yi();
					IDocumentVisitor visitor = (IDocumentVisitor) child.cgp;
					// A child whose cgp is null is skipped, both here and in WriteCode.
					if (visitor != null)
					{
					   visitor.Visit(context);
					}
    			}
            }
            catch (LogException ex)
            {
                // Only a LogException is reported through context.F before it propagates. Other
                // exceptions pass straight through to the finally block.
                context.F(this, ex);
                throw;
            }
            finally
            {
                context.G(this);
            }
        }

        /// <summary>
        /// Gets the name of the keyword.
        /// </summary>
        /// <returns>The qualified name of the keyword</returns>
        public string GetName()
        {
            string value = name;
            return value;
        }

        /// <summary>
        /// Applies a visitor to the keyord
        /// </summary>
        /// <param name="builder">Visitor</param>
        public void Compile(CodeBuilder builder)
        {
            if (builder is DefaultCodeBuilder)
            {
                // Only a DefaultCodeBuilder can emit this keyword. Any other builder gets
                // NotSupported with the keyword's name.
                this.WriteCode((DefaultCodeBuilder) builder);
            }else {
            builder.NotSupported(this.GetName());
        }
        }

        private void WriteCode(DefaultCodeBuilder builder)
        {
            // A line comment with the qualified name comes first. The children are then compiled
            // in the same order Visit runs them.
            builder.LineComment(this.GetName()).NewLine();

            IValueSource children = element.W().x();
            while (children.YO())
            {
                ElementNode child = (ElementNode) children.Yi();
                IDocumentVisitor visitor = (IDocumentVisitor) child.cgp;
                if (visitor != null)
                {
                    visitor.Compile(builder);
                }
            }
        }

        /// <summary>
        /// The alias array is empty, so Matches compares only against the base name "last".
        /// </summary>
        internal static KeywordDefinition Keyword = new KeywordDefinition("last", "mirorel:last", "api:last", "arc:last", new string[]{});
    }
}
