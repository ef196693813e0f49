/*
 * Resolves named items of one parsed SQL statement into strings for an IStringResolver consumer.
 * The constructor keeps the parser and a partition type. Resolve hands each name to GetItemValue
 * and turns any failure into a DetailedException. GetItemValue renders the matching part of the
 * parser's current statement through an SqlBuilder, and returns an empty string for names that
 * don't apply to that kind of statement. GetAll lists the item names and GetDefault gives the
 * "_query" prefix. No field is reassigned after construction, and each lookup builds fresh
 * builders, so calls can come in any order.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions {
  /// <summary>
  /// Partition item iterator
  /// </summary>
  internal class AdoQueryItem : IStringResolver {

    /// <summary>
    /// Original statement
    /// </summary>
    private SqlParser parser;

    /// <summary>
    /// Query parameters
    /// </summary>
    private QueryParameterCollection parameters;

    /// <summary>
    /// Partition index
    /// </summary>
    private int partitionType;

    /// <summary>
    /// The parser is read again on every lookup, so items always reflect its current statement. The
    /// partition type is inspected only by the Isschemaonly item.
    /// </summary>
    public AdoQueryItem(SqlParser parser, QueryParameterCollection parameters, int partitionType) {
      this.parser = parser;
      this.parameters = parameters;
      this.partitionType = partitionType;
    }

    /// <summary>
    /// Get partition item data
    /// </summary>
    /// <param name="itemName">Partition item name</param>
    /// <returns>Partition item value</returns>
    public string Resolve(string itemName){
      // Every exception from building an item is rethrown as a DetailedException. It is tagged
      // "ADOQueryItem", carries the formatted message and keeps the original as its inner
      // exception, so callers handle a single exception type.
      try {
        return GetItemValue(itemName);
      } catch (System.Exception e) {
        throw new DetailedException("ADOQueryItem", ExceptionFormatter.GetMessage(e), e);
      }
    }

    public string ResolveWith(string itemName, string exception){
      string result = ""; 
      return result;
    }

    public string[] GetAll(){
      // ResolvedCriteria is answered by GetItemValue but is not part of this list.
      string[] items = new string[]{ QUERY, COLUMNS, TABLE, ISJOIN, JOINTABLE, CRITERIA, ORDER_BY, GROUP_BY, LIMIT, OFFSET, INSERT_SELECT, UPDATE_SELECT, UPSERT_SELECT, DELETE_SELECT, BULK_COLUMNS, TEMPTABLE_COLUMNS, NULL_UPDATES, SCHEMA_ONLY};
      return items;
    }

    public string GetDefault(){
      string prefix = "_query";
      return prefix;
    }

    /// <summary>
    /// Get partition item data
    /// </summary>
    /// <param name="itemName">Partition item name</param>
    /// <returns>Partition item value</returns>
    private string GetItemValue(string itemName){
      // Two builders are kept. The original one renders parts as written. The resolved clone has
      // parameter value resolution switched on in its options and is used only for
      // ResolvedCriteria.
      SqlBuilder original = SqlBuilder.CreateBuilder();
      SqlBuilder resolved = original.Clone();
      RebuildOptions options = resolved.GetBuildOptions();
      options.SetResolveParameterValues(true);
      resolved.SetBuildOptions(options);
      // The statement is fetched once per lookup. When it is null, every name, Query included,
      // resolves to an empty string.
      SqlStatement statement = this.parser.GetStatement();
      

      string value;
      if (statement != null){
        // Names are matched ignoring case, so "query", "Query" and "QUERY" all return the parser's
        // original SQL text.
        if (Utilities.EqualsIgnoreCase(QUERY, itemName)){
          if (parser != null){
            value = parser.GetOriginal();
          } else {
            value = "";
          }
        } else if (Utilities.EqualsIgnoreCase(COLUMNS, itemName)){
          value = original.BuildColumns(statement.GetColumns());
        } else if (Utilities.EqualsIgnoreCase(TABLE, itemName)){
          value = original.BuildTable(statement.GetTable());
        } else if (Utilities.EqualsIgnoreCase(ISJOIN, itemName)){
          // Returns the literal strings "True" or "False", not a boolean.
          value = statement.GetTable().HasJoin() ? "True" : "False";
        } else if (Utilities.EqualsIgnoreCase(JOINTABLE, itemName)){
          SqlTable table = statement.GetTable();
          // A join table is rendered only when the table reports a join and also has a join
          // object. Otherwise the value is empty.
          if ((table.HasJoin()) && (table.GetJoin() != null)){
            value = original.BuildTable(table.GetJoin().GetTable());
          } else {
            value = "";
          }
        } else if (Utilities.EqualsIgnoreCase(CRITERIA, itemName)){
          value = original.BuildCriteria(statement.GetCriteria());
        } else if (Utilities.EqualsIgnoreCase(RESOLVE_CRITERIA, itemName)){
          // Same criteria as the Criteria item, but rendered by the clone that resolves parameter
          // values.
          value = resolved.BuildCriteria(statement.GetCriteria());
        } else if (Utilities.EqualsIgnoreCase(ORDER_BY, itemName)){
          // Order by and group by exist only on select statements. Any other statement type yields
          // an empty string.
          if (statement is SqlSelectStatement){
            value = original.BuildOrderBy(((SqlSelectStatement)statement).GetOrderBy());
          } else {
            value = "";
          }
        } else if (Utilities.EqualsIgnoreCase(GROUP_BY, itemName)){
          // Like Orderby, a non-select statement resolves to "".
          if (statement is SqlSelectStatement){
            value = original.BuildGroupBy(((SqlSelectStatement)statement).GetGroupBy());
          } else {
            value = "";
          }
        } else if (Utilities.EqualsIgnoreCase(LIMIT, itemName)){
          // Limit and offset are read from any SqlQueryStatement and rendered as expressions.
          if (statement is SqlQueryStatement){
            value = original.BuildExpr(((SqlQueryStatement)statement).GetLimitExpr());
          } else {
            value = "";
          }
        } else if (Utilities.EqualsIgnoreCase(OFFSET, itemName)){
          if (statement is SqlQueryStatement){
            value = original.BuildExpr(((SqlQueryStatement)statement).GetOffsetExpr());
          } else {
            value = "";
          }
        } else if (Utilities.EqualsIgnoreCase(INSERT_SELECT, itemName)){
          // The four *select items render the whole statement, and only when it is of the matching
          // type and carries a nested select. For example, an insert with a VALUES list and no
          // select yields an empty string for Insertselect.
          if ((statement is SqlInsertStatement) && (((SqlInsertStatement)statement).GetSelect() != null)){
            value = original.Build(statement);
          } else {
            value = "";
          }
        } else if (Utilities.EqualsIgnoreCase(UPDATE_SELECT, itemName)){
          if ((statement is SqlUpdateStatement) && (((SqlUpdateStatement)statement).GetSelect() != null)){
            value = original.Build(statement);
          } else {
            value = "";
          }
        } else if (Utilities.EqualsIgnoreCase(UPSERT_SELECT, itemName)){
          if ((statement is SqlUpsertStatement) && (((SqlUpsertStatement)statement).GetSelect() != null)){
            value = original.Build(statement);
          } else {
            value = "";
          }
        } else if (Utilities.EqualsIgnoreCase(DELETE_SELECT, itemName)){
          if ((statement is SqlDeleteStatement) && (((SqlDeleteStatement)statement).GetSelect() != null)){
            value = original.Build(statement);
          } else {
            value = "";
          }
        } else if (Utilities.EqualsIgnoreCase(BULK_COLUMNS, itemName)){
          // For insert, update and upsert with a nested select, the outer statement's own column
          // list is used. For delete, the nested select's columns are used instead.
          if ((statement is SqlInsertStatement) && (((SqlInsertStatement)statement).GetSelect() != null)) {
            value = original.BuildColumns(statement.GetColumns());
          } else if ((statement is SqlUpdateStatement) && (((SqlUpdateStatement)statement).GetSelect() != null)) {
            value = original.BuildColumns(statement.GetColumns());
          } else if ((statement is SqlUpsertStatement) && (((SqlUpsertStatement)statement).GetSelect() != null)) {
            value = original.BuildColumns(statement.GetColumns());
          } else if ((statement is SqlDeleteStatement) && (((SqlDeleteStatement)statement).GetSelect() != null)) {
            value = original.BuildColumns(((SqlDeleteStatement)statement).GetSelect().GetColumns());
          } else {
            value = "";
          }
        } else if (Utilities.EqualsIgnoreCase(TEMPTABLE_COLUMNS, itemName)){
          // Unlike Bulkoperationcolumns, this item always takes its columns from the nested
          // select, for all four statement types.
          if ((statement is SqlInsertStatement) && (((SqlInsertStatement)statement).GetSelect() != null)) {
            value = original.BuildColumns(((SqlInsertStatement)statement).GetSelect().GetColumns());
          } else if ((statement is SqlDeleteStatement) && (((SqlDeleteStatement)statement).GetSelect() != null)) {
            value = original.BuildColumns(((SqlDeleteStatement)statement).GetSelect().GetColumns());
          } else if ((statement is SqlUpdateStatement) && (((SqlUpdateStatement)statement).GetSelect() != null)) {
            value = original.BuildColumns(((SqlUpdateStatement)statement).GetSelect().GetColumns());
          } else if ((statement is SqlUpsertStatement) && (((SqlUpsertStatement)statement).GetSelect() != null)) {
            value = original.BuildColumns(((SqlUpsertStatement)statement).GetSelect().GetColumns());
          } else {
            value = "";
          }
        } else if (Utilities.EqualsIgnoreCase(NULL_UPDATES, itemName)){
          value = new UpdateColumnListBuilder().BuildUpdateColumnList(statement);
        } else if (Utilities.EqualsIgnoreCase(SCHEMA_ONLY, itemName)){
          // Partition type 2 is the only value reported as schema-only.
          if (partitionType == 2){
            value = "True";
          } else {
            value = "False";
          }
        } else {
          // Unknown item names resolve to an empty string instead of raising an error.
          value = "";
        }
      } else {
        value = "";
      }
      return value;
    }

    /// <summary>
    /// These strings are the item names callers pass to Resolve. Matching ignores case, so the
    /// casing here matters only for what GetAll reports.
    /// </summary>
    private static string QUERY = "Query";
    private static string COLUMNS = "SelectColumns";
    private static string TABLE = "Table";
    private static string ISJOIN = "Isjoin";
    private static string JOINTABLE = "Jointable";
    private static string CRITERIA = "Criteria";
    private static string RESOLVE_CRITERIA = "ResolvedCriteria";
    private static string ORDER_BY = "Orderby";
    private static string GROUP_BY = "Groupby";
    private static string LIMIT = "Limit";
    private static string OFFSET = "Offset";
    private static string INSERT_SELECT = "Insertselect";
    private static string UPDATE_SELECT = "Updateselect";
    private static string UPSERT_SELECT = "Upsertselect";
    private static string DELETE_SELECT = "Deleteselect";
    private static string BULK_COLUMNS = "Bulkoperationcolumns";
    private static string TEMPTABLE_COLUMNS = "Temptablecolumns";
    private static string NULL_UPDATES = "Nullupdates";
    private static string SCHEMA_ONLY = "Isschemaonly";

  }
}
