/*
 * Turns each fixed schema query text (SELECT * FROM ASYS_...) into a query over the asys_* tables,
 * and is called by RewriteQuery in SchemaQueryBase. The if blocks are tested in order, and the
 * first one whose sx check against str succeeds returns its text. Most branches return a constant
 * string. The TABLES and VIEWS branches build their text at call time, adding a TableType filter
 * taken from the connection's table type extension. When no branch matches, the method returns
 * null.
 */
using System;

namespace SqlFunctions
{
  //
  // Summary:
  //   The implementation class of direct mode schema.
  internal sealed class MetadataQueryResolver : SchemaQueryBase
  {
    // Summary:
    //   Initialize a new instance of MetadataQueryResolver.
    //
    // Parameters:
    //   connection:
    //     A CDataConnection that use dynamic schema.
    public MetadataQueryResolver(DataConnection connection) : base(connection)
    {
    }

    //
    // Summary:
    //   Returns mapping query.
    //
    // Parameters:
    //   str:
    //     SQL statement.
    //
    // Return value:
    //   mapping query
    protected internal override string ResolveQuery(string str)
    {
      //
      // TABLECOLUMNS
      //
      if (StringUtil.sx("SELECT * FROM ASYS_TABLECOLUMNS", str))
      {
        // Lists the columns of base tables. IsNullable is forced to 0 when IsOwnedByDB is true and
        // otherwise copies tc.IsNullable, and IsIdentity is IsOwnedByDB itself. Every column with
        // no source here is filled with a NULL, '' or 0 constant, while Scale is read as stored.
        // The WHERE test on t.TableType drops any column whose parent row in asys_tables is
        // missing or is not of type TABLE, so the LEFT JOIN keeps no unmatched rows.
        return "" +
        "     SELECT tc.Id, tc.ParentId, tc.ColumnName, tc.Ordinal,\n" +
        "          CASE \n" +
        "            WHEN tc.IsOwnedByDB THEN 0\n" +
        "            ELSE tc.IsNullable\n" +
        "          END AS IsNullable,\n" +
        "          tc.DataType, tc.IsDbGenerated, tc.IsOwnedByDB as IsIdentity,\n" +
        "          NULL as [Default], NULL as MaxLength, NULL as DateTimePrecision,\n" +
        "          NULL as Precision, Scale, '' as CollationCatalog, \n" +
        "          '' as CollationSchema, '' as CollationName, \n" +
        "          '' as CharacterSetCatalog, '' as CharacterSetSchema, \n" +
        "          '' as CharacterSetName, 0 as IsMultiSet, \n" +
        "          t.TableType AS TableType" +
        "        FROM asys_tablecolumns AS tc LEFT JOIN asys_tables AS t ON tc.ParentId = t.Id WHERE t.TableType IN ('TABLE')";
      }
      //
      // VIEWCOLUMNS
      //
      if (StringUtil.sx("SELECT * FROM ASYS_VIEWCOLUMNS", str))
      {
        // Same column list as the TABLECOLUMNS branch. The only change is the filter, which keeps
        // columns whose parent table has TableType VIEW.
        return "" +
        "        SELECT tc.Id, tc.ParentId, tc.ColumnName, tc.Ordinal,\n" +
        "          CASE \n" +
        "            WHEN tc.IsOwnedByDB THEN 0\n" +
        "            ELSE tc.IsNullable\n" +
        "          END AS IsNullable,\n" +
        "          tc.DataType, tc.IsDbGenerated, tc.IsOwnedByDB as IsIdentity,\n" +
        "          NULL as [Default], NULL as MaxLength, NULL as DateTimePrecision,\n" +
        "          NULL as Precision, Scale, '' as CollationCatalog, \n" +
        "          '' as CollationSchema, '' as CollationName, \n" +
        "          '' as CharacterSetCatalog, '' as CharacterSetSchema, \n" +
        "          '' as CharacterSetName, 0 as IsMultiSet, \n" +
        "          t.TableType AS TableType" +
        "        FROM asys_tablecolumns tc LEFT JOIN asys_tables t ON tc.ParentId = t.Id WHERE t.TableType IN ('VIEW')";
      }
      //
      // PROCEDURES
      //
      if (StringUtil.sx("SELECT * FROM ASYS_PROCEDURES", str))
      {
        // Keeps only asys_procedures rows with ProcedureType PROCEDURE. Functions come from the
        // same table through the next branch.
        return "" +
        "        SELECT Id, ProcedureName, CatalogName, SchemaName\n" +
        "        FROM asys_procedures WHERE ProcedureType = 'PROCEDURE'";
      }
      //
      // FUNCTIONS
      //
      if (StringUtil.sx("SELECT * FROM ASYS_FUNCTIONS", str))
      {
        // Reads the FUNCTION rows of asys_procedures. Every return-type column is a constant:
        // ReturnTypeName is always 'string' and the numeric and flag columns are 0. CatalogName
        // and SchemaName are blanked rather than read.
        return "" +
        "     SELECT Id, ProcedureName, '' as CatalogName, '' as SchemaName,\n" +
        "          'string' as ReturnTypeName, 0 as ReturnMaxLength, 0 as ReturnPrecision,\n" +
        "          0 as ReturnDateTimePrecision, 0 as ReturnScale, '' as ReturnCollationCatalog,\n" +
        "          '' as ReturnCollationSchema, '' as ReturnCollationName,\n" +
        "          '' as ReturnCharacterSetCatalog, '' as ReturnCharacterSetSchema,\n" +
        "          '' as ReturnCharacterSetName, 0 as ReturnIsMultiSet, 0 as IsAggregate, \n" +
        "          0 as IsBuiltIn, 0 as IsNiladic\n" +
        "        FROM asys_procedures WHERE ProcedureType = 'FUNCTION'";
      }
      //
      // PROCEDUREPARAMETERS
      //
      if (StringUtil.sx("SELECT * FROM ASYS_PROCEDUREPARAMETERS", str))
      {
        // Has no filter, so every asys_procedureparameters row is returned. Direction is selected
        // twice, once as Direction and once aliased as Mode.
        return "" +
        "     SELECT Id, ParentId, ParameterName, Ordinal, \n" +
        "          Direction, DataType,\n" +
        "          NULL as MaxLength, NULL as DateTimePrecision,\n" +
        "          NULL as Precision, Scale, ''as CollationCatalog, \n" +
        "          '' as CollationSchema, '' as CollationName, \n" +
        "          '' as CharacterSetCatalog, '' as CharacterSetSchema, \n" +
        "          '' as CharacterSetName, 0 as IsMultiSet,\n" +
        "          Direction as Mode, NULL as [Default]\n" +
        "        FROM asys_procedureparameters";

      }
      //
      // FUNCTIONPARAMETERS
      //
      if (StringUtil.sx("SELECT * FROM ASYS_FUNCTIONPARAMETERS", str))
      {
        // Returns exactly the same query as the PROCEDUREPARAMETERS branch, so function parameters
        // and procedure parameters come from the same unfiltered rows.
        return "" +
        "      SELECT Id, ParentId, ParameterName, Ordinal, \n" +
        "          Direction, DataType,\n" +
        "          NULL as MaxLength, NULL as DateTimePrecision,\n" +
        "          NULL as Precision, Scale, ''as CollationCatalog, \n" +
        "          '' as CollationSchema, '' as CollationName, \n" +
        "          '' as CharacterSetCatalog, '' as CharacterSetSchema, \n" +
        "          '' as CharacterSetName, 0 as IsMultiSet,\n" +
        "          Direction as Mode, NULL as [Default]\n" +
        "        FROM asys_procedureparameters";

      }
      //
      // CONSTRAINTS
      //
      if (StringUtil.sx("SELECT * FROM ASYS_CONSTRAINTS", str))
      {
        // The inner join matches c.TableName against t.Id, so the TableName column is compared
        // with table Ids. Constraints whose table is not of type TABLE, or has no asys_tables row,
        // are dropped.
        return "" +
        "      SELECT c.Id, c.TableName, c.ConstraintName, 0 as IsDeferrable,\n" +
        "          0 as IsInitiallyDeferred, ConstraintType\n" +
        "        FROM asys_constraints c INNER JOIN asys_tables t\n" +
        "          ON c.TableName = t.Id AND t.TableType = 'TABLE'";
      }
      //
      // CHECKCONSTRAINTS
      //
      if (StringUtil.sx("SELECT * FROM ASYS_CHECKCONSTRAINTS", str))
      {
        // Selects CHECK constraints by Id only. Expression is always an empty string.
        return "" +
        "      SELECT Id, '' as Expression\n" +
        "        FROM asys_constraints where ConstraintType='CHECK'";
      }
      //
      // CONSTRAINTCOLUMNS
      //
      if (StringUtil.sx("SELECT * FROM ASYS_CONSTRAINTCOLUMNS", str))
      {
        // Both joins are LEFT, but the WHERE test on t.TableType again drops rows whose table is
        // missing or is not a TABLE.
        return "" +
        "      SELECT ConstraintId, ColumnId\n" +
        "        FROM asys_constraintcolumns as cc LEFT JOIN asys_constraints as c\n" +
        "        ON cc.Id = c.Id LEFT JOIN asys_tables as t ON c.TableName = t.Id WHERE t.TableType = 'TABLE'";
      }
      //
      // FOREIGNKEYCONSTRAINTS
      //
      if (StringUtil.sx("SELECT * FROM ASYS_FOREIGNKEYCONSTRAINTS", str))
      {
        // UpdateRule and DeleteRule are constant empty strings for every FOREIGN KEY row.
        return "" +
        "      SELECT Id, '' as UpdateRule, '' as DeleteRule\n" +
        "        FROM asys_constraints where ConstraintType='FOREIGN KEY'";
      }
      //
      // FOREIGNKEYS
      //
      if (StringUtil.sx("SELECT * FROM ASYS_FOREIGNKEYS", str))
      {
        // Passes asys_foreignkeys through with no filter or extra columns.
        return "" +
        "      SELECT Id, Ordinal, ConstraintId,\n" +
        "          FromColumnId, ToColumnId\n" +
        "        FROM asys_foreignkeys";
      }
      //
      // VIEWCONSTRAINTS
      //
      if (StringUtil.sx("SELECT * FROM ASYS_VIEWCONSTRAINTS", str))
      {
        // Same query as the CONSTRAINTS branch, except that the joined table must have TableType
        // VIEW.
        return "" +
        "      SELECT c.Id, c.TableName, c.ConstraintName, 0 as IsDeferrable,\n" +
        "          0 as IsInitiallyDeferred, ConstraintType\n" +
        "        FROM asys_constraints c INNER JOIN asys_tables t\n" +
        "          ON c.TableName = t.Id AND t.TableType = 'VIEW'";
      }
      //
      // VIEWCONSTRAINTCOLUMNS
      //
      if (StringUtil.sx("SELECT * FROM ASYS_VIEWCONSTRAINTCOLUMNS", str))
      {
        // Same as CONSTRAINTCOLUMNS but filtered to VIEW tables, and it qualifies both selected
        // columns with cc.
        return "" +
        "      SELECT cc.ConstraintId, cc.ColumnId\n" +
        "        FROM asys_constraintcolumns as cc LEFT JOIN asys_constraints as C\n" +
        "        ON cc.Id = c.Id LEFT JOIN asys_tables as t ON c.TableName = t.Id WHERE t.TableType = 'VIEW'";
      }
      //
      // VIEWFOREIGNKEYS
      //
      if (StringUtil.sx("SELECT * FROM ASYS_VIEWFOREIGNKEYS", str))
      {
        return "" +
        "     SELECT Id, 0 as Ordinal, '' as ConstraintId,\n" +
        "          '' as FromColumnId, '' as ToColumnId\n" +
        "        FROM asys_constraints where ConstraintType='FOREIGN KEY_2'";
      }
      //
      // VIEWS
      //
      if (StringUtil.sx("SELECT * FROM ASYS_VIEWS", str))
      {
        // Unlike the constant branches, this query is built at call time because the view types
        // come from the connection's provider.
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
        stringBuilder.Append("SELECT ");
        stringBuilder.Append("Id, TableName, CatalogName, SchemaName ");
        // The trailing space keeps the optional WHERE clause from running into the table name.
        stringBuilder.Append("FROM asys_tables ");
        // JoinQuoted wraps each view type in single quotes, doubles any embedded quote, and joins
        // the results with ", ". For example, {"VIEW", "SYSTEM VIEW"} gives 'VIEW', 'SYSTEM VIEW'.
        // It returns null for a null or empty array.
        System.String text = SchemaQueryBase.JoinQuoted(this.Provider.GetTableTypeExtension().GetViewTypes());
        // The IN filter is appended only when Xh(text) is false. Otherwise the query returns every
        // asys_tables row.
        if (!StringUtil.Xh(text))
        {
          stringBuilder.Append("WHERE TableType IN (").Append(text).Append(")");
        }
        return stringBuilder.ToString();
      }
      //
      // TABLES
      //
      if (StringUtil.sx("SELECT * FROM ASYS_TABLES", str))
      {
        // Mirrors the VIEWS branch, but filters on GetTableTypes instead of GetViewTypes.
        System.Text.StringBuilder stringBuilder2 = new System.Text.StringBuilder();
        stringBuilder2.Append("SELECT ");
        stringBuilder2.Append("Id, TableName, CatalogName, SchemaName ");
        stringBuilder2.Append("FROM asys_tables ");
        System.String text2 = SchemaQueryBase.JoinQuoted(this.Provider.GetTableTypeExtension().GetTableTypes());
        if (!StringUtil.Xh(text2))
        {
          stringBuilder2.Append("WHERE TableType IN (").Append(text2).Append(")");
        }
        return stringBuilder2.ToString();
      }
      // Reached when no branch matched str. The caller receives null rather than the input text.
      return null;
    }


   }
}
