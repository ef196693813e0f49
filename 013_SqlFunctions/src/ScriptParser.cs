/*
 * Parses script text into a tree of script nodes and runs it. ParseScript feeds the text,
 * optionally wrapped in a mirorel:script root, into a MarkupParser that calls back into this
 * object. Text between tags becomes print nodes under the current document node, and comment and
 * <? ?> content is emitted again as print text. Errors raised while building nodes are collected
 * in errors and thrown together after the feed, and the root binding then becomes rootElement.
 * Attach executes rootElement, so Parse or ParseScript must succeed first.
 */
namespace SqlFunctions {
    using System;
    using System.IO;
    using System.Xml.Schema;
    using System.Web;

    internal sealed class ScriptParser : IFileWriter, IMetaProvider {
        /// <summary>
        /// A non-null path is resolved, and the text TryReadText returns for it is kept in
        /// scriptKey. A null path leaves fileName unset, so Parse would then throw.
        /// </summary>
        public ScriptParser(string a) {
            bool d= a==null;
            if (!d) {
                this.fileName=MelmeTroUtils.ResolvePath(null,a);
                this.scriptKey=MelmeTroUtils.TryReadText(this.fileName);
            }
            this.lastParent=null;
            this.lastPrint=null;
        }
        public ScriptParser(string a, string d) {
            this.fileName=a;
            this.scriptKey=d;
            this.lastParent=null;
            this.lastPrint=null;
        }
        public ScriptNode2 GetMeta() {
            ScriptNode2 a=this.rootElement;
            return a;
        }
        /// <summary>
        /// When scriptKey is set, a.bou.A receives it before the root runs and a.bou.x is called in
        /// finally, so the two calls stay paired even if execution throws. Without rootElement,
        /// nothing runs.
        /// </summary>
        public void Attach(RequestContext a) {
            bool d;
            try {
                d= !(this.scriptKey!=null);
                if (!d) {
                    a.bou.A(this.scriptKey);
                }
                d= !(this.rootElement!=null);
                if (!d) {
                    this.rootElement.Execute2(a);
                }
            }
            finally {
                d= !(this.scriptKey!=null);
                if (!d) {
                    a.bou.x();
                }
            }
        }
        /// <summary>
        /// Reads the file with encoding when one is set, and otherwise with the default reader and
        /// the trace flag. It then parses with scriptKey as the first argument and no text before
        /// or after the script.
        /// </summary>
        private void ParseFile(string a) {
            string d=null;
            bool e= !MelmeTroUtils.IsEmpty(this.encoding);
            if (!e) {
                d=MelmeTroUtils.ReadFileText((ISchemaEditor)null,a,EngineHost.traceEnabled);
            }
            else {
                d=MelmeTroUtils.ReadFileWithEncoding((ISchemaEditor)null,a,this.encoding);
            }
            this.ParseScript(this.scriptKey,a,d,null,null);
        }
        /// <summary>
        /// Sends the buffered text up to position a to AddPrint. a is stepped back one when the
        /// character before it is '\r', so CRLF and LF endings cut the same way. When a is -1, the
        /// whole buffer goes.
        /// </summary>
        private void FlushLine() {
            int a=this.textBuffer.f("\n");
            string d=null;
            bool e= !(a!=-1);
            if (!e) {
                e= !(a>0 && this.textBuffer.B(a-1)=='\r');
                if (!e) {
                    a--;
                }
                d=StringSlicer.Q(this.textBuffer,0,a);
            }
            else {
                d=this.textBuffer.ToString();
            }
            this.AddPrint(d);
        }
        /// <summary>
        /// Text with no current document node is dropped. Consecutive text under the same node is
        /// added to the last print node instead of creating a new one, and HandleOpenTag clears
        /// lastPrint so the next text starts a new node.
        /// </summary>
        private void AddPrint(string a) {
            try {
                ScriptNode d=this.parser.documentNode;
                bool m= !(d==null);
                if (!m) {
                    return;
                }
                m= !(this.lastParent!=d || this.lastPrint==null);
                if (!m) {
                    this.lastPrint.Append(a);
                    return;
                }
                // The new mirorel:print node records the parser's current line number and gets its
                // binding from OperationFactory.Create. The node and its PrintKeyword are
                // remembered so later text can merge into it.
                ScriptNode e=new ScriptNode(d,"http://www.melmetro.com/ns?MirorelOps/v2/","mirorel:print","mirorel","print",new ObjectList(),new ObjectList(),-1,-1,this.parser,this.parser.lineNumber);
                e.E.uS(a);
                OperationFactory.Create(e);
                d.y(e);
                this.lastParent=d;
                this.lastPrint=(PrintKeyword)e.bzn;
            }
            catch (DetailedException f) {
                this.errors+="Code: "+f.GetContext()+"\nMessage: "+ExceptionFormatter.L(f)+"\n";
            }
        }
        /// <summary>
        /// Null or empty text is ignored. Otherwise the textBuffer content goes to AddPrint, and
        /// hasText marks that FlushLine is due at the next tag.
        /// </summary>
        public void HandleText(string a) {
            bool d= !(a==null || a.Length==0);
            if (!d) {
                return;
            }
            this.textBuffer.uS(a);
            this.AddPrint(this.textBuffer.ToString());
            this.hasText=true;
            this.textBuffer.U(0);
        }
        public void OnTextLine(string a) {
        }
        /// <summary>
        /// Pending text is flushed before the tag. OperationFactory.Create then builds a binding
        /// for the current document node, and lastPrint is cleared so the text that follows starts
        /// a new print node.
        /// </summary>
        public void HandleOpenTag(string a, string d, string e, bool f) {
            ScriptNode m;
            bool w= !this.hasText;
            if (!w) {
                this.FlushLine();
            }
            this.textBuffer.U(0);
            this.hasText=false;
            m=this.parser.documentNode;
            try {
                OperationFactory.Create(m);
                w= !(this.lastPrint!=null);
                if (!w) {
                    this.lastPrint=null;
                }
            }
            catch (DetailedException t) {
                this.errors+=t.GetContext()+" -- "+t.GetFullMessage()+" -- "+ExceptionFormatter.L(t)+"\n";
            }
        }
        public void OnTagNameEnd(string a) {
        }
        public void OnLineInfo(int a, string d) {
        }
        public void OnAttributeList(string a, string[] d) {
        }
        /// <summary>
        /// Text given here only goes into textBuffer; FlushLine emits it at the next open or close
        /// tag.
        /// </summary>
        public void OnEndElement(string a) {
            this.textBuffer.uS(a);
        }
        /// <summary>
        /// Each non-empty comment becomes its own print node, wrapped in "&lt;!" and "&gt;".
        /// lastPrint is neither used nor set, so the comment is never merged with other text.
        /// </summary>
        public void OnCommentText(string a) {
            ScriptNode d;
            ScriptNode e;
            bool m= !(a!=null && a.Length!=0);
            if (!m) {
                d=this.parser.documentNode;
                m= d!=null;
                if (!m) {
                    return;
                }
                try {
                    e=new ScriptNode(d,"http://www.melmetro.com/ns?MirorelOps/v2/","mirorel:print","mirorel","print",new ObjectList(),new ObjectList(),-1,-1,this.parser,this.parser.lineNumber);
                    e.E.uS("<!"+a+">");
                    OperationFactory.Create(e);
                    d.y(e);
                }
                catch (DetailedException f) {
                    this.errors+="Code: "+f.GetContext()+"\nMessage: "+ExceptionFormatter.L(f)+"\n";
                }
                this.hasText=true;
            }
        }
        /// <summary>
        /// Non-empty text here is emitted again between "&lt;?" and "?&gt;" in a separate print
        /// node.
        /// </summary>
        public void OnWhitespace(string a) {
            ScriptNode d;
            ScriptNode e;
            bool m= !(a!=null && a.Length!=0);
            if (!m) {
                d=this.parser.documentNode;
                m= d!=null;
                if (!m) {
                    return;
                }
                try {
                    e=new ScriptNode(d,"http://www.melmetro.com/ns?MirorelOps/v2/","mirorel:print","mirorel","print",new ObjectList(),new ObjectList(),-1,-1,this.parser,this.parser.lineNumber);
                    e.E.uS("<?"+a+"?>");
                    OperationFactory.Create(e);
                    d.y(e);
                }
                catch (DetailedException f) {
                    this.errors+="Code: "+f.GetContext()+"\nMessage: "+ExceptionFormatter.L(f)+"\n";
                }
                this.hasText=true;
            }
        }
        public void OnAttribute(string a, string d) {
        }
        public void HandleCloseTag(string a, string d, string e, bool f) {
            bool m= !this.hasText;
            if (!m) {
                this.FlushLine();
            }
            this.textBuffer.U(0);
            this.hasText=false;
        }
        public void OnProcessingInstruction(string a, string d) {
        }
        /// <summary>
        /// A null or empty fileName throws. A false result from Exists and an IOException both give
        /// the same does-not-exist error.
        /// </summary>
        public void Parse() {
            string a;
            IFileStore d;
            bool f= !(this.fileName!=null && !this.fileName.Equals(""));
            if (!f) {
                throw new DetailedException("mirorel:parse","The script filename should be specified.");
            }
            a=this.fileName;
            d=new FileStreamOpener(null);
            try {
                f= d.Exists(a,"");
                if (!f) {
                    throw new IOException();
                }
            }
            catch (IOException) {
                throw new DetailedException("mirorel:parse","The file '"+this.fileName+"' does not exist.");
            }
            this.ParseFile(this.fileName);
        }
        /// <summary>
        /// a becomes scriptKey and the parser's cap, and d becomes stringDataMarker, with null
        /// turned into "". e is the script text, and f and m are optional text fed before and after
        /// it.
        /// </summary>
        public void ParseScript(string a, string d, string e, string f, string m) {
            try {
                this.scriptKey=a;
                this.parser=new MarkupParser(this,this);
                this.parser.SetCaptureEnabled(this.captureEnabled);
                this.parser.SetBuildTree(true);
                bool w= !(d==null);
                if (!w) {
                    d="";
                }
                this.parser.stringDataMarker=d;
                this.parser.cap=a;
                KeywordScope.RegisterPrefixes(this.parser);
                this.errors="";
                this.scriptText=e;
                w= !this.wrapAsXml;
                if (!w) {
                    this.parser.FeedChars("<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns?MirorelOps/v2/\" xmlns:MIROREL=\"http://www.melmetro.com/ns?MirorelOps/v2/\">");
                }
                w= !(f!=null);
                if (!w) {
                    this.parser.FeedChars(f);
                }
                // lineOffset and can are set after the wrapper and f are fed, so they record how
                // much input came before e. For example, lineNumber 3 at this point gives
                // lineOffset 2.
                this.parser.lineOffset=this.parser.lineNumber-1;
                this.parser.can=this.parser.charCount;
                this.parser.FeedChars(e);
                w= !(m!=null);
                if (!w) {
                    this.parser.FeedChars(m);
                }
                w= !this.wrapAsXml;
                if (!w) {
                    this.parser.FeedChars("</mirorel:script>");
                }
                // Any error collected by the callbacks during the feed fails the whole parse here.
                w= this.errors.Equals("");
                if (!w) {
                    throw new DetailedException("mirorel:parse","\n"+this.errors);
                }
                this.ResolveRoot();
                w= this.rootElement!=null;
                if (!w) {
                    throw new DetailedException("mirorel:parse","The MIRORELScript being parsed is not a well structured XML document.");
                }
            }
            catch (Exception t) {
                throw new DetailedException("mirorel:parse","\n"+this.errors+"\n "+ExceptionFormatter.L(t));
            }
        }
        /// <summary>
        /// The root node's bzn must be a ScriptNode2; otherwise the cast fails and ParseScript
        /// reports the failure.
        /// </summary>
        private void ResolveRoot() {
            this.parser.ValidateXPath("/");
            this.rootNode=this.parser.documentNode;
            this.rootElement=(ScriptNode2)this.rootNode.bzn;
        }
        private string errors=null;
        private ScriptNode lastParent;
        private PrintKeyword lastPrint;
        private string fileName;
        public ScriptNode rootNode=null;
        private bool hasText=false;
        private string scriptText="";
        public ScriptNode2 rootElement=null;
        private string encoding=null;
        /// <summary>
        /// When true, ParseScript wraps the text in a mirorel:script element that declares the
        /// mirorel and MIROREL prefixes.
        /// </summary>
        public bool wrapAsXml=true;
        private string scriptKey=null;
        private bool captureEnabled=false;
        private MarkupParser parser;
        private TextBuilder textBuffer=new TextBuilder();
    }
}
