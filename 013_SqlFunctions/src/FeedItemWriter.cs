/*
 * Turns one source item's prefixed values into the XML of an RSS item, an Atom entry, or, for a
 * channel, just the channel's child elements. ToXml resets the body buffer, runs WriteBody, and
 * then wraps the body in an item or entry start tag that carries the namespace declarations
 * WriteBody collected. In Atom mode, BuildAtomValues first copies the values and maps rss: keys
 * onto atom: keys, and WriteAtomElement sends each atom key to the text, link, person or category
 * writers. In RSS mode, WriteRssElement writes rss: keys directly. Values under any other prefix
 * become extension elements and rows of an HTML table; that table is the fallback description and
 * the input to the generated id hash. The public Written flags record which required elements were
 * emitted, so the end of WriteBody can add defaults for the rest.
 */
using System;
using System.Data;
using System.Security.Cryptography;

namespace SqlFunctions
{
    internal sealed class FeedItemWriter
    {
        /// <summary>
        /// Holds a copy of every source value plus the atom: keys derived from rss: ones;
        /// BuildAtomValues replaces it, so anything stored here before that call is discarded.
        /// </summary>
        private MirorelItem atomValues = null;
        private MirorelItem sourceItem = null;
        /// <summary>
        /// Grows by one row per custom value in AppendDescriptionRow and is closed with the table
        /// end tag only when written as the item description; its text is also what gets hashed for
        /// generated guid and id values.
        /// </summary>
        private string descriptionHtml = "<table><tr><th>Name</th><th>Value</th></tr>";
        /// <summary>
        /// Declarations already made on the enclosing element; a prefix whose declaration matches
        /// one here is not repeated on the item tag.
        /// </summary>
        private PropertyMap parentNamespaces = null;
        /// <summary>
        /// These flags are set while the body is written and checked at the end of WriteBody to
        /// decide which defaults (description, guid or id, updated, content) still need to be
        /// added.
        /// </summary>
        public bool contentWritten = false;
        public bool idWritten = false;
        public bool titleWritten = false;
        public bool updatedWritten = false;
        public bool includeDescriptionTable = true;

        /// <summary>
        /// When set, an item with no guid or id of its own gets one derived from a hash of
        /// descriptionHtml.
        /// </summary>
        public bool generateId = true;
        /// <summary>
        /// Keyed by prefix, with the full xmlns attribute text as the value; ReplaceValue keeps one
        /// declaration per prefix, and the last one written wins.
        /// </summary>
        private PropertyMap namespaceDeclarations = new PropertyMap();
        public bool isAtom = false;
        public bool isChannel = false;
        private AttributeWriter attributeWriter = new AttributeWriter();
        private TextBuilder body = new TextBuilder();
        /// <summary>
        /// Wraps the custom values in a content/m:properties block and declares every custom prefix
        /// with the data services namespace instead of the item's own.
        /// </summary>
        public bool useODataProperties = false;
        public bool declareODataNamespaces = false;
        /// <summary>
        /// Only stores its arguments; atomValues starts empty and is filled in only when WriteBody
        /// runs in Atom mode.
        /// </summary>
        internal FeedItemWriter(PropertyMap namespaces, bool channel, MirorelItem item)
        {
            parentNamespaces = namespaces;
            isChannel = channel;
            sourceItem = item;
            atomValues = new MirorelItem();
        }
        private void BuildAtomValues()
        {
            ObjectList keys = null;
            int index = 0;
            string key = null;
            // The first pass copies every source key into atomValues, so atom: keys already
            // present in the source count as existing and block the derived mappings below.
            keys = sourceItem.ResolveAllValues("", false);
            atomValues = new MirorelItem();
            for (index = 0; index < keys.GetCount(); index++)
            {
                key = (string)keys.GetAt(index);
                atomValues.SetAttributeValues(key, sourceItem.FindValues(key, false));
            }

            // The second pass drops the first four characters of each key (the length of the rss
            // prefix), so "rss:title" yields "title"; each mapping is stored only if the target
            // atom key is still empty.
            keys = sourceItem.ResolveAllValues("", false);
            for (index = 0; index < keys.GetCount(); index++)
            {
                try
                {
                    key = (string)keys.GetAt(index);
                    ObjectList values = sourceItem.FindValues(key, false);
                    string name = StringSlicer.SubstringFrom(key, "rss:".Length);
                    if (name.Equals("title"))
                    {
                        if (atomValues.FindValues("atom:title", false) == null)
                        {
                            atomValues.SetAttributeValues("atom:title", values);
                        }
                    }
                    else if (name.Equals("description"))
                    {
                        // A channel's description becomes the Atom subtitle, while an item's
                        // description becomes its content.
                        if (!isChannel)
                        {
                            if (atomValues.FindValues("atom:content", false) == null)
                            {
                                atomValues.SetAttributeValues("atom:content", values);
                            }
                        }
                        else
                        {
                            if (atomValues.FindValues("atom:subtitle", false) == null)
                            {
                                atomValues.SetAttributeValues("atom:subtitle", values);
                            }
                        }
                    }
                    else if (name.Equals("guid"))
                    {
                        if (atomValues.FindValues("atom:id", false) == null)
                        {
                            atomValues.SetAttributeValues("atom:id", values);
                        }
                    }
                    else if (name.Equals("pubdate"))
                    {
                        if (atomValues.FindValues("atom:updated", false) == null)
                        {
                            atomValues.SetAttributeValues("atom:updated", values);
                        }
                    }
                    else if (name.Equals("link"))
                    {
                        // Each rss link is appended as an href with rel "alternate". Enclosure
                        // URLs follow with rel "enclosure", and each enclosure length is stored
                        // under a 1-based index suffix.
                        if (atomValues.FindValues("atom:link@href", false) == null)
                        {
                            int linkIndex = 0;
                            String link = null;
                            for (linkIndex = 0; linkIndex < values.GetCount(); linkIndex++)
                            {
                                link = (string)values.GetAt(linkIndex);
                                atomValues.AppendAttr("atom:link@href", link);
                                atomValues.AppendAttr("atom:link@rel", "alternate");
                            }

                            values = sourceItem.FindValues("rss:enclosure@url", false);
                            if (values != null)
                            {
                                for (linkIndex = 0; linkIndex < values.GetCount(); linkIndex++)
                                {
                                    link = (string)values.GetAt(linkIndex);
                                    atomValues.AppendAttr("atom:link@href", link);
                                    atomValues.AppendAttr("atom:link@rel", "enclosure");
                                    String length = sourceItem.GetAttrIndexed("rss:enclosure@length", linkIndex + 1);
                                    atomValues.SetAttr("atom:link@length#" + (linkIndex + 1), length);
                                }
                            }
                        }
                    }
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Adds one table row per value of the key, with both the key and the value XML-escaped
        /// before they are inserted into the HTML.
        /// </summary>
        private void AppendDescriptionRow(string key)
        {
            ObjectList values = sourceItem.FindValues(key, false);
            int index = 0;
            for (index = 0; index < values.GetCount(); index++)
            {
                string value = (string)values.GetAt(index);
                descriptionHtml += "<tr><td>" + MelmeTroUtils.XmlEscape(key) + "</td><td>" + MelmeTroUtils.XmlEscape(value) + "</td></tr>";
            }
        }
        /// <summary>
        /// Writes one element per value, reading term, scheme and label from parallel lists at the
        /// same index; a missing term becomes "undefined", and a missing scheme or label is left
        /// out.
        /// </summary>
        private void WriteCategories(string element)
        {
            string key = "atom:" + element;
            ObjectList values = atomValues.FindValues(key, false);
            ObjectList terms = atomValues.FindValues(key + "@term", false);
            ObjectList schemes = atomValues.FindValues(key + "@scheme", false);
            ObjectList labels = atomValues.FindValues(key + "@label", false);
            int index = 0;
            for (index = 0; index < values.GetCount(); index++)
            {
                string term = "undefined";
                string text = MelmeTroUtils.XmlEscape((string)values.GetAt(index));
                if (terms != null && terms.GetCount() > index && terms.GetAt(index) != null)
                {
                    term = (string)terms.GetAt(index);
                }

                body.Append("<" + element + " term=\"" + MelmeTroUtils.XmlEscape(term) + "\" ");
                if (schemes != null && schemes.GetCount() > index && schemes.GetAt(index) != null)
                {
                    body.Append(" scheme=\"" + MelmeTroUtils.XmlEscape((string)schemes.GetAt(index)) + "\" ");
                }

                if (labels != null && labels.GetCount() > index && labels.GetAt(index) != null)
                {
                    body.Append(" label=\"" + MelmeTroUtils.XmlEscape((string)labels.GetAt(index)) + "\" ");
                }

                body.Append(">");
                body.Append(text);
                body.Append("</" + element + ">");
            }
        }
        /// <summary>
        /// Only the first value is read for id and updated. Keys such as author_uri or link@rel
        /// fall through without output, because the person and link writers read them together with
        /// their name or href key.
        /// </summary>
        private void WriteAtomElement(string name)
        {
            ObjectList values = atomValues.FindValues("atom:" + name, false);
            if (values == null)
            {
                return;
            }

            string value = (string)values.GetAt(0);
            if (name.Equals("content") && !isChannel)
            {
                WriteTextConstruct("content");
                contentWritten = true;
            }
            else if (name.Equals("subtitle") && isChannel)
            {
                WriteTextConstruct("subtitle");
                contentWritten = true;
            }
            else if (name.Equals("id") && !isChannel)
            {
                // Ids that do not start with the http scheme get a fixed base prefix, so that a
                // bare guid such as "abc" becomes a URL.
                if (!value.StartsWith("http://"))
                {
                    value = "http://www.feeds.example/" + value;
                }

                WriteEscapedElement("id", value, null, null);
                idWritten = true;
            }
            else if (name.Equals("author_name"))
            {
                WritePersons("author");
            }
            else if (name.Equals("title"))
            {
                WriteTextConstruct("title");
                titleWritten = true;
            }
            else if (name.Equals("category"))
            {
                WriteCategories("category");
            }
            else if (name.Equals("contributor_name"))
            {
                WritePersons("contributor");
            }
            else if (name.Equals("link@href"))
            {
                WriteLinks("link");
            }
            else if (name.Equals("updated"))
            {
                WriteEscapedElement("updated", value, null, null);
                updatedWritten = true;
            }
        }

        /// <summary>
        /// Emits one self-closing element per href. Each optional attribute is taken from its own
        /// list at the same index and is omitted when that list is absent, too short, or holds null
        /// there.
        /// </summary>
        private void WriteLinks(string element)
        {
            string key = "atom:" + element;
            ObjectList hrefs = atomValues.FindValues(key + "@href", false);
            ObjectList rels = atomValues.FindValues(key + "@rel", false);
            ObjectList types = atomValues.FindValues(key + "@type", false);
            ObjectList hreflangs = atomValues.FindValues(key + "@hreflang", false);
            ObjectList titles = atomValues.FindValues(key + "@title", false);
            ObjectList lengths = atomValues.FindValues(key + "@length", false);
            int index = 0;
            for (index = 0; index < hrefs.GetCount(); index++)
            {
                body.Append("<" + element + " href=\"" + MelmeTroUtils.XmlEscape((string)hrefs.GetAt(index)) + "\" ");
                if (rels != null && rels.GetCount() > index && rels.GetAt(index) != null)
                {
                    body.Append(" rel=\"" + MelmeTroUtils.XmlEscape((string)rels.GetAt(index)) + "\" ");
                }

                if (types != null && types.GetCount() > index && types.GetAt(index) != null)
                {
                    body.Append(" type=\"" + MelmeTroUtils.XmlEscape((string)types.GetAt(index)) + "\" ");
                }

                if (hreflangs != null && hreflangs.GetCount() > index && hreflangs.GetAt(index) != null)
                {
                    body.Append(" hreflang=\"" + MelmeTroUtils.XmlEscape((string)hreflangs.GetAt(index)) + "\" ");
                }

                if (titles != null && titles.GetCount() > index && titles.GetAt(index) != null)
                {
                    body.Append(" title=\"" + MelmeTroUtils.XmlEscape((string)titles.GetAt(index)) + "\" ");
                }

                if (lengths != null && lengths.GetCount() > index && lengths.GetAt(index) != null)
                {
                    body.Append(" length=\"" + MelmeTroUtils.XmlEscape((string)lengths.GetAt(index)) + "\" ");
                }

                body.Append("/>");
            }
        }

        /// <summary>
        /// One person element per name; uri and email are paired to names by index and added only
        /// when present.
        /// </summary>
        private void WritePersons(string element)
        {
            string key = "atom:" + element;
            ObjectList names = atomValues.FindValues(key + "_name", false);
            ObjectList uris = atomValues.FindValues(key + "_uri", false);
            ObjectList emails = atomValues.FindValues(key + "_email", false);
            int index = 0;
            for (index = 0; index < names.GetCount(); index++)
            {
                body.Append("<" + element + ">");
                body.Append("<name>" + MelmeTroUtils.XmlEscape((string)names.GetAt(index)) + "</name>");
                if (uris != null && uris.GetCount() > index && uris.GetAt(index) != null)
                {
                    body.Append("<uri>" + MelmeTroUtils.XmlEscape((string)uris.GetAt(index)) + "</uri>");
                }

                if (emails != null && emails.GetCount() > index && emails.GetAt(index) != null)
                {
                    body.Append("<email>" + MelmeTroUtils.XmlEscape((string)emails.GetAt(index)) + "</email>");
                }

                body.Append("</" + element + ">");
            }
        }

        /// <summary>
        /// The type defaults to html. Any type other than xhtml has its text escaped, while xhtml
        /// text is inserted as raw markup.
        /// </summary>
        private void WriteTextConstruct(string element)
        {
            string key = "atom:" + element;
            string text = atomValues.TryGetAttr(key, false);
            string type = atomValues.TryGetAttr(key + "@type", false);
            if (type == null)
            {
                type = "html";
            }

            if (!type.Equals("xhtml"))
            {
                text = MelmeTroUtils.XmlEscape(text);
            }

            body.Append("<" + element + " type=\"" + MelmeTroUtils.XmlEscape(type) + "\">");
            body.Append(text);
            body.Append("</" + element + ">");
        }
        private void WriteBody()
        {
            // The source keys are read before BuildAtomValues runs, so the loop below sees only
            // source keys and never the derived atom ones.
            ObjectList keys = sourceItem.ResolveAllValues(null, false);
            if (isAtom)
            {
                BuildAtomValues();
                ObjectList atomKeys = atomValues.ResolveAllValues(null, false);
                for (int atomIndex = 0; atomIndex < atomKeys.GetCount(); atomIndex++)
                {
                    // The map also holds every source key, so only the atom keys name an element.
                    string atomKey = (string)atomKeys.GetItem(atomIndex);
                    if (!atomKey.StartsWith("atom:"))
                    {
                        continue;
                    }
                    string atomName = atomKey.Substring("atom:".Length);
                    WriteAtomElement(atomName);
                }
            }

            bool hasCustomValues = false;
            if (keys != null)
            {
                // Sorting fixes the output order by key text, so for example "dc:creator" is
                // written before "rss:title".
                keys.Sort();
                if (useODataProperties)
                {
                    body.Append("<content type=\"application/xml\">\n");
                    body.Append("\t\t<m:properties>\n");
                }

                for (int index = 0; index < keys.GetCount(); index++)
                {
                    string  key = (string)keys.GetAt(index);
                    string prefix = null;
                    string  localName = null;
                    // "dc:creator" splits into prefix "dc" and local name "creator"; a key with no
                    // colon, such as "price", gets prefix "x" and keeps its whole text as the
                    // local name.
                    int colon = key.IndexOf(':');
                    if (colon != -1)
                    {
                        prefix = StringSlicer.SubstringRange(key, 0, colon);
                        localName = StringSlicer.SubstringFrom(key, colon + 1);
                    }
                    else
                    {
                        prefix = "x";
                        localName = key;
                    }

                    if (prefix != null)
                    {
                        // rss: keys are written here only in RSS mode, and atom: keys are skipped
                        // because Atom mode already wrote them from atomValues.
                        if (prefix.Equals("rss"))
                        {
                            if (!isAtom)
                            {
                                WriteRssElement(localName);
                            }
                        }
                        else if (prefix.Equals("atom"))
                        {
                        }
                        else
                        {
                            // Any other prefix counts as a custom value. It adds a description row
                            // and a namespace declaration, and for keys without '@' it writes one
                            // element per value.
                            hasCustomValues = true;
                            string  declaration = "";
                            if (useODataProperties)
                            {
                                declaration = attributeWriter.GetNamespaceDeclaration(prefix, "http://schemas.microsoft.com/ado/2007/08/dataservices");
                            }
                            else
                            {
                                declaration = attributeWriter.GetNamespaceDeclaration(prefix, sourceItem.GetExtraAttr(prefix));
                            }

                            AppendDescriptionRow(key);
                            // The declaration is recorded unless the parent map already holds the
                            // identical text for this prefix; when no declaration resolves, a
                            // placeholder namespace is declared so that the prefixed element stays
                            // well-formed.
                            if (parentNamespaces == null || parentNamespaces.GetValue(prefix) == null || !((string)parentNamespaces.GetValue(prefix)).Equals(declaration))
                            {
                                if (declaration != null)
                                {
                                    namespaceDeclarations.ReplaceValue(prefix, declaration);
                                }
                                else
                                {
                                    namespaceDeclarations.ReplaceValue(prefix, "xmlns:" + prefix + "=\"http://www.feeds.example/ns?MirorelOps/v2/anonymous/\"");
                                }
                            }

                            // Keys that contain '@' name attributes: they still add description
                            // rows, but no element is written for them.
                            if (key.IndexOf('@') == -1)
                            {
                                ObjectList values = sourceItem.FindValues(key, false);
                                int valueIndex = 0;
                                for (valueIndex = 0; valueIndex < values.GetCount(); valueIndex++)
                                {
                                    string  value = (string)values.GetAt(valueIndex);
                                    WriteEscapedElement(prefix + ":" + localName, value, null, null);
                                }
                            }
                        }
                    }
                }

                if (useODataProperties)
                {
                    body.Append("\t\t</m:properties>\n");
                    body.Append("</content>\n");
                }
            }

            // The description table is written only for an item that has custom values and no
            // description or content yet; it is passed unescaped, so WriteElement wraps it in
            // CDATA.
            if (!contentWritten && !isChannel && hasCustomValues && includeDescriptionTable)
            {
                descriptionHtml += "</table>";
                WriteElement("description", descriptionHtml, true, null, null);
            }

            // In RSS mode the guid is the Base64 text of the hash of the description table, marked
            // as not a permalink; the same custom values therefore always give the same guid.
            if (!idWritten && generateId && hasCustomValues && !isAtom)
            {
                HashAlgorithm hash = new HashDigest();
                byte[] digest = hash.ComputeHash(System.Text.Encoding.UTF8.GetBytes(descriptionHtml));
                string[] attrNames = { "isPermaLink" };
                string[] attrValues = { "false" };
                WriteEscapedElement("guid", Convert.ToBase64String(digest), attrNames, attrValues);
            }

            // Atom entries get defaults: a fixed sentence replaces the table when there are no
            // custom values, then a hashed id, the current ISO timestamp as updated, and an xhtml
            // content div, each added only if it is still missing.
            if (isAtom)
            {
                if (!hasCustomValues)
                {
                    descriptionHtml = "ATOM Feed generated by <i>MelmeTro - http://www.feeds.example</i>";
                }

                if (!idWritten && generateId)
                {
                    HashAlgorithm hash = new HashDigest();
                    byte[] digest = hash.ComputeHash(System.Text.Encoding.UTF8.GetBytes(descriptionHtml));
                    WriteEscapedElement("id", "http://www.feeds.example/" + Convert.ToBase64String(digest), null, null);
                }

                if (!updatedWritten)
                {
                    string  timestamp = MelmeTroUtils.GetIsoTimestamp();
                    WriteEscapedElement("updated", timestamp, null, null);
                }

                if (!contentWritten && !useODataProperties)
                {
                    body.Append("<content type='xhtml'>");
                    body.Append("<div xmlns=\"http://www.w3.org/1999/xhtml\">" + descriptionHtml + "</div>");
                    body.Append("</content>");
                }
            }
        }

        /// <summary>
        /// Only the first value is read for single elements. Lowercase keys are mapped to the
        /// camelCase RSS element names, and keys that neither the channel nor the item list handles
        /// fall through to the category and image handling at the end.
        /// </summary>
        private void WriteRssElement(string name)
        {
            ObjectList values = sourceItem.FindValues("rss:" + name, false);
            string value = (string)values.GetAt(0);
            bool handled = true;
            if (isChannel)
            {
                if (name.Equals("title") || name.Equals("link") || name.Equals("generator") || name.Equals("language") || name.Equals("copyright") || name.Equals("ttl"))
                {
                    WriteEscapedElement(name, value, null, null);
                }
                else if (name.Equals("description"))
                {
                    // The description goes out inside CDATA when the source has any
                    // _cdata_description value; otherwise it is escaped.
                    bool escape = sourceItem.FindValues("_cdata_description", true) == null ? true : false;
                    WriteElement("description", value, escape, null, null);
                }
                else if (name.Equals("managingeditor"))
                {
                    WriteEscapedElement("managingEditor", value, null, null);
                }
                else if (name.Equals("webmaster"))
                {
                    WriteEscapedElement("webMaster", value, null, null);
                }
                else if (name.Equals("pubdate"))
                {
                    WriteEscapedElement("pubDate", value, null, null);
                }
                else if (name.Equals("lastbuilddate"))
                {
                    WriteEscapedElement("lastBuildDate", value, null, null);
                }
                else if (name.Equals("textinput"))
                {
                    WriteEscapedElement("textInput", value, null, null);
                }
                else if (name.Equals("skiphours"))
                {
                    WriteEscapedElement("skipHours", value, null, null);
                }
                else if (name.Equals("skipdays"))
                {
                    WriteEscapedElement("skipDays", value, null, null);
                }
                else if (name.Equals("docs"))
                {
                    // The stored value is ignored here, and a fixed address is always written.
                    WriteEscapedElement("docs", "http://blogs.law.harvard.edu/tech/rss", null, null);
                }
                else if (name.Equals("cloud@port"))
                {
                    string[] attrNames = { "domain", "port", "path", "registerProcedure", "protocol" };
                    string[] attrValues = { sourceItem.TryGetAttr("rss:cloud@domain", false), sourceItem.TryGetAttr("rss:cloud@port", false), sourceItem.TryGetAttr("rss:cloud@path", false), sourceItem.TryGetAttr("rss:cloud@registerprocedure", false), sourceItem.TryGetAttr("rss:cloud@protocol", false) };
                    WriteEscapedElement("cloud", "", attrNames, attrValues);
                }
                else
                {
                    handled = false;
                }
            }
            else
            {
                if (name.Equals("link") || name.Equals("comments") || name.Equals("author"))
                {
                    WriteEscapedElement(name, value, null, null);
                }
                else if (name.Equals("title"))
                {
                    WriteEscapedElement(name, value, null, null);
                    titleWritten = true;
                }
                else if (name.Equals("description"))
                {
                    bool escape = sourceItem.FindValues("_cdata_description", true) == null ? true : false;
                    WriteElement("description", value, escape, null, null);
                    contentWritten = true;
                }
                else if (name.Equals("source"))
                {
                    string[] attrNames = { "url" };
                    string[] attrValues = { sourceItem.TryGetAttr("rss:source@url", false) };
                    // A source element is written only when its url attribute exists.
                    if (attrValues[0] != null)
                    {
                        WriteEscapedElement(name, value, attrNames, attrValues);
                    }
                }
                else if (name.Equals("enclosure@url"))
                {
                    string[] attrNames = { "length", "type", "url" };
                    string[] attrValues = new string[3];
                    ObjectList lengths = sourceItem.FindValues("rss:enclosure@length", false);
                    ObjectList types = sourceItem.FindValues("rss:enclosure@type", false);
                    ObjectList urls = sourceItem.FindValues("rss:enclosure@url", false);
                    int index = 0;
                    // One enclosure per url value, with length and type paired by index; the empty
                    // text makes each enclosure self-closing.
                    for (index = 0; index < values.GetCount(); index++)
                    {
                        string enclosure = (string)values.GetAt(index);
                        attrValues[0] = lengths != null && lengths.GetCount() > index ? (string)lengths.GetAt(index) : null;
                        attrValues[1] = types != null && types.GetCount() > index ? (string)types.GetAt(index) : null;
                        attrValues[2] = urls != null && urls.GetCount() > index ? (string)urls.GetAt(index) : null;
                        WriteEscapedElement("enclosure", "", attrNames, attrValues);
                    }
                }
                else if (name.Equals("guid"))
                {
                    string[] attrNames = { "isPermaLink" };
                    string[] attrValues = { sourceItem.TryGetAttr("rss:guid@ispermalink", false) };
                    // A guid without an explicit isPermaLink attribute is marked "false", and
                    // idWritten stops the hash guid from being added later.
                    if (attrValues[0] == null)
                    {
                        attrValues[0] = "false";
                    }

                    WriteEscapedElement(name, value, attrNames, attrValues);
                    idWritten = true;
                }
                else if (name.Equals("pubdate"))
                {
                    WriteEscapedElement("pubDate", value, null, null);
                }
                else
                {
                    handled = false;
                }
            }

            if (!handled)
            {
                // Each category value gets its domain from the parallel domain list at the same
                // index, and a missing domain leaves the attribute out.
                if (name.StartsWith("category"))
                {
                    string[] attrNames = { "domain" };
                    string[] attrValues = new string[1];
                    ObjectList domains = sourceItem.FindValues("rss:category@domain", false);
                    int index = 0;
                    for (index = 0; index < values.GetCount(); index++)
                    {
                        string category = (string)values.GetAt(index);
                        attrValues[0] = domains != null && domains.GetCount() > index ? (string)domains.GetAt(index) : null;
                        WriteEscapedElement("category", category, attrNames, attrValues);
                    }
                }
                else if (name.StartsWith("image@url"))
                {
                    // Each image URL is paired by index with the separately stored image_ fields
                    // and written as nested child elements, omitting any field that is null.
                    string[] attrNames = { "url", "title", "link", "width", "height", "description" };
                    ObjectList titles = sourceItem.FindValues("rss:image_title", false);
                    ObjectList links = sourceItem.FindValues("rss:image_link", false);
                    ObjectList widths = sourceItem.FindValues("rss:image_width", false);
                    ObjectList heights = sourceItem.FindValues("rss:image_height", false);
                    ObjectList descriptions = sourceItem.FindValues("rss:image_description", false);
                    int index = 0;
                    for (index = 0; index < values.GetCount(); index++)
                    {
                        string url = (string)values.GetAt(index);
                        string title = titles != null && titles.GetCount() > index ? (string)titles.GetAt(index) : null;
                        string link = links != null && links.GetCount() > index ? (string)links.GetAt(index) : null;
                        string width = widths != null && widths.GetCount() > index ? (string)widths.GetAt(index) : null;
                        string height = heights != null && heights.GetCount() > index ? (string)heights.GetAt(index) : null;
                        string description = descriptions != null && descriptions.GetCount() > index ? (string)descriptions.GetAt(index) : null;
                        body.Append("<image>");
                        WriteEscapedElement("url", url, null,null);
                        if (title != null)
                        {
                            WriteEscapedElement("title", title, null, null);
                        }

                        if (link != null)
                        {
                            WriteEscapedElement("link", link, null, null);
                        }

                        if (width != null)
                        {
                            WriteEscapedElement("width", width, null, null);
                        }

                        if (height != null)
                        {
                            WriteEscapedElement("height", height, null, null);
                        }

                        if (description != null)
                        {
                            WriteEscapedElement("description", description, null, null);
                        }

                        body.Append("</image>");
                    }
                }
            }
        }
        /// <summary>
        /// Attributes whose values fail HasValue are dropped. Empty text gives a self-closing tag,
        /// and unescaped text goes inside CDATA. For example, name guid, text abc and
        /// isPermaLink=false produce &lt;guid isPermaLink="false"&gt;abc&lt;/guid&gt; followed by a
        /// newline.
        /// </summary>
        private void WriteElement(string name, string text, bool escape, string[] attrNames, string[] attrValues)
        {
            if (escape)
            {
                text = MelmeTroUtils.XmlEscape(text);
            }

            string xml = "<" + name;
            if (attrNames != null)
            {
                for (int index = 0; index < attrNames.Length; index++)
                {
                    if (MelmeTroUtils.HasValue(attrValues[index]))
                    {
                        xml += " " + attrNames[index] + "=\"" + MelmeTroUtils.XmlEscape(attrValues[index]) + "\"";
                    }
                }
            }

            if (text.Equals(""))
            {
                xml += "/>";
            }
            else
            {
                xml += ">";
                if (escape)
                {
                    xml += text;
                }
                else
                {
                    xml += "<![CDATA[\n" + text + "\n]]>\n";
                }

                xml += "</" + name + ">\n";
            }

            body.Append(xml);
        }
        private void WriteEscapedElement(string name, string text, string[] attrNames, string[] attrValues)
        {
            WriteElement(name, text, true, attrNames, attrValues);
        }
        public string ToXml()
        {
            // The body is reset first, and WriteBody must run before the start tag is built,
            // because it fills namespaceDeclarations.
            body = new TextBuilder();
            TextBuilder output = new TextBuilder();
            WriteBody();
            // A channel returns only the body elements, with no wrapping tag and no namespace
            // declarations.
            if (!isChannel)
            {
                if (isAtom)
                {
                    output.Append("<entry");
                }
                else
                {
                    output.Append("<item");
                }

                IObjectHolder keys = namespaceDeclarations.GetKeys();
                // Walks the collected prefixes and appends the stored xmlns declaration for each
                // one to the start tag.
                while (keys.IsDirty())
                {
                    string declaration = (string)namespaceDeclarations.GetValue(keys.GetObject());
                    output.Append(" " + declaration);
                }

                if (useODataProperties && declareODataNamespaces)
                {
                    output.Append(" xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\"");
                    output.Append(" xmlns=\"http://www.w3.org/2005/Atom\"");
                }

                output.Append(">\n");
            }

            output.Append(body);
            if (!isChannel)
            {
                if (isAtom)
                {
                    output.Append("</entry>");
                }
                else
                {
                    output.Append("</item>");
                }
            }

            string xml = output.ToString();
            return xml;
        }
    }
}
