/*
 * Produces an AtomPub service document in XML that lists the service's entity sets and, when P is
 * at least w, its singletons. The first call to WriteResourceEntry or Finish runs
 * InitializeService, which works out serviceBaseUrl from request attributes and writes the header.
 * Because InitializeService sets brn, that setup happens only once per writer. Each later resource
 * entry adds one element inside the workspace, and Finish writes the closing tags. GetContentType
 * chooses between application/xml and application/atomsvc+xml. JsonServiceWriter keeps this call
 * order but replaces the header, footer, entry and content-type hooks.
 */
namespace SqlFunctions
{
    internal class AtomServiceWriter : ServiceWriterBase
    {
        public override void Finish(RequestContext context)
        {
            // If no entry was ever written, Finish still sets up the header first, so the document
            // comes out well formed with an empty workspace.
            if (!this.brn)
                this.InitializeService(context);
            this.WriteServiceFooter();
            this.HR(context);
        }

        public override void WriteResourceEntry(RequestContext context, AttributeItem item)
        {
            if (!this.brn)
                this.InitializeService(context);
            // Kind is compared after ToLower, so "EntitySet" and "entityset" both give a
            // collection element. Null items, or items of any other kind, add nothing but still
            // reach HR.
            if (item != null && !StringUtil.Xh(item.GetAttr("odata:kind")) && (!StringUtil.Xh(item.GetAttr("odata:name")) && !(item.GetAttr("odata:kind").ToLower() != "entityset")))
                this.WriteCollection(item.GetAttr("odata:name"));
            else if (item != null && !StringUtil.Xh(item.GetAttr("odata:kind")) && (!StringUtil.Xh(item.GetAttr("odata:name")) && !(item.GetAttr("odata:kind").ToLower() != "singleton")) && this.P >= ServiceWriterBase.w)
                this.WriteCollection("metadata:singleton", item.GetAttr("odata:name"));
            this.HR(context);
        }

        protected internal virtual void WriteServiceHeader(string title)
        {
            this.i.Ym("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n");
            this.i.Ym("<service xml:base=\"");
            // A null title falls back to "Default" for the workspace's atom:title.
            if (title == null)
                title = "Default";
            // xml:base takes whatever InitializeService stored, which may be the empty string.
            this.i.Ym(this.serviceBaseUrl);
            this.i.Ym("\" ");
            this.i.Ym("xmlns:atom=\"http://www.w3.org/2005/Atom\" ");
            this.i.Ym("xmlns:app=\"http://www.w3.org/2007/app\" ");
            if (this.P >= ServiceWriterBase.w)
            {
                this.i.Ym("xmlns:metadata=\"").Ym("http://docs.oasis-open.org/odata/ns/metadata").Ym("\" ");
                this.i.Ym("metadata:context=\"$metadata\" ");
            }

            this.i.Ym("xmlns=\"http://www.w3.org/2007/app\">\r\n");
            this.i.Ym(ServiceWriterBase.brl + "<workspace>\r\n");
            this.i.Ym(ServiceWriterBase.r + "<atom:title>" + title + "</atom:title>\r\n");
        }

        protected internal virtual void WriteCollection(string name)
        {
            this.WriteCollection("collection", name);
        }

        protected internal virtual void WriteCollection(string element, string name)
        {
            // Both the href and the atom:title go through TextUtil2.T, so the same treatment
            // applies to the attribute and the element text.
            this.i.Ym(ServiceWriterBase.r + "<" + element + " href=\"");
            this.i.Ym(TextUtil2.T(name));
            this.i.Ym("\">\r\n");
            this.i.Ym(ServiceWriterBase.c + "<atom:title>");
            this.i.Ym(TextUtil2.T(name));
            this.i.Ym("</atom:title>\r\n");
            this.i.Ym(ServiceWriterBase.r + "</" + element + ">\r\n");
        }

        protected internal virtual void WriteServiceFooter()
        {
            this.i.Ym(ServiceWriterBase.brl + "</workspace>\r\n</service>\r\n");
        }

        /// <summary>
        /// brn is set first, so a second call from WriteResourceEntry or Finish does not repeat the
        /// header. The value from rss:link is the default, and odata:link replaces it when present.
        /// </summary>
        protected internal void InitializeService(RequestContext context)
        {
            this.brn = true;
            AttributeItem item = context.q();
            this.serviceBaseUrl = item.GetAttr("rss:link");
            if ((!(null == item)) && (!(null == item.GetAttr("odata:link"))))
            {
                this.serviceBaseUrl = item.GetAttr("odata:link");
                if (null == this.serviceBaseUrl)
                    this.serviceBaseUrl = "";
                // For a link such as "x/api.rsc/Orders", ".rsc" is found at index 5, and index + 4
                // = 9 is passed to StringUtil2.U before "/" is appended.
                int index = this.serviceBaseUrl.IndexOf(".rsc");
                if (index > -1)
                    this.serviceBaseUrl = StringUtil2.U(this.serviceBaseUrl, 0, index + 4) + "/";
                // When RequestHelper.r returns a connector that passes the Xh check, it is added
                // as "@connector/" after the base.
                string connector = RequestHelper.r(NullConnectors.Empty());
                if (!StringUtil.Xh(connector))
                    this.serviceBaseUrl = this.serviceBaseUrl + "@" + connector + "/";
            }
            
            // The title comes from H, and the header is written before HR runs.
            this.WriteServiceHeader(this.H);
            this.HR(context);
        }

        /// <summary>
        /// Without odata:format, the Accept header decides. For example, "application/atom+xml"
        /// gives application/xml, while "application/json" or a missing Accept gives
        /// application/atomsvc+xml. A format matched by StringUtil2.J against "xml" or
        /// "application/atom+xml" gives application/xml, and any other format gives atomsvc.
        /// </summary>
        protected internal override string GetContentType(RequestContext context)
        {
            AttributeItem item = context.q();
            string format = item.GetAttr("odata:format");
            string accept;
            string contentType;
            if (TextUtil2.l(format))
            {
                accept = context.r("").GetAttr("Accept");
                if (!TextUtil2.l(accept))
                {
                    if (accept.IndexOf("application/xml") > -1 || accept.IndexOf("application/atom+xml") > -1)
                        contentType = "application/xml;charset=utf-8";
                    else
                        contentType = "application/atomsvc+xml;charset=utf-8";
                }
                else
                    contentType = "application/atomsvc+xml;charset=utf-8";
            }
            else if (StringUtil2.J(format, "xml") || StringUtil2.J(format, "application/atom+xml"))
                contentType = "application/xml;charset=utf-8";
            else
                contentType = "application/atomsvc+xml;charset=utf-8";
            return contentType;
        }

        /// <summary>
        /// This field stays empty until InitializeService fills it. It becomes the xml:base here
        /// and the prefix of the $metadata context URL in JsonServiceWriter.
        /// </summary>
        protected internal string serviceBaseUrl = "";
    }
}
