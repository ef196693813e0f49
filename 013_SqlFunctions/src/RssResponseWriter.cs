/*
 * Turns a stream of result items into an RSS 2.0 feed and implements the select, set, setc, setm,
 * throw and try keywords of a script language. The writer collects XML text in a buffer. It writes
 * the rss root and channel header once, on the first item, error or closing event, then appends
 * each item as an entry and flushes the buffer as UTF-8 after every event. Each keyword element
 * checks its tag attributes when it is built from a script node. It then either runs against a
 * RequestContext through Execute2, which is wrapped in NotifyBegin and NotifyEnd and reports a
 * DetailedException before rethrowing it, or emits matching source through Serialize. Select and
 * try take their default, catch and finally children out of the child list in Visit, so plain
 * child iteration does not run those children directly.
 */
using System;
using System.Text;

namespace SqlFunctions
{
    /// <summary>
    /// Builds feed XML in a buffer across listener callbacks. The header flag, the channel Document
    /// and the declared-prefix map persist between calls, so each callback builds on what earlier
    /// ones wrote.
    /// </summary>
    internal sealed class RssResponseWriter : ResponseHandler, IEventListener
    {

        /// <summary>
        /// Emits the list hint and one sort entry for each value name of the form prefix:local
        /// whose prefix the item declares. For example, "dc:title", where the item's extra
        /// attributes map "dc" to a URI, gives a sort element with ns set to that URI and with
        /// label and CXMLElement set to "title". A name such as "title" with no colon, or one whose
        /// prefix has no declaration, is skipped.
        /// </summary>
        private void WriteListInfo(MirorelItem item)
        {
            // A null item emits nothing, not even the treatAs marker.
            if (item == null)
            {
                return;
            }
            buffer.Append("<ls:treatAs>list</ls:treatAs>\n");
            buffer.Append("<ls:listinfo>\n");
            // "*" asks the item for all of its value names; each entry is read as a string below.
            ObjectList names = item.ResolveValues("*");
            for (int i = 0; i < names.GetCount(); i++)
            {
                string name = (string)names.GetAt(i);
                int colon = name.IndexOf(':');
                if (colon == -1)
                {
                    continue;
                }
                string ns = item.GetExtraAttr(StringSlicer.Slice(name, 0, colon));
                if (ns == null)
                {
                    continue;
                }
                name = StringSlicer.SliceFrom(name, colon + 1);
                buffer.Append("<ls:sort ns=\"" + ns + "\" label=\"" + name + "\" CXMLElement=\"" + name + "\"/>\n");
            }
            buffer.Append("</ls:listinfo>\n");
        }

        /// <summary>
        /// Writes the XML declaration, the rss start tag with its namespace declarations, the
        /// channel start tag and the channel-level content. Callers check headerWritten first, so
        /// this runs once per instance.
        /// </summary>
        private void WriteHeader(RequestContext context, MirorelItem item)
        {
            this.headerWritten = true;
            buffer.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            buffer.Append("<rss version=\"2.0\" ");
            buffer.Append("");
            buffer.Append("xmlns:ls=\"http://www.microsoft.com/schemas/rss/core/2005\" ");
            buffer.Append("xmlns:dc=\"http://purl.org/dc/elements/1.1/\" ");
            // The namespaces map records each prefix already declared on the root, keyed by
            // prefix, with its declaration text as the value. The entries added here mark the
            // fixed prefixes as taken, so the loop below does not declare them a second time.
            namespaces.ReplaceValue("mirorel", "xmlns:mirorel=\"http://www.melmetro.example/ns?MirorelOps/v2/\"");
            buffer.Append("xmlns:x=\"http://www.melmetro.example/ns?MirorelOps/v2/anonymous/\" ");
            namespaces.ReplaceValue("x", "xmlns:x=\"http://www.melmetro.example/ns?MirorelOps/v2/anonymous/\"");
            namespaces.ReplaceValue("ls", "xmlns:ls=\"http://www.microsoft.com/schemas/rss/core/2005");
            namespaces.ReplaceValue("dc", "xmlns:dc=\"http://purl.org/dc/elements/1.1/\"");
            // The channel item is taken from the context only when none was assigned through the
            // public Document field.
            if (context != null && Document == null)
            {
                Document = context.PeekItem();
            }
            if (Document != null)
            {
                // The generator text is escaped before it is stored because it is later rendered
                // as element text.
                Document.TrySetAttr("rss:generator", MelmeTroUtils.XmlEscape("MelmeTro - http://www.melmetro.example"));
                PropertyMap declared = Document.EnsureExtraAttrs();
                IObjectHolder prefixes = MelmeTroUtils.GetDefaultCollection(declared);
                // The IsDirty/GetObject pair walks the prefixes declared on the Document, giving
                // one prefix per step.
                while (prefixes.IsDirty())
                {
                    string prefix = (string)prefixes.GetObject();
                    string uri = (string)declared.GetValue((object)prefix);
                    // attributeWriter turns the prefix and URI into the declaration text held in
                    // Declaration; the same writer is reused for every prefix.
                    attributeWriter.Set(prefix, uri);
                    // Only prefixes not yet in the map are written, so a prefix already declared
                    // by a fixed entry keeps its first declaration.
                    if (namespaces.GetValue((object)prefix) == null)
                    {
                        namespaces.ReplaceValue(prefix, attributeWriter.Declaration);
                        buffer.Append(" " + attributeWriter.Declaration);
                    }
                }
                // The shared map is handed to the helper so it can see which prefixes are already
                // declared; the false argument is passed through unchanged.
                buffer.Append(MelmeTroUtils.AddNamespaceDeclarations(Document, namespaces, false));
            }
            if (item != null)
            {
                buffer.Append(MelmeTroUtils.AddNamespaceDeclarations(item, namespaces, false));
            }
            // Closes the rss start tag; every namespace declaration must be appended before this
            // point.
            buffer.Append(">");
            buffer.Append("<channel>\n");
            // An rss:treatas attribute on the Document overrides the default. List info is written
            // only when the attribute's value is "list", and the attribute is then cleared so the
            // entry writer below does not render it into the channel. Without the attribute, list
            // info is written whenever an item is given.
            if (Document != null && Document.FindValues("rss:treatas", false) != null)
            {
                if (Document.TryGetAttr("rss:treatas", false).Equals("list"))
                {
                    WriteListInfo(item);
                }
                Document.SetAttribute("rss:treatas", (string)null);
            }
            else
            {
                WriteListInfo(item);
            }
            // entitySet is set by OnFinish, so its XML appears only if OnFinish ran before the
            // header was written.
            if (this.entitySet != null)
            {
                buffer.Append(this.entitySet.ToXml());
            }
            // The Document is rendered as channel-level content with namespace output turned off,
            // since the declarations already sit on the rss element. When there is no Document,
            // only a bare generator element is written.
            if (Document != null)
            {
                AtomEntryWriter writer = new AtomEntryWriter(namespaces, true, Document);
                writer.WriteNamespaces = false;
                buffer.Append(writer.Render());
            }
            else
            {
                buffer.Append("<generator>" + MelmeTroUtils.XmlEscape("MelmeTro - http://www.melmetro.example") + "</generator>");
            }
        }

        /// <summary>
        /// On the first item, writes the header and passes that item in for list info and namespace
        /// declarations. It then appends the item as an entry and flushes, so each item reaches the
        /// output as soon as it arrives.
        /// </summary>
        public void HandleChange(RequestContext context, MirorelItem item)
        {
            if (!this.headerWritten)
            {
                this.WriteHeader(context, item);
                this.headerWritten = true;
            }
            AtomEntryWriter writer = new AtomEntryWriter(namespaces, false, item);
            // Namespace declarations are repeated on each entry only when there is no context or
            // when the context asks for plain output.
            if (context != null && !context.State.PlainOutput)
            {
                writer.WriteNamespaces = false;
            }
            buffer.Append(writer.Render());
            FlushOutput(context);
        }

        /// <summary>
        /// Makes sure a header exists even when no item came, then closes the channel element and
        /// flushes. When no item came first, WriteHeader gets a null item, so the header has no
        /// list info.
        /// </summary>
        public void OnStart(RequestContext context)
        {
            if (!this.headerWritten)
            {
                this.WriteHeader(context, null);
                this.headerWritten = true;
            }
            buffer.Append("</channel>\n");
            buffer.Append("");
            FlushOutput(context);
        }

        /// <summary>
        /// Encodes the buffered text as UTF-8 and sends it to the response field if that is set,
        /// otherwise to the context's Output. It then starts a fresh buffer so no text is sent
        /// twice; when neither stream exists, the text is dropped along with the old buffer.
        /// </summary>
        private void FlushOutput(RequestContext context)
        {
            try
            {
                StreamWrapper target = this.response;
                byte[] bytes = Utf8Encoder.GetBytes(buffer.ToString());
                if (target == null && context != null && context.Output != null)
                {
                    target = context.Output;
                }
                if (target != null)
                {
                    target.Write(bytes);
                    target.Flush();
                }
                buffer = new TextBuilder();
            }
            catch (System.Exception ex)
            {
                // Any failure while encoding or writing is rethrown as a DetailedException whose
                // message carries the formatted original error.
                throw new DetailedException("mirorel:rss_repsonse", "Unable to write RSS to the response." + "The write failed because of the following error." + ExceptionFormatter.Format(ex));
            }
        }

        /// <summary>
        /// Turns an error into feed content. If nothing has been written yet, the error is first
        /// copied into the Document's title and description so the channel header carries it. For
        /// example, code "db" with message "timeout" gives the title "Error: timeout" and the
        /// description "Error Code: db -- Error Description: timeout". The escaped code and message
        /// are then appended as elements and flushed.
        /// </summary>
        public void OnData(RequestContext context, DetailedException error)
        {
            string message = "";
            message += error.GetMessage();
            if (!this.headerWritten)
            {
                if (context != null && Document == null)
                {
                    Document = context.PeekItem();
                }
                // The attributes must be set before WriteHeader, because the header renders the
                // Document only once.
                Document.SetAttr("rss:title", "Error: " + message);
                Document.SetAttr("rss:description", "Error Code: " + error.GetContext() + " -- Error Description: " + message);
                this.WriteHeader(context, null);
                this.headerWritten = true;
            }
            buffer.Append("<mirorel:ecode>" + MelmeTroUtils.XmlEscape(error.GetContext()) + "</mirorel:ecode>");
            buffer.Append("<mirorel:emessage>" + MelmeTroUtils.XmlEscape(message) + "</mirorel:emessage>");
            FlushOutput(context);
        }

        /// <summary>
        /// Chooses the entity definition that WriteHeader later renders into the channel, and
        /// writes nothing itself. When a script is running, the definition comes from the script on
        /// top of the script stack. Otherwise it comes from the operation registry, looked up by
        /// the Document's _opname attribute.
        /// </summary>
        public void OnFinish(RequestContext context)
        {
            if (Document == null)
            {
                Document = context.PeekItem();
            }
            if (context.State.ScriptStack.Count() > 0)
            {
                // The top of the stack is cast to ScriptNode2; a null entry leaves entitySet
                // unchanged.
                ScriptNode2 script = (ScriptNode2)context.State.ScriptStack.Peek();
                if (script != null)
                {
                    this.entitySet = script.GetInfo();
                }
            }
            else
            {
                // A Document without _opname leaves entitySet unchanged.
                string operationName = Document.TryGetAttr("_opname", false);
                if (operationName != null)
                {
                    this.entitySet = (EntityDefinition)context.State.Operations.GetValue((object)operationName);
                }
            }
        }

        /// <summary>
        /// Set both by WriteHeader and by its callers; once it is true, no later event writes the
        /// header.
        /// </summary>
        private bool headerWritten = false;
        /// <summary>
        /// The item rendered as channel content; when left null, it is taken from the context's
        /// PeekItem the first time it is needed.
        /// </summary>
        public MirorelItem Document = null;
        /// <summary>
        /// Output stream that FlushOutput uses ahead of the context's Output.
        /// </summary>
        public StreamWrapper response = null;
        /// <summary>
        /// Holds text not yet flushed; it is replaced by a new builder after each successful flush.
        /// </summary>
        private TextBuilder buffer = new TextBuilder();
        private EntityDefinition entitySet = null;
        private AttributeWriter attributeWriter = new AttributeWriter();
        /// <summary>
        /// Maps each namespace prefix already declared on the rss element to its declaration text.
        /// </summary>
        private PropertyMap namespaces = new PropertyMap();

        public RssResponseWriter()
        {
        }

    }

    /// <summary>
    /// Runs the case children of a select node that match a value taken either from a template or
    /// from an item attribute, and runs the detached default when no case matched.
    /// </summary>
    internal sealed class SelectElement : IDataBinding, IQueryVisitor
    {

        /// <summary>
        /// Assigned once by the static constructor and used to qualify the tag name of each node.
        /// </summary>
        internal static KeywordScope Keywords;

        private FormatTemplate valueTemplate;

        private FormatTemplate attrTemplate;

        private DefaultStatement defaultStatement;

        private ScriptNode node;

        /// <summary>
        /// The tag name as qualified by Keywords, used in every error message this element raises.
        /// </summary>
        private string keywordName = null;

        /// <summary>
        /// Reads the node's attributes. value becomes a template evaluated at run time, and attr
        /// becomes a template naming an attribute to read. Any other attribute name fails parsing
        /// at once.
        /// </summary>
        public SelectElement(ScriptNode node)
        {
            this.node = node;
            keywordName = Keywords.QualifiedName(node);
            IObjectHolder attributes = this.node.Attributes.CreateIterator();
            while (attributes.IsDirty())
            {
                TagAttribute attribute = (TagAttribute)attributes.GetObject();
                string name = attribute.GetName();
                string text = attribute.GetValue();
                if (StringSlicer.AreEqual(name, "value"))
                {
                    valueTemplate = new FormatTemplate(text, this.node);
                }
                else if (StringSlicer.AreEqual(name, "attr"))
                {
                    attrTemplate = new FormatTemplate(text, this.node);
                }
                else
                {
                    throw new ParseFailure(GetKeywordName(), "Unknown attribute " + name + ".", this.node);
                }
            }
            // Exactly one of value or attr must be present; having neither or both fails parsing.
            if (valueTemplate == null && attrTemplate == null)
            {
                throw new ParseFailure(GetKeywordName(), "The parameter value OR attr must be specified for " + GetKeywordName() + ".", this.node);
            }
            if (valueTemplate != null && attrTemplate != null)
            {
                throw new ParseFailure(GetKeywordName(), "Both value OR attr cannot be specified for " + GetKeywordName() + ".", this.node);
            }
        }

        /// <summary>
        /// Evaluates the select value, then tests every case child in order and runs each one that
        /// matches, not just the first. A break thrown by a case ends only that case. Because
        /// matched is set in finally, a case that broke still counts as matched. The default runs
        /// when no case matched, including when the value is null. A break outside a loop ends the
        /// whole select quietly.
        /// </summary>
        public void Execute2(RequestContext context)
        {
            bool matched = false;
            context.SetDepth(node.Line);
            context.NotifyBegin(this);
            try
            {
                try
                {
                    string selected = ResolveValue(this, context);
                    try
                    {
                        if (selected != null)
                        {
                            IObjectHolder children = node.GetChildren().CreateIterator();
                            while (children.IsDirty())
                            {
                                ScriptNode child = (ScriptNode)children.GetObject();
                                // Only children handled by CaseKeyword are tested here; other
                                // children are skipped.
                                if (!(child.Handler is CaseKeyword))
                                {
                                    continue;
                                }
                                CaseKeyword caseKeyword = (CaseKeyword)child.Handler;
                                if (caseKeyword.Matches(selected, context))
                                {
                                    try
                                    {
                                        caseKeyword.Execute2(context);
                                    }
                                    catch (BreakException)
                                    {
                                    }
                                    finally
                                    {
                                        matched = true;
                                    }
                                }
                            }
                        }
                        if (!matched && defaultStatement != null)
                        {
                            defaultStatement.Execute2(context);
                        }
                    }
                    catch (BreakOutsideLoopException)
                    {
                    }
                }
                catch (DetailedException ex)
                {
                    // Errors are reported against this element before they propagate, and
                    // NotifyEnd below runs in every case.
                    context.ReportError((IDataBinding)this, ex);
                    throw;
                }
            }
            finally
            {
                context.NotifyEnd((IDataBinding)this);
            }
        }

        /// <summary>
        /// With a value template, returns its evaluated text. With an attr template, reads an
        /// attribute instead. "order.status" reads status from the item order, which is created if
        /// absent. "status" has no dot, so dot is -1, SliceFrom starts at 0, and status is read
        /// from the request item.
        /// </summary>
        public static string ResolveValue(SelectElement element, RequestContext context)
        {
            if (element.valueTemplate != null)
            {
                return element.valueTemplate.Evaluate(context);
            }
            string reference = element.attrTemplate.Evaluate(context);
            int dot = reference.IndexOf('.');
            MirorelItem item;
            if (dot != -1)
            {
                item = context.GetOrCreateItem(StringSlicer.Slice(reference, 0, dot));
            }
            else
            {
                item = context.GetRequestItem();
            }
            return item.GetAttribute(StringSlicer.SliceFrom(reference, dot + 1));
        }

        /// <summary>
        /// Takes a DefaultStatement child out of the node's children and keeps it aside, so it runs
        /// only on Execute2's no-match path; a second default replaces the first.
        /// </summary>
        public void Visit(ScriptNode child)
        {
            if (child.Handler is DefaultStatement)
            {
                node.Detach(child);
                defaultStatement = (DefaultStatement)child.Handler;
            }
        }

        public string GetKeywordName()
        {
            return keywordName;
        }

        /// <summary>
        /// Only DefaultCodeBuilder can emit this keyword; other builders receive an Unsupported
        /// call with the tag name.
        /// </summary>
        public void Serialize(CodeBuilder builder)
        {
            if (builder is DefaultCodeBuilder)
            {
                WriteCode((DefaultCodeBuilder)builder);
            }
            else
            {
                builder.Unsupported(GetKeywordName());
            }
        }

        /// <summary>
        /// Emits source that computes the match string through the select runtime class and runs
        /// each case's generated code inside a null check. When a default exists, the code declares
        /// a found flag, passes its name to each case's WriteWithResult, and guards the default
        /// with it. The flag variable is declared only when there is a default.
        /// </summary>
        private void WriteCode(DefaultCodeBuilder builder)
        {
            if (node != null)
            {
                builder.WriteSource(node).NewLine();
            }
            string foundVariable = null;
            if (defaultStatement != null)
            {
                foundVariable = builder.NextName("foundMatch");
                builder.WriteFormat("boolean {0} = false", new string[] { foundVariable }).EndStatement();
            }
            string matchVariable = builder.NextName("matchStr");
            builder.Write("String ").Write(matchVariable).Write(" = MIRORELSelectKeyWord.Exec(");
            builder.WriteConstructorCall("MIRORELSelectKeyWord", new object[] { GetKeywordName(), valueTemplate, attrTemplate }).Write(", ");
            builder.WriteContext().Write(")").EndStatement();
            builder.WriteFormat("if ({0} != null) ", new string[] { matchVariable }).Write("{").NewLine().Indent();
            IObjectHolder children = node.GetChildren().CreateIterator();
            while (children.IsDirty())
            {
                ScriptNode child = (ScriptNode)children.GetObject();
                if (child.Handler is CaseKeyword)
                {
                    ((CaseKeyword)child.Handler).WriteWithResult(builder, matchVariable, foundVariable);
                }
            }
            builder.Outdent().Write("}").NewLine();
            if (defaultStatement != null)
            {
                builder.WriteFormat("if (!{0}) ", new string[] { foundVariable }).Write("{").NewLine().Indent();
                defaultStatement.Serialize(builder);
                builder.Outdent().Write("}").NewLine();
            }
        }

        /// <summary>
        /// Registers the tag names this keyword answers to, with switch passed as an extra name.
        /// </summary>
        static SelectElement()
        {
            Keywords = new KeywordScope("select", "mirorel:select", "api:select", "arc:select", new string[] { "switch" });
        }

    }

    /// <summary>
    /// Assigns one attribute on an item, records a namespace on it, or copies another item into it.
    /// It is also the base class for setc and the unit that setm expands into.
    /// </summary>
    internal class SetElement : IDataBinding
    {

        private FormatTemplate attrTemplate;

        private FormatTemplate copyFromTemplate;

        private FormatTemplate itemTemplate;

        private FormatTemplate nsTemplate;

        protected internal ScriptNode Element;

        protected internal string Value;

        private string keywordName = null;

        /// <summary>
        /// Collects the five supported attributes as raw text and fails on any other name; the
        /// values are checked in Initialize.
        /// </summary>
        public SetElement(ScriptNode node)
        {
            Element = node;
            keywordName = Keywords.QualifiedName(node);
            string item = null;
            string attr = null;
            string value = null;
            string ns = null;
            string copyFrom = null;
            IObjectHolder attributes = Element.Attributes.CreateIterator();
            while (attributes.IsDirty())
            {
                TagAttribute attribute = (TagAttribute)attributes.GetObject();
                string name = attribute.GetName();
                string text = attribute.GetValue();
                if (name.Equals("item"))
                {
                    item = text;
                }
                else if (name.Equals("attr"))
                {
                    attr = text;
                }
                else if (name.Equals("value"))
                {
                    value = text;
                }
                else if (name.Equals("ns"))
                {
                    ns = text;
                }
                else if (name.Equals("copyfrom"))
                {
                    copyFrom = text;
                }
                else
                {
                    throw new ParseFailure(GetKeywordName(), "Unknown attribute \"" + name + "\".", Element);
                }
            }
            this.Initialize(item, attr, value, ns, copyFrom);
        }

        /// <summary>
        /// Builds a setter from strings without a script node, as setm does for each line. Element
        /// stays null, so the templates get a null node and a null value resolves to an empty
        /// string.
        /// </summary>
        public SetElement(string keywordName, string item, string attr, string value, string ns, string copyFrom)
        {
            this.keywordName = keywordName;
            this.Initialize(item, attr, value, ns, copyFrom);
        }

        /// <summary>
        /// Turns each given string into a template and keeps value raw for later evaluation. At
        /// least one of attr or item is required, and copyfrom cannot be combined with attr. For
        /// example, item="a" with copyfrom="b" passes, while attr="x" with copyfrom="b" fails.
        /// </summary>
        private void Initialize(string item, string attr, string value, string ns, string copyFrom)
        {
            if (item != null)
            {
                this.itemTemplate = new FormatTemplate(item, Element);
            }
            if (attr != null)
            {
                attrTemplate = new FormatTemplate(attr, Element);
            }
            if (value != null)
            {
                this.Value = value;
            }
            if (ns != null)
            {
                nsTemplate = new FormatTemplate(ns, Element);
            }
            if (copyFrom != null)
            {
                this.copyFromTemplate = new FormatTemplate(copyFrom, Element);
            }
            if (attrTemplate == null && this.itemTemplate == null)
            {
                throw new ParseFailure(GetKeywordName(), "The 'attr' or the 'item' parameter  must be specified.", Element);
            }
            if (this.copyFromTemplate != null && attrTemplate != null)
            {
                throw new ParseFailure(GetKeywordName(), "You cannot copy an item into an attribute.", Element);
            }
        }

        public void Execute2(RequestContext context)
        {
            context.SetDepth(Element.Line);
            context.NotifyBegin(this);
            try
            {
                try
                {
                    ApplySet(this, context);
                }
                catch (DetailedException ex)
                {
                    context.ReportError((IDataBinding)this, ex);
                    throw;
                }
            }
            finally
            {
                context.NotifyEnd((IDataBinding)this);
            }
        }

        /// <summary>
        /// The target is the named item, created if needed, or the header item when no item is
        /// given. A dotted attr such as "order.status" writes status on the item order instead, and
        /// it is rejected when item is also given. The ns and copyfrom steps then act on the
        /// target, in that order, after any attribute assignment.
        /// </summary>
        public static void ApplySet(SetElement element, RequestContext context)
        {
            MirorelItem target;
            if (element.itemTemplate != null)
            {
                target = context.GetOrCreateItem(element.itemTemplate.Evaluate(context));
            }
            else
            {
                target = context.GetHeaderItem();
            }
            string attrName = null;
            if (element.attrTemplate != null)
            {
                attrName = element.attrTemplate.Evaluate(context);
            }
            if (attrName != null)
            {
                // The value is resolved before the dot check, so child content runs even when the
                // check then fails.
                string value = element.ResolveValue(context);
                int dot = attrName.IndexOf('.');
                if (element.itemTemplate != null && dot != -1)
                {
                    throw new ParseFailure(element.GetKeywordName(), "You can either specify an item name using the item parameter or as part of the attr not both. Item parameter specified is " + element.itemTemplate.Evaluate(context) + " and attr parameter specified is " + attrName + ".", element.Element);
                }
                if (dot != -1)
                {
                    MirorelItem namedItem = context.GetOrCreateItem(StringSlicer.Slice(attrName, 0, dot));
                    namedItem.SetAttr(StringSlicer.SliceFrom(attrName, dot + 1), value);
                }
                else
                {
                    target.SetAttr(attrName, value);
                }
            }
            if (element.nsTemplate != null)
            {
                // AttributeWriter parses the ns text into a prefix and a URI, which are stored as
                // an extra attribute on the target.
                AttributeWriter ns = new AttributeWriter(element.nsTemplate.Evaluate(context));
                target.AddExtraAttr(ns.Prefix, ns.Uri);
            }
            if (element.copyFromTemplate != null)
            {
                // The source must already exist; unlike the target, it is looked up rather than
                // created.
                MirorelItem source = context.GetItem(element.copyFromTemplate.Evaluate(context));
                if (source == null)
                {
                    throw new ParseFailure(element.GetKeywordName(), "The item " + element.copyFromTemplate.Evaluate(context) + " does not exist.", element.Element);
                }
                target.CopyFrom(source, true);
            }
        }

        /// <summary>
        /// Without a value attribute, runs the child nodes with the context's source pointed at a
        /// fresh buffer and returns what they produced, decoded as UTF-8. The previous source is
        /// restored in finally, even if a child throws. With a value, evaluates it as a template on
        /// each call.
        /// </summary>
        protected internal virtual string ResolveValue(RequestContext context)
        {
            string result = "";
            if (this.Value == null && Element != null)
            {
                StreamWrapper previous = null;
                try
                {
                    ByteBuffer captured = new ByteBuffer();
                    previous = context.GetInputSource();
                    context.SetSource(captured);
                    IObjectHolder children = Element.GetChildren().CreateIterator();
                    while (children.IsDirty())
                    {
                        ScriptNode child = (ScriptNode)children.GetObject();
                        // Each child's handler is cast to IDataBinding; a child without a handler
                        // is skipped.
                        IDataBinding handler = (IDataBinding)child.Handler;
                        if (handler != null)
                        {
                            handler.Execute2(context);
                        }
                    }
                    result = Utf8Encoder.GetString(captured.ToArray());
                }
                finally
                {
                    context.SetSource(previous);
                }
            }
            else if (this.Value != null)
            {
                result = new FormatTemplate(this.Value, Element).Evaluate(context);
            }
            return result;
        }

        public virtual string GetKeywordName()
        {
            return keywordName;
        }

        /// <summary>
        /// As in select, only DefaultCodeBuilder is supported; the setter emits a call to the set
        /// runtime class.
        /// </summary>
        public void Serialize(CodeBuilder builder)
        {
            if (builder is DefaultCodeBuilder)
            {
                EmitSetCode((DefaultCodeBuilder)builder, "MIRORELSetKeyWord");
            }
            else
            {
                builder.Unsupported(GetKeywordName());
            }
        }

        /// <summary>
        /// Emits source that mirrors ResolveValue. For child content, it saves the template stream,
        /// swaps in a memory stream, emits the children, turns the captured bytes into streamVal
        /// and passes that to the setc runtime class, restoring the saved stream in a finally
        /// block. With a value attribute, it emits a single Exec call on className. With neither a
        /// node nor a value, nothing is emitted.
        /// </summary>
        protected internal void EmitSetCode(DefaultCodeBuilder builder, string className)
        {
            if (Element != null)
            {
                builder.WriteSource(Element).NewLine();
            }
            if (this.Value == null && Element != null)
            {
                string savedStream = builder.NextName("");
                builder.Write("OutputStream " + savedStream + " = null").EndStatement();
                builder.Write("try {").NewLine().Indent();
                builder.Write("ByteArrayOutputStream memStream = new ByteArrayOutputStream()").EndStatement();
                builder.Write(savedStream + " = ");
                builder.WriteContext().Write(".getTemplateStream()").EndStatement();
                builder.WriteContext().Write(".setTemplateStream(memStream)").EndStatement();
                IObjectHolder children = Element.GetChildren().CreateIterator();
                while (children.IsDirty())
                {
                    ScriptNode child = (ScriptNode)children.GetObject();
                    IDataBinding handler = (IDataBinding)child.Handler;
                    if (handler != null)
                    {
                        handler.Serialize(builder);
                    }
                }
                // This BufferVariable carries the name streamVal, the same name as the variable
                // declared in the generated line just below.
                BufferVariable streamValue = new BufferVariable();
                streamValue.Name = "streamVal";
                builder.Write("String streamVal = Utilities.getString(memStream.toByteArray())").EndStatement();
                builder.Write("MIRORELSetcKeyWord").Write(".Exec(");
                builder.WriteConstructorCall("MIRORELSetcKeyWord", new object[]
                {
                    GetKeywordName(),
                    this.itemTemplate,
                    attrTemplate,
                    streamValue,
                    nsTemplate,
                    this.copyFromTemplate
                }).Write(", ");
                builder.WriteContext().Write(")").EndStatement().Outdent();
                builder.Write("} finally {").NewLine().Indent();
                builder.WriteContext().Write(".setTemplateStream(" + savedStream + ")").EndStatement().Outdent();
                builder.Write("}").NewLine();
            }
            else if (this.Value != null)
            {
                builder.Write(className).Write(".Exec(");
                builder.WriteConstructorCall(className, new object[]
                {
                    GetKeywordName(),
                    this.itemTemplate,
                    attrTemplate,
                    this.Value,
                    nsTemplate,
                    this.copyFromTemplate
                }).Write(", ");
                builder.WriteContext().Write(")").EndStatement();
            }
        }

        internal static KeywordScope Keywords = new KeywordScope("set", "mirorel:set", "api:set", "arc:set", new string[0]);

    }

    /// <summary>
    /// A set whose value is taken literally: the value attribute as written, or otherwise the
    /// node's body text, with no template evaluation and no child execution.
    /// </summary>
    internal sealed class SetBodyElement : SetElement
    {

        private string keywordName = null;

        /// <summary>
        /// The base constructor checks the attributes; the keyword name is then qualified again
        /// against the setc names.
        /// </summary>
        public SetBodyElement(ScriptNode node) : base(node)
        {
            keywordName = Keywords2.QualifiedName(node);
        }

        public override string GetKeywordName()
        {
            return keywordName;
        }

        protected internal override string ResolveValue(RequestContext context)
        {
            string result = "";
            if (this.Value == null && Element != null)
            {
                result = Element.GetText();
            }
            else if (this.Value != null)
            {
                result = this.Value;
            }
            return result;
        }

        internal static KeywordScope Keywords2 = new KeywordScope("setc", "mirorel:setc", "api:setc", "arc:setc", new string[0]);

    }

    /// <summary>
    /// Applies several assignments taken from the body text of one node, one per line in the form
    /// name = value, all on the same item and with the same ns.
    /// </summary>
    internal sealed class SetMultipleElement : IDataBinding
    {

        private string item;

        private string ns;

        private string code;

        private ScriptNode node;

        private string keywordName = null;

        /// <summary>
        /// Only item and ns attributes are allowed; the assignments come from the node's text,
        /// which is stored unparsed.
        /// </summary>
        public SetMultipleElement(ScriptNode node)
        {
            this.node = node;
            this.keywordName = Keywords.QualifiedName(node);
            string itemName = null;
            string body = this.node.GetText();
            string nsName = null;
            IObjectHolder attributes = this.node.Attributes.CreateIterator();
            while (attributes.IsDirty())
            {
                TagAttribute attribute = (TagAttribute)attributes.GetObject();
                string name = attribute.GetName();
                string text = attribute.GetValue();
                if (name.Equals("item"))
                {
                    itemName = text;
                }
                else if (name.Equals("ns"))
                {
                    nsName = text;
                }
                else
                {
                    throw new ParseFailure(GetKeywordName(), "Unknown attribute \"" + name + "\".", this.node);
                }
            }
            this.Initialize(itemName, body, nsName);
        }

        private void Initialize(string item, string code, string ns)
        {
            this.item = item;
            this.code = code;
            this.ns = ns;
        }

        public void Execute2(RequestContext context)
        {
            context.SetDepth(node.Line);
            context.NotifyBegin(this);
            try
            {
                try
                {
                    ExecuteSet(this, context);
                }
                catch (DetailedException ex)
                {
                    context.ReportError((IDataBinding)this, ex);
                    throw;
                }
            }
            finally
            {
                context.NotifyEnd((IDataBinding)this);
            }
        }

        /// <summary>
        /// Parses the body on every run and applies the setters in order. The first failure is
        /// rethrown as a ParseFailure that quotes the whole body, and assignments made before it
        /// stay in place.
        /// </summary>
        public static void ExecuteSet(SetMultipleElement element, RequestContext context)
        {
            ObjectList setters = ParseSetters(element);
            try
            {
                for (int i = 0; i < setters.GetCount(); i++)
                {
                    SetElement.ApplySet((SetElement)setters.GetItem(i), context);
                }
            }
            catch (DetailedException ex)
            {
                throw new ParseFailure(element.GetKeywordName(), "Failed to execute set code: \"" + element.code + "\". Error: " + Utilities.GetExceptionMessage(ex), element.node);
            }
        }

        /// <summary>
        /// Splits the body on newlines and builds one SetElement for each non-empty line. The text
        /// before the first '=' names the attribute and the text after it is the value, both
        /// trimmed. A line with no '=', or one starting with '=', fails. For example, title = "Hi
        /// there" yields attr title with value Hi there.
        /// </summary>
        private static ObjectList ParseSetters(SetMultipleElement element)
        {
            ObjectList setters = new ObjectList();
            string newLine = "\n";
            string[] lines = Utilities.SplitString(element.code, newLine);
            if (lines == null)
            {
                return setters;
            }
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i];
                if (Utilities.IsNullOrEmpty(line))
                {
                    continue;
                }
                int separator = line.IndexOf('=');
                if (separator <= 0)
                {
                    throw new ParseFailure(element.GetKeywordName(), "Invalid set code: \"" + line + "\".", element.node);
                }
                string attrName = StringSlicer.Slice(line, 0, separator).Trim();
                string value = StringSlicer.SliceFrom(line, separator + 1).Trim();
                // A value opening with ''' spans lines: later lines are joined with newlines,
                // untrimmed, until one ends with '''. For example, note = '''a on one line and
                // b''' on the next gives "a\nb". If no line closes it, the rest of the body is
                // consumed and the value is kept as it stands.
                if (value.StartsWith("'''"))
                {
                    value = StringSlicer.SliceFrom(value, 3);
                    while (!value.EndsWith("'''") && i < lines.Length - 1)
                    {
                        i++;
                        value = value + newLine + lines[i];
                    }
                    if (value.EndsWith("'''"))
                    {
                        value = StringSlicer.Slice(value, 0, value.Length - 3);
                    }
                }
                else if (value.StartsWith("\""))
                {
                    // A leading double quote is dropped, and a trailing one too if present; quotes
                    // inside the value stay.
                    value = StringSlicer.SliceFrom(value, 1);
                    if (value.EndsWith("\""))
                    {
                        value = StringSlicer.Slice(value, 0, value.Length - 1);
                    }
                }
                // The value is stored raw, so SetElement later evaluates it as a template; each
                // setter repeats this node's item and ns.
                setters.Add(new SetElement(element.GetKeywordName(), element.item, attrName, value, element.ns, null));
            }
            return setters;
        }

        public string GetKeywordName()
        {
            return this.keywordName;
        }

        /// <summary>
        /// Emits the node's source line once, then lets each parsed setter serialize itself as a
        /// plain set with a value.
        /// </summary>
        public void Serialize(CodeBuilder builder)
        {
            builder.WriteSource(node).NewLine();
            ObjectList setters = ParseSetters(this);
            for (int i = 0; i < setters.GetCount(); i++)
            {
                ((SetElement)setters.GetItem(i)).Serialize(builder);
            }
        }

        internal static KeywordScope Keywords = new KeywordScope("setm", "mirorel:setm", "api:setm", "arc:setm", new string[0]);

    }

    /// <summary>
    /// Raises a script error whose code, message and details come from templates evaluated at run
    /// time.
    /// </summary>
    internal sealed class ThrowElement : IDataBinding
    {

        private FormatTemplate codeTemplate;

        private FormatTemplate detailsTemplate;

        private FormatTemplate messageTemplate;

        private ScriptNode node;

        private string keywordName = null;

        /// <summary>
        /// code is required. Any attribute name starting with desc or mes, such as description or
        /// message, sets the message, and one starting with details sets the details. A later
        /// matching attribute replaces an earlier one, and a missing message or missing details
        /// default to empty templates.
        /// </summary>
        public ThrowElement(ScriptNode node)
        {
            this.node = node;
            keywordName = Keywords.QualifiedName(node);
            IObjectHolder attributes = this.node.Attributes.CreateIterator();
            while (attributes.IsDirty())
            {
                TagAttribute attribute = (TagAttribute)attributes.GetObject();
                string name = attribute.GetName();
                string text = attribute.GetValue();
                if (name.Equals("code"))
                {
                    codeTemplate = new FormatTemplate(text, this.node);
                }
                else if (name.StartsWith("desc") || name.StartsWith("mes"))
                {
                    messageTemplate = new FormatTemplate(text, this.node);
                }
                else if (name.StartsWith("details"))
                {
                    this.detailsTemplate = new FormatTemplate(text, this.node);
                }
                else
                {
                    throw new ParseFailure(GetKeywordName(), "Unknown attribute " + name + ".", this.node);
                }
            }
            if (codeTemplate == null)
            {
                throw new ParseFailure(GetKeywordName(), "Attribute code must be specified.", this.node);
            }
            if (messageTemplate == null)
            {
                messageTemplate = new FormatTemplate("", this.node);
            }
            if (this.detailsTemplate == null)
            {
                this.detailsTemplate = new FormatTemplate("", this.node);
            }
        }

        public void Execute2(RequestContext context)
        {
            context.SetDepth(node.Line);
            context.NotifyBegin(this);
            try
            {
                try
                {
                    ThrowError(this, context);
                }
                catch (DetailedException ex)
                {
                    context.ReportError((IDataBinding)this, ex);
                    throw;
                }
            }
            finally
            {
                context.NotifyEnd((IDataBinding)this);
            }
        }

        /// <summary>
        /// Always throws: the error is built from the evaluated code and message, and the details
        /// become its full message. Execute2 then reports it against this element before it
        /// propagates.
        /// </summary>
        public static void ThrowError(ThrowElement element, RequestContext context)
        {
            ParseFailure error = new ParseFailure(element.codeTemplate.Evaluate(context), element.messageTemplate.Evaluate(context), element.node);
            error.SetFullMessage(element.detailsTemplate.Evaluate(context));
            throw error;
        }

        public string GetKeywordName()
        {
            return keywordName;
        }

        public void Serialize(CodeBuilder builder)
        {
            if (builder is DefaultCodeBuilder)
            {
                WriteCode((DefaultCodeBuilder)builder);
            }
            else
            {
                builder.Unsupported(GetKeywordName());
            }
        }

        private void WriteCode(DefaultCodeBuilder builder)
        {
            if (node != null)
            {
                builder.WriteSource(node).NewLine();
            }
            builder.Write("MIRORELThrowKeyWord.Exec(");
            builder.WriteConstructorCall("MIRORELThrowKeyWord", new object[]
            {
                GetKeywordName(),
                codeTemplate,
                messageTemplate,
                this.detailsTemplate
            }).Write(", ");
            builder.WriteContext().Write(")").EndStatement();
        }

        internal static KeywordScope Keywords = new KeywordScope("throw", "mirorel:throw", "api:throw", "arc:throw", new string[0]);

    }

    /// <summary>
    /// Runs its children and passes any error to its detached catch elements in order, then runs
    /// the detached finally element whether or not an error occurred.
    /// </summary>
    internal sealed class TryElement : IDataBinding, IQueryVisitor
    {

        private ObjectList catches;

        private ScriptNode node;

        private string keywordName = null;

        private FinallyElement finallyElement = null;

        /// <summary>
        /// The try tag takes no attributes; its catch and finally children are collected later by
        /// Visit.
        /// </summary>
        public TryElement(ScriptNode node)
        {
            this.node = node;
            keywordName = Keywords.QualifiedName(node);
            this.catches = new ObjectList();
            if (node.Attributes != null && node.Attributes.GetCount() != 0)
            {
                throw new ParseFailure(GetKeywordName(), GetKeywordName() + " should not have any attributes.", this.node);
            }
        }

        /// <summary>
        /// An error that is not a DetailedException is wrapped as a "system" DetailedException, so
        /// catches always see one error type. An error rethrown from HandleError, or thrown by a
        /// catch or by the finally element, leaves through the outer catch, which reports it
        /// against this element and rethrows it. The sibling System.Exception clause never sees
        /// such an error.
        /// </summary>
        public void Execute2(RequestContext context)
        {
            context.SetDepth(node.Line);
            context.NotifyBegin(this);
            try
            {
                try
                {
                    try
                    {
                        IObjectHolder children = node.GetChildren().CreateIterator();
                        while (children.IsDirty())
                        {
                            ScriptNode child = (ScriptNode)children.GetObject();
                            IDataBinding handler = (IDataBinding)child.Handler;
                            if (handler != null)
                            {
                                handler.Execute2(context);
                            }
                        }
                    }
                    catch (DetailedException ex)
                    {
                        HandleError(ex, context);
                    }
                    catch (System.Exception ex)
                    {
                        HandleError(new DetailedException("system", ExceptionFormatter.Format(ex)), context);
                    }
                    finally
                    {
                        // Runs after a catch has handled the error, and also when HandleError
                        // rethrows, before the error reaches the outer catch.
                        if (finallyElement != null)
                        {
                            finallyElement.Execute2(context);
                        }
                    }
                }
                catch (DetailedException ex)
                {
                    context.ReportError((IDataBinding)this, ex);
                    throw;
                }
            }
            finally
            {
                context.NotifyEnd((IDataBinding)this);
            }
        }

        /// <summary>
        /// Hands the error to each catch in declaration order and runs it; the first catch whose
        /// IsCaught returns true ends the search. If no catch reports it caught, the same error
        /// object is rethrown.
        /// </summary>
        private void HandleError(DetailedException error, RequestContext context)
        {
            bool caught = false;
            for (int i = 0; i < this.catches.GetCount(); i++)
            {
                CatchKeyword catchKeyword = (CatchKeyword)this.catches.GetAt(i);
                catchKeyword.SetError(error);
                catchKeyword.Execute2(context);
                caught = catchKeyword.IsCaught();
                if (caught)
                {
                    break;
                }
            }
            if (!caught)
            {
                throw error;
            }
        }

        /// <summary>
        /// Detaches catch and finally children so that normal child execution skips them. A second
        /// finally fails parsing, with the message built from the try tag's qualified names.
        /// </summary>
        public void Visit(ScriptNode child)
        {
            if (child.Handler is CatchKeyword)
            {
                node.Detach(child);
                this.catches.AddItem(child.Handler);
            }
            else if (child.Handler is FinallyElement)
            {
                if (finallyElement != null)
                {
                    throw new ParseFailure(KeywordScope.Qualify(GetKeywordName(), "script"), KeywordScope.Qualify(GetKeywordName(), "finally") + " can not be repeated within a " + KeywordScope.Qualify(GetKeywordName(), "script") + " section.", node);
                }
                finallyElement = (FinallyElement)child.Handler;
                node.Detach(child);
            }
        }

        public string GetKeywordName()
        {
            return keywordName;
        }

        public void Serialize(CodeBuilder builder)
        {
            if (builder is DefaultCodeBuilder)
            {
                WriteCode((DefaultCodeBuilder)builder);
            }
            else
            {
                builder.Unsupported(GetKeywordName());
            }
        }

        /// <summary>
        /// Emits a try/catch/finally in the generated syntax. The catch block turns the error into
        /// a typed variable, declares a caught flag, lets each catch element emit its own test, and
        /// rethrows when the flag is still false. The exr and caughtEx names are looked up again
        /// through CurrentName and released once the catch block is written.
        /// </summary>
        private void WriteCode(DefaultCodeBuilder builder)
        {
            builder.WriteComment(GetKeywordName()).NewLine();
            builder.Write("try {").NewLine().Indent();
            IObjectHolder children = node.GetChildren().CreateIterator();
            while (children.IsDirty())
            {
                ScriptNode child = (ScriptNode)children.GetObject();
                IDataBinding handler = (IDataBinding)child.Handler;
                if (handler != null)
                {
                    handler.Serialize(builder);
                }
            }
            builder.Outdent().Write("} catch(Exception ex) {").NewLine().Indent();
            string errorVariable = builder.NextName("exr");
            builder.Write("MIRORELException " + errorVariable + " = null").EndStatement();
            builder.Write("if (ex instanceof MIRORELException) " + errorVariable + " = (MIRORELException) ex").EndStatement();
            builder.Write("else " + errorVariable + " = new MIRORELException(\"system\",CoreException.getExceptionMessage(ex))").EndStatement().NewLine();
            builder.Write("boolean ").Write(builder.NextName("caughtEx")).Write(" = false").EndStatement();
            for (int i = 0; i < this.catches.GetCount(); i++)
            {
                ((CatchKeyword)this.catches.GetAt(i)).Serialize(builder);
            }
            builder.Write("if(!").Write(builder.CurrentName("caughtEx")).Write(") throw ").Write(builder.CurrentName("exr")).EndStatement();
            builder.ReleaseName("caughtEx");
            builder.ReleaseName("exr");
            builder.Outdent().Write("} finally {").NewLine().Indent();
            if (finallyElement != null)
            {
                finallyElement.Serialize(builder);
            }
            builder.Outdent().Write("}").NewLine();
        }

        internal static KeywordScope Keywords = new KeywordScope("try", "mirorel:try", "api:try", "arc:try", new string[0]);

    }

}
