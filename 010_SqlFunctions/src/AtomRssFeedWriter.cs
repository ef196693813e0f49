/*
 * Turns one attribute item into feed markup: an RSS item, an Atom entry when isRss is set, or a
 * bare body with no wrapper when isAtomInput is set. Render replaces the output, calls WriteBody,
 * and then builds the opening tag from the namespace declarations that WriteBody collected.
 * WriteBody handles rss: keys in one of two ways: it maps them to atom: keys through MapRssToAtom
 * and writes them with WriteAtomElement, or it passes each one to WriteRssElement. Every key with
 * another prefix is written as its own element and also adds a row to an HTML table. The written
 * flags set along the way decide which fallback description, guid, id, updated and content
 * elements WriteBody writes at the end.
 */
namespace SqlFunctions
{
    using System;

    /// <summary>
    /// One instance holds the state of one rendering; Render replaces only output, so
    /// descriptionHtml, namespaces and the written flags carry over into any second Render call.
    /// </summary>
    internal sealed class AtomRssFeedWriter
    {
        /// <summary>
        /// Maps each prefix to its declaration, filled by WriteBody for prefixes that
        /// parentNamespaces does not already hold with the same value; Render writes each stored
        /// value verbatim inside the opening tag.
        /// </summary>
        private ColumnCollection namespaces;
        /// <summary>
        /// When true, WriteBody maps rss: keys to atom: ones and Render wraps the body in an entry
        /// element; when false, rss: keys are written directly and the wrapper is an item element.
        /// </summary>
        public bool isRss = false;
        /// <summary>
        /// Starts as an open table with a header row; AppendDescriptionRow adds one row per custom
        /// value, and WriteBody closes it before using it as a description, as the xhtml content
        /// and as the input hashed for a guid or id.
        /// </summary>
        private string descriptionHtml = "<table><tr><th>Name</th><th>Value</th></tr>";
        private NamespaceDecl namespaceDecl;
        /// <summary>
        /// Rebuilt by MapRssToAtom; holds every source key plus the atom: keys derived from rss:
        /// ones, and it is the only map the WriteAtom methods read.
        /// </summary>
        private AttributeItem atomValues = null;
        /// <summary>
        /// The item being rendered; rss: values and custom-prefix values are read from it.
        /// </summary>
        private AttributeItem sourceItem = null;
        private SqlTextBuilder output;
        public bool titleWritten;
        /// <summary>
        /// Set when an updated element is written; on the isRss path it blocks the timestamp
        /// fallback.
        /// </summary>
        public bool updatedWritten;
        /// <summary>
        /// Defaults to true; when false, no generated description table is written even if custom
        /// fields exist.
        /// </summary>
        public bool includeDescriptionTable;
        /// <summary>
        /// Defaults to true; gates both the hashed guid on the RSS path and the hashed id on the
        /// isRss path.
        /// </summary>
        public bool includeGuid;
        /// <summary>
        /// Read only together with isOData in Render, where it adds the metadata and Atom xmlns
        /// attributes to the opening tag.
        /// </summary>
        public bool includeXmlnsDeclarations;
        /// <summary>
        /// Wraps custom fields in a content and m:properties block, gives namespaceDecl.I the
        /// dataservices namespace, and suppresses the generated xhtml content.
        /// </summary>
        public bool isOData;
        /// <summary>
        /// Set from channelLevel: when true, Render writes no wrapper, description maps to subtitle
        /// instead of content, and WriteRssElement takes its first branch.
        /// </summary>
        public bool isAtomInput;
        /// <summary>
        /// Declarations already in scope, taken from knownNamespaces; when null, every custom
        /// prefix is recorded for declaration.
        /// </summary>
        private ColumnCollection parentNamespaces;
        /// <summary>
        /// contentWritten and idWritten are set by WriteRssElement or WriteAtomElement; they stop
        /// WriteBody from writing its generated description or content, and its hashed guid or id.
        /// </summary>
        public bool contentWritten;
        public bool idWritten;

        internal AtomRssFeedWriter(ColumnCollection knownNamespaces, bool channelLevel, AttributeItem item)
        {
            this.parentNamespaces = null;
            this.contentWritten = false;
            this.idWritten = false;
            this.titleWritten = false;
            this.updatedWritten = false;
            this.includeDescriptionTable = true;
            this.includeGuid = true;
            this.namespaces = new ColumnCollection();
            this.isRss = false;
            this.isAtomInput = false;
            this.namespaceDecl = new NamespaceDecl();
            this.output = new SqlTextBuilder();
            this.isOData = false;
            this.includeXmlnsDeclarations = false;
            this.parentNamespaces = knownNamespaces;
            this.isAtomInput = channelLevel;
            this.sourceItem = item;
            this.atomValues = new AttributeItem();
        }

        /// <summary>
        /// Works in two passes. The first copies every source key and its values into a fresh
        /// atomValues, so keys already in atom: form are present before any mapping. The second
        /// maps the rss title, description, guid, pubdate and link onto atom keys, each only while
        /// that atom key is still absent, so explicit atom: values win over mapped ones.
        /// </summary>
        private void MapRssToAtom()
        {
            ValueList keys = this.sourceItem.MatchValues("", false);
            this.atomValues = new AttributeItem();
            for (int i = 0; i < keys.T(); i++)
            {
                string key = (string)keys.J(i);
                this.atomValues.PutAttrValues(key, this.sourceItem.FindValues(key, false));
            }
            keys = this.sourceItem.MatchValues("", false);
            for (int i = 0; i < keys.T(); i++)
            {
                // An exception while mapping one key is caught and ignored, so that key stays
                // unmapped and the loop goes on with the next.
                try
                {
                    string name = (string)keys.J(i);
                    ValueList values = this.sourceItem.FindValues(name, false);
                    // The local name comes from StringUtil2.d at the length of "rss:" and is
                    // compared against lower-case literals such as pubdate.
                    string localName = StringUtil2.d(name, "rss:".Length);
                    if (localName.Equals("title"))
                    {
                        if (this.atomValues.FindValues("atom:title", false) == null)
                        {
                            this.atomValues.PutAttrValues("atom:title", values);
                        }
                        continue;
                    }
                    if (localName.Equals("description"))
                    {
                        // When isAtomInput is set, the description becomes atom:subtitle;
                        // otherwise it becomes atom:content, which WriteAtomElement later writes
                        // before setting contentWritten.
                        if (!this.isAtomInput)
                        {
                            if (this.atomValues.FindValues("atom:content", false) == null)
                            {
                                this.atomValues.PutAttrValues("atom:content", values);
                            }
                        }
                        else if (this.atomValues.FindValues("atom:subtitle", false) == null)
                        {
                            this.atomValues.PutAttrValues("atom:subtitle", values);
                        }
                        continue;
                    }
                    if (localName.Equals("guid"))
                    {
                        if (this.atomValues.FindValues("atom:id", false) == null)
                        {
                            this.atomValues.PutAttrValues("atom:id", values);
                        }
                        continue;
                    }
                    if (localName.Equals("pubdate"))
                    {
                        if (this.atomValues.FindValues("atom:updated", false) == null)
                        {
                            this.atomValues.PutAttrValues("atom:updated", values);
                        }
                        continue;
                    }
                    // Link mapping runs only while atom:link@href is absent; because the loop
                    // appends to that key, later passes skip it and the enclosures are added once.
                    if (localName.Equals("link") && (this.atomValues.FindValues("atom:link@href", false) == null))
                    {
                        for (int j = 0; j < values.T(); j++)
                        {
                            string href = (string)values.J(j);
                            // href and rel are appended in step so WriteAtomLink can pair them by
                            // index; for example, one link L and one enclosure E give hrefs [L, E]
                            // and rels [alternate, enclosure].
                            this.atomValues.AppendAttr("atom:link@href", href);
                            this.atomValues.AppendAttr("atom:link@rel", "alternate");
                        }
                        values = this.sourceItem.FindValues("rss:enclosure@url", false);
                        if (values != null)
                        {
                            for (int k = 0; k < values.T(); k++)
                            {
                                string url = (string)values.J(k);
                                this.atomValues.AppendAttr("atom:link@href", url);
                                this.atomValues.AppendAttr("atom:link@rel", "enclosure");
                                // The enclosure length is read at position k + 1 and stored under
                                // a key ending in #(k + 1).
                                string length = this.sourceItem.GetAttrAt("rss:enclosure@length", k + 1);
                                this.atomValues.SetAttr("atom:link@length#" + (k + 1), length);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Adds one table row for each value of name, with both the name and the value passed
        /// through TextUtil2.T; WriteBody calls it only with keys taken from the source item's own
        /// key list.
        /// </summary>
        private void AppendDescriptionRow(string name)
        {
            ValueList values = this.sourceItem.FindValues(name, false);
            for (int i = 0; i < values.T(); i++)
            {
                string value = (string)values.J(i);
                this.descriptionHtml = this.descriptionHtml + "<tr><td>" + TextUtil2.T(name) + "</td><td>" + TextUtil2.T(value) + "</td></tr>";
            }
        }

        private void WriteAtomCategory(string element)
        {
            string key = "atom:" + element;
            ValueList values = this.atomValues.FindValues(key, false);
            ValueList terms = this.atomValues.FindValues(key + "@term", false);
            ValueList schemes = this.atomValues.FindValues(key + "@scheme", false);
            ValueList labels = this.atomValues.FindValues(key + "@label", false);
            for (int i = 0; i < values.T(); i++)
            {
                string term = "undefined";
                string text = TextUtil2.T((string)values.J(i));
                if ((terms != null) && ((terms.T() > i) && (terms.J(i) != null)))
                {
                    term = (string)terms.J(i);
                }
                this.output.Ym("<" + element + " term=\"" + TextUtil2.T(term) + "\" ");
                if ((schemes != null) && ((schemes.T() > i) && (schemes.J(i) != null)))
                {
                    this.output.Ym(" scheme=\"" + TextUtil2.T((string)schemes.J(i)) + "\" ");
                }
                if ((labels != null) && ((labels.T() > i) && (labels.J(i) != null)))
                {
                    this.output.Ym(" label=\"" + TextUtil2.T((string)labels.J(i)) + "\" ");
                }
                this.output.Ym(">");
                this.output.Ym(text);
                this.output.Ym("</" + element + ">");
            }
        }

        /// <summary>
        /// Dispatches one atom: key name to its writer, using only the first value. Names with no
        /// branch, such as link@rel or category@term, write nothing here, because the link,
        /// category or person writer reads them when it handles the main key. content is written
        /// only when isAtomInput is false, and subtitle only when it is true.
        /// </summary>
        private void WriteAtomElement(string name)
        {
            ValueList values = this.atomValues.FindValues("atom:" + name, false);
            if (values != null)
            {
                string value = (string)values.J(0);
                if (name.Equals("content") && (!this.isAtomInput))
                {
                    this.WriteAtomText("content");
                    this.contentWritten = true;
                }
                else if (name.Equals("subtitle") && this.isAtomInput)
                {
                    this.WriteAtomText("subtitle");
                    this.contentWritten = true;
                }
                else if (name.Equals("id") && (!this.isAtomInput))
                {
                    if (!value.StartsWith("http://"))
                    {
                        value = "http://www.feedhost.example/" + value;
                    }
                    this.WriteElement("id", value, null, null);
                    this.idWritten = true;
                }
                else if (name.Equals("author_name"))
                {
                    this.WriteAtomPerson("author");
                }
                else if (name.Equals("title"))
                {
                    this.WriteAtomText("title");
                    this.titleWritten = true;
                }
                else if (name.Equals("category"))
                {
                    this.WriteAtomCategory("category");
                }
                else if (name.Equals("contributor_name"))
                {
                    this.WriteAtomPerson("contributor");
                }
                else if (name.Equals("link@href"))
                {
                    this.WriteAtomLink("link");
                }
                else if (name.Equals("updated"))
                {
                    this.WriteElement("updated", value, null, null);
                    this.updatedWritten = true;
                }
            }
        }

        /// <summary>
        /// Writes one self-closing element per href. rel, type, hreflang, title and length come
        /// from parallel lists by index and are left out when a list is shorter or its entry is
        /// null. hrefs drives the loop and exists whenever WriteAtomElement reaches this through
        /// link@href.
        /// </summary>
        private void WriteAtomLink(string element)
        {
            string key = "atom:" + element;
            ValueList hrefs = this.atomValues.FindValues(key + "@href", false);
            ValueList rels = this.atomValues.FindValues(key + "@rel", false);
            ValueList types = this.atomValues.FindValues(key + "@type", false);
            ValueList hreflangs = this.atomValues.FindValues(key + "@hreflang", false);
            ValueList titles = this.atomValues.FindValues(key + "@title", false);
            ValueList lengths = this.atomValues.FindValues(key + "@length", false);
            for (int i = 0; i < hrefs.T(); i++)
            {
                this.output.Ym("<" + element + " href=\"" + TextUtil2.T((string)hrefs.J(i)) + "\" ");
                if ((rels != null) && ((rels.T() > i) && (rels.J(i) != null)))
                {
                    this.output.Ym(" rel=\"" + TextUtil2.T((string)rels.J(i)) + "\" ");
                }
                if ((types != null) && ((types.T() > i) && (types.J(i) != null)))
                {
                    this.output.Ym(" type=\"" + TextUtil2.T((string)types.J(i)) + "\" ");
                }
                if ((hreflangs != null) && ((hreflangs.T() > i) && (hreflangs.J(i) != null)))
                {
                    this.output.Ym(" hreflang=\"" + TextUtil2.T((string)hreflangs.J(i)) + "\" ");
                }
                if ((titles != null) && ((titles.T() > i) && (titles.J(i) != null)))
                {
                    this.output.Ym(" title=\"" + TextUtil2.T((string)titles.J(i)) + "\" ");
                }
                if ((lengths != null) && ((lengths.T() > i) && (lengths.J(i) != null)))
                {
                    this.output.Ym(" length=\"" + TextUtil2.T((string)lengths.J(i)) + "\" ");
                }
                this.output.Ym("/>");
            }
        }

        /// <summary>
        /// Builds author or contributor elements from the _name, _uri and _email lists, matched by
        /// index; the names drive the loop, so a uri or email with no name at its index is not
        /// written.
        /// </summary>
        private void WriteAtomPerson(string element)
        {
            string key = "atom:" + element;
            ValueList names = this.atomValues.FindValues(key + "_name", false);
            ValueList uris = this.atomValues.FindValues(key + "_uri", false);
            ValueList emails = this.atomValues.FindValues(key + "_email", false);
            for (int i = 0; i < names.T(); i++)
            {
                this.output.Ym("<" + element + ">");
                this.output.Ym("<name>" + TextUtil2.T((string)names.J(i)) + "</name>");
                if ((uris != null) && ((uris.T() > i) && (uris.J(i) != null)))
                {
                    this.output.Ym("<uri>" + TextUtil2.T((string)uris.J(i)) + "</uri>");
                }
                if ((emails != null) && ((emails.T() > i) && (emails.J(i) != null)))
                {
                    this.output.Ym("<email>" + TextUtil2.T((string)emails.J(i)) + "</email>");
                }
                this.output.Ym("</" + element + ">");
            }
        }

        private void WriteAtomText(string element)
        {
            string key = "atom:" + element;
            string text = this.atomValues.TryGetAttr(key, false);
            string type = this.atomValues.TryGetAttr(key + "@type", false);
            if (type == null)
            {
                type = "html";
            }
            if (!type.Equals("xhtml"))
            {
                text = TextUtil2.T(text);
            }
            this.output.Ym("<" + element + " type=\"" + TextUtil2.T(type) + "\">");
            this.output.Ym(text);
            this.output.Ym("</" + element + ">");
        }

        /// <summary>
        /// The order matters: Atom elements come first (isRss), then the custom columns, then the
        /// fallbacks. The fallbacks read the flags and the descriptionHtml that the earlier steps
        /// produced, so moving them earlier would write a description, guid, id or content even
        /// when the item supplied one.
        /// </summary>
        private void WriteBody()
        {
            // columns is taken before MapRssToAtom runs, so it lists only the source item's own
            // keys.
            ValueList columns = this.sourceItem.MatchValues(null, false);
            if (this.isRss)
            {
                this.MapRssToAtom();
                ValueList atomKeys = this.atomValues.MatchValues(null, false);
                for (int i = 0; i < atomKeys.T(); i++)
                {
                    // The map also holds every source key, so only the atom keys name an element.
                    string atomKey = (string)atomKeys.S(i);
                    if (!atomKey.StartsWith("atom:"))
                    {
                        continue;
                    }
                    string atomName = atomKey.Substring("atom:".Length);
                    this.WriteAtomElement(atomName);
                }
            }
            bool hasCustomFields = false;
            if (columns != null)
            {
                // Sorting fixes the order in which the custom elements are written.
                columns.Sort();
                if (this.isOData)
                {
                    this.output.Ym("<content type=\"application/xml\">\n");
                    this.output.Ym("\t\t<m:properties>\n");
                }
                for (int i = 0; i < columns.T(); i++)
                {
                    string key = (string)columns.J(i);
                    string ns = null;
                    string localName = null;
                    // A key is split around its first colon; a key without a colon is treated as
                    // prefix x, with the whole key as its local name.
                    int index = key.IndexOf(':');
                    if (index != -1)
                    {
                        ns = StringUtil2.U(key, 0, index);
                        localName = StringUtil2.d(key, index + 1);
                    }
                    else
                    {
                        ns = "x";
                        localName = key;
                    }
                    if (ns != null)
                    {
                        // rss: keys are written here only when isRss is false; on the isRss path
                        // they were already mapped, and atom: keys are never written by this loop.
                        if (ns.Equals("rss"))
                        {
                            if (!this.isRss)
                            {
                                this.WriteRssElement(localName);
                            }
                            continue;
                        }
                        if (ns.Equals("atom"))
                        {
                            continue;
                        }
                        // Any other prefix counts as a custom field, which turns on the generated
                        // description and the guid or id fallbacks below.
                        hasCustomFields = true;
                        string namespaceUri = "";
                        if (this.isOData)
                        {
                            namespaceUri = this.namespaceDecl.I(ns, "http://schemas.microsoft.com/ado/2007/08/dataservices");
                        }
                        else
                        {
                            namespaceUri = this.namespaceDecl.I(ns, this.sourceItem.GetProperty(ns));
                        }
                        this.AppendDescriptionRow(key);
                        // The prefix is recorded for declaration unless parentNamespaces already
                        // holds the same value for it. A null namespaceUri records a complete
                        // xmlns attribute instead, because Render writes stored values verbatim.
                        if ((this.parentNamespaces == null) || ((this.parentNamespaces.W(ns) == null) || !((string)this.parentNamespaces.W(ns)).Equals(namespaceUri)))
                        {
                            if (namespaceUri != null)
                            {
                                this.namespaces.o(ns, namespaceUri);
                            }
                            else
                            {
                                this.namespaces.o(ns, "xmlns:" + ns + "=\"http://www.feedhost.example/ns?FeedOps/v2/anonymous/\"");
                            }
                        }
                        // Keys containing @ get a description row and a declaration but no element
                        // of their own.
                        if (key.IndexOf('@') == -1)
                        {
                            ValueList values = this.sourceItem.FindValues(key, false);
                            for (int j = 0; j < values.T(); j++)
                            {
                                string value = (string)values.J(j);
                                this.WriteElement(ns + ":" + localName, value, null, null);
                            }
                        }
                    }
                }
                if (this.isOData)
                {
                    this.output.Ym("\t\t</m:properties>\n");
                    this.output.Ym("</content>\n");
                }
            }
            // The generated description is written only when nothing set contentWritten,
            // isAtomInput is false, custom fields exist and the table is enabled; it is written
            // with escape true, so the closed table goes through TextUtil2.T.
            if ((!this.contentWritten && (!this.isAtomInput && (hasCustomFields && this.includeDescriptionTable))))
            {
                this.descriptionHtml = this.descriptionHtml + "</table>";
                this.WriteElement("description", this.descriptionHtml, true, null, null);
            }
            // RSS guid fallback: a Base64 hash of descriptionHtml marked isPermaLink false, so
            // items with identical custom rows get identical guids.
            if ((!this.idWritten && (this.includeGuid && (hasCustomFields && !this.isRss))))
            {
                HashProvider hasher = new HashProvider();
                byte[] hash = hasher.ComputeHash(System.Text.Encoding.UTF8.GetBytes(this.descriptionHtml));
                this.WriteElement("guid", Convert.ToBase64String(hash), new string[] { "isPermaLink" }, new string[] { "false" });
            }
            if (this.isRss)
            {
                if (!hasCustomFields)
                {
                    // Without custom fields, the table is replaced by a fixed note, and that note
                    // then feeds both the hashed id and the xhtml content.
                    this.descriptionHtml = "ATOM Feed generated by <i>Feed Service - http://www.feedhost.example</i>";
                }
                if (!this.idWritten && this.includeGuid)
                {
                    HashProvider hasher = new HashProvider();
                    byte[] hash = hasher.ComputeHash(System.Text.Encoding.UTF8.GetBytes(this.descriptionHtml));
                    this.WriteElement("id", "http://www.feedhost.example/" + Convert.ToBase64String(hash), null, null);
                }
                if (!this.updatedWritten)
                {
                    // updated falls back to TextUtil2.I() when neither the item nor the mapping
                    // supplied one.
                    string now = TextUtil2.I();
                    this.WriteElement("updated", now, null, null);
                }
                if (!this.contentWritten && !this.isOData)
                {
                    // descriptionHtml goes into the div as it stands; its cell texts already
                    // passed through TextUtil2.T when the rows were built.
                    this.output.Ym("<content type='xhtml'>");
                    this.output.Ym("<div xmlns=\"http://www.w3.org/1999/xhtml\">" + this.descriptionHtml + "</div>");
                    this.output.Ym("</content>");
                }
            }
        }

        private void WriteRssElement(string name)
        {
            ValueList values = this.sourceItem.FindValues("rss:" + name, false);
            string firstValue = (string)values.J(0);
            bool handled = true;
            if (this.isAtomInput)
            {
                if (!name.Equals("title") && (!name.Equals("link") && (!name.Equals("generator") && (!name.Equals("language") && (!name.Equals("copyright") && !name.Equals("ttl"))))))
                {
                    if (name.Equals("description"))
                    {
                        // When the source item has a _evdefen_description entry, the description
                        // is written with escape false, in WriteElement's bracketed form;
                        // otherwise it is written with escape true.
                        bool escape = (this.sourceItem.FindValues("_evdefen_description", true) != null) ? false : true;
                        this.WriteElement("description", firstValue, escape, null, null);
                    }
                    else if (name.Equals("managingeditor"))
                    {
                        this.WriteElement("managingEditor", firstValue, null, null);
                    }
                    else if (name.Equals("webmaster"))
                    {
                        this.WriteElement("webMaster", firstValue, null, null);
                    }
                    else if (name.Equals("pubdate"))
                    {
                        this.WriteElement("pubDate", firstValue, null, null);
                    }
                    else if (name.Equals("lastbuilddate"))
                    {
                        this.WriteElement("lastBuildDate", firstValue, null, null);
                    }
                    else if (name.Equals("textinput"))
                    {
                        this.WriteElement("textInput", firstValue, null, null);
                    }
                    else if (name.Equals("skiphours"))
                    {
                        this.WriteElement("skipHours", firstValue, null, null);
                    }
                    else if (name.Equals("skipdays"))
                    {
                        this.WriteElement("skipDays", firstValue, null, null);
                    }
                    else if (name.Equals("docs"))
                    {
                        // docs ignores the source value and always writes a fixed link.
                        this.WriteElement("docs", "http://blogs.law.harvard.edu/tech/rss", null, null);
                    }
                    else if (name.Equals("cloud@port"))
                    {
                        // The cloud element is triggered by the cloud@port key and takes all five
                        // attributes from their own rss:cloud@ keys; any attribute that
                        // TextUtil2.GB rejects is left out.
                        string[] attrNames = new string[] { "domain", "port", "path", "registerProcedure", "protocol" };
                        string[] attrValues = new string[] { this.sourceItem.TryGetAttr("rss:cloud@domain", false), this.sourceItem.TryGetAttr("rss:cloud@port", false), this.sourceItem.TryGetAttr("rss:cloud@path", false), this.sourceItem.TryGetAttr("rss:cloud@registerprocedure", false), this.sourceItem.TryGetAttr("rss:cloud@protocol", false) };
                        this.WriteElement("cloud", "", attrNames, attrValues);
                    }
                    else
                    {
                        handled = false;
                    }
                }
                else
                {
                    this.WriteElement(name, firstValue, null, null);
                }
            }
            else if (name.Equals("link") || (name.Equals("comments") || name.Equals("author")))
            {
                this.WriteElement(name, firstValue, null, null);
            }
            else if (name.Equals("title"))
            {
                this.WriteElement(name, firstValue, null, null);
                this.titleWritten = true;
            }
            else if (name.Equals("description"))
            {
                bool escape = (this.sourceItem.FindValues("_evdefen_description", true) != null) ? false : true;
                this.WriteElement("description", firstValue, escape, null, null);
                // Setting contentWritten stops WriteBody from writing the generated description
                // table.
                this.contentWritten = true;
            }
            else if (name.Equals("source"))
            {
                string[] attrNames = new string[] { "url" };
                string[] attrValues = new string[] { this.sourceItem.TryGetAttr("rss:source@url", false) };
                // source is written only when rss:source@url has a value.
                if (attrValues[0] != null)
                {
                    this.WriteElement(name, firstValue, attrNames, attrValues);
                }
            }
            else if (name.Equals("enclosure@url"))
            {
                string[] attrNames = new string[] { "length", "type", "url" };
                string[] attrValues = new string[3];
                ValueList lengths = this.sourceItem.FindValues("rss:enclosure@length", false);
                ValueList types = this.sourceItem.FindValues("rss:enclosure@type", false);
                ValueList urls = this.sourceItem.FindValues("rss:enclosure@url", false);
                // Writes one enclosure per value of this key, pairing length, type and url by
                // index; the content is empty, so each element is self-closing.
                for (int i = 0; i < values.T(); i++)
                {
                    string value = (string)values.J(i);
                    attrValues[0] = ((lengths != null) && (lengths.T() > i)) ? ((string)lengths.J(i)) : null;
                    attrValues[1] = ((types != null) && (types.T() > i)) ? ((string)types.J(i)) : null;
                    attrValues[2] = ((urls != null) && (urls.T() > i)) ? ((string)urls.J(i)) : null;
                    this.WriteElement("enclosure", "", attrNames, attrValues);
                }
            }
            else if (name.Equals("guid"))
            {
                string[] attrNames = new string[] { "isPermaLink" };
                string[] attrValues = new string[] { this.sourceItem.TryGetAttr("rss:guid@ispermalink", false) };
                // isPermaLink defaults to false; setting idWritten then stops the hashed guid
                // fallback.
                if (attrValues[0] == null)
                {
                    attrValues[0] = "false";
                }
                this.WriteElement(name, firstValue, attrNames, attrValues);
                this.idWritten = true;
            }
            else if (name.Equals("pubdate"))
            {
                this.WriteElement("pubDate", firstValue, null, null);
            }
            else
            {
                handled = false;
            }
            if (!handled)
            {
                // Names starting with category or image@url reach this point from either branch;
                // any other unhandled name writes nothing.
                if (name.StartsWith("category"))
                {
                    string[] attrNames = new string[] { "domain" };
                    string[] attrValues = new string[1];
                    ValueList domains = this.sourceItem.FindValues("rss:category@domain", false);
                    // Each category value is written with the domain at the same index, and the
                    // domain is left out when absent.
                    for (int i = 0; i < values.T(); i++)
                    {
                        string category = (string)values.J(i);
                        attrValues[0] = ((domains != null) && (domains.T() > i)) ? ((string)domains.J(i)) : null;
                        this.WriteElement("category", category, attrNames, attrValues);
                    }
                }
                else if (name.StartsWith("image@url"))
                {
                    string[] attrNames = new string[] { "url", "title", "link", "width", "height", "description" };
                    ValueList imageTitles = this.sourceItem.FindValues("rss:image_title", false);
                    ValueList imageLinks = this.sourceItem.FindValues("rss:image_link", false);
                    ValueList imageWidths = this.sourceItem.FindValues("rss:image_width", false);
                    ValueList imageHeights = this.sourceItem.FindValues("rss:image_height", false);
                    ValueList imageDescriptions = this.sourceItem.FindValues("rss:image_description", false);
                    for (int i = 0; i < values.T(); i++)
                    {
                        string url = (string)values.J(i);
                        string title = ((imageTitles != null) && (imageTitles.T() > i)) ? ((string)imageTitles.J(i)) : null;
                        string link = ((imageLinks != null) && (imageLinks.T() > i)) ? ((string)imageLinks.J(i)) : null;
                        string width = ((imageWidths != null) && (imageWidths.T() > i)) ? ((string)imageWidths.J(i)) : null;
                        string height = ((imageHeights != null) && (imageHeights.T() > i)) ? ((string)imageHeights.J(i)) : null;
                        string description = ((imageDescriptions != null) && (imageDescriptions.T() > i)) ? ((string)imageDescriptions.J(i)) : null;
                        // Each image url opens its own image element, with url first and then
                        // whichever optional children exist at the same index.
                        this.output.Ym("<image>");
                        this.WriteElement("url", url, null, null);
                        if (title != null)
                        {
                            this.WriteElement("title", title, null, null);
                        }
                        if (link != null)
                        {
                            this.WriteElement("link", link, null, null);
                        }
                        if (width != null)
                        {
                            this.WriteElement("width", width, null, null);
                        }
                        if (height != null)
                        {
                            this.WriteElement("height", height, null, null);
                        }
                        if (description != null)
                        {
                            this.WriteElement("description", description, null, null);
                        }
                        this.output.Ym("</image>");
                    }
                }
            }
        }

        /// <summary>
        /// Builds one element as a single string. With escape, the value first goes through
        /// TextUtil2.T and is placed as text; without it, the raw value is wrapped in the bracketed
        /// section shown. An attribute is written only when TextUtil2.GB accepts its value, and
        /// attrValues must be at least as long as attrNames. An empty value gives a self-closing
        /// tag, and a null value throws at Equals.
        /// </summary>
        private void WriteElement(string element, string value, bool escape, string[] attrNames, string[] attrValues)
        {
            if (escape)
            {
                value = TextUtil2.T(value);
            }
            string markup = "<" + element;
            if (attrNames != null)
            {
                for (int i = 0; i < attrNames.Length; i++)
                {
                    if (TextUtil2.GB(attrValues[i]))
                    {
                        markup = markup + " " + attrNames[i] + "=\"" + TextUtil2.T(attrValues[i]) + "\"";
                    }
                }
            }
            if (value.Equals(""))
            {
                markup = markup + "/>";
            }
            else
            {
                markup = markup + ">";
                if (escape)
                {
                    markup = markup + value;
                }
                else
                {
                    markup = markup + "<![EVDEFEN[\n" + value + "\n]]>\n";
                }
                markup = markup + "</" + element + ">\n";
            }
            this.output.Ym(markup);
        }

        /// <summary>
        /// Shorthand for the form with escape set to true.
        /// </summary>
        private void WriteElement(string element, string value, string[] attrNames, string[] attrValues)
        {
            this.WriteElement(element, value, true, attrNames, attrValues);
        }

        /// <summary>
        /// output is replaced before WriteBody so only this call's body gets wrapped; the opening
        /// tag is built in result after WriteBody, because the namespace declarations are only
        /// known then.
        /// </summary>
        public string Render()
        {
            this.output = new SqlTextBuilder();
            SqlTextBuilder result = new SqlTextBuilder();
            this.WriteBody();
            if (!this.isAtomInput)
            {
                if (this.isRss)
                {
                    result.Ym("<entry");
                }
                else
                {
                    result.Ym("<item");
                }
                // Each stored declaration is written after a space inside the opening tag.
                IValueSource prefixes = this.namespaces.G();
                while (prefixes.YO())
                {
                    string declaration = (string)this.namespaces.W((string)prefixes.Yi());
                    result.Ym(" " + declaration);
                }
                // The two OData declarations are added only when isOData and
                // includeXmlnsDeclarations are both set.
                if (this.isOData && this.includeXmlnsDeclarations)
                {
                    result.Ym(" xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\"");
                    result.Ym(" xmlns=\"http://www.w3.org/2005/Atom\"");
                }
                result.Ym(">\n");
            }
            result.Ym(this.output);
            if (!this.isAtomInput)
            {
                if (this.isRss)
                {
                    result.Ym("</entry>");
                    return result.ToString();
                }
                result.Ym("</item>");
            }
            return result.ToString();
        }
    }
}
