/*
 * Turns a parsed exist tag, with aliases exists and notnull, into an if-style test whose
 * operatorName is always "notnull". The constructor reads attr, item and action from the tag. It
 * throws ParseFailure for any other attribute, including value or case, and also when neither attr
 * nor item is given.
 */
namespace SqlFunctions {
    using System;
    using System.Xml.Schema;
    using System.Web;

    internal sealed class ExistsCondition : IfKeyword {
        internal static KeywordScope ExistsTag;
        private string keywordName=null;
        static ExistsCondition() {
            string b="exist";
            string d="mirorel:exist";
            string f="api:exist";
            string l="arc:exist";
            string[] a={"exists","notnull"};
            ExistsCondition.ExistsTag=new KeywordScope(b,d,f,l,a);
        }
        public override string GetKeywordName() {
            string a=this.keywordName;
            return a;
        }
        public ExistsCondition(ScriptNode a) {
            this.node=a;
            this.keywordName=ExistsCondition.ExistsTag.QualifiedName(a);
            this.elseBranch=null;
            bool m;
            IObjectHolder b=this.node.bzh.CreateIterator();
            // Each TagAttribute's J() text is tested with StringSlicer.t against the accepted
            // keywords in turn, and a repeated attribute replaces the value set earlier.
            while (b.IsDirty()) {
                TagAttribute d=(TagAttribute)b.GetObject();
                string f=d.J();
                string l=d.y();
                m= !StringSlicer.t(f,"attr");
                if (!m) {
                    this.attribute=new FormatTemplate(l,this.node);
                }
                else {
                    m= !StringSlicer.t(f,"action");
                    if (!m) {
                        this.action=l;
                    }
                    else {
                        m= !StringSlicer.t(f,"item");
                        if (!m) {
                            this.item=new FormatTemplate(l,this.node);
                        }
                        else {
                            throw new ParseFailure(this.keywordName,"Unknown attribute "+f+".",this.node);
                        }
                    }
                }
            }
            this.operatorName="notnull";
            // Either attr or item satisfies this check, although the message names only attr. An
            // action attribute on its own is not enough.
            m= this.attribute!=null || this.item!=null;
            if (!m) {
                throw new ParseFailure(this.keywordName,"Attribute 'attr' must be specified for "+this.keywordName+".",this.node);
            }
        }
    }
}
