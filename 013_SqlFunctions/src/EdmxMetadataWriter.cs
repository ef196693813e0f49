/*
 * Turns streamed metadata items into output documents, and runs or serializes a few script
 * keywords. EdmxMetadataWriter gets one item per table or action through HandleChange. It writes
 * each EntityType or action definition straight to its output and keeps container entries,
 * associations and association sets in string fields until OnStart writes them with the closing
 * tags. AtomFeedWriter uses the same callback shape for an Atom feed: the first call writes the
 * feed header and namespace declarations, each item becomes an entry, and every piece goes to the
 * response at once. KeywordAliasStatement and BreakStatement handle script keywords, ParseFailure
 * carries file and line details, and CachedFeedCall replays a saved feed from memory or disk.
 */
namespace SqlFunctions
{
    using System;

    /// <summary>
    /// Backslash-escapes double quotes, backslashes, forward slashes and the control characters
    /// newline, carriage return, tab, backspace and form feed. Every other character passes through
    /// unchanged.
    /// </summary>
    internal sealed class StringEscaper {
        /// <summary>
        /// A null input is returned as null. Otherwise the builder starts with the input length as
        /// its capacity, since escaping only adds characters; for example a"b becomes a\"b.
        /// </summary>
        public static string Escape(string text)
        {
            TextBuilder builder;
            string result;
            if (text == null)
            {
                result = text;
            }
            else
            {
                builder = new TextBuilder(text.Length);
                EscapeInto(text, builder);
                result = builder.ToString();
            }
            return result;
        }
        public static void EscapeInto(string text, TextBuilder builder)
        {
            // Appends nothing when either argument is null.
            if (text == null || builder == null)
            {
                return;
            }
            for (int index = 0; index < text.Length; index++)
            {
                char ch = text[index];
                if (ch == '"')
                {
                    builder.Append("\\\"");
                }
                else if (ch == '\n')
                {
                    builder.Append("\\n");
                }
                else if (ch == '\r')
                {
                    builder.Append("\\r");
                }
                else if (ch == '\t')
                {
                    builder.Append("\\t");
                }
                else if (ch == '\b')
                {
                    builder.Append("\\b");
                }
                else if (ch == '\f')
                {
                    builder.Append("\\f");
                }
                else if (ch == '/')
                {
                    builder.Append("\\/");
                }
                else if (ch == '\\')
                {
                    builder.Append("\\\\");
                }
                else
                {
                    builder.Append(ch);
                }
            }
        }
    }
    /// <summary>
    /// Builds an EDMX metadata document across several calls. The header is written once on first
    /// use, entity types and actions are appended as items arrive, and container-level text is
    /// collected in fields that only OnStart writes.
    /// </summary>
    internal sealed class EdmxMetadataWriter : FeedWriterBase {
        /// <summary>
        /// Writes the closing half of the document, so it must come after every HandleChange call.
        /// The collected associations go before the EntityContainer, and the buffered entity set
        /// and import entries go inside it.
        /// </summary>
        public override void OnStart(RequestContext context)
        {
            // Writing the header here keeps the document complete even when no item arrived.
            if (!headerWritten)
            {
                WriteHeader(context);
            }
            if (!Utilities.IsNullOrEmpty(associations))
            {
                Output.Append(FeedWriterBase.IndentLevel3 + associations);
            }
            Output.Append(FeedWriterBase.IndentLevel3 + "<EntityContainer Name=\"" + SchemaNamespace + "\"");
            // IsDefaultEntityContainer is written only for versions below Version4.
            if (Version < FeedWriterBase.Version4)
            {
                Output.Append(" m:IsDefaultEntityContainer=\"true\"");
            }
            Output.Append(">\r\n");
            Output.Append(this.containerEntries);
            // Association sets are written only when Version equals Version3 exactly, although
            // BuildAssociation collects them for any version below Version4.
            if (FeedWriterBase.Version3 == Version)
            {
                Output.Append(associationSets);
            }
            Output.Append(FeedWriterBase.IndentLevel3 + "</EntityContainer>\r\n");
            Output.Append(FeedWriterBase.IndentLevel2 + "</Schema>\r\n");
            Output.Append(FeedWriterBase.IndentLevel1 + "</edmx:DataServices>\r\n</edmx:Edmx>\r\n");
            this.FlushBuffer(context);
        }
        /// <summary>
        /// Routes each item by its odata:type attribute. "action" goes to WriteAction, and
        /// "singleton" becomes a Singleton only above Version3. Every other value, a null type
        /// included, becomes an EntitySet.
        /// </summary>
        public override void HandleChange(RequestContext context, MirorelItem item)
        {
            if (!headerWritten)
            {
                WriteHeader(context);
            }
            string type = item.GetAttribute("odata:type");
            if (type != null && type.Equals("action"))
            {
                WriteAction(context, item);
            }
            else if (type != null && type.Equals("singleton") && Version > FeedWriterBase.Version3)
            {
                WriteEntitySet(context, item, true);
            }
            else
            {
                WriteEntitySet(context, item, false);
            }
        }
        protected internal override void OnUnhandledError(RequestContext context, DetailedException error)
        {
            IDocumentModel model = NullProviderFactory.Create();
            model.GetBuffer().Clear();
        }
        /// <summary>
        /// headerWritten is set before any output, so the header is never tried twice, even when
        /// the try block fails and the error goes to OnData.
        /// </summary>
        private void WriteHeader(RequestContext context)
        {
            headerWritten = true;
            try {
                if (inputItem == null)
                {
                    inputItem = context.PeekItem();
                }
                // The item fetched with an empty key gets the response Content-Type, but only when
                // that item exists.
                if (context.GetItem("") != null)
                {
                    context.GetItem("").SetAttr("Content-Type", "application/xml;charset=utf-8");
                }
                // A null or empty namespace falls back to a fixed default, which every later type
                // reference and association name then uses.
                if (SchemaNamespace == null || SchemaNamespace.Length == 0)
                {
                    SchemaNamespace = "MelmeTroDB";
                }
                // There are three header variants. Version4 and above use the v4 EDMX and EDM
                // namespaces, and Version3 declares data service version 3.0. Any lower version
                // declares 2.0 with a standalone declaration and deeper indentation.
                if (Version >= FeedWriterBase.Version4)
                {
                    Output.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<edmx:Edmx Version=\"4.0\" xmlns:edmx=\"http://docs.oasis-open.org/odata/ns/edmx\">\r\n  <edmx:DataServices>\r\n    <Schema Namespace=\"" + SchemaNamespace + "\" xmlns=\"http://docs.oasis-open.org/odata/ns/edm\">\r\n");
                }
                else if (Version == FeedWriterBase.Version3)
                {
                    Output.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<edmx:Edmx Version=\"1.0\" xmlns:edmx=\"http://schemas.microsoft.com/ado/2007/06/edmx\">\r\n  <edmx:DataServices m:DataServiceVersion=\"3.0\" m:MaxDataServiceVersion=\"3.0\" xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\">\r\n    <Schema Namespace=\"" + SchemaNamespace + "\" xmlns=\"http://schemas.microsoft.com/ado/2009/11/edm\">\r\n");
                }
                else
                {
                    Output.Append("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n<edmx:Edmx Version=\"1.0\" xmlns:edmx=\"http://schemas.microsoft.com/ado/2007/06/edmx\">\r\n    <edmx:DataServices xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\" m:DataServiceVersion=\"2.0\">\r\n        <Schema Namespace=\"" + SchemaNamespace + "\" xmlns:d=\"http://schemas.microsoft.com/ado/2007/08/dataservices\" xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\" xmlns=\"http://schemas.microsoft.com/ado/2007/05/edm\">\r\n");
                }
            } catch (DetailedException error) {
                OnData(context, error);
            }
        }
        /// <summary>
        /// Returns one Property element line for a column. An empty size becomes MaxLength "Max",
        /// and a key column is always written Nullable "false" whatever isNullable says. The type
        /// is matched case-insensitively in the order below, so earlier prefixes win.
        /// </summary>
        private string BuildProperty(string name, string dataType, string size, string isKey, string isNullable)
        {
            string maxLength = MelmeTroUtils.IsEmpty(size) ? "Max" : size;
            string nullable = isNullable.ToLower();
            if (isKey.ToLower().Equals("true"))
            {
                nullable = "false";
            }
            string property = "\t<Property Name=\"" + name + "\" Type=\"";
            string type = dataType.ToLower().Trim();
            // From Version4 a plain "date" maps to Edm.Date; in lower versions it falls through to
            // Edm.DateTime below.
            if (Version >= FeedWriterBase.Version4 && type.Equals("date"))
            {
                property = property + "Edm.Date\" Nullable=\"" + nullable + "\"";
            }
            else if (type.StartsWith("date") || type.StartsWith("datetime"))
            {
                property += "Edm.DateTime";
                if (Version >= FeedWriterBase.Version4)
                {
                    property += "Offset";
                }
                property = property + "\" Nullable=\"" + nullable + "\"";
            }
            else if (type.Equals("time"))
            {
                property += "Edm.Time";
                if (Version >= FeedWriterBase.Version4)
                {
                    property += "OfDay";
                }
                property = property + "\" Nullable=\"" + nullable + "\"";
            }
            else if (type.StartsWith("int64") || type.StartsWith("long"))
            {
                property = property + "Edm.Int64\" Nullable=\"" + nullable + "\"";
            }
            else if (type.StartsWith("int") || type.StartsWith("integer"))
            {
                property = property + "Edm.Int32\" Nullable=\"" + nullable + "\"";
            }
            else if (type.StartsWith("double"))
            {
                property = property + "Edm.Double\" Nullable=\"" + nullable + "\"";
            }
            else if (type.StartsWith("bool") || type.StartsWith("boolean"))
            {
                property = property + "Edm.Boolean\" Nullable=\"" + nullable + "\"";
            }
            else if (type.StartsWith("decimal"))
            {
                property = property + "Edm.Decimal\" Nullable=\"" + nullable + "\"";
            }
            else if (type.EndsWith("binary"))
            {
                property = property + "Edm.Binary\" Nullable=\"" + nullable + "\" MaxLength=\"" + maxLength + "\" ";
                if (Version < FeedWriterBase.Version4)
                {
                    property += "FixedLength=\"false\" ";
                }
            }
            else if (type.EndsWith("guid"))
            {
                property = property + "Edm.Guid\" Nullable=\"" + nullable + "\"";
            }
            else
            {
                property = property + "Edm.String\" Nullable=\"" + nullable + "\" MaxLength=\"" + maxLength + "\" ";
                if (Version < FeedWriterBase.Version4)
                {
                    property += "FixedLength=\"false\" ";
                }
            }
            property += "/>\r\n";
            return property;
        }
        /// <summary>
        /// Reads one table item whose odata:cname, odata:iskey, odata:isnullable, odata:cdatatype,
        /// odata:csize and odata:relationships values are parallel lists indexed by column
        /// position. It appends the container entry to the buffered field, then writes the whole
        /// EntityType to Output and flushes it.
        /// </summary>
        private void WriteEntitySet(RequestContext context, MirorelItem item, bool isSingleton)
        {
            ObjectList columnNames = item.FindValues("odata:cname", false);
            string table = item.GetAttribute("odata:table");
            string entityType = "";
            string keys = "";
            string properties = "";
            string navigationProperties = "";
            TypedList<RelationshipSpec> relationships = null;
            int index;
            // A table item with no column names produces nothing, not even a container entry.
            if (columnNames == null)
            {
                return;
            }
            // Singletons use Type and entity sets use EntityType for the qualified name. For
            // example, table Orders in namespace NS gives Name="Orders" EntityType="NS.Orders".
            this.containerEntries = this.containerEntries + FeedWriterBase.IndentLevel4 + "<" + (isSingleton ? "Singleton" : "EntitySet") + " Name=\"" + table + "\" " + (isSingleton ? "Type" : "EntityType") + "=\"" + SchemaNamespace + "." + table + "\" />\r\n";
            for (int column = 0; column < columnNames.GetCount(); column++)
            {
                string name = MelmeTroUtils.StripPrefix((string)columnNames.GetItem(column));
                string isKey = (string)item.FindValues("odata:iskey", false).GetAt(column);
                string isNullable = (string)item.FindValues("odata:isnullable", false).GetAt(column);
                string dataType = (string)item.FindValues("odata:cdatatype", false).GetAt(column);
                string size = (string)item.FindValues("odata:csize", false).GetAt(column);
                string relationshipText = (string)item.FindValues("odata:relationships", false).GetAt(column);
                // Every key column adds a PropertyRef, so a table with no key column gets an empty
                // Key element.
                if (isKey.ToLower().Equals("true"))
                {
                    keys = keys + FeedWriterBase.IndentLevel5 + "<PropertyRef Name=\"" + name + "\" />\r\n";
                }
                properties += BuildProperty(name, dataType, size, isKey, isNullable);
                // The column's relationship text is parsed into specs. Each spec adds a navigation
                // property, and below Version4 also an association whose text is kept for OnStart.
                if (!Utilities.IsNullOrEmpty(relationshipText))
                {
                    relationships = RelationshipSpec.ParseRelationships(relationshipText);
                    if (relationships != null)
                    {
                        for (index = 0; index < relationships.GetCount(); index++)
                        {
                            navigationProperties += BuildNavigationProperty(relationships.GetElement(index), table, index);
                        }
                    }
                    if (relationships != null && Version < FeedWriterBase.Version4)
                    {
                        for (index = 0; index < relationships.GetCount(); index++)
                        {
                            this.associations += this.BuildAssociation(relationships.GetElement(index), table, index);
                        }
                    }
                }
            }
            // The EntityType lists keys first, then properties, then navigation properties, each
            // in column order.
            entityType = FeedWriterBase.IndentLevel3 + "<EntityType Name=\"" + table + "\">\r\n";
            entityType = entityType + FeedWriterBase.IndentLevel4 + "<Key>\r\n";
            entityType += keys;
            entityType = entityType + FeedWriterBase.IndentLevel4 + "</Key>\r\n";
            entityType += properties;
            entityType += navigationProperties;
            entityType = entityType + FeedWriterBase.IndentLevel3 + "</EntityType>\r\n";
            Output.Append(entityType);
            this.FlushBuffer(context);
        }
        /// <summary>
        /// Returns the Association element and also appends the matching AssociationSet to
        /// associationSets. Names use the 1-based index. For example, namespace NS, table Orders,
        /// method Customer, schema Customers and index 0 give association NS_Orders_Customer_1,
        /// roles Customers_Orders and Orders_Customers, and set Orders_Customer_Customers_1.
        /// </summary>
        private string BuildAssociation(RelationshipSpec relationship, string table, int index)
        {
            string associationName = SchemaNamespace + "_" + table + "_" + relationship.methodName + "_" + (index + 1);
            string fromMultiplicity = "0..1";
            string toMultiplicity = "*";
            // Mode 0 puts "*" on the related end and "0..1" on this table's end; any other mode
            // reverses them.
            if (relationship != null && relationship.mode == 0)
            {
                fromMultiplicity = "*";
                toMultiplicity = "0..1";
            }
            TextBuilder association = new TextBuilder("<Association Name=\"").Append(associationName).Append("\">");
            association.Append("<End Type=\"").Append(SchemaNamespace + "." + relationship.schemaName).Append("\" Role=\"").Append(relationship.schemaName + "_" + table).Append("\" Multiplicity=\"").Append(fromMultiplicity).Append("\" />");
            association.Append("<End Type=\"").Append(SchemaNamespace + "." + table).Append("\" Role=\"").Append(table + "_" + relationship.schemaName).Append("\" Multiplicity=\"").Append(toMultiplicity).Append("\" />");
            association.Append("</Association>");
            string setName = table + "_" + relationship.methodName + "_" + relationship.schemaName + "_" + (index + 1);
            TextBuilder associationSet = new TextBuilder(FeedWriterBase.IndentLevel4).Append("<AssociationSet Name=\"").Append(setName).Append("\" Association=\"").Append(SchemaNamespace + "." + associationName).Append("\">\r\n");
            associationSet.Append(FeedWriterBase.IndentLevel5).Append("<End Role=\"").Append(relationship.schemaName + "_" + table).Append("\" EntitySet=\"").Append(relationship.schemaName).Append("\" />\r\n");
            associationSet.Append(FeedWriterBase.IndentLevel5).Append("<End Role=\"").Append(table + "_" + relationship.schemaName).Append("\" EntitySet=\"").Append(table).Append("\" />\r\n");
            associationSet.Append(FeedWriterBase.IndentLevel4).Append("</AssociationSet>\r\n");
            associationSets += associationSet.ToString();
            return association.ToString();
        }
        /// <summary>
        /// Builds a NavigationProperty for one relationship. From Version4 it names the target
        /// type, wrapped in Collection for mode 0. Below Version4 it refers to the association
        /// using the same name and role formulas as BuildAssociation, so the two must change
        /// together.
        /// </summary>
        private string BuildNavigationProperty(RelationshipSpec relationship, string table, int index)
        {
            TextBuilder navigation = new TextBuilder("<NavigationProperty Name=\"").Append(relationship.methodName).Append("\" ");
            if (Version >= FeedWriterBase.Version4)
            {
                string type = SchemaNamespace + "." + relationship.schemaName;
                if (relationship.mode == 0)
                {
                    type = "Collection(" + type + ")";
                }
                navigation.Append("Type=\"").Append(type).Append("\"/>");
            }
            else
            {
                string associationName = SchemaNamespace + "_" + table + "_" + relationship.methodName + "_" + (index + 1);
                navigation.Append("Relationship=\"").Append(SchemaNamespace + "." + associationName).Append("\" ");
                navigation.Append("ToRole=\"").Append(relationship.schemaName + "_" + table).Append("\" ");
                navigation.Append("FromRole=\"").Append(table + "_" + relationship.schemaName).Append("\"/>");
            }
            return navigation.ToString();
        }
        /// <summary>
        /// Writes an action from the parallel lists odata:pname, odata:prequired and odata:pmode.
        /// Input parameters become Edm.String parameters, and output names are gathered into a
        /// complex type named after the action plus "Output". Parameters of any other mode are
        /// dropped.
        /// </summary>
        private void WriteAction(RequestContext context, MirorelItem item)
        {
            ObjectList parameterNames = item.FindValues("odata:pname", false);
            string actionName = item.GetAttribute("odata:action");
            if (parameterNames == null)
            {
                return;
            }
            ObjectList outputs = new ObjectList();
            TextBuilder parameters = new TextBuilder();
            int index;
            for (index = 0; index < parameterNames.GetCount(); index++)
            {
                string name = (string)parameterNames.GetItem(index);
                string required = (string)item.FindValues("odata:prequired", false).GetAt(index);
                string mode = (string)item.FindValues("odata:pmode", false).GetAt(index);
                if (StringSlicer.AreEqual(mode, "input"))
                {
                    parameters.Append(FeedWriterBase.IndentLevel5 + "<Parameter Name=\"" + name + "\" Type=\"Edm.String\" ");
                    // Compares against the literal 4 rather than the Version4 constant. Below it,
                    // parameters carry Mode "In".
                    if (Version < 4d)
                    {
                        parameters.Append("Mode=\"In\" ");
                    }
                    // Only the exact value "true" makes a parameter non-nullable; null or any
                    // other value leaves it nullable.
                    if (required != null && StringSlicer.AreEqual(required, "true"))
                    {
                        parameters.Append("Nullable=\"false\" ");
                    }
                    parameters.Append("/>\r\n");
                }
                else if (StringSlicer.AreEqual(mode, "output"))
                {
                    outputs.Add((object)name);
                }
            }
            // The complex type goes to Output straight away, ahead of the container entries that
            // refer to it.
            if (outputs.GetCount() > 0)
            {
                TextBuilder complexType = new TextBuilder(FeedWriterBase.IndentLevel4 + "<ComplexType Name=\"" + actionName + "Output\">\r\n");
                for (index = 0; index < outputs.GetCount(); index++)
                {
                    complexType.Append(FeedWriterBase.IndentLevel5 + "<Property Name=\"" + (string)outputs.GetItem(index) + "\" Type=\"Edm.String\"/>\r\n");
                }
                complexType.Append(FeedWriterBase.IndentLevel4 + "</ComplexType>\r\n");
                Output.Append(complexType.ToString());
            }
            // Below version 4 the import element holds the parameters and the return type itself.
            // From version 4 the import only points to a separate unbound Action element, which
            // carries the parameters and a Collection return type.
            if (Version < 4d)
            {
                this.containerEntries = this.containerEntries + FeedWriterBase.IndentLevel4 + "<" + GetImportKind() + " Name=\"" + actionName + "\" ";
                if (outputs.GetCount() > 0)
                {
                    this.containerEntries = this.containerEntries + "ReturnType=\"Collection(" + SchemaNamespace + "." + actionName + "Output)\"";
                }
                this.containerEntries += ">\r\n";
                this.containerEntries = this.containerEntries + FeedWriterBase.IndentLevel5 + parameters.ToString();
                this.containerEntries = this.containerEntries + FeedWriterBase.IndentLevel4 + "</" + GetImportKind() + ">\r\n";
            }
            else
            {
                this.containerEntries = this.containerEntries + FeedWriterBase.IndentLevel4 + "<" + GetImportKind() + " Name=\"" + actionName + "\" " + "Action=\"" + SchemaNamespace + "." + actionName + "\" />\r\n";
                TextBuilder action = new TextBuilder();
                action.Append(FeedWriterBase.IndentLevel4 + "<Action Name=\"" + actionName + "\" IsBound=\"false\">\r\n");
                action.Append(parameters.ToString());
                if (outputs.GetCount() > 0)
                {
                    action.Append(FeedWriterBase.IndentLevel5 + "<ReturnType Type=\"Collection(" + SchemaNamespace + "." + actionName + "Output)\" />\r\n");
                }
                action.Append(FeedWriterBase.IndentLevel4 + "</Action>\r\n");
                Output.Append(action.ToString());
            }
        }
        private bool headerWritten = false;
        public StreamWrapper ResponseTarget = null;
        private MirorelItem inputItem = null;
        /// <summary>
        /// Container entries, association text and association set text build up across
        /// HandleChange calls and are written only by OnStart.
        /// </summary>
        private string containerEntries = "";
        private string associations = "";
        private string associationSets = "";
    }
    /// <summary>
    /// Script keyword that stores its tag attributes as templates. When run, it binds an item of
    /// their evaluated values under a name looked up for the tag.
    /// </summary>
    internal sealed class KeywordAliasStatement : IDataBinding {
        private ScriptNode node;
        private string keywordName = null;
        protected internal TypedHashtable<string, FormatTemplate> aliases = new TypedHashtable<string, FormatTemplate>();
        protected internal string keywordValue = "";
        /// <summary>
        /// The bound name comes from the default attributes table, keyed by the node's tag name.
        /// Every attribute becomes a FormatTemplate keyed by its name, and a DetailedException
        /// while parsing becomes a ParseFailure at this node.
        /// </summary>
        public KeywordAliasStatement(ScriptNode scriptNode)
        {
            node = scriptNode;
            keywordName = Info.QualifiedName(scriptNode);
            keywordValue = (string)GatewayClient.GetDefaultAttributes().GetValue((object)node.GetTagName());
            try {
                IObjectHolder cursor = scriptNode.Attributes.CreateIterator();
                while (cursor.IsDirty())
                {
                    TagAttribute attribute = (TagAttribute)cursor.GetObject();
                    string name = attribute.GetName();
                    string value = attribute.GetValue();
                    aliases.SetItem(name, new FormatTemplate(value, node));
                }
            } catch (DetailedException error)
            {
                throw new ParseFailure(keywordName, "Unable to parse keyword: " + error.GetMessage(), node);
            }
        }
        /// <summary>
        /// Records the node's line as the depth and reports begin and end to the context. An error
        /// is reported to the context and then rethrown, and NotifyEnd runs in every case.
        /// </summary>
        public void Execute2(RequestContext context)
        {
            context.SetDepth(node.Line);
            context.NotifyBegin(this);
            try {
                Emit(this, context);
            } catch (DetailedException error)
            {
                context.ReportError((IDataBinding)this, error);
                throw;
            } finally {
                context.NotifyEnd((IDataBinding)this);
            }
        }
        /// <summary>
        /// Each alias template is evaluated in the current context and stored as an attribute of a
        /// new item. The request item is added as that item's child before it is bound under
        /// keywordValue.
        /// </summary>
        public static void Emit(KeywordAliasStatement statement, RequestContext context)
        {
            MirorelItem input = context.GetRequestItem();
            MirorelItem item = context.CreateItem();
            IObjectHolder cursor = Utilities.GetCursorFromCache<string, FormatTemplate>(statement.aliases);
            while (cursor.IsDirty())
            {
                string name = (string)cursor.GetObject();
                FormatTemplate template = statement.aliases.GetItem(name);
                item.SetAttr(name, template.Evaluate(context));
            }
            item.AddChild(input);
            context.BindNamed(statement.keywordValue, item, (IEventListener)null, (MirorelItem)null, (MirorelItem)null);
        }
        /// <summary>
        /// Only a DefaultCodeBuilder can take generated code; any other builder is told the keyword
        /// is unsupported.
        /// </summary>
        public void Serialize(CodeBuilder builder)
        {
            DefaultCodeBuilder codeBuilder = builder as DefaultCodeBuilder;
            if (codeBuilder != null)
            {
                WriteCode(codeBuilder);
            }
            else
            {
                builder.Unsupported(GetKeywordName());
            }
        }
        public string GetKeywordName()
        {
            return keywordName;
        }
        /// <summary>
        /// Packs the keyword name and value, then alternating alias names and template text, into
        /// one array; three aliases need 2 + 3 * 2 = 8 slots. The generated statement passes that
        /// array to a constructor call and hands the result and the context to Exec.
        /// </summary>
        private void WriteCode(DefaultCodeBuilder builder)
        {
            object[] arguments = new object[aliases.GetCount2() * 2 + 2];
            int index = 0;
            arguments[index++] = keywordName;
            arguments[index++] = keywordValue;
            IObjectHolder cursor = Utilities.GetCursorFromCache<string, FormatTemplate>(aliases);
            while (cursor.IsDirty())
            {
                string name = (string)cursor.GetObject();
                string value = aliases.GetItem(name).ToString();
                arguments[index++] = name;
                arguments[index++] = value;
            }
            builder.Write("MIRORELAliasKeyWord.Exec(");
            builder.WriteConstructorCall("MIRORELAliasKeyWord", new object[] { GetKeywordName(), arguments }).Write(", ");
            builder.WriteContext().Write(")").EndStatement();
        }
        internal static KeywordScope Info = new KeywordScope("alias", null, null, null, new string[0]);
    }
    /// <summary>
    /// Writes an Atom feed in pieces: a header on first use, one entry per item, and a closing tag
    /// from OnStart. Each piece is encoded and written to the response as soon as it is built.
    /// </summary>
    internal sealed class AtomFeedWriter : IFeedHandler, IEventListener {
        /// <summary>
        /// Opens the feed element and records each declared prefix in namespaces, so later entries
        /// and DeclareNamespaces know which prefixes exist. Declarations come first from the
        /// channel item's extra attributes, then from prefixes in the channel item's and the given
        /// item's attribute names. Next come entityInfo's header and a rendered channel block, or a
        /// generator element when there is no channel item.
        /// </summary>
        private void WriteFeedHeader(RequestContext context, MirorelItem item)
        {
            headerWritten = true;
            buffer.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            buffer.Append("<feed xmlns=\"http://www.w3.org/2005/Atom\" ");
            buffer.Append(" ");
            buffer.Append("xmlns:=\"http://purl.org/dc/elements/1.1/\" ");
            namespaces.ReplaceValue("mirorel", "xmlns:mirorel=\"http://www.melmetro.com/ns?MirorelOps/v2/\"");
            buffer.Append("xmlns:x=\"http://www.melmetro.com/ns?MirorelOps/v2/anonymous/\" ");
            namespaces.ReplaceValue("x", "xmlns:x=\"http://www.melmetro.com/ns?MirorelOps/v2/anonymous/\"");
            namespaces.ReplaceValue("dc", "xmlns:dc=\"http://purl.org/dc/elements/1.1/\"");
            if (context != null && channelItem == null)
            {
                channelItem = context.PeekItem();
            }
            if (channelItem != null)
            {
                channelItem.TrySetAttr("rss:generator", MelmeTroUtils.XmlEscape("MelmeTro - http://www.melmetro.com"));
                PropertyMap extraAttributes = channelItem.EnsureExtraAttrs();
                IObjectHolder cursor = MelmeTroUtils.GetDefaultCollection(extraAttributes);
                while (cursor.IsDirty())
                {
                    string prefix = (string)cursor.GetObject();
                    string uri = (string)extraAttributes.GetValue((object)prefix);
                    attributeWriter.Set(prefix, uri);
                    // A prefix is declared only once; later values for the same prefix are
                    // ignored.
                    if (namespaces.GetValue((object)prefix) == null)
                    {
                        namespaces.ReplaceValue(prefix, attributeWriter.Declaration);
                        buffer.Append(" " + attributeWriter.Declaration);
                    }
                }
                DeclareNamespaces(channelItem);
            }
            if (item != null)
            {
                DeclareNamespaces(item);
            }
            buffer.Append(">");
            if (entityInfo != null)
            {
                buffer.Append(entityInfo.GetHeader());
            }
            if (channelItem != null)
            {
                AtomEntryWriter entryWriter = new AtomEntryWriter(namespaces, true, channelItem);
                entryWriter.Compact = true;
                entryWriter.WriteAsEntry = false;
                buffer.Append(entryWriter.Render());
            }
            else
            {
                buffer.Append("<generator uri=\"http://www.melmetro.com\" version=\"v2\">" + MelmeTroUtils.XmlEscape("MelmeTro - http://www.melmetro.com") + "</generator>");
            }
        }
        /// <summary>
        /// Looks at every attribute name of the item and declares the part before the first colon
        /// as a namespace prefix. The rss prefix and prefixes already declared are skipped, and a
        /// prefix with no URI on the item is bound to the anonymous namespace. For example, a name
        /// foo:bar with no extra attribute foo adds xmlns:foo for the anonymous namespace.
        /// </summary>
        private void DeclareNamespaces(MirorelItem item)
        {
            ObjectList names = item.ResolveAllValues(null, false);
            for (int index = 0; index < names.GetCount(); index++)
            {
                string name = (string)names.GetAt(index);
                int colon = name.IndexOf(':');
                if (colon != -1)
                {
                    string prefix = StringSlicer.Substring(name, 0, colon);
                    if (!(prefix.Equals("rss") || namespaces.GetValue((object)prefix) != null))
                    {
                        string uri = item.GetExtraAttr(prefix);
                        if (uri != null)
                        {
                            attributeWriter.Set(prefix, uri);
                            namespaces.ReplaceValue(prefix, attributeWriter.Declaration);
                            buffer.Append(" " + attributeWriter.Declaration);
                        }
                        else
                        {
                            namespaces.ReplaceValue(prefix, "xmlns:" + prefix + "=\"http://www.melmetro.com/ns?MirorelOps/v2/anonymous/\"");
                            buffer.Append(" xmlns:" + prefix + "=\"http://www.melmetro.com/ns?MirorelOps/v2/anonymous/\"");
                        }
                    }
                }
                else if (namespaces.GetValue((object)"x") == null)
                {
                    namespaces.ReplaceValue("x", "xmlns:x=\"http://www.melmetro.com/ns?MirorelOps/v2/anonymous/\"");
                    buffer.Append(" xmlns:x=\"http://www.melmetro.com/ns?MirorelOps/v2/anonymous/\"");
                }
            }
        }
        /// <summary>
        /// The first item's attribute names are scanned for prefixes too, because namespaces must
        /// be declared on the feed element before any entry is written.
        /// </summary>
        public void HandleChange(RequestContext context, MirorelItem item)
        {
            if (!headerWritten)
            {
                WriteFeedHeader(context, item);
                headerWritten = true;
            }
            AtomEntryWriter entryWriter = new AtomEntryWriter(namespaces, false, item);
            entryWriter.Compact = true;
            this.buffer.Append(entryWriter.Render());
            this.WriteToResponse(context);
        }
        /// <summary>
        /// Closes the feed. If no item came first, the header is written here so the result is
        /// still a complete feed.
        /// </summary>
        public void OnStart(RequestContext context)
        {
            if (!headerWritten)
            {
                WriteFeedHeader(context, null);
                headerWritten = true;
            }
            buffer.Append("</feed>\n");
            WriteToResponse(context);
        }
        /// <summary>
        /// The target is ResponseTarget, or the context's output stream when that is unset. The
        /// buffer is replaced after each write, so text is sent once, and with no target at all it
        /// is dropped. Any exception is wrapped in a DetailedException.
        /// </summary>
        private void WriteToResponse(RequestContext context)
        {
            try {
                byte[] bytes = null;
                StreamWrapper target = ResponseTarget;
                bytes = Utf8Encoder.GetBytes(buffer.ToString());
                if (target == null && context.OutputStream != null)
                {
                    target = context.OutputStream;
                }
                if (target != null)
                {
                    target.Write(bytes);
                    target.Flush();
                }
                buffer = new TextBuilder();
            } catch (System.Exception error)
            {
                throw new DetailedException("mirorel:atom_repsonse", "Unable to write an ATOM feed to the response stream.The write failed because of the following error." + ExceptionFormatter.Format(error));
            }
        }
        /// <summary>
        /// If the header is not yet written, the error sets the channel item's title and
        /// description to the message so it shows in the feed header. Either way, ecode and
        /// emessage elements with the escaped error context and message follow and are written at
        /// once.
        /// </summary>
        public void OnData(RequestContext context, DetailedException error)
        {
            string message = "";
            message += error.GetMessage();
            if (!headerWritten)
            {
                if (context != null && channelItem == null)
                {
                    channelItem = context.PeekItem();
                }
                if (channelItem != null)
                {
                    channelItem.SetAttr("rss:title", "Error code: " + error.GetMessage());
                    channelItem.SetAttr("rss:description", "Error : " + error.GetMessage());
                }
                this.WriteFeedHeader(context, null);
                headerWritten = true;
            }
            this.buffer.Append("<mirorel:ecode>" + MelmeTroUtils.XmlEscape(error.GetContext()) + "</mirorel:ecode>");
            buffer.Append("<mirorel:emessage>" + MelmeTroUtils.XmlEscape(message) + "</mirorel:emessage>");
            WriteToResponse(context);
        }
        /// <summary>
        /// Chooses the definition whose header WriteFeedHeader writes: the top runtime frame's info
        /// when frames exist, otherwise the operation named by the channel item's _opname
        /// attribute. It affects the header only if it runs before the header is written.
        /// </summary>
        public void OnFinish(RequestContext context)
        {
            if (channelItem == null)
            {
                channelItem = context.PeekItem();
            }
            if (context.Runtime.Frames.GetCount() > 0)
            {
                ScriptNode2 script = (ScriptNode2)context.Runtime.Frames.Peek();
                if (script != null)
                {
                    entityInfo = script.GetInfo();
                }
            }
            else
            {
                string operationName = channelItem.TryGetAttr("_opname", false);
                if (operationName != null)
                {
                    entityInfo = (EntityDefinition)context.Runtime.Operations.GetValue((object)operationName);
                }
            }
        }
        private TextBuilder buffer = new TextBuilder();
        private bool headerWritten = false;
        private MirorelItem channelItem = null;
        public StreamWrapper ResponseTarget = null;
        public bool flushOnEnd = true;
        private AttributeWriter attributeWriter = new AttributeWriter();
        /// <summary>
        /// Maps each declared prefix to its full xmlns declaration and is shared with every
        /// AtomEntryWriter created here.
        /// </summary>
        private PropertyMap namespaces = new PropertyMap();
        private EntityDefinition entityInfo = null;
    }
    internal class ParseFailure : DetailedException {
        internal ScriptNode context;
        private static string FormatLocation(ScriptNode node)
        {
            string location = "";
            // The location text is added only when the node, its document and the file path are
            // all present. fileName and lineNumber need only the node and document.
            if (node != null && node.Document != null && node.Document.FilePath != null)
            {
                location = "\n File: " + MelmeTroUtils.GetResolvedFileName(node.Document.FilePath) + "\n Line: " + (node.Line - node.Document.LineOffset);
            }
            return location;
        }
        internal string fileName = "";
        internal int lineNumber = 0;
        internal ParseFailure(string code, string message, ScriptNode node) : base(code, message, FormatLocation(node))
        {
            if (node != null && node.Document != null)
            {
                fileName = MelmeTroUtils.GetResolvedFileName(node.Document.FilePath);
                this.lineNumber = node.Line - node.Document.LineOffset;
            }
            this.context = node;
        }
    }
    internal sealed class BreakOutsideLoopException : ParseFailure {
        public BreakOutsideLoopException(ScriptNode node) : base("mirorel:break", "mirorel:break can only be used within a loop or call.", node)
        {
        }
    }
    /// <summary>
    /// Parses the break keyword, which takes no attributes. Running it directly always throws
    /// BreakOutsideLoopException, while generated code throws a MIRORELBreakException instead.
    /// </summary>
    internal sealed class BreakStatement : IDataBinding {
        private ScriptNode node;
        private string keywordName = null;
        public BreakStatement(ScriptNode scriptNode)
        {
            node = scriptNode;
            keywordName = Info.QualifiedName(scriptNode);
            // A null or empty attribute collection passes; any attribute at all is a parse error.
            if (!(scriptNode.Attributes == null || scriptNode.Attributes.GetCount() == 0))
            {
                throw new ParseFailure(GetKeywordName(), GetKeywordName() + " should not have any attributes.", node);
            }
        }
        public void Execute2(RequestContext context)
        {
            context.SetDepth(node.Line);
            context.NotifyBegin(this);
            // The finally block still reports the end to the context as the exception leaves.
            try {
                throw new BreakOutsideLoopException(node);
            } finally {
                context.NotifyEnd((IDataBinding)this);
            }
        }
        public string GetKeywordName()
        {
            return keywordName;
        }
        public void Serialize(CodeBuilder builder)
        {
            DefaultCodeBuilder codeBuilder = builder as DefaultCodeBuilder;
            if (codeBuilder != null)
            {
                WriteCode(codeBuilder);
            }
            else
            {
                builder.Unsupported(GetKeywordName());
            }
        }
        private void WriteCode(DefaultCodeBuilder builder)
        {
            // The source position is written before the throw statement only when a node is set.
            if (node != null)
            {
                builder.WriteSource(node).NewLine();
            }
            builder.Write("throw new MIRORELBreakException(null)").EndStatement();
        }
        internal static KeywordScope Info = new KeywordScope("break", "mirorel:break", "api:break", "arc:break", new string[0]);
    }
    /// <summary>
    /// Replays a saved feed named by a base URL plus a suffix set through Register, so Register
    /// must run before Replay when a suffix is needed.
    /// </summary>
    internal sealed class CachedFeedCall : IColumnMapper {
        private string feedUrl;
        private string suffix = "";
        private string baseUrl = "";
        public CachedFeedCall(string url)
        {
            baseUrl = url;
        }
        public void Register(string value)
        {
            suffix = value;
        }
        public void Replay(RequestContext context, bool flag)
        {
            this.feedUrl = baseUrl + suffix;
            FeedCache cache = null;
            ObjectList items = null;
            string path = "";
            int cacheMode = 0;
            // Memory feeds are looked up in SavedFeeds by the full URL. Disk feeds are replayed
            // from the configured cache path through FeedCache in replay mode. Any other URL is
            // rejected.
            if (this.feedUrl.IndexOf("rsbcache://local/mem/") != -1)
            {
                items = (ObjectList)context.SavedFeeds.GetValue((object)this.feedUrl);
            }
            else if (this.feedUrl.IndexOf("rsbcache://local/disk/") != -1)
            {
                // The path starts at a fixed offset equal to the prefix length, which assumes the
                // URL begins with the prefix.
                path = StringSlicer.SubstringFrom(this.feedUrl, "rsbcache://local/disk/".Length);
                cacheMode = FeedCache.CacheToFile;
                cache = new FeedCache((string)context.Configuration.GetCachePath(), MelmeTroUtils.DecodeIfNotEmpty(path));
                cache.cacheMode = cacheMode;
                cache.mode = FeedCache.ModeReplay;
                cache.ExecuteAll(context);
                items = cache.GetItems();
            }
            else
            {
                throw new DetailedException("mirorel:saved_feed", "The URL specified '" + this.feedUrl + "', is not a valid MelmeTro saved feed URL.");
            }
            // A memory URL missing from SavedFeeds gives null and is reported as an unknown feed.
            if (items == null)
            {
                throw new DetailedException("mirorel:saved_feed", "The feed '" + this.feedUrl + "' is not one of the saved feeds.");
            }
            // The first saved item fills the output item. Each later item replaces all attributes
            // of the header item and is passed to the callback, so three items give one copy into
            // output and two callbacks. An empty list does nothing.
            if (items.GetCount() > 0)
            {
                MirorelItem output = context.GetOutputItem();
                MirorelItem header = context.GetHeaderItem();
                output.CopyFrom((MirorelItem)items.GetItem(0), true);
                for (int index = 1; index < items.GetCount(); index++)
                {
                    MirorelItem entry = (MirorelItem)items.GetItem(index);
                    header.ClearAttr("*");
                    header.CopyFrom(entry, true);
                    context.CallCallback(header);
                }
            }
        }
        /// <summary>
        /// Always throws, since cached calls have no definition to report.
        /// </summary>
        public EntityDefinition Lookup(RequestContext context)
        {
            throw new DetailedException("info_not_available", "Info is not available for cached calls.");
        }
    }
}
