/*
 * Writes the service document as JSON while reusing AtomServiceWriter's one-time setup and Finish
 * sequence. The header, footer and entries change shape with P. At w or above the header carries
 * @odata.context, above G it carries odata.metadata, and otherwise the names are listed under
 * "EntitySets". Entries with kind FunctionImport are left out, and a local counter places the
 * commas between entries. The content type is always JSON.
 */
namespace SqlFunctions
{
    internal sealed class JsonServiceWriter : AtomServiceWriter
    {
        public override void WriteResourceEntry(RequestContext context, AttributeItem item)
        {
            if (!this.brn)
                this.InitializeService(context);
            // A FunctionImport kind, as compared by TextUtil2.a, is skipped; everything else with
            // a name is listed, whatever its kind.
            if (item != null && !StringUtil.Xh(item.GetAttr("odata:name")) && !TextUtil2.a(item.GetAttr("odata:kind"), "FunctionImport"))
            {
                // entryCount is zero only before the first entry is written, so commas appear
                // between entries.
                if (this.entryCount > 0)
                    this.i.Ym(",");
                // Each value goes through UrlEncoder.G, and the url is also passed through
                // StringUtil.XI first. Above brf the object includes the kind, above G it holds
                // only name and url, and otherwise a bare string is written.
                if (this.P > ServiceWriterBase.brf)
                    this.i.Ym("{\"name\":\"" + UrlEncoder.G(item.GetAttr("odata:name")) + "\",\"kind\":\"" + UrlEncoder.G(item.GetAttr("odata:kind")) + "\",\"url\":\"" + UrlEncoder.G(StringUtil.XI(item.GetAttr("odata:name"))) + "\"}");
                else if (this.P > ServiceWriterBase.G)
                    this.i.Ym("{\"name\":\"" + UrlEncoder.G(item.GetAttr("odata:name")) + "\",\"url\":\"" + UrlEncoder.G(StringUtil.XI(item.GetAttr("odata:name"))) + "\"}");
                else
                    this.i.Ym("\"" + UrlEncoder.G(StringUtil.XI(item.GetAttr("odata:name"))) + "\"");
                ++this.entryCount;
            }
            this.HR(context);
        }

        protected internal override bool IsBodyRequired()
        {
            bool required = true;

            return required;
        }

        /// <summary>
        /// The Accept header and odata:format are ignored here.
        /// </summary>
        protected internal override string GetContentType(RequestContext context)
        {
            string contentType = "application/json;charset=utf-8";

            return contentType;
        }

        protected internal override void WriteServiceHeader(string title)
        {
            // InitializeService sets serviceBaseUrl before calling this, so the context URL gets
            // the computed base.
            if (this.P >= ServiceWriterBase.w)
                this.i.Ym("{\"@odata.context\":\"" + this.serviceBaseUrl + "$metadata\",\"value\":[");
            else if (this.P > ServiceWriterBase.G)
                this.i.Ym("{\"odata.metadata\":\"" + this.serviceBaseUrl + "$metadata\",\"value\":[");
            else
            {
                this.i.Ym("{\r\n");
                this.i.Ym("");
                this.i.Ym("\"EntitySets\" : [\r\n");
            }
        }

        protected internal override void WriteServiceFooter()
        {
            // The footer chooses its branch with the same P > G test as the header, so each header
            // form gets its own closing sequence.
            if (this.P > ServiceWriterBase.G)
            {
                this.i.Ym("]}");
            }
            else
            {
                this.i.Ym("\r\n]");
                this.i.Ym("\r\n}");
                this.i.Ym("\r\n}");
            }
        }

        /// <summary>
        /// Counts listed entries so that commas are placed correctly. It is unrelated to any
        /// counter in the feed writers.
        /// </summary>
        private int entryCount;
    }
}
