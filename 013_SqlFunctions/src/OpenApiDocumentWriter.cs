/*
 * Produces an OpenAPI 3.0.1 JSON document describing a service's entity sets and actions, and
 * writes it to the response under a JSON content type. OnFinish runs first: it fills in the
 * openapi version, the info block and the servers entry on RootDocument, and starts the shared
 * Paths and Definitions writers. WriteEntitySet and WriteAction are then called per item, each
 * adding path entries to Paths and schemas to Definitions. OnStart finishes the document with
 * error schemas, components and security schemes, then sends the bytes. Because all three writers
 * are shared, the calls must come in this order.
 */
using System;
namespace SqlFunctions{
internal sealed class OpenApiDocumentWriter : SwaggerGenerator
{
public override void OnFinish(RequestContext context)
{
// IsV4 is true only when "aws" appears in context.bol.
IsV4=MelmeTroUtils.ContainsText("aws", context.bol);
// The Content-Type is set only when the context has an item under the empty name.
bool skip=context.GetItem("")==null;
if(!skip)context.GetItem("").SetAttr("Content-Type", "application/json;charset=utf-8");
// ODataVersion changes only when odata:defaultversion is non-empty; the value is parsed with
// FeedWriterBase.T passed as the default.
skip=Utilities.IsNullOrEmpty(context.PeekItem().TryGetAttr("odata:defaultversion", true));
if(!skip)ODataVersion=Utilities.ParseDoubleOrDefaultWithCulture(context.PeekItem().TryGetAttr("odata:defaultversion", true), FeedWriterBase.T, Utilities.Culture);
// The title defaults to "OpenAPI". When the mirorelGetInfo call on api.rsc returns a row with a
// non-empty info:title such as "Sales", the title becomes "Sales OpenAPI". Any exception from that
// call is swallowed and the default is kept.
string title ="OpenAPI";try
{
OperationCall call=new OperationCall(context);
ResultRow[] rows=call.Query("mirorelGetInfo?name=api.rsc", null);
skip=rows==null || rows.Length<=0 || Utilities.IsNullOrEmpty(rows[0].uT("info:title"));
if(!skip)title=rows[0].uT("info:title")+" "+title;
}catch (Exception)
{}RootDocument.h().y("openapi", "3.0.1");
JsonWriter info=new JsonWriter();
info.h();
info.y("title", title);
// The info version is fixed at 1.0.0 whatever the service.
info.y("version", "1.0.0");
info.r();
RootDocument.y("info", info.ToString(), false);
// A servers entry is written only when both the model and its config exist.
IDocumentModel model=NullProviderFactory.Create();
skip=model==null;
if(!skip)
{IConfigReader config=model.GetConfig();
skip=config==null;
if(!skip)
{string link=context.PeekItem().GetAttribute("odata:link");
skip=!Utilities.IsNullOrEmpty(link);
if(!skip)
{string path=config.d();
// Lowercasing first makes the $oas search case-insensitive. A match at index 0, or no match,
// leaves path as it is.
int index=Utilities.ToLowerInvariantCulture(path).LastIndexOf("$oas");
skip=index<=0;
if(!skip)path=StringSlicer.g(path, 0, index);
while(path.EndsWith("/"))path=StringSlicer.g(path, 0, path.Length-1);
// The scheme is https only when config.B("") equals ON and http otherwise, and the host comes from
// config.a("host").
link=Utilities.EqualsInvariant(config.B(""), "ON") ? "https" : "http";link=link+"://"+config.a("host")+path;
}RootDocument.e("servers").L().h().y("url", link).r().A();
}}
// Paths and Definitions are started here and finished in OnStart, so WriteAction and
// WriteEntitySet must run between the two.
Paths.h();
Definitions.h();
WriteStringResponseDefinition(Definitions);
}
public override void OnStart(RequestContext context)
{
// Paths is finished before being embedded in RootDocument, so no path can be added after this
// point.
Paths.r();
RootDocument.y("paths", Paths.ToString(), false);
// CDataError holds an error property that references CDataInError, which carries a string code and
// message. ErrorResponse and TextErrorResponse both point at CDataError.
Definitions.e("CDataError").h().y("type", "object").e("properties").h().e("error").h();
Definitions.y("$ref", SchemaRefPrefix+"CDataInError");
Definitions.r().r().r();
Definitions.e("CDataInError").h().y("type", "object").e("properties").h().e("code").h().y("type", "string").r().e("message").h().y("type", "string").r().r().r();
Definitions.r();
RootDocument.e("components").h().y("schemas", Definitions.ToString(), false);
// Three security schemes are declared: an API key in the header named by
// AuthSettingNames.CdataAuthTokenHeader, an API key in a query parameter named "@" plus
// AuthSettingNames.AuthTokenParam, and HTTP basic.
RootDocument.e("securitySchemes").h();
RootDocument.e("authtoken_header").h().y("type", "apiKey").y("in", "header").y("name", AuthSettingNames.CdataAuthTokenHeader).r();
RootDocument.e("authtoken_query").h().y("type", "apiKey").y("in", "query").y("name", "@"+AuthSettingNames.AuthTokenParam).r();
RootDocument.e("basic").h().y("scheme", "basic").y("type", "http").r();
RootDocument.r().r().r();
WriteResponse(context, Utf8Encoder.xt(RootDocument.ToString()));
Paths.I();
Definitions.I();
RootDocument.I();
}
protected internal override void WriteAction(MirorelItem item)
{
// The annotations of each parameter are fetched with the same index i as its name in odata:pname,
// so those lists must line up.
ObjectList paramNames=item.FindValues("odata:pname", false);
string action=item.GetAttribute("odata:action");
JsonWriter operation=new JsonWriter();
operation.h().e("post").h();
operation.y("summary", item.GetAttribute("odata:description"));
operation.y("description", item.GetAttribute("odata:description"));
operation.e("tags").L().W(action).A();
// inputs, required and outputs are created only on first use, so a null later means there was no
// parameter of that kind.
JsonWriter inputs=null;
JsonWriter required=null;
JsonWriter outputs=null;
bool skip=paramNames==null || !(paramNames.GetCount()>0);
if(!skip)
{for(int i=0; i<paramNames.GetCount(); i++)
{string name = (string)paramNames.GetItem(i);
// A parameter is required only when prequired parses as true, with false passed as the default.
bool isRequired =Utilities.ParseBoolStrict(GetAnnotationValue(item, "odata:prequired", i), false);
string description =GetAnnotationValue(item, "odata:pdescription", i);
string mode =GetAnnotationValue(item, "odata:pmode", i);
string defaultValue =GetAnnotationValue(item, "odata:pdefault", i);
// Every parameter is typed string, and parameters whose mode is neither input nor output are left
// out.
skip=!Utilities.EqualsInvariant(mode, "input");
if(!skip)
{skip=!(inputs==null);if(!skip)inputs=new JsonWriter();
inputs.e(name).h();
inputs.y("type", "string");
inputs.y("description", description);
skip=!isRequired;if(!skip)
{skip=!(required==null);if(!skip)required=new JsonWriter();
required.W(name);}
// A default is written only for a non-empty pdefault.
skip=Utilities.IsNullOrEmpty(defaultValue);if(!skip)
inputs.y("default", defaultValue);inputs.r();
}else
{
skip=!Utilities.EqualsInvariant(mode, "output");
if(!skip)
{skip=!(outputs==null);if(!skip)outputs=new JsonWriter();
outputs.e(name).h();
outputs.y("type", "string");
outputs.y("description", description).r();}
}
}
}
string inputName =ToCamelCase(action+"_input");
string outputName =ToCamelCase(action+"_output");
// A requestBody and an input schema named from action plus "_input" exist only when there is at
// least one input parameter. The body is marked required only when some input is required.
skip=inputs==null;
if(!skip)
{operation.e("requestBody").h().e("content").h().e("application/json").h();
operation.e("schema").h();
operation.y("$ref", SchemaRefPrefix+inputName);
operation.r().r().r();
skip=required==null;if(!skip)
operation.y("required", "true", false);operation.r();
Definitions.e(inputName).h();Definitions.y("type", "object");
skip=required==null;if(!skip)
Definitions.e("required").L().U(required.ToString()).A();Definitions.e("properties").h().U(inputs.ToString()).r();
Definitions.r();
}operation.e("responses").h().e("200").h();
operation.y("description", "The action result");
// Outputs are described as an array of objects under the schema named from action plus "_output".
// With no output parameters, the 200 response has only a description.
skip=outputs==null;
if(!skip)
{operation.e("content").h().e("application/json").h().e("schema").h();
operation.y("$ref", SchemaRefPrefix+outputName);
operation.r().r().r();
Definitions.e(outputName).h();
Definitions.y("type", "array").e("items").h().y("type", "object").e("properties").h();
Definitions.U(outputs.ToString()).r().r().r();
}operation.r().y(ErrorStatusCode(), ErrorResponse, false).r();
WriteSecurity(operation);
operation.r().r();
// The action is published at "/" plus its name, for example /SendMail.
Paths.y("/"+action, operation.ToString(), false);
}
protected internal override void WriteEntitySet(MirorelItem item, bool collectionOnly)
{
ObjectList columns=item.FindValues("odata:cname", false);
// odata:methods is split on commas with its entries trimmed, so "get, post" gives get and post.
string table=item.GetAttribute("odata:table");string[] methods=Utilities.SplitStringTrimmed(item.GetAttribute("odata:methods"), true, ",", true);
// Nothing is written unless there are columns, at least one method and a table name.
bool skip=columns!=null && columns.GetCount()>0 && methods!=null && methods.Length>0 && table!=null;
if(!skip)return;
TypedList<string> keyNames=new TypedList<string>();
TypedList<string> keyTypes=new TypedList<string>();
JsonWriter schema=new JsonWriter();
JsonWriter required=null;
schema.h().y("type", "object");
schema.e("properties").h();
string[] typeInfo=new string[2];
int i;
for(i=0; i<columns.GetCount(); i++)
{string column=MelmeTroUtils.StripPrefix((string)columns.GetItem(i));
// Columns default to non-key and nullable, and a size of -1 means no maxLength.
bool isKey=Utilities.ParseBoolStrict(GetAnnotationValue(item, "odata:iskey", i), false);
bool isNullable=Utilities.ParseBoolStrict(GetAnnotationValue(item, "odata:isnullable", i), true);
string dataType=GetAnnotationValue(item, "odata:cdatatype", i);
int size=Utilities.ParseIntOrDefault(GetAnnotationValue(item, "odata:csize", i), -1);
string description=GetAnnotationValue(item, "odata:cdescription", i);
schema.e(column).h();
schema.y("description", description);
// MapSwaggerType fills typeInfo[0] with the type and typeInfo[1] with a format, which is written
// only when non-null. The same array is reused for every column and key parameter.
MapSwaggerType(dataType, typeInfo);
schema.y("type", typeInfo[0]);
skip=typeInfo[1]==null;if(!skip)
schema.y("format", typeInfo[1]);
skip=size<=-1;if(!skip)
schema.y("maxLength", Utilities.IntToString(size), false);
// A column is required when it is a key or is not nullable.
skip=isNullable && !isKey;if(!skip)
{skip=!(required==null);if(!skip)
{required=new JsonWriter();required.L();
}required.W(column);}
schema.r();
// Keys are recorded with their raw data types so the key path can be built later.
skip=!isKey;if(!skip)
{keyNames.Add(column);
keyTypes.Add(dataType);}
}
schema.r();
skip=required==null;if(!skip)
{required.A();
schema.e("required").U(required.ToString());
}schema.r();
// The entity schema is stored under ToCamelCase(table), the name that every $ref below points at.
Definitions.y(ToCamelCase(table), schema.ToString(), false);
JsonWriter ops =new JsonWriter();ops.h();
// The collection path gets get and post for any entity set, but delete and put only when
// collectionOnly is true.
for(i=0; i<methods.Length; i++)
{skip=!Utilities.EqualsInvariant(methods[i], "get");
if(!skip)
{ops.e("get").h();
ops.y("summary", "Return "+table);
ops.y("description", "Returns records from the "+table+" entity that match the specified query parameters.  All records will be returned when no parameters are specified.");
ops.e("tags").L().W(table).A();
ops.y("operationId", "getAll"+table);
ops.e("parameters").L();
ops.h().y("name", "$select").y("in", "query").e("schema").h().y("type", "string").r();ops.y("description", "A comma-separated list of properties to include in the results. When this field is left empty, all properties will be returned.").r();
ops.h().y("name", "$orderby").y("in", "query").e("schema").h().y("type", "string").r();ops.y("description", "Order the results by this property in ascending or descending order.  Example for ascending: 'Name ASC' Example for descending: 'Name DESC'").r();
ops.h().y("name", "$top").y("in", "query").e("schema").h().y("type", "integer").r();ops.y("description", "The number of results to return.").r();
ops.h().y("name", "$skip").y("in", "query").e("schema").h().y("type", "integer").r();ops.y("description", "This is the offset of results to skip when returning results.").r();
ops.h().y("name", "$count").y("in", "query").e("schema").h().y("type", "boolean").r();ops.y("description", "When set, the results will return a count of results and not the actual results.").r();
ops.h().y("name", "$filter").y("in", "query").e("schema").h().y("type", "string").r();ops.y("description", "Use this to filter the results by specific property values. For example, you can use the following filter to retrieve records with the name 'John': $filter=Name eq 'John'").r();ops.A();
ops.e("responses").h();
ops.e("200").h();ops.y("description", table+" response").e("content").h().e("application/json").h().e("schema").h();ops.y("type", "object").e("properties").h();
// When ODataVersion is at most FeedWriterBase.h, the results array sits under d.results; otherwise
// it sits under value. The matching test below adds the extra closing calls, so both tests must
// change together.
skip=!(ODataVersion<=FeedWriterBase.h);
if(!skip)
{
ops.e("d").h().y("type", "object").e("properties").h().e("results");
}else ops.e("value");
ops.h().y("type", "array").e("items").h();
ops.y("$ref", SchemaRefPrefix+ToCamelCase(table));
ops.r().r();
skip=!(ODataVersion<=FeedWriterBase.h);
if(!skip)
{
ops.r().r();
}
ops.r().r().r().r().r();
ops.y(ErrorStatusCode(), ErrorResponse, false);ops.r();
WriteSecurity(ops);
ops.r();
}else
{
skip=!Utilities.EqualsInvariant(methods[i], "post");
if(!skip)
{
ops.e("post").h();
ops.y("summary", "Create "+table);
ops.y("description", "Creates a new "+table+" object with the specified parameters.");
ops.e("tags").L().W(table).A();
ops.y("operationId", "create"+table);
ops.e("requestBody").h();
ops.y("description", "The "+table+" entity to post");
ops.e("content").h().e("application/json").h().e("schema").h().y("$ref", SchemaRefPrefix+ToCamelCase(table)).r().r().r();ops.y("required", "true", false).r();
ops.e("responses").h();
ops.e("201").h();
ops.y("description", table+" created");
ops.e("content").h().e("application/json").h();
ops.e("schema").h();
// The same version test wraps the created entity under d for older versions.
skip=!(ODataVersion<=FeedWriterBase.h);
if(!skip)
{
ops.y("type", "object").e("properties").h().e("d").h();
}
ops.y("$ref", SchemaRefPrefix+ToCamelCase(table));
skip=!(ODataVersion<=FeedWriterBase.h);
if(!skip)
{
ops.r().r();
}
ops.r().r().r().r();ops.y(ErrorStatusCode(), ErrorResponse, false);ops.r();
WriteSecurity(ops);
ops.r();
}else
{
skip=!collectionOnly || !Utilities.EqualsInvariant(methods[i], "delete");
if(!skip)
{
ops.e("delete").h();
ops.y("summary", "Delete "+table);
ops.y("description", "Deletes the specified "+table+" object.");
ops.e("tags").L().W(table).A();
ops.y("operationId", "delete"+table);
ops.e("parameters").L().A();
ops.e("responses").h();
ops.e("204").h().y("description", table+" deleted");ops.r().y(ErrorStatusCode(), ErrorResponse, false).r();
WriteSecurity(ops);
ops.r();
}else
{
skip=!collectionOnly || !Utilities.EqualsInvariant(methods[i], "put");
if(!skip)
{
ops.e("put").h();
ops.y("summary", "Update "+table);
ops.y("description", "Updates the specified "+table+" object.");
ops.e("tags").L().W(table).A();
ops.y("operationId", "update"+table);
ops.e("requestBody").h();
ops.y("description", "The "+table+" entity to update.");
ops.y("required", "true", false);
ops.e("content").h().e("application/json").h();
ops.e("schema").h().y("$ref", SchemaRefPrefix+ToCamelCase(table));
ops.r().r().r().r();
ops.e("responses").h();
ops.e("204").h().y("description", table+" updated");ops.e("content").h().r().r();ops.y(ErrorStatusCode(), ErrorResponse, false);ops.r();
WriteSecurity(ops);
ops.r();
}}}}}
ops.r();
Paths.y("/"+table, ops.ToString(), false);
// Each get in methods also publishes /table/$count, which takes only $filter and returns a
// plain-text int32.
for(i=0; i<methods.Length; i++)
{skip=!Utilities.EqualsInvariant(methods[i], "get");
if(!skip)
{ops.I().h();ops.e("get").h();
ops.y("summary", "Return count of "+table);
ops.y("description", "Returns count of records from the "+table+" entity that match the specified query parameters.  All count will be returned when no parameters are specified.");
ops.e("tags").L().W(table).A();
ops.y("operationId", "get"+table+"Count");
ops.e("parameters").L();
ops.h().y("name", "$filter").y("in", "query");
ops.e("schema").h().y("type", "string").r();ops.y("description", "Use this to filter the results by specific property values. For example, you can use the following filter to retrieve records with the name 'John': $filter=Name eq 'John'").r();ops.A();
ops.e("responses").h();
ops.e("200").h();ops.y("description", "The count");
ops.e("content").h().e("text/plain; charset=utf-8").h().e("schema").h();
WriteResponseSchema(ops, SchemaRefPrefix);
ops.y("format", "int32").r().r().r();
ops.r().y(ErrorStatusCode(), TextErrorResponse, false).r();
WriteSecurity(ops);
ops.r().r();
Paths.y("/"+table+"/$count", ops.ToString(), false);}
}
// Key-addressed paths are built only for entity sets that are not collection-only and have at
// least one key.
skip=collectionOnly || !(keyNames.GetCount()>0);
if(!skip)
{string keyPath ="/"+table+"(";
JsonWriter keyParams=new JsonWriter();
for(i=0; i<keyNames.GetCount(); i++)
{string keyName = keyNames.GetElement(i);
keyParams.h();
keyParams.y("name", keyName).y("in", "path").y("description", "The key "+keyName).y("required", "true", false);
MapSwaggerType(keyTypes.GetElement(i), typeInfo);
keyParams.e("schema").h();keyParams.y("type", typeInfo[0]);
skip=typeInfo[1]==null;if(!skip)
keyParams.y("format", typeInfo[1]);
keyParams.r().r();
// With one key the path holds just the quoted value; with several keys, each value is prefixed by
// its name. For keys A and B of table T, the loop builds /T(A='{A}',B='{B}', and then the final
// character position is passed to StringSlicer.g and ")" is appended.
skip=keyNames.GetCount()<=1;
if(!skip)
{
keyPath=keyPath+keyName+"=";
}
keyPath=keyPath+"'{"+keyName+"}',";
}
keyPath=StringSlicer.g(keyPath, 0, keyPath.Length-1)+")";ops.I().h();
// The key path offers get with $select, delete, and put; put lists both a 200 response carrying
// the entity and a 204.
for(i=0; i<methods.Length; i++)
{
skip=!Utilities.EqualsInvariant(methods[i], "get");
if(!skip)
{
ops.e("get").h();
ops.y("summary", "Return a single "+table);
ops.y("description", "Returns a single "+table+" object using the specified key.");
ops.e("tags").L().W(table).A();
ops.y("operationId", "get"+table);
ops.e("parameters").L();ops.U(keyParams.ToString());
ops.h().y("name", "$select").y("in", "query");
ops.e("schema").h().y("type", "string").r();ops.y("description", "Select structural property").r();ops.A();
ops.e("responses").h();
ops.e("200").h();ops.y("description", table+" response");
ops.e("content").h().e("application/json").h();
ops.e("schema").h();
skip=!(ODataVersion<=FeedWriterBase.h);
if(!skip)
{
ops.y("type", "object").e("properties").h().e("d").h();
}
ops.y("$ref", SchemaRefPrefix+ToCamelCase(table));
skip=!(ODataVersion<=FeedWriterBase.h);
if(!skip)
{
ops.r().r();
}
ops.r().r().r().r();
ops.y(ErrorStatusCode(), ErrorResponse, false);ops.r();
WriteSecurity(ops);
ops.r();
}else
{
skip=!Utilities.EqualsInvariant(methods[i], "delete");
if(!skip)
{
ops.e("delete").h();
ops.y("summary", "Delete "+table);
ops.y("description", "Deletes the specified "+table+" object.");
ops.e("tags").L().W(table).A();
ops.y("operationId", "delete"+table);
ops.e("parameters").L();
ops.U(keyParams.ToString());ops.A();
ops.e("responses").h();
ops.e("204").h().y("description", table+" deleted");
ops.e("content").h().r().r();ops.y(ErrorStatusCode(), ErrorResponse, false);ops.r();
WriteSecurity(ops);
ops.r();
}else
{
skip=!Utilities.EqualsInvariant(methods[i], "put");
if(!skip)
{
ops.e("put").h();
ops.y("summary", "Update "+table);
ops.y("description", "Updates the specified "+table+" object.");
ops.e("tags").L().W(table).A();
ops.y("operationId", "update"+table);
ops.e("parameters").L();ops.U(keyParams.ToString()).A();
ops.e("requestBody").h();
ops.y("description", "The "+table+" entity to update.");
ops.y("required", "true", false);
ops.e("content").h().e("application/json").h();
ops.e("schema").h().y("$ref", SchemaRefPrefix+ToCamelCase(table));
ops.r().r().r().r();
ops.e("responses").h();
ops.e("200").h();
ops.y("description", "EntitySet "+table);
ops.e("content").h().e("application/json").h();
ops.e("schema").h();
skip=!(ODataVersion<=FeedWriterBase.h);
if(!skip)
{
ops.y("type", "object").e("properties").h().e("d").h();
}
ops.y("$ref", SchemaRefPrefix+ToCamelCase(table));
skip=!(ODataVersion<=FeedWriterBase.h);
if(!skip)
{
ops.r().r();
}
ops.r().r().r().r();
ops.e("204").h().y("description", table+" updated");
ops.e("content").h().r().r();ops.y(ErrorStatusCode(), ErrorResponse, false);ops.r();
WriteSecurity(ops);
ops.r();
}}}}
ops.r();
Paths.y(keyPath, ops.ToString(), false);
// For get, a /{propertyName}/$value path under the key path returns one property value as plain
// text.
for(i=0; i<methods.Length; i++)
{skip=!Utilities.EqualsInvariant(methods[i], "get");
if(!skip)
{ops.I().h();ops.e("get").h();
ops.y("summary", "Return specified property value of specified "+table);
ops.y("description", "Returns property value of "+table+" object using the specified key and property name.");
ops.e("tags").L().W(table).A();
ops.y("operationId", "get"+table+"Property");
ops.e("parameters").L();ops.U(keyParams.ToString());
ops.h().y("name", "propertyName").y("in", "path");
ops.e("schema").h().y("type", "string").r();ops.y("description", "The property name").y("required", "true", false).r();ops.A();
ops.e("responses").h();
ops.e("200").h();ops.y("description", "The property value");ops.e("content").h().e("text/plain; charset=utf-8").h();
ops.e("schema").h();
WriteResponseSchema(ops, SchemaRefPrefix);
ops.r().r().r().r();ops.y(ErrorStatusCode(), TextErrorResponse, false);ops.r();
WriteSecurity(ops);
ops.r();
ops.r();
Paths.y(keyPath+"/{propertyName}/$value", ops.ToString(), false);}
}
}
}
public OpenApiDocumentWriter(){}
/// <summary>
/// SchemaRefPrefix comes before ErrorResponse and TextErrorResponse in the same declaration, and
/// static initializers run in textual order, so both embed the prefix. The two responses differ
/// only in content type, JSON or plain text.
/// </summary>
private static string SchemaRefPrefix="#/components/schemas/",ErrorResponse="{\"description\":\"Unexpected error\",\"content\":{\"application/json\":{\"schema\":{\"$ref\":\""+SchemaRefPrefix+"CDataError\"}}}}",
TextErrorResponse="{\"description\":\"Unexpected error\",\"content\":{\"text/plain; charset=utf-8\":{\"schema\":{\"$ref\":\""+SchemaRefPrefix+"CDataError\"}}}}";}
}
