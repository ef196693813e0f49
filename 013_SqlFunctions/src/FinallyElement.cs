/*
 * Represents a finally block in the script tree. Execute2 sets the depth, signals NotifyBegin, and
 * runs the IDataBinding held in bzn for each node listed by node.L(), in order. A
 * DetailedException is reported through ReportError and rethrown, and NotifyEnd runs in every
 * case. Serialize supports only DefaultCodeBuilder, writing a comment with the keyword name and
 * then each child binding's own output. The constructor rejects the block unless node.f() is a
 * call, try, render or script keyword.
 */
namespace SqlFunctions {
    using System.IO;
    using System.Xml.Schema;
    using System.Web;

    internal sealed class FinallyElement : IDataBinding {
        public void Execute2(RequestContext a) {
            a.SetDepth(this.node.I);
            a.NotifyBegin(this);
            try {
                ObjectList b=this.node.L();
                IObjectHolder d=b.CreateIterator();
                while (d.IsDirty()) {
                    ScriptNode e=(ScriptNode)d.GetObject();
                    IDataBinding f=(IDataBinding)e.bzn;
                    // Nodes whose bzn is null are skipped, both here and in SerializeBlock.
                    bool l= !(f!=null);
                    if (!l) {
                        f.Execute2(a);
                    }
                }
            }
            catch (DetailedException g) {
                a.ReportError((IDataBinding)this,g);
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
            // Any builder other than DefaultCodeBuilder gets Unsupported with the keyword name
            // instead of output.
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
            IObjectHolder d=b.CreateIterator();
            while (d.IsDirty()) {
                ScriptNode e=(ScriptNode)d.GetObject();
                IDataBinding f=(IDataBinding)e.bzn;
                bool g= !(f!=null);
                if (!g) {
                    f.Serialize(a);
                }
            }
        }
        public FinallyElement(ScriptNode a) {
            this.node=a;
            this.keywordName=FinallyElement.FinallyDescriptor.QualifiedName(a);
            OperationFactory.Create(this.node.f());
            // The keyword of node.f() must match one of these four scopes. Otherwise the
            // ParseFailure quotes node.f().g().
            bool b= FeedCall.CallKeywords.Matches(this.node.f().x()) || TryElement.Keywords.Matches(this.node.f().x()) || RenderKeyword.Keyword.Matches(this.node.f().x()) || ScriptNode2.ScriptStrings.Matches(this.node.f().x());
            if (!b) {
                throw new ParseFailure(GetKeywordName(),GetKeywordName()+" is not allowed as a child of "+this.node.f().g()+".",this.node);
            }
        }
        private string keywordName=null;
        private ScriptNode node;
        internal static KeywordScope FinallyDescriptor=new KeywordScope("finally","mirorel:finally","api:finally","arc:finally",new string[0]);
    }
}
