/*
 * Works out the columns of a collection, or of a path nested inside it, by scanning its documents
 * instead of reading a fixed schema. Both entry points split the table name into a database name
 * and a namespace path, pick a document source, and pass it to ScanDocuments, which records one
 * field entry for each field it meets below that path. GetColumnsForTable builds column info for
 * every scanned field, while GetColumnsByValue builds it only for the statement's projection. Both
 * also add a virtual _index column, which has no counterpart in the stored documents.
 */
using System;
using System.Data.Common;
using System.IO;

using EvdeFen;
using EvdeFen.Sql;

namespace MongoDbProvider {
	/// <summary>Column metadata provider that infers the columns of a collection from its documents.<para>(Kind: File, Scope: Internal)</para></summary>
	internal sealed class MongoColumnInfoProvider : MetadataProviderBase {
		
		/// <summary>Constructor.<para>(Kind: Class method, Scope: Internal)</para></summary>
		protected internal MongoColumnInfoProvider (ServerConnection client, string database ) : base(client, database) {
		}

		protected internal override EvdeFen.Sql.ColumnInfo[] GetColumnsForTable(string database, string tbl_pttn) {
			EvdeFen.Sql.SqlTable tbl_qlf = new EvdeFen.Sql.SqlTable(tbl_pttn);
			TableReference ts = TableReference.ParseTableName ( tbl_qlf  );
			string tbl_id = ts.DatabaseName;
			PathNode katapat = ts.NamespacePath; // 'a.b.c' but only 'c' is interested to us
			IQueryProvider fetcher;
			// The source is picked in a fixed order: a ResultSink that is already set always wins,
			// then the find-command cursor reader when UseFindApi is on, then ResultSetReader2
			// when RowScanDepth is -1, and QueryExecutor3 otherwise.
			if ( null != ResultSink) {
				fetcher = ResultSink;
			} else if ( del.UseFindApi ) {
				fetcher = new MongoCursorReader (this.Client, database, tbl_id);
			} else if ( del.RowScanDepth == -1 ) {
				fetcher = new ResultSetReader2 (this.Client, database, tbl_id);
			} else {
				fetcher = new QueryExecutor3 (this.Client, database, tbl_id);
			}
			NamedItemList output = this.ScanDocuments (fetcher, katapat, tbl_pttn);
			// The _index entry is created after the scanned fields have been turned into columns,
			// so it is appended as the last column returned.
			ItemList<EvdeFen.Sql.ColumnInfo> cols = MetadataProviderBase.BuildColumnInfoList ( output, DatabaseName, database, Client ) ;
			// Add _index column (virtual column)
			ByteFrequencyModel istf = new ByteFrequencyModel ( MetadataProviderBase.EscapeString ( "_index", del.PeriodsSeparator ), true );
			++istf.Histogram [ 16 ];
			EvdeFen.Sql.ColumnInfo ci_index = MetadataProviderBase.ColumnInfoFactory.CreateFromField( cols.MW(), DatabaseName, database, tbl_pttn, istf, this.Client);
			cols.Add ( ci_index );
			return cols.H( typeof( EvdeFen.Sql.ColumnInfo ) );
		}

		protected internal override EvdeFen.Sql.ColumnInfo[] GetColumnsByValue(string database, object selectstmt) {
			EvdeFen.Sql.SqlStatement stmt = (EvdeFen.Sql.SqlStatement)selectstmt;
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> projections = stmt.GetColumns();
			EvdeFen.Sql.SqlTable tbl_qlf = stmt.GetTable();
			TableReference ts = TableReference.ParseTableName ( tbl_qlf );
			PathNode katapat = ts.NamespacePath;
			string tbl_id = ts.DatabaseName;
			IQueryProvider fetcher;
			// Unlike GetColumnsForTable, this path has no UseFindApi branch, so the cursor reader
			// is never chosen here.
			if ( null != ResultSink) {
				fetcher = ResultSink;
			} else if ( del.RowScanDepth == -1 ) {
				fetcher = new ResultSetReader2 (this.Client, database, tbl_id);
			} else {
				fetcher = new QueryExecutor3 (this.Client, database, tbl_id);
			}
			// The field list is named after the table's own name rather than the raw pattern
			// string used by GetColumnsForTable.
			NamedItemList output = this.ScanDocuments ( fetcher, katapat, tbl_qlf.GetName() );
			// Add _index column (virtual column)
			ByteFrequencyModel istf = new ByteFrequencyModel ( MetadataProviderBase.EscapeString ( "_index", del.PeriodsSeparator ), true );
			++istf.Histogram [ 16 ];
			// Here _index is added to the scanned fields before columns are built, so the
			// projection-based builder can match it like any other field.
			output.Items.Add ( istf );
			ItemList<EvdeFen.Sql.ColumnInfo> cols = MetadataProviderBase.BuildColumnInfos ( DatabaseName, database, projections, tbl_qlf, output, Client );
			return cols.H( typeof( EvdeFen.Sql.ColumnInfo) );
		}


		private NamedItemList ScanDocuments( IQueryProvider fetcher, PathNode path, string table_name ) {
			NamedItemList output = new NamedItemList(table_name);
			bool has_constructed = false;
			while ( true ) {
				bool val = false;
				try {
					// A failure while fetching is only logged; val stays false and the loop ends
					// as if the documents had run out.
					val = fetcher.HasNextDocument(); // retrieve next documents
				} catch ( System.Exception e ) {
					Client.Log (StringUtil.Pd(e), 0);
				}
				if ( !val ) break; // to the last document
				ElementNode doc = fetcher.NextDocument(); // ask next document if exist ELSE null
				// The P_id entry is built once, from the first document read, before the namespace
				// check, so that document counts even if it lacks the path. Its type histogram
				// therefore reflects only that document's _id type.
				if ( !has_constructed ) {
					// Only output the column "_id" even if it does not exist in any document
					ByteFrequencyModel mR = new ByteFrequencyModel ( MetadataProviderBase.EscapeString ( "P_id", del.PeriodsSeparator ), true );
					++mR.Histogram [ doc.FindChild("_id").Type & 255 ];
					if ( del.ColumnSizeDetect ) {
						// When size detection is on, the serialized _id length raises Total, so
						// the column size is at least that length.
						Serializer.eW ( doc.FindChild("_id") );
						String oid = (String) Serializer.IN();
						mR.Total = Math.Max ( mR.Total, oid.Length );
					}
					output.Items.Add ( mR );
					has_constructed = true;
				}
				ElementNode inner = ParameterBinder.FindNodeByPath ( doc, path ); // follow namespace to inner
				// Documents without the nested path add no fields but do not stop the scan.
				if ( null == inner ) continue;
				for ( int i2=0; i2 < inner.GetChildCount(); ++i2 ) {
					ElementNode child = inner.GetChild(i2);
					if ( child.Type == 3 ) { // process for TYPE_OBJ
						for ( int i3=0; i3 < child.GetChildCount(); ++i3 ) {
							// For an object element, each of its fields is collected on its own
							// after passing through ResultTreeHelper.CloneTree, so an array of
							// objects yields one column per inner key.
							CollectField ( output, ResultTreeHelper.CloneTree ( child.GetChild(i3) ), false );
						}
					} else if ( child.Type == 4 ) { // process for TYPE_ARR in TYPE_ARR
						// Note that the INNER TYPE_ARR(with no KEY) is not processed here.
						continue;
					} else {
						// A scalar array element is recorded under its parent's field path, so an
						// array such as [1, 2] feeds one column named after the array, counted
						// once per element.
						String key000 = MetadataProviderBase.BuildFieldPath( child.Parent, this.del.PeriodsSeparator );
						ElementNode pivot = new ElementNode();
						pivot.Name = key000;
						pivot.Type = child.Type;
						pivot.Value = child.Value;
						CollectField ( output, pivot, false );
					}
				}
			}
			return output;
		}
	}
}
