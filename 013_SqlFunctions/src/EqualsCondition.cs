/*
 * Turns a parsed equals tag into an if-style comparison. The constructor reads the tag's
 * attributes into attribute, W, item and action, then sets operatorName to "equals", or to
 * "equalsignorecase" when a case attribute holds ignore or insensitive. The static constructor
 * builds the shared EqualsTag scope once, with the plain spelling, three prefixed spellings and
 * the alias "equal", and every instance takes its keyword name from that scope. Construction
 * throws ParseFailure for an attribute it does not know, or when attr or value is absent.
 */
namespace SqlFunctions {
    using System;
    using System.Xml.Schema;
    using System.Web;

    internal sealed class EqualsCondition : IfKeyword {
        /// <summary>
        /// Shared by all instances; QualifiedName on it gives the spelling of the keyword that
        /// error messages use for the given node.
        /// </summary>
        internal static KeywordScope EqualsTag;
        private string keywordName=null;
        static EqualsCondition() {
            string b="equals";
            string d="mirorel:equals";
            string f="api:equals";
            string l="arc:equals";
            string[] a={"equal"};
            EqualsCondition.EqualsTag=new KeywordScope(b,d,f,l,a);
        }
        public override string GetKeywordName() {
            string a=this.keywordName;
            return a;
        }
        public EqualsCondition(ScriptNode a) {
            this.node=a;
            this.keywordName=EqualsCondition.EqualsTag.QualifiedName(a);
            this.elseBranch=null;
            string d=null;
            bool q;
            // Attributes are handled in the order the iterator yields them, and a repeated
            // attribute replaces the field set by the earlier one.
            IObjectHolder f=this.node.bzh.CreateIterator();
            while (f.IsDirty()) {
                TagAttribute l=(TagAttribute)f.GetObject();
                string m=l.J();
                string p=l.y();
                q= !StringSlicer.t(m,"attr");
                if (!q) {
                    this.attribute=new FormatTemplate(p,this.node);
                }
                else {
                    q= !StringSlicer.t(m,"action");
                    if (!q) {
                        this.action=p;
                    }
                    else {
                        q= !StringSlicer.t(m,"item");
                        if (!q) {
                            this.item=new FormatTemplate(p,this.node);
                        }
                        else {
                            q= !StringSlicer.t(m,"value");
                            if (!q) {
                                this.W=new FormatTemplate(p,this.node);
                            }
                            else {
                                q= !StringSlicer.t(m,"case");
                                if (!q) {
                                    // The case text is kept only in this local. It decides
                                    // operatorName below and is not stored.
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
            this.operatorName="equals";
            // When d is non-null and StringSlicer.t accepts it against "ignore" or "insensitive",
            // the operator becomes "equalsignorecase". With no case attribute, or any other case
            // text, the operator stays plain "equals".
            q= !(d!=null && (StringSlicer.t(d,"ignore") || StringSlicer.t(d,"insensitive")));
            if (!q) {
                this.operatorName="equalsignorecase";
            }
            // attr and value are both required; item, action and case are optional.
            q= this.attribute!=null && this.W!=null;
            if (!q) {
                throw new ParseFailure(this.keywordName,"Attribute 'attr' and 'value' must be specified for "+this.keywordName+".",this.node);
            }
        }
    }
}
