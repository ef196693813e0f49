/*
 * Builds the column schema of an Elasticsearch index, type or view by fetching its mapping over
 * HTTP and turning the mapped properties into schema rows. Apply reads the connection and table
 * options from the request and sends the GET with this reader as the engine's secondary sink. The
 * StartObject, SetMappingProperty and EndObject callbacks build a tree of property nodes in
 * CurrentNode; they share Depth, CurrentKey, CurrentSubField and the MappingComplete and
 * InMappings flags, and read earlier tokens back through DocumentWriter. After the request,
 * BuildColumns walks that tree into ColumnsByName. Apply then pushes generated metadata columns
 * followed by the mapped columns in sorted order.
 */
using System;
using System.Linq;
using System.Text;

namespace SqlFunctions
{ internal class ElasticMappingReader:ElasticsearchConnection2, ITextSource,IListener, IEventHandler
    {internal string TableName;internal string IndexName;internal string TypeName;internal string JoinRelation;internal TypedHashtable<string,IValueNode> ColumnsByName;internal TypedHashtable<string,IValueNode> ViewColumns;internal TypedHashtable<string,string> ArrayColumns;internal TypedHashtable<string,string> GeoShapeColumns;internal TypedHashtable<string,string> PeriodNotationColumns;public void Reset()
        {}
        /// <summary>
        /// Finish keeps no state of its own; all parse state lives in the fields below and is not
        /// cleared here.
        /// </summary>
        public void Finish()
        {}
        /// <summary>
        /// Always returns an empty string, so this source contributes no text of its own.
        /// </summary>
        public string GetText()
        {string text="";return text;}
        /// <summary>
        /// Reads every option from the request before the request is sent, because the parsing
        /// callbacks consult IndexName, TypeName, JoinRelation, TableName, IsView,
        /// PropertyDepthParity and ArrayColumns while the mapping streams in. Unset options fall
        /// back to these defaults: the DOCUMENT data model, flattened objects, no flattened array
        /// elements, array identification on, short column names, and '.' as the path delimiter.
        /// Only the first character of pathdelimiter is used.
        /// </summary>
        public void Apply(IScriptContext context)
        {Request=context;Elapsed=StringUtil.ParseInt(Request.GetItemText("esversion"),ElasticsearchConnection2.DefaultVersion);DataModel=ParseDataModel(StringUtil.IfEmpty(Request.GetItemText("datamodel"),"DOCUMENT"));IsView=StringUtil.ToBool(Request.GetItemText("isview"),false);IndexName=StringUtil.IfEmpty(Request.GetItemText("esindex"),"");TypeName=StringUtil.IfEmpty(Request.GetItemText("estype"),"");JoinRelation=StringUtil.IfEmpty(Request.GetItemText("esjoinrelation"),"");FlattenObjects=StringUtil.ToBool(Request.GetItemText("flattenobjects"),true);FlattenArrays=StringUtil.ToInt(Request.GetItemText("flattenarrays"),0);IdentifyArrays=StringUtil.ToBool(Request.GetItemText("identifyarrays"),true);UseFullyQualifiedNames=StringUtil.ToBool(Request.GetItemText("usefullyqualifiednames"),false);PathDelimiter=StringUtil.IsEmpty(Request.GetItemText("pathdelimiter"))?'.':Request.GetItemText("pathdelimiter")[0];string parentTable,parentPath,keyColumn;if(!StringUtil.IsEmpty(Request.GetItemText("jsonpath")))
                {JsonPaths=StringUtil.Split(Request.GetItemText("jsonpath"),true,",");if(JsonPaths!=null)
                        {if(JsonPaths.Length==0)
                                {JsonPaths=null;}
                            // For data model 2 only the first JSON path drives the walk. A leading
                            // '/' is dropped so that it compares equal to the relative paths
                            // WalkNode builds; for example "/orders/items" becomes "orders/items".
                            if(DataModel==2)
                                {if(JsonPaths[0][0]=='/')
                                        {JsonPaths[0]=JsonPaths[0].Substring(1);}}}}
            // keyColumn falls back to ElasticsearchConnection2.IdField when keycolumnname is
            // empty. Excluded paths are later compared whole against slash-separated property
            // paths in IsExcludedPath.
            parentTable=Request.GetItemText("parenttablename");parentPath=Request.GetItemText("parenttablepath");keyColumn=StringUtil.IfEmpty(context.GetItemText("keycolumnname"),ElasticsearchConnection2.IdField);if(!StringUtil.IsEmpty(Request.GetItemText("excludecolumnpaths")))
                {ExcludedColumnPaths=StringUtil.Split(Request.GetItemText("excludecolumnpaths"),true,",");}
            // Field objects are told apart from "properties" and "fields" containers by the parity
            // of Depth. Views on version 7 and later count from the json root and use parity 0;
            // every other case uses 1. Example with parity 1: properties at depth 0, field "a" at
            // 1, its own properties at 2, subfield "b" at 3.
            if(IsView&&Elapsed>=ElasticsearchConnection2.Version7)
                {PropertyDepthParity=0;}
            else
                {PropertyDepthParity=1;}
            // Each array column is registered under both its full dotted name and its last
            // segment, so "a.b.tags" also matches a property called "tags". WalkNode checks both
            // element names and source fields against this table. GeoShapeColumns starts empty and
            // is filled by AddColumn.
            GeoShapeColumns=new TypedHashtable<string,string>();ArrayColumns=new TypedHashtable<string,string>();for(int index=0;index<context.GetItemCount("arraycolumns");index++)
                {ArrayColumns.Put(context.GetItemTextAt("arraycolumns",index),"");string[] parts=StringUtil.SplitOn(context.GetItemTextAt("arraycolumns",index),'.');ArrayColumns.Put(parts[parts.Length-1],"");}
            // The n-th periodnotationcolumn is paired with the n-th periodnotationpath. AddColumn
            // adds that path as a second xpath, and WalkNode uses it in place of the array path
            // when it builds element paths.
            PeriodNotationColumns=new TypedHashtable<string,string>();for(int index=0;index<context.GetItemCount("periodnotationcolumn");index++)
                {PeriodNotationColumns.Put(context.GetItemTextAt("periodnotationcolumn",index),context.GetItemTextAt("periodnotationpath",index));}
            // Without an explicit table name, version 6 and later name the table after the index
            // and earlier versions after the mapping type. EndObject compares this name with
            // earlier tokens to decide when the table's mapping is complete.
            if(!StringUtil.IsEmpty(Request.GetItemText("tablename")))
                {TableName=Request.GetItemText("tablename");}
            else
                {TableName=Elapsed>=ElasticsearchConnection2.Version6?IndexName:TypeName;}
            // The mapping URL depends on the options. Views on version 6 and later fetch the index
            // itself, adding /_mapping only for _all, a wildcard or a comma list. Older views
            // fetch by type. Tables fetch index/_mapping/type. With UseIndexMapping off, the
            // cluster-wide _mapping is read and StartObject waits for the object named after the
            // index. The same URL is signed for AWS, and DocumentWriter exists before GetRequest
            // because the callbacks read tokens from it. ResetState runs even if the request
            // throws, in which case BuildColumns is not reached.
            UseIndexMapping=StringUtil.ParseBool(Request.GetItemText("UseIndexMapping"),true);HttpRequestSettings settings=new HttpRequestSettings(Request.GetOutputItem());string url;if(UseIndexMapping)
                {if(IsView)
                        {if(Elapsed>=ElasticsearchConnection2.Version6)
                                {url=ElasticsearchConnection2.GetBaseUrl(Request.GetOutputItem())+StringUtil.EncodeSegment(IndexName);if(IndexName.Equals("_all")||IndexName.IndexOf('*')>=0||IndexName.IndexOf(',')>0)
                                        {url+="/_mapping";}}
                            else
                                {url=ElasticsearchConnection2.GetBaseUrl(Request.GetOutputItem())+StringUtil.EncodeSegment(TypeName);}}
                    else
                        {url=ElasticsearchConnection2.GetBaseUrl(Request.GetOutputItem())+StringUtil.EncodeSegment(IndexName)+"/_mapping/"+StringUtil.EncodeSegment(TypeName);}}
            else
                {url=ElasticsearchConnection2.GetBaseUrl(Request.GetOutputItem())+"_mapping";}settings.Url(url);ElasticsearchConnection2.SignAwsRequest(settings,Request.GetOutputItem(),url,"GET","");DocumentWriter=new LineTextSession(this);DocumentWriter.SetFlag(false);DocumentWriter.Translate("CacheContent=False");HttpRequestEngine engine=new HttpRequestEngine(settings);engine.SetSecondarySink(this);try{engine.GetRequest();}
            finally{engine.ResetState();}BuildColumns(context);if(GeoShapeColumns.GetCount()>0)
                {IValueNode query=context.CreateItem();StringUtil.CopyValues(context.GetOutputItem(),query,false);query.SetValue("querypassthrough","true");query.SetValue("pushschema",1+"");query.SetValue("apicommand","_search");query.SetValue("RepeatElement","/json/hits/hits/");query.SetValue("pagesize",StringUtil.IfEmpty(Request.GetItemText("rowscandepth"),"50"));IValueNode[] rows=context.GetItems(new ElasticsearchReceiveData(),query);bool found=false;for(int index=0;!found&&index<rows.Length;index++)
                        {if(StringUtil.ToBool(rows[index].GetValue("@isschema"),false))
                                {string columnName=rows[index].GetValue("ColumnName");if(!GeoShapeColumns.ContainsKey(columnName))
                                        {string rootName=columnName;if(columnName.IndexOf('.')>0)
                                                {rootName=StringUtil2.Substring(columnName,0,columnName.IndexOf('.'));}
                                            // With FlattenObjects on, AddColumn emits no column
                                            // for geo_shape properties, so their subfields come
                                            // from schema rows of a sample _search (pagesize from
                                            // rowscandepth, default 50). A row is kept when its
                                            // name is not itself a geo_shape column but the part
                                            // before its first '.' is, as "location.type" under
                                            // "location". These rows are keyed by their original
                                            // name and carry ColumnName rather than column.
                                            if(GeoShapeColumns.ContainsKey(rootName))
                                                {ColumnsByName.Put(columnName,rows[index]);}}}}}
            // Generated columns are written into the shared result item and pushed one at a time,
            // and the item is cleared first so that no earlier field leaks into _id. _id is the
            // key unless data model 2 is used with a JSON path; there the generated key column
            // below takes that role.
            context.GetResultItem().RemoveField("*");context.SetItemValue("ColumnName","_id");context.SetItemValue("TableName",TableName);context.SetItemValue("DataTypeName","string");if(DataModel==2&&JsonPaths!=null)
                {context.SetItemValue("IsKey","false");}
            else
                {context.SetItemValue("IsKey","true");}
            // _id is marked searchable and as document metadata. Views also get an _index column,
            // keyed under the same rule as _id.
            context.SetItemValue("Required","false");context.SetItemValue("IsReadOnly","false");context.SetItemValue("Description","This is a generated column, no description is available.");context.SetItemValue("other:xpath","_id");context.SetItemValue("other:sourcefield","_id");context.SetItemValue("other:searchable","true");context.SetItemValue("other:isdocmetadata","true");context.SetItemValue("@isschema","true");context.PushResult();if(IsView)
                {context.SetItemValue("ColumnName","_index");context.SetItemValue("TableName",TableName);context.SetItemValue("DataTypeName","string");if(DataModel==2&&JsonPaths!=null)
                        {context.SetItemValue("IsKey","false");}
                    else
                        {context.SetItemValue("IsKey","true");}
                    // _type is added only for versions before 6 and is always marked as a key.
                    context.SetItemValue("Required","false");context.SetItemValue("IsReadOnly","false");context.SetItemValue("Description","This is a generated column, no description is available.");context.SetItemValue("other:xpath","_index");context.SetItemValue("other:sourcefield","_index");context.SetItemValue("other:isdocmetadata","true");context.SetItemValue("@isschema","true");context.PushResult();if(Elapsed<ElasticsearchConnection2.Version6)
                        {context.SetItemValue("ColumnName","_type");context.SetItemValue("TableName",TableName);context.SetItemValue("DataTypeName","string");context.SetItemValue("IsKey","true");context.SetItemValue("Required","false");context.SetItemValue("IsReadOnly","false");context.SetItemValue("Description","This is a generated column, no description is available.");context.SetItemValue("other:xpath","_type");context.SetItemValue("other:sourcefield","_type");context.SetItemValue("other:isdocmetadata","true");context.SetItemValue("@isschema","true");context.PushResult();}}
            // With JSON paths and a parent table, a column pointing back to the parent is added.
            // When the first path has a '/' after its first character and a parent path is given,
            // the column references the parent's generated key column and is read from _source
            // under the path. Otherwise it references the parent's _id and reads the document _id.
            // For parentTable "orders" the names are "_orders"+ColumnSuffix+keyColumn or
            // "_orders"+keyColumn.
            if(JsonPaths!=null)
                {if(parentTable!=null)
                        {if(JsonPaths[0].IndexOf('/')>0&&!StringUtil.IsEmpty(parentPath))
                                {context.SetItemValue("ColumnName","_"+parentTable+ElasticsearchConnection2.ColumnSuffix+keyColumn);context.SetItemValue("References","["+StringUtil.IfEmpty(Request.GetItemText("schemaname"),"Elasticsearch")+"].["+parentTable+"].["+ElasticsearchConnection2.ColumnSuffix+keyColumn+"]");context.SetItemValue("other:xpath","_source/"+JsonPaths[0]+"/"+parentTable+ElasticsearchConnection2.ColumnSuffix+keyColumn);context.SetItemValue("other:searchable","false");context.SetItemValue("other:isdocmetadata","false");}
                            else
                                {context.SetItemValue("ColumnName","_"+parentTable+keyColumn);context.SetItemValue("References","["+StringUtil.IfEmpty(Request.GetItemText("schemaname"),"Elasticsearch")+"].["+parentTable+"].[_id]");context.SetItemValue("other:xpath","_id");context.SetItemValue("other:sourcefield","_id");context.SetItemValue("other:searchable","true");context.SetItemValue("other:isdocmetadata","true");}
                            // The parent reference column is never a key and is read-only.
                            context.SetItemValue("TableName",TableName);context.SetItemValue("DataTypeName","string");context.SetItemValue("IsKey","false");context.SetItemValue("Required","false");context.SetItemValue("IsReadOnly","true");context.SetItemValue("Description","This is a generated column, no description is available.");context.SetItemValue("@isschema","true");context.PushResult();}
                    // Data model 2 gets one generated key column, ColumnSuffix+keyColumn, read
                    // from under the first JSON path. Data model 1 gets one such key column per
                    // JSON path, named after that path.
                    if(DataModel==2)
                        {context.SetItemValue("ColumnName",ElasticsearchConnection2.ColumnSuffix+keyColumn);context.SetItemValue("TableName",TableName);context.SetItemValue("DataTypeName","string");context.SetItemValue("IsKey","true");context.SetItemValue("Required","false");context.SetItemValue("IsReadOnly","true");context.SetItemValue("Description","This is a generated column, no description is available.");context.SetItemValue("other:xpath","_source/"+JsonPaths[0]+"/"+ElasticsearchConnection2.ColumnSuffix+keyColumn);context.SetItemValue("other:searchable","false");context.SetItemValue("other:isdocmetadata","false");context.SetItemValue("@isschema","true");context.PushResult();}
                    else if(DataModel==1)
                        {RecordList<string> usedNames=new RecordList<string>();foreach(string path in JsonPaths)
                                    {string name=path;if(UseFullyQualifiedNames)
                                            {name=StringUtil.ReplaceAll(path,"/",".");}
                                        else{string rest=path;while(rest.IndexOf('/')>-1)
                                                    {int slash=rest.LastIndexOf('/');rest=StringUtil2.Substring(rest,0,slash);name=ColumnWriter.NormalizeName(StringUtil2.SubstringFrom(path,slash+1),'_');if(!usedNames.Contains(name))
                                                            {break;}}}
                        // Each path's name has been chosen just above. With fully qualified names,
                        // slashes become dots. Otherwise the shortest unused tail of the path is
                        // taken: "a/b/c" tries "c", then "b/c" run through NormalizeName with '_'.
                        // A path without '/' keeps its own name. The column name gets a "_" prefix
                        // ("_"+IndexName+"_" for views) and a ColumnSuffix+keyColumn suffix.
                        usedNames.Add(name);context.SetItemValue("ColumnName",(IsView?"_"+IndexName:"")+"_"+name+ElasticsearchConnection2.ColumnSuffix+keyColumn);context.SetItemValue("other:xpath","_source/"+path+"/"+ElasticsearchConnection2.ColumnSuffix+keyColumn);context.SetItemValue("other:searchable","false");context.SetItemValue("other:isdocmetadata","false");context.SetItemValue("TableName",TableName);context.SetItemValue("DataTypeName","string");context.SetItemValue("IsKey","true");context.SetItemValue("Required","false");context.SetItemValue("IsReadOnly","true");context.SetItemValue("Description","This is a generated column, no description is available.");context.SetItemValue("@isschema","true");context.PushResult();}}}
            // ParentType is set during parsing, from a join field's relations on version 6 and
            // later or from _parent before that. On 6 and later, a parent-id column read from the
            // join field's parent entry in _source is added, unless ParentType equals JoinRelation
            // ignoring case. Earlier versions read the _parent metadata and mark that column as a
            // key.
            if(!StringUtil.IsEmpty(ParentType))
                {if(Elapsed>=ElasticsearchConnection2.Version6)
                        {if(!StringUtil2.EqualsIgnoreCase(ParentType,JoinRelation))
                                {context.SetItemValue("ColumnName","_"+IndexName+"_"+ParentType+"_id");context.SetItemValue("TableName",TableName);context.SetItemValue("DataTypeName","string");context.SetItemValue("IsKey","false");context.SetItemValue("Required","false");context.SetItemValue("IsReadOnly","false");context.SetItemValue("Description","This is a generated column, no description is available.");context.SetItemValue("other:xpath","_source/"+JoinField+"/parent");context.SetItemValue("other:sourcefield",JoinField);context.SetItemValue("other:joinrelation",JoinRelation);context.SetItemValue("@isschema","true");context.SetItemValue("References","["+StringUtil.IfEmpty(Request.GetItemText("schemaname"),"Elasticsearch")+"].["+IndexName+"_"+ParentType+"].[_id]");context.PushResult();}}else
                        {context.SetItemValue("ColumnName","_"+ParentType+"_id");context.SetItemValue("TableName",TableName);context.SetItemValue("DataTypeName","string");context.SetItemValue("IsKey","true");context.SetItemValue("Required","false");context.SetItemValue("IsReadOnly","false");context.SetItemValue("Description","This is a generated column, no description is available.");context.SetItemValue("other:xpath","_parent");context.SetItemValue("other:sourcefield","_parent");context.SetItemValue("other:isdocmetadata","true");context.SetItemValue("@isschema","true");context.SetItemValue("References","["+IndexName+"].["+ParentType+"].[_id]");context.PushResult();}}
            // _score is always added as a read-only double. The mapped columns follow. Their keys
            // are copied out of ColumnsByName and passed through StringUtil.Sort, so the output
            // order does not depend on hashtable order. Mapped columns are keyed in lower case, so
            // the sort sees their lowercased names.
            context.GetResultItem().RemoveField("*");context.SetItemValue("ColumnName","_score");context.SetItemValue("TableName",TableName);context.SetItemValue("DataTypeName","double");context.SetItemValue("IsKey","false");context.SetItemValue("Required","false");context.SetItemValue("IsReadOnly","true");context.SetItemValue("Description","This is a generated column, no description is available.");context.SetItemValue("other:xpath","_score");context.SetItemValue("other:sourcefield","_score");context.SetItemValue("other:isdocmetadata","true");context.SetItemValue("@isschema","true");context.PushResult();string[] keys=new string[ColumnsByName.GetCount()];int count=0;IValueSource keyList=ColumnsByName.GetKeyList();while(keyList.MoveNext())
                {string key=(string)keyList.GetCurrent();keys[count]=key;count++;}keys=StringUtil.Sort(keys);foreach(string sortedKey in keys)
                {IValueNode column=ColumnsByName.GetItem(sortedKey);context.GetResultItem().RemoveField("*");string columnName=column.GetValue("column");if(StringUtil.IsEmpty(columnName))
                        {columnName=column.GetValue("ColumnName");}
                    // text and missing types become string. date becomes string when any
                    // '||'-separated server format is hour, year or hour_minute (plain or strict),
                    // and datetime otherwise. For example, "strict_year||epoch_millis" gives
                    // string and "epoch_millis" gives datetime. Every other type is passed through
                    // as AddColumn stored it.
                    context.SetItemValue("ColumnName",columnName);context.SetItemValue("TableName",TableName);string typeName=StringUtil.IfEmpty(column.GetValue("type"),"");if(StringUtil2.EqualsIgnoreCase(typeName,"text")||StringUtil.IsEmpty(typeName))
                        {typeName="string";}
                    else if(StringUtil2.EqualsIgnoreCase(typeName,"date"))
                        {typeName="";string formats=StringUtil.IfEmpty(column.GetValue("other:serverformat"),"");string[] formatParts=StringUtil.Split(formats,true,"||");RecordList<string> stringFormats=new RecordList<string>();stringFormats.Add("hour");stringFormats.Add("strict_hour");stringFormats.Add("year");stringFormats.Add("strict_year");stringFormats.Add("hour_minute");stringFormats.Add("strict_hour_minute");for(int index=0;index<formatParts.Length;index++)
                                {if(stringFormats.Contains(formatParts[index]))
                                        {typeName="string";break;}}
                            // Mapped columns are never keys, never required and always writable.
                            // The generated description is used unless the column carries its own,
                            // such as the duplicate notice set by AddColumn.
                            if(StringUtil.IsEmpty(typeName))
                                {typeName="datetime";}}context.SetItemValue("DataTypeName",typeName);context.SetItemValue("IsKey","false");context.SetItemValue("Required","false");context.SetItemValue("IsReadOnly","false");context.SetItemValue("Description",!StringUtil.IsEmpty(column.GetValue("other:description"))?column.GetValue("other:description"):"This is a generated column, no description is available.");if(!StringUtil.IsEmpty(column.GetValue("other:xpath")))
                        {context.SetItemValue("other:xpath",column.GetValue("other:xpath"));}
                    // Each optional attribute below is copied only when non-empty. Because the
                    // result item was cleared at the top of the loop, a column that lacks an
                    // attribute pushes none.
                    if(!StringUtil.IsEmpty(column.GetValue("other:valueformat")))
                        {context.SetItemValue("other:valueformat",column.GetValue("other:valueformat"));}
                    if(!StringUtil.IsEmpty(column.GetValue("other:sourcefield")))
                        {context.SetItemValue("other:sourcefield",column.GetValue("other:sourcefield"));}
                    // AddColumn sets nestedfield only for children of nested properties, and it
                    // holds the nested parent's source field.
                    if(!StringUtil.IsEmpty(column.GetValue("other:nestedfield")))
                        {context.SetItemValue("other:nestedfield",column.GetValue("other:nestedfield"));}
                    // serverformat holds the mapping's format value, the same attribute the date
                    // check above splits on "||".
                    if(!StringUtil.IsEmpty(column.GetValue("other:serverformat")))
                        {context.SetItemValue("other:serverformat",column.GetValue("other:serverformat"));}
                    if(!StringUtil.IsEmpty(column.GetValue("other:analyzed")))
                        {context.SetItemValue("other:analyzed",column.GetValue("other:analyzed"));}
                    // flattenedarray and arraytype come from the array kind WalkNode passed to
                    // AddColumn.
                    if(!StringUtil.IsEmpty(column.GetValue("other:flattenedarray")))
                        {context.SetItemValue("other:flattenedarray",column.GetValue("other:flattenedarray"));}
                    if(!StringUtil.IsEmpty(column.GetValue("other:arraytype")))
                        {context.SetItemValue("other:arraytype",column.GetValue("other:arraytype"));}
                    // searchable is true for leaf columns, leaf array elements and childless
                    // listed array columns, and false for other aggregate columns.
                    if(!StringUtil.IsEmpty(column.GetValue("other:searchable")))
                        {context.SetItemValue("other:searchable",column.GetValue("other:searchable"));}
                    // fieldnames and fieldtypes are parallel ';'-separated lists of the property's
                    // multi-field subfields and their types.
                    if(!StringUtil.IsEmpty(column.GetValue("other:fieldnames")))
                        {context.SetItemValue("other:fieldnames",column.GetValue("other:fieldnames"));}
                    if(!StringUtil.IsEmpty(column.GetValue("other:fieldtypes")))
                        {context.SetItemValue("other:fieldtypes",column.GetValue("other:fieldtypes"));}
                    // estype keeps the raw Elasticsearch type even when DataTypeName was widened
                    // to string.
                    if(!StringUtil.IsEmpty(column.GetValue("other:estype")))
                        {context.SetItemValue("other:estype",column.GetValue("other:estype"));}
                    if(!StringUtil.IsEmpty(column.GetValue("other:fielddata")))
                        {context.SetItemValue("other:fielddata",column.GetValue("other:fielddata"));}
                    // One schema row is pushed per entry in ColumnsByName.
                    context.SetItemValue("@isschema","true");context.PushResult();}}
        /// <summary>
        /// Records a scalar mapping setting for the property being built. It does nothing once the
        /// table's mapping is complete and, for views, outside the mappings object. Quotes are
        /// stripped before the value is used. CurrentKey holds the name last passed to StartObject
        /// and decides which setting this is. Inside a multi-field subfield, only its type is kept,
        /// or before version 5 an index of not_analyzed, recorded as keyword.
        /// </summary>
        public void SetMappingProperty(string value)
        {if(!MappingComplete&&(!IsView||InMappings))
                {if(CurrentNode!=null)
                        {value=StringUtil.ReplaceAll(value,"\"","");if(!StringUtil.IsEmpty(CurrentSubField))
                                {if(CurrentKey.Equals("type"))
                                        {CurrentNode.AddPair(CurrentSubField,value);}
                                    else if(Elapsed<ElasticsearchConnection2.Version5&&StringUtil2.EqualsIgnoreCase(CurrentKey,"index"))
                                        {if(StringUtil2.EqualsIgnoreCase(value,"not_analyzed"))
                                                {CurrentNode.AddPair(CurrentSubField,"keyword");}}}
                            else
                                {if(CurrentKey.Equals("type"))
                                        {if(StringUtil2.EqualsIgnoreCase(value,"keyword"))
                                                {CurrentNode.SetDescription("string");CurrentNode.AddChild(false);}
                                            else if(IdentifyArrays&&StringUtil2.EqualsIgnoreCase(value,"nested")&&!ArrayColumns.ContainsKey(CurrentNode.GetElementName()))
                                                {try{CurrentNode.SetNodeKind(JsonNodeBase<ConnectionOptions>.ObjectNodeKind);}
                                                    catch(Exception){}
                                                // A nested property not listed in arraycolumns is
                                                // switched to the object kind when IdentifyArrays is
                                                // on, and errors in that switch are ignored. Only
                                                // data models other than 0 then record "nested"
                                                // through SetDescription. For the property itself,
                                                // keyword, a not_analyzed index, format and
                                                // fielddata are also stored on CurrentNode. Before
                                                // version 5, a fielddata format of "disabled" clears
                                                // the flag instead.
                                                if(DataModel!=0)
                                                        {CurrentNode.SetDescription(value);}}
                                            else{CurrentNode.SetDescription(value);}}
                                    else if(CurrentKey.Equals("format"))
                                        {if(Elapsed<ElasticsearchConnection2.Version5&&DocumentWriter.GetString(DocumentWriter.GetPosition()-2).Equals("fielddata"))
                                                {if(StringUtil2.EqualsIgnoreCase(value,"disabled"))
                                                        {CurrentNode.SetFlagged(false);}}
                                            else{CurrentNode.SetParent(value);}}
                                    else if(CurrentKey.Equals("index"))
                                        {if(StringUtil2.EqualsIgnoreCase(value,"not_analyzed"))
                                                {CurrentNode.AddChild(false);}}
                                    else if(Elapsed>=ElasticsearchConnection2.Version5&&CurrentKey.Equals("fielddata"))
                                        {CurrentNode.SetFlagged(StringUtil.ParseBool(value,false));}
                                    else if(Elapsed>=ElasticsearchConnection2.Version6&&CurrentNode.GetNodeKind().ToLower().Equals("join"))
                                        {int position=DocumentWriter.GetPosition()-2;if(StringUtil.IsEmpty(CurrentKey))
                                                {position--;}
                                            // Inside a join field on version 6 and later, the key
                                            // two tokens back (three when CurrentKey is empty) is
                                            // checked for "relations". For relations
                                            // {"question":"answer"} and JoinRelation "answer", the
                                            // token before the value, "question", becomes
                                            // ParentType.
                                            if(DocumentWriter.GetString(position).Equals("relations")&&StringUtil2.EqualsIgnoreCase(value,JoinRelation))
                                                {ParentType=DocumentWriter.GetString(position+1);}}}}
                    else
                        {if(DocumentWriter.GetString(DocumentWriter.GetPosition()-2).Equals("_parent"))
                                {ParentType=StringUtil.ReplaceAll(value,"\"","");}}}}
        /// <summary>
        /// Counterpart of StartObject. Depth drops for closed objects, and the current node returns
        /// to its parent when a field's properties object closes. Closing the root properties of
        /// the table's mapping sets MappingComplete so that later mappings are ignored. When
        /// parsing has not started, has finished or is outside a view's mappings, only Depth and
        /// the dynamic_templates flag are updated.
        /// </summary>
        public void EndObject(string name)
        {if(MappingComplete||(IsView&&!InMappings)||CurrentNode==null)
                {if((IsView&&!InMappings)||CurrentNode==null)
                        {Depth--;}
                    // Leaving dynamic_templates lets StartObject create the root node from a later
                    // properties object; properties inside templates are skipped.
                    if(InDynamicTemplates&&name.Equals("dynamic_templates"))
                        {InDynamicTemplates=false;}}
            else{try{if(Depth%2==PropertyDepthParity&&DocumentWriter.GetString(DocumentWriter.GetPosition()-1).Equals("properties"))
                            {CurrentNode=((JsonNodeBase<ConnectionOptions>)CurrentNode).GetParent();}
                        // A subfield ends when the object named CurrentSubField closes directly
                        // under fields. Later settings then apply to the property itself again.
                        if(Depth%2==PropertyDepthParity&&name.Equals(CurrentSubField)&&DocumentWriter.GetString(DocumentWriter.GetPosition()-1).Equals("fields"))
                            {CurrentSubField="";}
                        // For views, closing mappings at depth 2 stops recording until another
                        // mappings object opens. Otherwise, closing the root properties completes
                        // the mapping when the table name is three tokens back (version 6 and
                        // later) or one token back. On 6 and later, a "_default_" one token back
                        // discards the tree instead, so a following mapping is parsed afresh.
                        if(IsView&&Depth==2&&name.Equals("mappings"))
                            {InMappings=false;}
                        else if(((JsonNodeBase<ConnectionOptions>)CurrentNode).GetParent()==null&&name.Equals("properties"))
                            {if(Elapsed>=ElasticsearchConnection2.Version6&&DocumentWriter.GetString(DocumentWriter.GetPosition()-3).Equals(TableName))
                                     {if(DocumentWriter.GetString(DocumentWriter.GetPosition()-1).ToLower().Equals("_default_"))
                                                  {CurrentNode=null;}else{MappingComplete=true;}}
                            else if(DocumentWriter.GetString(DocumentWriter.GetPosition()-1).Equals(TableName))
                                    {MappingComplete=true;}}
                                // Depth is lowered only after the checks above, which compare the
                                // depth of the object being closed. Exceptions raised in this
                                // block are swallowed.
                                Depth--;}
                                    catch(Exception){}}}
        /// <summary>
        /// Array closings are ignored, so only objects move Depth.
        /// </summary>
        public void OnArrayEnd(string name)
        {}
        public void OnValue(string value)
        {}
        /// <summary>
        /// Tracks object nesting and grows the property tree. Depth stays -1 until a starting
        /// point: the json root for views, or the index's own object when UseIndexMapping is off.
        /// For tables, the first properties object resets Depth to 0.
        /// </summary>
        public void StartObject(string name)
        {try{ConnectionOptions node;if(Depth>=0)
                    {Depth++;}
                else if(IsView&&name.Equals("json"))
                        {Depth=0;}
                    // The cluster-wide mapping lists every index. The count starts only at the
                    // object named IndexName at writer position 2; earlier objects return before
                    // CurrentKey changes.
                    if(!UseIndexMapping&&Depth<0)
                        {if(DocumentWriter.GetPosition()!=2||!IndexName.Equals(name))
                                 {return;}Depth=0;}
                // After MappingComplete, objects are no longer inspected, though Depth above still
                // counts them.
                if(MappingComplete)
                    {return;}
                // Views record nothing until the mappings object at depth 2. Without a node, a
                // properties object outside dynamic_templates becomes the root object node. At
                // field parity, an object two tokens after "properties" becomes a new child node
                // and the current node. An object two tokens after "fields", itself under
                // "properties", names a multi-field subfield. A properties object inside a field
                // turns that field into an object node.
                if(IsView&&!InMappings)
                    {if(Depth==2&&name.Equals("mappings"))
                                 {InMappings=true;}
                    else
                    {return;}
                        }
                else if(CurrentNode==null)
                    {if(!InDynamicTemplates&&name.Equals("properties"))
                                {CurrentNode=new ConnectionOptions(JsonNodeBase<ConnectionOptions>.ObjectNodeKind,"root");if(!IsView)Depth=0;}
                    else if(name.Equals("dynamic_templates"))
                                {InDynamicTemplates=true;}}
                else if(Depth%2==PropertyDepthParity&&DocumentWriter.GetString(DocumentWriter.GetPosition()-2).Equals("properties"))
                                           {node=new ConnectionOptions(JsonNodeBase<ConnectionOptions>.DefaultNodeKind,name);node.SetParent(CurrentNode);CurrentNode.AddChild(node);CurrentNode=node;}
                    else if(Depth%2==PropertyDepthParity&&DocumentWriter.GetString(DocumentWriter.GetPosition()-2).Equals("fields")&&DocumentWriter.GetString(DocumentWriter.GetPosition()-4).Equals("properties"))
                        {CurrentSubField=name;}
                    else if(name.Equals("properties"))
                        {CurrentNode.SetNodeKind(JsonNodeBase<ConnectionOptions>.ObjectNodeKind);}
                // CurrentKey is updated for every object that gets past the early returns, so
                // SetMappingProperty sees the latest name.
                CurrentKey=name;}
            catch(LogException){}}private char PathDelimiter='.';internal bool IsView=false;internal string ParentType=null;internal string JoinField=null;internal bool UseIndexMapping=true;internal bool FlattenObjects=true;internal int FlattenArrays=0;internal bool IdentifyArrays=true;internal int PropertyDepthParity=1;internal int DataModel=0;internal bool UseFullyQualifiedNames=false;internal string[] JsonPaths=null;internal string[] ExcludedColumnPaths=null;internal int Depth=-1;internal bool MappingComplete=false;internal bool InMappings=false;internal bool InDynamicTemplates=false;internal string CurrentKey="";internal string CurrentSubField="";internal RecordList<string> PendingNames=new RecordList<string>();internal int PendingCount=0;internal bool PendingFlag=false;internal bool ScanFlag=false;internal RecordList<int> PendingIndexes=new RecordList<int>();internal ConnectionOptions CurrentNode=null;private bool InJsonPath=false;
        /// <summary>
        /// Starts fresh column and view tables and walks the tree from CurrentNode with empty
        /// prefixes and array kind 0. A null CurrentNode yields no mapped columns.
        /// </summary>
        private void BuildColumns(IScriptContext context)
        {ColumnsByName=new TypedHashtable<string,IValueNode>();ViewColumns=new TypedHashtable<string,IValueNode>();WalkNode(context,CurrentNode,"","","",0);}
        /// <summary>
        /// Turns each child of node into columns. columnPrefix and sourcePrefix are joined with
        /// PathDelimiter, and pathPrefix already ends in '/': under "address", child "city" gives
        /// column "address.city", path "address/city" and source field "address.city". arrayKind is
        /// 0 outside arrays, 1 in a plain array and 2 in a nested one. Objects with children are
        /// walked when FlattenObjects is on and otherwise become one string aggregate column.
        /// Leaves become searchable columns of their own type.
        /// </summary>
        private void WalkNode(IScriptContext context,ConnectionOptions node,string columnPrefix,string pathPrefix,string sourcePrefix,int arrayKind)
        {if(node==null)
                {return;}
            // When a node reached by recursion is a childless listed array column and arrays are
            // not flattened, it gets one aggregate column under its own name. The casts pick
            // JsonNodeBase's GetParent, GetChildren and GetNodeKind. The uncast calls fill
            // AddColumn's serverFormat, analyzed, fields and fieldData parameters in that order.
            if(ArrayColumns.ContainsKey(node.GetElementName())&&FlattenArrays<=0&&((JsonNodeBase<ConnectionOptions>)node).GetChildren().GetSize()==0)
                {AddColumn(context,node.GetElementName(),node.GetNodeKind(),"aggregate",node.GetElementName(),sourcePrefix,node.GetParent(),node.GetChildren(),node.GetTextValue(),arrayKind,false,!ViewColumns.ContainsKey(node.GetElementName()),node.ClearChildren(),((JsonNodeBase<ConnectionOptions>)node).GetParent().GetNodeKind().Equals("nested")?sourcePrefix:"");}
            // An excluded path drops the child together with its whole subtree.
            for(int index=0;index<((JsonNodeBase<ConnectionOptions>)node).GetChildren().GetSize();index++)
                {ConnectionOptions child=node.GetChild(index);string columnName=(!StringUtil.IsEmpty(columnPrefix)?columnPrefix+PathDelimiter:"")+child.GetElementName();string path=pathPrefix+child.GetElementName();string sourceField=(!StringUtil.IsEmpty(sourcePrefix)?sourcePrefix+PathDelimiter:"")+child.GetElementName();if(IsExcludedPath(path))
                        {continue;}
                    // In data model 2, only the branch leading to the first JSON path is entered,
                    // and nothing outside it becomes a column. On the path itself InJsonPath is
                    // set, so its descendants skip this block, and their names restart from an
                    // empty prefix. In data model 1, an exact JSON path is walked in place of its
                    // own column, with fully qualified names only when requested.
                    if(JsonPaths!=null)
                        {if(DataModel==2&&!InJsonPath)
                                    {if(JsonPaths[0].StartsWith(path))
                                                 {if(JsonPaths[0].Equals(path))
                                                          {InJsonPath=true;}WalkNode(context,child,"",path+"/",sourceField,0);InJsonPath=false;}continue;}
                        else if(DataModel==1)
                                    {if(IsJsonPath(path))
                                                 {WalkNode(context,child,UseFullyQualifiedNames?sourceField:"",path+"/",sourceField,0);continue;}}}
            // Names collide case-insensitively. Data model 1 first tries tails of the path,
            // normalised with PathDelimiter. Otherwise, unless a view is reusing an existing view
            // column, a numeric suffix is added: with "name" and "name_1" taken, the column
            // becomes "name_2".
            Boolean duplicate=false;if(ColumnsByName.ContainsKey(columnName.ToLower()))
                                {Boolean renamed=false;if(DataModel==1)
                                              {string remaining=path.ToLower();while(remaining.IndexOf('/')>-1)
                                                            {int slash=remaining.LastIndexOf('/');remaining=StringUtil2.Substring(remaining,0,slash);string candidate=ColumnWriter.NormalizeName(StringUtil2.SubstringFrom(path,slash+1),PathDelimiter);if(!ColumnsByName.ContainsKey(candidate))
                                                                               {columnName=candidate;renamed=true;break;}}}if(!(IsView&&ViewColumns.ContainsKey(columnName))&&!renamed)
                                         {int suffix=1;while(!renamed)
                                                      {string indexed=columnName+"_"+suffix;if(!ColumnsByName.ContainsKey(indexed.ToLower()))
                                                                     {columnName=indexed;renamed=true;}
                                                         // The suffix grows from 1 until the lower-case name
                                                         // is unused.
                                                         suffix++;}
                    // duplicate makes AddColumn write the indexed-name description; it is set even
                    // when a view column is reused.
                    duplicate=true;
                }
                    }
                // Arrays, nested properties and listed array columns first get one aggregate
                // column for the whole value. Its arrayKind is 2 for nested and 1 otherwise, and
                // it is searchable only when it is a listed array column without children.
                // Elements are expanded only when the walk is not already inside an array.
                if((((JsonNodeBase<ConnectionOptions>)child).GetNodeKind()==JsonNodeBase<ConnectionOptions>.ArrayNodeKind)||child.GetNodeKind().Equals("nested")||ArrayColumns.ContainsKey(sourceField))
                    {AddColumn(context,columnName,child.GetNodeKind(),"aggregate",path,sourceField,child.GetParent(),child.GetChildren(),child.GetTextValue(),child.GetNodeKind().Equals("nested")?2:1,ArrayColumns.ContainsKey(sourceField)&&((JsonNodeBase<ConnectionOptions>)child).GetChildren().GetSize()==0,duplicate,child.ClearChildren(),((JsonNodeBase<ConnectionOptions>)child).GetParent().GetNodeKind().Equals("nested")?sourcePrefix:"");if(arrayKind!=2&&arrayKind!=1)
                                 {int childArrayKind=1;if(child.GetNodeKind().Equals("nested"))
                                                  {childArrayKind=2;}
                                  // A period notation path replaces the array path in the element
                                  // paths built below.
                                  if(PeriodNotationColumns.ContainsKey(columnName))
                        {path=PeriodNotationColumns.GetItem(columnName);}
                                  // Element i is named column+delimiter+i and read from path[i].
                                  // Object elements are walked, or kept as one aggregate column
                                  // without FlattenObjects, and leaf elements become searchable
                                  // columns. With FlattenArrays 2 and leaf "tags", the columns are
                                  // "tags.0" at "tags[0]" and "tags.1" at "tags[1]". A value of 0
                                  // or less adds no elements.
                                  for(int item=0;item<FlattenArrays;item++)
                        {if(((JsonNodeBase<ConnectionOptions>)child).GetChildren().GetSize()>0)
                                   {if(FlattenObjects)
                                                {WalkNode(context,child,columnName+PathDelimiter+item,path+"["+item+"]/",sourceField,childArrayKind);}else
                                        {AddColumn(context,columnName+PathDelimiter+item,child.GetNodeKind(),"aggregate",path+"["+item+"]",sourceField,child.GetParent(),child.GetChildren(),child.GetTextValue(),childArrayKind,false,duplicate,child.ClearChildren(),((JsonNodeBase<ConnectionOptions>)child).GetParent().GetNodeKind().Equals("nested")?sourcePrefix:"");}}else
                            {AddColumn(context,columnName+PathDelimiter+item,child.GetNodeKind(),"",path+"["+item+"]",sourceField,child.GetParent(),child.GetChildren(),child.GetTextValue(),childArrayKind,true,duplicate,child.ClearChildren(),((JsonNodeBase<ConnectionOptions>)child).GetParent().GetNodeKind().Equals("nested")?sourcePrefix:"");}}
            }}
                else if(((JsonNodeBase<ConnectionOptions>)child).GetNodeKind()==JsonNodeBase<ConnectionOptions>.ObjectNodeKind)
                    {if(FlattenObjects&&((JsonNodeBase<ConnectionOptions>)child).GetChildren().GetSize()>0)
                                 {WalkNode(context,child,columnName,path+"/",sourceField,arrayKind);}else
                            {AddColumn(context,columnName,"string","aggregate",path,sourceField,child.GetParent(),child.GetChildren(),child.GetTextValue(),arrayKind,false,duplicate,child.ClearChildren(),((JsonNodeBase<ConnectionOptions>)child).GetParent().GetNodeKind().Equals("nested")?sourcePrefix:"");}}
            else
                    {AddColumn(context,columnName,child.GetNodeKind(),"",path,sourceField,child.GetParent(),child.GetChildren(),child.GetTextValue(),arrayKind,true,duplicate,child.ClearChildren(),((JsonNodeBase<ConnectionOptions>)child).GetParent().GetNodeKind().Equals("nested")?sourcePrefix:"");}}
        }
        /// <summary>
        /// Exact, case-sensitive match against any JSON path, and false when none are set. Paths
        /// are slash-separated and have no leading '/'.
        /// </summary>
        private bool IsJsonPath(string path)
        {if(JsonPaths==null||JsonPaths.Length==0)
                {return false;}
            for(int index=0;index<JsonPaths.Length;index++)
                {if(path.Equals(JsonPaths[index]))
                        {return true;}}
            return false;}
        /// <summary>
        /// The same exact matching is used for excluded paths. WalkNode checks it first, so an
        /// excluded object hides every descendant.
        /// </summary>
        private bool IsExcludedPath(string path)
        {if(ExcludedColumnPaths==null||ExcludedColumnPaths.Length==0)
                {return false;}
            for(int index=0;index<ExcludedColumnPaths.Length;index++)
                {if(path.Equals(ExcludedColumnPaths[index]))
                        {return true;}}
            return false;}
        /// <summary>
        /// Creates or merges one schema column and registers it. For a view, a name already seen in
        /// another index is merged: differing types widen to string, and a non-empty value format
        /// overrides the stored one. A join property produces no column and only records JoinField,
        /// which Apply uses for the parent-id xpath.
        /// </summary>
        private void AddColumn(IScriptContext context,string columnName,string esType,string valueFormat,string path,string sourceField,string serverFormat,bool analyzed,TypedHashtable<string,string> fields,int arrayKind,bool searchable,bool duplicate,bool fieldData,string nestedField)
        {IValueNode column;if(IsView&&ViewColumns.ContainsKey(columnName))
                {column=ViewColumns.GetItem(columnName);if(!column.GetValue("type").Equals(esType))
                        {column.SetValue("type","string");}
                    if(!StringUtil.IsEmpty(valueFormat))
                        {column.SetValue("other:valueformat",valueFormat);}
                }
            else
                {if(StringUtil2.EqualsIgnoreCase(esType,"join"))
                        {JoinField=sourceField;return;}
                    // A _range type becomes two bound columns typed with the last six characters
                    // removed. For "age" of integer_range, this gives "age_gte" and "age_lte" of
                    // integer at "age/gte" and "age/lte".
                    column=context.CreateItem();if(esType.ToLower().EndsWith("_range"))
                            {AddColumn(context,columnName+"_gte",StringUtil2.Substring(esType,0,esType.Length-6),valueFormat,path+"/gte",sourceField,serverFormat,analyzed,fields,arrayKind,searchable,duplicate,fieldData,nestedField);AddColumn(context,columnName+"_lte",StringUtil2.Substring(esType,0,esType.Length-6),valueFormat,path+"/lte",sourceField,serverFormat,analyzed,fields,arrayKind,searchable,duplicate,fieldData,nestedField);return;}
                    // geo_point becomes a string aggregate. geo_shape is recorded in
                    // GeoShapeColumns, and with FlattenObjects it gets no column here. Types
                    // ending in _float map to float. Names accepted by
                    // SqlSchemaHelper.IsKnownTypeName are kept unless the column is an aggregate,
                    // and anything else is a string.
                    column.SetValue("other:estype",esType);if(StringUtil2.EqualsIgnoreCase(esType,"geo_point"))
                                {column.SetValue("type","string");column.SetValue("other:valueformat","aggregate");}
                        else if(StringUtil2.EqualsIgnoreCase(esType,"geo_shape"))
                                {GeoShapeColumns.Put(columnName,esType);if(FlattenObjects)
                                        {return;}column.SetValue("type","string");column.SetValue("other:valueformat","aggregate");}
                        else if(esType.ToLower().EndsWith("_float"))
                                {column.SetValue("type","float");column.SetValue("other:valueformat",valueFormat);}
                        else if(SqlSchemaHelper.IsKnownTypeName(esType)&&!StringUtil.CompareText(valueFormat,"aggregate"))
                                {column.SetValue("type",esType);column.SetValue("other:valueformat",valueFormat);}
                        else{column.SetValue("type","string");column.SetValue("other:valueformat",valueFormat);}
                    // column holds the final name that Apply reads back; nestedfield is set only
                    // under nested parents.
                    column.SetValue("column",columnName);if(!StringUtil.IsEmpty(nestedField))
                            {column.SetValue("other:nestedfield",nestedField);}
                        // A period notation column gets two comma-separated xpaths under _source:
                        // the real path and the configured alternative.
                        if(PeriodNotationColumns.ContainsKey(columnName))
                            {column.SetValue("other:xpath","_source/"+path+",_source/"+PeriodNotationColumns.GetItem(columnName));}
                        else
                            {column.SetValue("other:xpath","_source/"+path);}
                        // Nested arrays get arraytype "nested". Plain arrays get "primitive" only
                        // on aggregate columns. Only kind 0 is marked as not flattened.
                        column.SetValue("other:sourcefield",sourceField);column.SetValue("other:serverformat",serverFormat);column.SetValue("other:analyzed",analyzed?"true":"false");if(arrayKind==2)
                            {column.SetValue("other:arraytype","nested");column.SetValue("other:flattenedarray","true");}
                        else if(arrayKind==1)
                            {if(StringUtil.CompareText(valueFormat,"aggregate"))
                                            {column.SetValue("other:arraytype","primitive");}column.SetValue("other:flattenedarray","true");}
                        else
                            {column.SetValue("other:flattenedarray","false");}column.SetValue("other:searchable",searchable?"true":"false");column.SetValue("other:fielddata",fieldData?"true":"false");if(duplicate)
                            {column.SetValue("other:description","This is a generated column.  A duplicate column with the same name was found, so the column name was indexed.");}SqlTextBuilder names=new SqlTextBuilder();SqlTextBuilder types=new SqlTextBuilder();IValueSource keyList=fields.GetKeyList();while(keyList.MoveNext())
                            {string key=(string)keyList.GetCurrent();if(names.GetLength()>0)
                                        {names.Append(";");types.Append(";");}
                    // Names and types are appended in the same order with ';' between them, so the
                    // two lists stay aligned. Subfields raw (keyword) and en (text) give "raw;en"
                    // and "keyword;text".
                    names.Append(key);types.Append(fields.GetItem(key));}
                        column.SetValue("other:fieldnames",names+"");column.SetValue("other:fieldtypes",types+"");}
            // New and merged columns both end here. ColumnsByName is keyed in lower case for the
            // collision checks in WalkNode. ViewColumns keeps the exact name that AddColumn looks
            // up for later indices of a view.
            ColumnsByName.Put(columnName.ToLower(),column);if(IsView)
                {ViewColumns.Put(columnName,column);}}
    }
}
