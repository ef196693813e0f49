/*
 * Builds a Swagger 2.0 JSON description of an OData-style service from metadata items and writes
 * it to the response stream. OnFinish sets IsV4 and ODataVersion from the request, writes the
 * header fields (swagger, info, host, schemes, basePath, consumes, produces) to RootDocument, and
 * calls h() on Paths and Definitions. HandleChange is then called once per metadata item and sends
 * actions to WriteAction and tables or singletons to WriteEntitySet, which both add to the shared
 * Paths and Definitions writers. OnStart puts the text of both writers into RootDocument, adds the
 * error and security definitions, writes the bytes out and calls I() on all three writers.
 * ToCamelCase, ErrorStatusCode and the response wrappers read IsV4 and ODataVersion, so OnFinish
 * has to run before the HandleChange calls; OnStart reads the text those calls produced, so it has
 * to come after them.
 */
namespace SqlFunctions
{
    using System;

    internal class SwaggerGenerator : Mid, IEventListener
    {
        /// <summary>
        /// Writes the document header and the first definition. IsV4 and ODataVersion, set here,
        /// stay in force for every later HandleChange call and for OnStart.
        /// </summary>
        public virtual void OnFinish(RequestContext context)
        {
            // IsV4 is true when MelmeTroUtils.ContainsText finds "aws" in context.bol. It controls
            // the camel-casing of definition names, the "400" error key and the StringResponse
            // definition.
            this.IsV4 = MelmeTroUtils.ContainsText("aws", context.bol);
            // GetItem("") is looked up again on the next line; when it returns null, no
            // Content-Type attribute is set.
            if (context.GetItem("") != null)
            {
                context.GetItem("").SetAttr("Content-Type", "application/json;charset=utf-8");
            }
            // ODataVersion keeps its field default unless odata:defaultversion is present and
            // non-empty. A value that fails to parse falls back to FeedWriterBase.T, which is also
            // the field's default. The value later decides between the d/results response wrapper
            // and the value response wrapper.
            if (!Utilities.IsNullOrEmpty(context.PeekItem().TryGetAttr("odata:defaultversion", true)))
            {
                this.ODataVersion = Utilities.ParseDoubleOrDefaultWithCulture(context.PeekItem().TryGetAttr("odata:defaultversion", true), FeedWriterBase.T, Utilities.Culture);
            }
            // This is the default title. When the info query returns a non-empty info:title, that
            // text is put in front of it, so "Orders" gives "Orders Swagger API".
            string title = "Swagger API";
            try
            {
                OperationCall call = new OperationCall(context);
                // An exception from the query or the row lookup is swallowed by the empty catch
                // below and leaves the default title, so a failing info lookup does not stop the
                // document from being built.
                ResultRow[] rows = call.Query("mirorelGetInfo?name=api.rsc", null);
                if ((((rows != null) && (rows.Length > 0)) && !Utilities.IsNullOrEmpty(rows[0].uT("info:title"))))
                {
                    title = rows[0].uT("info:title") + " " + title;
                }
            }
            catch (Exception)
            {
            }
            // The info block is built in a separate writer and inserted as text through y with a
            // third argument of false, the same form this class uses for every JSON fragment it
            // builds ahead of time.
            this.RootDocument.h().y("swagger", "2.0");
            JsonWriter info = new JsonWriter();
            info.h();
            info.y("title", title);
            info.y("version", "1.0.0");
            info.r();
            this.RootDocument.y("info", info.ToString(), false);
            // host, schemes and basePath are written only when NullProviderFactory.Create returns
            // a model whose GetConfig result is non-null. Otherwise the document has none of the
            // three.
            IDocumentModel model = NullProviderFactory.Create();
            if (model != null)
            {
                IConfigReader config = model.GetConfig();
                if (config != null)
                {
                    this.RootDocument.y("host", config.a("host"));
                    // The scheme is https only when config.B("") equals "ON" under
                    // EqualsInvariant; any other value gives http.
                    this.RootDocument.e("schemes").L().W(Utilities.EqualsInvariant(config.B(""), "ON") ? "https" : "http").A();
                    string basePath = config.d();
                    // "$swagger" is searched for in a lowercased copy, so any casing matches, and
                    // the last occurrence is used. Because of the > 0 test, a match at position 0
                    // leaves the path as it is.
                    int index = Utilities.ToLowerInvariantCulture(basePath).LastIndexOf("$swagger");
                    if (index > 0)
                    {
                        basePath = StringSlicer.g(basePath, 0, index);
                    }
                    // The loop repeats while the path ends in "/", and each pass hands the path to
                    // StringSlicer.g with Length - 1. If the result is empty, basePath is left out
                    // below.
                    while (basePath.EndsWith("/"))
                    {
                        basePath = StringSlicer.g(basePath, 0, basePath.Length - 1);
                    }
                    if (!Utilities.IsNullOrEmpty(basePath))
                    {
                        this.RootDocument.y("basePath", basePath);
                    }
                }
            }
            // These document-level media types are application/json. The $count and $value
            // operations give their own produces list of text/plain.
            this.RootDocument.e("consumes").L().W("application/json").A();
            this.RootDocument.e("produces").L().W("application/json").A();
            // Paths and Definitions get h() here and r() in OnStart. Every HandleChange call made
            // between those two points adds to these same writers.
            this.Paths.h();
            this.Definitions.h();
            // StringResponse is defined only when IsV4 is true. This matches WriteResponseSchema,
            // which references it only under the same condition.
            this.WriteStringResponseDefinition(this.Definitions);
        }

        /// <summary>
        /// Routes one metadata item by its odata:type attribute. "action" goes to WriteAction, and
        /// "singleton" and "table" go to WriteEntitySet with isSingleton set to true or false. Any
        /// other value, including null, adds nothing.
        /// </summary>
        public void HandleChange(RequestContext context, MirorelItem item)
        {
            string type = item.GetAttribute("odata:type");
            if (Utilities.EqualsInvariant("action", type))
            {
                this.WriteAction(item);
            }
            else if (Utilities.EqualsInvariant("singleton", type))
            {
                this.WriteEntitySet(item, true);
            }
            else if (Utilities.EqualsInvariant("table", type))
            {
                this.WriteEntitySet(item, false);
            }
        }

        /// <summary>
        /// Finishes the document from the Paths and Definitions built so far and writes it out. A
        /// HandleChange call that arrives after this point is not part of the written output.
        /// </summary>
        public virtual void OnStart(RequestContext context)
        {
            this.Paths.r();
            this.RootDocument.y("paths", this.Paths.ToString(), false);
            // EvdeFenError has an error property whose schema is EvdeFenInError, which holds
            // string code and message properties. ErrorResponse points at EvdeFenError, so every
            // error response written earlier resolves to these two definitions.
            this.Definitions.e("EvdeFenError").h().y("type", "object").e("properties").h().e("error").h().y("$ref", DefinitionsPrefix + "EvdeFenInError").r().r().r();
            this.Definitions.e("EvdeFenInError").h().y("type", "object").e("properties").h().e("code").h().y("type", "string").r().e("message").h().y("type", "string").r().r().r();
            this.Definitions.r();
            this.RootDocument.y("definitions", this.Definitions.ToString(), false);
            // The three scheme names declared here have to match the names WriteSecurity lists in
            // each operation. Renaming only one side leaves the operations referring to schemes
            // that are not declared.
            this.RootDocument.e("securityDefinitions").h();
            this.RootDocument.e("basic").h().y("type", "basic").r();
            // A token can be sent in a header named by AuthSettingNames.EvdefenAuthTokenHeader, or
            // in a query parameter named "@" followed by AuthSettingNames.AuthTokenParam.
            this.RootDocument.e("authtoken_header").h().y("type", "apiKey").y("in", "header").y("name", AuthSettingNames.EvdefenAuthTokenHeader).r();
            this.RootDocument.e("authtoken_query").h().y("type", "apiKey").y("in", "query").y("name", "@" + AuthSettingNames.AuthTokenParam).r();
            this.RootDocument.r().r();
            // The text goes through Utf8Encoder.xt and is then written. If the write fails, the
            // DetailedException from WriteResponse propagates and the three I() calls below do not
            // run.
            this.WriteResponse(context, Utf8Encoder.xt(this.RootDocument.ToString()));
            this.Paths.I();
            this.Definitions.I();
            this.RootDocument.I();
        }

        public void OnData(RequestContext context, DetailedException error)
        {
            // q() is called on the model's buffer only when NullProviderFactory.Create returns a
            // model.
            IDocumentModel model = NullProviderFactory.Create();
            if (model != null)
            {
                model.GetBuffer().q();
            }
        }

        /// <summary>
        /// Writes one POST operation at "/" + odata:action. Parameters are positional: the i-th
        /// odata:pname matches the i-th odata:prequired, odata:pdescription, odata:pmode and
        /// odata:pdefault values read through GetAnnotationValue. A shorter annotation list reads
        /// as null for the missing index.
        /// </summary>
        protected internal virtual void WriteAction(MirorelItem action)
        {
            ObjectList paramNames = action.FindValues("odata:pname", false);
            string actionName = action.GetAttribute("odata:action");
            JsonWriter operation = new JsonWriter();
            operation.h().e("post").h();
            operation.y("summary", action.GetAttribute("odata:description"));
            operation.y("description", action.GetAttribute("odata:description"));
            operation.e("tags").L().W(actionName).A();
            JsonWriter inputProperties = null;
            JsonWriter requiredNames = null;
            JsonWriter outputProperties = null;
            // A parameter with mode "input" goes into the input schema and one with mode "output"
            // into the output schema. Any other mode, including null, drops the parameter. Every
            // parameter is typed as string.
            if (((paramNames != null) && (paramNames.GetCount() > 0)))
            {
                for (int i = 0; i < paramNames.GetCount(); i++)
                {
                    string name = (string)paramNames.GetItem(i);
                    // odata:prequired is parsed by ParseBoolStrict with false as the default, so a
                    // parameter without this annotation is optional.
                    bool required = Utilities.ParseBoolStrict(GetAnnotationValue(action, "odata:prequired", i), false);
                    string description = GetAnnotationValue(action, "odata:pdescription", i);
                    string mode = GetAnnotationValue(action, "odata:pmode", i);
                    string defaultValue = GetAnnotationValue(action, "odata:pdefault", i);
                    if (Utilities.EqualsInvariant(mode, "input"))
                    {
                        // The writers are created only on first use. A null writer after the loop
                        // therefore means there were no parameters of that kind, and the
                        // definition for that kind is skipped.
                        if (inputProperties == null)
                        {
                            inputProperties = new JsonWriter();
                        }
                        inputProperties.e(name).h().y("type", "string").y("description", description);
                        if (required)
                        {
                            if (requiredNames == null)
                            {
                                requiredNames = new JsonWriter();
                            }
                            requiredNames.W(name);
                        }
                        // A default value is written only when it is non-empty.
                        if (!Utilities.IsNullOrEmpty(defaultValue))
                        {
                            inputProperties.y("default", defaultValue);
                        }
                        inputProperties.r();
                    }
                    else if (Utilities.EqualsInvariant(mode, "output"))
                    {
                        if (outputProperties == null)
                        {
                            outputProperties = new JsonWriter();
                        }
                        outputProperties.e(name).h().y("type", "string").y("description", description).r();
                    }
                }
            }
            // With at least one input parameter, the body parameter is named after the action and
            // refers to ToCamelCase(action + "_input"). For action "get_order" that is
            // "getOrderInput" when IsV4 is true and "get_order_input" otherwise.
            if (inputProperties != null)
            {
                operation.e("parameters").L().h().y("name", actionName).y("in", "body");
                if (requiredNames != null)
                {
                    // The whole body is marked required as soon as any single input parameter is
                    // required.
                    operation.y("required", "true", false);
                }
                operation.e("schema").h().y("$ref", DefinitionsPrefix + this.ToCamelCase(actionName + "_input")).r().r().A();
                this.Definitions.e(this.ToCamelCase(actionName + "_input")).h();
                this.Definitions.y("type", "object");
                this.Definitions.e("properties").h().U(inputProperties.ToString()).r();
                if (requiredNames != null)
                {
                    this.Definitions.e("required").L().U(requiredNames.ToString()).A();
                }
                this.Definitions.r();
            }
            operation.e("responses").h().e("200").h();
            operation.y("description", "The action result");
            // Output parameters form a definition of type array whose items are objects with those
            // properties, so the result is described as a list of rows. Without outputs, the 200
            // response has only a description.
            if (outputProperties != null)
            {
                operation.e("schema").h().y("$ref", DefinitionsPrefix + this.ToCamelCase(actionName + "_output")).r();
                this.Definitions.e(this.ToCamelCase(actionName + "_output")).h();
                this.Definitions.y("type", "array");
                this.Definitions.e("items").h().y("type", "object").e("properties").h();
                this.Definitions.U(outputProperties.ToString()).r().r().r();
            }
            // Besides 200, each action gets an error response under the key from
            // ErrorStatusCode(), using the shared ErrorResponse fragment.
            operation.r().y(this.ErrorStatusCode(), ErrorResponse, false).r();
            WriteSecurity(operation);
            operation.r().r();
            // A second action with the same name writes the same path key again.
            this.Paths.y("/" + actionName, operation.ToString(), false);
        }

        /// <summary>
        /// Adds a definition and paths for a table or a singleton. Column data is positional, as in
        /// WriteAction: the i-th odata:cname matches the i-th odata:iskey, odata:isnullable,
        /// odata:cdatatype, odata:csize and odata:cdescription values.
        /// </summary>
        protected internal virtual void WriteEntitySet(MirorelItem entity, bool isSingleton)
        {
            ObjectList columns = entity.FindValues("odata:cname", false);
            string tableName = entity.GetAttribute("odata:table");
            // odata:methods is a comma-separated list such as "get,post,put". Each entry is
            // compared below with lowercase method names through EqualsInvariant.
            string[] methods = Utilities.SplitStringTrimmed(entity.GetAttribute("odata:methods"), true, ",", true);
            // Nothing at all is written unless there is at least one method, at least one column,
            // and odata:table is non-null.
            if ((((methods != null) && ((columns != null) && (columns.GetCount() > 0))) && ((methods.Length > 0) && (tableName != null))))
            {
                // keyNames and keyTypes are filled together in column order, so index i of each
                // list describes the same key column.
                TypedList<string> keyNames = new TypedList<string>();
                TypedList<string> keyTypes = new TypedList<string>();
                JsonWriter schema = new JsonWriter();
                JsonWriter requiredColumns = null;
                schema.h().y("type", "object");
                schema.e("properties").h();
                // typeInfo is reused for every MapSwaggerType call. Slot 0 holds the type and slot
                // 1 holds the format or null.
                string[] typeInfo = new string[2];
                for (int i = 0; i < columns.GetCount(); i++)
                {
                    // Column names pass through MelmeTroUtils.StripPrefix before being used as
                    // property and key names.
                    string columnName = MelmeTroUtils.StripPrefix((string)columns.GetItem(i));
                    bool isKey = Utilities.ParseBoolStrict(GetAnnotationValue(entity, "odata:iskey", i), false);
                    // Nullable defaults to true and key defaults to false, so a column without
                    // annotations is neither required nor a key.
                    bool isNullable = Utilities.ParseBoolStrict(GetAnnotationValue(entity, "odata:isnullable", i), true);
                    string dataType = GetAnnotationValue(entity, "odata:cdatatype", i);
                    // Size defaults to -1, which writes no maxLength. A size of 0 still writes
                    // maxLength 0.
                    int size = Utilities.ParseIntOrDefault(GetAnnotationValue(entity, "odata:csize", i), -1);
                    string description = GetAnnotationValue(entity, "odata:cdescription", i);
                    schema.e(columnName).h();
                    schema.y("description", description);
                    MapSwaggerType(dataType, typeInfo);
                    schema.y("type", typeInfo[0]);
                    if (typeInfo[1] != null)
                    {
                        schema.y("format", typeInfo[1]);
                    }
                    if (size > -1)
                    {
                        schema.y("maxLength", Utilities.IntToString(size), false);
                    }
                    // A column is required when it is non-nullable or a key. For example, a key
                    // column marked nullable is still required.
                    if (!isNullable || isKey)
                    {
                        if (requiredColumns == null)
                        {
                            requiredColumns = new JsonWriter();
                            requiredColumns.L();
                        }
                        requiredColumns.W(columnName);
                    }
                    schema.r();
                    if (isKey)
                    {
                        keyNames.Add(columnName);
                        keyTypes.Add(dataType);
                    }
                }
                schema.r();
                if (requiredColumns != null)
                {
                    requiredColumns.A();
                    schema.e("required").U(requiredColumns.ToString());
                }
                schema.r();
                // The entity definition is named ToCamelCase(tableName), the same name that every
                // $ref below uses.
                this.Definitions.y(this.ToCamelCase(tableName), schema.ToString(), false);
                JsonWriter pathItem = new JsonWriter();
                pathItem.h();
                // On the path "/" + tableName, get and post are written for both kinds of entity.
                // delete and put are written here only for singletons; tables get them only on the
                // keyed path further down.
                for (int i = 0; i < methods.Length; i++)
                {
                    if (Utilities.EqualsInvariant(methods[i], "get"))
                    {
                        pathItem.e("get").h();
                        pathItem.y("summary", "Return " + tableName);
                        pathItem.y("description", "Returns records from the " + tableName + " entity that match the specified query parameters.  All records will be returned when no parameters are specified.");
                        pathItem.e("tags").L().W(tableName).A();
                        pathItem.y("operationId", "getAll" + tableName);
                        pathItem.e("parameters").L();
                        pathItem.h().y("name", "$select").y("in", "query").y("type", "string").y("description", "A comma-separated list of properties to include in the results. When this field is left empty, all properties will be returned.").r();
                        pathItem.h().y("name", "$orderby").y("in", "query").y("type", "string").y("description", "Order the results by this property in ascending or descending order.  Example for ascending: 'Name ASC' Example for descending: 'Name DESC'").r();
                        pathItem.h().y("name", "$top").y("in", "query").y("type", "integer").y("description", "The number of results to return.").r();
                        pathItem.h().y("name", "$skip").y("in", "query").y("type", "integer").y("description", "This is the offset of results to skip when returning results.").r();
                        pathItem.h().y("name", "$count").y("in", "query").y("type", "boolean").y("description", "When set, the results will return a count of results and not the actual results.").r();
                        pathItem.h().y("name", "$filter").y("in", "query").y("type", "string").y("description", "Use this to filter the results by specific property values. For example, you can use the following filter to retrieve records with the name 'John': $filter=Name eq 'John'").r();
                        pathItem.A();
                        pathItem.e("responses").h().e("200").h().y("description", tableName + " response").e("schema").h().y("type", "object").e("properties").h();
                        // At or below FeedWriterBase.h the list is placed under d.results; above
                        // it, the list is placed under value. The second, identical test adds the
                        // matching r() calls for the d branch, so the two conditions must always
                        // change together.
                        if (this.ODataVersion <= FeedWriterBase.h)
                        {
                            pathItem.e("d").h().y("type", "object").e("properties").h().e("results");
                        }
                        else
                        {
                            pathItem.e("value");
                        }
                        pathItem.h().y("type", "array").e("items").h().y("$ref", DefinitionsPrefix + this.ToCamelCase(tableName)).r().r();
                        if (this.ODataVersion <= FeedWriterBase.h)
                        {
                            pathItem.r().r();
                        }
                        pathItem.r().r().r().y(this.ErrorStatusCode(), ErrorResponse, false).r();
                        WriteSecurity(pathItem);
                        pathItem.r();
                    }
                    else if (Utilities.EqualsInvariant(methods[i], "post"))
                    {
                        pathItem.e("post").h();
                        pathItem.y("summary", "Create " + tableName);
                        pathItem.y("description", "Creates a new " + tableName + " object with the specified parameters.");
                        pathItem.e("tags").L().W(tableName).A();
                        pathItem.y("operationId", "create" + tableName);
                        // The POST body is a required parameter named after the table that refers
                        // to the entity definition. Success is reported as 201.
                        pathItem.e("parameters").L().h().y("name", tableName).y("in", "body").y("required", "true", false).y("description", "The " + tableName + " entity to post").e("schema").h().y("$ref", DefinitionsPrefix + this.ToCamelCase(tableName)).r().r().A();
                        pathItem.e("responses").h().e("201").h().y("description", tableName + " created").e("schema").h();
                        // The same version rule applies here: the created entity is wrapped in a d
                        // property at or below FeedWriterBase.h and referenced directly above it.
                        if (this.ODataVersion <= FeedWriterBase.h)
                        {
                            pathItem.y("type", "object").e("properties").h().e("d").h();
                        }
                        pathItem.y("$ref", DefinitionsPrefix + this.ToCamelCase(tableName));
                        if (this.ODataVersion <= FeedWriterBase.h)
                        {
                            pathItem.r().r();
                        }
                        pathItem.r().r().y(this.ErrorStatusCode(), ErrorResponse, false).r();
                        WriteSecurity(pathItem);
                        pathItem.r();
                    }
                    else if (isSingleton && Utilities.EqualsInvariant(methods[i], "delete"))
                    {
                        pathItem.e("delete").h();
                        pathItem.y("summary", "Delete " + tableName);
                        pathItem.y("description", "Deletes the specified " + tableName + " object.");
                        pathItem.e("tags").L().W(tableName).A();
                        pathItem.y("operationId", "delete" + tableName);
                        // A singleton's delete and put take no key parameter, and delete writes an
                        // empty parameters list.
                        pathItem.e("parameters").L().A();
                        pathItem.e("responses").h().e("204").h().y("description", tableName + " deleted").r();
                        pathItem.y(this.ErrorStatusCode(), ErrorResponse, false).r();
                        WriteSecurity(pathItem);
                        pathItem.r();
                    }
                    else if (isSingleton && Utilities.EqualsInvariant(methods[i], "put"))
                    {
                        pathItem.e("put").h();
                        pathItem.y("summary", "Update " + tableName);
                        pathItem.y("description", "Updates the specified " + tableName + " object.");
                        pathItem.e("tags").L().W(tableName).A();
                        pathItem.y("operationId", "update" + tableName);
                        pathItem.e("parameters").L().h().y("name", tableName).y("in", "body").y("required", "true", false).y("description", "The " + tableName + " entity to update.").e("schema").h().y("$ref", DefinitionsPrefix + this.ToCamelCase(tableName)).r().r().A();
                        pathItem.e("responses").h().e("204").h().y("description", tableName + " updated").r();
                        pathItem.y(this.ErrorStatusCode(), ErrorResponse, false).r();
                        WriteSecurity(pathItem);
                        pathItem.r();
                    }
                }
                pathItem.r();
                this.Paths.y("/" + tableName, pathItem.ToString(), false);
                // Each "get" entry in methods writes the path "/" + tableName + "/$count" with
                // only a $filter parameter, reusing pathItem after I(). A repeated "get" entry
                // writes this path again.
                for (int i = 0; i < methods.Length; i++)
                {
                    if (Utilities.EqualsInvariant(methods[i], "get"))
                    {
                        pathItem.I().h().e("get").h();
                        pathItem.y("summary", "Return count of " + tableName);
                        pathItem.y("description", "Returns count of records from the " + tableName + " entity that match the specified query parameters.  All count will be returned when no parameters are specified.");
                        pathItem.e("tags").L().W(tableName).A();
                        pathItem.y("operationId", "get" + tableName + "Count");
                        pathItem.e("parameters").L();
                        pathItem.h().y("name", "$filter").y("in", "query").y("type", "string").y("description", "Use this to filter the results by specific property values. For example, you can use the following filter to retrieve records with the name 'John': $filter=Name eq 'John'").r();
                        pathItem.A();
                        pathItem.e("produces").L().W("text/plain; charset=utf-8").A();
                        pathItem.e("responses").h().e("200").h().y("description", "The count").e("schema").h();
                        // When IsV4 is true, the schema refers to StringResponse, which was
                        // defined in OnFinish; otherwise it is an inline string. Both forms then
                        // get format int32.
                        this.WriteResponseSchema(pathItem, DefinitionsPrefix);
                        pathItem.y("format", "int32").r().r();
                        pathItem.y(this.ErrorStatusCode(), ErrorResponse, false).r();
                        WriteSecurity(pathItem);
                        pathItem.r().r();
                        this.Paths.y("/" + tableName + "/$count", pathItem.ToString(), false);
                    }
                }
                // Keyed paths are written only for tables that have at least one key column, never
                // for singletons.
                if ((!isSingleton && (keyNames.GetCount() > 0)))
                {
                    // For one key, the loop builds "/Orders('{Id}',". With several keys, each
                    // value is prefixed by its name and "=", giving
                    // "/Orders(Id='{Id}',Line='{Line}',". The string then goes through
                    // StringSlicer.g with Length - 1 before ")" is appended.
                    string keyPath = "/" + tableName + "(";
                    JsonWriter keyParams = new JsonWriter();
                    for (int i = 0; i < keyNames.GetCount(); i++)
                    {
                        string keyName = keyNames.GetElement(i);
                        // Each key becomes a required path parameter, typed through MapSwaggerType
                        // from its odata:cdatatype. keyParams is inserted into the parameter lists
                        // of the keyed get, delete and put operations below.
                        keyParams.h().y("name", keyName).y("in", "path").y("description", "The key " + keyName).y("required", "true", false);
                        MapSwaggerType(keyTypes.GetElement(i), typeInfo);
                        keyParams.y("type", typeInfo[0]);
                        if (typeInfo[1] != null)
                        {
                            keyParams.y("format", typeInfo[1]);
                        }
                        keyParams.r();
                        if (keyNames.GetCount() > 1)
                        {
                            keyPath = keyPath + keyName + "=";
                        }
                        keyPath = keyPath + "'{" + keyName + "}',";
                    }
                    keyPath = StringSlicer.g(keyPath, 0, keyPath.Length - 1) + ")";
                    pathItem.I().h();
                    for (int i = 0; i < methods.Length; i++)
                    {
                        if (Utilities.EqualsInvariant(methods[i], "get"))
                        {
                            pathItem.e("get").h();
                            pathItem.y("summary", "Return a single " + tableName);
                            pathItem.y("description", "Returns a single " + tableName + " object using the specified key.");
                            pathItem.e("tags").L().W(tableName).A();
                            pathItem.y("operationId", "get" + tableName);
                            pathItem.e("parameters").L();
                            pathItem.U(keyParams.ToString());
                            pathItem.h().y("name", "$select").y("in", "query").y("type", "string").y("description", "Select structural property").r();
                            pathItem.A();
                            pathItem.e("responses").h().e("200").h().y("description", tableName + " response").e("schema").h();
                            if (this.ODataVersion <= FeedWriterBase.h)
                            {
                                pathItem.y("type", "object").e("properties").h().e("d").h();
                            }
                            pathItem.y("$ref", DefinitionsPrefix + this.ToCamelCase(tableName));
                            if (this.ODataVersion <= FeedWriterBase.h)
                            {
                                pathItem.r().r();
                            }
                            pathItem.r().r().y(this.ErrorStatusCode(), ErrorResponse, false).r();
                            WriteSecurity(pathItem);
                            pathItem.r();
                        }
                        else if (Utilities.EqualsInvariant(methods[i], "delete"))
                        {
                            pathItem.e("delete").h();
                            pathItem.y("summary", "Delete " + tableName);
                            pathItem.y("description", "Deletes the specified " + tableName + " object.");
                            pathItem.e("tags").L().W(tableName).A();
                            pathItem.y("operationId", "delete" + tableName);
                            pathItem.e("parameters").L();
                            pathItem.U(keyParams.ToString());
                            pathItem.A();
                            pathItem.e("responses").h().e("204").h().y("description", tableName + " deleted").r();
                            pathItem.y(this.ErrorStatusCode(), ErrorResponse, false).r();
                            WriteSecurity(pathItem);
                            pathItem.r();
                        }
                        else if (Utilities.EqualsInvariant(methods[i], "put"))
                        {
                            pathItem.e("put").h();
                            pathItem.y("summary", "Update " + tableName);
                            pathItem.y("description", "Updates the specified " + tableName + " object.");
                            pathItem.e("tags").L().W(tableName).A();
                            pathItem.y("operationId", "update" + tableName);
                            pathItem.e("parameters").L();
                            pathItem.U(keyParams.ToString());
                            pathItem.h().y("name", tableName).y("in", "body").y("required", "true", false).y("description", "The " + tableName + " entity to update.").e("schema").h().y("$ref", DefinitionsPrefix + this.ToCamelCase(tableName)).r().r().A();
                            // The keyed put documents two responses: a 200 that returns the
                            // entity, using the same d wrapper rule, and a 204.
                            pathItem.e("responses").h().e("200").h().y("description", "EntitySet " + tableName).e("schema").h();
                            if (this.ODataVersion <= FeedWriterBase.h)
                            {
                                pathItem.y("type", "object").e("properties").h().e("d").h();
                            }
                            pathItem.y("$ref", DefinitionsPrefix + this.ToCamelCase(tableName));
                            if (this.ODataVersion <= FeedWriterBase.h)
                            {
                                pathItem.r().r();
                            }
                            pathItem.r().r().e("204").h().y("description", tableName + " updated").r();
                            pathItem.y(this.ErrorStatusCode(), ErrorResponse, false).r();
                            WriteSecurity(pathItem);
                            pathItem.r();
                        }
                    }
                    pathItem.r();
                    this.Paths.y(keyPath, pathItem.ToString(), false);
                    // Each "get" entry also writes keyPath + "/{propertyName}/$value", which
                    // returns a single property as text/plain with a string schema.
                    for (int i = 0; i < methods.Length; i++)
                    {
                        if (Utilities.EqualsInvariant(methods[i], "get"))
                        {
                            pathItem.I().h().e("get").h();
                            pathItem.y("summary", "Return specified property value of specified " + tableName);
                            pathItem.y("description", "Returns property value of " + tableName + " object using the specified key and property name.");
                            pathItem.e("tags").L().W(tableName).A();
                            pathItem.y("operationId", "get" + tableName + "Property");
                            pathItem.e("parameters").L();
                            pathItem.U(keyParams.ToString());
                            pathItem.h().y("name", "propertyName").y("in", "path").y("type", "string").y("description", "The property name").y("required", "true", false).r();
                            pathItem.A();
                            pathItem.e("produces").L().W("text/plain; charset=utf-8").A();
                            pathItem.e("responses").h().e("200").h().y("description", "The property value").e("schema").h().y("type", "string").r().r();
                            pathItem.y(this.ErrorStatusCode(), ErrorResponse, false).r();
                            WriteSecurity(pathItem);
                            pathItem.r().r();
                            this.Paths.y(keyPath + "/{propertyName}/$value", pathItem.ToString(), false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the bytes to the stream taken from context.a and flushes it. Null or empty data
        /// skips the write but still flushes, and a null stream does nothing. Any exception is
        /// rethrown as a DetailedException with code mirorel:swagger_definition, with the formatted
        /// original error in the message.
        /// </summary>
        protected internal void WriteResponse(RequestContext context, byte[] data)
        {
            try
            {
                StreamWrapper stream = context.a;
                if (stream != null)
                {
                    if ((data != null) && (data.Length > 0))
                    {
                        stream.Write(data);
                    }
                    stream.Flush();
                }
            }
            catch (Exception exception)
            {
                throw new DetailedException("mirorel:swagger_definition", "Unable to write an Swagger definition to the response stream. The write failed because of the following error. " + ExceptionFormatter.L(exception));
            }
        }

        /// <summary>
        /// Changes a name only when IsV4 is true and the name contains '_'. Each '_' followed by a
        /// character other than '_' is dropped and that character upper-cased, so "order_items"
        /// gives "orderItems". A '_' followed by another '_', or a trailing '_', is dropped with
        /// nothing upper-cased, so "a__b" gives "aB" and "x_" gives "x". Definition names and their
        /// $ref targets both go through this method, so they stay in agreement.
        /// </summary>
        protected internal string ToCamelCase(string name)
        {
            if ((this.IsV4 && !Utilities.IsNullOrEmpty(name)) && (name.IndexOf('_') > -1))
            {
                TextBuilder builder = new TextBuilder();
                for (int i = 0; i < name.Length; i++)
                {
                    char ch = name[i];
                    if (ch == '_')
                    {
                        if ((i < (name.Length - 1)) && (name[i + 1] != '_'))
                        {
                            builder.uS(char.ToUpper(name[i + 1]));
                            // Skips the character that was just upper-cased so that it is not
                            // appended a second time.
                            i++;
                        }
                    }
                    else
                    {
                        builder.uS(ch);
                    }
                }
                return builder.ToString();
            }
            return name;
        }

        /// <summary>
        /// Returns "400" when IsV4 is true and the Swagger catch-all key "default" otherwise. Every
        /// operation writes its ErrorResponse under this key.
        /// </summary>
        protected internal string ErrorStatusCode()
        {
            string code = this.IsV4 ? "400" : "default";
            return code;
        }

        /// <summary>
        /// prefix is expected to be DefinitionsPrefix, so that "StringResponse" resolves to the
        /// definition written by WriteStringResponseDefinition.
        /// </summary>
        protected internal void WriteResponseSchema(JsonWriter writer, string prefix)
        {
            if (this.IsV4)
            {
                writer.y("$ref", prefix + "StringResponse");
            }
            else
            {
                writer.y("type", "string");
            }
        }

        protected internal void WriteStringResponseDefinition(JsonWriter writer)
        {
            if (this.IsV4)
            {
                writer.e("StringResponse").h().y("type", "string").r();
            }
        }

        /// <summary>
        /// Writes one security entry for each of basic, authtoken_header and authtoken_query, the
        /// names declared in OnStart. In Swagger 2.0, separate entries in this array are
        /// alternatives, so any one of the schemes satisfies the operation.
        /// </summary>
        protected internal static void WriteSecurity(JsonWriter writer)
        {
            writer.e("security").L();
            writer.h().e("basic").L().A().r();
            writer.h().e("authtoken_header").L().A().r();
            writer.h().e("authtoken_query").L().A().r();
            writer.A();
        }

        /// <summary>
        /// Returns the value at position index of the annotation list called name, as text. It
        /// returns null when item is null, name is empty, index is negative or past the end of the
        /// list, the value itself is null, or any exception is thrown while looking it up.
        /// </summary>
        protected internal static string GetAnnotationValue(MirorelItem item, string name, int index)
        {
            try
            {
                if (((!(item == null) && !Utilities.IsNullOrEmpty(name)) && (index >= 0)))
                {
                    ObjectList values = item.FindValues(name, false);
                    if ((values != null) && (index < values.GetCount()))
                    {
                        object value = values.GetAt(index);
                        if (value != null)
                        {
                            return value.ToString();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Maps a column type name to a Swagger type and format, written into result[0] and
        /// result[1], so result needs at least two slots. "int" gives integer/int32, "long" gives
        /// integer/int64, "double" gives number/double, "decimal" gives number with no format, and
        /// "date" and "datetime" give string with format date or date-time. Unknown or null names
        /// give string with a null format.
        /// </summary>
        protected internal static void MapSwaggerType(string dataType, string[] result)
        {
            string type = "string";
            string format = null;
            if (Utilities.EqualsInvariant(dataType, "int"))
            {
                type = "integer";
                format = "int32";
            }
            else if (Utilities.EqualsInvariant(dataType, "long"))
            {
                type = "integer";
                format = "int64";
            }
            else if (Utilities.EqualsInvariant(dataType, "double"))
            {
                type = "number";
                format = "double";
            }
            else if (Utilities.EqualsInvariant(dataType, "boolean") || Utilities.EqualsInvariant(dataType, "bool"))
            {
                type = "boolean";
            }
            else if (Utilities.EqualsInvariant(dataType, "decimal"))
            {
                type = "number";
            }
            else if (Utilities.EqualsInvariant(dataType, "date"))
            {
                format = "date";
            }
            else if (Utilities.EqualsInvariant(dataType, "datetime"))
            {
                format = "date-time";
            }
            result[0] = type;
            result[1] = format;
        }

        /// <summary>
        /// Prefix for every local $ref. It must be declared before ErrorResponse, because C# runs
        /// static initializers in textual order; otherwise ErrorResponse would be built while this
        /// field is still null.
        /// </summary>
        private static string DefinitionsPrefix = "#/definitions/";

        /// <summary>
        /// Starts at FeedWriterBase.T and is replaced in OnFinish when odata:defaultversion is
        /// present and non-empty. WriteEntitySet compares it with FeedWriterBase.h to choose the
        /// response wrappers.
        /// </summary>
        protected internal double ODataVersion = FeedWriterBase.T;
        /// <summary>
        /// Receives the header in OnFinish and, in OnStart, the text of Paths and Definitions
        /// followed by the security definitions.
        /// </summary>
        protected internal JsonWriter RootDocument = new JsonWriter();
        /// <summary>
        /// A fixed error response fragment that refers to EvdeFenError, which OnStart adds to
        /// Definitions. It is inserted as text under ErrorStatusCode() in every operation.
        /// </summary>
        private static string ErrorResponse = ("{\"description\":\"Unexpected error\",\"schema\":{\"$ref\":\"" + DefinitionsPrefix + "EvdeFenError\"}}");
        /// <summary>
        /// Collects one entry per path key from WriteAction and WriteEntitySet between OnFinish and
        /// OnStart.
        /// </summary>
        protected internal JsonWriter Paths = new JsonWriter();
        protected internal JsonWriter Definitions = new JsonWriter();
        /// <summary>
        /// Stays false until OnFinish runs. It drives ToCamelCase, ErrorStatusCode,
        /// WriteResponseSchema and WriteStringResponseDefinition, and those last two must agree on
        /// it.
        /// </summary>
        protected internal bool IsV4 = false;
    }
}
