/*
 * Queues SQL insert, update, delete and upsert statements with their parameter sets, runs them as
 * one batch and records per statement how many rows each changed and which error it raised. Before
 * a statement is queued, its insert or update column values can be rewritten: depending on bit
 * flags, null and empty-string values are swapped for each other or their columns are dropped.
 * After execution, the batch writes one status row per statement to the connection's cache, with
 * key values taken from the connection's state tracker. The rest of the file holds metadata
 * collections for schemas, stored procedures and procedure parameters, which sort by catalog,
 * schema and name, plus a reader that forwards every call to whichever of several result sets is
 * current.
 */
using System;
using System.Data;



namespace MongoDbProvider {
    /// <summary>
    /// Builds a flat list of alternating names and values from a row, skipping names that are
    /// empty, names for which StringUtil.ef(excluded, name) is true, and names whose value is
    /// empty.
    /// </summary>
    internal sealed class NameListBuilder {
        /// <summary>
        /// Buffer reused across calls: it is created once and cleared on each later call, which is
        /// why Collect hands back a copy rather than this list.
        /// </summary>
        private System.Collections.Generic.List<string> names;
        private string[] excluded;

        public NameListBuilder( string[] excluded ) {
            this.excluded = excluded;
        }

        /// <summary>
        /// Returns [name0, value0, name1, value1, ...], or null when no name qualifies. For
        /// example, with names a, b and c, where c is excluded and b's value is empty, the result
        /// is [a, valueOfA].
        /// </summary>
        public System.Collections.Generic.List<string> Collect( ResultRow row ) {
            if ( null == names ) {
                // AddPair casts this buffer back to ItemList<string>, so the buffer must keep
                // being created as that type.
                names = ( System.Collections.Generic.List<string> ) new ItemList<string>( 30 );
            } else {
                names.Clear();
            }

            // Names come from one of two sources: the keys of the table returned by lb(), each
            // cast to string, or the array returned by AN().
            if ( row.Az() ) {
                var table = row.lb();
                foreach ( var key in table.Keys ) {
                    AddPair( ( ItemList<string> ) names, row, ( string ) key, excluded );
                }
            } else {
                var keys = row.AN();
                for ( int index = 0; index < keys.Length; index++ ) {
                    AddPair( ( ItemList<string> ) names, row, keys[index], excluded );
                }
            }

            // Copying through ToArray means the next Collect call, which clears the buffer, cannot
            // change a list already returned.
            return names.Count > 0 ? new System.Collections.Generic.List<string>( names.ToArray() ) : null;
        }

        /// <summary>
        /// Writes the name and its value into adjacent slots so the pairing stays positional; a
        /// name that fails any check adds nothing, so the list length is always even.
        /// </summary>
        private static void AddPair( ItemList<string> list, ResultRow row, string name, string[] excluded ) {
            if ( !StringUtil.IsEmpty( name ) && !StringUtil.ef( excluded, name ) ) {
                var value = row.Me( name, 0 );
                if ( !StringUtil.IsEmpty( value ) ) {
                    list.Add( name );
                    list.Add( value );
                }
            }
        }



    }

    /// <summary>
    /// Creates a ResultRow2 over a new, empty envelope and calls H(true) on it before returning it
    /// as a ResultRow.
    /// </summary>
    internal class DataSourceFactory {
        public static ResultRow CreateSource() {
            ResultEnvelope envelope = new ResultEnvelope();

            ResultRow2 source = new ResultRow2( envelope );
            source.H( true );

            return source;
        }


    }

    /// <summary>
    /// Schema metadata collection that sorts by catalog and then by schema, and is keyed by schema
    /// name alone.
    /// </summary>
    internal class SchemaInfoCollection : ArrayBackedCollection<EvdeFen.Sql.SchemaInfo> {
        public SchemaInfoCollection()
            : base( new EvdeFen.Sql.SchemaInfo[0] ) {
        }

        /// <summary>
        /// If either side is null the two compare as equal (0) instead of throwing.
        /// </summary>
        public override int CompareSchemas( EvdeFen.Sql.SchemaInfo left, EvdeFen.Sql.SchemaInfo right ) {
            if ( left != null && right != null ) {
                var leftCatalog = left.GetCatalogName();
                var rightCatalog = right.GetCatalogName();

                // The catalog difference decides the order first; the schema names are compared
                // only when the catalogs tie.
                var result = this.Y( leftCatalog, rightCatalog );
                if ( 0 != result ) {
                    return result;
                }

                var leftSchema = left.GetSchemaName();
                var rightSchema = right.GetSchemaName();
                return this.Y( leftSchema, rightSchema );
            } else {
                return 0;
            }
        }

        /// <summary>
        /// Because the key is the schema name alone, two schemas with the same name in different
        /// catalogs share a key.
        /// </summary>
        protected internal override string GetKey( EvdeFen.Sql.SchemaInfo info ) {
            var key = info.GetSchemaName();
            return key;
        }

        /// <summary>
        /// Only the "CatalogName" field is answered; any other field name gets an empty string.
        /// </summary>
        protected internal override string GetFieldValue( EvdeFen.Sql.SchemaInfo info, string field ) {
            if ( StringUtil.eq( "CatalogName", field ) ) {
                return info.GetCatalogName();
            } else {
                return "";
            }
        }
    }

    /// <summary>
    /// Holds no members; the private constructor stops instances from being created.
    /// </summary>
    internal class StaticHelpers {
        private StaticHelpers() {
        }
    }

    /// <summary>
    /// Batch command that rewrites and queues statements through AddBatch, runs them all in
    /// ExecuteBatch, and reports each statement's outcome through the GetBatch* methods. ClearBatch
    /// starts a new batch.
    /// </summary>
    internal class SqlBatch : EvdeFen.Sql.IBatchOperationMgr, IBatchCommand {
        /// <summary>
        /// Shared by every executor as its context, and also used to read column metadata, reach
        /// the status cache and read tracked state after execution.
        /// </summary>
        private MongoDbConnection2 connection;
        
        /// <summary>
        /// Kept parallel with parameterSets: AddBatch appends to both and ClearBatch empties both,
        /// so index i pairs a statement with its parameters.
        /// </summary>
        private ItemList<EvdeFen.Sql.SqlParser> parsers;
        private ItemList<EvdeFen.Sql.QueryParameterCollection> parameterSets;
        
        /// <summary>
        /// Both arrays are sized to the batch and refilled by ExecuteBatch; until the first run
        /// they are null, and the getters then return 0 or null.
        /// </summary>
        private int[] affectedRows;
        private ResolverException[] errors;


        /// <summary>
        /// Bit flags read by AdjustValue: 1 turns null into "", 2 turns "" into null, 4 drops
        /// null-valued columns and 8 drops empty-string columns; 0 turns rewriting off.
        /// </summary>
        private int insertMode;
        private int updateMode;


        /// <summary>
        /// Key columns of the first queued statement's table, read lazily and dropped by
        /// ClearBatch.
        /// </summary>
        private TableMetadata keyColumns;



        public SqlBatch( MongoDbConnection2 connection ) {
            this.connection = connection;

            insertMode = 0;
            updateMode = 0;


            parsers = new ItemList<EvdeFen.Sql.SqlParser>();
            parameterSets = new ItemList<EvdeFen.Sql.QueryParameterCollection>();
        }

        /// <summary>
        /// Kind 1 sets the insert flags and kind 2 the update flags; any other kind is ignored.
        /// </summary>
        public void SetMode( int kind, int value ) {
            if ( 1 == kind ) {
                this.insertMode = value;
            } else if ( 2 == kind ) {
                updateMode = value;
            }
        }

        public void AddBatch( EvdeFen.Sql.SqlParser parser ) {
            this.AddBatch( parser, null );
        }

        /// <summary>
        /// The update form is checked before the insert form, so a parser that offers both is
        /// rewritten with the update flags. With both modes at 0, the parser is queued unchanged.
        /// </summary>
        public void AddBatch( EvdeFen.Sql.SqlParser parser, EvdeFen.Sql.QueryParameterCollection parameters ) {
            EvdeFen.Sql.SqlStatement statement = null;

            if ( updateMode > 0 && null != parser.GetUpdate() ) {
                statement = parser.GetUpdate();
            } else if ( this.insertMode > 0 && null != parser.GetInsert() ) {
                statement = parser.GetInsert();
            }

            if ( null != statement ) {
                EvdeFen.Sql.SqlStatement copy = null;
                int removed = 0;
                EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = statement.GetColumns();

                // removed counts the columns dropped so far, so index - removed gives an original
                // column's position in the copy.
                for ( int index = 0; index < columns.Size(); index++ ) {
                    object value;
                    EvdeFen.Sql.QueryParameter parameter = null;
                    EvdeFen.Sql.SqlColumn column = columns.Get( index );
                    // A parameter column takes its value from the matching bound parameter; if no
                    // parameter is found, the column is left as it is.
                    if ( column.IsValueParameter() ) {
                        parameter = DataTypeMapper.B( parameters, ( EvdeFen.Sql.SqlValueExpression ) column.GetValueExpr() );
                        if ( null != parameter ) {
                            value = parameter.GetOriginalValue();
                        } else {
                            continue;
                        }
                    } else {
                        // Columns whose value expression is already a SqlGeneralColumn are never
                        // rewritten.
                        if ( column.GetValueExpr() is EvdeFen.Sql.SqlGeneralColumn ) {
                            continue;
                        }
                        var evaluated = column.GetValueExpr().Evaluate();
                        if ( null != evaluated ) {
                            // A SQL NULL literal is mapped to C# null so that AdjustValue's null
                            // rules apply to it.
                            if ( EvdeFen.Sql.SqlValueType.NULL == evaluated.GetValueType() ) {
                                value = null;
                            } else {
                                value = evaluated.GetOriginalValue();
                            }
                        } else {
                            continue;
                        }
                    }

                    // Inserts use the insert flags and updates the update flags.
                    var adjusted = this.AdjustValue( value, statement is EvdeFen.Sql.SqlInsertStatement ? insertMode : updateMode );
                    // This is a reference comparison: AdjustValue returns the same object when
                    // nothing changes, so any other object means the column must be rewritten.
                    if ( adjusted != value ) {
                        // The statement is cloned only on the first change, so a statement that
                        // needs no change keeps its original parser.
                        if ( null == copy ) {
                            copy = CloneStatement( statement );
                        }

                        // Dropping a column removes both its parameter and its column entry from
                        // the copy. For example, with columns [a, b, c], if a is dropped and c is
                        // later rewritten, c is set at position 2 - 1 = 1.
                        if ( adjusted == RemoveMarker ) {
                            copy.GetParameterList().Remove( ( EvdeFen.Sql.SqlValueExpression ) column.GetValueExpr() );
                            copy.GetColumns().Remove( column );
                            removed++;
                        } else if ( column.IsValueParameter() ) {
                            parameter.SetValue( adjusted );
                        } else {
                            EvdeFen.Sql.SqlValue sqlValue;
                            // A rewritten literal becomes the shared NULL value or the shared
                            // empty-string value.
                            if ( null == adjusted ) {
                                sqlValue = EvdeFen.Sql.SqlValue.GetNullValueInstance();
                            } else if ( "".Equals( adjusted ) ) {
                                sqlValue = EvdeFen.Sql.SqlValue.GetEmptyStringInstance();
                            } else {
                                continue;
                            }

                            // The replacement keeps the column name and alias but holds a constant
                            // value expression, so the check at the top of the loop skips it.
                            copy.GetColumns().Set( index - removed, new EvdeFen.Sql.SqlGeneralColumn( column.GetColumnName(), column.GetAlias(), new EvdeFen.Sql.SqlValueExpression( sqlValue ) ) );
                        }
                    }
                }

                if ( null != copy ) {
                    // The new parser keeps the original SQL text and statement type but carries
                    // the rewritten statement.
                    parser = new EvdeFen.Sql.SqlParser( parser.GetOriginal(), copy, parser.GetStatementType() );
                }
            }

            // Every call queues an entry, whether or not anything was rewritten, including null
            // parameters from the one-argument overload.
            this.parsers.Add( parser );
            this.parameterSets.Add( parameters );
        }

        /// <summary>
        /// Dropping the cached key columns makes the next batch read them again for its own table.
        /// affectedRows and errors are not reset, so the getters keep reporting the last run.
        /// </summary>
        public void ClearBatch() {
            parsers.Clear();
            parameterSets.Clear();

            this.keyColumns = null;
        }

        /// <summary>
        /// Runs each queued statement in order and catches ResolverException per statement so the
        /// rest still run. It then writes one status row per statement to the connection's cache
        /// and returns the affected-row counts.
        /// </summary>
        public int[] ExecuteBatch() {
            var count = parsers.MW();
            affectedRows = new int[count];
            errors = new ResolverException[count];

            // There is one executor per statement kind, created on first use and reused for later
            // statements of the same kind in this batch.
            QueryExecutor2 insertExecutor = null;
            QueryExecutor2 updateExecutor = null;
            QueryExecutor2 deleteExecutor = null;
            QueryExecutor2 upsertExecutor = null;

            for ( int index = 0; index < count; index++ ) {
                var parser = parsers.sV( index );
                var parameters = parameterSets.sV( index );

                QueryExecutor2 executor;
                // Kinds are tested in the order insert, update, delete, upsert. A statement of
                // none of these kinds runs nothing and keeps 0 affected rows and no error.
                if ( null != parser.GetInsert() ) {
                    if ( null == insertExecutor ) {
                        insertExecutor = new InsertableTable();
                        insertExecutor.SetVariant( 1 );
                        insertExecutor.SetContext( this.connection );
                    }

                    executor = insertExecutor;
                } else if ( null != parser.GetUpdate() ) {
                    if ( null == updateExecutor ) {
                        updateExecutor = new SqlStatementBase();
                        updateExecutor.SetContext( this.connection );
                    }

                    executor = updateExecutor;
                } else if ( null != parser.GetDelete() ) {
                    if ( null == deleteExecutor ) {
                        deleteExecutor = new DeleteCommand2();
                        deleteExecutor.SetContext( this.connection );
                    }

                    executor = deleteExecutor;
                } else if ( null != parser.GetUpsert() ) {
                    if ( null == upsertExecutor ) {
                        upsertExecutor = new UpsertCommand();
                        upsertExecutor.SetContext( this.connection );
                    }

                    executor = upsertExecutor;
                } else {
                    executor = null;
                }

                EvdeFen.Sql.IResultSet result = null;
                if ( null != executor ) {
                    // The shared executor is set up again for every statement, with the variant,
                    // then the parser, then the table, before Execute runs.
                    executor.SetVariant( 1 );
                    executor.SetParser( parser );
                    executor.AssignTable();

                    // Only ResolverException is recorded; any other exception leaves ExecuteBatch
                    // and the statements after it do not run. Failures while closing the result
                    // are swallowed so they cannot hide the statement's own outcome.
                    try {
                        result = executor.Execute( parameters );
                        affectedRows[index] = result.GetRowsAffected();
                    } catch ( ResolverException ex ) {
                        affectedRows[index] = 0;
                        errors[index] = ex;
                    } finally {
                        if ( null != result ) {
                            try {
                                result.Close();
                            } catch ( System.Exception ) {
                            }
                        }
                    }
                }
            }

            // Key columns come from the first statement's table only, even when later statements
            // target other tables.
            var keys = this.GetKeyColumns();
            var cache = this.connection.R();
            // The result of cache.x(CacheInfoReader.e) decides the call; when it is false, q
            // receives the key columns' J() result, or null when there are no key columns.
            if ( cache.x( CacheInfoReader.e ) ) {
                cache.n( CacheInfoReader.e );
            } else {
                cache.q( null == keys ? null : keys.J() );
            }

            // Each status row starts with "true" when rows were affected and "false" otherwise. A
            // failure with a recorded error adds two more items from the exception, so a failed
            // statement gives ["false", F(), Pd(error)], while 0 rows without an error gives just
            // ["false"].
            for ( int index = 0; index < affectedRows.Length; index++ ) {
                var row = new RowValues();

                if ( affectedRows[index] > 0 ) {
                    row.Add( "true" );
                } else {
                    row.Add( "false" );

                    if ( null != errors[index] ) {
                        row.Add( errors[index].F() );
                        row.Add( StringUtil.Pd( errors[index] ) );
                    }
                }

                // When key columns exist, the row is padded with nulls to the width from
                // cache.m(null) and then gets one value per key column from the first tracked
                // entry. For example, with width 3 and row ["true"], it becomes ["true", null,
                // null, key1, ...].
                if ( null != keys && keys.R() > 0 ) {
                    var width = cache.m( null ).Length;
                    while ( row.v() < width ) {
                        row.Add( null );
                    }

                    var tracked = this.connection.GetStateTracker().g();
                    if ( null != tracked && tracked.MW() > 0 ) {
                        var first = tracked.sV( 0 );
                        for ( int keyIndex = 0; keyIndex < keys.R(); keyIndex++ ) {
                            row.Add( first.lC( keys.D( keyIndex ) ) );
                        }
                    }
                }

                cache.D( CacheInfoReader.e, row );
            }

            // This is the same array the field holds, so changes a caller makes to it show up in
            // GetBatchAffectedRows.
            return affectedRows;
        }

        /// <summary>
        /// Only the upper bound is checked; a negative index raises IndexOutOfRangeException from
        /// the array access.
        /// </summary>
        public int GetBatchAffectedRows( int index ) {
            if ( null != this.affectedRows && index < this.affectedRows.Length ) {
                return affectedRows[index];
            } else {
                return 0;
            }
        }

        public System.Exception GetBatchError( int index ) {
            if ( null != this.errors && index < this.errors.Length ) {
                return errors[index];
            } else {
                return null;
            }
        }

        /// <summary>
        /// Counts queued statements, not executed ones.
        /// </summary>
        public int GetBatchCount() {
            if ( null != this.parsers ) {
                return this.parsers.MW();
            } else {
                return 0;
            }
        }

        /// <summary>
        /// Makes a shallow copy of an insert or update: new column and parameter lists hold the
        /// same column and parameter objects, and the table and criteria are shared. Removing
        /// entries from the copy therefore leaves the original lists untouched. Any other statement
        /// type is returned as the same object.
        /// </summary>
        private static EvdeFen.Sql.SqlStatement CloneStatement( EvdeFen.Sql.SqlStatement statement ) {
            if ( statement is EvdeFen.Sql.SqlInsertStatement ) {
                var copy = new EvdeFen.Sql.SqlInsertStatement( statement.GetDialectProcessor() );

                var size = statement.GetColumns().Size();
                var columns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
                for ( int index = 0; index < size; index++ ) {
                    columns.Add( statement.GetColumns().Get( index ) );
                }

                var parameterList = copy.GetParameterList();
                size = statement.GetParameterList().Size();
                for ( int index = 0; index < size; index++ ) {
                    parameterList.Add( statement.GetParameterList().Get( index ) );
                }

                copy.SetColumns( columns );
                copy.SetTable( statement.GetTable() );
                copy.SetCriteria( statement.GetCriteria() );

                return copy;
            } else if ( statement is EvdeFen.Sql.SqlUpdateStatement ) {
                var copy = new EvdeFen.Sql.SqlUpdateStatement( statement.GetDialectProcessor() );

                var size = statement.GetColumns().Size();
                var columns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
                for ( int index = 0; index < size; index++ ) {
                    columns.Add( statement.GetColumns().Get( index ) );
                }

                var parameterList = copy.GetParameterList();
                size = statement.GetParameterList().Size();
                for ( int index = 0; index < size; index++ ) {
                    parameterList.Add( statement.GetParameterList().Get( index ) );
                }

                copy.SetColumns( columns );
                copy.SetTable( statement.GetTable() );
                copy.SetCriteria( statement.GetCriteria() );

                return copy;
            } else {
                return statement;
            }
        }



        /// <summary>
        /// Reads the column metadata of the first queued statement's table once and keeps the
        /// columns marked as keys. It returns null while nothing is queued and nothing is cached.
        /// </summary>
        private TableMetadata GetKeyColumns() {
            if ( null == keyColumns && parsers.MW() > 0 ) {
                var parser = parsers.sV( 0 );
                var table = parser.GetStatement().GetTable();
                var keys = new TableMetadata();
                var columns = connection.ReadColumns( table.GetCatalog(), table.GetSchema(), table.GetName() );
                for ( int index = 0; index < columns.R(); index++ ) {
                    var column = columns.x( index );
                    if ( column.GetIsKey() ) {
                        keys.q( column );
                    }
                }

                this.keyColumns = keys;
            }

            return this.keyColumns;
        }

        /// <summary>
        /// Only null and "" are ever changed; every other value comes back unchanged. The drop
        /// flags win over the swap flags: with mode 5 (4|1), null gives RemoveMarker; with mode 1,
        /// null gives ""; with mode 2, "" gives null.
        /// </summary>
        private object AdjustValue( object value, int mode ) {
            if ( mode > 0 ) {
                if ( null == value ) {
                    if ( ( mode & 4 ) > 0 ) {
                        return RemoveMarker;
                    } else if ( ( mode & 1 ) > 0 ) {
                        value = "";
                    }
                } else if ( "".Equals( value ) ) {
                    if ( ( mode & 8 ) > 0 ) {
                        return RemoveMarker;
                    } else if ( ( mode & 2 ) > 0 ) {
                        value = null;
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// A sentinel object that AddBatch compares by reference, so it can never be mistaken for a
        /// real column value.
        /// </summary>
        private static object RemoveMarker = new object();
    }

    /// <summary>
    /// Stored procedure metadata collection that sorts by catalog, schema and then procedure name,
    /// is keyed by procedure name, and reports lookup failures as ResolverException.
    /// </summary>
    public class StoredProcedureCollection : ArrayBackedCollection<EvdeFen.Sql.SpInfo> {
        public StoredProcedureCollection( EvdeFen.Sql.SpInfo[] items )
            : base( items ) {
        }

        public StoredProcedureCollection()
            : base( new EvdeFen.Sql.SpInfo[0] ) {
        }

        public string GetCatalogNameAt( int index ) {
            return (( EvdeFen.Sql.SpInfo ) S( index )).GetCatalogName();
        }

        public string GetSchemaNameAt( int index ) {
            return (( EvdeFen.Sql.SpInfo ) S( index )).GetSchemaName();
        }

        public string GetProcedureNameAt( int index ) {
            return (( EvdeFen.Sql.SpInfo ) S( index )).GetProcedureName();
        }

        public EvdeFen.Sql.SpInfo[] GetAllItems() {
            return (( EvdeFen.Sql.SpInfo[] ) ban.J());
        }

        public override string GetExtraInfoByIndex( int index, string name ) {
            return (( EvdeFen.Sql.SpInfo ) S( index )).GetExtraInfo( name );
        }

        public override string GetExtraInfoByName( string procedureName, string name ) {
            return (( EvdeFen.Sql.SpInfo ) c( procedureName )).GetExtraInfo( name );
        }

        /// <summary>
        /// The name argument is not used; every extra-info name of the procedure is returned.
        /// </summary>
        public override string[] ListExtraInfoNamesByIndex( int index, string name ) {
            return (( EvdeFen.Sql.SpInfo ) S( index )).ListExtraInfoNames();
        }

        public override string[] ListExtraInfoNamesByName( string procedureName ) {
            return (( EvdeFen.Sql.SpInfo ) c( procedureName )).ListExtraInfoNames();
        }

        /// <summary>
        /// Unknown field names fall back to the procedure name, not to an empty string.
        /// </summary>
        protected internal override string GetFieldValue( EvdeFen.Sql.SpInfo info, string field ) {
            if ( StringUtil.eq( "CatalogName", field ) ) {
                return info.GetCatalogName();
            } else if ( StringUtil.eq( "SchemaName", field ) ) {
                return info.GetSchemaName();
            } else if ( StringUtil.eq( "ProcedureName", field ) ) {
                return info.GetProcedureName();
            } else if ( StringUtil.eq( "ProcedureType", field ) ) {
                return info.GetProcedureType();
            } else {
                return info.GetProcedureName();
            }
        }

        /// <summary>
        /// A three-level comparison where each later name breaks ties left by the one before; if
        /// either side is null, the two compare as equal.
        /// </summary>
        public override int CompareProcedures( EvdeFen.Sql.SpInfo left, EvdeFen.Sql.SpInfo right ) {
            if ( left != null && right != null ) {
                var leftCatalog = left.GetCatalogName();
                var rightCatalog = right.GetCatalogName();

                var result = this.Y( leftCatalog, rightCatalog );
                if ( 0 != result ) {
                    return result;
                }

                var leftSchema = left.GetSchemaName();
                var rightSchema = right.GetSchemaName();
                result = this.Y( leftSchema, rightSchema );
                if ( 0 != result ) {
                    return result;
                }

                var leftName = left.GetProcedureName();
                var rightName = right.GetProcedureName();
                return this.Y( leftName, rightName );
            } else {
                return 0;
            }
        }

        /// <summary>
        /// Procedures with the same name in different schemas share a key.
        /// </summary>
        protected internal override string GetKey( EvdeFen.Sql.SpInfo info ) {
            return info.GetProcedureName();
        }

        protected internal override void ThrowInvalidIndex( int index ) {
            throw new ResolverException( "SqlException", MessageFormatter.v( "Invalid procedure index [{0}].", index ) );
        }

        protected internal override void ThrowInvalidName( string name ) {
            throw new ResolverException( "SqlException", MessageFormatter.v( "Invalid procedure name '{0}'", name ) );
        }

        /// <summary>
        /// Kind 1001 keeps only procedures that are not hidden; every other kind uses the base
        /// rule.
        /// </summary>
        protected internal override bool ShouldInclude( EvdeFen.Sql.SpInfo info, int kind, string catalog, string schema ) {
            if ( 1001 == kind ) {
                return info.GetIsHidden() == false;
            } else {
                return base.ShouldInclude( info, kind, catalog, schema );
            }
        }
    }

    /// <summary>
    /// Result set that forwards calls to the current entry of a list of result sets, wrapping most
    /// failures as ResolverException tagged "MultipleResultSet".
    /// </summary>
    internal class MultipleResultSetReader : EvdeFen.Sql.IResultSet, EvdeFen.Sql.IMultipleResultSet {
        private int currentIndex;
        private EvdeFen.Sql.IResultSet current;
        private ItemList<EvdeFen.Sql.IResultSet> results;

        /// <summary>
        /// Returns false when there is no list or the index is negative. Otherwise it calls g on
        /// the list with the current index and null, then advances. Past the end it returns false
        /// and leaves current pointing at the previous result set.
        /// </summary>
        public bool NextResult() {
            if ( null == results || currentIndex < 0 ) {
                return false;
            } else {
                results.g( currentIndex, null );
                currentIndex++;

                if ( currentIndex >= results.MW() ) {
                    return false;
                } else {
                    this.current = results.sV( currentIndex );
                    return true;
                }
            }
        }

        public bool IsSPResult() {
            if ( null != this.current && this.current is EvdeFen.Sql.ISPResultSet ) {
                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// With no current result set this returns false; any exception from the current one is
        /// rethrown wrapped, keeping the original as the inner exception.
        /// </summary>
        public bool Previous() {
            try {
                if ( null != this.current ) {
                    return this.current.Previous();
                }
            } catch ( System.Exception ex ) {
                throw new ResolverException( "MultipleResultSet", ExceptionFormatter.k( ex ), ex );
            }

            return false;
        }

        public bool Next() {
            try {
                if ( null != this.current ) {
                    return this.current.Next();
                }
            } catch ( System.Exception ex ) {
                throw new ResolverException( "MultipleResultSet", ExceptionFormatter.k( ex ), ex );
            }

            return false;
        }

        public bool Absolute( int row ) {
            try {
                if ( null != this.current ) {
                    return this.current.Absolute( row );
                }
            } catch ( System.Exception ex ) {
                throw new ResolverException( "MultipleResultSet", ExceptionFormatter.k( ex ), ex );
            }

            return false;
        }

        public void Close() {
            try {
                if ( null != this.current ) {
                    this.current.Close();
                }
            } catch ( System.Exception ex ) {
                throw new ResolverException( "MultipleResultSet", ExceptionFormatter.k( ex ), ex );
            }
        }

        public EvdeFen.Sql.ColumnInfo[] GetMetadata() {
            try {
                if ( null != this.current ) {
                    return this.current.GetMetadata();
                }
            } catch ( System.Exception ex ) {
                throw new ResolverException( "MultipleResultSet", ExceptionFormatter.k( ex ), ex );
            }

            return null;
        }

        /// <summary>
        /// There is no null check here, so with no current result set the NullReferenceException is
        /// caught and rethrown as a ResolverException.
        /// </summary>
        public object GetValue( int column ) {
            try {
                return this.current.GetValue( column );
            } catch ( System.Exception ex ) {
                throw new ResolverException( "MultipleResultSet", ExceptionFormatter.k( ex ), ex );
            }
        }

        public object GetValue( int column, int mode ) {
            try {
                return this.current.GetValue( column, mode );
            } catch ( System.Exception ex ) {
                throw new ResolverException( "MultipleResultSet", ExceptionFormatter.k( ex ), ex );
            }
        }

        public int GetColumnCount() {
            if ( null != this.current ) {
                return this.current.GetColumnCount();
            } else {
                return 0;
            }
        }

        /// <summary>
        /// Reports -1 when there is no current result set, so callers can tell "none" apart from 0
        /// affected rows.
        /// </summary>
        public int GetRowsAffected() {
            if ( null != this.current ) {
                return this.current.GetRowsAffected();
            } else {
                return -1;
            }
        }

        /// <summary>
        /// Unlike the other members, this neither checks current nor wraps exceptions.
        /// </summary>
        public void AddNextPageWatcher( EvdeFen.Sql.INextPageWatcher watcher ) {
            this.current.AddNextPageWatcher( watcher );
        }
    }

    /// <summary>
    /// Procedure parameter metadata collection with typed accessors by index, keyed by parameter
    /// name, with lookup that can be narrowed to one procedure.
    /// </summary>
    public class ProcedureParameterCollection : ArrayBackedCollection<EvdeFen.Sql.SpParameterInfo> {
        public ProcedureParameterCollection()
            : base( new EvdeFen.Sql.SpParameterInfo[0] ) {
        }

        public ProcedureParameterCollection( EvdeFen.Sql.SpParameterInfo[] items )
            : base( items ) {
        }

        public string GetIdAt( int index ) {
            return ((EvdeFen.Sql.SpParameterInfo ) base.S( index )).GetId();
        }

        public string GetCatalogNameAt( int index ) {
            return ((EvdeFen.Sql.SpParameterInfo ) base.S( index )).GetCatalogName();
        }

        public string GetSchemaNameAt( int index ) {
            return ((EvdeFen.Sql.SpParameterInfo ) base.S( index )).GetSchemaName();
        }

        public string GetProcedureNameAt( int index ) {
            return ((EvdeFen.Sql.SpParameterInfo ) base.S( index )).GetProcedureName();
        }

        public string GetParameterNameAt( int index ) {
            return ((EvdeFen.Sql.SpParameterInfo ) base.S( index )).GetParameterName();
        }

        public int GetDataTypeAt( int index ) {
            return ((EvdeFen.Sql.SpParameterInfo ) base.S( index )).GetDataType();
        }

        public string GetDataTypeNameAt( int index ) {
            return ((EvdeFen.Sql.SpParameterInfo ) base.S( index )).GetDataTypeName();
        }

        public int GetColumnSizeAt( int index ) {
            return ((EvdeFen.Sql.SpParameterInfo ) base.S( index )).GetColumnSize();
        }

        public int GetParamTypeAt( int index ) {
            return ((EvdeFen.Sql.SpParameterInfo ) base.S( index )).GetParamType();
        }

        public int GetOrdinalAt( int index ) {
            return ((EvdeFen.Sql.SpParameterInfo ) base.S( index )).GetOrdinal();
        }

        public override string GetExtraInfoByIndex( int index, string name ) {
            return (( EvdeFen.Sql.SpParameterInfo ) base.S( index )).GetExtraInfo( name );
        }

        public override string GetExtraInfoByName( string parameterName, string name ) {
            return (( EvdeFen.Sql.SpParameterInfo ) this.c( parameterName )).GetExtraInfo( name );
        }

        public override string[] ListExtraInfoNamesByIndex( int index, string name ) {
            return (( EvdeFen.Sql.SpParameterInfo ) base.S( index )).ListExtraInfoNames();
        }

        public override string[] ListExtraInfoNamesByName( string parameterName ) {
            return (( EvdeFen.Sql.SpParameterInfo ) this.c( parameterName )).ListExtraInfoNames();
        }

        /// <summary>
        /// Orders by parameter name alone, using culture-sensitive string.CompareTo; if either side
        /// is null, the two compare as equal.
        /// </summary>
        public override int CompareParameters( EvdeFen.Sql.SpParameterInfo left, EvdeFen.Sql.SpParameterInfo right ) {
            if ( null != left && null != right ) {
                var leftName = left.GetParameterName();
                var rightName = right.GetParameterName();
                return leftName.CompareTo( rightName );
            } else {
                return 0;
            }
        }

        protected internal override string GetFieldValue( EvdeFen.Sql.SpParameterInfo info, string field ) {
            if ( StringUtil.eq( "CatalogName", field ) ) {
                return info.GetCatalogName();
            } else if ( StringUtil.eq( "SchemaName", field ) ) {
                return info.GetSchemaName();
            } else if ( StringUtil.eq( "ProcedureName", field ) ) {
                return info.GetProcedureName();
            } else if ( StringUtil.eq( "ColumnName", field ) ) {
                return info.GetParameterName();
            } else if ( StringUtil.eq( "Direction", field ) ) {
                // Direction is returned as the decimal text of GetParamType().
                return info.GetParamType() + "";
            } else {
                return info.GetProcedureName();
            }
        }

        public int FindIndexByName( string parameterName ) {
            return this.FindIndex( null, parameterName );
        }

        /// <summary>
        /// Returns the first index whose parameter name matches through NameEquality.c. A non-empty
        /// procedureName first limits the search to that procedure. A null parameterName, no match,
        /// or any exception during the scan gives -1.
        /// </summary>
        public int FindIndex( string procedureName, string parameterName ) {
            try {
                for ( int index = 0; index < R(); index++ ) {
                    var info = ( EvdeFen.Sql.SpParameterInfo ) base.S( index );

                    if ( !StringUtil.IsEmpty( procedureName ) ) {
                        if ( !( NameEquality.c( procedureName, info.GetProcedureName() ) ) ) {
                            continue;
                        }
                    }

                    if ( null != parameterName ) {
                        if ( NameEquality.c( parameterName, info.GetParameterName() ) ) {
                            return index;
                        }
                    }
                }
            } catch ( System.Exception ) {
                // donothing
            }

            return -1;
        }

        public EvdeFen.Sql.SpParameterInfo[] GetAllItems() {
            return (( EvdeFen.Sql.SpParameterInfo[] ) ban.J());
        }

        protected internal override string GetKey( EvdeFen.Sql.SpParameterInfo info ) {
            return info.GetParameterName();
        }

        /// <summary>
        /// When the collection has items, the message names the procedure of the first item.
        /// </summary>
        protected internal override void ThrowInvalidIndex( int index ) {
            if ( R() > 0 ) {
                throw new ResolverException( "SqlException", MessageFormatter.v( "Invalid parameter index [{0}] for procedure '{1}'.", index, GetProcedureNameAt( 0 ) ) );
            } else {
                throw new ResolverException( "SqlException", MessageFormatter.v( "Invalid parameter index [{0}].", index ) );
            }
        }

        protected internal override void ThrowInvalidName( string name ) {
            if ( R() > 0 ) {
                throw new ResolverException( "SqlException", MessageFormatter.v( "Invalid parameter name '{0}' for procedure '{1}'", name, GetProcedureNameAt( 0 ) ) );
            } else {
                throw new ResolverException( "SqlException", MessageFormatter.v( "Invalid parameter name '{0}'.", name ) );
            }
        }
    }
}
