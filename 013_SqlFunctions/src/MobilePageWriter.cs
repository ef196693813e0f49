/*
 * Renders request items as a jQuery Mobile HTML page and streams it to the response in pieces.
 * OnFinish writes the document head and opens the item list. HandleChange adds one list entry per
 * item and queues a matching detail page, and OnData collects error blocks. OnStart then closes
 * the list and appends the errors, detail pages and footer; the code relies on this order. Each
 * FlushResponse sends the text held in pageBuilder and starts a new builder, while detailPages and
 * errorBuilder keep growing until OnStart writes them out once.
 */
using System;
using System.Data.CData.Snowflake;
namespace SqlFunctions{internal sealed class MobilePageWriter : Mid,IEventListener{
public void OnFinish(RequestContext context)
{
string title;
// An ex_non_rss marker found in context.bol sets excludeNonRss, which HandleChange consults when
// choosing the fields for detail pages.
bool skip = !MelmeTroUtils.ContainsText("ex_non_rss",context.bol);
if(!skip)excludeNonRss=true;
// requestItem is taken from the context only while it is still null, so a value set earlier is
// kept.
skip = !(requestItem == null);
if(!skip)requestItem=context.PeekItem();
title="";
// When context.bol.g.V() is positive, the entity comes from the script object. Otherwise the
// request item's _opname attribute serves as the lookup key and also becomes the fallback title.
skip = context.bol.g.V()<=0;
if(!skip)
{ScriptNode2 script = (ScriptNode2)context.bol.g.r();
skip = script==null;
if(!skip) entity=script.GetInfo();
}
else
{title=requestItem.TryGetAttr("_opname", false);
skip = title==null;
if(!skip) entity=(EntityDefinition)context.bol.q.p((object)title);
}
// A non-empty entity.C replaces the title. Otherwise the title stays empty on the script path or
// keeps the _opname value.
skip = entity==null || MelmeTroUtils.IsEmpty(entity.C);
if(!skip)
title=entity.C;
pageBuilder.uS(GetHtmlHeader(title));
pageBuilder.uS("<div data-role=\"page\" id=\"items\">\n  <div data-role=\"header\">\n");
pageBuilder.uS("    <h1>").uS(MelmeTroUtils.XmlEscape(title)).uS("</h1>\n");
// Flushing here sends the head and the list opening before any item arrives.
pageBuilder.uS("  </div>\n  <div data-role=\"content\">\n    <ul data-role=\"listview\" data-filter=\"true\">\n");FlushResponse(context);
}
public void HandleChange(RequestContext context,MirorelItem item)
{string prefix="item", itemId="";
// Ids run item1, item2 and so on, because itemCounter starts at 1 and is post-incremented. Each id
// ties a list entry to its detail page.
int number=itemCounter++;itemId=string.Concat(prefix, number);
// Titles are escaped. An item with no rss:title values gets a default such as "Untitled item3".
string itemTitle=JoinValues(item.FindValues("rss:title", true), "Untitled "+itemId, true);
pageBuilder.uS("      <li>\n");
string infoUrl=JoinValues(item.FindValues("mirorel:infourl", true));
// A non-empty mirorel:infourl makes the heading an external link; without one, the heading points
// at the in-page detail page #itemN.
bool skip = MelmeTroUtils.IsEmpty(infoUrl);
if(!skip)
pageBuilder.uS("        <h3 class=\"ui-li-heading\"><a href=\"").uS(infoUrl).uS("\" rel=\"external\">").uS(itemTitle).uS("</a></h3>\n");
else
pageBuilder.uS("        <h3 class=\"ui-li-heading\"><a href=\"#").uS(itemId).uS("\">").uS(itemTitle).uS("</a></h3>\n");
string shortDesc = JoinValues(item.FindValues("phone:shortdesc", true));
skip = MelmeTroUtils.IsEmpty(shortDesc);
if(!skip)
pageBuilder.uS("        <p class=\"ui-li-desc\">").uS(shortDesc).uS("</p>\n");
pageBuilder.uS("      </li>\n");FlushResponse(context);
detailPages.uS("<div data-role=\"page\" id=\"").uS(itemId).uS("\">\n");
detailPages.uS("  <div data-role=\"header\">\n");
detailPages.uS("    <h1>").uS(itemTitle).uS("</h1>\n");
detailPages.uS("  </div>\n  <div data-role=\"content\">\n");
// Attribute names are sorted so detail pages list their fields in sorted order.
ObjectList names=item.ResolveAllValues(null, false);
skip = names.GetCount()<=0;
if(!skip)names.Sort();
TextBuilder otherFields = new TextBuilder();
for(int i=0; i<names.GetCount(); i++){string name = (string)names.I(i);
FieldInfo2 field=MelmeTroUtils.ParseItemName(name);
skip = field!=null && (field.f==null || !field.f.Equals("rss") || !excludeNonRss);
if(!skip)continue;
TextBuilder target=otherFields;
// The rss:title and rss:description headings go straight into detailPages, while every other field
// waits in otherFields and is appended after the loop, so those two come first.
skip = !field.O.Equals("rss:title") && !field.O.Equals("rss:description");
if(!skip)target=detailPages;
target.uS("<h4>").uS(MelmeTroUtils.XmlEscape(field.O)).uS("</h4>\n");
// Description values are joined without escaping; all other fields are escaped as they are joined.
string value= JoinValues(item.FindValues(name, true), !field.O.Equals("rss:description"));
skip = !value.ToLower().StartsWith("http://") && !value.ToLower().StartsWith("https://");
if(!skip)
{
string link = field.O.Equals("rss:description") ? MelmeTroUtils.XmlEscape(value) : value;
target.uS("<a href=\"").uS(link).uS("\" rel=\"external\">").uS(link).uS("</a>");
}
else target.uS(value).uS("\n");
}
detailPages.uS(otherFields);
detailPages.uS("  </div>\n</div>\n");
}
public void OnStart(RequestContext context){
pageBuilder.uS("    </ul>\n  </div>\n");
bool skip = errorBuilder.B() <= 0;
if(!skip)pageBuilder.uS(errorBuilder);
pageBuilder.uS("</div>\n");
pageBuilder.uS(detailPages);
pageBuilder.uS(GetHtmlFooter());
FlushResponse(context);
}
/// <summary>
/// Errors are buffered rather than flushed, so OnStart places them after the item list inside the
/// main page.
/// </summary>
public void OnData(RequestContext context, DetailedException error)
{errorBuilder.uS("<div data-role=\"content\" data-theme=\"e\">\n");
errorBuilder.uS("<h3>Error Code</h3>\n");
errorBuilder.uS("<p>").uS(MelmeTroUtils.XmlEscape(error.GetContext())).uS("</p>\n");
errorBuilder.uS("<h3>Error Description</h3>\n");
string message=error.GetMessage();
// A null message becomes an empty paragraph.
bool skip = !(message==null);
if(!skip)
message="";
errorBuilder.uS("<p>").uS(MelmeTroUtils.XmlEscape(message)).uS("</p>\n");
errorBuilder.uS("</div>\n");
}
public static string GetHtmlHeader(string title)
{TextBuilder builder=new TextBuilder();
builder.uS("<!DOCTYPE html>\n<html>\n  <head>\n");
builder.uS("    <title>").uS(MelmeTroUtils.XmlEscape(title)).uS("</title>\n");
builder.uS("    <meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf8\" />\n    <link rel=\"stylesheet\" href=\"http://code.jquery.com/mobile/1.0a2/jquery.mobile-1.0a2.min.css\" />\n    <script src=\"http://code.jquery.com/jquery-1.4.4.min.js\"></script>\n");
// The mobileinit handler is bound before the jQuery Mobile script loads, which it must be in order
// to turn off Ajax form submission.
builder.uS("    <script language=javascript>\n      $(document).bind(\"mobileinit\",function(){$.mobile.ajaxFormsEnabled=false;});\n    </script>\n");
builder.uS("    <script src=\"http://code.jquery.com/mobile/1.0a2/jquery.mobile-1.0a2.min.js\"></script>\n  </head>\n<body>\n");
return builder.ToString();
}
public static string GetHtmlFooter()
{return "</body>\n</html>";}
/// <summary>
/// Null type, value and description become empty strings. A non-empty options list yields a select
/// in which the option equal to value is marked selected. Otherwise a name containing "password" in
/// any case forces type password, type multiline or multi-line gives a 40-by-8 textarea, and any
/// other type gives an input. For example, name "UserPassword" with type "text" yields an input of
/// type password.
/// </summary>
public static string BuildFormField(string name,string id,string type,string value,string description,ObjectList options)
{
bool skip = !(type==null);
if(!skip)type="";
skip = !(value==null);
if(!skip)value="";
skip = !(description==null);
if(!skip)description="";
TextBuilder field=new TextBuilder();
field.uS("    <div data-role=\"fieldcontain\">\n");
field.uS("      <label for=\"")
.uS(MelmeTroUtils.XmlEscape(id))
.uS("\">")
.uS(MelmeTroUtils.XmlEscape(name))
.uS(":</label>\n");
skip = options==null || !(options.GetCount()>0);
if(!skip)
{field.uS("    <select name=\"")
.uS(MelmeTroUtils.XmlEscape(name))
.uS("\" id=\"")
.uS(MelmeTroUtils.XmlEscape(id))
.uS("\">\n");
for(int i=0; i<options.GetCount(); i++){
field.uS("      <option value=\"")
.uS(MelmeTroUtils.XmlEscape((string)options.GetItem(i)))
.uS("\"");
skip=!value.Equals(options.GetItem(i));
if(!skip)
{field.uS(" selected=\"true\"");
}
field.uS(">")
.uS(MelmeTroUtils.XmlEscape((string)options.GetItem(i)))
.uS("</option>\n");
}
field.uS("    </select>\n");
}
else
{
skip=name.ToLower().IndexOf("password")<0;
if(!skip)
type="password";
skip=!type.ToLower().Equals("multiline") && !type.ToLower().Equals("multi-line");
if (!skip)
{
field.uS("      <textarea cols=\"40\" rows=\"8\" name=\"").uS(MelmeTroUtils.XmlEscape(name));
field.uS("\" id=\"").uS(MelmeTroUtils.XmlEscape(id)).uS("\">");
field.uS(MelmeTroUtils.XmlEscape(value));
field.uS("</textarea>\n");}
else{
field.uS("<input type=\"").uS(MelmeTroUtils.XmlEscape(type));
field.uS("\" name=\"").uS(MelmeTroUtils.XmlEscape(name));
field.uS("\" id=\"").uS(MelmeTroUtils.XmlEscape(id));
field.uS("\" value=\"").uS(MelmeTroUtils.XmlEscape(value))
.uS("\" />\n"); }
}
// The description paragraph is written even when it is empty.
field.uS("<p>")
.uS(MelmeTroUtils.XmlEscape(description))
.uS("</p>\n");
field.uS("    </div>\n");
return field.ToString();
}

private void FlushResponse(RequestContext context)
{try{
// When context.a is null nothing is written, yet pageBuilder is still replaced, so the pending
// text is dropped.
byte[] data = Utf8Encoder.xt(pageBuilder.ToString());
bool skip = context.a==null;
if(!skip)
{context.a.dY(data);
context.a.dG();}
// Any failure during the write is rethrown as a DetailedException carrying the formatted original
// error, and pageBuilder is then left as it was.
pageBuilder=new TextBuilder();}catch(Exception e){throw new DetailedException("mirorel:iphone_repsonse", "Unable to write Phone HTML to the response.The write failed because of the following error." +ExceptionFormatter.L(e));
}}
private static string JoinValues(ObjectList values)
{return JoinValues(values,"", true);}
private static string JoinValues(ObjectList values,bool escape)
{return JoinValues(values,"", escape);}

/// <summary>
/// A null or empty list yields the given default. A single value is returned alone, and several are
/// joined with &lt;br/&gt;, so the two-argument form turns ["a","b"] into "a&lt;br/&gt;b".
/// </summary>
private static string JoinValues(ObjectList values, string result, bool escape)
{
bool skip=values==null;
if(!skip)
{
skip=!(values.GetCount()==1);
if(!skip)
result = escape ? MelmeTroUtils.XmlEscape((string)values.I(0)) : (string)values.I(0);
else
for(int i=0; i<values.GetCount(); i++)
{
if (i>0) result += "<br/>";
result += escape ? MelmeTroUtils.XmlEscape((string)values.I(i)) : (string)values.I(i);
}
}
return result;
}
/// <summary>
/// Holds only text not yet flushed, since FlushResponse swaps in a new builder after each write.
/// </summary>
private TextBuilder pageBuilder=new TextBuilder();
private TextBuilder detailPages=new TextBuilder();
private TextBuilder errorBuilder=new TextBuilder();
private MirorelItem requestItem=null;
private EntityDefinition entity=null;
/// <summary>
/// Starts at 1 so the first item id is item1.
/// </summary>
private int itemCounter=1;
private bool excludeNonRss=false;
}
}
