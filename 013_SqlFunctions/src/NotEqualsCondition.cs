/*
 * Turns a parsed notequals tag, with alias notequal, into an if-style comparison. The constructor
 * reads attr, value, item, action and case, and sets operatorName to "notequals", or to
 * "notequalsignorecase" for a case of ignore or insensitive. It throws ParseFailure on an unknown
 * attribute or a missing attr or value. The static constructor at the end of the class still runs
 * before the first instance is built, so NotEqualsTag is ready for QualifiedName in the
 * constructor.
 */
namespace SqlFunctions {
    using System;
    using System.Xml.Schema;
    using System.Web;

    internal sealed class NotEqualsCondition : IfKeyword {
        internal static KeywordScope NotEqualsTag;
        private string keywordName=null;
        public NotEqualsCondition(ScriptNode a) {
            this.node=a;
            this.keywordName=NotEqualsCondition.NotEqualsTag.QualifiedName(a);
            this.elseBranch=null;
            string d=null;
            bool q;
            IObjectHolder f=this.node.bzh.CreateIterator();
            // Each TagAttribute's J() text is tested with StringSlicer.t against attr, value,
            // item, action and case, in that order. The first keyword accepted takes the y() text,
            // and a later duplicate replaces the earlier value.
            while (f.IsDirty()) {
                TagAttribute l=(TagAttribute)f.GetObject();
                string m=l.J();
                string p=l.y();
                q= !StringSlicer.t(m,"attr");
                if (!q) {
                    this.attribute=new FormatTemplate(p,this.node);
                }
                else {
                    q= !StringSlicer.t(m,"value");
                    if (!q) {
                        this.W=new FormatTemplate(p,this.node);
                    }
                    else {
                        q= !StringSlicer.t(m,"item");
                        if (!q) {
                            this.item=new FormatTemplate(p,this.node);
                        }
                        else {
                            q= !StringSlicer.t(m,"action");
                            if (!q) {
                                this.action=p;
                            }
                            else {
                                q= !StringSlicer.t(m,"case");
                                if (!q) {
                                    d=p;
                                }
                                else {
                                    throw new ParseFailure(this.keywordName,"Unknown attribute "+m+".",this.node);
                                }
                            }
                        }
                    }
                }
            }
            this.operatorName="notequals";
            // With no case attribute, or a case text that StringSlicer.t accepts against neither
            // word, the plain operator stays.
            q= !(d!=null && (StringSlicer.t(d,"ignore") || StringSlicer.t(d,"insensitive")));
            if (!q) {
                this.operatorName="notequalsignorecase";
            }
            // Both attr and value are required; item, action and case are optional.
            q= this.attribute!=null && this.W!=null;
            if (!q) {
                throw new ParseFailure(this.keywordName,"Attribute 'attr' and 'value' must be specified for "+this.keywordName+".",this.node);
            }
        }
        public override string GetKeywordName() {
            string a=this.keywordName;
            return a;
        }
        static NotEqualsCondition() {
            string b="notequals";
            string d="mirorel:notequals";
            string f="api:notequals";
            string l="arc:notequals";
            string[] a={"notequal"};
            NotEqualsCondition.NotEqualsTag=new KeywordScope(b,d,f,l,a);
        }
    }
}
