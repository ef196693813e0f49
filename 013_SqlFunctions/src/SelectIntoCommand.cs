using System;
using EvdeFen.Sql;
namespace SqlFunctions {
internal sealed class SelectIntoCommand : SelectQueryResult {
private SqlTable targetTable;
private string targetDatabase;
private string targetScheme;
private string targetConnection;
protected internal override void PrepareStatement() {
SqlSelectIntoStatement loc1 = this.query.GetSelectInto();
targetTable = loc1.GetSelectIntoTable();
targetDatabase = loc1.GetSelectIntoDatabase();
string loc2 = targetDatabase;
SqlTable loc3 = targetTable;
string[] loc4;
object loc5;
if(Utilities.IsNullOrEmpty(loc2)) {
loc2 = loc3.GetCatalog();
}
if(Utilities.IsNullOrEmpty(loc2)) {
loc2 = loc3.GetSchema();
}
if(Utilities.IsNullOrEmpty(loc2)) {
loc2 = loc3.GetName();
}
loc4 = SplitUrl(loc2);
if((null != loc4) && (loc4.Length == 2)) {
targetScheme = loc4[0];
targetConnection = loc4[1];
}
if(!Utilities.IsNullOrEmpty(targetScheme)) {
loc5 = connection.GetDbOptionObject(DbOptions.Dialect);
// With no dialect set, the Sqlite builder is used. A Dialect object is used directly. Any other
// value is cast to string as a builder name.
if(null == loc5) {
query = SqlParser.Parse(SqlBuilder.CreateBuilder("Sqlite").Build(loc1.GetSelectStatement()));
} else if(loc5 is Dialect) {
query = SqlParser.Parse(SqlBuilder.CreateBuilder(((Dialect) loc5)).Build(loc1.GetSelectStatement()), ((Dialect) loc5));
} else {
query = SqlParser.Parse(SqlBuilder.CreateBuilder(((string) loc5)).Build(loc1.GetSelectStatement()));
}
}
base.PrepareStatement();
}
protected internal override IResultSet CreateResultSet() {
IResultSet loc1 = base.CreateResultSet();
IResultSet loc2;
if(Utilities.IsNullOrEmpty(targetScheme)) {
loc2 = loc1;
} else {
try {
var loc3 = CreateExportAccess(targetScheme, targetConnection);
loc3.Connect();
var loc4 = loc1.GetMetadata();
var loc5 = SqlParser.Parse(BuildCreateTable(targetTable, loc4));
var loc6 = loc3.ExecuteQuery(new SQLQuery(loc5, 1, null, null), null, 0);
loc6.Close();
var loc7 = SqlParser.Parse(BuildInsert(targetTable, loc4));
var loc8 = new SQLQuery(loc7, 1, null, null);
loc3.PrepareQuery(loc8);
var loc9 = CreateParameters(loc4);
var loc10 = 0;
// Parameter i takes column i of the current row, so parameters and result columns must be in the
// same order.
while(loc1.Next()) {
for(var loc11 = 0; loc11 < loc9.Size(); loc11++) {
loc9.Get(loc11).SetValue(loc1.GetValue(loc11));
}
var loc12 = loc3.ExecuteQuery(loc8, loc9, 0);
loc10 += loc12.GetRowsAffected();
loc12.Close();
}
loc3.Disconnect();
loc2 = new RowCountResultSet(loc10);
} finally {
// The source reader is closed whether the export succeeds or fails.
loc1.Close();
}
}
return loc2;
}
private static string BuildCreateTable(SqlTable loc1, ColumnInfo[] loc2) {
var loc3 = SqlBuilder.CreateBuilder();
loc3.SetCreateStatement(new SqlCreateTableStatement((Dialect) null));
loc3.SetTable(loc1);
var loc4 = new SqlCollection<SqlColumnDefinition>();
for(var loc5 = 0; loc5 < loc2.Length; loc5++) {
var loc6 = loc2[loc5];
var loc7 = new SqlColumnDefinition();
loc7.ColumnName = loc6.GetColumnAlias();
// Size and scale come from the result metadata and are stored as strings.
loc7.ColumnSize = "" + loc6.GetColumnSize();
loc7.Scale = "" + loc6.GetScale();
loc7.DataType = GetSqlTypeName(loc6.GetDataType());
loc7.IsKey = loc6.GetIsKey();
loc4.Add(loc7);
}
loc3.SetCreateColumns(loc4);
var loc8 = loc3.Build();
return loc8;
}
private static string GetSqlTypeName(int loc1) {
string loc2;
// Any type code not listed falls back to VARCHAR.
switch(loc1) {
case 16:
loc2 = "VARCHAR";
break;
case 11:
loc2 = "INT";
break;
case 12:
loc2 = "BIGINT";
break;
case 10:
loc2 = "SMALLINT";
break;
case 3:
loc2 = "BIT";
break;
case 15:
loc2 = "FLOAT";
break;
case 8:
loc2 = "DOUBLE";
break;
case 7:
loc2 = "DECIMAL";
break;
case 6:
loc2 = "TIMESTAMP";
break;
case 5:
loc2 = "DATE";
break;
case 17:
loc2 = "TIME";
break;
case 1:
loc2 = "BINARY";
break;
default:
loc2 = "VARCHAR";
break;
}
return loc2;
}
private static string BuildInsert(SqlTable loc1, ColumnInfo[] loc2) {
var loc3 = SqlBuilder.CreateBuilder();
loc3.SetStatement(new SqlInsertStatement((Dialect) null));
loc3.SetTable(loc1);
var loc4 = new SqlCollection<SqlColumn>();
for(var loc5 = 0; loc5 < loc2.Length; loc5++) {
var loc6 = loc2[loc5];
// Every column gets a "?" value. The same collection is used for both the column list and the
// value list.
loc4.Add(new SqlGeneralColumn(loc6.GetColumnAlias(), new SqlValueExpression("?")));
}
loc3.SetColumns(loc4);
loc3.SetValues(loc4);
var loc7 = loc3.Build();
return loc7;
}
private static QueryParameterCollection CreateParameters(ColumnInfo[] loc1) {
var loc2 = new QueryParameterCollection();
for(var loc3 = 0; loc3 < loc1.Length; loc3++) {
var loc4 = loc1[loc3];
// Parameters start as null and get their values for each exported row.
loc2.Add(new QueryParameter(loc4.GetColumnAlias(), loc4.GetDataType(), null));
}
QueryParameterCollection loc5;
loc5 = loc2;
return loc5;
}
private static IDataAccess CreateExportAccess(string loc1, string loc2) {
ConnectionBase loc3 = new PooledConnection("Data Export Provider");
// The full string is stored under "_connection". Parsed pairs are then added until the parser
// returns null or throws, keeping the pairs read so far.
loc3.SetConnectionProperty("_connection", loc2);
var loc4 = new ConnectionStringParser(loc2);
while(true) {
try {
var loc5 = loc4.ParseNext();
if(null == loc5) {
break;
}
loc3.SetConnectionProperty(loc5.Primary, loc5.Tertiary);
} catch(Exception) {
break;
}
}
IDataAccess loc7;
// Only a scheme that StringSlicer.t accepts against "csv" gets an export access. Any other scheme
// throws an invalid URL error.
if(StringSlicer.t(loc1, "csv")) {
loc7 = new CsvExportDataAccess(loc3, null);
} else {
throw new DetailedException("", ErrorFactory.Q("Invalid database URL: '{0}'", loc1));
}
return loc7;
}
private static string[] SplitUrl(string loc1) {
string[] loc2;
if(null != loc1) {
// Finds the first "://" in a lowercased copy but slices the original string. It returns null when
// the input is null or has no separator.
var loc3 = loc1.ToLower();
var loc4 = loc3.IndexOf("://");
if(loc4 > -1) {
string[] loc5 = {StringSlicer.g(loc1, 0, loc4), StringSlicer.g(loc1, loc4 + 3, loc1.Length)};
loc2 = loc5;
} else {
loc2 = null;
}
} else {
loc2 = null;
}
return loc2;
}
}
}
