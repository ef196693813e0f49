/*
 * Implements the ODBC variant of the data-access base: metadata discovery, SQL text generation and
 * type mapping. Catalogs and schemas are reported as empty, tables and views come from the
 * connection's schema collections, and column and procedure rows become info objects using ODBC
 * catalog column names such as TABLE_CAT and PROCEDURE_SCHEM. GetTypeCodeFromName turns type names
 * into the numeric codes used by CreateColumnInfo, CreateSpParameterInfo and FileMakerDialect,
 * while CreateTypeMap builds a type table whose entries depend on the server version. SELECT
 * statements get OFFSET/FETCH clauses appended, and procedure calls are wrapped in ODBC
 * call-escape braces.
 */
using System;
using EvdeFen.Sql;
using System.Data.Common;

namespace SqlFunctions
{
    internal class OdbcDialect : DataAccessBase2
    {
        public OdbcDialect(IDataConnection driverConnection)
            : base(driverConnection)
        {
        }

        public override void Connect()
        {
            base.Connect();
        }

        /// <summary>
        /// The options are created on the first call and kept in statementKeywords, so later calls
        /// return that same instance with Database and Server in excludedTables and
        /// closeReaderOnNext set.
        /// </summary>
        public override ResultOptions GetTable3()
        {
            if (!(statementKeywords != null))
            {
                statementKeywords = new ResultOptions();
                statementKeywords.excludedTables = new string[]
				{
					"Database",
					"Server"
				};
                statementKeywords.closeReaderOnNext = true;
            }
            return statementKeywords;
        }

        /// <summary>
        /// Returns an empty array rather than null; GetSchemas below does the same for schemas.
        /// </summary>
        public override CatalogInfo[] GetCatalogs()
        {
            CatalogInfo[] result;
            result = new CatalogInfo[0];
            return result;
        }

        public override SchemaInfo[] GetSchemas(string catalog)
        {
            SchemaInfo[] result;
            result = new SchemaInfo[0];
            return result;
        }

        /// <summary>
        /// The restriction array filters the "Tables" or "Views" collection by catalog and schema
        /// and leaves the third position null, so no name filter applies.
        /// </summary>
        protected internal override TableInfo[] GetTablesOfType(string catalog, string schema, bool isTable)
        {
            ResultReader reader;
            if (isTable)
            {
                reader = new ResultReader(this.connection.GetSchema("Tables", new string[]
				{
					catalog,
					schema,
					null
				}));
            }
            else
            {
                reader = new ResultReader(this.connection.GetSchema("Views", new string[]
				{
					catalog,
					schema,
					null
				}));
            }
            TableInfo[] result;
            result = this.GetTablesFromReader(reader, catalog, schema, isTable);
            return result;
        }

        /// <summary>
        /// CreateRebuildOptions in this class switches limit and offset generation off, and for a
        /// SELECT this method appends the paging text to the built string itself; other statements
        /// go to the base implementation.
        /// </summary>
        public override string BuildSqlText(SqlStatement stmt)
        {
            string result;
            if (stmt is SqlSelectStatement)
            {
                SqlSelectStatement sqlSelectStatement = stmt as SqlSelectStatement;
                SqlBuilder builder = SqlBuilder.CreateBuilder(this.queryProcessor.GetDialect());
                builder.SetBuildOptions(this.rebuildOptions);
                builder.SetStatement(sqlSelectStatement);
                string selectString = builder.Build();
                // Presence is tested on the limit and offset expressions, while the text uses the
                // GetLimit and GetOffset values; with limit 10 and offset 20, "SELECT a FROM t"
                // becomes "SELECT a FROM t OFFSET 20 ROWS FETCH FIRST 10 ROWS ONLY".
                if (sqlSelectStatement.GetLimitExpr() != null && sqlSelectStatement.GetOffsetExpr() != null)
                {
                    result = StringUtil.KM("{0} OFFSET {1} ROWS FETCH FIRST {2} ROWS ONLY", new string[]
					{
						selectString,
						sqlSelectStatement.GetOffset().ToString(),
						sqlSelectStatement.GetLimit().ToString()
					});
                }
                else
                {
                    // A limit alone adds only FETCH FIRST, an offset alone only OFFSET ... ROWS,
                    // and with neither the built text is returned unchanged.
                    if (sqlSelectStatement.GetLimitExpr() != null)
                    {
                        result = StringUtil.KM("{0} FETCH FIRST {1} ROWS ONLY", new string[]
						{
							selectString,
							sqlSelectStatement.GetLimit().ToString()
						});
                    }
                    else
                    {
                        if (sqlSelectStatement.GetOffsetExpr() != null)
                        {
                            result = StringUtil.KM("{0} OFFSET {1} ROWS", new string[]
							{
								selectString,
								sqlSelectStatement.GetOffset().ToString()
							});
                        }
                        else
                        {
                            result = selectString;
                        }
                    }
                }
            }
            else
            {
                result = base.BuildSqlText(stmt);
            }

            return result;
        }

        /// <summary>
        /// These three methods use ODBC catalog-function column names: PROCEDURE_CAT for a
        /// procedure's catalog, and TABLE_CAT and TABLE_SCHEM for a table's catalog and schema.
        /// </summary>
        protected internal override string GetSpecificCatalog(ResultReader reader)
        {
            string result = reader.W("PROCEDURE_CAT");
            return result;
        }

        protected internal override string GetCatalogName2(ResultReader reader)
        {
            string result = reader.W("TABLE_CAT");
            return result;
        }

        protected internal override string GetSchemaName2(ResultReader reader)
        {
            string result = reader.W("TABLE_SCHEM");
            return result;
        }

        protected internal override SpInfo CreateSpInfo(ResultReader reader, string catalog, string schema)
        {
            string procedureSchema = reader.o("PROCEDURE_SCHEM", schema);
            SpInfo result;
            // When StringUtil.sx holds for "sys" and the procedure schema, the row yields null
            // instead of an SpInfo.
            if (StringUtil.sx("sys", procedureSchema))
            {
                result = null;
            }
            else
            {
                string procedureName = reader.W("PROCEDURE_NAME");
                result = new SpInfo(catalog, procedureSchema, procedureName.Trim().Substring(0, procedureName.Length - 2), null, null, null);
            }
            return result;
        }

        /// <summary>
        /// Each parameter row becomes an SpParameterInfo unless its procedure schema passes the
        /// same "sys" test as CreateSpInfo, in which case null is returned.
        /// </summary>
        protected internal override SpParameterInfo CreateSpParameterInfo(ResultReader reader, string catalog, string schema, string procedure)
        {
            string procedureName = reader.W("PROCEDURE_NAME");
            procedureName = procedureName.Trim().Substring(0, procedureName.Length - 2);
            string procedureSchema = reader.o("PROCEDURE_SCHEM", schema);
            SpParameterInfo result;
            if (StringUtil.sx("sys", procedureSchema))
            {
                result = null;
            }
            else
            {
                string parameterName = reader.W("COLUMN_NAME");
                int typeCode = this.GetTypeCodeFromName(reader.W("TYPE_NAME"));
                int size = reader.G("COLUMN_SIZE");
                // As in CreateColumnInfo, code 3, the bit code, forces size 1.
                if (typeCode == 3)
                {
                    size = 1;
                }
                int direction = reader.G("COLUMN_TYPE");
                // A COLUMN_TYPE of 5 is stored as direction 3, the direction
                // ResolveParameterizedText pairs with the RETURN_VALUE name, and the first
                // character of the parameter name is dropped.
                if (direction == 5)
                {
                    direction = 3;
                    parameterName = parameterName.Substring(1);
                }
                int ordinal = reader.G("ORDINAL_POSITION");
                // The full name follows the pattern [catalog].[schema].[procedure].[@name], so
                // catalog c, schema s, procedure p and parameter x give [c].[s].[p].[@x].
                result = new SpParameterInfo(ordinal, StringUtil.KM("[{0}].[{1}].[{2}].[@{3}]", new string[]
				{
					catalog,
					procedureSchema,
					procedureName,
					parameterName
				}), catalog, procedureSchema, procedureName, parameterName, direction, typeCode, size, SchemaDefinitions.AdjustPrecision(typeCode, size), reader.G("NUM_PREC_RADIX"), false, false, DataAccessBase2.GetTypeNameFromCode(typeCode), null, null);
            }
            return result;
        }

        /// <summary>
        /// Names come from TABLE_CAT, TABLE_SCHEM, TABLE_NAME and COLUMN_NAME, the code from
        /// TYPE_NAME and the ordinal from ORDINAL_POSITION; the extended properties form a flat
        /// list pairing SystemDataType with the raw type name and isSearchable with the result of
        /// GetSearchableFlag.
        /// </summary>
        protected internal override ColumnInfo CreateColumnInfo(ResultReader reader, RecordList<string> refCols, string catalog, string schema, string table)
        {
            string catalogName = reader.o("TABLE_CAT", catalog);
            string schemaName = reader.o("TABLE_SCHEM", schema);
            string tableName = reader.o("TABLE_NAME", table);
            string columnName = reader.W("COLUMN_NAME");
            string typeName = reader.W("TYPE_NAME");
            int typeCode = this.GetTypeCodeFromName(typeName);
            // The column counts as an identity column only when the SS_IS_IDENTITY value is
            // greater than 0.
            bool isIdentity = reader.C("SS_IS_IDENTITY", 0) > 0;
            int size = reader.C("COLUMN_SIZE", 2000);
            string searchable = this.GetSearchableFlag(-99, reader.W("data_type"));
            RecordList<string> extendedProperties = new RecordList<string>();
            extendedProperties.Add("SystemDataType");
            extendedProperties.Add(typeName);
            extendedProperties.Add("isSearchable");
            extendedProperties.Add(searchable);
            // Code 3, which GetTypeCodeFromName returns in its bit branch, gets size 1 regardless
            // of COLUMN_SIZE.
            if (typeCode == 3)
            {
                size = 1;
            }
            // AdjustPrecision receives the final code and size, so a bit column is passed size 1;
            // the referenced flag is true when refCols contains the column name.
            return new ColumnInfo(reader.G("ORDINAL_POSITION"), catalogName, schemaName, tableName, columnName, typeCode, 0, size, SchemaDefinitions.AdjustPrecision(typeCode, size), reader.G("NUM_PREC_RADIX"), false, true, false, StringUtil.su(reader.W("IS_NULLABLE"), false), reader.e("ISREADONLY"), refCols.Contains(columnName), isIdentity, null, null, extendedProperties);
        }

        /// <summary>
        /// Entries are added in a fixed order; typeName templates carry placeholders whose items
        /// formatPattern lists, such as "length" for varchar({0}) and "precision, scale" for
        /// decimal({0},{1}).
        /// </summary>
        protected internal override ValueList CreateTypeMap()
        {
            ValueList typeMap = new ValueList();
            int serverVersion = 0;
            // If the version lookup throws, the error is logged at warning level and serverVersion
            // stays 0, so every version test below takes the branch for versions up to 8.
            try
            {
                serverVersion = this.I().L;
            }
            catch (Exception ex)
            {
                this.LogFormatted(DataAccessBase2.warningLogLevel, "[ODBC] Retrieveing server version is failed. Error:{0}", new string[]
				{
					StringUtil.qD(ex)
				});
            }
            typeMap.Add(new ProviderOptions
            {
                catalogName = "varchar",
                maxLength = 16,
                precision = 4000,
                typeName = "varchar({0})",
                formatPattern = "length",
                defaultValue = "VARCHAR",
                isNullable = false,
                isSearchable = true,
                schemaName = null,
                mappedName = null
            });
            // Above version 8 a second varchar entry is added with no length placeholder,
            // precision 2147483647 (int.MaxValue) and formatPattern "max length".
            if (serverVersion > 8)
            {
                typeMap.Add(new ProviderOptions
                {
                    catalogName = "varchar",
                    maxLength = 16,
                    precision = 2147483647,
                    typeName = "varchar",
                    formatPattern = "max length",
                    defaultValue = "VARCHAR",
                    isNullable = true,
                    isSearchable = true,
                    schemaName = null,
                    mappedName = null
                });
            }
            typeMap.Add(new ProviderOptions
            {
                catalogName = "bit",
                maxLength = 3,
                precision = 1,
                typeName = "bit",
                formatPattern = null,
                defaultValue = "BIT",
                isNullable = true,
                isSearchable = true,
                schemaName = null,
                mappedName = null
            });
            // Above version 8 binary and varbinary entries are added; otherwise a single image
            // entry carries the BINARY default value.
            if (serverVersion > 8)
            {
                typeMap.Add(new ProviderOptions
                {
                    catalogName = "binary",
                    maxLength = 1,
                    precision = 1000,
                    typeName = "binary({0})",
                    formatPattern = "length",
                    defaultValue = "BINARY",
                    isNullable = false,
                    isSearchable = true,
                    schemaName = null,
                    mappedName = null
                });
                typeMap.Add(new ProviderOptions
                {
                    catalogName = "varbinary",
                    maxLength = 1,
                    precision = 2147483647,
                    typeName = "varbinary",
                    formatPattern = "length",
                    defaultValue = "BINARY",
                    isNullable = true,
                    isSearchable = true,
                    schemaName = null,
                    mappedName = null
                });
            }
            else
            {
                typeMap.Add(new ProviderOptions
                {
                    catalogName = "image",
                    maxLength = 1,
                    precision = 2147483647,
                    typeName = "image",
                    formatPattern = null,
                    defaultValue = "BINARY",
                    isNullable = true,
                    isSearchable = true,
                    schemaName = null,
                    mappedName = null
                });
            }
            typeMap.Add(new ProviderOptions
            {
                catalogName = "bigint",
                maxLength = 12,
                precision = 19,
                typeName = "bigint",
                formatPattern = null,
                defaultValue = "BIGINT",
                isNullable = true,
                isSearchable = true,
                schemaName = null,
                mappedName = null
            });
            typeMap.Add(new ProviderOptions
            {
                catalogName = "int",
                maxLength = 11,
                precision = 10,
                typeName = "int",
                formatPattern = null,
                defaultValue = "INTEGER",
                isNullable = true,
                isSearchable = true,
                schemaName = null,
                mappedName = null
            });
            typeMap.Add(new ProviderOptions
            {
                catalogName = "smallint",
                maxLength = 10,
                precision = 5,
                typeName = "smallint",
                formatPattern = null,
                defaultValue = "SMALLINT",
                isNullable = true,
                isSearchable = true,
                schemaName = null,
                mappedName = null
            });
            // The two float entries share the float({0}) template filled by precision and differ
            // by precision: 24 for FLOAT and 53 for DOUBLE.
            typeMap.Add(new ProviderOptions
            {
                catalogName = "float",
                maxLength = 15,
                precision = 24,
                typeName = "float({0})",
                formatPattern = "precision",
                defaultValue = "FLOAT",
                isNullable = true,
                isSearchable = true,
                schemaName = null,
                mappedName = null
            });
            typeMap.Add(new ProviderOptions
            {
                catalogName = "float",
                maxLength = 8,
                precision = 53,
                typeName = "float({0})",
                formatPattern = "precision",
                defaultValue = "DOUBLE",
                isNullable = true,
                isSearchable = true,
                schemaName = null,
                mappedName = null
            });
            // Decimal is the only entry with isSearchable false and with schemaName and mappedName
            // set, to "38" and "0".
            typeMap.Add(new ProviderOptions
            {
                catalogName = "decimal",
                maxLength = 7,
                precision = 38,
                typeName = "decimal({0},{1})",
                formatPattern = "precision, scale",
                defaultValue = "DECIMAL",
                isNullable = true,
                isSearchable = false,
                schemaName = "38",
                mappedName = "0"
            });
            // Above version 8 separate date and time entries are added; otherwise both the DATE
            // and the TIME defaults map to datetime.
            if (serverVersion > 8)
            {
                typeMap.Add(new ProviderOptions
                {
                    catalogName = "date",
                    maxLength = 5,
                    precision = 3,
                    typeName = "date",
                    formatPattern = null,
                    defaultValue = "DATE",
                    isNullable = true,
                    isSearchable = true,
                    schemaName = null,
                    mappedName = null
                });
                typeMap.Add(new ProviderOptions
                {
                    catalogName = "time",
                    maxLength = 17,
                    precision = 5,
                    typeName = "time",
                    formatPattern = null,
                    defaultValue = "TIME",
                    isNullable = true,
                    isSearchable = true,
                    schemaName = null,
                    mappedName = null
                });
            }
            else
            {
                typeMap.Add(new ProviderOptions
                {
                    catalogName = "datetime",
                    maxLength = 5,
                    precision = 3,
                    typeName = "datetime",
                    formatPattern = null,
                    defaultValue = "DATE",
                    isNullable = true,
                    isSearchable = true,
                    schemaName = null,
                    mappedName = null
                });
                typeMap.Add(new ProviderOptions
                {
                    catalogName = "datetime",
                    maxLength = 17,
                    precision = 5,
                    typeName = "datetime",
                    formatPattern = null,
                    defaultValue = "TIME",
                    isNullable = true,
                    isSearchable = true,
                    schemaName = null,
                    mappedName = null
                });
            }
            typeMap.Add(new ProviderOptions
            {
                catalogName = "timestamp",
                maxLength = 6,
                precision = 8,
                typeName = "timestamp",
                formatPattern = null,
                defaultValue = "TIMESTAMP",
                isNullable = true,
                isSearchable = true,
                schemaName = null,
                mappedName = null
            });
            return typeMap;
        }

        /// <summary>
        /// Wraps the command in ODBC call-escape braces; unless the text that StringUtil.Xu makes
        /// from the trimmed command starts with "?" or "call", it is treated as a procedure name
        /// and a CALL with placeholders is built. For procedure p with a return value and two
        /// inputs the result is "{? = CALL p(?,?)}"; with null or no parameters it is "{CALL p}".
        /// </summary>
        protected internal override string ResolveParameterizedText(string cmdText, QueryParameterCollection refParameters)
        {
            string result = null;
            string normalized = StringUtil.Xu(cmdText.Trim());
            if (!normalized.StartsWith("?") && !normalized.StartsWith("call"))
            {
                string returnPart = "";
                string paramPart = "";
                if (refParameters != null)
                {
                    for (int i = 0; i < refParameters.Size(); i++)
                    {
                        // A direction-3 parameter passing the RETURN_VALUE test adds the "? = "
                        // prefix instead of a placeholder in the argument list; every other
                        // parameter adds "?,".
                        if (refParameters.Get(i).GetDirection() == 3 && StringUtil.sx(refParameters.Get(i).GetName(), "RETURN_VALUE"))
                        {
                            returnPart = "? = ";
                        }
                        else
                        {
                            paramPart += "?,";
                        }
                    }
                    if (!StringUtil.Xh(paramPart))
                    {
                        // The last character, the trailing comma, is cut before the list is
                        // parenthesised, so "?,?," becomes "(?,?)".
                        paramPart = "(" + StringUtil2.U(paramPart, 0, paramPart.Length - 1) + ")";
                    }
                }
                result = returnPart + "CALL " + cmdText + paramPart;
            }
            else
            {
                result = cmdText;
            }
            string result2 = "{" + result + "}";
            return result2;
        }

        protected internal override string GetProviderName()
        {
            string result = "ODBC";
            return result;
        }

        protected internal override string BuildConnectionString(TypedHashtable<string, string> pm)
        {
            string result = null;
            return result;
        }

        protected internal override DialectSupport CreateQueryProcessor(string providerName, string connectionString, TypedHashtable<string, string> pm)
        {
            DialectSupport result = new StandardSqlTypeMap(providerName);
            return result;
        }

        protected internal override QueryFormatter CreateSqlModifier()
        {
            QueryFormatter result = new QueryFormatter(this, false, false);
            return result;
        }

        /// <summary>
        /// Parameter values pass through unchanged whatever the type code and size.
        /// </summary>
        protected internal override object ConvertParameterValue(object value, int typeCode, int size)
        {
            object result = value;
            return result;
        }

        /// <summary>
        /// Tests the name against each known type in turn and returns the first matching code;
        /// varchar is tested first with StringUtil.oL, datetime shares code 5 with date, and a name
        /// matching no branch falls back to 16, the varchar code.
        /// </summary>
        protected internal override int GetTypeCodeFromName(string typeName)
        {
            int result;
            if (StringUtil.oL(typeName, "varchar", true))
            {
                result = 16;
            }
            else
            {
                if (StringUtil.sx("decimal", typeName))
                {
                    result = 8;
                }
                else
                {
                    if (StringUtil.sx("date", typeName))
                    {
                        result = 5;
                    }
                    else
                    {
                        if (StringUtil.sx("time", typeName))
                        {
                            result = 17;
                        }
                        else
                        {
                            if (StringUtil.sx("timestamp", typeName))
                            {
                                result = 6;
                            }
                            else
                            {
                                // Binary and container share code 1 with image and varbinary,
                                // which are tested further down.
                                if (StringUtil.sx("binary", typeName) || StringUtil.sx("container", typeName))
                                {
                                    result = 1;
                                }
                                else
                                {
                                    if (StringUtil.sx("int", typeName))
                                    {
                                        result = 11;
                                    }
                                    else
                                    {
                                        if (StringUtil.sx("bigint", typeName))
                                        {
                                            result = 12;
                                        }
                                        else
                                        {
                                            if (StringUtil.sx("bit", typeName))
                                            {
                                                result = 3;
                                            }
                                            else if (StringUtil.sx("smallint", typeName))
                                            {
                                                result = 10;
                                            }
                                            else if (StringUtil.sx("float", typeName))
                                            {
                                                result = 15;
                                            }
                                            else if (StringUtil.sx("image", typeName) || StringUtil.sx("varbinary", typeName))
                                            {
                                                result = 1;
                                            }
                                            else if (StringUtil.sx("datetime", typeName))
                                            {
                                                result = 5;
                                            }
                                            else
                                            {
                                                result = 16;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// True only when StringUtil.Xh(providerName) is false and StringUtil.st holds for
        /// "System.Data.Odbc"; the Xh test short-circuits, so st is not called when it is true.
        /// </summary>
        public static bool IsOdbcProvider(string providerName)
        {
            bool result = !StringUtil.Xh(providerName) && StringUtil.st(providerName, "System.Data.Odbc");
            return result;
        }

        /// <summary>
        /// Sets "?" as the parameter name pattern and switches off LIMIT and OFFSET generation,
        /// leaving paging to the clauses BuildSqlText appends.
        /// </summary>
        protected internal override RebuildOptions CreateRebuildOptions()
        {
            RebuildOptions rebuildOptions = base.CreateRebuildOptions();
            rebuildOptions.SetParaNamePattern("?");
            rebuildOptions.SetUseLimit(false);
            rebuildOptions.SetUseOffset(false);
            RebuildOptions result = rebuildOptions;
            return result;
        }
    }
}
