/*
 * Answers metadata queries against seven fixed pseudo-table names (asys_tables, asys_tablecolumns
 * and the rest) in one of two ways, chosen per call by the RealDB provider property. In live mode
 * the nested MetaTableRewriter reparses the query and swaps each recognised pseudo-table's
 * subquery for a generated SELECT over the matching sys_ tables, which then runs on the
 * connection. In cached mode the seven tables are built once in a cache store from the
 * connection's tables, views, procedures and foreign keys, and the original query runs there
 * unchanged. PrepareStatement must run before either path so that a SELECT naming any other table
 * is rejected early. The static constructor fixes the table names and column layouts that table
 * creation and every insert share, and the order of each layout fixes which @pN parameter fills
 * which column.
 */
namespace SqlFunctions
{
    using System;
    using EvdeFen.Sql;

    /// <summary>
    /// Overrides the PrepareStatement and CreateResultSet hooks of DataStatementBase; query,
    /// connection and parameters come from that base.
    /// </summary>
    internal sealed class MetaQueryProvider : DataStatementBase
    {
        /// <summary>
        /// Walks a parsed query as an SqlModifier and changes only a table reference whose subquery
        /// reads from a recognised asys_ name; unrecognised names, and criteria it cannot read, go
        /// through the base Visit unchanged.
        /// </summary>
        internal sealed class MetaTableRewriter : SqlModifier
        {
            protected override SqlTable Visit(SqlTable table)
            {
                // Tables met outside the table clause skip all of this and fall through to the
                // base Visit at the end.
                if (this._clause == CLAUSE_TYPE.TABLE)
                {
                    // A table with no subquery has nothing to rewrite, so a null GetQuery also
                    // falls through.
                    SqlQueryStatement sqlQueryStatement = table.GetQuery();
                    if (sqlQueryStatement != null)
                    {
                        TextBuilder builder = new TextBuilder();
                        SqlTable sourceTable = sqlQueryStatement.GetTable();
                        // Source names are compared case-insensitively, so ASYS_TABLES matches as
                        // well.
                        if (Utilities.EqualsIgnoreCase("asys_tables", sourceTable.GetName()))
                        {
                            builder.uS("SELECT ");
                            // Produces CONCAT(CatalogName, '__' ,SchemaName, '__' ,TableName) AS
                            // Id, so catalog c, schema s and table t give the Id c__s__t.
                            builder.uS(this.BuildConcat(new string[]
                            {
                                "CatalogName",
                                "SchemaName",
                                "TableName"
                            }, "Id"));
                            // TableName, CatalogName and SchemaName follow the combined Id as
                            // plain columns.
                            builder.uS(", TableName, CatalogName, SchemaName");
                            // The table type is read from the criteria's right-hand value only;
                            // the left side and the operator are never examined, and a WHERE that
                            // is not a single SqlCriteria, or no WHERE at all, leaves the query
                            // unchanged.
                            if (sqlQueryStatement.GetCriteria() is SqlCriteria)
                            {
                                // The right-hand expression is evaluated to a string, which must
                                // equal TABLE or VIEW in any letter case.
                                string text = ((SqlCriteria)sqlQueryStatement.GetCriteria()).GetRight().Evaluate().GetValueAsString(null);
                                if (Utilities.EqualsIgnoreCase("TABLE", text))
                                {
                                    // The incoming WHERE is not carried over; the generated filter
                                    // takes its place.
                                    builder.uS("  FROM sys_tables");
                                    builder.uS(" WHERE TableType = 'TABLE'");
                                }
                                else if (Utilities.EqualsIgnoreCase("VIEW", text))
                                {
                                    builder.uS("  FROM sys_views");
                                    builder.uS(" WHERE TableType = 'VIEW'");
                                }
                                else
                                {
                                    // Any other type value keeps the original query.
                                    return base.Visit(table);
                                }
                            }
                            else
                            {
                                return base.Visit(table);
                            }
                        }
                        else if (Utilities.EqualsIgnoreCase("asys_tablecolumns", sourceTable.GetName()))
                        {
                            builder.uS("SELECT ");
                            // Id adds ColumnName as a fourth part while ParentId uses the same
                            // three parts as an asys_tables Id, so a column row's ParentId equals
                            // its table row's Id.
                            builder.uS(this.BuildConcat(new string[]
                            {
                                "CatalogName",
                                "SchemaName",
                                "TableName",
                                "ColumnName"
                            }, "Id")).uS(",");
                            builder.uS(this.BuildConcat(new string[]
                            {
                                "CatalogName",
                                "SchemaName",
                                "TableName"
                            }, "ParentId")).uS(",");
                            // Columns owned by the DB are reported as not nullable whatever
                            // IsNullable holds; other flags become 1 or 0, DataType and Scale pass
                            // through _EF_DATA_TYPE_ and _EF_GET_SCALE_, and size, collation and
                            // character-set columns are constant NULL or ''. No WHERE is added, so
                            // every row of sys_tablecolumns comes back.
                            builder.uS("ColumnName, Ordinal,\n  CASE \n    WHEN IsOwnedByDB THEN 0\n    ELSE (CASE WHEN IsNullable THEN 1 ELSE 0 END)\n  END AS IsNullable,\n  _EF_DATA_TYPE_(DataType) as DataType,(CASE WHEN IsGeneratedColumn THEN 1 ELSE 0 END) AS IsDbGenerated, (CASE WHEN IsOwnedByDB THEN 1 ELSE 0 END) as IsIdentity,\n  NULL as [Default], NULL as MaxLength, NULL as DateTimePrecision,\n  NULL as Precision, _EF_GET_SCALE_(DataType) AS Scale, '' as CollationCatalog, \n  '' as CollationSchema, '' as CollationName, \n  '' as CharacterSetCatalog, '' as CharacterSetSchema, \n  '' as CharacterSetName, 0 as IsMultiSet\nFROM sys_tablecolumns");
                        }
                        else if (Utilities.EqualsIgnoreCase("asys_procedures", sourceTable.GetName()))
                        {
                            // As with asys_tables, the right-hand value of a single SqlCriteria
                            // picks the shape; without such criteria the query is left unchanged.
                            if (sqlQueryStatement.GetCriteria() is SqlCriteria)
                            {
                                if (Utilities.EqualsIgnoreCase("FUNCTION", ((SqlCriteria)sqlQueryStatement.GetCriteria()).GetRight().Evaluate().GetValueAsString(null)))
                                {
                                    builder.uS("SELECT ");
                                    builder.uS(this.BuildConcat(new string[]
                                    {
                                        "CatalogName",
                                        "SchemaName",
                                        "ProcedureName"
                                    }, "Id")).uS(",");
                                    // In the FUNCTION shape only, CatalogName and SchemaName come
                                    // back as '' while Id is still built from the real catalog and
                                    // schema columns; every return-type column is a fixed
                                    // constant.
                                    builder.uS("ProcedureName, '' as CatalogName, '' as SchemaName,\n  'string' as ReturnTypeName, 0 as ReturnMaxLength, 0 as ReturnPrecision,\n  0 as ReturnDateTimePrecision, 0 as ReturnScale, '' as ReturnCollationCatalog,\n  '' as ReturnCollationSchema, '' as ReturnCollationName,\n  '' as ReturnCharacterSetCatalog, '' as ReturnCharacterSetSchema,\n  '' as ReturnCharacterSetName, 0 as ReturnIsMultiSet, 0 as IsAggregate, \n  0 as IsBuiltIn, 0 as IsNiladic\nFROM sys_procedures WHERE ProcedureType = 'FUNCTION'");
                                }
                                else
                                {
                                    builder.uS("SELECT ");
                                    builder.uS(this.BuildConcat(new string[]
                                    {
                                        "CatalogName",
                                        "SchemaName",
                                        "ProcedureName"
                                    }, "Id")).uS(",");
                                    // Any value other than FUNCTION, PROCEDURE included, returns
                                    // every sys_procedures row with no type filter.
                                    builder.uS("ProcedureName, CatalogName, SchemaName FROM sys_procedures");
                                }
                            }
                            else
                            {
                                return base.Visit(table);
                            }
                        }
                        else if (Utilities.EqualsIgnoreCase("asys_procedureparameters", sourceTable.GetName()))
                        {
                            builder.uS("SELECT ");
                            // Same pattern as table columns: ParentId equals the owning
                            // procedure's Id, and Id adds the parameter's ColumnName as a fourth
                            // part.
                            builder.uS(this.BuildConcat(new string[]
                            {
                                "CatalogName",
                                "SchemaName",
                                "ProcedureName",
                                "ColumnName"
                            }, "Id")).uS(",");
                            builder.uS(this.BuildConcat(new string[]
                            {
                                "CatalogName",
                                "SchemaName",
                                "ProcedureName"
                            }, "ParentId")).uS(",");
                            // Direction 1 becomes 'IN' and any other value 'INOUT', the same
                            // mapping the cached path uses; Mode repeats it, and rows are ordered
                            // by Id.
                            builder.uS(" ColumnName as ParameterName, Ordinal, \n  CASE Direction WHEN 1 THEN 'IN' ELSE 'INOUT' END AS Direction, _EF_DATA_TYPE_(DataType) as DataType,\n  NULL as MaxLength, NULL as DateTimePrecision,\n  NULL as Precision, _EF_GET_SCALE_(DataType) AS Scale, ''as CollationCatalog, \n  '' as CollationSchema, '' as CollationName, \n  '' as CharacterSetCatalog, '' as CharacterSetSchema, \n  '' as CharacterSetName, 0 as IsMultiSet,\n  CASE Direction WHEN 1 THEN 'IN' ELSE 'INOUT' END AS Mode, NULL as [Default]\nFROM sys_procedureparameters ORDER BY Id");
                        }
                        else if (Utilities.EqualsIgnoreCase("asys_constraints", sourceTable.GetName()))
                        {
                            builder.uS("SELECT ");
                            // Trace: BuildConcat with no alias gives CONCAT('pk', '__' ,TableName,
                            // '__' ,ColumnName), so a key on column Id of table Orders gets the Id
                            // pk__Orders__Id; the quoted 'pk' stays a literal because parts are
                            // pasted verbatim. Foreign-key rows take ForeignKeyName, and rows that
                            // are neither get ''.
                            builder.uS("CASE WHEN IsKey THEN " + this.BuildConcat(new string[]
                            {
                                "'pk'",
                                "TableName",
                                "ColumnName"
                            }, null) + " WHEN IsForeignkey THEN ForeignKeyName ELSE '' END AS Id,");
                            // This TableName output is the three-part CONCAT rather than the bare
                            // name, so it equals the Id of the matching asys_tables row.
                            builder.uS(this.BuildConcat(new string[]
                            {
                                "CatalogName",
                                "SchemaName",
                                "TableName"
                            }, "TableName")).uS(",");
                            builder.uS("CASE WHEN IsKey THEN " + this.BuildConcat(new string[]
                            {
                                "'pk'",
                                "TableName",
                                "ColumnName"
                            }, null) + " WHEN IsForeignkey=True THEN ForeignKeyName ELSE '' END AS ConstraintName,");
                            builder.uS("0 as IsDeferrable,");
                            builder.uS("0 as IsInitiallyDeferred,");
                            // The CASE has no ELSE, and no WHERE follows sys_keycolumns, so rows
                            // that are neither keys nor foreign keys are still returned with a
                            // NULL ConstraintType.
                            builder.uS("CASE WHEN IsKey THEN 'PRIMARY KEY' WHEN IsForeignkey THEN 'FOREIGN KEY' END AS ConstraintType,");
                            builder.uS("'' as UpdateRule, '' as DeleteRule,");
                            builder.uS("Ordinal,");
                            builder.uS("'' as FromColumnId, '' as ToColumnId,'' as ConstraintId");
                            builder.uS(" FROM sys_keycolumns");
                        }
                        else if (Utilities.EqualsIgnoreCase("asys_constraintcolumns", sourceTable.GetName()))
                        {
                            builder.uS("SELECT ");
                            // ConstraintId repeats the Id expression of asys_constraints, so each
                            // column row links back to its constraint row.
                            builder.uS("CASE WHEN IsKey THEN " + this.BuildConcat(new string[]
                            {
                                "'pk'",
                                "TableName",
                                "ColumnName"
                            }, null) + " WHEN IsForeignkey THEN ForeignKeyName ELSE '' END AS ConstraintId,");
                            // ColumnId is the four-part CONCAT, equal to the Id of the matching
                            // asys_tablecolumns row.
                            builder.uS(this.BuildConcat(new string[]
                            {
                                "CatalogName",
                                "SchemaName",
                                "TableName",
                                "ColumnName"
                            }, "ColumnId"));
                            builder.uS(" FROM sys_keycolumns");
                        }
                        else if (Utilities.EqualsIgnoreCase("asys_foreignkeys", sourceTable.GetName()))
                        {
                            builder.uS("SELECT ");
                            // Id and ConstraintId are both ForeignKeyName, so a key spanning
                            // several columns yields several rows that share one Id.
                            builder.uS("ForeignKeyName AS Id,");
                            builder.uS("Ordinal,");
                            builder.uS("ForeignKeyName AS ConstraintId,");
                            // ToColumnId names the owning column and FromColumnId the referenced
                            // column, each as a four-part CONCAT.
                            builder.uS(this.BuildConcat(new string[]
                            {
                                "CatalogName",
                                "SchemaName",
                                "TableName",
                                "ColumnName"
                            }, "ToColumnId")).uS(",");
                            builder.uS(this.BuildConcat(new string[]
                            {
                                "ReferencedCatalogName",
                                "ReferencedSchemaName",
                                "ReferencedTableName",
                                "ReferencedColumnName"
                            }, "FromColumnId"));
                            builder.uS(" FROM sys_keycolumns WHERE IsForeignKey=true");
                        }
                        else
                        {
                            // A subquery over any other source table is left as it is.
                            return base.Visit(table);
                        }
                        // The join chain is rebuilt: the joined table goes through this override,
                        // so a joined pseudo-table is rewritten too, and the new SqlJoin keeps the
                        // original join type, condition and IsEach flag.
                        SqlJoin join = table.GetJoin();
                        SqlTable joinTable = null;
                        if (join != null)
                        {
                            joinTable = this.Visit(table.GetJoin().GetTable());
                            join = new SqlJoin(join.GetJoinType(), joinTable, join.GetCondition(), join.IsEach());
                        }
                        // The nested join is handed to the base Visit rather than to this
                        // override.
                        SqlTable nestedJoin = table.GetNestedJoin();
                        if (nestedJoin != null)
                        {
                            nestedJoin = base.Visit(nestedJoin);
                        }
                        // The generated text is parsed back and cast to SqlQueryStatement;
                        // catalog, schema, name, alias, table-valued function and cross apply are
                        // copied from the original table, so only the subquery changes.
                        return new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), join, nestedJoin, (SqlQueryStatement)SqlParser.Parse(builder.ToString()).GetStatement(), table.GetTableValueFunction(), table.GetCrossApply());
                    }
                }
                return base.Visit(table);
            }

            /// <summary>
            /// Wraps the parts in CONCAT with a '__' literal between each pair and appends AS alias
            /// when alias is non-empty. Parts go in as written, so column names and quoted literals
            /// can be mixed. Example: parts A and B with alias X give CONCAT(A, '__' ,B) AS X; an
            /// empty array gives CONCAT().
            /// </summary>
            private string BuildConcat(string[] parts, string alias)
            {
                TextBuilder sb = new TextBuilder();
                sb.uS("CONCAT(");
                for (int i = 0; i < parts.Length; i++)
                {
                    // The separator goes before every part except the first.
                    if (i != 0)
                    {
                        sb.uS(", '__' ,");
                    }
                    sb.uS(parts[i]);
                }
                sb.uS(")");
                if (!Utilities.IsNullOrEmpty(alias))
                {
                    sb.uS(" AS ");
                    sb.uS(alias);
                }
                string result = sb.ToString();
                return result;
            }
        }

        /// <summary>
        /// Created on the first BuildTableName call and reused by every later one.
        /// </summary>
        private static SqlBuilder sharedBuilder;
        /// <summary>
        /// Names of the seven cache tables, assigned in the static constructor; the rewriter
        /// matches the same names as string literals.
        /// </summary>
        private static string tablesTable;
        private static string tableColumnsTable;
        private static string constraintsTable;
        private static string constraintColumnsTable;
        private static string proceduresTable;
        private static string procedureParametersTable;
        private static string foreignKeysTable;
        /// <summary>
        /// The names PrepareStatement accepts and QueryCachedMetadata tries to drop after a
        /// failure.
        /// </summary>
        protected internal static string[] MetaTableNames;
        private static SqlColumnDefinition[] constraintColumnsColumns;
        private static SqlColumnDefinition[] constraintsColumns;
        private static SqlColumnDefinition[] procedureParametersColumns;
        private static SqlColumnDefinition[] proceduresColumns;
        private static SqlColumnDefinition[] tableColumnsColumns;
        private static SqlColumnDefinition[] tablesColumns;
        private static SqlColumnDefinition[] foreignKeysColumns;

        /// <summary>
        /// The meta query must parse to a SELECT and its table name must be one of MetaTableNames,
        /// compared case-insensitively; otherwise what ErrorFactory.O returns is thrown, carrying
        /// the query text or the table name.
        /// </summary>
        protected internal override void PrepareStatement()
        {
            base.PrepareStatement();
            SqlParser sqlParser = SqlParser.Parse(this.query.GetMetaQuery().GetQuery());
            if (sqlParser.GetSelect() == null)
            {
                throw ErrorFactory.O("MetaQueryStatement", "The '{0}' is invalid meta query.", new object[]
                {
                    this.query.GetMetaQuery().GetQuery()
                });
            }
            string tableName = sqlParser.GetSelect().GetTableName();
            bool flag = false;
            // The loop does not stop at a match; it only records whether any name matched.
            for (int i = 0; i < MetaQueryProvider.MetaTableNames.Length; i++)
            {
                if (Utilities.EqualsIgnoreCase(tableName, MetaQueryProvider.MetaTableNames[i]))
                {
                    flag = true;
                }
            }
            if (!flag)
            {
                throw ErrorFactory.O("MetaQueryStatement", "The '{0}' table is not supported in metaquery.", new object[]
                {
                    tableName
                });
            }
        }

        /// <summary>
        /// Picks the path on each call: RealDB equal to TRUE in any case uses the rewriter on the
        /// live connection, and any other value uses the cached tables.
        /// </summary>
        protected internal override IResultSet CreateResultSet()
        {
            IResultSet result;
            if (Utilities.EqualsIgnoreCase(ProviderMetadata.GetPropertyValue("RealDB"), "TRUE"))
            {
                result = this.QueryLiveMetadata();
            }
            else
            {
                result = this.QueryCachedMetadata();
            }
            return result;
        }

        /// <summary>
        /// Fills the cache tables when needed, then runs the meta query text unchanged against the
        /// cache, so the query's column names must match the layouts built in the static
        /// constructor.
        /// </summary>
        private IResultSet QueryCachedMetadata()
        {
            DataAccessBase3 cache = base.connection.Ln().f().p();
            try
            {
                this.PopulateMetadata(cache);
                // When cache is null no query runs and the method falls through to an
                // EmptyResultSet2.
                if (cache != null)
                {
                    // The query is reparsed as a SELECT and run with the statement's parameters,
                    // so any placeholders in the meta query bind here.
                    return cache.ExecuteQuery(new SQLQuery(new SqlParser(this.query.GetMetaQuery().GetQuery(), null, StatementType.SELECT), 1, null), base.parameters, 0);
                }
            }
            catch (Exception ex)
            {
                // After any failure a DROP is attempted for every meta table, so the next call
                // finds them missing and rebuilds; otherwise MetadataTablesExist could pass on
                // half-filled tables and the cache would never be repopulated.
                for (int i = 0; i < MetaQueryProvider.MetaTableNames.Length; i++)
                {
                    IResultSet resultSet = null;
                    try
                    {
                        // Each drop runs on its own and its errors are swallowed, so a table that
                        // was never created does not stop the remaining drops.
                        resultSet = cache.ExecuteQuery(new SQLQuery(new SqlParser("DROP TABLE " + MetaQueryProvider.BuildTableName(new SqlTable(MetaQueryProvider.MetaTableNames[i])), null, StatementType.DROP), 1), null, 0);
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        if (resultSet != null)
                        {
                            resultSet.Close();
                        }
                    }
                }
                // Once the drops are done the cache is disconnected and the original exception is
                // rethrown through ErrorMessages3.PassThrough.
                cache.Disconnect();
                throw ErrorMessages3.PassThrough(ex);
            }
            // Reached only with a null cache, since a successful query returns earlier and a
            // failure rethrows.
            return new EmptyResultSet2();
        }

        /// <summary>
        /// Parses the meta query afresh, rewrites it and runs it on the live connection with the
        /// statement's parameters; what is sent is the generated SELECT, not the asys_ names.
        /// </summary>
        private IResultSet QueryLiveMetadata()
        {
            SqlParser parser = SqlParser.Parse(this.GetQuery().GetMetaQuery().GetQuery());
            // The rewriter object itself is not kept, so the rewrite has to land in parser, which
            // is what gets executed.
            new MetaQueryProvider.MetaTableRewriter().Modify(parser);
            return new DataAccessTableResult
            {
                connection = base.connection,
                query = parser,
                commandType = 1
            }.Execute(base.parameters);
        }

        /// <summary>
        /// Builds the seven tables only when MetadataTablesExist reports them missing: tables
        /// first, then views, then procedures with their parameters, then foreign keys.
        /// CreateMetadataTables must come first because it drops and recreates every table, wiping
        /// any row written before it.
        /// </summary>
        private void PopulateMetadata(DataAccessBase3 cache)
        {
            if (!this.MetadataTablesExist(cache))
            {
                this.CreateMetadataTables(cache);
                // Each entry here is written as a TABLE row together with its columns and primary
                // keys.
                TableInfoCollection tables = base.connection.s(null, null, null);
                for (int i = 0; i < tables.y(); i++)
                {
                    string text = tables.TableNameAt(i);
                    string text2 = tables.CatalogNameAt(i);
                    string schemaName2 = tables.SchemaNameAt(i);
                    // New options per table: CacheOnRead and CacheOnDelete on, CacheOnWrite off,
                    // and CacheOnUpdate set to what Xb returns for ShowAPICallColumn with false as
                    // the default.
                    ConnectionOptions2 options = new ConnectionOptions2();
                    options.CacheOnRead = true;
                    options.CacheOnWrite = false;
                    options.CacheOnDelete = true;
                    options.CacheOnUpdate = base.connection.Xb("ShowAPICallColumn", false);
                    // Each table's columns are fetched separately with these options and wrapped
                    // in a ColumnInfoCollection.
                    ColumnInfoCollection columns = new ColumnInfoCollection(base.connection.v(text2, schemaName2, text, options));
                    this.InsertTable(cache, text2, schemaName2, text, false, columns);
                }
                // Views take the same steps with isView true, so their TableType is VIEW.
                TableInfoCollection views = base.connection.I(null, null, null);
                for (int i = 0; i < views.y(); i++)
                {
                    string text3 = views.TableNameAt(i);
                    string text2 = views.CatalogNameAt(i);
                    string schemaName2 = views.SchemaNameAt(i);
                    ConnectionOptions2 options = new ConnectionOptions2();
                    options.CacheOnRead = true;
                    options.CacheOnWrite = false;
                    options.CacheOnDelete = true;
                    options.CacheOnUpdate = base.connection.Xb("ShowAPICallColumn", false);
                    ColumnInfoCollection columns = new ColumnInfoCollection(base.connection.v(text2, schemaName2, text3, options));
                    this.InsertTable(cache, text2, schemaName2, text3, true, columns);
                }
                ProcedureInfoList procedures = base.connection.l(null, null, null);
                for (int i = 0; i < procedures.y(); i++)
                {
                    // The value from Append(i) serves as the procedure name, both for fetching
                    // parameters and for the stored rows.
                    string text4 = procedures.Append(i);
                    string text2 = procedures.GetCatalogNameAt(i);
                    string schemaName2 = procedures.GetSchemaNameAt(i);
                    // Parameters are fetched per procedure by catalog, schema and name, and the
                    // procedure is stored with the type PROCEDURE.
                    ParameterInfoList procedureParameters = base.connection.x(text2, schemaName2, text4);
                    this.InsertProcedures(cache, text2, schemaName2, text4, procedureParameters);
                }
                // Foreign keys come from a separate query on the connection, not from the column
                // collections gathered above.
                this.InsertForeignKeys(cache);
            }
        }

        /// <summary>
        /// Only asys_tables and asys_tablecolumns are checked; when both exist the other five are
        /// taken as present and nothing is rebuilt.
        /// </summary>
        private bool MetadataTablesExist(DataAccessBase3 cache)
        {
            return TableHelper.TableExists(cache, new SqlTable(MetaQueryProvider.tablesTable)) && TableHelper.TableExists(cache, new SqlTable(MetaQueryProvider.tableColumnsTable));
        }

        /// <summary>
        /// Leaves all seven tables empty, each dropped first if it already exists.
        /// </summary>
        private void CreateMetadataTables(DataAccessBase3 cache)
        {
            this.RecreateTable(cache, this.ToSqlTable(MetaQueryProvider.tablesTable), MetaQueryProvider.tablesColumns);
            this.RecreateTable(cache, this.ToSqlTable(MetaQueryProvider.tableColumnsTable), MetaQueryProvider.tableColumnsColumns);
            this.RecreateTable(cache, this.ToSqlTable(MetaQueryProvider.proceduresTable), MetaQueryProvider.proceduresColumns);
            this.RecreateTable(cache, this.ToSqlTable(MetaQueryProvider.procedureParametersTable), MetaQueryProvider.procedureParametersColumns);
            this.RecreateTable(cache, this.ToSqlTable(MetaQueryProvider.constraintsTable), MetaQueryProvider.constraintsColumns);
            this.RecreateTable(cache, this.ToSqlTable(MetaQueryProvider.constraintColumnsTable), MetaQueryProvider.constraintColumnsColumns);
            this.RecreateTable(cache, this.ToSqlTable(MetaQueryProvider.foreignKeysTable), MetaQueryProvider.foreignKeysColumns);
        }

        private void RecreateTable(DataAccessBase3 cache, SqlTable table, SqlColumnDefinition[] definitions)
        {
            // The existence check lets the same code serve a first build and a rebuild, so CREATE
            // TABLE always meets a missing table.
            if (TableHelper.TableExists(cache, table))
            {
                this.ExecuteStatement(cache, "DROP TABLE " + MetaQueryProvider.BuildTableName(table), null);
            }
            // The CREATE TABLE lists the definitions in array order and is rendered to SQL text by
            // SqlBuilder before running on the cache.
            SqlCreateTableStatement sqlCreateTableStatement = new SqlCreateTableStatement(null);
            sqlCreateTableStatement.SetTable(table);
            SqlCollection<SqlColumnDefinition> sqlCollection = new SqlCollection<SqlColumnDefinition>();
            for (int i = 0; i < definitions.Length; i++)
            {
                sqlCollection.Add(definitions[i]);
            }
            sqlCreateTableStatement.SetColumnDefinition(sqlCollection);
            SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder();
            sqlBuilder.SetStatement(sqlCreateTableStatement);
            this.ExecuteStatement(cache, sqlBuilder.Build(), null);
        }

        /// <summary>
        /// Writes one asys_tables row, then one asys_tablecolumns row per column, then constraint
        /// rows for the key columns.
        /// </summary>
        private void InsertTable(DataAccessBase3 cache, string catalogName, string schemaName, string tableName, bool isView, ColumnInfoCollection columns)
        {
            this.InsertTableRow(cache, catalogName, schemaName, tableName, isView ? "VIEW" : "TABLE");
            for (int i = 0; i < columns.y(); i++)
            {
                this.InsertColumn(cache, tableName, columns, i);
            }
            this.InsertPrimaryKeys(cache, tableName, columns);
        }

        /// <summary>
        /// For each key column writes one constraints row and one constraint-columns row, so a
        /// composite key becomes one single-column constraint per column. Example: table Orders
        /// with key column Id gives the constraint pk_Orders_Id.
        /// </summary>
        private void InsertPrimaryKeys(DataAccessBase3 cache, string tableName, ColumnInfoCollection columns)
        {
            for (int i = 0; i < columns.y(); i++)
            {
                if (columns.IsKey(i))
                {
                    // The insert text does not depend on the loop and is simply rebuilt for each
                    // key column.
                    string text = MetaQueryProvider.BuildInsert(this.ToSqlTable(MetaQueryProvider.constraintsTable), MetaQueryProvider.CreateParameterColumns(MetaQueryProvider.constraintsColumns));
                    string text2 = columns.GetColumnName2(i);
                    QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
                    // This value is the Id and ConstraintName of the constraint row and the Id and
                    // ConstraintId of its column row.
                    string value = "pk_" + tableName + "_" + text2;
                    queryParameterCollection.Add(new QueryParameter("p0", 16, value));
                    // TableName holds the bracketed GetItem, schema and table, the same form
                    // InsertTableRow uses for a table's Id.
                    queryParameterCollection.Add(new QueryParameter("p1", 16, MetaQueryProvider.BuildBracketedId(new string[]
                    {
                        columns.GetItem(i),
                        columns.GetSchemaName2(i),
                        columns.GetTableName2(i)
                    })));
                    queryParameterCollection.Add(new QueryParameter("p2", 16, value));
                    queryParameterCollection.Add(new QueryParameter("p3", 16, "PRIMARY KEY"));
                    this.ExecuteStatement(cache, text, queryParameterCollection);
                    // Cleared and refilled because the constraint-columns insert reuses p0 to p2
                    // for different columns.
                    queryParameterCollection.Clear();
                    // Second insert: Id and ConstraintId are both the pk_ value and ColumnId is
                    // the column's four-part bracketed id.
                    text = MetaQueryProvider.BuildInsert(this.ToSqlTable(MetaQueryProvider.constraintColumnsTable), MetaQueryProvider.CreateParameterColumns(MetaQueryProvider.constraintColumnsColumns));
                    queryParameterCollection.Add(new QueryParameter("p0", 16, value));
                    queryParameterCollection.Add(new QueryParameter("p1", 16, value));
                    queryParameterCollection.Add(new QueryParameter("p2", 16, MetaQueryProvider.BuildBracketedId(new string[]
                    {
                        columns.GetItem(i),
                        columns.GetSchemaName2(i),
                        columns.GetTableName2(i),
                        columns.GetColumnName2(i)
                    })));
                    this.ExecuteStatement(cache, text, queryParameterCollection);
                }
            }
        }

        /// <summary>
        /// Writes one asys_tablecolumns row; p0 to p10 follow the eleven entries of
        /// tableColumnsColumns in order, from Id through Scale.
        /// </summary>
        private void InsertColumn(DataAccessBase3 cache, string tableName, ColumnInfoCollection columns, int i)
        {
            string text = MetaQueryProvider.BuildInsert(this.ToSqlTable(MetaQueryProvider.tableColumnsTable), MetaQueryProvider.CreateParameterColumns(MetaQueryProvider.tableColumnsColumns));
            int num = columns.GetDataType3(i);
            QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
            // Id is the four-part bracketed id and ParentId the three-part one, so ParentId has
            // the same form as a table row's Id.
            queryParameterCollection.Add(new QueryParameter("p0", 16, MetaQueryProvider.BuildBracketedId(new string[]
            {
                columns.GetItem(i),
                columns.GetSchemaName2(i),
                columns.GetTableName2(i),
                columns.GetColumnName2(i)
            })));
            queryParameterCollection.Add(new QueryParameter("p1", 16, MetaQueryProvider.BuildBracketedId(new string[]
            {
                columns.GetItem(i),
                columns.GetSchemaName2(i),
                columns.GetTableName2(i)
            })));
            // GetItem fills CatalogName, matching its first place in the bracketed ids.
            queryParameterCollection.Add(new QueryParameter("p2", 16, columns.GetItem(i)));
            queryParameterCollection.Add(new QueryParameter("p3", 16, columns.GetSchemaName2(i)));
            queryParameterCollection.Add(new QueryParameter("p4", 16, columns.GetColumnName2(i)));
            queryParameterCollection.Add(new QueryParameter("p5", 11, columns.GetOrdinal2(i)));
            queryParameterCollection.Add(new QueryParameter("p6", 11, columns.IsNullable(i)));
            // DataType stores the name from GetTypeName, with varchar for any id it does not map.
            queryParameterCollection.Add(new QueryParameter("p7", 16, MetaQueryProvider.GetTypeName(columns.GetDataType3(i), "varchar")));
            queryParameterCollection.Add(new QueryParameter("p8", 11, MetaQueryProvider.IsGenerated(i, columns)));
            queryParameterCollection.Add(new QueryParameter("p9", 11, columns.IsOwnedByDb(i)));
            // Scale stores what ClassifyNumericType returns for the column's type id.
            queryParameterCollection.Add(new QueryParameter("p10", 11, SqlMetadataHelper.ClassifyNumericType(num)));
            this.ExecuteStatement(cache, text, queryParameterCollection);
        }

        /// <summary>
        /// Writes the asys_tables row whose Id is the bracketed catalog, schema and table; for
        /// example catalog c, an empty schema and table t give [c][t].
        /// </summary>
        private void InsertTableRow(DataAccessBase3 cache, string catalogName, string schemaName, string tableName, string tableType)
        {
            string text = MetaQueryProvider.BuildInsert(this.ToSqlTable(MetaQueryProvider.tablesTable), MetaQueryProvider.CreateParameterColumns(MetaQueryProvider.tablesColumns));
            QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
            string value = MetaQueryProvider.BuildBracketedId(new string[]
            {
                catalogName,
                schemaName,
                tableName
            });
            queryParameterCollection.Add(new QueryParameter("p0", 16, value));
            queryParameterCollection.Add(new QueryParameter("p1", 16, tableName));
            queryParameterCollection.Add(new QueryParameter("p2", 16, tableType));
            queryParameterCollection.Add(new QueryParameter("p3", 16, catalogName));
            queryParameterCollection.Add(new QueryParameter("p4", 16, schemaName));
            this.ExecuteStatement(cache, text, queryParameterCollection);
        }

        /// <summary>
        /// Records the procedure, then one parameter row per distinct parameter id, where ids are
        /// compared after ToUpper so ids differing only in case count as one.
        /// </summary>
        public void InsertProcedures(DataAccessBase3 cache, string catalogName, string schemaName, string procName, ParameterInfoList procedureParameters)
        {
            this.InsertProcedureRow(cache, catalogName, schemaName, procName, "PROCEDURE");
            TypedHashtable<string, int> indexes = new TypedHashtable<string, int>();
            for (int i = 0; i < procedureParameters.y(); i++)
            {
                // ToUpper follows the current culture's casing rules.
                string text = procedureParameters.GetId2(i).ToUpper();
                // On a repeated id the kept index changes only when the kept entry has type 1 and
                // the new one does not, so an INOUT entry displaces an IN entry; otherwise the
                // earliest stays. Example: types 1, 2, 1 for one id keep the second entry.
                if (indexes.ContainsKey(text))
                {
                    int num = procedureParameters.GetParamTypeAt(indexes.GetItem(text));
                    int num2 = procedureParameters.GetParamTypeAt(i);
                    if (num == 1 && num2 != 1)
                    {
                        indexes.SetItem(text, i);
                    }
                }
                else
                {
                    indexes.SetItem(text, i);
                }
            }
            // Walks the keys of indexes for as long as IsDirty returns true, taking each key from
            // GetObject.
            IObjectHolder enumerator = indexes.GetKeyList();
            while (enumerator.IsDirty())
            {
                string key = (string)enumerator.GetObject();
                int index = indexes.GetItem(key);
                // index points at the kept entry in procedureParameters, so every field of the row
                // comes from that one entry.
                this.InsertProcedureParameter(cache, procName, procedureParameters, index);
            }
        }

        /// <summary>
        /// Writes one asys_procedureparameters row; p0 to p9 follow procedureParametersColumns in
        /// order, from Id through Scale.
        /// </summary>
        private void InsertProcedureParameter(DataAccessBase3 cache, string procName, ParameterInfoList procedureParameters, int index)
        {
            string text = MetaQueryProvider.BuildInsert(this.ToSqlTable(MetaQueryProvider.procedureParametersTable), MetaQueryProvider.CreateParameterColumns(MetaQueryProvider.procedureParametersColumns));
            QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
            queryParameterCollection.Add(new QueryParameter("p0", 16, procedureParameters.GetId2(index)));
            // ParentId is the bracketed catalog, schema and procedure name, the same form
            // InsertProcedureRow uses for the procedure's Id.
            queryParameterCollection.Add(new QueryParameter("p1", 16, MetaQueryProvider.BuildBracketedId(new string[]
            {
                procedureParameters.GetCatalogNameAt(index),
                procedureParameters.GetSchemaNameAt(index),
                procedureParameters.Append(index)
            })));
            queryParameterCollection.Add(new QueryParameter("p2", 16, procedureParameters.GetCatalogNameAt(index)));
            queryParameterCollection.Add(new QueryParameter("p3", 16, procedureParameters.GetSchemaNameAt(index)));
            queryParameterCollection.Add(new QueryParameter("p4", 16, procedureParameters.Append(index)));
            queryParameterCollection.Add(new QueryParameter("p5", 16, procedureParameters.GetParameterNameAt(index)));
            // The ordinal is passed in its string form even though the column is INTEGER.
            queryParameterCollection.Add(new QueryParameter("p6", 11, string.Concat(procedureParameters.GetOrdinalAt(index))));
            // Type 1 is stored as IN and every other value as INOUT.
            queryParameterCollection.Add(new QueryParameter("p7", 16, (procedureParameters.GetParamTypeAt(index) == 1) ? "IN" : "INOUT"));
            string value = procedureParameters.GetDataTypeNameAt(index);
            int num = procedureParameters.GetDataTypeAt(index);
            queryParameterCollection.Add(new QueryParameter("p8", 16, value));
            queryParameterCollection.Add(new QueryParameter("p9", 11, SqlMetadataHelper.ClassifyNumericType(num)));
            this.ExecuteStatement(cache, text, queryParameterCollection);
        }

        private void InsertProcedureRow(DataAccessBase3 cache, string catalogName, string schemaName, string procName, string procType)
        {
            // The procedure's Id is the bracketed catalog, schema and name; procType is stored as
            // given.
            string text = MetaQueryProvider.BuildInsert(this.ToSqlTable(MetaQueryProvider.proceduresTable), MetaQueryProvider.CreateParameterColumns(MetaQueryProvider.proceduresColumns));
            QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
            string value = MetaQueryProvider.BuildBracketedId(new string[]
            {
                catalogName,
                schemaName,
                procName
            });
            queryParameterCollection.Add(new QueryParameter("p0", 16, value));
            queryParameterCollection.Add(new QueryParameter("p1", 16, catalogName));
            queryParameterCollection.Add(new QueryParameter("p2", 16, schemaName));
            queryParameterCollection.Add(new QueryParameter("p3", 16, procName));
            queryParameterCollection.Add(new QueryParameter("p4", 16, procType));
            this.ExecuteStatement(cache, text, queryParameterCollection);
        }

        /// <summary>
        /// Writes three rows for one foreign-key column: the foreign-keys row, a constraints row
        /// typed 'FOREIGN KEY', and a constraint-columns row. Every id is the key name joined to the
        /// column name, so a key spanning several columns produces several single-column
        /// constraints; the key name itself is kept as ConstraintName.
        /// </summary>
        private void InsertForeignKey(DataAccessBase3 cache, string foreignKeyName, string catalogName, string schemaName, string tableName, string columnName, string referencedCatalogName, string referencedSchemaName, string referencedTableName, string referencedColumnName, int ordinal)
        {
            string text = MetaQueryProvider.BuildInsert(this.ToSqlTable(MetaQueryProvider.foreignKeysTable), MetaQueryProvider.CreateParameterColumns(MetaQueryProvider.foreignKeysColumns));
            // Example: key FK_Orders on column CustomerId gives the id FK_Orders_CustomerId.
            string keyId = foreignKeyName + "_" + columnName;
            QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
            queryParameterCollection.Add(new QueryParameter("p0", 16, keyId));
            // ToColumnId (p1) is the owning column and FromColumnId (p2) the referenced column.
            // This matches the direction of the live rewrite.
            queryParameterCollection.Add(new QueryParameter("p1", 16, MetaQueryProvider.BuildBracketedId(new string[]
            {
                catalogName,
                schemaName,
                tableName,
                columnName
            })));
            queryParameterCollection.Add(new QueryParameter("p2", 16, MetaQueryProvider.BuildBracketedId(new string[]
            {
                referencedCatalogName,
                referencedSchemaName,
                referencedTableName,
                referencedColumnName
            })));
            // ConstraintId repeats keyId, so this row points at the constraint row written next.
            queryParameterCollection.Add(new QueryParameter("p3", 16, keyId));
            // Ordinal is the running row number handed in by InsertForeignKeys.
            queryParameterCollection.Add(new QueryParameter("p4", 11, ordinal));
            this.ExecuteStatement(cache, text, queryParameterCollection);
            // A new collection is started because the constraints insert uses only p0 to p3.
            text = MetaQueryProvider.BuildInsert(this.ToSqlTable(MetaQueryProvider.constraintsTable), MetaQueryProvider.CreateParameterColumns(MetaQueryProvider.constraintsColumns));
            queryParameterCollection = new QueryParameterCollection();
            queryParameterCollection.Add(new QueryParameter("p0", 16, keyId));
            queryParameterCollection.Add(new QueryParameter("p1", 16, MetaQueryProvider.BuildBracketedId(new string[]
            {
                catalogName,
                schemaName,
                tableName
            })));
            // ConstraintName keeps the plain key name while Id is the per-column keyId.
            queryParameterCollection.Add(new QueryParameter("p2", 16, foreignKeyName));
            queryParameterCollection.Add(new QueryParameter("p3", 16, "FOREIGN KEY"));
            this.ExecuteStatement(cache, text, queryParameterCollection);
            queryParameterCollection.Clear();
            text = MetaQueryProvider.BuildInsert(this.ToSqlTable(MetaQueryProvider.constraintColumnsTable), MetaQueryProvider.CreateParameterColumns(MetaQueryProvider.constraintColumnsColumns));
            // Id and ConstraintId are both keyId, and ColumnId is the owning column's four-part
            // bracketed id.
            queryParameterCollection.Add(new QueryParameter("p0", 16, keyId));
            queryParameterCollection.Add(new QueryParameter("p1", 16, keyId));
            queryParameterCollection.Add(new QueryParameter("p2", 16, MetaQueryProvider.BuildBracketedId(new string[]
            {
                catalogName,
                schemaName,
                tableName,
                columnName
            })));
            this.ExecuteStatement(cache, text, queryParameterCollection);
        }

        /// <summary>
        /// Reads the foreign-key rows of sys_keycolumns from the connection and writes each to the
        /// cache through InsertForeignKey, closing the result set even when an insert throws.
        /// </summary>
        private void InsertForeignKeys(DataAccessBase3 cache)
        {
            IResultSet resultSet = null;
            try
            {
                // Each index stays -1 until a matching column is found, and a column still at -1
                // is passed on as null.
                int foreignKeyNameIndex = -1;
                int catalogIndex = -1;
                int schemaIndex = -1;
                int tableNameIndex = -1;
                int columnNameIndex = -1;
                int referencedCatalogIndex = -1;
                int referencedSchemaIndex = -1;
                int referencedTableIndex = -1;
                int referencedColumnIndex = -1;
                // RunQuery goes to the live connection; an empty parameter collection is passed
                // because the SQL has no placeholders.
                resultSet = this.RunQuery("SELECT * FROM sys_keycolumns WHERE IsForeignKey=true", new QueryParameterCollection());
                ColumnInfo[] metadata;
                // Names are matched case-insensitively, and a name that appears twice keeps its
                // later position. If GetMetadata returns null every index stays -1, yet the rows
                // are still read and passed on with all values null.
                if ((metadata = resultSet.GetMetadata()) != null)
                {
                    int i = 0;
                    while (i < metadata.Length)
                    {
                        ColumnInfo columnInfo = metadata[i];
                        if (Utilities.EqualsIgnoreCase("CatalogName", columnInfo.GetColumnName()))
                        {
                            catalogIndex = i;
                        }
                        else if (Utilities.EqualsIgnoreCase("SchemaName", columnInfo.GetColumnName()))
                        {
                            schemaIndex = i;
                        }
                        else if (Utilities.EqualsIgnoreCase("TableName", columnInfo.GetColumnName()))
                        {
                            tableNameIndex = i;
                        }
                        else if (Utilities.EqualsIgnoreCase("ColumnName", columnInfo.GetColumnName()))
                        {
                            columnNameIndex = i;
                        }
                        else if (Utilities.EqualsIgnoreCase("ReferencedCatalogName", columnInfo.GetColumnName()))
                        {
                            referencedCatalogIndex = i;
                        }
                        else if (Utilities.EqualsIgnoreCase("ReferencedSchemaName", columnInfo.GetColumnName()))
                        {
                            referencedSchemaIndex = i;
                        }
                        else if (Utilities.EqualsIgnoreCase("ReferencedTableName", columnInfo.GetColumnName()))
                        {
                            referencedTableIndex = i;
                        }
                        else if (Utilities.EqualsIgnoreCase("ReferencedColumnName", columnInfo.GetColumnName()))
                        {
                            referencedColumnIndex = i;
                        }
                        else if (Utilities.EqualsIgnoreCase("ForeignKeyName", columnInfo.GetColumnName()))
                        {
                            foreignKeyNameIndex = i;
                        }
                        i++;
                    }
                }
                // fkIndex counts rows across the whole result, not per key, so the third row gets
                // ordinal 2 whichever key it belongs to.
                int fkIndex = 0;
                while (resultSet.Next())
                {
                    string foreignKeyName = null;
                    string catalogName = null;
                    string schemaName = null;
                    string tableName = null;
                    string columnName = null;
                    string referencedCatalogName = null;
                    string referencedSchemaName = null;
                    string referencedTableName = null;
                    string referencedColumnName = null;
                    if (foreignKeyNameIndex != -1)
                    {
                        // The cast throws InvalidCastException when the value is a non-null object
                        // other than a string.
                        foreignKeyName = (string)resultSet.GetValue(foreignKeyNameIndex);
                    }
                    if (catalogIndex != -1)
                    {
                        catalogName = (string)resultSet.GetValue(catalogIndex);
                    }
                    if (schemaIndex != -1)
                    {
                        schemaName = (string)resultSet.GetValue(schemaIndex);
                    }
                    if (tableNameIndex != -1)
                    {
                        tableName = (string)resultSet.GetValue(tableNameIndex);
                    }
                    if (columnNameIndex != -1)
                    {
                        columnName = (string)resultSet.GetValue(columnNameIndex);
                    }
                    if (referencedCatalogIndex != -1)
                    {
                        referencedCatalogName = (string)resultSet.GetValue(referencedCatalogIndex);
                    }
                    if (referencedSchemaIndex != -1)
                    {
                        referencedSchemaName = (string)resultSet.GetValue(referencedSchemaIndex);
                    }
                    if (referencedTableIndex != -1)
                    {
                        referencedTableName = (string)resultSet.GetValue(referencedTableIndex);
                    }
                    if (referencedColumnIndex != -1)
                    {
                        referencedColumnName = (string)resultSet.GetValue(referencedColumnIndex);
                    }
                    // Every row is written, even one whose values are all null.
                    this.InsertForeignKey(cache, foreignKeyName, catalogName, schemaName, tableName, columnName, referencedCatalogName, referencedSchemaName, referencedTableName, referencedColumnName, fkIndex++);
                }
            }
            finally
            {
                if (resultSet != null)
                {
                    resultSet.Close();
                }
            }
        }

        /// <summary>
        /// Runs one statement on the cache with the given parameters and closes any result set it
        /// returns, even when execution throws.
        /// </summary>
        private void ExecuteStatement(DataAccessBase3 cache, string sql, QueryParameterCollection queryParameters)
        {
            IResultSet resultSet = null;
            try
            {
                // The statement text is parsed again before each run.
                resultSet = cache.ExecuteQuery(new SQLQuery(SqlParser.Parse(sql), 1, null, null), queryParameters, 0);
            }
            finally
            {
                if (resultSet != null)
                {
                    resultSet.Close();
                }
            }
        }

        /// <summary>
        /// Runs on the live connection, not the cache, through a statement from
        /// StatementFactory.CreateField; the caller must close the result.
        /// </summary>
        private IResultSet RunQuery(string sql, QueryParameterCollection queryParameters)
        {
            return new StatementFactory().CreateField(base.connection, 1, sql).Execute(queryParameters);
        }

        private SqlTable ToSqlTable(string value)
        {
            return new SqlTable(value);
        }

        /// <summary>
        /// Wraps each non-empty part in brackets and joins them with nothing between, leaving null
        /// or empty parts out. Example: c, null, t and id give [c][t][id]; all-empty parts give an
        /// empty string.
        /// </summary>
        private static string BuildBracketedId(string[] parts)
        {
            TextBuilder builder = new TextBuilder();
            for (int i = 0; i < parts.Length; i++)
            {
                if (!Utilities.IsNullOrEmpty(parts[i]))
                {
                    builder.uS("[").uS(parts[i]).uS("]");
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// True when the column is DB-generated or read-only; IsReadonly is read first on every
        /// call.
        /// </summary>
        private static bool IsGenerated(int i, ColumnInfoCollection columns)
        {
            bool flag = columns.IsReadonly(i);
            bool result;
            if (columns.IsDbGenerated(i))
            {
                result = true;
            }
            else
            {
                if (flag)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Renders a table reference as SQL text for DROP TABLE, using the one builder created on
        /// the first call.
        /// </summary>
        private static string BuildTableName(SqlTable table)
        {
            if (MetaQueryProvider.sharedBuilder == null)
            {
                MetaQueryProvider.sharedBuilder = SqlBuilder.CreateBuilder();
            }
            return MetaQueryProvider.sharedBuilder.BuildTable(table);
        }

        /// <summary>
        /// A columnSize of 0 leaves ColumnSize unset; any other size is stored as its decimal text,
        /// so 200 becomes the string 200.
        /// </summary>
        private static SqlColumnDefinition CreateColumnDefinition(string columnName, string dataType, bool isKey, int columnSize)
        {
            SqlColumnDefinition sqlColumnDefinition = new SqlColumnDefinition();
            sqlColumnDefinition.ColumnName = columnName;
            sqlColumnDefinition.DataType = dataType;
            sqlColumnDefinition.IsKey = isKey;
            if (columnSize != 0)
            {
                sqlColumnDefinition.ColumnSize = string.Concat(columnSize);
            }
            return sqlColumnDefinition;
        }

        private static SqlCollection<SqlColumn> CreateParameterColumns(SqlColumnDefinition[] definitions)
        {
            SqlCollection<SqlColumn> sqlCollection = new SqlCollection<SqlColumn>();
            for (int i = 0; i < definitions.Length; i++)
            {
                SqlGeneralColumn value = new SqlGeneralColumn(definitions[i].ColumnName, new SqlValueExpression("@p" + i));
                sqlCollection.Add(value);
            }
            return sqlCollection;
        }

        /// <summary>
        /// Builds an INSERT into the table with the given column and value pairs and returns its
        /// SQL text, rebuilt on every call.
        /// </summary>
        private static string BuildInsert(SqlTable table, SqlCollection<SqlColumn> columns)
        {
            SqlInsertStatement sqlInsertStatement = new SqlInsertStatement(null);
            sqlInsertStatement.SetTable(table);
            sqlInsertStatement.SetColumns(columns);
            SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder();
            sqlBuilder.SetStatement(sqlInsertStatement);
            return sqlBuilder.Build();
        }

        /// <summary>
        /// Maps a type id to a type name; 4, 13, 14 and any id not listed return defaultName.
        /// </summary>
        private static string GetTypeName(int typeId, string defaultName)
        {
            switch (typeId)
            {
                case 1:
                    return "binary";
                case 2:
                    return "tinyint";
                case 3:
                    return "bool";
                case 5:
                    return "date";
                case 6:
                    return "datetime";
                case 7:
                    return "decimal";
                case 8:
                    return "real";
                case 9:
                    return "uuid";
                case 10:
                    return "smallint";
                case 11:
                    return "int";
                case 12:
                    return "bigint";
                case 15:
                    return "float";
                case 16:
                    return "varchar";
                case 17:
                    return "time";
            }
            return defaultName;
        }

        /// <summary>
        /// The names are assigned before MetaTableNames is built because the array takes their
        /// values at that point; moving the assignments below it would fill the array with nulls.
        /// </summary>
        static MetaQueryProvider()
        {
            MetaQueryProvider.tablesTable = "asys_tables";
            MetaQueryProvider.tableColumnsTable = "asys_tablecolumns";
            MetaQueryProvider.constraintsTable = "asys_constraints";
            MetaQueryProvider.constraintColumnsTable = "asys_constraintcolumns";
            MetaQueryProvider.proceduresTable = "asys_procedures";
            MetaQueryProvider.procedureParametersTable = "asys_procedureparameters";
            MetaQueryProvider.foreignKeysTable = "asys_foreignkeys";
            MetaQueryProvider.MetaTableNames = new string[]
            {
                MetaQueryProvider.tablesTable,
                MetaQueryProvider.tableColumnsTable,
                MetaQueryProvider.proceduresTable,
                MetaQueryProvider.procedureParametersTable,
                MetaQueryProvider.constraintsTable,
                MetaQueryProvider.constraintColumnsTable,
                MetaQueryProvider.foreignKeysTable
            };
            // The order inside each array fixes the @pN names, so adding or reordering a
            // definition shifts every later parameter in the matching insert method.
            SqlColumnDefinition[] array = new SqlColumnDefinition[3];
            array[0] = MetaQueryProvider.CreateColumnDefinition("Id", "VARCHAR", false, 200);
            // In the constraint-columns layout the key flag sits on ConstraintId, not on Id.
            array[1] = MetaQueryProvider.CreateColumnDefinition("ConstraintId", "VARCHAR", true, 200);
            array[2] = MetaQueryProvider.CreateColumnDefinition("ColumnId", "VARCHAR", false, 200);
            MetaQueryProvider.constraintColumnsColumns = array;
            array = new SqlColumnDefinition[4];
            array[0] = MetaQueryProvider.CreateColumnDefinition("Id", "VARCHAR", true, 200);
            array[1] = MetaQueryProvider.CreateColumnDefinition("TableName", "VARCHAR", false, 200);
            array[2] = MetaQueryProvider.CreateColumnDefinition("ConstraintName", "VARCHAR", false, 200);
            array[3] = MetaQueryProvider.CreateColumnDefinition("ConstraintType", "VARCHAR", false, 40);
            MetaQueryProvider.constraintsColumns = array;
            array = new SqlColumnDefinition[10];
            array[0] = MetaQueryProvider.CreateColumnDefinition("Id", "VARCHAR", true, 200);
            array[1] = MetaQueryProvider.CreateColumnDefinition("ParentId", "VARCHAR", false, 200);
            array[2] = MetaQueryProvider.CreateColumnDefinition("CatalogName", "VARCHAR", false, 200);
            array[3] = MetaQueryProvider.CreateColumnDefinition("SchemaName", "VARCHAR", false, 200);
            array[4] = MetaQueryProvider.CreateColumnDefinition("ProcedureName", "VARCHAR", false, 200);
            array[5] = MetaQueryProvider.CreateColumnDefinition("ParameterName", "VARCHAR", false, 200);
            array[6] = MetaQueryProvider.CreateColumnDefinition("Ordinal", "INTEGER", false, 200);
            array[7] = MetaQueryProvider.CreateColumnDefinition("Direction", "VARCHAR", false, 10);
            array[8] = MetaQueryProvider.CreateColumnDefinition("DataType", "VARCHAR", false, 200);
            array[9] = MetaQueryProvider.CreateColumnDefinition("Scale", "INTEGER", false, 200);
            MetaQueryProvider.procedureParametersColumns = array;
            array = new SqlColumnDefinition[5];
            array[0] = MetaQueryProvider.CreateColumnDefinition("Id", "VARCHAR", true, 200);
            array[1] = MetaQueryProvider.CreateColumnDefinition("CatalogName", "VARCHAR", false, 200);
            array[2] = MetaQueryProvider.CreateColumnDefinition("SchemaName", "VARCHAR", false, 200);
            array[3] = MetaQueryProvider.CreateColumnDefinition("ProcedureName", "VARCHAR", false, 200);
            array[4] = MetaQueryProvider.CreateColumnDefinition("ProcedureType", "VARCHAR", false, 200);
            MetaQueryProvider.proceduresColumns = array;
            array = new SqlColumnDefinition[11];
            array[0] = MetaQueryProvider.CreateColumnDefinition("Id", "VARCHAR", true, 200);
            array[1] = MetaQueryProvider.CreateColumnDefinition("ParentId", "VARCHAR", false, 200);
            array[2] = MetaQueryProvider.CreateColumnDefinition("CatalogName", "VARCHAR", false, 200);
            array[3] = MetaQueryProvider.CreateColumnDefinition("SchemaName", "VARCHAR", false, 200);
            array[4] = MetaQueryProvider.CreateColumnDefinition("ColumnName", "VARCHAR", false, 200);
            // These INTEGER columns pass size 0 and so get no size, while INTEGER columns in the
            // other layouts carry 200.
            array[5] = MetaQueryProvider.CreateColumnDefinition("Ordinal", "INTEGER", false, 0);
            array[6] = MetaQueryProvider.CreateColumnDefinition("IsNullable", "INTEGER", false, 0);
            array[7] = MetaQueryProvider.CreateColumnDefinition("DataType", "VARCHAR", false, 200);
            array[8] = MetaQueryProvider.CreateColumnDefinition("IsDbGenerated", "INTEGER", false, 0);
            array[9] = MetaQueryProvider.CreateColumnDefinition("IsOwnedByDB", "INTEGER", false, 0);
            array[10] = MetaQueryProvider.CreateColumnDefinition("Scale", "INTEGER", false, 0);
            MetaQueryProvider.tableColumnsColumns = array;
            array = new SqlColumnDefinition[5];
            array[0] = MetaQueryProvider.CreateColumnDefinition("Id", "VARCHAR", true, 200);
            array[1] = MetaQueryProvider.CreateColumnDefinition("TableName", "VARCHAR", false, 200);
            array[2] = MetaQueryProvider.CreateColumnDefinition("TableType", "VARCHAR", false, 200);
            array[3] = MetaQueryProvider.CreateColumnDefinition("CatalogName", "VARCHAR", false, 200);
            array[4] = MetaQueryProvider.CreateColumnDefinition("SchemaName", "VARCHAR", false, 200);
            MetaQueryProvider.tablesColumns = array;
            array = new SqlColumnDefinition[5];
            array[0] = MetaQueryProvider.CreateColumnDefinition("Id", "VARCHAR", true, 200);
            array[1] = MetaQueryProvider.CreateColumnDefinition("ToColumnId", "VARCHAR", false, 200);
            array[2] = MetaQueryProvider.CreateColumnDefinition("FromColumnId", "VARCHAR", false, 200);
            array[3] = MetaQueryProvider.CreateColumnDefinition("ConstraintId", "VARCHAR", false, 200);
            array[4] = MetaQueryProvider.CreateColumnDefinition("Ordinal", "INTEGER", false, 200);
            MetaQueryProvider.foreignKeysColumns = array;
        }
    }
}
