/*
 * Reads SQL Server column metadata through an ODBC dialect and turns generic statements into SQL
 * Server text. GetColumns picks one of two catalog queries by server major version and feeds each
 * row to CreateColumnInfo, which maps the type name to a local type code. BuildSqlText turns table
 * and column renames into sp_rename calls and rejects OFFSET on servers below major version 10.
 * Every other statement is rebuilt with SqlServerDialect2 and then passed through
 * TokenizeDDLStatement, which rewrites LIMIT plus OFFSET into a ROW_NUMBER query.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Text;

using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class SqlServerSchemaProvider : OdbcDialect
	{
	    /// <summary>
	    /// Type codes returned by GetSqlTypeNumFromTypeName and passed to GetTypeNameFromCode and
	    /// AdjustPrecision, so they must stay aligned with those.
	    /// </summary>
	    private const int TypeBinary = 1;
	    private const int TypeTinyInt = 2;
	    private const int TypeBoolean = 3;
	    private const int TypeDate = 5;
	    private const int TypeTimestamp = 6;
	    private const int TypeDecimal = 7;
	    private const int TypeFloat = 8;
	    private const int TypeGuid = 9;
	    private const int TypeSmallInt = 10;
	    private const int TypeInteger = 11;
	    private const int TypeBigInt = 12;
	    private const int TypeReal = 15;
	    private const int TypeString = 16;
	    private const int TypeTime = 17;

	    public SqlServerSchemaProvider(IDataConnection connection) : base(connection) {
	    }
	    
	    public override ColumnInfo[] GetColumns(String tableCat, String tableSchem, String tableName)
	    {
	        CheckOpen();
            LogWithLevel(StringUtil.Format("Invoking getColumns({0}, {1}, {2})", new string[] { tableCat, tableSchem, tableName }), DataAccessBase2.debugLogLevel);
	    
	        // With a catalog the catalog views are read from that database, as in "[db]."; without
	        // one the current database is used.
	        String db = StringUtil.IsNullOrEmpty(tableCat) ? "" : QuoteTableName(tableCat) + ".";
	         	    
		    QueryParameterCollection parameters = new QueryParameterCollection();
		    // Parameters are positional and come in pairs, one for each "=?" and one for each "?
		    // is null" in the filter, so a null argument removes that condition.
		    parameters.Add(new QueryParameter("", tableCat));
            parameters.Add(new QueryParameter("", tableCat));
            parameters.Add(new QueryParameter("", tableSchem));
		    parameters.Add(new QueryParameter("", tableSchem));
		    parameters.Add(new QueryParameter("", tableName));
		    parameters.Add(new QueryParameter("", tableName));
		    
		    String filter = "where (TABLE_CATALOG=? or ? is null) and (TABLE_SCHEMA=? or ? is null) and (TABLE_NAME=? or ? is null)";
	    
	        int build = GetServerInfo().MajorVersion;
	        StringBuilder buf = new StringBuilder();
		    // Major version 8 and below use the legacy sysconstraints, sysindexkeys and syscolumns
		    // tables; newer servers use sys.key_constraints, sys.index_columns and sys.columns.
		    if (build <= 8)
		    {
		        buf.Append("SELECT ")
				    .Append("c.*, ")
				    .Append("pk.IS_IDENTITY AS IS_IDENTITY, ")
				    .Append("pk.IS_KEY AS IS_KEY, ")
				    .Append("cc.IS_COMPUTED AS IS_COMPUTED ")		    
				    .Append("FROM ")
				    .Append(db + "INFORMATION_SCHEMA.COLUMNS c ")
			        .Append("WITH (NOLOCK) ")
			        .Append("LEFT JOIN ")
				    .Append("(SELECT * FROM ")								    
				    .Append("(SELECT c.id AS TABLE_ID, ")			        		
				    .Append("c.name AS COLUMN_NAME, ")			        		
				    .Append("CASE WHEN c.status & 128 = 128 THEN 1 ")			        					    		    
				    .Append("ELSE null ")			        		
				    .Append("END AS IS_IDENTITY, ")			        		
				    .Append("CASE WHEN cs.status & 5 = 5 THEN 0 ")
				    .Append("WHEN cs.status & 4 = 4 THEN 0 ")
				    .Append("WHEN cs.status & 3 = 3 THEN 0 ")
				    .Append("WHEN cs.status & 2 = 2 THEN 0 ")
				    .Append("WHEN cs.status & 1 = 1 THEN 1 ")
				    .Append("END AS IS_KEY ")			        		
				    .Append("FROM sysconstraints AS cs ")			        					    
					.Append("WITH (NOLOCK) ")			        				    
				    .Append("INNER JOIN sysindexkeys AS ik ")			        					    
					.Append("WITH (NOLOCK) ")				    
				    .Append("ON cs.id = ik.id ")			        					    
				    .Append("INNER JOIN syscolumns AS c ")			        					        				    
					.Append("WITH (NOLOCK) ")				    
				    .Append("ON ik.id = c.id ")			        					    
				    .Append("AND ik.colid = c.colid) AS ccs ")
				    .Append("WHERE ccs.IS_KEY = 1) AS pk ")
			        .Append("ON pk.COLUMN_NAME = c.COLUMN_NAME ")
			        .Append("AND pk.TABLE_ID = OBJECT_ID(QUOTENAME(TABLE_CATALOG) + '.' + QUOTENAME(TABLE_SCHEMA) + '.' + QUOTENAME(TABLE_NAME)) ")
				    .Append("LEFT JOIN ")
				    .Append("(SELECT c.id AS TABLE_ID, ")			        		
				    .Append("c.name AS COLUMN_NAME, ")
				    .Append("c.iscomputed AS IS_COMPUTED ")
				    .Append("FROM syscolumns AS c ")
				    .Append("WITH (NOLOCK) ")
				    .Append("WHERE c.iscomputed = 1) AS cc ")
				    .Append("ON cc.COLUMN_NAME = c.COLUMN_NAME ")
				    .Append("AND cc.TABLE_ID = OBJECT_ID(QUOTENAME(TABLE_CATALOG) + '.' + QUOTENAME(TABLE_SCHEMA) + '.' + QUOTENAME(TABLE_NAME)) ")
			        .Append(filter);
		    }
		    else
		    {
		        // Only this branch yields an IS_HIDDEN column, and it is always 0; IS_KEY is 1 for
		        // columns that belong to a primary key.
		        buf.Append("SELECT ")
				    .Append("c.*, ")
				    .Append("pk.IS_IDENTITY AS IS_IDENTITY, ")
				    .Append("pk.IS_KEY AS IS_KEY, ")
				    .Append("cc.IS_COMPUTED AS IS_COMPUTED, ")			 
				    .Append("cc.IS_HIDDEN AS IS_HIDDEN ")			    
				    .Append("FROM ")
				    .Append(db + "INFORMATION_SCHEMA.COLUMNS c ")
			        .Append("WITH (NOLOCK) ")
			        .Append("LEFT JOIN ")
				    .Append("(SELECT ")
				    .Append("c.object_id AS TABLE_ID, ")		        						    
				    .Append("c.name AS COLUMN_NAME, ")				        						    
				    .Append("c.is_identity AS IS_IDENTITY, ")
				    .Append("1 AS IS_KEY ")		            
				    .Append("FROM ")
				    .Append(db + "sys.key_constraints kc ")		                
					.Append("WITH (NOLOCK) ")				          
				    .Append("INNER JOIN ")
				    .Append(db + "sys.index_columns ic ")		                		    
					.Append("WITH (NOLOCK) ")				    
				    .Append("ON ")
				    .Append("kc.parent_object_id = ic.object_id ")
				    .Append("AND kc.unique_index_id = ic.index_id ")
				    .Append("INNER JOIN ")
				    .Append(db + "sys.columns AS c ")				        				    		    
					.Append("WITH (NOLOCK) ")				    
				    .Append("ON ")
				    .Append("ic.object_id = c.object_id ")
				    .Append("AND ic.column_id = c.column_id ")
				    .Append("WHERE kc.type = 'PK') AS pk ")		            	
				    .Append("ON ")		
				    .Append("pk.COLUMN_NAME = c.COLUMN_NAME ")
				    .Append("AND pk.TABLE_ID = OBJECT_ID(QUOTENAME(TABLE_CATALOG) + '.' + QUOTENAME(TABLE_SCHEMA) + '.' + QUOTENAME(TABLE_NAME)) ")
				    .Append("LEFT JOIN ")
				    .Append("(SELECT ")
				    .Append("c.object_id AS TABLE_ID, ")
				    .Append("c.name AS COLUMN_NAME, ")
				    .Append("c.is_computed AS IS_COMPUTED, ")
				    .Append("0 AS IS_HIDDEN ")
				    .Append("FROM ")
				    .Append(db)
				    .Append("sys.columns c ")
				    .Append("WITH (NOLOCK) ")
				    .Append("WHERE IS_COMPUTED = 1 ")
				    .Append(") AS cc ")									
				    .Append("ON ")
				    .Append("cc.COLUMN_NAME = c.COLUMN_NAME ")				    
				    .Append("AND cc.TABLE_ID = OBJECT_ID(QUOTENAME(TABLE_CATALOG) + '.' + QUOTENAME(TABLE_SCHEMA) + '.' + QUOTENAME(TABLE_NAME)) ")				    				 
			        .Append(filter);				    		
		    }
	    
		    ResultReader dataReader = ExecuteDataReader(buf.ToString(), parameters);			
		    // Each row goes through CreateColumnInfo; the empty list stands for no extra column
		    // properties.
		    ColumnInfo[] cols = GetColumnsFromReader(dataReader, new RecordList<String>(), tableCat, tableSchem, tableName);
            return cols;
	    }
	    	    	    
	    /// <summary>
	    /// Renames become sp_rename calls; SELECT statements only get an OFFSET check here, and
	    /// every statement that is not a rename is rebuilt below.
	    /// </summary>
	    public override String BuildSqlText(SqlStatement c)
	    {    
	        //テーブル名の変更．
	        if (c != null && c is SqlAlterTableStatement) 
	        {
			    SqlAlterTableStatement a = (SqlAlterTableStatement)c;
			    if (a.GetAlterTableAction() is ReNameTableAction) 
			    {
				    ReNameTableAction b = (ReNameTableAction)a.GetAlterTableAction();
				    // The old qualified name and the new name are embedded in N'...' literals, so
				    // SanitizeQuotes doubles any single quote in them.
				    return StringUtil.Format("EXEC sp_rename N'{0}', N'{1}'", new string[] { SanitizeQuotes(BuildTableName(a.GetTable())), SanitizeQuotes(NormalizeIdentifier(b.GetNameToTable().GetName())) });
			    } 
			    else if (a.GetAlterTableAction() is ReNameColumnAction) 
			    {
				    ReNameColumnAction b = (ReNameColumnAction)a.GetAlterTableAction();
				    // The column form takes the qualified table name plus the escaped column name
				    // and adds the 'COLUMN' argument.
				    String fullyQualifiedSchemaTableColumn = SanitizeQuotes(BuildTableName(a.GetTable()) + "." + rebuildOptions.QuoteIdentifierWithDot(QuoteIdentifierWithEscape(b.GetSrcColumn().GetColumnName())));
				    return StringUtil.Format("EXEC sp_rename N'{0}', N'{1}', 'COLUMN'", new string[] { fullyQualifiedSchemaTableColumn, SanitizeQuotes(NormalizeIdentifier(b.GetNameToColumn().GetColumnName())) });
			    }	    
		    } 
		    else if (c != null && c is SqlSelectStatement)
		    {
			    if (((SqlSelectStatement)c).GetOffset() > 0 && GetServerInfo().MajorVersion < 10) 
			    {
				    throw CreateError("The SQLServer 2005 and below does not support OFFSET keyword.");
			    }
		    }
		    
	        SqlParser parser = new SqlParser(c);
            if (CreateSqlModifier() != null)
	            CreateSqlModifier().Modify(parser);
	        SqlBuilder isb = SqlBuilder.CreateBuilder(SqlServerDialect2.Instance);
		    // A clone is changed so that turning on limit and offset does not alter the shared
		    // rebuildOptions used in the next step.
		    RebuildOptions qb = rebuildOptions.Clone();
		    qb.SetUseLimit(true);
		    qb.SetUseOffset(true);
		    isb.SetBuildOptions(qb);
		    isb.SetStatement(parser.GetStatement());
		    String stmt = isb.Build();	            	            	            	        	        	        	                	           
	        // The text is parsed again and built with the query processor's own dialect and the
	        // unmodified options.
	        String result = TokenizeDDLStatement(SqlParser.Parse(stmt), rebuildOptions, queryProcessor.GetDialect());
	        return result;  	                	    	    
	    }
	    
	    protected internal override QueryFormatter CreateSqlModifier()
	    {
	    	QueryFormatter m = new QueryFormatter(this, true, true);
	    	return m;
	    }
	    
	    protected internal override SpInfo CreateSpInfo(ResultReader rs, String functionCat, String functionSchem)
	    {
	        String functionSchemResult = rs.GetString("PROCEDURE_SCHEM", functionSchem);
	        if (StringUtil.EqualsOrdinal("sys", functionSchemResult))
	            return null;
	    
            String fullFunctionName = rs.GetString("PROCEDURE_NAME");
            String type = null;
            // The type comes from the last character of PROCEDURE_NAME: a name such as "abc;1"
            // ends in '1' and counts as a procedure, anything else as a function.
            if (StringUtil.EqualsIgnoreCase("1", fullFunctionName.ToCharArray()[fullFunctionName.Length - 1].ToString())) {
                type = "PROCEDURE";
            } else {
                type = "FUNCTION";
            }
            
            // The last two characters are dropped, so "abc;1" gives the name "abc".
            return new SpInfo(functionCat, functionSchemResult, fullFunctionName.Trim().Substring(0, fullFunctionName.Length - 2), type, null, null);
	    }
	    protected internal override ColumnInfo CreateColumnInfo(ResultReader rs, RecordList<String> columnProps, String tableCat, String tableSchem, String tableName)
	    {
	        String tableCatResult = rs.GetString("table_catalog", tableCat);
            String tableSchemResult = rs.GetString("table_schema", tableSchem);
            String tableNameResult = rs.GetString("table_name", tableName);
            String colNameResult = rs.GetString("column_name");
            String columnTypeNameResult = rs.GetString("data_type");
            bool isTableIdentity = rs.GetInt("is_identity", 0) > 0;                                                           
            bool colIsComputed = rs.GetInt("IS_COMPUTED") > 0;
            bool colIsHidden = rs.GetInt("IS_HIDDEN") > 0;

            // Precision or length is taken from the first of datetime_precision, numeric_precision
            // and character_maximum_length that has a value, with 2000 as the final fallback given
            // to GetInt.
            int charOctetLength = rs.GetInt("datetime_precision", rs.GetInt("numeric_precision", rs.GetInt("character_maximum_length", 2000)));

            int dataTypeNum = GetSqlTypeNumFromTypeName(columnTypeNameResult);

            // Reset char octet length
            if (dataTypeNum == TypeString && charOctetLength < 0)
            {
                // A negative length on a string column is turned into Int32.MaxValue.
                charOctetLength = Int32.MaxValue;
            }                                    
            bool isReadOnly = rs.GetBoolean("ISREADONLY");
            // Only an IS_KEY of exactly 1 marks a key column, and rows outside the key subquery
            // fall back to 0.
            bool isKey = rs.GetInt("IS_KEY", 0) == 1;

            if (isTableIdentity)
            {
                // Identity columns are always reported read-only, whatever ISREADONLY says.
                isReadOnly = true;
            }

            String isSearchable = GetSearchableFlag(-99, rs.GetString("data_type"));

            List<String> sColsProps = new List<String>();
            sColsProps.Add("SystemDataType");
            sColsProps.Add(DataAccessBase2.GetTypeNameFromCode(dataTypeNum));
            sColsProps.Add("isSearchable");
            sColsProps.Add(isSearchable);
            if (dataTypeNum == TypeBoolean)
            {
                // A bit column reports a length of 1 regardless of the precision read above.
                charOctetLength = 1;
            }
                                                
			// Store column metadata
			ColumnInfo col = new ColumnInfo(
				rs.GetInt("ordinal_position"), tableCatResult,
				tableSchemResult, tableNameResult, colNameResult,
				dataTypeNum, 0, charOctetLength,
				SchemaDefinitions.AdjustPrecision(dataTypeNum, charOctetLength),
				rs.GetInt("numeric_scale"), colIsComputed, true,
				colIsHidden, StringUtil.ToBoolean(rs.GetString("is_nullable"), false),
                isReadOnly, isKey, isTableIdentity, null, null, sColsProps);						
							        
            return col;
	    }
	    
	    protected internal override String GetProviderName ()
	    {
		    string v = "SQLServerODBC";
		    return v;
	    }
	    
	    protected internal override DialectSupport CreateQueryProcessor (String catalog, String schema, TypedHashtable<String, String> properties)
	    {
	        DialectSupport processor = new OdbcSqlServerTypeMap();
	        return processor;	        
	    }
	    	    	    	    	    	    
        protected internal String QuoteTableName(String identifier)
        {
            String quotedIdentifier = QuoteIdentifierWithEscape(identifier);
            String fullyQualifiedQuotedIdentifier = rebuildOptions.QuoteIdentifierWithDot(quotedIdentifier);
            return fullyQualifiedQuotedIdentifier;
        }
	    
	    /// <summary>
	    /// True only for a non-empty string equal to "System.Data.Odbc:SQLServer", ignoring case;
	    /// anything with extra text fails.
	    /// </summary>
	    public static bool IsSqlServerOdbc(String connectionString)
	    {
	        bool isSqlServerOdbc = !StringUtil.IsNullOrEmpty(connectionString) && StringUtil.EqualsIgnoreCase(connectionString, "System.Data.Odbc:SQLServer");
		    return isSqlServerOdbc;
	    }
	    
	    /// <summary>
	    /// Only a query with both a limit and an offset above zero is rewritten; everything else is
	    /// built as is with the given dialect.
	    /// </summary>
	    private String TokenizeDDLStatement(SqlParser stmt, RebuildOptions options, Dialect d)
		{
            SqlQueryStatement q = stmt.GetSelect();
			SqlBuilder isb = SqlBuilder.CreateBuilder(d);
			isb.SetBuildOptions(options);
			if (q != null && q.GetLimit() > 0 && q.GetOffset() > 0)
			{
				// ROW_NUMBER needs an ORDER BY, so this rewrite cannot run without one.
				if (q.GetOrderBy().Size() <= 0)
				{
					throw new Exception("SQL Server requires OrderBy clause to be set when Limit is used.");
				}
				
				int offset = q.GetOffset();
				int limit = q.GetLimit();
				
				q.SetLimitExpr(new SqlValueExpression(SqlValueType.NUMBER, Convert.ToString(q.GetLimit() + offset)));
				q.SetLimitExpr(new SqlValueExpression(SqlValueType.NUMBER, Convert.ToString(limit)));
				
				StringBuilder buffer = new StringBuilder();
				
				SqlCollection<SqlColumn> cols = q.GetColumns();
				
				// Outer and inner select lists refer to columns only by alias, qualified with
				// RowConstrainedResult or InnerQueryResult, so every column needs an alias the
				// inner query exposes.
				buffer
					.Append("SELECT ")
					.Append(ProcessColumns(cols, "RowConstrainedResult", options))
					.Append(" FROM ")
					.Append("(SELECT ROW_NUMBER() OVER (")
					.Append(BuildOrderByClause(q, options))
					.Append(") AS RowNum, ");												
				
				buffer
					.Append(ProcessColumns(cols, "InnerQueryResult", options))
					.Append(" FROM ");
					
				// The clone drops ORDER BY, limit and offset, since paging is done by the outer
				// RowNum filter and the ordering moves into OVER.
				SqlQueryStatement innerQueryStmt = (SqlQueryStatement)q.Clone();
				innerQueryStmt.SetOrderBy(null);
				innerQueryStmt.SetLimitExpr(null);
				innerQueryStmt.SetOffsetExpr(null);

				buffer.Append("(").Append(isb.Build(innerQueryStmt)).Append(") AS InnerQueryResult");
				// Offset 20 and limit 10 give "RowNum >= 21 AND RowNum < 31", so rows 21 to 30 are
				// returned in RowNum order.
				buffer
					.Append(") AS RowConstrainedResult WHERE RowNum >= ")
					.Append(offset + 1)
					.Append(" AND RowNum < ")
					.Append(limit + offset + 1)
					.Append(" ORDER BY RowNum");
				return buffer.ToString();	
			}
			else 
			{
                String finalQueryStr = isb.Build(stmt.GetStatement());
				return finalQueryStr;
			}
		}
		
		/// <summary>
		/// Doubles each single quote so the value can sit inside a quoted SQL literal: "O'Brien"
		/// becomes "O''Brien"; null or empty input comes back unchanged.
		/// </summary>
		private String SanitizeQuotes(String str)
		{
			if (!StringUtil.IsNullOrEmpty(str)) 
			{
				StringBuilder buffer = new StringBuilder();
				for (int i = 0; i < str.Length; i++) 
				{
					char c = str[i];
					if (c == '\'') 
					{
						buffer.Append(c);
					}
					buffer.Append(c);
				}
				String result = buffer.ToString();
				return result;
			} 
			else 
			{
				return str;
			}
		}
		
		private String QuoteIdentifierWithEscape(String identifier)
		{
			try
			{
				// If encoding throws, a warning is logged and the raw identifier is used instead.
				return queryProcessor.GetDialect().EncodeIdentifier(identifier, "[", "]");
			}
			catch (Exception e)
			{
				LogFormatted(DataAccessBase2.warningLogLevel, "Unable to encode identity '{0}' string. Error: {1}", new string[] { identifier, e.Message });
				return identifier;
			}
		}
		
		private String ProcessColumns(SqlCollection<SqlColumn> cols, String tableAlias, RebuildOptions options)
		{
			StringBuilder output = new StringBuilder();
			
			using (SqlCollectionEnum<SqlColumn> e = cols.GetEnumerator()) 
			{
				while (e.MoveNext()) 
				{
                    SqlColumn col = e.Current;
					if (output.Length > 0) 
					{
						output.Append(", ");
					}
					// Produces a list such as "alias.a, alias.b", with the table alias and each
					// column alias quoted through the options.
					output
						.Append(options.QuoteIdentifier(tableAlias))
						.Append(".")
						.Append(options.QuoteIdentifier(col.GetAlias()));
				}
			}
            return output.ToString();
		}
	    
	    private String BuildOrderByClause(SqlQueryStatement selectStmt, RebuildOptions options)
		{
			String orderByClause = "ORDER BY ";
			for (int i = 0; i < selectStmt.GetOrderBy().Size(); i++)
			{
				// Any order other than SortOrder.Asc is written as DESC.
				bool asc = selectStmt.GetOrderBy().Get(i).GetOrder() == SortOrder.Asc;
				String commaOrWhitespace = ",";
				if (i == 0)
				{
					commaOrWhitespace = "";
				}
                
                String ascOrDesc = (asc ? " ASC " : " DESC ");
                String nextOrderByExpr = options.QuoteIdentifier(selectStmt.GetOrderBy().Get(i).GetResolvedColumnName());                				
				// For items a ascending and b descending the result is "ORDER BY a ASC ,b DESC ",
				// with each resolved column name passed through options.QuoteIdentifier.
				orderByClause = orderByClause + commaOrWhitespace + nextOrderByExpr + ascOrDesc;
			}
			return orderByClause;
		}
	    
	    private int GetSqlTypeNumFromTypeName(String presentType)
	    {
            int SQLDataTypeNum;
		    // Names are compared ignoring case; timestamp maps to the binary code, and any unknown
		    // type falls back to the string code just like the explicit character types.
		    if (StringUtil.EqualsIgnoreCase(presentType, "bit"))
		    {
                SQLDataTypeNum = TypeBoolean;
		    }
		    else if (StringUtil.EqualsIgnoreCase(presentType, "datetimeoffset") || StringUtil.EqualsIgnoreCase(presentType, "datetime2") || StringUtil.EqualsIgnoreCase(presentType, "datetime") || StringUtil.EqualsIgnoreCase(presentType, "smalldatetime"))
		    {
                SQLDataTypeNum = TypeTimestamp;
		    }
		    else if (StringUtil.EqualsIgnoreCase(presentType, "date"))
		    {
                SQLDataTypeNum = TypeDate;
            }
		    else if (StringUtil.EqualsIgnoreCase(presentType, "time"))
		    {
                SQLDataTypeNum = TypeTime;
		    }
		    else if (StringUtil.EqualsIgnoreCase(presentType, "decimal") || StringUtil.EqualsIgnoreCase(presentType, "money") || StringUtil.EqualsIgnoreCase(presentType, "smallmoney") || StringUtil.EqualsIgnoreCase(presentType, "numeric"))
		    {
                SQLDataTypeNum = TypeDecimal;
		    }
		    else if (StringUtil.EqualsIgnoreCase(presentType, "varbinary") || StringUtil.EqualsIgnoreCase(presentType, "binary") || StringUtil.EqualsIgnoreCase(presentType, "hierarchyid") || StringUtil.EqualsIgnoreCase(presentType, "image") || StringUtil.EqualsIgnoreCase(presentType, "geography") || StringUtil.EqualsIgnoreCase(presentType, "timestamp"))
		    {
                SQLDataTypeNum = TypeBinary;
		    }
            else if (StringUtil.EqualsIgnoreCase(presentType, "bigint"))
		    {
                SQLDataTypeNum = TypeBigInt;
		    }
		    else if (StringUtil.EqualsIgnoreCase(presentType, "int"))
		    {
                SQLDataTypeNum = TypeInteger;
		    }
		    else if (StringUtil.EqualsIgnoreCase(presentType, "smallint"))
		    {
                SQLDataTypeNum = TypeSmallInt;
		    }
		    else if (StringUtil.EqualsIgnoreCase(presentType, "tinyint"))
		    {
                SQLDataTypeNum = TypeTinyInt;
		    }
		    else if (StringUtil.EqualsIgnoreCase(presentType, "real"))
		    {
                SQLDataTypeNum = TypeReal;
            }
		    else if (StringUtil.EqualsIgnoreCase(presentType, "float"))
		    {
                SQLDataTypeNum = TypeFloat;
		    }		    
		    else if (StringUtil.EqualsIgnoreCase(presentType, "uniqueidentifier"))
		    {
                SQLDataTypeNum = TypeGuid;
		    }
		    else if (StringUtil.EqualsIgnoreCase(presentType, "char") || StringUtil.EqualsIgnoreCase(presentType, "nchar") || StringUtil.EqualsIgnoreCase(presentType, "varchar") || StringUtil.EqualsIgnoreCase(presentType, "nvarchar") || StringUtil.EqualsIgnoreCase(presentType, "text") || StringUtil.EqualsIgnoreCase(presentType, "ntext"))
		    {
                SQLDataTypeNum = TypeString;
		    }
		    else 
		    {
                SQLDataTypeNum = TypeString;
            }
		    
		    return SQLDataTypeNum;
	    }
	}
}
