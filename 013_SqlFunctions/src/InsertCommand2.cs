/*
 * Executes INSERT statements along one of three paths: running the query directly, staging
 * multi-row VALUES in a query-cache memory table and copying them into the target with INSERT ...
 * SELECT, or running a parameterised single-row INSERT for each VALUES row and adding up the
 * counts. PrepareStatement picks the path from the parsed statement after any rewrite, so it has
 * to run before CreateResultSet reads batchMode. ProcessResults turns the reader into a row count.
 * It can also pass the collected rows, the source table and the batch id to the connection
 * settings. Target-table column metadata is looked up once and kept in cachedColumns.
 */
using System;
using EvdeFen.Sql;
namespace SqlFunctions {
internal class InsertCommand2 : DataStatementBase {
/// <summary>
/// 0 runs the query directly, 1 stages rows in a memory table and 2 inserts row by row.
/// GetBatchMode sets it, and it stays 0 for INSERT ... SELECT.
/// </summary>
protected internal int batchMode;
/// <summary>
/// Filled on the first GetTableColumns call and reused on later calls without another metadata
/// lookup.
/// </summary>
protected internal ColumnInfo[] cachedColumns;
public InsertCommand2() : base() {
batchMode = 0;
}
/// <summary>
/// For INSERT ... SELECT with isEnabled set, drops the query-cache table named by the SELECT source
/// if it exists, then runs base cleanup.
/// </summary>
public override void CloseResources() {
if(HasInsertSelect()) {
if(isEnabled) {
var loc1 = connection.GetQueryCache();
var loc2 = GetInsertSourceTable();
if(null != loc2 && loc1.TableExists(loc2)) {
loc1.DropTable(loc2);
}
}
}
base.CloseResources();
}
protected internal override IResultSet CreateResultSet() {
IResultSet loc1;
// For example, three VALUES rows with bulk insert available give mode 1 and InsertViaMemoryTable,
// and without it give mode 2 and InsertRowByRow.
if(batchMode == 0) {
loc1 = ExecuteReadOnly();
} else if(batchMode == 1) {
loc1 = InsertViaMemoryTable();
} else {
loc1 = InsertRowByRow();
}
return loc1;
}
protected internal IResultSet ExecuteReadOnly() {
// The read-only flag blocks execution only while the connection is online.
if(connection.GetFlag("readonly", false) && !connection.IsOffline()) {
throw ErrorFactory.O("ExecuteException", "The read-only data source supports only SELECT queries.");
}
var loc1 = connection.GetDataAccess();
IResultSet loc2;
// A prepared query is reused as is. Otherwise sourceTable is refreshed and a new SQLQuery is built
// from the current query text.
if(null != preparedQuery) {
loc2 = loc1.ExecuteQuery(preparedQuery, parameters, behavior);
} else {
sourceTable = GetSourceTable();
var loc3 = new SQLQuery(query, commandType, null, this.GetQueryText());
loc2 = loc1.ExecuteQuery(loc3, parameters, behavior);
}
IResultSet loc4;
// If cache invalidation throws, the reader is closed (ignoring close errors) before rethrowing, so
// a failed statement does not leave it open.
try {
InvalidateCache();
loc4 = loc2;
} catch(Exception) {
if(null != loc2) {
try {
loc2.Close();
} catch(Exception) {
}
}
throw ;
}
return loc4;
}
protected internal override void BeginExecution() {
// INSERT ... SELECT clears the last-result table, or creates it if missing, unless this is the
// DROP_MEMORY_TABLE batch statement.
if(HasInsertSelect() && !IsBatchStatement("DROP_MEMORY_TABLE")) {
ResetMemoryTables();
}
base.BeginExecution();
}
protected internal override void PrepareStatement() {
// Offline connections skip date formatting, rewriting and mode selection, so batchMode keeps its
// earlier value.
if(!connection.IsOffline()) {
ApplyDateFormat();
if(RewriteQuery()) {
sourceTable = GetSourceTable();
}
if(!HasInsertSelect()) {
batchMode = GetBatchMode(GetMetadata2(), query.GetStatement());
}
}
}
protected internal override void ValidateQuery() {
base.ValidateQuery();
if(!connection.IsOffline()) {
// Online, INSERT ... SELECT is accepted only when IsBulkInsert holds.
if(HasInsertSelect() && !IsBulkInsert()) {
throw ErrorFactory.O("", ErrorFactory.Q("Batch operations are not supported."));
}
}
}
protected internal override IResultSet ProcessResults(IResultSet loc1) {
loc1 = base.ProcessResults(loc1);
// One-element array so CollectResultRows can return the affected count alongside the rows.
var loc2 = new Int32[1];
// Under the new result policy, only the count is kept. The reader is closed even if
// GetRowsAffected throws.
if(ProviderConfiguration.ConfigReader.GetConfigAsBoolean(DbOptions.UseNewResultSetPolicy, false)) {
try {
loc2[0] = loc1.GetRowsAffected();
} finally {
loc1.Close();
}
return new RowCountResultSet(loc2[0]);
}
var loc3 = connection.GetSettings();
var loc4 = GetContextValue("batchid");
string loc5;
// An absent batch id stays null. Any other value is turned into a string.
loc5 = null != loc4 ? "" + loc4 : null;
ItemList<ResultRow> loc6;
try {
loc6 = CollectResultRows(loc1, loc2);
} finally {
try {
loc1.Close();
} catch(Exception) {
}
}
loc3.Initialize(sourceTable, loc5, loc6, loc2[0]);
return new RowCountResultSet(loc6, loc2[0]);
}
public override bool RewriteQuery() {
bool loc1;
// The normalizer returns true when it changed the query, and only then is the query reset and
// refreshed.
if(!connection.IsOffline() && new ValueTypeNormalizer(connection).Modify(query)) {
SetQueryAndRefresh(query);
}
loc1 = base.RewriteQuery();
return loc1;
}
protected internal virtual bool HasInsertSelect() {
var loc1 = (null != query && null != query.GetInsert() && null != query.GetInsert().GetSelect());
return loc1;
}
protected internal virtual SqlTable GetInsertSourceTable() {
SqlTable loc1;
if(null == query || null == query.GetInsert() || null == query.GetInsert().GetSelect()) {
loc1 = null;
} else {
var loc2 = query.GetInsert().GetSelect();
loc1 = loc2.GetTable();
}
return loc1;
}
protected internal virtual bool IsBulkInsert() {
// Needs "bulkinsert" to be a reserved keyword and the batch operation mode option to differ from
// "General", compared without regard to case.
var loc1 = connection.IsReservedKeyword("bulkinsert") && !Utilities.EqualsIgnoreCase("General", connection.GetDbOptionString(DbOptions.BatchOperationMode));
return loc1;
}
protected internal virtual string BuildCopyStatement(SqlCollection<SqlColumn> loc1, ColumnInfo[] loc2) {
var loc3 = SqlBuilder.CreateBuilder();
string loc4;
loc4 = loc3.BuildColumns(loc1);
var loc5 = new TextBuilder();
// Passes the text builder, in order, the fragments of INSERT INTO target (columns) SELECT columns
// FROM the temp table built from sourceTable.
loc5.uS("INSERT INTO ").uS(loc3.BuildTable(sourceTable)).uS(" (").uS(loc4).uS(") ").uS("SELECT ").uS(loc4).uS(" FROM " + loc3.BuildTable(SqlUtilities.BuildTempTable(sourceTable)));
var loc6 = loc5.ToString();
return loc6;
}
protected internal virtual int GetBatchMode(IDataMetadata loc1, SqlStatement loc2) {
int loc3;
if(loc2 is SqlInsertStatement) {
var loc4 = (SqlInsertStatement) loc2;
var loc5 = loc4.GetValues();
// A single VALUES row, or any non-INSERT statement, gives mode 0. Two or more rows give 1 or 2.
if(loc5.Size() > 1) {
if(IsBulkInsert()) {
loc3 = 1;
} else {
loc3 = 2;
}
} else {
loc3 = 0;
}
} else {
loc3 = 0;
}
return loc3;
}
protected internal ColumnInfo[] GetTableColumns(IDataMetadata loc1) {
ColumnInfo[] loc2;
if(null == cachedColumns) {
cachedColumns = loc1.GetTableMetadata(sourceTable.GetCatalog(), sourceTable.GetSchema(), sourceTable.GetName());
}
loc2 = cachedColumns;
return loc2;
}
protected internal IResultSet ExecuteStatement(SqlParser loc1, QueryParameterCollection loc2) {
var loc3 = loc1.GetStatement();
loc1 = SqlParser.Parse(SqlBuilder.CreateBuilder().Build(loc3));
SqlParser.Normalize(loc1, connection);
var loc4 = connection.GetDataAccess();
var loc5 = new SQLQuery(loc1, GetCommandType(), null, null);
var loc6 = loc4.ExecuteQuery(loc5, loc2, GetBehavior());
return loc6;
}
IResultSet InsertViaMemoryTable() {
var loc1 = query.GetInsert();
var loc2 = sourceTable;
var loc3 = loc1.GetColumns();
var loc4 = connection.GetQueryCache();
var loc5 = connection.GetCache2();
IResultSet loc17;
try {
// Creates a cache table named after the target, using the table columns that match the INSERT
// column list.
loc4.CreateTable(loc2, MatchColumns(loc1.GetColumns(), GetTableColumns(GetMetadata2())));
var loc6 = new PropertyMap();
var loc7 = 0;
// Maps each lowercased INSERT column name to its position, e.g. (Id, Name) gives id→0 and name→1,
// to go with the value list.
foreach(SqlColumn loc8 in loc3) {
loc6.ReplaceValue(loc8.GetColumnName().ToLower(), loc7++);
}
var loc9 = loc1.GetValues();
for(var loc10 = 0; loc10 < loc9.Size(); loc10++) {
var loc11 = loc9.Get(loc10);
var loc12 = new ObjectList();
for(var loc13 = 0; loc13 < loc11.Length; loc13++) {
// Literal value expressions are copied directly. Other expressions are evaluated, so every
// value keeps its position.
if(loc11[loc13] is SqlValueExpression) {
var loc14 = loc5.FormatValue(((SqlValueExpression) loc11[loc13]).Evaluate().GetOriginalValue());
loc12.Add(loc14);
} else {
loc12.Add(loc5.FormatValue(loc11[loc13].Evaluate().GetOriginalValue()));
}
}
// Each VALUES row becomes one record holding the name-to-position map and the formatted values,
// inserted into the cache table.
var loc15 = RecordFactory.CreateEmpty();
loc15.uu(true);
loc15.uP(loc6);
loc15.uG(loc12);
loc4.InsertRecord(loc2, loc15);
}
var loc16 = BuildCopyStatement(loc3, null);
loc17 = ExecuteStatement(SqlParser.Parse(loc16), null);
} finally {
// Runs even if the copy fails, so the cache table is dropped and the cache reset on every exit.
loc4.DropTable(loc2);
loc4.Reset();
}
return loc17;
}
IResultSet InsertRowByRow() {
var loc1 = query.GetInsert();
var loc2 = loc1.GetColumns();
ColumnInfo[] loc3 = MatchColumns(loc2, GetTableColumns(GetMetadata2()));
var loc4 = loc1.GetValues();
var loc5 = new TextBuilder();
var loc6 = SqlBuilder.CreateBuilder();
// For columns (a, b) this builds INSERT INTO target (a, b) VALUES (@a, @b). The text is re-parsed
// for every row.
loc5.uS("INSERT INTO ").uS(sourceTable.GetFullName()).uS(" (").uS(loc6.BuildColumns(loc2)).uS(") VALUES (");
for(var loc7 = 0; loc7 < loc2.Size(); loc7++) {
if(loc7 != 0) {
loc5.uS(", ");
}
loc5.uS("@" + loc2.Get(loc7).GetColumnName());
}
loc5.uS(")");
var loc8 = 0;
for(var loc9 = 0; loc9 < loc4.Size(); loc9++) {
var loc10 = loc4.Get(loc9);
var loc11 = new QueryParameterCollection();
// Value i is paired with INSERT column i for its name and with entry i of the matched metadata for
// its data type.
for(var loc12 = 0; loc12 < loc10.Length; loc12++) {
var loc13 = loc10[loc12].Evaluate().GetOriginalValue();
loc11.Add(new QueryParameter(loc2.Get(loc12).GetColumnName(), loc3[loc12].GetDataType(), loc13));
}
IResultSet loc14 = null;
try {
loc14 = ExecuteStatement(SqlParser.Parse(loc5.ToString()), loc11);
// Adds up each row's affected count. The finally block closes every per-row reader.
loc8 += loc14.GetRowsAffected();
} finally {
if(null != loc14) {
loc14.Close();
}
}
}
IResultSet loc15;
loc15 = new RowCountResultSet(loc8);
return loc15;
}
ColumnInfo[] MatchColumns(SqlCollection<SqlColumn> loc1, ColumnInfo[] loc2) {
var loc3 = new ColumnInfoCollection();
// For each INSERT column in order, every table column whose name matches without regard to case is
// appended.
foreach(SqlColumn loc7 in loc1) {
var loc8 = loc7;
var loc9 = loc2;
for(var loc10 = 0; loc10 < loc9.Length; loc10++) {
var loc11 = loc9[loc10];
if(Utilities.EqualsIgnoreCase(loc8.GetColumnName(), loc11.GetColumnName())) {
loc3.Append(loc11);
}
}
}
ColumnInfo[] loc14;
loc14 = loc3.IsEmpty();
return loc14;
}
ItemList<ResultRow> CollectResultRows(IResultSet loc1, Int32[] loc2) {
// -1 means no count yet. A row that has @isnonquery sets the count from affectedrows, or 1 if that
// is not a number.
var loc3 = -1;
ItemList<ResultRow> loc4 = null;
var loc5 = ReadResultRows(loc1);
if(null != loc5) {
using(var loc6 = loc5.GetTypedEnumerator()) {
while(loc6.MoveNext()) {
var loc9 = loc6.Current;
if(null == loc4) {
loc4 = new ItemList<ResultRow>();
}
if(null != loc9.uT("@isnonquery")) {
loc3 = Utilities.ParseIntOrDefault(loc9.uT("affectedrows"), 1);
}
loc4.Add(loc9);
}
}
} else {
loc4 = null;
}
if(loc3 == -1) {
// With no count set, the number of collected rows is used, e.g. 3 rows give 3. With no rows, the
// reader's affected count is used.
loc3 = (null == loc4 ? loc1.GetRowsAffected() : loc4.CountItems());
}
loc2[0] = loc3;
ItemList<ResultRow> loc10;
loc10 = loc4;
return loc10;
}
ItemList<ResultRow> ReadResultRows(IResultSet loc1) {
// Paged and row-count results already hold their rows. Any other reader is read one row at a time.
if(loc1 is PagedResultSet) {
return ((PagedResultSet) loc1).GetRows();
} else if(loc1 is RowCountResultSet) {
return ((RowCountResultSet) loc1).y();
}
ItemList<ResultRow> loc2 = null;
while(loc1.Next()) {
if(null == loc2) {
loc2 = new ItemList<ResultRow>();
}
var loc3 = RecordFactory.CreateEmpty();
var loc4 = loc1.GetMetadata();
for(var loc5 = 0; loc5 < loc4.Length; loc5++) {
var loc6 = loc4[loc5];
var loc7 = loc1.GetValue(loc6.GetOrdinal());
var loc8 = loc6.GetColumnName();
string loc9 = null;
// Null column values stay null. Others are turned into strings and stored under the key name made
// from the column name.
if(null != loc7) {
loc9 = "" + loc7;
}
loc3.Tn(Utilities.ToKeyName(loc8), loc9);
}
loc2.Add(loc3);
}
ItemList<ResultRow> loc10;
loc10 = loc2;
return loc10;
}
void InvalidateCache() {
try {
// Removes the entry for the lowercased target table name. Any failure is only logged at level 4,
// so it never stops the insert.
var loc1 = connection.GetDriverConfig().y(false);
if(null != loc1) {
string loc4 = Utilities.ToLowerInvariant(sourceTable.GetName());
loc1.RemoveEntry(loc4);
}
} catch(Exception loc2) {
connection.LogMessage(MessageCatalog.Format("Cache failed: {0}", Utilities.GetExceptionMessage(loc2)), 4);
}
}
void ResetMemoryTables() {
var loc1 = connection.GetQueryCache();
// Clears the last-result table if it exists, otherwise creates the results table.
if(loc1.TableExists(BulkRowsTable.LastResultInfoTable)) {
loc1.ClearTable(BulkRowsTable.LastResultInfoTable);
} else {
loc1.CreateResultsTable();
}
}
}
}
