/*
 * Rewrites the fixed ASYS_* schema query texts into queries over the sys_* catalog tables. Each
 * branch appends to one shared StringBuilder. Identifiers are built from several name columns:
 * BracketedKey produces forms such as [cat][schema][table], and UnderscoredKey produces
 * pk_Table_Column for primary keys. Table and view filters use the type lists from the
 * connection's table type extension, joined by JoinQuoted. Paired texts share one branch:
 * TABLECOLUMNS with VIEWCOLUMNS, the two parameter queries, and CONSTRAINTCOLUMNS with
 * VIEWCONSTRAINTCOLUMNS. When no branch appends anything, the input text is returned unchanged.
 */
using System;
using System.Text;

namespace SqlFunctions
{
  //
  // Summary:
  //   The implementation class of dynamic schema.
  internal sealed class SysCatalogQueryBuilder : SchemaQueryBase
  {
    
    // Summary:
    //   Initialize a new instance of SysCatalogQueryBuilder.
    //
    // Parameters:
    //   connection:
    //     A CDataConnection that use dynamic schema.
    public SysCatalogQueryBuilder(DataConnection connection) : base(connection)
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
      // All branches below are an else-if chain writing into this builder. At most one branch
      // runs, and an empty builder at the end means nothing matched.
      StringBuilder stringBuilder = new StringBuilder();
      //
      // TABLES
      //
      if (StringUtil.sx("SELECT * FROM ASYS_TABLES", str))
      {
        stringBuilder.Append("SELECT ");
        // Produces REPLACE(CONCAT('[',CatalogName, '][' ,SchemaName, '][' ,TableName,']'), '[]',
        // '') AS Id. For catalog c, schema s and table t this yields [c][s][t]. With an empty
        // schema, [c][][t] becomes [c][t].
        stringBuilder.Append(SysCatalogQueryBuilder.BracketedKey(new string[]{"CatalogName", "SchemaName", "TableName"},
                                  "Id"));
        stringBuilder.Append(", TableName, CatalogName, SchemaName");
        stringBuilder.Append("  FROM sys_tables");
        // The WHERE clause is added only when Xh(text) is false. Otherwise every sys_tables row is
        // returned.
        String text = SysCatalogQueryBuilder.JoinQuoted(this.Provider.GetTableTypeExtension().GetTableTypes());
        if (!StringUtil.Xh(text))
        {
          stringBuilder.Append(" WHERE TableType IN (").Append(text).Append(")");
        }
      }
      //
      // VIEWS
      //
      else if (StringUtil.sx("SELECT * FROM ASYS_VIEWS", str))
      {
        stringBuilder.Append("SELECT ");
        stringBuilder.Append(SysCatalogQueryBuilder.BracketedKey(new string[]{"CatalogName", "SchemaName", "TableName"},
                                  "Id"));
        stringBuilder.Append(", TableName, CatalogName, SchemaName");
        stringBuilder.Append("  FROM sys_tables");
        String text = SysCatalogQueryBuilder.JoinQuoted(this.Provider.GetTableTypeExtension().GetViewTypes());
        if (!StringUtil.Xh(text))
        {
          stringBuilder.Append(" WHERE TableType IN (").Append(text).Append(")");
        }
      }
      //
      // TABLECOLUMNS/VIEWCOLUMNS
      //
      else if (StringUtil.sx("SELECT * FROM ASYS_TABLECOLUMNS", str) ||
              StringUtil.sx("SELECT * FROM ASYS_VIEWCOLUMNS", str))
      {
        // One query serves both tables and views, with no TableType filter. The column Id is the
        // bracketed key of catalog, schema, table and column, and ParentId is the bracketed key
        // without the column. ParentId therefore equals the Id built by the TABLES and VIEWS
        // branches for the same table.
        stringBuilder.Append("SELECT ");
        stringBuilder.Append(SysCatalogQueryBuilder.BracketedKey(new string[]
                              {
                                "CatalogName",
                                "SchemaName",
                                "TableName",
                                "ColumnName"
                              }, "Id")).Append(",");
        stringBuilder.Append(SysCatalogQueryBuilder.BracketedKey(new string[]
                              {
                                "CatalogName",
                                "SchemaName",
                                "TableName"
                              }, "ParentId")).Append(",");
        // A column that is both a key and read-only reports IsNullable 0 and IsIdentity 1. Any
        // other column reports IsNullable 1 or 0 from its own flag, and IsDbGenerated comes from
        // IsGeneratedColumn. The query calls _EF_DATA_TYPE_ and _EF_GET_SCALE_, which the engine
        // running the rewritten query must provide.
        stringBuilder.Append("ColumnName, Ordinal,\n" +
                             "  CASE \n" +
                             "    WHEN (IsKey = 'True' AND IsReadOnly = 'True') THEN 0\n" +
                             "    ELSE (CASE WHEN IsNullable THEN 1 ELSE 0 END)\n" +
                             "  END AS IsNullable,\n" +
                             "  _EF_DATA_TYPE_(DataType) as DataType," +
                             "(CASE WHEN IsGeneratedColumn THEN 1 ELSE 0 END) AS IsDbGenerated, " +
                             "(CASE WHEN (IsKey = 'True' AND IsReadOnly = 'True') THEN 1 ELSE 0 END) as IsIdentity,\n" +
                             "  NULL as [Default], NULL as MaxLength, NULL as DateTimePrecision,\n" +
                             "  NULL as Precision, _EF_GET_SCALE_(DataType) AS Scale, '' as CollationCatalog, \n" +
                             "  '' as CollationSchema, '' as CollationName, \n" +
                             "  '' as CharacterSetCatalog, '' as CharacterSetSchema, \n" +
                             "  '' as CharacterSetName, 0 as IsMultiSet\n" +
                             "FROM sys_tablecolumns ");
      }
      //
      // PROCEDURES
      //
      else if (StringUtil.sx("SELECT * FROM ASYS_PROCEDURES", str))
      {
        // Unlike the FUNCTIONS branch, no ProcedureType filter is applied, so every sys_procedures
        // row is returned. Id is the bracketed key of catalog, schema and procedure name.
        stringBuilder.Append("SELECT ");
        stringBuilder.Append(SysCatalogQueryBuilder.BracketedKey(new string[]{"CatalogName", "SchemaName", "ProcedureName"},
                                             "Id")).Append(",");
        stringBuilder.Append("ProcedureName, CatalogName, SchemaName");
        stringBuilder.Append(" FROM sys_procedures");
      }
      //
      // FUNCTIONS
      //
      else if (StringUtil.sx("SELECT * FROM ASYS_FUNCTIONS", str))
      {
        // Uses the same Id key as PROCEDURES. All return-type columns are constants, and only rows
        // with ProcedureType FUNCTION are kept.
        stringBuilder.Append("SELECT ");
        stringBuilder.Append(SysCatalogQueryBuilder.BracketedKey(new string[]{"CatalogName", "SchemaName", "ProcedureName"},
                                        "Id")).Append(",");
        stringBuilder.Append("ProcedureName, '' as CatalogName, '' as SchemaName,\n");
        stringBuilder.Append("  'string' as ReturnTypeName, 0 as ReturnMaxLength, 0 as ReturnPrecision,\n");
        stringBuilder.Append("  0 as ReturnDateTimePrecision, 0 as ReturnScale, '' as ReturnCollationCatalog,\n");
        stringBuilder.Append("  '' as ReturnCollationSchema, '' as ReturnCollationName,\n");
        stringBuilder.Append("  '' as ReturnCharacterSetCatalog, '' as ReturnCharacterSetSchema,\n");
        stringBuilder.Append("  '' as ReturnCharacterSetName, 0 as ReturnIsMultiSet, 0 as IsAggregate, \n");
        stringBuilder.Append("  0 as IsBuiltIn, 0 as IsNiladic\n");
        stringBuilder.Append("FROM sys_procedures WHERE ProcedureType = 'FUNCTION'");
      }
      //
      // PROCEDUREPARAMETERS/FUNCTIONPARAMETERS
      //
      else if (StringUtil.sx("SELECT * FROM ASYS_PROCEDUREPARAMETERS", str) ||
              StringUtil.sx("SELECT * FROM ASYS_FUNCTIONPARAMETERS", str))
      {
        // One query serves both procedure and function parameters. The parameter Id adds
        // ColumnName to the procedure key, and ParentId matches the Id of the procedure row it
        // belongs to.
        stringBuilder.Append("SELECT ");
        stringBuilder.Append(SysCatalogQueryBuilder.BracketedKey(new string[]{
                                    "CatalogName",
                                    "SchemaName",
                                    "ProcedureName",
                                    "ColumnName"}, "Id")).Append(",");
        stringBuilder.Append(SysCatalogQueryBuilder.BracketedKey(new string[]{
                                    "CatalogName",
                                    "SchemaName",
                                    "ProcedureName"}, "ParentId")).Append(",");
        stringBuilder.Append(" ColumnName as ParameterName, Ordinal, \n");
        // Direction 1 maps to 'IN'. Every other value, including NULL, maps to 'INOUT'. The same
        // mapping is repeated as Mode.
        stringBuilder.Append("  CASE Direction WHEN 1 THEN 'IN' ELSE 'INOUT' END AS Direction, _EF_DATA_TYPE_(DataType) as DataType,\n");
        stringBuilder.Append("  NULL as MaxLength, NULL as DateTimePrecision,\n");
        stringBuilder.Append("  NULL as Precision, _EF_GET_SCALE_(DataType) AS Scale, ''as CollationCatalog, \n");
        stringBuilder.Append("  '' as CollationSchema, '' as CollationName, \n");
        stringBuilder.Append("  '' as CharacterSetCatalog, '' as CharacterSetSchema, \n");
        stringBuilder.Append("  '' as CharacterSetName, 0 as IsMultiSet,\n");
        stringBuilder.Append("  CASE Direction WHEN 1 THEN 'IN' ELSE 'INOUT' END AS Mode, NULL as [Default]\n");
        stringBuilder.Append("FROM sys_procedureparameters ");
        // This is the only branch that orders its rows.
        stringBuilder.Append(" ORDER BY Id");
      }
      //
      // CONSTRAINTS
      //
      else if (StringUtil.sx("SELECT * FROM ASYS_CONSTRAINTS", str))
      {
        stringBuilder.Append("SELECT ");
        // Each sys_keycolumns row yields one constraint row. A key column gets an Id such as
        // pk_Orders_OrderId, and a foreign-key column uses ForeignKeyName. A row that is neither
        // gets an empty Id.
        stringBuilder.Append("CASE WHEN IsKey THEN ")
                        .Append(SysCatalogQueryBuilder.UnderscoredKey(new string[]
                              {
                                "'pk'",
                                "TableName",
                                "ColumnName"
                              }, null))
                        .Append(" WHEN IsForeignkey THEN ForeignKeyName ELSE '' END AS Id,");
        stringBuilder.Append(SysCatalogQueryBuilder.BracketedKey(new string[]
                              {
                                "CatalogName",
                                "SchemaName",
                                "TableName"
                              }, "TableName"))
                        .Append(",");
        stringBuilder.Append("CASE WHEN IsKey THEN ")
                        .Append(SysCatalogQueryBuilder.UnderscoredKey(new string[]
                              {
                                "'pk'",
                                "TableName",
                                "ColumnName"
                              }, null))
                        .Append(" WHEN IsForeignkey=True THEN ForeignKeyName ELSE '' END AS ConstraintName,");
        stringBuilder.Append("0 as IsDeferrable,");
        stringBuilder.Append("0 as IsInitiallyDeferred,");
        // The CASE has no ELSE, so a row that is neither a key nor a foreign key gets a NULL
        // ConstraintType.
        stringBuilder.Append("CASE WHEN IsKey THEN 'PRIMARY KEY' WHEN IsForeignkey THEN 'FOREIGN KEY' END AS ConstraintType");
        stringBuilder.Append(" FROM sys_keycolumns");
      }
      //
      // CHECKCONSTRAINTS
      //
      else if (StringUtil.sx("SELECT * FROM ASYS_CHECKCONSTRAINTS", str))
      {
        // The condition 0 = 1 matches no row. The query returns the id and Expression column shape
        // with zero rows.
        stringBuilder.Append("SELECT '' as id, '' as Expression FROM sys_keycolumns WHERE 0 = 1");
      }
      //
      // CONSTRAINTCOLUMNS
      //
      else if (StringUtil.sx("SELECT * FROM ASYS_CONSTRAINTCOLUMNS", str) ||
              StringUtil.sx("SELECT * FROM ASYS_VIEWCONSTRAINTCOLUMNS", str))
      {
        stringBuilder.Append("SELECT ");
        // Each ConstraintId is built exactly as the Id in the CONSTRAINTS branch, so the two line
        // up per key column. ColumnId is the same four-part bracketed key that the column branch
        // uses as Id.
        stringBuilder.Append("CASE WHEN IsKey THEN ")
                        .Append(SysCatalogQueryBuilder.UnderscoredKey(new string[]
                              {
                                "'pk'",
                                "TableName",
                                "ColumnName"
                              }, null))
                        .Append(" WHEN IsForeignkey THEN ForeignKeyName ELSE '' END AS ConstraintId,");
        stringBuilder.Append(SysCatalogQueryBuilder.BracketedKey(new string[]
                              {
                                "CatalogName",
                                "SchemaName",
                                "TableName",
                                "ColumnName"
                              }, "ColumnId"));
        stringBuilder.Append(" FROM sys_keycolumns");
      }
      //
      // FOREIGNKEYCONSTRAINTS
      //
      else if (StringUtil.sx("SELECT * FROM ASYS_FOREIGNKEYCONSTRAINTS", str))
      {
        stringBuilder.Append("SELECT ");
        stringBuilder.Append("CASE WHEN IsKey THEN ")
                      .Append(SysCatalogQueryBuilder.UnderscoredKey(new string[]
                            {
                              "'pk'",
                              "TableName",
                              "ColumnName"
                            }, null))
                      .Append(" WHEN IsForeignkey THEN ForeignKeyName ELSE '' END AS Id,");
        stringBuilder.Append("'' as UpdateRule, '' as DeleteRule");
        // Only foreign-key rows are kept. Their Id is therefore ForeignKeyName, since the pk_ form
        // applies only when IsKey is true.
        stringBuilder.Append(" FROM sys_keycolumns WHERE IsForeignkey = TRUE ");
      }
      //
      // FOREIGNKEYS
      //
      else if (StringUtil.sx("SELECT * FROM ASYS_FOREIGNKEYS", str))
      {
        stringBuilder.Append("SELECT ");
        stringBuilder.Append("ForeignKeyName AS Id,");
        // ForeignKeyName serves as both Id and ConstraintId. FromColumnId is the bracketed key of
        // the referencing column, and ToColumnId is built from the Referenced* columns in the same
        // format as a column Id.
        stringBuilder.Append("_ROW_NUMBER_() as Ordinal,");
        stringBuilder.Append("ForeignKeyName AS ConstraintId,");
        stringBuilder.Append(SysCatalogQueryBuilder.BracketedKey(new string[]
                              {
                                "CatalogName",
                                "SchemaName",
                                "TableName",
                                "ColumnName"
                              }, "FromColumnId")).Append(",");
        stringBuilder.Append(SysCatalogQueryBuilder.BracketedKey(new string[]
                              {
                                "ReferencedCatalogName",
                                "ReferencedSchemaName",
                                "ReferencedTableName",
                                "ReferencedColumnName"
                              }, "ToColumnId"));
        stringBuilder.Append(" FROM sys_keycolumns WHERE IsForeignKey=true");
      }
      //
      // VIEWCONSTRAINTS
      //
      else if (StringUtil.sx("SELECT * FROM ASYS_VIEWCONSTRAINTS", str))
      {
        stringBuilder.Append("SELECT ");
        // Builds the same columns as CONSTRAINTS, but every column is qualified with c, because
        // the join below brings in sys_tables columns with the same names.
        stringBuilder.Append("CASE WHEN c.IsKey THEN ")
                        .Append(SysCatalogQueryBuilder.UnderscoredKey(new string[]
                              {
                                "'pk'",
                                "c.TableName",
                                "c.ColumnName"
                              }, null))
                        .Append(" WHEN c.IsForeignkey THEN c.ForeignKeyName ELSE '' END AS Id,");
        stringBuilder.Append(SysCatalogQueryBuilder.BracketedKey(new string[]
                              {
                                "c.CatalogName",
                                "c.SchemaName",
                                "c.TableName"
                              }, "TableName"))
                        .Append(",");
        stringBuilder.Append("CASE WHEN c.IsKey THEN ")
                        .Append(SysCatalogQueryBuilder.UnderscoredKey(new string[]
                              {
                                "'pk'",
                                "c.TableName",
                                "c.ColumnName"
                              }, null))
                        .Append(" WHEN c.IsForeignkey=True THEN c.ForeignKeyName ELSE '' END AS ConstraintName,");
        stringBuilder.Append("0 as IsDeferrable,");
        stringBuilder.Append("0 as IsInitiallyDeferred,");
        stringBuilder.Append("CASE WHEN c.IsKey THEN 'PRIMARY KEY' WHEN c.IsForeignkey THEN 'FOREIGN KEY' END AS ConstraintType");
        stringBuilder.Append(" FROM sys_keycolumns c INNER JOIN sys_tables t\n");
        // The join matches catalog, schema and table name, since sys_tables has no shared Id
        // column here.
        stringBuilder.Append("   ON c.CatalogName = t.CatalogName AND c.SchemaName = t.SchemaName AND c.TableName = t.TableName");
        // With view types available, the filter is added as an extra join condition. Without them,
        // the query keeps every key column that has a matching sys_tables row.
        System.String text = SysCatalogQueryBuilder.JoinQuoted(this.Provider.GetTableTypeExtension().GetViewTypes());
        if (!StringUtil.Xh(text))
        {
          stringBuilder.Append(" AND t.TableType IN (").Append(text).
                          Append(")");
        }
      }
      //
      // VIEWFOREIGNKEYS
      //
      else if (StringUtil.sx("SELECT * FROM ASYS_VIEWFOREIGNKEYS", str))
      {
        stringBuilder.Append("SELECT ");
        stringBuilder.Append("ForeignKeyName AS Id,");
        stringBuilder.Append("_ROW_NUMBER_() AS Ordinal,");
        stringBuilder.Append("ForeignKeyName AS ConstraintId,");
        stringBuilder.Append(SysCatalogQueryBuilder.BracketedKey(new string[]
                              {
                                "CatalogName",
                                "SchemaName",
                                "TableName",
                                "ColumnName"
                              }, "ToColumnId")).Append(",");
        stringBuilder.Append(SysCatalogQueryBuilder.BracketedKey(new string[]
                              {
                                "ReferencedCatalogName",
                                "ReferencedSchemaName",
                                "ReferencedTableName",
                                "ReferencedColumnName"
                              }, "FromColumnId"));
        stringBuilder.Append(" FROM sys_keycolumns WHERE IsForeignKey=true");
      }

      // A str that matched no branch comes back unchanged, not as null.
      if (stringBuilder.Length == 0) return str;

      return stringBuilder.ToString();
    }

    /// <summary>
    /// Joins the given SQL expressions with '_' inside CONCAT and removes every '__' from the
    /// result. For {"'pk'", "TableName", "ColumnName"} with table Orders and column Id, this gives
    /// pk_Orders_Id. With an empty table name, pk__Id becomes pkId. A '__' inside a name is removed
    /// as well.
    /// </summary>
    private static string UnderscoredKey(string[] strArr, string str)
    {
      StringBuilder stringBuilder = new StringBuilder();
      stringBuilder.Append("REPLACE(CONCAT(");
      for (int i = 0; i < strArr.Length; i++)
      {
        if (i != 0)
        {
          stringBuilder.Append(", '_' ,");
        }
        stringBuilder.Append(strArr[i]);
      }
      // The AS alias is appended only when Xh(str) is false. Callers pass null where the
      // expression sits inside a CASE and cannot carry an alias.
      stringBuilder.Append("), '__', '')");
      if (!StringUtil.Xh(str))
      {
        stringBuilder.Append(" AS ");
        stringBuilder.Append(str);
      }
      return stringBuilder.ToString();
    }

    /// <summary>
    /// Wraps each expression in square brackets and concatenates them, then removes every "[]"
    /// pair. For names a, b and c this yields [a][b][c], and an empty middle part drops out, giving
    /// [a][c]. The expressions are spliced into SQL as raw text, so callers pass column names or
    /// qualified columns such as c.TableName.
    /// </summary>
    private static string BracketedKey(string[] strArr, string str)
    {
      StringBuilder stringBuilder = new StringBuilder();
      stringBuilder.Append("REPLACE(CONCAT('[',");
      for (int i = 0; i < strArr.Length; i++)
      {
        if (i != 0)
        {
          stringBuilder.Append(", '][' ,");
        }
        stringBuilder.Append(strArr[i]);
      }
      // The closing ']' is appended inside CONCAT, so the last part is bracketed like the others
      // before REPLACE runs.
      stringBuilder.Append(",']'), '[]', '')");
      if (!StringUtil.Xh(str))
      {
        stringBuilder.Append(" AS ");
        stringBuilder.Append(str);
      }
      return stringBuilder.ToString();
    }


	}
}
