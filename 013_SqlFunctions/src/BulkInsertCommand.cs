/*
 * Runs an INSERT through the request handler using a SnowflakeDialect builder. The statement is
 * sent as passthrough text, as a plain or MERGE-rewritten insert with bound parameters, or, when
 * it selects from a temp table, as a bulk load of that table's rows. The bulk load either sends
 * batched JSON bindings or writes CSV files for a stage upload. Build authenticates, then calls
 * RunInsert, which loads tableColumns before any path that resolves column types or keys. Visit
 * handles result rows: schema rows fill resultColumns, and data rows are either kept in
 * pendingResults or summed as affected-row counts, depending on fromTempTable.
 */
using System;
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;
namespace SqlFunctions { 
/// <summary>
/// Acts as the query builder and as the row visitor, so the state gathered in Visit is kept in the
/// same instance that later reads it in InsertWithBindings.
/// </summary>
internal class BulkInsertCommand : SnowflakeRequestHandler , IQueryBuilder, IRowVisitor
{   
    /// <summary>
    /// Maps a lowercased result column label to its position, for example "number of rows inserted"
    /// to 1; it is lazily created and stays null until the first row arrives.
    /// </summary>
    private PropertyMap resultColumns = null;
	
	/// <summary>
	/// Clones of data rows collected while fromTempTable is set, then read by InsertWithBindings to
	/// total the inserted rows.
	/// </summary>
	private ObjectList pendingResults;
	
	/// <summary>
	/// Set only by RunInsert when the insert's source is a temp table; it switches Visit from
	/// summing counts to storing rows.
	/// </summary>
	private bool fromTempTable = false;
	
    /// <summary>
    /// Per-table column metadata keyed by lowercased table name, used by GetParameterTypes and
    /// BuildMergeStatement; it is unset on the passthrough path.
    /// </summary>
    private TypedHashtable<String, ColumnInfoCollection> tableColumns;
	
	/// <summary>
	/// Folder path with a trailing separator, assigned by UploadViaStage and passed on as the
	/// "uploadfolder" parameter.
	/// </summary>
	private String uploadFolder = null;
	
	public void Visit( ResultRow row ) {
        // A row counts as schema only when dZ() is non-null and uT("@isschema") is non-empty; any
        // other row is treated as data.
        var isResultRow = row.dZ() == null || Utilities.IsNullOrEmpty(row.uT("@isschema")) ;
		
        if( !isResultRow ) {
            String columnName = row.uT("ColumnName");
			
            if ( resultColumns == null ) {
				resultColumns = new PropertyMap();
			}
            
            // Duplicate labels are kept at their first position: for the labels "A", "B", "a", the
            // map becomes a→0 and b→1, because each new key takes the count taken just before it
            // is added.
            if ( !resultColumns.ContainsKey( columnName.ToLower() ) ) {
				resultColumns.ReplaceValue( columnName.ToLower(), resultColumns.GetCount() );
			}
		} else {
            // A clone is stored, so later changes to the row's list do not alter the saved
            // results.
            ObjectList values = (ObjectList) row.uM().Clone();
			
			// If no schema row came first, the row's own dZ() map is used for column positions.
			if ( resultColumns == null )
				resultColumns = (PropertyMap) row.dZ();
			
            if( fromTempTable ) {
				if ( pendingResults == null ) {
					pendingResults = new ObjectList();
				}
				
				pendingResults.Add( values );
			} else {
				ObjectList rowValues = (ObjectList) row.uM();
				
				// Totals update, insert and multi-join counts across every data row received,
				// outside the temp-table path.
				SumAffectedRows( new String[]{ "number of rows updated", "number of rows inserted", "number of multi-joined rows updated" }, rowValues, resultColumns );
			}
		}
		
		return;
	}

    public String GetName() {
		String name = null;
		
		return name;
	}
	
	/// <summary>
	/// Initialize must run before Authenticate. A DetailedException whose context is retryable
	/// causes one retry after ClearSession. An exception thrown during that retry leaves the catch
	/// block and is not handled by the later catch clauses, so it propagates as thrown instead of
	/// being wrapped. FilterRule is rethrown as is, and any other exception becomes a
	/// "CoreException" DetailedException.
	/// </summary>
	public void Build( ISchemaEditor editor ) {
		Initialize( editor );
		
		try {
			Authenticate();
			RunInsert();
		}
		catch ( FilterRule rule ) {
			throw rule;
		}
		catch ( DetailedException error ) {
            String errorContext = error.GetContext();
			
            if ( IsRetryableError( errorContext ) ) {
				ClearSession();
				
				Authenticate();
				RunInsert();
			} else {
				throw error;
			}
		}
		catch ( System.Exception ex ) {
			throw new DetailedException( "CoreException", Utilities.GetExceptionMessage( ex ) );
		}
		
		return;
	}
	
	private void RunInsert() {
		try {
            // Passthrough returns before tableColumns is loaded, and ExecutePassthrough does not
            // use it.
            if( QueryPassthrough ) {
				ExecutePassthrough();
                return;
			}

			// Must precede GetParameterTypes and BuildMergeStatement, which read tableColumns.
			tableColumns = Connection.s( Parser.GetStatement() );

			EvdeFen.Sql.SqlInsertStatement insert = Parser.GetInsert();
			
            // Only an INSERT ... SELECT whose source table is a temp table takes the bulk path;
            // all other inserts run as a single statement.
            if ( insert.GetSelect() != null ) {
                String sourceTable = Parser.GetInsert().GetSelect().GetTableName();
				
                if ( EvdeFen.Sql.SqlUtilities.IsTempTable( sourceTable ) ) {
					fromTempTable = true;
					
					InsertFromTempTable( insert );
                } else {
					ExecuteInsert();
				}
            } else {
				ExecuteInsert();
			}
		}
		catch ( DetailedException error ) {
			throw error;
		}
		catch ( System.Exception ex ) {
			throw new DetailedException( "CoreException", Utilities.GetExceptionMessage( ex ) );
		}
		
		return;
	}
	
	private void InsertFromTempTable( EvdeFen.Sql.SqlInsertStatement insert ) {
        String sourceTable = insert.GetSelect().GetTableName();
		// The temp table's rows are read first and supply the data for the parameterized insert
		// that replaces the SELECT.
		ResultRow[] rows = ExecuteStatements(sourceTable);
		
		// The modifier is built from the SELECT, and the SELECT is then removed from the insert,
		// leaving a parameterized INSERT whose parameter names map to the source column names.
		ParameterizeModifier modifier = new ParameterizeModifier( insert.GetSelect() );
		
		EvdeFen.Sql.SqlParser parser = new EvdeFen.Sql.SqlParser( insert );
		parser.GetInsert().SetSelect( null );
		
		modifier.Modify( parser );

		TypedHashtable<String, String> parameterTypes = GetParameterTypes( insert, modifier );
		
        // The parameter count multiplied by the row count is compared with the
        // "_client_binding_threshold" parameter, which defaults to 0. With 3 parameters and 1000
        // rows, 3000 exceeds a threshold of 2000, so the stage path is used. With the default
        // threshold, an empty row set gives 0 > 0, which selects the binding path.
        if ( parameterTypes.GetCount2() * rows.Length > Utilities.ParseIntOrDefault( Parameters.uT( "_client_binding_threshold" ), 0 ) ) {
			UploadViaStage( (EvdeFen.Sql.SqlInsertStatement) parser.GetStatement(), modifier, rows, parameterTypes );
		} else {
			InsertWithBindings( (EvdeFen.Sql.SqlInsertStatement) parser.GetStatement(), modifier, rows, parameterTypes );
		}
		
		return;
	}
	
	/// <summary>
	/// Writes the rows as UTF-8 CSV files into a fresh folder, then runs StageUploadJob with the
	/// SQL text and the folder. The reported count is rows.Length, not a count returned by the
	/// server.
	/// </summary>
	private void UploadViaStage( EvdeFen.Sql.SqlInsertStatement insert, ParameterizeModifier modifier, ResultRow[] rows, TypedHashtable<String, String> parameterTypes ) {
		uploadFolder = CreateUploadFolder();
		
		Utilities.CreateDirectory( uploadFolder );
		
		EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder( new SnowflakeDialect() );
		builder.SetBuildOptions( ProviderConfiguration.RebuildSettings );
		
		String sqlText = builder.Build( insert );
		
		sqlText = Utilities.EscapeJson( sqlText, false );
		
		Parameters.Tn( "sqltext", sqlText );
		
		ItemList<String> columnNames = new ItemList<String>();
		
		EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = insert.GetColumns();
		
		TypedHashtable<String, String> parameterNames = modifier.GetParameterNames();
		TypedHashtable<String, String> columnTypes = new TypedHashtable<String, String>();
		
        // Each insert column's value parameter is mapped to a source column name, and only mapped
        // columns are kept, in insert order, so the CSV field order matches the insert's column
        // order.
        for ( int index = 0 ; index < columns.Size() ; index++ ) {
			String columnName = null;
			
			String parameterName = ((EvdeFen.Sql.SqlGeneralColumn) columns.Get( index )).GetValueParameterName();
			
			if ( parameterNames.ContainsKey( parameterName ) )
				columnName = parameterNames.GetItem( parameterName );

			if ( !Utilities.IsNullOrEmpty( columnName ) ) {
				columnNames.Add( columnName );
				
				columnTypes.SetItem( columnName, parameterTypes.GetItem( parameterName ) );
			}
		}
		
        // Every typed parameter must have a source column; otherwise the CSV would have fewer
        // fields than the insert has parameters.
        if ( columnNames.CountItems() != parameterTypes.GetCount2() ) {
			throw new DetailedException( "CoreException", "Missed the input parameters." );
        }

        // fileSize counts the UTF-8 bytes written to the current file; files are named with the
        // folder, the table name, "_" and a counter that starts at 1.
        Int32 rowIndex = 0, fileNumber = 1, fileSize = 0;
		
		String fileName = this.uploadFolder + insert.GetTableName() + "_" + fileNumber;
		
        OutputStream writer = new OutputStream(fileName);
		
		do {
			// A new file is started when the current one reaches 5242880 * 20 = 104857600 bytes.
			// The check runs before each row, so a file can pass that size by at most one row.
			if ( fileSize >= 5242880 * 20 ) {
				writer.dP();
				
				fileNumber++;
				fileName = this.uploadFolder + insert.GetTableName() + "_" + fileNumber;
				
				writer = new OutputStream(fileName);
				fileSize = 0;
			}

            String line = BuildCsvLine( columnNames, rows[rowIndex], columnTypes );
            Byte[] bytes = Utilities.GetBytesWithEncoding( line, "utf-8" );
			
			writer.dY( bytes );
			
			fileSize += bytes.Length;
			
			rowIndex++;
        } while( rowIndex < rows.Length );
		
		writer.dP();
		
		Parameters.Tn( "uploadfolder", this.uploadFolder );
		
		Context.CallWithOptions( new StageUploadJob(), Parameters, this );
		
		SetResultInfo( rows.Length, insert.GetTableName() );
	}
	
	/// <summary>
	/// Builds one comma-separated line ending in "\n", with fields in columnNames order. Temporal
	/// values that are empty become null, and so become an empty field; date columns are formatted
	/// as yyyy-MM-dd.
	/// </summary>
	private String BuildCsvLine( ItemList<String> columnNames, ResultRow row, TypedHashtable<String, String> columnTypes ) {
		TextBuilder line = new TextBuilder();
		
        for ( Int32 index = 0 ; index < columnNames.CountItems() ; index++ ) {
            String columnName = columnNames.GetItem( index );
			
            String value = row.uT( columnName );
            String columnType = columnTypes.GetItem( columnName );
			
			if ( IsTemporalType( columnType ) ) {
				if ( Utilities.IsNullOrEmpty( value ) )
					value = null;
				else {
					FlexibleDateTime dateTime = FlexibleDateTime.Parse( value );
					
					if ( Utilities.EqualsIgnoreCase( columnType, "date" ) ) value = dateTime.Format( "yyyy-MM-dd" );
                    else if ( Utilities.EqualsIgnoreCase( columnType, "time" ) ) value = dateTime.Format( "" );
                    else value = dateTime.Format( "" );
				}
			}
			
			if ( index > 0 )
				line.uS( "," );
			
            line.uS( EscapeCsv(value) );
        }
		
		line.uS( "\n" );
		
        String result = line.ToString();
		
		return result;
	}

    /// <summary>
    /// Sends the same SQL text once per batch, with the bindings accumulated since the last send. A
    /// batch is flushed once the appended size reaches 20971520, and any remainder is sent at the
    /// end. With zero rows, no query is sent.
    /// </summary>
    private void InsertWithBindings( EvdeFen.Sql.SqlInsertStatement insert, ParameterizeModifier modifier, ResultRow[] rows, TypedHashtable<String, String> parameterTypes ) {
		EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder( new SnowflakeDialect() );
		builder.SetBuildOptions( ProviderConfiguration.RebuildSettings );
		
		String sqlText = builder.Build( insert );
		
		sqlText = Utilities.EscapeJson( sqlText, false );
		
		Parameters.Tn( "sqltext", sqlText );
		
		TypedHashtable<String, TextBuilder> bindings = new TypedHashtable<String, TextBuilder>();
		
		int insertedRows = 0, batchSize = 0;
        Int32 index;

        for( index = 0 ; index < rows.Length ; index++ ) {
            ResultRow row = rows[index];

            batchSize += AppendRowBindings( row, modifier.GetParameterNames(), parameterTypes, bindings );
			
			if ( batchSize >= 20971520 ) {
                String binding = BuildBindingJson( parameterTypes, bindings );

                Parameters.Tn( "binding", binding );

                Context.CallWithOptions( new AsyncQueryCommand(), Parameters, this );

                // Clearing the bindings lets the next batch start with new value arrays while
                // reusing the same "sqltext" parameter.
                bindings.Clear();
                batchSize = 0;
            }
        }

        if ( batchSize > 0 ) {
            String binding = BuildBindingJson( parameterTypes, bindings );
			
			Parameters.Tn( "binding", binding );

            Context.CallWithOptions( new AsyncQueryCommand(), Parameters, this );
		}

        // The inserted count is summed from the stored results at the "number of rows inserted"
        // position. Rows that are too short, or that hold null there, are skipped, and unparsable
        // values count as 0.
        for ( index = 0; pendingResults != null && index < pendingResults.GetCount(); index++ ) {
			ObjectList result = (ObjectList) pendingResults.GetItem( index );
			
            Int32 insertedIndex = (int) resultColumns.GetValue( "number of rows inserted" );
			
            if ( insertedIndex < result.GetCount() && result.GetItem( insertedIndex ) != null )
                insertedRows += Utilities.ParseIntOrDefault( result.GetItem( insertedIndex ).ToString(), 0 );
        }

        SetResultInfo( insertedRows, insert.GetTableName() );
	}
	
	private void ExecuteInsert() {
		Boolean isMerge = false;
		
		EvdeFen.Sql.SqlStatement statement = Parser.GetInsert();
		
        // With the "mergeinsert" option, the insert becomes a MERGE if key columns are found.
        // Otherwise BuildMergeStatement returns null and the plain insert is used.
        if ( Connection.Xb( "mergeinsert", false ) ) {
            if ( statement is EvdeFen.Sql.SqlInsertStatement ) {
                statement = BuildMergeStatement( (EvdeFen.Sql.SqlInsertStatement) statement );
				
                if ( statement == null )
					statement = Parser.GetInsert();
                else
					isMerge = true;
            }
		}

		EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder( new SnowflakeDialect() );
		builder.SetBuildOptions( ProviderConfiguration.RebuildSettings );
		
        String sqlText = builder.Build(statement);
		sqlText = Utilities.EscapeJson( sqlText, false );
		
		Parameters.Tn( "sqltext", sqlText );
		
        // A MERGE carries its values as evaluated constants, so only the plain insert needs its
        // parameters bound against tableColumns.
        if ( !isMerge ) {
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlValueExpression> parameterList = Parser.GetStatement().GetParameterList();
			
            if ( parameterList != null && parameterList.Size() > 0 ) {
				BindParameters( Parameters, parameterList, tableColumns );
			}
		}
		
		Context.CallWithOptions( new AsyncQueryCommand(), Parameters, this );
	}
	
	private void ExecutePassthrough() {
		EvdeFen.Sql.SqlStatement statement = Parser.GetStatement();
		
        // Anything other than an insert is sent as the original text through EscapeString. An
        // insert is rebuilt with the dialect and gets its parameter types added.
        if ( statement == null || !( statement is EvdeFen.Sql.SqlInsertStatement )) {
			Parameters.Tn( "sqltext", SnowflakeRequestHandler.EscapeString( Parser.GetOriginal() ) );
		}
		else {
			EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder( new SnowflakeDialect() );
			builder.SetBuildOptions( ProviderConfiguration.RebuildSettings );
			
			String sqlText = builder.Build( Parser.GetStatement() );
			sqlText = Utilities.EscapeJson( sqlText, false );
			
			Parameters.Tn( "sqltext", sqlText );
			
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlValueExpression> parameterList = statement.GetParameterList();
			
			AddParameterTypes( Parameters, parameterList );
		}
		
		Context.CallWithOptions( new AsyncQueryCommand(), Parameters, this );
	}
	
	/// <summary>
	/// Uses a separate parser over the insert with its SELECT removed. Each column whose value is a
	/// SqlValueExpression with a parameter name known to the modifier is typed through
	/// ResolveColumnType. The result is keyed by parameter name.
	/// </summary>
	private TypedHashtable<String, String> GetParameterTypes( EvdeFen.Sql.SqlInsertStatement insert, ParameterizeModifier modifier ) {
        TypedHashtable<String, String> parameterTypes = new TypedHashtable<String, String>();
		
        EvdeFen.Sql.SqlParser parser = new EvdeFen.Sql.SqlParser( insert );
        parser.GetInsert().SetSelect(null);
		
        modifier.Modify( parser );
		
        TypedHashtable<String, String> parameterNames = modifier.GetParameterNames();
		
        EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = parser.GetStatement().GetColumns();
		
        for ( Int32 index = 0 ; index < columns.Size() ; index++ ) {
            EvdeFen.Sql.SqlExpression valueExpr = columns.Get( index ).GetValueExpr();
			
            if ( valueExpr != null && valueExpr is EvdeFen.Sql.SqlValueExpression ) {
				String parameterName = ((EvdeFen.Sql.SqlValueExpression) valueExpr).GetParameterName();
				
                if ( parameterNames.ContainsKey(parameterName) ) {
                    String columnType = ResolveColumnType( columns.Get(index), parser.GetStatement(), tableColumns );
					
                    parameterTypes.SetItem( parameterName, columnType );
				}
			}
        }
		
        return parameterTypes;
	}
	
	/// <summary>
	/// For each typed parameter, a comma-terminated entry for this row is appended to that
	/// parameter's TextBuilder: either null or the quoted JSON-escaped value, so abc becomes
	/// "abc",. The method returns the total growth in B() across all parameters, which the caller
	/// uses as the batch size.
	/// </summary>
	private Int32 AppendRowBindings( ResultRow row, TypedHashtable<String, String> parameterNames, TypedHashtable<String, String> parameterTypes, TypedHashtable<String, TextBuilder> bindings ) {
		Int32 appended = 0;
		
        IObjectHolder keys = parameterTypes.GetKeyList();
		
        while( keys.IsDirty() ) {
            String parameterName = (String) keys.GetObject();
			
			String columnType = parameterTypes.GetItem( parameterName );
			
			if ( !parameterNames.ContainsKey( parameterName ) ) {
				continue;
			}
			
            String columnName = parameterNames.GetItem( parameterName );
			
			String value;
			
			// Temporal values are parsed and reformatted with FormatTemporal for the column type,
			// and empty values become null.
			if ( IsTemporalType( columnType ) ) {
                String rawValue = row.uT( columnName );

				if ( Utilities.IsNullOrEmpty( rawValue ) ) {
					value = null;
				}
				else {
					FlexibleDateTime dateTime = FlexibleDateTime.Parse( rawValue );

					value = FormatTemporal( dateTime, columnType );
				}
			}
			else {
                value = row.uT( columnName );
			}
			
            TextBuilder values;
			if ( bindings.ContainsKey( parameterName ) ) {
				values = bindings.GetItem( parameterName );
			}
			else {
				values = new TextBuilder();
				
				bindings.SetItem( parameterName, values );
			}
			
            Int32 lengthBefore = values.B();
			
			if ( value == null )
				values.uS( "null," );
			else
				values.uS( "\"" ).uS( Utilities.EscapeJson( value, false ) ).uS( "\"" ).uS( "," );
			
			appended += values.B() - lengthBefore;
		}
		
		return appended;
	}
	
	private String BuildBindingJson( TypedHashtable<String, String> parameterTypes, TypedHashtable<String, TextBuilder> bindings ) {
		TextBuilder json = new TextBuilder();
		
        Int32 count = parameterTypes.GetCount2();
		
		json.uS( "{" );
		
        for ( Int32 index = 0 ; index < count ; index++ ) {
            String parameterName = "@" + (index + 1);
			
            String parameterType = parameterTypes.GetItem(parameterName);
            TextBuilder values = bindings.GetItem(parameterName);
			
            values.U(values.B() - 1);
			
			json.uS( "\"" ).uS( index + 1 ).uS( "\"" ).uS( ":" ).uS( "{\"type\":" ).uS( "\"" ).uS( parameterType ).uS( "\"" ).uS( "," ).uS( "\"value\"" ).uS( ":[" ).uS( values.ToString() ).uS( "]}" );
			
            if ( index + 1 < count ) {
				json.uS( "," );
            }
		}
		
		json.uS( "}" );

        String result = json.ToString();
		
        return result;
	}

    /// <summary>
    /// Null becomes an empty field and an empty string becomes "", so the two stay distinct. A
    /// value containing a quote, newline, comma or backslash is quoted with its quotes doubled, so
    /// a"b becomes "a""b".
    /// </summary>
    private static String EscapeCsv( String value )
    {
        if( value == null ) 
            return "";
        else if ( value.Length == 0 )
            return "\"\"";
        else if ( value.IndexOf('"') >= 0 ||
                           value.IndexOf('\n') >= 0 ||
                           value.IndexOf(',') >= 0 ||
                           value.IndexOf('\\') >= 0 )
            return '"' + value.Replace("\"", "\"\"") + '"';
        else
            return value;
    }
	
	/// <summary>
	/// A temp file is created and then deleted so that its unique path can serve as the folder
	/// name, with a separator appended if it is missing; for example, binding_123 becomes
	/// binding_123 followed by the separator.
	/// </summary>
	private String CreateUploadFolder() {
		FileHandle tempFile = FileHandle.CreateTemp( "binding_", "" );
		
		tempFile.Delete();
		
        String path = tempFile.GetDisplayPath();
        if( !path.EndsWith( FileHandle.GetDirectorySeparator() ) )
			return path + FileHandle.GetDirectorySeparator();
		
		return path;
	}
	
	/// <summary>
	/// Only SqlGeneralColumn columns whose table, or the insert's table when the column has none,
	/// appears in tableColumns are used. Key columns go to the match condition, non-key columns go
	/// to the update set, and every used column goes to the insert set. Value parameters are
	/// replaced by their evaluated constants. With no key columns, the method returns null.
	/// </summary>
	private EvdeFen.Sql.SqlStatement BuildMergeStatement( EvdeFen.Sql.SqlInsertStatement insert ) {
        EvdeFen.Sql.SqlTable table = insert.GetTable();
		
        EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = insert.GetColumns();
		
		EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> updateColumns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
		EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> keyColumns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
		EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> insertColumns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
		
        for ( Int32 index = 0 ; index < columns.Size() ; index++ ) {
            EvdeFen.Sql.SqlColumn column = columns.Get( index );
			
            EvdeFen.Sql.SqlTable columnTable = column.GetTable();
            if ( columnTable == null ) {
				columnTable = table;
			}
			
            if ( !( column is EvdeFen.Sql.SqlGeneralColumn ) ) {
                continue;
            }

            String tableName = columnTable.GetName().ToLower();

            if ( !tableColumns.ContainsKey( tableName ) )
                continue;
			
			ColumnInfoCollection columnInfos = tableColumns.GetItem( tableName );
			
            EvdeFen.Sql.SqlValueExpression value = null;
            if ( column.IsValueParameter() ) {
				value = new EvdeFen.Sql.SqlValueExpression( column.GetValueExpr().Evaluate() );
			}
			
			if ( columnInfos.IsKeyByName( column.GetColumnName() ) )
				keyColumns.Add( column );
			else {
				if ( value != null )
					updateColumns.Add( new EvdeFen.Sql.SqlGeneralColumn( column.GetTable(), column.GetColumnName(), value ) );
				else
					updateColumns.Add( column );
			}
			
			if ( value != null )
				insertColumns.Add( new EvdeFen.Sql.SqlGeneralColumn( column.GetTable(), column.GetColumnName(), value ) );
			else
				insertColumns.Add( column );
        }
		
		if ( keyColumns.Size() == 0 )
			return null;
		
        EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> sourceColumns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
        for ( Int32 index = 0 ; index < keyColumns.Size() ; index++ ) {
            EvdeFen.Sql.SqlColumn column = keyColumns.Get( index );
			
			sourceColumns.Add( new EvdeFen.Sql.SqlConstantColumn( column.GetColumnName(), new EvdeFen.Sql.SqlValueExpression( column.GetValueExpr().Evaluate() ) ) );
		}
		
		// The source is a SELECT of the key values as constants, aliased "Source", matched against
		// a copy of the target table aliased "Target".
		EvdeFen.Sql.SqlSelectStatement sourceSelect = new EvdeFen.Sql.SqlSelectStatement( sourceColumns);
		EvdeFen.Sql.SqlTable source = new EvdeFen.Sql.SqlTable( sourceSelect, "Source" );
		
		EvdeFen.Sql.SqlTable target = new EvdeFen.Sql.SqlTable( table.GetCatalog(), table.GetSchema(), table.GetName(), "Target", table.GetJoin(), table.GetNestedJoin(), table.GetQuery(), table.GetTableValueFunction(), table.GetCrossApply() );
		
        Int32 keyIndex = 1;
		// Keys id and region give Target.id = Source.id AND Target.region = Source.region; each
		// further key is chained on with And.
		EvdeFen.Sql.SqlConditionNode condition = new EvdeFen.Sql.SqlCriteria( new EvdeFen.Sql.SqlGeneralColumn( target, ((EvdeFen.Sql.SqlGeneralColumn)keyColumns.Get(0)).GetColumnName() ), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlGeneralColumn( source, ((EvdeFen.Sql.SqlGeneralColumn)keyColumns.Get(0)).GetColumnName() ) );
		
        for ( ; keyIndex < keyColumns.Size() ; keyIndex++ ) {
			condition = new EvdeFen.Sql.SqlCondition( condition, EvdeFen.Sql.SqlLogicalOperator.And, new EvdeFen.Sql.SqlCriteria( new EvdeFen.Sql.SqlGeneralColumn( target, ((EvdeFen.Sql.SqlGeneralColumn)keyColumns.Get(keyIndex)).GetColumnName() ), EvdeFen.Sql.ComparisonType.EQUAL, new EvdeFen.Sql.SqlGeneralColumn( source, ((EvdeFen.Sql.SqlGeneralColumn)keyColumns.Get(keyIndex)).GetColumnName() ) ) );
		}
		
		EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlMergeOpSpec> operations = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlMergeOpSpec>();
		// The operations are added with the insert first, then the update.
		operations.Add( new EvdeFen.Sql.SqlMergeInsertSpec( insertColumns ) );
		operations.Add( new EvdeFen.Sql.SqlMergeUpdateSpec( updateColumns ) );
		
		EvdeFen.Sql.SqlMergeStatement merge = new EvdeFen.Sql.SqlMergeStatement();
		merge.SetTable( target );
		merge.SetSourceTable( source );
		merge.SetConditionNode( condition );
		merge.SetMergeOpSpec( operations );

        return merge;
	}
}
}
