/*
 * Represents a first block in the script tree. Execute2 and Serialize follow the same steps as the
 * finally block: set depth, signal NotifyBegin, run each child's IDataBinding in order, report and
 * rethrow errors, and always call NotifyEnd. DefaultCodeBuilder is the only builder that produces
 * output. The constructor allows the block only where the bzn of node.f() is a FeedCall or
 * EnumerationItem, and only when the tag has no attributes.
 */
namespace SqlFunctions {
    using System.IO;
    using System.Xml.Schema;
    using System.Web;

    internal sealed class FirstElement : IDataBinding {
        public void Execute2(RequestContext a) {
            a.SetDepth(this.node.I);
            a.NotifyBegin(this);
            try {
                ObjectList b=this.node.L();
                IObjectHolder c=b.CreateIterator();
                while (c.IsDirty()) {
                    ScriptNode d=(ScriptNode)c.GetObject();
                    IDataBinding e=(IDataBinding)d.bzn;
                    bool l= !(e!=null);
                    if (!l) {
                        e.Execute2(a);
                    }
                }
            }
            catch (DetailedException f) {
                a.ReportError((IDataBinding)this,f);
                throw;
            }
            finally {
                a.NotifyEnd((IDataBinding)this);
            }
        }
        public string GetKeywordName() {
            string a=this.keywordName;
            return a;
        }
        public void Serialize(CodeBuilder a) {
            bool b= !(a is DefaultCodeBuilder);
            if (!b) {
                this.SerializeBlock((DefaultCodeBuilder)a);
            }
            else {
                a.Unsupported(this.GetKeywordName());
            }
        }
        private void SerializeBlock(DefaultCodeBuilder a) {
            a.WriteComment(this.GetKeywordName()).NewLine();
            ObjectList b=this.node.L();
            IObjectHolder c=b.CreateIterator();
            while (c.IsDirty()) {
                ScriptNode d=(ScriptNode)c.GetObject();
                IDataBinding e=(IDataBinding)d.bzn;
                bool f= !(e!=null);
                if (!f) {
                    e.Serialize(a);
                }
            }
        }
        public FirstElement(ScriptNode a) {
            this.node=a;
            this.keywordName=FirstElement.FirstDescriptor.QualifiedName(a);
            // OperationFactory.Create runs on node.f() before that node's bzn is type-checked
            // below.
            OperationFactory.Create(this.node.f());
            // Unlike the finally block, this test checks the runtime type of node.f()'s bzn, not
            // the keyword's spelling.
            bool b= this.node.f().bzn is FeedCall || this.node.f().bzn is EnumerationItem;
            if (!b) {
                throw new ParseFailure(GetKeywordName(),GetKeywordName()+" can only be within "+KeywordScope.Qualify(GetKeywordName(),"call")+" or "+KeywordScope.Qualify(GetKeywordName(),"enum")+".",this.node);
            }
            // A null or empty attribute list passes; any attribute at all fails the parse.
            b= !(a.bzh!=null && a.bzh.GetCount()!=0);
            if (!b) {
                throw new ParseFailure(GetKeywordName(),GetKeywordName()+" should not have any attributes.",this.node);
            }
        }
        private ScriptNode node;
        private string keywordName=null;
        internal static KeywordScope FirstDescriptor=new KeywordScope("first","mirorel:first","api:first","arc:first",new string[0]);
    }
}
