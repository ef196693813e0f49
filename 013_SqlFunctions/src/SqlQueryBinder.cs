/*
 * Records which parts of a parsed SQL query fall outside a small supported subset, and binds
 * column metadata to the columns of parsed statements. SqlQueryEvaluator walks a query's statement
 * once, in its constructor, and files each offending table, join, filter, grouping, ordering,
 * limit or offset under its OperationRank. SqlQueryBinder is a visitor, so a statement must be
 * visited before its columns, because each column visit reads the stored statement. A column visit
 * resolves the column's table to a lower-cased key into the table-to-columns map and dispatches on
 * the column kind to a Bind method. It then applies alias, internal-name, formula and constant
 * options. Formula columns get their types from BuildFunctionArgs, which prepares the formula's
 * function over typed arguments and recurses into nested formulas.
 */
using System ; 
using EvdeFen . Sql   ;                                                                                           
using System . Text ;              
using System . Collections ;                                                                          
using System . Collections . Generic  ; 
using System . Data ;                                                  
using System . Reflection ;                                                                             
using System . IO . Compression  ;                                                         
using System . Runtime . InteropServices ;                                                                            
using System . Runtime . CompilerServices ;                                                                 
namespace  SqlFunctions
{



/// <summary>
/// Inspects one query during construction; afterwards GetUnsupportedOperations exposes what it
/// found, grouped by rank.
/// </summary>
internal sealed class SqlQueryEvaluator : EvdeFen . Sql . IQueryEvaluationResult 
{

private EvdeFen . Sql . ResultInfo resultInfo = EvdeFen . Sql . ResultInfo . Partial ;

/// <summary>
/// Maps each rank to the elements found for it. A rank is present with an empty list when the
/// finding has no element of its own, as for WHERE and HAVING.
/// </summary>
internal TypedHashtable < EvdeFen . Sql . OperationRank , ItemList < object > > unsupportedOperations = new TypedHashtable < EvdeFen . Sql . OperationRank , ItemList < object > > ( ) ;

public SqlQueryEvaluator ( EvdeFen . Sql . SQLQuery query ) 
{

// All analysis happens here, so the map is complete once construction returns.
Analyze (query) ;

}

public EvdeFen . Sql . ResultInfo GetResultInfo ( ) 
{

EvdeFen . Sql . ResultInfo info = resultInfo ;

return info ;

}

public EvdeFen . Sql . SQLQuery GetExecutableQuery ( ) 
{

EvdeFen . Sql . SQLQuery executable = null ;

return executable ;

}

public ItemList < object > GetUnsupportedElements ( ) 
{

ItemList < object > elements = null ;

return elements ;

}

public TypedHashtable   <   EvdeFen . Sql . OperationRank   ,   ItemList < object >   >   GetUnsupportedOperations ( ) 
{

TypedHashtable < EvdeFen . Sql . OperationRank , ItemList < object > > operations = unsupportedOperations ;

return operations ;

}

/// <summary>
/// A null query records nothing. In a select statement each table is checked; other statements have
/// one table. Joins, GROUP BY expressions, ORDER BY specs, limit and offset are flagged whenever
/// present. WHERE is flagged only if IsSupportedCondition rejects it, and HAVING only on select
/// statements. Example: a select with one join and ORDER BY a, b yields Join -&gt; [join] and
/// OrderBy -&gt; [a, b].
/// </summary>
protected internal void Analyze ( EvdeFen . Sql . SQLQuery query ) 
{

EvdeFen . Sql . SqlParser parser = query != null ? query . GetQuery ( ) : null ;

EvdeFen . Sql . SqlQueryStatement statement ;

EvdeFen . Sql . SqlSelectStatement select ;

EvdeFen . Sql . SqlCollection < EvdeFen . Sql . SqlJoin > joins ;

if (     query   !=   null   &&   parser . GetSelect ( ) != null ) 
{

statement = parser . GetSelect ( ) ;

if ( statement is EvdeFen . Sql . SqlSelectStatement ) 
{

select = ( EvdeFen . Sql . SqlSelectStatement ) statement ;

// Each table that is not plain is recorded on its own under SubSelect.
foreach ( EvdeFen . Sql . SqlTable table in     select . GetTables ( ) )
    if ( ! IsPlainTable ( table ))
{

AddUnsupported (table , EvdeFen . Sql . OperationRank . SubSelect ) ;

}

}

else 
{

if ( ! IsPlainTable ( statement . GetTable ( ) ) ) 
{

AddUnsupported (statement . GetTable ( ) , EvdeFen . Sql . OperationRank . SubSelect ) ;

}

}

joins = statement . GetJoins ( ) ;

// Every join is flagged, whatever its kind.
foreach ( EvdeFen . Sql . SqlJoin join in     joins )
    AddUnsupported (join , EvdeFen . Sql . OperationRank . Join ) ;

if ( statement . GetCriteria ( ) != null ) 
{

if ( ! IsSupportedCondition ( statement . GetCriteria ( ) ) ) 
{

// Only the rank is recorded; the null element keeps its list empty.
AddUnsupported ( null , EvdeFen . Sql . OperationRank . Where ) ;

}

}

if ( statement . GetGroupBy ( ) != null ) 
{

// One entry is added per GROUP BY expression.
foreach ( EvdeFen . Sql . SqlExpression groupBy in     statement . GetGroupBy ( ) )
    AddUnsupported (groupBy , EvdeFen . Sql . OperationRank . Grouping ) ;

}

if ( statement is EvdeFen . Sql . SqlSelectStatement && ( ( EvdeFen . Sql . SqlSelectStatement ) statement ) . GetHavingClause ( ) != null ) 
{

AddUnsupported ( null , EvdeFen . Sql . OperationRank . Having ) ;

}

if ( statement . GetOrderBy ( ) != null ) 
{

foreach ( EvdeFen . Sql . SqlOrderSpec orderBy in     statement . GetOrderBy ( ) )
    AddUnsupported (orderBy , EvdeFen . Sql . OperationRank . OrderBy ) ;

}

if ( statement . GetLimitExpr ( ) != null ) 
{

AddUnsupported ( statement . GetLimitExpr ( ) , EvdeFen . Sql . OperationRank . Limit ) ;

}

if ( statement . GetOffsetExpr ( ) != null ) 
{

AddUnsupported ( statement . GetOffsetExpr (     )   ,   EvdeFen . Sql . OperationRank . Offset   ) ;

}

}

}

/// <summary>
/// A table counts as plain unless it is a nested join or a function-valued table. Callers file
/// either of those as a sub-select.
/// </summary>
private bool IsPlainTable (     EvdeFen . Sql . SqlTable table   ) 
{

if ( table . IsNestedJoinTable ( ) )
    return false ;

if ( table . IsFunctionValueTable ( ) )
    return false ;

return true ;

}

/// <summary>
/// Accepts only trees whose inner conditions use AND and whose leaf criteria compare with EQUAL or
/// LIKE; node kinds other than these two pass. Example: a = 1 AND b LIKE 'x%' passes, a = 1 OR b =
/// 2 fails at the OR node, and a = 1 AND c &gt; 5 fails at the &gt; leaf.
/// </summary>
private bool IsSupportedCondition (     EvdeFen . Sql . SqlConditionNode node   ) 
{

EvdeFen . Sql . SqlCondition condition ;

EvdeFen . Sql . SqlExpression left , right ;

EvdeFen . Sql . SqlCriteria criteria ;

if ( node is EvdeFen . Sql . SqlCondition )
    {

condition = ( EvdeFen . Sql . SqlCondition ) node ;

if ( EvdeFen . Sql . SqlLogicalOperator . And != condition . GetLogicOp ( ) )
    return false ;

left = condition . GetLeft ( ) ;

// An operand that is not a condition node is not checked and does not cause rejection.
if ( left is EvdeFen . Sql . SqlConditionNode )
    {

if (     !   IsSupportedCondition   (   (   EvdeFen . Sql . SqlConditionNode   )   left   )   )   
{

return false ;

}

}

right = condition . GetRight ( ) ;

if ( right is EvdeFen . Sql . SqlConditionNode )
    {

if (     !   IsSupportedCondition   (   (   EvdeFen . Sql . SqlConditionNode   )   right   )   )   
{

return false ;

}

}

}

else if ( node is EvdeFen . Sql . SqlCriteria )
    {

criteria = ( EvdeFen . Sql . SqlCriteria ) node ;

if ( EvdeFen . Sql . ComparisonType . EQUAL != criteria . GetOperator ( ) && EvdeFen . Sql . ComparisonType . LIKE != criteria . GetOperator ( ) )
    return false ;

}

return true ;

}

/// <summary>
/// Creates the list the first time a rank is seen, so later calls for the same rank append to it. A
/// null element only makes sure the rank is present.
/// </summary>
private void AddUnsupported (     object element   ,   EvdeFen . Sql . OperationRank rank   ) 
{

ItemList < object > elements ;

if (    !   unsupportedOperations   .   ContainsKey   (   (   object   )   rank   )   )   
{

elements = new ItemList < object > ( ) ;

unsupportedOperations.SetItem (rank , elements) ;

}

else 
{

elements = unsupportedOperations.GetItem ( rank ) ;

}

if ( element != null ) 
{

elements . Add ( element ) ;

}

}

}

// EvdeFen.Sql.ISqlQueryVisitor
internal class SqlQueryBinder : EvdeFen . Sql . ISqlQueryVisitor 
{

/// <summary>
/// Only checked for null in ApplyColumnOptions and passed on when computing formula column sizes.
/// </summary>
private IConnectionExt connection ;

/// <summary>
/// Source of formulas and constants, looked up by column alias. When null, formula and constant
/// columns get no metadata and Visit throws for them.
/// </summary>
private FormulaCatalog formulas ;

private string catalog ;

private string schema ;

/// <summary>
/// Table used when a column carries no table qualifier.
/// </summary>
private string defaultTable ;

/// <summary>
/// Column metadata per table, looked up by the lower-cased resolved table name in Visit and
/// BindJoinColumn.
/// </summary>
private TypedHashtable < string , ColumnInfoCollection > tableColumns ;

/// <summary>
/// Statement whose columns are being bound. Visit(SqlStatement) sets it, and it is swapped
/// temporarily while a sub-query is visited.
/// </summary>
private EvdeFen . Sql . SqlStatement statement ;

/// <summary>
/// Lower-cased alias to original name; when it holds a column's alias, ApplyColumnOptions takes the
/// mapped name.
/// </summary>
private TypedHashtable < string ,string > aliases = new TypedHashtable < string , string > ( ) ;
/// <summary>
/// Only stores the context; nothing is looked up until columns are visited.
/// </summary>
public SqlQueryBinder ( IConnectionExt connection , FormulaCatalog formulas , string catalog , string schema , string defaultTable , TypedHashtable < string , ColumnInfoCollection > tableColumns ) 
{

this . connection = connection ;

this . formulas = formulas ;

this . catalog = catalog ;

this . schema = schema ;

this . defaultTable = defaultTable ;

this . tableColumns = tableColumns ;

}

/// <summary>
/// Same as CreateSchemaParser with no source statement, so columns are unqualified and keep their
/// plain names.
/// </summary>
public static EvdeFen . Sql . SqlParser CreateParser ( ColumnInfoCollection columns , string tableName , bool keysOnly ) 
{

EvdeFen . Sql . SqlParser parser = CreateSchemaParser (columns , tableName , keysOnly , null ) ;

return parser ;

}

/// <summary>
/// Builds a parser over a synthetic SELECT of the given columns from tableName. With a source
/// statement, each column's table becomes the alias of the table it resolves to. An aliased column
/// takes its resolved column name and keeps the alias. An empty collection throws; with keysOnly
/// and no key columns, the select list is empty.
/// </summary>
public static EvdeFen . Sql . SqlParser CreateSchemaParser ( ColumnInfoCollection columns , string tableName , bool keysOnly , EvdeFen . Sql . SqlStatement sourceStatement ) 
{

EvdeFen . Sql . SqlCollection < EvdeFen . Sql . SqlColumn > selectColumns ;

int i ;

EvdeFen . Sql . SqlTable table ;

EvdeFen . Sql . SqlColumn resolvedColumn ;

string alias ;

EvdeFen . Sql . SqlTable resolvedTable ;

EvdeFen . Sql . SqlGeneralColumn column ;

EvdeFen . Sql . SqlSelectStatement select ;

EvdeFen . Sql . SqlParser parser ;

if ( ! columns . IsEmpty ( )   )   
{

selectColumns = new EvdeFen . Sql . SqlCollection < EvdeFen . Sql . SqlColumn > ( ) ;

for ( i = 0 ; i < columns . GetCount ( ) ; i ++ )
    {

// When keysOnly is set, non-key columns are skipped; otherwise every column is kept.
if ( keysOnly && ( ! keysOnly || ! columns . IsKey ( i ) ) )
    continue ;

table = null ;

resolvedColumn = null ;

alias = columns . GetColumnAlias2 ( i ) ;

if (     sourceStatement   !=   null   )   
{

if (     !   Utilities   .   IsNullOrEmpty   (   columns   .   GetTableName2   (   i   )   )   )   
{

resolvedTable = sourceStatement . GetResolvedTable ( columns . GetTableName2 ( i ) ) ;

if ( resolvedTable != null ) 
{

table = new EvdeFen . Sql . SqlTable ( resolvedTable . GetAlias ( ) ) ;

}

}

if (     !   Utilities   .   IsNullOrEmpty   (   alias   )   )   
{

resolvedColumn = sourceStatement . GetResolvedColumn (columns . GetTableName2 (i ) , alias ) ;

}

}

// Without a resolved column, the collection's own column name is used and no alias is passed.
if ( resolvedColumn != null ) 
{

column = new EvdeFen . Sql . SqlGeneralColumn ( table , resolvedColumn . GetColumnName ( ) , alias ) ;

}

else 
{

column = new EvdeFen . Sql . SqlGeneralColumn ( table , columns . GetColumnName2 ( i ) ) ;

}

selectColumns . Add ( column ) ;

}

// Only the select list and the FROM table are given; every other argument is null or false.
select = new EvdeFen . Sql . SqlSelectStatement ( selectColumns , null , null   ,   null   ,   null   ,   false   ,   new   EvdeFen   .   Sql   .   SqlTable   (   tableName   )   ,   null   ,   false   ,   null   ,   null   ,   false   ,   null   ) ;

parser = new EvdeFen . Sql . SqlParser (select ) ;

}

else 
{

throw ErrorFactory . Create (     "MetadataSchemaMgr"   ,   "Unable to get schema."   ,   new   object   [   0   ]   ) ;

}

return parser ;

}

/// <summary>
/// Turns each formula parameter into an argument. Columns become metadata from the collection,
/// nested formulas become the dynamic binding of their own prepared arguments, and operations
/// become synthetic metadata. Constants and literal values are evaluated into static values. The
/// function's Prepare then derives the result, and any failure there is rethrown as a
/// DetailedException.
/// </summary>
public static EvdeFen . Sql . IFunctionArg BuildFunctionArgs (     EvdeFen . Sql . IFunction function   ,   EvdeFen . Sql . SqlFormulaColumn formulaColumn   ,   FormulaCatalog formulaCatalog   ,   ColumnInfoCollection columns   ) 
{

EvdeFen . Sql . SqlCollection < EvdeFen . Sql . SqlExpression > parameters = formulaColumn . GetParameters ( ) ;

EvdeFen . Sql . IFunctionArg [ ] args = new FunctionArgument [ parameters . Size ( ) ] ;

// Parameters of any other kind leave their slot in args null.
for ( int i = 0 ; i < parameters . Size ( ) ; i ++ )
    {

EvdeFen . Sql . SqlExpression parameter = parameters . Get ( i ) ;

if ( parameter is EvdeFen . Sql . SqlGeneralColumn )
    {

EvdeFen . Sql . SqlGeneralColumn generalColumn = ( EvdeFen . Sql . SqlGeneralColumn ) parameter ;

EvdeFen . Sql . MetaInfo meta = null ;

// A column absent from the collection, or a null collection, yields an argument with null
// metadata; found columns get ordinal -1.
if ( columns != null && columns . ContainsName ( generalColumn . GetColumnName ( ) ) )
    {

EvdeFen . Sql . ColumnInfo info = columns . RemoveItem ( generalColumn . GetColumnName ( ) ) ;

meta = EvdeFen . Sql . MetaInfo . CreateFrom (   -   1   ,   info   .   GetTableName   (   )   ,   info   .   GetTableName   (   )   ,   info   .   GetColumnName   (   )   ,   info   .   GetColumnName   (   )   ,   info   )   ;

}

args [ i ] = new FunctionArgument ( meta , null ) ;

}

else if ( parameter is EvdeFen . Sql . SqlFormulaColumn )
    {

EvdeFen . Sql . SqlFormulaColumn nested = ( EvdeFen . Sql . SqlFormulaColumn ) parameter ;

// The nested formula is found by its alias; if none exists, the argument carries null metadata.
EvdeFen . Sql . IFormula formula = formulaCatalog == null ? null : formulaCatalog . GetFormula ( nested . GetAlias ( ) ) ;

EvdeFen . Sql . ColumnInfo info = null ;

if ( formula != null ) 
{

// Recursion handles any depth of nesting, each level preparing its own function.
EvdeFen . Sql . IFunctionArg nestedArgs = BuildFunctionArgs ( formula . GetFunction ( ) , nested , formulaCatalog , columns ) ;

info = nestedArgs . GetDynamicBinding ( ) ;

}

args [ i ] = new FunctionArgument ( info , null ) ;

}

else if ( parameter is EvdeFen . Sql . SqlOperationExpression )
    {

EvdeFen . Sql . SqlOperationExpression operation = ( EvdeFen . Sql . SqlOperationExpression ) parameter ;

int dataType ;

// Uses the same type rule as BindOperationColumn, code 16 for CONCAT and 8 for any other operator.
// The metadata is named after the outer function.
if ( operation . GetOperator ( ) == EvdeFen . Sql . SqlOperationType . CONCAT )
    {

dataType = 16 ;

}

else 
{

dataType = 8 ;

}

args [ i ] = new FunctionArgument ( new EvdeFen . Sql . MetaInfo ( -1 , "" , "" , "" , "" , function . GetName ( ) , function . GetName ( ) , dataType , 0 , 0 , 0 , 0 , false , false , false , true , true , false , false , null , null , null ) , null ) ;

}

else if ( parameter is EvdeFen . Sql . SqlConstantColumn )
    {

EvdeFen . Sql . SqlConstantColumn constantColumn = ( EvdeFen . Sql . SqlConstantColumn ) parameter ;

EvdeFen . Sql . SqlExpression expr = constantColumn . GetExpr ( ) ;

// Constants are evaluated now, so the argument has a static value and no metadata.
EvdeFen . Sql . SqlValue value = expr . Evaluate ( ) ;

args [ i ] = new FunctionArgument ( null , value ) ;

}

else if ( parameter is EvdeFen . Sql . SqlValueExpression )
    {

EvdeFen . Sql . SqlValueExpression valueExpr = ( EvdeFen . Sql . SqlValueExpression ) parameter ;

EvdeFen . Sql . SqlValue value = valueExpr . Evaluate ( ) ;

args [ i ] = new FunctionArgument ( null , value ) ;

}

}

EvdeFen . Sql . IFunctionArg prepared = null ;

try {
prepared = function . Prepare ( args ) ;
}
catch ( System . Exception ex ) {
throw new DetailedException ( "" , ExceptionFormatter.Format ( ex ) , ex ) ;
}

EvdeFen . Sql . IFunctionArg result = prepared ;

return result ;

}

public void Visit (     EvdeFen . Sql . SqlTable table   ) 
{

}

/// <summary>
/// Must run before this statement's columns are visited, since every column binding reads the
/// stored statement.
/// </summary>
public void Visit (     EvdeFen . Sql . SqlStatement statement   ) 
{

this . statement = statement ;

}

/// <summary>
/// Resolves the table from the column's qualifier, else defaultTable, then the statement's resolved
/// table name, lower-cased for the map lookup. Example: qualifier e resolving to Employees gives
/// key employees. It then binds by column kind. A case that leaves metadata null ends in the
/// Unrecognized column error: a formula or constant alias absent from formulas, or a join column
/// whose table key is missing.
/// </summary>
public void Visit (     EvdeFen . Sql . SqlColumn column   ) 
{

string tableName = column . GetTable ( ) != null ? column . GetTable ( ) . GetAlias ( ) : null ;

if ( Utilities . IsNullOrEmpty ( tableName ) )
    {

tableName = defaultTable ;

}

int ordinal = statement . GetColumns ( ) . IndexOf ( column ) ;

ColumnInfoCollection columns = null ;

if ( ! Utilities . IsNullOrEmpty ( tableName ) )
    {

EvdeFen . Sql . SqlTable resolved = statement . GetResolvedTable ( tableName ) ;

if ( resolved != null ) 
{

tableName = resolved . GetValidName ( ) ;

}

string key = tableName . ToLower ( ) ;

if ( tableColumns != null && tableColumns . ContainsKey ( ( object ) key ) )
    {

columns = tableColumns . GetItem ( key ) ;

}

}

if ( column is EvdeFen . Sql . SqlGeneralColumn )
    {

if ( columns == null )
    {

throw ErrorFactory . Create ( "MetadataSchemaMgr" , "Unable to retrieve columns for table [{0}]." , new object[] { tableName } ) ;

}

// Non-select statements and selects with at least one join go through BindJoinColumn, which looks
// up the column's own table in the full map. A single-table select binds against the columns
// already found.
EvdeFen . Sql . SqlSelectStatement select = statement as EvdeFen . Sql . SqlSelectStatement ;

if ( select == null || select . GetJoins ( ) != null && select . GetJoins ( ) . Size ( ) >= 1 )
    {

BindJoinColumn (ordinal , column , tableColumns) ;

}

else 
{

BindGeneralColumn ( ordinal , column , columns ) ;

}

}

else if ( column is EvdeFen . Sql . SqlFormulaColumn )
    {

BindFormulaColumn (ordinal , column , columns) ;

}

else if ( column is EvdeFen . Sql . SqlConstantColumn )
    {

BindConstantColumn (ordinal , column) ;

}

else if ( column is EvdeFen . Sql . SqlOperationColumn )
    {

BindOperationColumn (ordinal , column) ;

}

else if ( column is EvdeFen . Sql . SqlSubQueryColumn )
    {

// A null expression skips the recursive visit, but the column still gets metadata below.
EvdeFen . Sql . SqlSubQueryExpression subQuery = ( EvdeFen . Sql . SqlSubQueryExpression ) ( ( EvdeFen . Sql . SqlSubQueryColumn ) column ) . GetExpr ( ) ;

if ( subQuery != null ) 
{

// Saved and restored in finally because visiting the sub-query can replace this.statement. Without
// the restore, the remaining outer columns would bind against the sub-query.
EvdeFen . Sql . SqlStatement outerStatement = this . statement ;
try {
subQuery . GetQuery ( ) . Accept ( this ) ;
}
catch ( System . Exception ex ) {
throw new DetailedException ( "" , ExceptionFormatter.Format ( ex ) , ex ) ;
}
finally {
this . statement = outerStatement ;
}

}

// The sub-query column itself gets fixed metadata with type code -99 and size 2000, whatever the
// inner binding produced.
column . SetMetadata ( new EvdeFen . Sql . SqlColumnMeta ( new EvdeFen . Sql . MetaInfo ( ordinal , "" , "" , "" , "" , column . GetColumnName ( ) , column . GetAlias ( ) , -99 , 0 , 2000 , 0 , 0 , false , false , false , true , true , false , false , null , null , null ) ) ) ;

}

if (    column   .   GetMetadata   (   )   ==   null   )   
{

throw ErrorFactory . Create (     "MetadataSchemaMgr"   ,   "Unrecognized column [{0}] in query for table [{1}]."   ,   new   object   [   ]   {   column   .   GetColumnName   (   )   ,   tableName   }   )   ;

}

ApplyColumnOptions (column , columns) ;

}

public void Visit (     EvdeFen . Sql . SqlConditionNode condition   ) 
{

}

/// <summary>
/// Sets OriginalName and the formula and constant flags. Steps run in order, and later ones
/// overwrite OriginalName: first the base column name, then the aliases map, then the internal
/// column name, then the alias for formula columns, and finally the alias for aliased columns when
/// the source resolves aliases.
/// </summary>
private void ApplyColumnOptions (   EvdeFen . Sql . SqlColumn column   ,   ColumnInfoCollection columns   ) 
{

EvdeFen . Sql . SqlColumnMeta meta = column . GetMetadata ( ) ;

meta . OriginalName = meta . GetInfo ( ) . GetColumnName ( ) ;

string alias = column . GetAlias ( ) ;

if ( Utilities . IsNullOrEmpty ( meta . OriginalName ) )
    {

meta . OriginalName = "" ;

}

if ( Utilities . IsNullOrEmpty ( alias ) )
    {

alias = "" ;

}

// Lower-cased once here; the aliases map and the formula and constant lookups all use this form.
alias = alias . ToLower ( ) ;

if ( this . aliases . GetCount2 ( ) > 0 && this . aliases . ContainsKey ( ( object ) alias ) )
    {

meta . OriginalName = this . aliases . GetItem ( alias ) ;

}

string extension = meta . GetInfo ( ) . GetExtraInfo ( "extension" ) ;

if ( ! Utilities . IsNullOrEmpty ( extension ) )
    {

meta . ExtensionType = extension ;

}

string tableName = meta . GetInfo ( ) . GetTableName ( ) ;

if ( Utilities . IsNullOrEmpty ( tableName ) )
    {

tableName = statement . GetTableName ( ) ;

}

// Internal names apply only when there is a connection, a table name, the UseInternalName option
// is on, and the table name does not start with sys_ in any case.
if ( connection != null && ! Utilities . IsNullOrEmpty ( tableName ) && ProviderConfiguration . ConfigReader . GetConfigAsBoolean ( EvdeFen . Sql . DbOptions . UseInternalName ) )
    {

if ( ! tableName . ToLower ( ) . StartsWith ( "sys_" ) )
    {

if ( columns != null && columns . ContainsName ( meta . OriginalName ) )
    {

string internalName = columns . GetExtraInfo2 ( meta.OriginalName , "internalcolumnname" ) ;

if ( ! Utilities . IsNullOrEmpty ( internalName ) )
    {

meta . OriginalName = internalName ;

}

}

}

}

// EvaluateFormula is true for a found formula unless its function is server-side. EvaluateConstant
// is true whenever a constant exists for the alias.
if ( formulas != null ) 
{

meta . Formula = formulas . GetFormula ( alias ) ;

if ( meta . Formula != null ) 
{

meta . EvaluateFormula = true ;

EvdeFen . Sql . IFunction function = meta . Formula . GetFunction ( ) ;

if ( function != null && function . IsServerSideFunction ( ) )
    {

meta . EvaluateFormula = false ;

}

}

else 
{

meta . EvaluateFormula = false ;

}

meta . SqlConstant = formulas . GetConstant ( alias ) ;

if ( meta . SqlConstant != null ) 
{

meta . EvaluateConstant = true ;

}

else 
{

meta . EvaluateConstant = false ;

}

// A formula column is then addressed by its lower-cased alias.
if ( meta . Formula != null ) 
{

meta . OriginalName = alias ;

}

}

// With SourceResolvesAliases on and a table that is not a known system table, any aliased column
// is named by its lower-cased alias.
if (     ProviderConfiguration   .   ConfigReader   .   GetConfigAsBoolean   (   EvdeFen   .   Sql   .   DbOptions   .   SourceResolvesAliases   ,   false   )   &&   statement   !=   null   &&   !   SqlMetadataHelper   .   IsKnownSystemTable   (   statement   .   GetTableName   (   )   )   )   
{

if ( column . HasAlias ( ) )
    {

meta . OriginalName = alias ;

}

}

}

/// <summary>
/// Binds against one table's columns. A found name gets metadata from its column info at the
/// select-list ordinal, with the column's table qualifier. An unknown name still binds, with
/// ordinal -1, type code 16 and size 2000, so Visit does not throw for it.
/// </summary>
private void BindGeneralColumn (   int ordinal   ,   EvdeFen . Sql . SqlColumn column   ,   ColumnInfoCollection columns   ) 
{

string columnName = column . GetColumnName ( ) ;

string tableAlias = null ;

EvdeFen . Sql . SqlTable table = column . GetTable ( ) ;

if ( table != null ) 
{

tableAlias = table . GetAlias ( ) ;

}

if ( columns != null && columns . ContainsName ( columnName ) )
    {

EvdeFen . Sql . ColumnInfo info = columns . RemoveItem ( columnName ) ;

column . SetMetadata ( new EvdeFen . Sql . SqlColumnMeta ( EvdeFen . Sql . MetaInfo . CreateFrom (   ordinal   ,   info   .   GetTableName   (   )   ,   tableAlias   ,   info   .   GetColumnName   (   )   ,   column   .   GetAlias   (   )   ,   info   )   )   )   ;

}

else 
{

column . SetMetadata ( new EvdeFen . Sql . SqlColumnMeta ( new EvdeFen . Sql . MetaInfo ( -1 , "" , "" , "" , "" , columnName , column . GetAlias ( ) , 16 , 0 , 2000 , 0 , 0 , false , false , false , true , true , false , false , null , null , null ) ) ) ;

}

}

/// <summary>
/// Repeats Visit's table resolution for this column and looks the result up in the full map. A
/// missing table key leaves metadata unset, so Visit throws. A known table without the column gets
/// the same fallback metadata as BindGeneralColumn.
/// </summary>
private void BindJoinColumn ( int ordinal , EvdeFen . Sql . SqlColumn column , TypedHashtable < string , ColumnInfoCollection > allColumns ) 
{

string tableName = column . GetTable ( ) != null ? column . GetTable ( ) . GetAlias ( ) : null ;

if ( Utilities . IsNullOrEmpty ( tableName ) )
    {

tableName = defaultTable ;

}

EvdeFen . Sql . SqlTable resolved = statement . GetResolvedTable ( tableName ) ;

if ( resolved != null ) 
{

tableName = resolved . GetValidName ( ) ;

}

string key = tableName.ToLower ( ) ;

string tableAlias = null ;

EvdeFen . Sql . SqlTable table = column . GetTable ( ) ;

if ( table != null ) 
{

tableAlias = table . GetAlias ( ) ;

}

if ( allColumns.ContainsKey ( ( object )key ) )
    {

ColumnInfoCollection columns = allColumns.GetItem ( key ) ;

string columnName = column . GetColumnName ( ) ;

if ( columns != null && columns . ContainsName ( columnName ) )
    {

EvdeFen . Sql . ColumnInfo info = columns . RemoveItem ( columnName ) ;

EvdeFen . Sql . MetaInfo meta ;

// For join queries, the metadata copies the column info's own ordinal, catalog, schema and flags,
// with cloned extra info; otherwise the select-list ordinal is used.
if ( statement != null && statement . IsJoinQuery ( ) )
    {

meta = new EvdeFen . Sql . MetaInfo ( info . GetOrdinal ( ) , info . GetCatalogName ( ) , info . GetSchemaName ( ) , info . GetTableName ( ) , tableAlias , info . GetColumnName ( ) , column . GetAlias ( ) , info . GetDataType ( ) , 0 , info . GetColumnSize ( ) , info . GetPrecision ( ) , info . GetScale ( ) , info . GetIsDbGenerated ( ) , info . GetIsOwnedByDB ( ) , info . GetIsHidden ( ) , true , info . GetIsReadonly ( ) , info . GetIsKey ( ) , info . GetIsAutoIncrement ( ) , info . GetDescription ( ) , info . GetReference ( ) , EvdeFen . Sql . InfoUtilities . CloneExtraInfo ( info ) ) ;

}

else 
{

meta = EvdeFen . Sql . MetaInfo . CreateFrom (  ordinal  ,   info  .   GetTableName   (   )  ,  tableAlias  ,   info  .   GetColumnName   (   )  ,   column  .   GetAlias   (   )  ,  info) ;

}

column . SetMetadata ( new EvdeFen . Sql . SqlColumnMeta ( meta ) ) ;

}

else 
{

column . SetMetadata ( new EvdeFen . Sql . SqlColumnMeta ( new EvdeFen . Sql . MetaInfo ( -1 , "" , "" , "" , "" , columnName , column . GetAlias ( ) , 16 , 0 , 2000 , 0 , 0 , false , false , false , true , true , false , false , null , null , null ) ) ) ;

}

}

}

/// <summary>
/// Binds only when formulas holds a formula for the alias; otherwise metadata stays null and Visit
/// throws.
/// </summary>
private void BindFormulaColumn (   int ordinal   ,   EvdeFen . Sql . SqlColumn column   ,   ColumnInfoCollection columns   ) 
{

EvdeFen . Sql . IFormula formula = formulas == null ? null : formulas . GetFormula ( column . GetAlias ( ) ) ;

if ( formula != null ) 
{

EvdeFen . Sql . IFunction function = formula . GetFunction ( ) ;

// Server-side and aggregate formulas reuse the metadata the table already reports under the alias,
// when that entry is a MetaInfo. In that case argument preparation is skipped.
bool serverSide = function . IsServerSideFunction ( ) || function is AggregateFunction2 ;

if ( serverSide && columns != null && columns . HasColumn ( null , column . GetAlias ( ) ) )
    {

EvdeFen . Sql . ColumnInfo existing = columns.CompareNames ( null , column.GetAlias( ) ) ;

if ( existing is EvdeFen . Sql . MetaInfo )
    {

column . SetMetadata ( new EvdeFen . Sql . SqlColumnMeta ( existing ) ) ;

return ;

}

}

ItemList < string > extraInfo = new ItemList < string > ( ) ;

// -99 remains the type when the prepared arguments have neither a dynamic nor a static binding.
int dataType = -99 ;

bool isKey = false ;

EvdeFen . Sql . IFunctionArg args = BuildFunctionArgs (  function  ,   (   EvdeFen . Sql . SqlFormulaColumn   )   column  ,  formulas  ,  columns) ;

EvdeFen . Sql . ColumnInfo binding = args . GetDynamicBinding ( ) ;

int [ ] sizes = null ;

if ( binding != null ) 
{

isKey = binding . GetIsKey ( ) ;

dataType = binding . GetDataType ( ) ;

// Sizes come from the binding only when it reports a positive column size; otherwise they are
// computed from the type below. Example: a binding with size 50, precision 0 and scale 0 gives
// {50, 0, 0}.
if ( binding . GetColumnSize ( ) > 0 )
    {

sizes = new int [] { binding . GetColumnSize ( ) , binding . GetPrecision ( ) , binding . GetScale ( ) } ;

}

}

else if ( args . GetStaticBinding ( ) != null ) 
{

EvdeFen . Sql . SqlValue value = args . GetStaticBinding ( ) ;

dataType = value . GetDataType ( ) ;

}

if ( sizes == null )
    {

sizes = SqlMetadataHelper . ComputeColumnSizes (   (   EvdeFen . Sql . IDataConnection   )   connection  ,  dataType  ,   (   string   )   null  ,   (   string   )   null  ,  false) ;

}

// sizes holds column size, precision and scale, in that order.
EvdeFen . Sql . MetaInfo meta = new EvdeFen . Sql . MetaInfo ( ordinal , "" , "" , null , null , column . GetColumnName ( ) , column . GetAlias ( ) , dataType , 0 , sizes [ 0 ] , sizes [ 1 ] , sizes [ 2 ] , false , false , false , true , true , isKey , false , null , null , extraInfo ) ;

column . SetMetadata ( new EvdeFen . Sql . SqlColumnMeta ( meta ) ) ;

}

}

/// <summary>
/// Types a constant named by its alias. The default is code 16 and booleans take 3. Numbers take 11
/// when the text parses as an integer and 8 when parsing throws; for example 42 takes 11. A missing
/// constant leaves metadata null, and Visit throws.
/// </summary>
private void BindConstantColumn (   int ordinal   ,   EvdeFen . Sql . SqlColumn column   ) 
{

EvdeFen . Sql . SqlValue value = formulas == null ? null : formulas . GetConstant ( column . GetAlias ( ) ) ;

if ( value != null ) 
{

int dataType = 16 ;

if ( value . GetValueType ( ) == EvdeFen . Sql . SqlValueType . NUMBER )
    {

try {
DataHelper .ParseInteger (value . GetValueAsString ( ( string ) null ) ) ;
dataType = 11 ;
}
catch ( System . Exception )
    {

dataType = 8 ;

}

}

else if ( value . GetValueType ( ) == EvdeFen . Sql . SqlValueType . BOOLEAN )
    {

dataType = 3 ;

}

int [ ] sizes = SchemaDefinitions .GetColumnSizes (dataType  ,   ( string )null  ,   ( string )null) ;

EvdeFen . Sql . MetaInfo meta = new EvdeFen . Sql . MetaInfo ( ordinal , "" , "" , "" , "" , column . GetAlias ( ) , column . GetAlias ( ) , dataType , 0 , sizes [ 0 ] , sizes [ 1 ] , sizes [ 2 ] , false , false , false , false , true , false , false , "This column ia automatically generated and maps to a constant." , null , null ) ;

column . SetMetadata ( new EvdeFen . Sql . SqlColumnMeta ( meta ) ) ;

}

}

/// <summary>
/// Applies the same type rule as BuildFunctionArgs, code 16 for CONCAT and 8 otherwise. Sizes are
/// looked up for that type, and the alias serves as both name and label.
/// </summary>
private void BindOperationColumn (   int ordinal   ,   EvdeFen . Sql . SqlColumn column   ) 
{

int dataType ;

EvdeFen . Sql . SqlOperationExpression operation = ( EvdeFen . Sql . SqlOperationExpression ) ( ( EvdeFen . Sql . SqlOperationColumn ) column ) . GetExpr ( ) ;

if ( operation . GetOperator ( ) == EvdeFen . Sql . SqlOperationType . CONCAT )
    {

dataType = 16 ;

}

else 
{

dataType = 8 ;

}

int [ ] sizes = SchemaDefinitions .GetColumnSizes (dataType  ,   ( string )null  ,   ( string )null) ;

EvdeFen . Sql . MetaInfo meta = new EvdeFen . Sql . MetaInfo ( ordinal , "" , "" , "" , "" , column . GetAlias ( ) , column . GetAlias ( ) , dataType , 0 , sizes [ 0 ] , sizes [ 1 ] , sizes [ 2 ] , false , false   ,   false   ,   false   ,   true   ,   false   ,   false   ,   "This column ia automatically generated and maps to a operation column."   ,   null   ,   null   )   ;

column.SetMetadata (new EvdeFen.Sql.SqlColumnMeta (meta) ) ;

}
}
}
