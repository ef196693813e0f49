/*
 * Implements the else keyword of the script language as a data binding. The constructor checks
 * placement and attributes at parse time and throws ParseFailure on misuse, so an invalid script
 * fails before it runs. Execute2 runs each child node's binding in order between begin and end
 * notifications. Serialize writes the same children through a DefaultCodeBuilder and refuses every
 * other builder.
 */
using SqlFunctions;

namespace SqlFunctions{
    internal sealed class ElseBlock:IDataBinding
    {
        private ScriptNode               node;
        private string            keywordName =null;

        public ElseBlock(ScriptNode element)
        {
            node       = element;
            // The keyword name comes from the static Definition and is reused in every error
            // message and in the serialized comment.
            keywordName       = Definition.QualifiedName(element);

            OperationFactory.Create(node.f());
            //
            //  Can only be used inside if, match, call or restrict blocks
            //
            bool valid = node.f().bzn is IfKeyword ||
                node.f().bzn is MatchNode ||
                node.f().bzn is FeedCall ||
                node.f().bzn is RestrictFilter;

            // The placement test runs first, so a misplaced else is reported as misplaced even
            // when it also has attributes.
            if(!valid)
            {
                throw new ParseFailure(GetKeywordName(),GetKeywordName()+ " can not be used here.", node);
            }

            //
            //  Cannot have any attributes
            //
            else if(element.bzh != null && element.bzh.m() != 0)
            {
                throw new ParseFailure(GetKeywordName(), GetKeywordName()+ " should not have any attributes.", node);
            }
        }

        public void Execute2(RequestContext context)
        {
            // Depth is set before NotifyBegin so listeners see this block's nesting level.
            context.SetDepth(node.I);

            context.NotifyBegin(this);
            try
            {
                ObjectList children = node.L();
                IObjectHolder iterator = children.CreateIterator();
                while(iterator.IsDirty())
                {
                    ScriptNode child = (ScriptNode)iterator.GetObject();
                    // Children whose bzn is null are skipped; the rest run in document order.
                    IDataBinding binding = (IDataBinding)child.bzn;
                    if(binding != null) {
                        binding.Execute2(context);
                    }
                }
            }
            catch(DetailedException ex)
            {
                // The error is reported against this block and then rethrown unchanged, so
                // enclosing blocks still see it. NotifyEnd runs in finally, both on success and on
                // any exception.
                context.ReportError(this, ex);
                throw;
            }
            finally
            {
                context.NotifyEnd(this);
            }
        }

        public string GetKeywordName()
        {
            string name = keywordName;
            return name;
        }

        public void Serialize(CodeBuilder builder) 
        {
            // Only a DefaultCodeBuilder can serialize this block; any other builder is told the
            // keyword is unsupported.
            if(builder is DefaultCodeBuilder) {
                    SerializeChildren((DefaultCodeBuilder)builder);
            } else {
                builder.Unsupported(GetKeywordName());
            }
        }

        private void SerializeChildren(DefaultCodeBuilder builder) 
        {
            builder.WriteComment(GetKeywordName()).NewLine();
            ObjectList children = node.L();
            IObjectHolder iterator = children.CreateIterator();
            while(iterator.IsDirty()) {
                ScriptNode child = (ScriptNode) iterator.GetObject();
                IDataBinding binding = (IDataBinding)child.bzn;
                if(binding != null) {
                    binding.Serialize(builder);
                }
            }
        }

        /// <summary>
        /// Holds the keyword's plain name and its three prefixed names; the constructor derives
        /// keywordName from it through QualifiedName.
        /// </summary>
        internal static KeywordScope Definition = new KeywordScope("else", "mirorel:else", "api:else", "arc:else", new string[0]);
    }

}
