/*
 * Turns parsed SQL statements and commands into server requests and wraps the replies as result
 * sets, with one ResultSetFactoryBase subclass per operation. Each CreateResultSet picks a
 * documentWriter and usually copies its header and footer bytes into a ReadRequest. It then reads
 * the reply through a ChunkedReader, built from a reader factory that names the reply fields as
 * PathNode paths. When the writer is given the statement, Initialize runs before the bytes are
 * fetched. The row-based insert, update and delete commands take their rows from the connection's
 * cache, clear its LastResultInfo entry first, and write per-row outcomes back through
 * LastResultInfoBuilder.
 */
using System;
using EvdeFen.Sql;
namespace MongoDbProvider
{internal sealed class FindCommand2 : ResultSetFactoryBase
{public FindCommand2(IDataConnection dataConnection,ServerConnection serverConnection,SqlStatement sqlStatement,QueryParameterCollection parameters):base(dataConnection,serverConnection,sqlStatement,parameters)
{}protected internal override IResultSet CreateResultSet()
{TextBuffer errors=new TextBuffer();
// The pipeline builder adds any problems to errors while it writes. The buffer is checked only
// after the header and footer bytes have been fetched below, so a failure stops the method before
// any reply is read.
documentWriter=new AggregatePipelineBuilder(connection,connectionSettings,errors);
queryState=new ReadRequest(collectionName,MessageBuilder.CommandCollection,connectionSettings.SlaveOk);
queryState.MaxRows=-1;
// Cursor-style replies are used from API version 3.5 on. For example, 3.4 gives false, while 3.5,
// 3.6 and 4.0 give true. The choice decides whether rows are read under cursor.firstBatch or under
// result.
bool useCursor=(connectionSettings.ApiVersion.Major==3 && connectionSettings.ApiVersion.Minor>=5)||(connectionSettings.ApiVersion.Major>3);
TableReference resultTable;
bool isCursorReply=false;
if(useCursor)
{resultTable=TableReference.ParseTableName(new SqlTable(MessageBuilder.CommandCollection+".cursor.firstBatch"));
isCursorReply=true;
}else
{resultTable=TableReference.ParseTableName(new SqlTable(MessageBuilder.CommandCollection+".result"));
}SqlSelectStatement select=new SqlSelectStatement();
SqlCollection<SqlColumn> columns=new SqlCollection<SqlColumn>();
// Builds the flat output column list that FieldMapping sees. An aliased column is named by its
// alias. Otherwise the name is parsed as a path, using "," and the first character of
// PeriodsSeparator as delimiters, and rebuilt as a single path string joined by "_".
foreach(SqlColumn column in statement.GetColumns())
{SqlColumn mapped;
if(column.HasAlias())
{mapped=new SqlGeneralColumn(column.GetAlias());
}else
{PathNode path=PathNode.ParseDelimited(column.GetAlias(),column.GetColumnName(),",",connectionSettings.PeriodsSeparator[0]);
mapped=new SqlGeneralColumn(PathNode.BuildPathString(path,"_"));
}columns.Add(mapped);
}select.SetColumns(columns);
select.SetTable(statement.GetTable());
// The mapping splits the select into its own columns and joined columns. rowReader is used only by
// the non-cursor ChunkedReader path; the cursor path builds its own readers from
// mapping.OwnColumns.
FieldMapping mapping=FieldMapping.BuildMapping(select);
rowReader=new MultiRootReaderFactory(connectionSettings,resultTable.NamespacePath,mapping.OwnColumns,mapping.JoinedColumns);
// Initialize must run before GetHeaderBytes and GetFooterBytes, because both read what the builder
// derived from the statement.
documentWriter.Initialize(statement);
queryState.HeaderBytes=documentWriter.GetHeaderBytes();
queryState.Payload=documentWriter.GetFooterBytes();
if(errors.GetLength()>0)
{throw MessageResources.CreateException(null,"Failed to write bson, {0}",new object[]{errors.ToString()});
}catalogReader=new DefaultColumnReader(clientContext,connection.GetCatalogName());
// Column metadata is built from the statement columns, so the empty-limit, aggregate and normal
// results all share the same shape.
ColumnInfo[] columnInfos=BuildColumnInfos(select);
IResultSet result;
// A LIMIT of 0 returns the columns with no rows, and no cursor or reader is created.
if(0==((SqlQueryStatement)statement).GetLimit())
{result=new EmptyResultSet(columnInfos);
}else
{for(int i=0;isCursorReply && i<mapping.OwnColumns.Length;i++)
{mapping.OwnColumns[i].Index=i+ReplyFields.Length;
}ReaderFactory firstBatchReader=new MultiRootReaderFactory(connectionSettings,FirstBatchRoot,mapping.OwnColumns,ReplyFields);
ReaderFactory nextBatchReader=new MultiRootReaderFactory(connectionSettings,NextBatchRoot,mapping.OwnColumns,ReplyFields);
IRecordCursor cursor;
if(isCursorReply)
{cursor=new KeyPageResultSet(clientContext,queryState,statement.GetTable().GetName(),firstBatchReader,nextBatchReader,ReplyFields.Length-1);
}else
{cursor=new ChunkedReader(clientContext,queryState,rowReader);
}if(cursor.GetRowCount()==0 && SqlHelpers.HasFormulaColumnNamed((SqlQueryStatement)statement,SqlHelpers.AggregateNames) && ((SqlQueryStatement)statement).GetGroupBy().Size()==0)
{ResultBatch batch=new ResultBatch(columnInfos);
batch.Rows.Add(DataSourceFactory.CreateSource());
result=new DataResultSet(batch);
}else
{if(isCursorReply)
{result=new OffsetResultSet(columnInfos,(KeyPageResultSet)cursor,ReplyFields.Length,valueConverter,connectionSettings);
}else
{result=new StreamResultSet(columnInfos,cursor,valueConverter,connectionSettings);
}}}return result;
}private ColumnInfo[] BuildColumnInfos(SqlSelectStatement select)
{SqlCollection<SqlColumn> plainColumns=new SqlCollection<SqlColumn>();
foreach(SqlColumn column in statement.GetColumns())
{SqlColumn plain=column;
if(column is SqlFormulaColumn)
{SqlFormulaColumn formula=(SqlFormulaColumn)column;
// MIN, MAX and SUM take the type of their argument, so the formula is replaced by its first
// argument column carrying the formula's alias. For example, SUM(price) AS total becomes the
// column price aliased total. COUNT, COUNT_DISTINCT and AVG get fixed types later, so they are
// dropped from the catalog query.
if(StringUtil.EqualsIgnoreCase("MIN",column.GetColumnName()) || StringUtil.EqualsIgnoreCase("MAX",column.GetColumnName()) || StringUtil.EqualsIgnoreCase("SUM",column.GetColumnName()))
{SqlColumn argument=(SqlColumn)formula.GetParameters().Get(0);
plain=new SqlGeneralColumn(argument.GetColumnName(),formula.GetAlias());
}else if(StringUtil.EqualsIgnoreCase("COUNT",column.GetColumnName()) || StringUtil.EqualsIgnoreCase("COUNT_DISTINCT",column.GetColumnName()))
{plain=null;
}else if(StringUtil.EqualsIgnoreCase("AVG",column.GetColumnName()))
{plain=null;
}}if(plain!=null)
{plainColumns.Add(plain);
}}select.SetColumns(plainColumns);
ColumnInfo[] sourceInfos=new ColumnInfo[0];
// With no plain columns left (for example, SELECT COUNT(*) only), the catalog is not queried and
// sourceInfos stays empty.
if(plainColumns.Size()>0)
{sourceInfos=catalogReader.GetColumnsByValue(collectionName,select);
}ColumnInfo[] infos=new ColumnInfo[statement.GetColumns().Size()];
for(int i=0;i<infos.Length;i++)
{SqlColumn column=statement.GetColumns().Get(i);
// AVG always reports a double type through both the SystemDataType and the source BSON type
// attributes, whatever type its argument has.
if(StringUtil.EqualsIgnoreCase("AVG",column.GetColumnName()) && (column is SqlFormulaColumn))
{int[] sizeInfo=ColumnTypeNames.GetSizeInfo(8,null,null);
ParameterMap attributes=new ParameterMap();
attributes.Set("SystemDataType","double");
attributes.Set("__SOURCE_BSON_TYPE_NAME","double");
MetaInfo avgInfo=new MetaInfo(i,connection.GetCatalogName(),collectionName,statement.GetTableName(),statement.GetTable().GetAlias(),column.GetColumnName(),column.GetAlias(),8,0,sizeInfo[0],sizeInfo[1],sizeInfo[2],false,false,false,false,true,false,false,null,null,InfoUtilities.CreateExtraInfo(null,attributes));
infos[i]=avgInfo;
}else if((StringUtil.EqualsIgnoreCase("COUNT",column.GetColumnName()) || StringUtil.EqualsIgnoreCase("COUNT_DISTINCT",column.GetColumnName())) && (column is SqlFormulaColumn))
{int[] sizeInfo=ColumnTypeNames.GetSizeInfo(11,null,null);
ParameterMap attributes=new ParameterMap();
attributes.Set("SystemDataType","integer");
attributes.Set("__SOURCE_BSON_TYPE_NAME","double");
MetaInfo countInfo=new MetaInfo(i,connection.GetCatalogName(),collectionName,statement.GetTableName(),statement.GetTable().GetAlias(),column.GetColumnName(),column.GetAlias(),11,0,sizeInfo[0],sizeInfo[1],sizeInfo[2],false,false,false,false,true,false,false,null,null,InfoUtilities.CreateExtraInfo(null,attributes));
infos[i]=countInfo;
}else if((StringUtil.EqualsIgnoreCase("MIN",column.GetColumnName()) || StringUtil.EqualsIgnoreCase("MAX",column.GetColumnName()) || StringUtil.EqualsIgnoreCase("SUM",column.GetColumnName())) && (column is SqlFormulaColumn))
{SqlColumn argument=(SqlColumn)((SqlFormulaColumn)column).GetParameters().Get(0);
ColumnInfo match=null;
foreach(ColumnInfo candidate in sourceInfos)
{if(StringUtil.EqualsIgnoreCase(argument.GetColumnName(),candidate.GetColumnName()) && StringUtil.EqualsIgnoreCase(column.GetAlias(),candidate.GetColumnAlias()))
{match=candidate;
break;
}}if(match!=null)
{infos[i]=SqlHelpers.ToMetaInfo(i,match);
}else
{infos[i]=SqlHelpers.ToMetaInfo(i,new ColumnInfo(column.GetColumnName(),column.GetAlias()));
}}else
{ColumnInfo match=null;
// Other columns are matched by alias alone, and the first candidate with that alias wins.
foreach(ColumnInfo candidate in sourceInfos)
{if(StringUtil.EqualsIgnoreCase(column.GetAlias(),candidate.GetColumnAlias()))
{match=candidate;
break;
}}if(match!=null)
{infos[i]=SqlHelpers.ToMetaInfo(i,match);
}else
{infos[i]=SqlHelpers.ToMetaInfo(i,new ColumnInfo(column.GetColumnName(),column.GetAlias()));
}}}return infos;
}private static PathNode[] ReplyFields=PathNode.ParseDotRecords("ok, code, errmsg, cursor.id","ok, code, errmsg, cursor.id");
/// <summary>
/// The first reply holds its rows under cursor.firstBatch and later batch replies under
/// cursor.nextBatch, so each reader gets its own root.
/// </summary>
private static PathNode FirstBatchRoot=PathNode.ParseRecord("cursor.firstBatch","cursor.firstBatch");
private static PathNode NextBatchRoot=PathNode.ParseRecord("cursor.nextBatch","cursor.nextBatch");
}internal sealed class CountCommand : ResultSetFactoryBase
{public CountCommand(IDataConnection dataConnection,ServerConnection serverConnection,SqlStatement sqlStatement,QueryParameterCollection parameters):base(dataConnection,serverConnection,sqlStatement,parameters)
{}protected internal override IResultSet CreateResultSet()
{documentWriter=new CountQueryBuilder(connection,connectionSettings);
queryState=new ReadRequest(collectionName,MessageBuilder.CommandCollection,connectionSettings.SlaveOk);
queryState.MaxRows=-1;
// The count builder is initialized before its bytes are fetched, and the reply is read at once
// rather than streamed.
documentWriter.Initialize(statement);
queryState.HeaderBytes=documentWriter.GetHeaderBytes();
queryState.Payload=documentWriter.GetFooterBytes();
PathNode replyFields=PathNode.ParseRecord("ok, code, errmsg,n","ok, code, errmsg,n");
ReaderFactory factory=new SingleRootReaderFactory(connectionSettings,replyFields);
ChunkedReader reader=new ChunkedReader(clientContext,queryState,factory);
reader.Advance();
// string.Concat turns a null n into an empty string rather than throwing, and any numeric n
// becomes its ToString text. For example, a double 5 gives "5".
string count=string.Concat(reader.GetFieldValue(replyFields.GetIndex("n")));
// The reader is released before the single-row result is built, because the count value has
// already been copied out.
reader.ReleaseAll();
SqlColumn column=statement.GetColumns().Get(0);
// The count column is named after the statement's first column and its alias.
MetaInfo countInfo=new MetaInfo(-1,"",collectionName,table.GetName(),table.GetAlias(),column.GetColumnName(),column.GetAlias(),11,0,ColumnTypeNames.GetDefaultSize(11),0,0,false,false,false,true,true,false,false,null,null,null);
ResultBatch batch=new ResultBatch(new MetaInfo[]{countInfo});
ResultRow row=DataSourceFactory.CreateSource();
row.Put(countInfo.GetColumnName(),count);
batch.Rows.Add(row);
return new DataResultSet(batch);
}}internal sealed class DocumentQueryCommand : ResultSetFactoryBase
{private readonly ParsedCommand command;
public DocumentQueryCommand(IDataConnection dataConnection,ServerConnection serverConnection,ParsedCommand parsedCommand):base(dataConnection,serverConnection,null,null)
{command=parsedCommand;
}protected internal override IResultSet CreateResultSet()
{documentWriter=new JsonQueryBuilder(connection,connectionSettings,clientContext,command);
MetadataProviderBase metadata=new MetaInfoProvider(clientContext,connection.GetCatalogName(),command);
ReadRequest request;
SqlTable target=new SqlTable(command.GetArguments().GetAt(0));
// The request targets the table named by the command's first argument. Field paths come from the
// inferred columns, not from the statement.
request=new ReadRequest(collectionName,target.GetName(),connectionSettings.SlaveOk);
ColumnInfo[] columnInfos=null;
if(((FindCommand3)command).IsJsonOutput())
{columnInfos=new ColumnInfo[]{new MetaInfo(-1,null,null,null,null,"DOCUMENT","DOCUMENT",16,0,2000,0,0,false,false,false,true,true,false,false,null,null,null)};
rowReader=new EmptyReaderFactory(connectionSettings);
}else
{columnInfos=metadata.GetColumnsByValue(collectionName,command);
SqlStatement select=StatementBuilder.BuildSelect(columnInfos,target);
// The column names of the generated select become the dot-separated field paths that the reader
// extracts.
rowReader=new SingleRootReaderFactory(connectionSettings,PathNode.BuildFromColumns(select.GetColumns(),"."[0]));
}request.HeaderBytes=documentWriter.GetHeaderBytes();
request.Payload=documentWriter.GetFooterBytes();
IResultSet result=new StreamResultSet(columnInfos,new ChunkedReader(clientContext,request,rowReader),valueConverter,connectionSettings);
return result;
}}internal sealed class StatementBuilder
{public static SqlStatement BuildSelect(ColumnInfo[] columnInfos,SqlTable target)
{SqlSelectStatement select=new SqlSelectStatement();
SqlCollection<SqlColumn> columns=new SqlCollection<SqlColumn>();
for(int i=0;i<columnInfos.Length;i++)
{ColumnInfo info=columnInfos[i];
columns.Add(new SqlGeneralColumn(info.GetColumnName()));
}select.SetColumns(columns);
select.SetTable(target);
return select;
}public static SqlTable ConcatToTable(ItemList<string> parts,string separator)
{TextBuffer name=new TextBuffer();
ItemEnumerator<string> enumerator=parts.CreateEnumerator();
try
{while(enumerator.MoveNext())
{string part=enumerator.get_Current();
if(name.GetLength()>0)
{name.Append(separator);
}name.Append(part);
}}finally
{if(enumerator!=null)
{enumerator.Dispose();
}}SqlTable result=new SqlTable(name.ToString());
return result;
}}internal sealed class TableScanCommand : ResultSetFactoryBase
{private readonly ParsedCommand command;
public TableScanCommand(IDataConnection dataConnection,ServerConnection serverConnection,ParsedCommand parsedCommand):base(dataConnection,serverConnection,null,null)
{command=parsedCommand;
}protected internal override IResultSet CreateResultSet()
{documentWriter=new JsonQueryBuilder(connection,connectionSettings,clientContext,command);
MetadataProviderBase metadata=new MetaInfoProvider(clientContext,connection.GetCatalogName(),command);
ColumnInfo[] columnInfos=metadata.GetColumnsByValue(collectionName,command);
ReadRequest request;
// The command arguments are rejoined with the configured separator and parsed. The request goes to
// the parsed DatabaseName, and rows are read under its NamespacePath.
SqlTable target=StatementBuilder.ConcatToTable(command.GetArguments(),connectionSettings.PeriodsSeparator);
TableReference reference=TableReference.ParseTableName(target);
request=new ReadRequest(collectionName,reference.DatabaseName,connectionSettings.SlaveOk);
FieldMapping mapping=FieldMapping.BuildMapping(StatementBuilder.BuildSelect(columnInfos,target));
rowReader=new MultiRootReaderFactory(connectionSettings,reference.NamespacePath,mapping.OwnColumns,mapping.JoinedColumns);
request.HeaderBytes=documentWriter.GetHeaderBytes();
request.Payload=documentWriter.GetFooterBytes();
IResultSet streamResult=new StreamResultSet(columnInfos,new ChunkedReader(clientContext,request,rowReader),valueConverter,connectionSettings);
IResultSet result=streamResult;
return result;
}}internal sealed class InsertIdCommand : ResultSetFactoryBase
{protected internal InsertIdCommand(IDataConnection dataConnection,ServerConnection serverConnection,SqlStatement sqlStatement,QueryParameterCollection parameters):base(dataConnection,serverConnection,sqlStatement,parameters)
{}protected internal override IResultSet CreateResultSet()
{bool hasId=false;
SqlColumn idColumn=null;
foreach(SqlColumn column in statement.GetColumns())
{if(StringUtil.EqualsIgnoreCase("_id",column.GetColumnName()))
{hasId=true;
idColumn=column;
break;
}}if(!hasId && connectionSettings.GenerateId)
{string newId=SqlHelpers.NewSequentialId();
idColumn=new SqlGeneralColumn("_id",new SqlValueExpression(new SqlValue(SqlValueType.STRING,newId)));
idColumn.SetMetadata(idColumnMeta);
statement.GetColumns().Add(idColumn);
}TextBuffer errors=new TextBuffer();
documentWriter=new InsertCommand3(connection,connectionSettings,new ResultRow[0],errors);
documentWriter.Initialize(statement);
ReadRequest request=new ReadRequest(base.collectionName,MessageBuilder.CommandCollection,connectionSettings.SlaveOk);
request.MaxRows=-1;
request.HeaderBytes=documentWriter.GetHeaderBytes();
request.Payload=documentWriter.GetFooterBytes();
if(errors.GetLength()>0)
{throw MessageResources.CreateException(null,"Failed to write bson, {0}",new object[]{errors.ToString()});
}ResultRow row=DataSourceFactory.CreateSource();
// The returned row holds the supplied or generated _id. If neither exists, the row stays empty.
// resultBatch is a per-instance field, so each call adds one more row.
if(idColumn!=null)
{row.Put("_id",idColumn.GetValueExpr().Evaluate().GetValueAsString(""));
}resultBatch.Rows.Add(row);
ReaderFactory factory=new SingleRootReaderFactory(connectionSettings,PathNode.ParseRecord("ok, n, writeErrors.0.index, writeErrors.0.code, writeErrors.0.errmsg","ok, n, writeErrors.0.index, writeErrors.0.code, writeErrors.0.errmsg"));
ChunkedReader reader=new ChunkedReader(clientContext,request,factory);
reader.Advance();
// Only the first write error is read, at positions 2 to 4 of the reply fields. When the reply has
// no writeErrors, errorIndex is null and no exception is thrown.
string errorIndex=(reader.GetFieldValue(2)!=null)?string.Concat(reader.GetFieldValue(2)):null;
string errorCode=string.Concat(reader.GetFieldValue(3));
string errorMessage=string.Concat(reader.GetFieldValue(4));
reader.ReleaseAll();
if(!StringUtil.IsEmpty(errorIndex))
{throw MessageResources.CreateException(null,"Error Message: index:{0}, code:{1}, errmsg: \"{2}\".",new object[]{errorIndex,errorCode,errorMessage});
}IResultSet result=new DataResultSet(resultBatch);
return result;
}private readonly ResultBatch resultBatch=new ResultBatch(new ColumnInfo[]{new ColumnInfo(0,new ColumnInfo("_id",16,2000))});
private static ColumnInfo idColumnInfo=null;
private static SqlColumnMeta idColumnMeta=null;
/// <summary>
/// extraInfo alternates keys and values, tagging the generated _id with bson:ObjectId for both
/// SystemDataType and the source BSON type.
/// </summary>
static InsertIdCommand()
{ItemList<string> extraInfo=new ItemList<string>();
extraInfo.Add("SystemDataType");
extraInfo.Add("bson:ObjectId");
extraInfo.Add("__SOURCE_BSON_TYPE_NAME");
extraInfo.Add("bson:ObjectId");
idColumnInfo=new ColumnInfo(0,null,null,null,"_id",16,0,2000,0,0,false,false,false,false,false,false,false,null,null,extraInfo);
idColumnMeta=new SqlColumnMeta(idColumnInfo);
}}internal sealed class ValueCommand : ResultSetFactoryBase
{protected internal ValueCommand(IDataConnection dataConnection,ServerConnection serverConnection,SqlStatement sqlStatement,QueryParameterCollection parameters):base(dataConnection,serverConnection,sqlStatement,parameters)
{}protected internal override IResultSet CreateResultSet()
{ResultRow row=DataSourceFactory.CreateSource();
foreach(SqlColumn column in statement.GetColumns())
{string name=StringUtil.Normalize(column.GetColumnName());
SqlValue value=column.EvaluateValue();
row.Put(name,value.GetValueAsString(""));
}documentWriter=new UpsertCommand2(connection,connectionSettings,new ResultRow[]{row});
documentWriter.Initialize(statement);
ReadRequest request=new ReadRequest(collectionName,MessageBuilder.CommandCollection,connectionSettings.SlaveOk);
request.MaxRows=-1;
request.HeaderBytes=documentWriter.GetHeaderBytes();
request.Payload=documentWriter.GetFooterBytes();
ReaderFactory factory=new SingleRootReaderFactory(connectionSettings,PathNode.ParseRecord("ok, n","ok, n"));
ChunkedReader reader=new ChunkedReader(clientContext,request,factory);
reader.Advance();
reader.ReleaseAll();
IResultSet result=new DataResultSet(emptyBatch);
return result;
}private readonly ResultBatch emptyBatch=new ResultBatch(new ColumnInfo[]{});
}internal sealed class InsertCommand4 : ResultSetFactoryBase
{public InsertCommand4(IDataConnection dataConnection,ServerConnection serverConnection,SqlStatement sqlStatement):base(dataConnection,serverConnection,sqlStatement,new QueryParameterCollection())
{cacheReader=((MongoDbConnection2)connection).GetCacheReader();
}protected internal override IResultSet CreateResultSet()
{cacheReader.Clear("LastResultInfo");
SqlInsertStatement insert=(SqlInsertStatement)statement;
string sourceTable=insert.GetSelect().GetTableName();
// The rows to insert come from the cache entry named by the table of the INSERT's source SELECT.
ResultRow[] rows=cacheReader.GetRows(sourceTable);
if(connectionSettings.GenerateId)
{bool hasId=false;
foreach(SqlColumn column in statement.GetColumns())
{if(StringUtil.EqualsIgnoreCase("_id",column.GetColumnName()))
{hasId=true;
break;
}}if(!hasId)
{for(int i=0;i<rows.Length;i++)
{ResultRow row=rows[i];
row.Put("_id",SqlHelpers.NewSequentialId());
}SqlColumn idColumn=new SqlGeneralColumn("_id");
statement.GetColumns().Add(idColumn);
}}statement.Accept(new ColumnMetadataVisitor(connection,collectionName,table.GetName()));
// The BsonWriter is shared. BatchInsertCommand writes into it, and the request carries it as
// Parameters.
BsonWriter writer=new BsonWriter(null);
documentWriter=new BatchInsertCommand(connection,connectionSettings,rows,new TextBuffer(),writer);
documentWriter.Initialize(statement);
// The returned header bytes are not kept, because this request takes the shared writer as
// Parameters instead of HeaderBytes.
documentWriter.GetHeaderBytes();
ReadRequest request=new ReadRequest(collectionName,MessageBuilder.CommandCollection,connectionSettings.SlaveOk);
request.MaxRows=-1;
request.Parameters=writer;
request.Payload=documentWriter.GetFooterBytes();
ReaderFactory factory=new MultiRootReaderFactory(connectionSettings,WriteErrorsTable.NamespacePath,WriteErrorsMapping.OwnColumns,WriteErrorsMapping.JoinedColumns);
ChunkedReader reader=new ChunkedReader(clientContext,request,factory);
ItemList<ResultRow> errorRows=new ItemList<ResultRow>();
// Error rows from $cmd.writeErrors are collected first. They are then merged with the input rows
// into the cache by WriteResultRows.
LastResultInfoBuilder.WriteErrorRows(clientContext,reader,errorRows);
reader.ReleaseAll();
LastResultInfoBuilder.WriteResultRows(cacheReader,rows,errorRows);
IResultSet result=new DataResultSet(emptyBatch);
return result;
}private readonly CacheInfoReader cacheReader;
private readonly ResultBatch emptyBatch=new ResultBatch(new MetaInfo[0]);
/// <summary>
/// The writeErrors mapping is parsed once and shared by all instances.
/// </summary>
private static readonly FieldMapping WriteErrorsMapping=FieldMapping.BuildMapping(SqlParser.Parse("SELECT index, code, errmsg FROM [$cmd.writeErrors]").GetStatement());
private static readonly TableReference WriteErrorsTable=TableReference.ParseTableName(new SqlTable("$cmd.writeErrors"));
}internal sealed class InsertResultCommand : ResultSetFactoryBase
{protected internal InsertResultCommand(IDataConnection dataConnection,ServerConnection serverConnection,SqlStatement sqlStatement):base(dataConnection,serverConnection,sqlStatement,new QueryParameterCollection())
{cacheReader=((MongoDbConnection2)connection).GetCacheReader();
}protected internal override IResultSet CreateResultSet()
{cacheReader.Clear("LastResultInfo");
SqlInsertStatement insert=(SqlInsertStatement)statement;
string sourceTable=insert.GetSelect().GetTableName();
ResultRow[] rows=cacheReader.GetRows(sourceTable);
// Works like InsertCommand4, but it sends the cached rows through the upsert writer, adds no
// generated _id values, and records outcomes with WriteIdResults.
documentWriter=new UpsertCommand2(connection,connectionSettings,rows);
documentWriter.Initialize(statement);
ReadRequest request=new ReadRequest(collectionName,MessageBuilder.CommandCollection,connectionSettings.SlaveOk);
request.MaxRows=-1;
request.HeaderBytes=documentWriter.GetHeaderBytes();
request.Payload=documentWriter.GetFooterBytes();
string errorsQuery="SELECT index, code, errmsg FROM [$cmd.writeErrors]";
// This mapping is parsed again on every call, unlike the static one in InsertCommand4.
FieldMapping mapping=FieldMapping.BuildMapping(SqlParser.Parse(errorsQuery).GetStatement());
TableReference errorsTable=TableReference.ParseTableName(new SqlTable("$cmd.writeErrors"));
ReaderFactory factory=new MultiRootReaderFactory(connectionSettings,errorsTable.NamespacePath,mapping.OwnColumns,mapping.JoinedColumns);
ChunkedReader reader=new ChunkedReader(clientContext,request,factory);
ItemList<ResultRow> errorRows=new ItemList<ResultRow>();
LastResultInfoBuilder.WriteErrorRows(clientContext,reader,errorRows);
reader.ReleaseAll();
LastResultInfoBuilder.WriteIdResults(cacheReader,rows,errorRows);
IResultSet dataResult=new DataResultSet(emptyBatch);
IResultSet result=dataResult;
return result;
}private readonly CacheInfoReader cacheReader;
private readonly ResultBatch emptyBatch=new ResultBatch(new ColumnInfo[0]);
}internal sealed class BatchCommand : ResultSetFactoryBase
{protected internal BatchCommand(IDataConnection dataConnection,ServerConnection serverConnection,SqlStatement sqlStatement,QueryParameterCollection parameters):base(dataConnection,serverConnection,sqlStatement,parameters)
{}protected internal override IResultSet CreateResultSet()
{documentWriter=new DeleteCommand3(connection,connectionSettings,new ResultRow[]{});
documentWriter.Initialize(statement);
ReadRequest request=new ReadRequest(collectionName,MessageBuilder.CommandCollection,connectionSettings.SlaveOk);
request.MaxRows=-1;
request.HeaderBytes=documentWriter.GetHeaderBytes();
request.Payload=documentWriter.GetFooterBytes();
ReaderFactory factory=new SingleRootReaderFactory(connectionSettings,PathNode.ParseRecord("ok, n","ok, n"));
ChunkedReader reader=new ChunkedReader(clientContext,request,factory);
if(reader.Advance())
{int affected=(int)reader.GetFieldValue(1);
while(affected-->0)
{resultBatch.Rows.Add(DataSourceFactory.CreateSource());
}}reader.ReleaseAll();
IResultSet result=new DataResultSet(resultBatch);
return result;
}private readonly ResultBatch resultBatch=new ResultBatch(new ColumnInfo[]{});
}internal sealed class DeleteCommand4 : ResultSetFactoryBase
{protected internal DeleteCommand4(IDataConnection dataConnection,ServerConnection serverConnection,SqlStatement sqlStatement):base(dataConnection,serverConnection,sqlStatement,new QueryParameterCollection())
{cacheReader=((MongoDbConnection2)connection).GetCacheReader();
}protected internal override IResultSet CreateResultSet()
{cacheReader.Clear("LastResultInfo");
// The rows come from the cache entry of the DELETE's source SELECT. The reply is read but not
// inspected, and WriteIdResults is given an empty error list.
SqlDeleteStatement delete=(SqlDeleteStatement)statement;
string sourceTable=delete.GetSelect().GetTableName();
ResultRow[] rows=cacheReader.GetRows(sourceTable);
documentWriter=new DeleteCommand3(connection,connectionSettings,rows);
documentWriter.Initialize(statement);
ReadRequest request=new ReadRequest(collectionName,MessageBuilder.CommandCollection,connectionSettings.SlaveOk);
request.MaxRows=-1;
request.HeaderBytes=documentWriter.GetHeaderBytes();
request.Payload=documentWriter.GetFooterBytes();
ReaderFactory factory=new SingleRootReaderFactory(connectionSettings,PathNode.ParseRecord("ok, n","ok, n"));
ChunkedReader reader=new ChunkedReader(clientContext,request,factory);
reader.Advance();
reader.ReleaseAll();
LastResultInfoBuilder.WriteIdResults(cacheReader,rows,new ItemList<ResultRow>());
IResultSet dataResult=new DataResultSet(emptyBatch);
IResultSet result=dataResult;
return result;
}private readonly CacheInfoReader cacheReader;
private readonly ResultBatch emptyBatch=new ResultBatch(new ColumnInfo[]{});
}internal sealed class CursorCommand : ResultSetFactoryBase
{protected internal CursorCommand(IDataConnection dataConnection,ServerConnection serverConnection,SqlStatement sqlStatement,QueryParameterCollection parameters):base(dataConnection,serverConnection,sqlStatement,parameters)
{}protected internal override IResultSet CreateResultSet()
{documentWriter=new UpdateCommand2(connection,connectionSettings,new ResultRow[]{});
documentWriter.Initialize(statement);
ReadRequest request=new ReadRequest(collectionName,MessageBuilder.CommandCollection,connectionSettings.SlaveOk);
request.MaxRows=-1;
request.HeaderBytes=documentWriter.GetHeaderBytes();
request.Payload=documentWriter.GetFooterBytes();
ReaderFactory factory=new SingleRootReaderFactory(connectionSettings,PathNode.ParseRecord("ok, n","ok, n"));
ChunkedReader reader=new ChunkedReader(clientContext,request,factory);
reader.Advance();
int ok=0;
// ok may arrive as an int or as a double. When it is not an int, it is unboxed as a double and any
// nonzero value becomes 1. For example, 1.0 gives 1.
if((reader.GetFieldValue(0) is int))
{ok=(int)reader.GetFieldValue(0);
}else
{double okValue=(double)reader.GetFieldValue(0);
if(okValue==0)
{ok=0;
}else
{ok=1;
}}int affected=(int)reader.GetFieldValue(1);
// Rows are added only when ok equals 1. For example, ok=1 with n=5 gives five blank rows, while an
// int ok of 0 gives none.
if(1==ok)
{for(int i=0;i<affected;i++)
{resultBatch.Rows.Add(DataSourceFactory.CreateSource());
}}reader.ReleaseAll();
IResultSet dataResult=new DataResultSet(resultBatch);
IResultSet result=dataResult;
return result;
}private readonly ResultBatch resultBatch=new ResultBatch(new ColumnInfo[]{});
}internal sealed class UpdateCommand3 : ResultSetFactoryBase
{public UpdateCommand3(IDataConnection dataConnection,ServerConnection serverConnection,SqlStatement sqlStatement):base(dataConnection,serverConnection,sqlStatement,new QueryParameterCollection())
{cacheReader=((MongoDbConnection2)connection).GetCacheReader();
}protected internal override IResultSet CreateResultSet()
{cacheReader.Clear("LastResultInfo");
// Same cache-driven pattern as DeleteCommand4. The update rows come from the source SELECT's cache
// entry, and outcomes are recorded with no error rows.
SqlUpdateStatement update=(SqlUpdateStatement)statement;
string sourceTable=update.GetSelect().GetTableName();
ResultRow[] rows=cacheReader.GetRows(sourceTable);
documentWriter=new UpdateCommand2(connection,connectionSettings,rows);
documentWriter.Initialize(statement);
ReadRequest request=new ReadRequest(collectionName,MessageBuilder.CommandCollection,connectionSettings.SlaveOk);
request.MaxRows=-1;
request.HeaderBytes=documentWriter.GetHeaderBytes();
request.Payload=documentWriter.GetFooterBytes();
ReaderFactory factory=new SingleRootReaderFactory(connectionSettings,PathNode.ParseRecord("ok, n","ok, n"));
ChunkedReader reader=new ChunkedReader(clientContext,request,factory);
reader.Advance();
reader.ReleaseAll();
LastResultInfoBuilder.WriteIdResults(cacheReader,rows,new ItemList<ResultRow>());
IResultSet dataResult=new DataResultSet(emptyBatch);
IResultSet result=dataResult;
return result;
}private readonly CacheInfoReader cacheReader;
private readonly ResultBatch emptyBatch=new ResultBatch(new ColumnInfo[]{});
}internal sealed class CreateCommand : ResultSetFactoryBase
{protected internal CreateCommand(IDataConnection dataConnection,ServerConnection serverConnection,SqlStatement sqlStatement):base(dataConnection,serverConnection,sqlStatement,new QueryParameterCollection())
{}protected internal override IResultSet CreateResultSet()
{documentWriter=new DropCommand(connection,connectionSettings);
documentWriter.Initialize(statement);
ReadRequest request=new ReadRequest(collectionName,MessageBuilder.CommandCollection,connectionSettings.SlaveOk);
request.MaxRows=-1;
request.HeaderBytes=documentWriter.GetHeaderBytes();
request.Payload=documentWriter.GetFooterBytes();
ReaderFactory factory=new SingleRootReaderFactory(connectionSettings,PathNode.ParseRecord("ok, n","ok, n"));
ChunkedReader reader=new ChunkedReader(clientContext,request,factory);
reader.Advance();
reader.ReleaseAll();
IResultSet dataResult=new DataResultSet(emptyBatch);
IResultSet result=dataResult;
return result;
}private readonly ResultBatch emptyBatch=new ResultBatch(new ColumnInfo[]{});
}}
