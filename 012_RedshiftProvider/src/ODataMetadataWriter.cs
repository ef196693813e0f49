/*
 * Builds OData metadata documents and Atom feeds as text for a response, and defines several
 * script statements. ODataMetadataWriter writes a header on first use and appends entity types,
 * complex types and actions to bni. It also collects entity set, association and association set
 * fragments in fields, and WriteEntityContainer emits them, closes the Schema and edmx elements
 * and calls rl. AtomFeedWriter2 buffers a feed header on the first row, error or final response,
 * appends serialized rows, and Flush writes the buffer out and then resets it. AliasStatement and
 * BreakStatement run against a RequestContext or emit code text, and CachedFeedCall replays a
 * saved feed from memory or disk into the context.
 */
namespace RedshiftProvider {
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Security;

    /// <summary>
    /// Escapes double quotes, backslashes, forward slashes and the control characters newline,
    /// carriage return, tab, backspace and form feed as two-character backslash sequences, and
    /// passes every other character through. Example: a"b/c becomes a\"b\/c.
    /// </summary>
    internal sealed class StringEscaper {
        public static String Escape(String value) {
            // A null input is returned as null, not as an empty string.
            if (value == null)
                return value;
            SqlTextBuilder builder = new SqlTextBuilder(value.Length);
            EscapeInto(value, builder);
            return builder.ToString();
        }

        /// <summary>
        /// Appends to a builder supplied by the caller, so several values can be escaped into one
        /// text. A null value or null builder makes this a no-op.
        /// </summary>
        public static void EscapeInto(String value, SqlTextBuilder builder) {
            if (value == null || null == builder)
                return;
            // Each matched character grows the output by one, so the result length is the input
            // length plus the count of escaped characters. Example: a one-char newline becomes
            // backslash followed by n.
            for (int i = 0; i < value.Length; ++i) {
                char ch = value[i];
                if (ch == '"')
                    builder.IT( "\\\"");
                else if (ch == '\n')
                    builder.IT( "\\n");
                else if (ch == '\r')
                    builder.IT( "\\r");
                else if (ch == '\t')
                    builder.IT( "\\t");
                else if (ch == 0x8)
                    builder.IT( "\\b");
                else if (ch == 0xC)
                    builder.IT( "\\f");
                else if (ch == '/')
                    builder.IT( "\\/");
                else if (ch == '\\')
                    builder.IT( "\\\\");
                else
                    builder.IT(ch);
            }
        }
    }

    /// <summary>
    /// Writes an OData metadata document in one of three header forms, chosen by comparing bnh with
    /// O and F. The header is written lazily by whichever public writer runs first. Types go to bni
    /// as they arrive, while container members are held in strings until WriteEntityContainer,
    /// because the container must follow every type in the Schema.
    /// </summary>
    internal sealed class ODataMetadataWriter : ODataWriterBase {
        /// <summary>
        /// Set at the start of WriteHeader so the prologue and Schema start tag are written once,
        /// before any type or container text.
        /// </summary>
        private bool initialized = false;
        public BlobReader Output = null;

        /// <summary>
        /// Filled from context.C() the first time WriteHeader runs while it is still null.
        /// </summary>
        private EntityReader channelInfo = null;
        /// <summary>
        /// EntitySet, Singleton and action import elements, appended per resource and written
        /// inside EntityContainer.
        /// </summary>
        private String entitySets = "";
        /// <summary>
        /// Association elements, collected only when bnh is below O, and written before the
        /// EntityContainer start tag.
        /// </summary>
        private String associations = "";
        /// <summary>
        /// AssociationSet elements appended as a side effect of BuildAssociation.
        /// </summary>
        private String associationSets = "";

        /// <summary>
        /// Call only after the last WriteResource, since this closes Schema and edmx and calls rl.
        /// If no resource was written, the header is written first, so the output is still a whole
        /// document with an empty container.
        /// </summary>
        public override void WriteEntityContainer(RequestContext context) {
            if (!initialized)
                WriteHeader(context);

            // Associations are Schema children alongside EntityType, so they go before the
            // container rather than inside it.
            if (!StringHelper.Ro(associations))
                bni.IT( ODataWriterBase.n + associations);

            bni.IT( ODataWriterBase.n + "<EntityContainer Name=\"" + p + "\"");

            // The default-container marker is added only when bnh is at or above O.
            if (bnh >= ODataWriterBase.O)
                bni.IT( " m:IsDefaultEntityContainer=\"true\"");
            bni.IT( ">\r\n");
            bni.IT( entitySets + "");
            // Association sets are written only when bnh equals F, although associations are
            // collected for any bnh below O.
            if (ODataWriterBase.F == bnh)
                bni.IT( associationSets);

            bni.IT( ODataWriterBase.n + "</EntityContainer>\r\n");

            // Closing order matches WriteHeader: Schema, then DataServices, then Edmx.
            bni.IT( ODataWriterBase.w + "</Schema>\r\n");
            bni.IT( ODataWriterBase.bnd + "</edmx:DataServices>\r\n</edmx:Edmx>\r\n");
            rl(context);
        }

        /// <summary>
        /// Dispatches on odata:type with case-sensitive Equals. "action" goes to WriteAction, and
        /// "singleton" becomes a Singleton only when bnh is above F. Anything else, including null,
        /// or "singleton" when bnh is at or below F, is written as an EntitySet-backed entity type.
        /// </summary>
        public override void WriteResource(RequestContext context, EntityReader row) {
            if (!initialized)
                WriteHeader(context);

            String type = row.a("odata:type");
            if (type != null && type.Equals("action")) {
                WriteAction(context, row);
            } else if (type != null && type.Equals("singleton") && bnh > ODataWriterBase.F) {
                WriteEntityType(context, row, true);
            } else {
                WriteEntityType(context, row, false);
            }
        }

        protected internal override void ClearResponse(RequestContext context, MirorelException error) {
            // Both arguments are ignored; only the object from HostContext.u().q() is acted on.
            IConfigReader reader = HostContext.u();
            reader.q().b();
        }

        private void WriteHeader(RequestContext context) {
            // Set before anything can fail, so an error passed to Ul still keeps later calls from
            // writing a second header.
            initialized = true;
            try {
                if (channelInfo == null)
                    channelInfo = context.C();

                // The Content-Type header is set only when context.d("") returns an object.
                if (context.d("") != null)
                    context.d("").Us( "Content-Type", "application/xml;charset=utf-8");

                // A null or empty p is replaced with a fixed default, because it becomes the
                // Schema Namespace and the qualifier of every type reference built later.
                if (p == null || p.Length <= 0)
                    p = "MelmeTroDB";

                // bnh at or above O writes the edmx 4.0 header with the OASIS namespaces. bnh
                // equal to F writes edmx 1.0 with DataServiceVersion 3.0. Any other value writes
                // edmx 1.0 with DataServiceVersion 2.0 and the older edm namespace.
                if (bnh >= ODataWriterBase.O) {
                    bni.IT( "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<edmx:Edmx Version=\"4.0\" xmlns:edmx=\"http://docs.oasis-open.org/odata/ns/edmx\">\r\n  <edmx:DataServices>\r\n    <Schema Namespace=\"" + p + "\" xmlns=\"http://docs.oasis-open.org/odata/ns/edm\">\r\n");
                } else if (bnh == ODataWriterBase.F) {
                    bni.IT( "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<edmx:Edmx Version=\"1.0\" xmlns:edmx=\"http://schemas.microsoft.com/ado/2007/06/edmx\">\r\n  <edmx:DataServices m:DataServiceVersion=\"3.0\" m:MaxDataServiceVersion=\"3.0\" xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\">\r\n    <Schema Namespace=\"" + p
                            + "\" xmlns=\"http://schemas.microsoft.com/ado/2009/11/edm\">\r\n");
                } else {
                    bni.IT( "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n<edmx:Edmx Version=\"1.0\" xmlns:edmx=\"http://schemas.microsoft.com/ado/2007/06/edmx\">\r\n    "
                            + "<edmx:DataServices xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\""
                            + " m:DataServiceVersion=\"2.0\">\r\n        <Schema Namespace=\"" + p
                            + "\" xmlns:d=\"http://schemas.microsoft.com/ado/2007/08/dataservices\" xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\" xmlns=\"http://schemas.microsoft.com/ado/2007/05/edm\">\r\n");
                }
            } catch (MirorelException error) {
                // A MirorelException is handed to Ul and the method returns normally, while other
                // exception types propagate to the caller.
                Ul(context, error);
            }
        }

        /// <summary>
        /// Maps a source type name to an Edm type inside a Property element. The name is lowercased
        /// and trimmed, and the branches are tested in order, so the first match wins. Example:
        /// "DateTime2" at bnh &gt;= O is not equal to "date" but starts with it, giving
        /// Edm.DateTimeOffset.
        /// </summary>
        private String BuildProperty(String name, String dataType, String size, String isKey, String isNullable) {
            String builder;
            // When StringHelper2.j(size) is true, MaxLength is written as Max. Only the binary and
            // string branches write MaxLength at all.
            String maxLength = StringHelper2.j(size) ? "Max" : size;
            String nullable = isNullable.ToLower();
            // A key column is always written Nullable="false", whatever isNullable says. isKey and
            // isNullable must be non-null, or ToLower throws.
            if (isKey.ToLower().Equals("true"))
                nullable = "false";
            builder = ("\t<Property Name=\"" + name + "\" Type=\"");

            String temp_name = dataType.ToLower().Trim();
            // The exact "date" test comes before the "date" prefix test, so at bnh >= O a plain
            // date becomes Edm.Date while "datetime" and other date-prefixed names fall to the
            // next branch.
            if (bnh >= ODataWriterBase.O && temp_name.Equals("date")) {
                builder = builder + "Edm.Date\" Nullable=\"" + nullable
                        + "\"";
            } else if (temp_name.StartsWith("date")
                    || temp_name.StartsWith("datetime")) {
                // Gives Edm.DateTime, which becomes Edm.DateTimeOffset when bnh is at or above O.
                builder = builder + "Edm.DateTime";
                if (bnh >= ODataWriterBase.O)
                    builder = builder + "Offset";
                builder = builder + "\" Nullable=\"" + nullable + "\"";
            } else if (temp_name.Equals("time")) {
                // Gives Edm.Time, which becomes Edm.TimeOfDay when bnh is at or above O.
                builder = builder + "Edm.Time";
                if (bnh >= ODataWriterBase.O)
                    builder = builder + "OfDay";
                builder = builder + "\" Nullable=\"" + nullable + "\"";

            } else if (temp_name.StartsWith("int64") || temp_name.StartsWith("long")) {
                builder = builder + "Edm.Int64" + "\" Nullable=\"" + nullable
                        + "\"";
            } else if (temp_name.StartsWith("int") || temp_name.StartsWith("integer")) {
                builder = builder + "Edm.Int32" + "\" Nullable=\"" + nullable
                        + "\"";
            } else if (temp_name.StartsWith("double")) {
                builder = builder + "Edm.Double" + "\" Nullable=\"" + nullable
                        + "\"";
            } else if (temp_name.StartsWith("bool") || temp_name.StartsWith("boolean")) {
                builder = builder + "Edm.Boolean" + "\" Nullable=\"" + nullable
                        + "\"";
            } else if (temp_name.StartsWith("decimal")) {
                builder = builder + "Edm.Decimal" + "\" Nullable=\"" + nullable
                        + "\"";
            } else if (temp_name.EndsWith("binary")) {
                // Binary values and the string fallback carry MaxLength, and only below O do they
                // also get FixedLength="false".
                builder = builder + "Edm.Binary" + "\" Nullable=\"" + nullable
                        + "\" MaxLength=\"" + maxLength + "\" ";
                if (bnh < ODataWriterBase.O)
                    builder = builder + "FixedLength=\"false\" ";
            } else if (temp_name.EndsWith("guid")) {
                builder = builder + "Edm.Guid" + "\" Nullable=\"" + nullable
                        + "\"";
            } else {
                // Anything unmatched becomes a string. Example: type "varchar", size "50",
                // isNullable "True", not a key gives Type="Edm.String" Nullable="true"
                // MaxLength="50", plus FixedLength below O.
                builder = builder + "Edm.String" + "\" Nullable=\"" + nullable
                        + "\" MaxLength=\"" + maxLength + "\" ";
                if (bnh < ODataWriterBase.O)
                    builder = builder + "FixedLength=\"false\" ";
            }
            builder = builder + "/>\r\n";
            return builder;
        }

        /// <summary>
        /// Reads parallel lists from the row. The odata:cname, cdatatype, csize, isnullable, iskey
        /// and relationships lists are indexed by the same column position, so each needs at least
        /// as many items as cname. It gathers key refs, properties and navigation properties, then
        /// writes the EntityType to bni and calls rl.
        /// </summary>
        private void WriteEntityType(RequestContext context, EntityReader row, bool singleton) {
            ObjectList columns;
            String table, columnName, type, columnSize, isNullable, temp_relationships;
            columns = row.UO( "odata:cname", false);
            table = row.a("odata:table");
            String type_def = "";
            String keydef = "";
            String coldef = "";
            String navdef = "";
            TypedList<RelationInfo> relationships = null;
            int col;

            // Without a column list nothing is written, not even the entity set.
            if (columns == null)
                return;

            // The set's type reference is p + "." + table, matching the EntityType Name written
            // below. Example: p "db", table "orders" gives <EntitySet Name="orders"
            // EntityType="db.orders" />.
            entitySets = entitySets + ODataWriterBase.bne + "<" + (singleton ? "Singleton" : "EntitySet")
                    + " Name=\"" + table + "\" "
                    + (singleton ? "Type" : "EntityType") + "=\"" + p + "." + table
                    + "\" />\r\n";
            for (col = 0; col < columns.GetCount(); col++) {
                columnName = StringHelper2.Cd((String) columns.GetItemAt(col));
                type = (String) row.UO( "odata:cdatatype", false).GetItem(col);
                columnSize = (String) row.UO( "odata:csize", false).GetItem(col);
                isNullable = (String) row.UO( "odata:isnullable", false).GetItem(col);
                String iskey = (String)row.UO( "odata:iskey", false).GetItem(col);
                temp_relationships = (String) row
                        .UO( "odata:relationships", false).GetItem(col);

                // Each key column adds one PropertyRef, so a table with no key columns gets an
                // empty Key element.
                if (iskey.ToLower().Equals("true")) {
                    keydef = keydef + ODataWriterBase.i + "<PropertyRef Name=\""
                            + columnName + "\" />\r\n";
                }
                coldef = coldef
                        + BuildProperty(columnName, type, columnSize, iskey, isNullable);

                // The relationship text is parsed by RelationInfo.w, and the position in the
                // parsed list feeds the association and navigation names built for this column.
                if (!StringHelper.Ro(temp_relationships)) {
                    relationships = RelationInfo
                            .w(temp_relationships);
                    if (relationships != null) {

                        for (int j3 = 0; j3 < relationships.GetCount(); ++j3) {
                            navdef = navdef
                                    + BuildNavigationProperty(
                                    relationships.GetItem(j3),
                                    table, j3);
                        }
                    }

                    // Associations are only produced below O; at or above O the navigation
                    // properties carry a Type instead.
                    if (relationships != null && bnh < ODataWriterBase.O) {
                        for (int j2 = 0; j2 < relationships.GetCount(); ++j2) {
                            associations = associations + BuildAssociation(relationships.GetItem(j2),
                                            table, j2);
                        }
                    }
                }

            }

            // The element is assembled as Key, then Property elements, then NavigationProperty
            // elements.
            type_def = ODataWriterBase.n + "<EntityType Name=\"" + table + "\">\r\n";
            type_def = type_def + ODataWriterBase.bne + "<Key>\r\n";
            type_def = type_def + keydef;
            type_def = type_def + ODataWriterBase.bne + "</Key>\r\n";
            type_def = type_def + coldef;
            type_def = type_def + navdef;
            type_def = type_def + ODataWriterBase.n + "</EntityType>\r\n";

            bni.IT( type_def);

            // rl runs after every entity type, as well as at the end of the container.
            rl(context);
        }

        /// <summary>
        /// Returns an Association element and, as a side effect, appends the matching
        /// AssociationSet to associationSets. The name is p_table_C_(index+1); for example, p "db",
        /// table "orders", C "cust" and index 0 give db_orders_cust_1. When P is 0 the ends swap,
        /// so the related end is "*" and this table's end is "0..1".
        /// </summary>
        private String BuildAssociation(RelationInfo relation, String table, int index) {
            String associationName = p + "_" + table + "_" + relation.C + "_" + (index + 1);
            String fromMultiplicity = "0..1";
            String toMultiplicity = "*";
            if (relation != null && relation.P == 0) {
                fromMultiplicity = "*";
                toMultiplicity = "0..1";
            }

            // Role names are m_table for the related end and table_m for this table.
            // BuildNavigationProperty builds the same strings, so the two methods must change
            // together.
            SqlTextBuilder from_temp = new SqlTextBuilder("<Association Name=\"")
                    .IT(associationName).IT("\">"
                                    + "<End Type=\"").IT(p + "." + relation.m)
                    .IT("\" Role=\"").IT(relation.m + "_" + table)
                    .IT("\" Multiplicity=\"").IT(fromMultiplicity)
                    .IT("\" />").IT( "<End Type=\"")

                    .IT(p + "." + table)
                    .IT("\" Role=\"").IT(table + "_" + relation.m)
                    .IT("\" Multiplicity=\"").IT(toMultiplicity)
                    .IT("\" />");

            from_temp.IT( "</Association>");

            // The set name is table_C_m_(index+1), which differs from the association name.
            // Example: table "orders", C "cust", m "people", index 0 gives orders_cust_people_1.
            String rolename = table + "_" + relation.C + "_" + relation.m + "_" + (index + 1);

            // The related end points at an entity set named exactly relation.m.
            SqlTextBuilder set_temp = new SqlTextBuilder(ODataWriterBase.bne)
                    .IT("<AssociationSet Name=\"").IT(rolename)
                    .IT("\" Association=\"").IT( p + "." + associationName)
                    .IT("\">\r\n").IT(
                            ODataWriterBase.i)
                    .IT("<End Role=\"").IT(relation.m + "_" + table)
                    .IT("\" EntitySet=\"").IT(relation.m).IT("\" />\r\n");
            set_temp.IT(ODataWriterBase.i).IT( "<End Role=\"")
                    .IT(table + "_" + relation.m).IT("\" EntitySet=\"")
                    .IT(table).IT("\" />\r\n");

            set_temp.IT( ODataWriterBase.bne).IT(
                    "</AssociationSet>\r\n");

            // String concatenation takes the builder's ToString text.
            associationSets = associationSets + set_temp;

            String builder = from_temp.ToString();
            return builder;
        }

        /// <summary>
        /// At bnh &gt;= O this writes Type as p.m, wrapped in Collection(...) when P is 0; for
        /// example, p "db", m "items" and P 0 give Type="Collection(db.items)". Below O it rebuilds
        /// BuildAssociation's name and roles, so Relationship, ToRole and FromRole match the
        /// association written there.
        /// </summary>
        private String BuildNavigationProperty(RelationInfo relation, String table, int index) {
            SqlTextBuilder builder = new SqlTextBuilder("<NavigationProperty Name=\"").IT( relation.C).IT("\" ");

            if (bnh >= ODataWriterBase.O) {
                String type = "" + p + "." + relation.m;
                if (relation.P == 0) {
                    type = "Collection(" + type + ")";
                }
                builder.IT("Type=\"").IT(type).IT("\"/>");
            } else {
                String associationName = p + "_" + table + "_" + relation.C + "_" + (index + 1);
                builder.IT("Relationship=\"").IT( p + "." + associationName).IT("\" ");
                builder.IT("ToRole=\"").IT( relation.m + "_"  + table ).IT("\" ");
                builder.IT("FromRole=\"").IT( table + "_" + relation.m).IT("\"/>");
            }

            String temp_rets = builder.ToString();

            return temp_rets;
        }

        /// <summary>
        /// Input parameters become Edm.String Parameter elements, and output parameters become
        /// properties of an actionOutput complex type written straight to bni. Below 4 the
        /// parameters sit inside the import element, collected in entitySets with the tag from R().
        /// At 4 or above, entitySets gets a self-closing import that points at p.action, and a
        /// separate Action element goes to bni.
        /// </summary>
        private void WriteAction(RequestContext context, EntityReader row) {
            ObjectList parameters = row.UO( "odata:pname", false);
            String action = row.a("odata:action");

            // Without an odata:pname list nothing is written.
            if (parameters == null)
                return;

            ObjectList outputs = new ObjectList();
            SqlTextBuilder builder = new SqlTextBuilder();
            for (int i = 0; i < parameters.GetCount(); ++i) {
                String pname = (String) parameters.GetItemAt(i);
                // The prequired and pmode lists are read at the same index as pname.
                String prequired = (String) row.UO("odata:prequired", false).GetItem(i);
                String pmode = (String) row.UO("odata:pmode", false).GetItem(i);

                // A parameter whose pmode matches neither "input" nor "output" under StringUtil.x
                // is dropped.
                if (StringUtil.x(pmode, "input")) {
                    builder.IT(ODataWriterBase.i + "<Parameter Name=\"" + pname + "\" Type=\"Edm.String\" ");
                    // Mode="In" is written only when bnh is below 4.
                    if (bnh < 4)
                        builder.IT("Mode=\"In\" ");
                    if (prequired != null && StringUtil.x(prequired, "true"))
                        builder.IT("Nullable=\"false\" ");
                    builder.IT( "/>\r\n");
                } else if (StringUtil.x(pmode, "output")) {
                    outputs.Add(pname);
                }
            }

            // The complex type, and the Collection ReturnType below, exist only when there is an
            // output. Example: action "calc" with output "total" gives ComplexType calcOutput with
            // Property total, returning Collection(db.calcOutput) when p is "db".
            if (outputs.GetCount() > 0) {
                SqlTextBuilder temp_output = new SqlTextBuilder(ODataWriterBase.bne + "<ComplexType Name=\"" + action + "Output\">\r\n");
                for (int i = 0; i < outputs.GetCount(); ++i) {
                    temp_output.IT(ODataWriterBase.i
                            + "<Property Name=\"" + (String) outputs.GetItemAt(i) + "\" Type=\"Edm.String\"/>\r\n");
                }

                temp_output.IT( ODataWriterBase.bne + "</ComplexType>\r\n");
                bni.IT( temp_output.ToString());
            }
            if (bnh < 4) {
                entitySets = entitySets + ODataWriterBase.bne + "<" + R() + " Name=\""
                        + action + "\" ";
                if (outputs.GetCount() > 0)
                    entitySets = entitySets + "ReturnType=\"Collection(" + p + "." + action + "Output)\"";
                entitySets = entitySets + ">\r\n";
                entitySets = entitySets + ODataWriterBase.i
                        + builder.ToString();
                entitySets = entitySets + ODataWriterBase.bne + "</" + R() + ">\r\n";

            } else {
                entitySets = entitySets + ODataWriterBase.bne + "<" + R() + " Name=\""
                        + action + "\" Action=\"" + p + "." + action
                        + "\" />\r\n";

                SqlTextBuilder temp_function = new SqlTextBuilder();

                temp_function.IT(ODataWriterBase.bne + "<Action Name=\"" + action + "\" IsBound=\"false\">\r\n");
                temp_function.IT(builder.ToString());

                if (outputs.GetCount() > 0) {
                    temp_function.IT(ODataWriterBase.i + "<ReturnType Type=\"Collection("
                            + p + "." + action + "Output)\" />\r\n");
                }

                temp_function.IT(ODataWriterBase.bne + "</Action>\r\n");

                bni.IT(temp_function.ToString());

            }
        }

    }

    /// <summary>
    /// Statement that evaluates named values and stores them as one entity under scopeName. The
    /// constructor collects attribute pairs into aliasMap, and Execute evaluates each value against
    /// the context at run time.
    /// </summary>
    internal sealed class AliasStatement : IDocumentWriter {

        private ScriptNode node;
        private String keyword = null;


        /// <summary>
        /// Attribute name mapped to an AliasValue that wraps the raw attribute text with its node,
        /// evaluated later through K.
        /// </summary>
        protected internal AliasDictionary<String, AliasValue> aliasMap = new AliasDictionary<String, AliasValue>();
        protected internal String scopeName = "";

        internal static KeywordDefinition AliasKeyword = new KeywordDefinition("alias", null, null, null, new String[] { });

        public AliasStatement(ScriptNode statement) {

            node = statement;
            this.keyword = AliasKeyword.R(statement);

            // scopeName is computed once at construction from node.y(), not per execution.
            scopeName = (String)Engine.x().v(node.y());

            // A MirorelException raised while reading the attributes is rethrown as a
            // ScriptParseException carrying the keyword and node, so the error shows its file and
            // line.
            try {
                IBoxedValue attributes = statement.cef.GetIterator();
                while (attributes.HasNext()) {
                    AliasEntry entry = (AliasEntry) attributes.Next();
                    String key = entry.f();
                    String value = entry.j();

                    aliasMap.R(key, new AliasValue(value, node));

                }
            } catch (MirorelException e) {
                throw new ScriptParseException(keyword, "Unable to parse keyword: " + e.Q(), node);
            }
        }

        /// <summary>
        /// j(this) and the S(this) in finally bracket the run. On a MirorelException, j(this, e) is
        /// called before the rethrow, and S still runs.
        /// </summary>
        public void Execute(RequestContext context) {

            context.RQ(node.b);
            context.j( this);
            try {
                ApplyAliases(this, context);
            } catch (MirorelException e) {
                context.j(this, e);
                throw;
            } finally {
                context.S(this);
            }
        }

        /// <summary>
        /// Each alias value is evaluated through K with the given context and set on the entity
        /// from context.w(). After that, rV receives the input entity, and the result is stored
        /// under the statement's scopeName.
        /// </summary>
        public static void ApplyAliases(AliasStatement statement, RequestContext context) {
            EntityReader input = context.B();

            EntityReader temp_e = context.w();

            IBoxedValue temp_i = StringHelper.PM<String, AliasValue>(statement.aliasMap);

            while (temp_i.HasNext()) {
                String temp_key = (String)temp_i.Next();
                // Values are looked up again by key from aliasMap for each key that PM yields.
                AliasValue temp_obj = statement.aliasMap.R(temp_key);
                temp_e.Us(temp_key, temp_obj.K(context));
            }
            temp_e.rV(input);

            context.s(statement.scopeName, temp_e, null, null, null);
        }

        /// <summary>
        /// A CodeWriter gets generated code, while any other writer gets only the keyword text.
        /// </summary>
        public void Emit(Emitter writer) {

            if (writer is CodeWriter) {
                EmitCode((CodeWriter) writer);
            } else {
                writer.v(this.GetKeyword());
            }
        }

        public String GetKeyword() {

            String builder = this.keyword;

            return builder;
        }

        private void EmitCode(CodeWriter writer) {

            // Sized as aliasMap.u() * 2 + 2: the keyword, scopeName, then a key and definition per
            // alias. For example, u() returning 3 gives 8 slots. PM must yield at most that many
            // keys, or writing past the end throws.
            object[] args = new object[aliasMap.u() * 2 + 2];
            int i = 0;

            args[i++] = this.keyword;
            args[i++] = scopeName;

            IBoxedValue keys = StringHelper.PM<String, AliasValue>(aliasMap);
            while (keys.HasNext()) {
                String key = (String) keys.Next();
                // The definition text is AliasValue.ToString().
                String def = aliasMap.R(key).ToString();

                args[i++] = key;
                args[i++] = def;
            }

            writer.g("MIRORELAliasKeyWord.Exec(");

            writer.h("MIRORELAliasKeyWord", new object[] { this.GetKeyword(), args }).g(", ").v().g(")")
                    .C();
        }
    }

    /// <summary>
    /// Writes an Atom feed. The header goes out on the first row, error or final response. Rows are
    /// serialized by FeedSerializer, and the buffer is flushed after each step. namespaces maps a
    /// prefix to its declaration text, so each xmlns attribute is written on the feed element only
    /// once and serializers can see what is declared.
    /// </summary>
    internal sealed class AtomFeedWriter2 : IThreadHandler, IStatementHandler {

        public bool enabled = true;
        private SqlTextBuilder buffer = new SqlTextBuilder();
        /// <summary>
        /// Guards WriteFeedHeader; it is set inside that method and again by its callers.
        /// </summary>
        private bool headerWritten = false;
        private EntityReader channelInfo = null;
        private AttributeWriter attributeWriter = new AttributeWriter();
        private ObjectDictionary namespaces = new ObjectDictionary();
        /// <summary>
        /// Preferred output stream; when it is null, Flush falls back to context.bso.
        /// </summary>
        public BlobReader responseStream = null;
        private OperationInfo operationInfo = null;

        /// <summary>
        /// The feed start tag stays open until "&gt;" is appended, so namespace attributes from the
        /// channel and the first row can be added in between. After the tag, the operation info and
        /// then the channel head or a fixed generator element are written.
        /// </summary>
        private void WriteFeedHeader(RequestContext context, EntityReader row) {

            headerWritten = true;
            buffer.IT("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            buffer.IT("<feed xmlns=\"http://www.w3.org/2005/Atom\" ");
            buffer.IT("");
            buffer.IT("xmlns:=\"http://purl.org/dc/elements/1.1/\" ");
            // Prefixes recorded here are skipped by the declaration loops below.
            this.namespaces.SetValue("mirorel", "xmlns:mirorel=\"http://www.melmetro.com/ns?MirorelOps/v2/\"");
            buffer.IT("xmlns:x=\"http://www.melmetro.com/ns?MirorelOps/v2/anonymous/\" ");
            this.namespaces.SetValue("x", "xmlns:x=\"http://www.melmetro.com/ns?MirorelOps/v2/anonymous/\"");
            this.namespaces.SetValue("dc", "xmlns:dc=\"http://purl.org/dc/elements/1.1/\"");

            // channelInfo is fetched only if unset; SetError or ResolveOperation may have set and
            // altered it already.
            if(context!=null &&channelInfo==null)
                channelInfo = context.C();

            if(channelInfo!=null){
            // The generator value is escaped through StringHelper2.e and set on the channel before
            // the channel is serialized below.
            channelInfo.Up("rss:generator", StringHelper2.e("MelmeTro - http://www.melmetro.com"));

            ObjectDictionary temp_ns = channelInfo.rT();

            IBoxedValue temp_l = StringHelper2.Ci(temp_ns);
            while (temp_l.HasNext()) {
                String key = (String) temp_l.Next();
                String value = (String) temp_ns.GetValue(key);
                // attributeWriter.w formats the declaration, and its a text is both recorded and
                // appended when the prefix is new.
                attributeWriter.w(key, value);

                if(this.namespaces.GetValue(key) == null){
                    this.namespaces.SetValue(key, attributeWriter.a);
                    buffer.IT(" " + attributeWriter.a);
                }
            }
            this.WriteNamespaces(channelInfo);
            }

            // Only the first row's prefixes reach the feed element; HandleRow never declares
            // prefixes for later rows.
            if (row != null) {
                this.WriteNamespaces(row);
            }
            buffer.IT(">");

            // operationInfo comes from ResolveOperation, which must run before the first header
            // for it to appear.
            if (operationInfo != null)
                buffer.IT(operationInfo.x());

            if (channelInfo != null) {
                // The channel head is serialized with bvr true and bvq false, using the shared
                // namespace map.
                FeedSerializer temp_head = new FeedSerializer(this.namespaces, true, channelInfo);
                temp_head.bvr = true;
                temp_head.bvq = false;
                buffer.IT(temp_head.m());
            } else {

                buffer.IT("<generator uri=\"http://www.melmetro.com\" version=\"v2\">");
                buffer.IT(StringHelper2.e("MelmeTro - http://www.melmetro.com"));
                buffer.IT("</generator>");

            }

        }

        /// <summary>
        /// Takes each name from entry.UV and declares the text before its first colon once,
        /// skipping "rss". The URI comes from rz, with a fixed fallback when rz returns null, and
        /// names without a colon make sure "x" is declared. Example: "geo:lat" with no URI adds
        /// xmlns:geo with the fallback, while "dc:title" adds nothing because dc is pre-recorded.
        /// </summary>
        private void WriteNamespaces(EntityReader entry) {
            ObjectList names = entry.UV(null, false);

            for (int i = 0; i < names.GetCount(); ++i) {
                String temp_ns = (String) names.GetItem(i);

                int temp_sep = -1;
                if ((temp_sep = temp_ns.IndexOf( ':')) != -1) {
                    String temp_uri_key = StringUtil.x(temp_ns, 0, temp_sep);

                    if (!temp_uri_key.Equals("rss") && this.namespaces.GetValue(temp_uri_key) == null) {

                        String temp_nsuri = entry.rz(temp_uri_key);
                        if(temp_nsuri!=null){
                        attributeWriter.w(temp_uri_key, temp_nsuri);
                        this.namespaces.SetValue(temp_uri_key, attributeWriter.a);
                        buffer.IT(" " + attributeWriter.a);
                        }else{
                            this.namespaces.SetValue(temp_uri_key, "xmlns:"+temp_uri_key+"=\"http://www.melmetro.com/ns?MirorelOps/v2/anonymous/\"");
                            buffer.IT(" xmlns:"+temp_uri_key+"=\"http://www.melmetro.com/ns?MirorelOps/v2/anonymous/\"");
                        }
                    }
                } else {

                    if (this.namespaces.GetValue("x") == null) {
                        this.namespaces.SetValue("x",
                                "xmlns:x=\"http://www.melmetro.com/ns?MirorelOps/v2/anonymous/\"");
                        buffer.IT( " xmlns:x=\"http://www.melmetro.com/ns?MirorelOps/v2/anonymous/\"");
                    }
                }
            }
        }

        /// <summary>
        /// The header takes its namespaces from the first row. Each row is then serialized with the
        /// shared map and flushed at once, so output goes out row by row.
        /// </summary>
        public void HandleRow(RequestContext context, EntityReader row) {

            if (!headerWritten) {
                this.WriteFeedHeader(context, row);
                headerWritten = true;
            }

            FeedSerializer temp_e = new FeedSerializer(this.namespaces, false, row);
            temp_e.bvr = true;
            buffer.IT(temp_e.m());

            Flush(context);
        }

        /// <summary>
        /// If no row arrived, a header is written first so the output is still one whole feed
        /// element.
        /// </summary>
        public void WriteResponse(RequestContext context) {
            if (!headerWritten) {
                this.WriteFeedHeader(context, null);
                headerWritten = true;
            }

            buffer.IT("</feed>\n");
            Flush(context);
        }

        /// <summary>
        /// Encodes the buffer with CryptoUtil.aq, writes it through rr and calls rE. The buffer is
        /// reset only after that succeeds. With neither stream present, the text is dropped and the
        /// buffer reset. Any exception is wrapped in a MirorelException.
        /// </summary>
        private void Flush(RequestContext context) {

            byte[] temp_bytes = null;

            try {

                BlobReader temp_w = responseStream;

                temp_bytes = CryptoUtil.aq(buffer.ToString());

                if (temp_w == null && context.bso != null) {
                    temp_w = context.bso;
                }

                if (temp_w != null) {
                    temp_w.rr(temp_bytes);
                    temp_w.rE();
                }
                buffer = new SqlTextBuilder();

            } catch (System.Exception e) {
                throw new MirorelException("mirorel:atom_repsonse",
                        "Unable to write an ATOM feed to the response stream."
                                + "The write failed because of the following error."
                                + ErrorFormatter.Q(e));
            }
        }

        /// <summary>
        /// Before any header exists, the channel title and description are replaced with the error,
        /// so the feed describes it. The ecode and emessage elements are escaped and flushed, and
        /// the feed is not closed here.
        /// </summary>
        public void SetError(RequestContext context, MirorelException error) {

            String message = "";
            message = message + error.Q();

            if (!headerWritten) {
                if(context!=null &&channelInfo==null)
                    channelInfo=context.C();

                if(channelInfo!=null){
                channelInfo.Us("rss:title", "Error code: "
                        + error.Q());
                channelInfo.Us("rss:description",
                        "Error : " + error.Q());
                }


                this.WriteFeedHeader(context, null);

                headerWritten = true;
            }

            buffer
                    .IT("<mirorel:ecode>"
                            + StringHelper2.e(error.m())
                            + "</mirorel:ecode>");
            buffer.IT("<mirorel:emessage>");
            buffer.IT( StringHelper2.e(message));
            buffer.IT( "</mirorel:emessage>");
            Flush(context);
        }

        public void ResolveOperation(RequestContext context) {

            if (channelInfo == null)
                channelInfo = context.C();

            // When context.bsi.e reports items, K() of the OperationResult from w() supplies the
            // info. Otherwise the channel's _opname value is looked up in context.bsi.n.
            if (context.bsi.e.i() > 0) {
                OperationResult temp_i = (OperationResult) context.bsi.e.w();

                if (temp_i != null)
                    operationInfo = temp_i.K();
            } else {
                String temp_opkey = channelInfo.UT("_opname", false);
                if (temp_opkey != null)
                    operationInfo = (OperationInfo) context.bsi.n.v(temp_opkey);
            }

        }
    }

    /// <summary>
    /// Parse error that keeps the script node and, when known, the file name and line number.
    /// </summary>
    internal class ScriptParseException : MirorelException {

        internal ScriptNode source;
        internal String fileName = "";
        internal int lineNumber = 0;

        private static String FormatLocation(ScriptNode node) {

            String location = "";
            if (node != null && node.cek != null && node.cek.cfm != null) {
                // The reported line is node.b minus cek.cfk; for example, b 42 and cfk 10 give
                // Line: 32. The message gets a location only when cek.cfm is present.
                location = "\n File: " + StringHelper2.R(node.cek.cfm)
                        + "\n Line: " + (node.b - node.cek.cfk);

            }
            return location;
        }

        internal ScriptParseException(String code, String message, ScriptNode node)
            : base(code, message, FormatLocation(node)) {

            // fileName and lineNumber are set whenever cek exists, even if cfm is null.
            if (node != null && node.cek != null) {
                fileName = StringHelper2.R(node.cek.cfm);
                lineNumber = node.b - node.cek.cfk;
            }

            source = node;

        }
    }

    internal sealed class BreakException : ScriptParseException {

        /// <summary>
        /// Fixed code and message, with the location of the node that raised it.
        /// </summary>
        public BreakException(ScriptNode lasted) : base("mirorel:break","mirorel:break can only be used within a loop or call.", lasted) {

        }
    }

    internal sealed class BreakStatement : IDocumentWriter {

        internal static KeywordDefinition BreakKeyword = new KeywordDefinition("break", "mirorel:break",
                "api:break", "arc:break", new String[] {});

        private ScriptNode node;

        private String keyword = null;

        public BreakStatement(ScriptNode statement) {

            node = statement;
            this.keyword = BreakKeyword.R(statement);

            // break accepts no attributes; any attribute is a parse error at construction, not at
            // run time.
            if (statement.cef != null && statement.cef.GetCount() != 0)
                throw new ScriptParseException(this.GetKeyword(), this.GetKeyword()
                        + " should not have any attributes.", node);
        }

        /// <summary>
        /// Always throws BreakException; the finally block still calls S(this) as control leaves.
        /// </summary>
        public void Execute(RequestContext context) {
            context.RQ(node.b);
            context.j(this);
            try {
                throw new BreakException(node);
            } finally {
                context.S(this);
            }
        }

        public String GetKeyword() {

            String builder = this.keyword;

            return builder;
        }

        public void Emit(Emitter writer) {

            if (writer is CodeWriter) {
                EmitCode((CodeWriter) writer);
            } else {
                writer.v(this.GetKeyword());
            }
        }

        /// <summary>
        /// When the node is present, x(node).P() is emitted before the generated throw.
        /// </summary>
        private void EmitCode(CodeWriter writer) {
            if (node != null) {
                writer.x(node).P();
            }

            writer.g("throw new MIRORELBreakException(null)").C();
        }

    }

    /// <summary>
    /// Replays a saved feed whose URL is keyPrefix + suffix. Item 0 fills the feed info reader, and
    /// every later item is pushed to the context as a row.
    /// </summary>
    internal sealed class CachedFeedCall : IRequestHandler {

        private String url;
        private String suffix = "";
        private String keyPrefix = "";

        public CachedFeedCall(String key) {
            this.keyPrefix = key;
        }

        /// <summary>
        /// Must be set before LoadCachedFeed, which joins it to keyPrefix on every call.
        /// </summary>
        public void SetSuffix(String seed) {
            suffix = seed;
        }

        public void LoadCachedFeed(RequestContext context, bool refresh) {

            url = this.keyPrefix + suffix;

            CacheReader temp_dsf = null;
            ObjectList temp_feed = null;

            String temp_file = "";
            int temp_mode = 0;

            // The memory marker is checked before the disk marker; any other URL throws.
            if (url.IndexOf("rsbcache://local/mem/") != -1) {

                temp_feed = (ObjectList) context.r.v(url);

            } else if (url.IndexOf("rsbcache://local/disk/") != -1) {
                // The file part is everything after the disk marker's length.
                temp_file = StringUtil.N(url,
                        "rsbcache://local/disk/".Length);

                temp_mode = CacheReader.W;

                // The CacheReader gets context.X.w() and the converted file, with its T and n
                // fields set before h(context) and m().
                temp_dsf = new CacheReader((String) context.X.w(), StringHelper2
                        .Cp(temp_file));
                temp_dsf.T = temp_mode;
                temp_dsf.n = CacheReader.bqx;
                temp_dsf.h(context);

                temp_feed = temp_dsf.m();

            } else {
                throw new MirorelException("mirorel:saved_feed", "The URL specified '" + url
                        + "', is not a valid MelmeTro saved feed URL.");
            }
            // A null list means the feed is not saved and throws, while an empty list returns
            // without doing anything.
            if (temp_feed != null) {

                if (temp_feed.GetCount() > 0) {

                    EntityReader temp_actFeedS = context.y();
                    EntityReader temp_actFeedR = context.P();

                    temp_actFeedS.Ub((EntityReader) temp_feed
                            .GetItemAt(0), true);

                    for (int i = 1; i < temp_feed.GetCount(); ++i) {

                        EntityReader temp_actFeed = (EntityReader) temp_feed
                                .GetItemAt(i);
                        // One reader is reused: rp("*") runs before each copy, then Rx sends it.
                        // Example: three items give one info copy and two rows.
                        temp_actFeedR.rp( "*");
                        temp_actFeedR.Ub(temp_actFeed, true);
                        context.Rx(temp_actFeedR);
                    }
                }
            } else {
                throw new MirorelException("mirorel:saved_feed", "The feed '" + url
                        + "' is not one of the saved feeds.");
            }

        }

        /// <summary>
        /// Always throws; cached calls have no operation info.
        /// </summary>
        public OperationInfo GetInfo(RequestContext context) {
            throw new MirorelException("info_not_available",
                    "Info is not available for cached calls.");
        }
    }
}
