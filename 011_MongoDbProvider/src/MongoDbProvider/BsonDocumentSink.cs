using System;
using System.Data.Common;

using EvdeFen;
using EvdeFen.Sql;

namespace MongoDbProvider {
	/// <summary>Parses reply documents and turns the elements of the nested path into rows.<para>(Kind: Class, Scope: Internal)</para></summary>
	internal sealed class BsonDocumentSink : ResponseParser, IParameterBinder {
		
		/// <summary>Represents fieldValueOfMain.<para>(Kind: Class member, Scope: Internal)</para></summary>
		private readonly object[] rowValues;
		
		/// <summary>Represents the document parser.<para>(Kind: Class member, Scope: Internal)</para></summary>
		private readonly DocumentBuilder documentParser;
		
		/// <summary>Represents NameSpace.<para>(Kind: Class member, Scope: Internal)</para></summary>
		private readonly PathNode documentPath;
		
		/// <summary>Represents the columns of the main document.<para>(Kind: Class member, Scope: Internal)</para></summary>
		private PathNode[] ownColumns;
		
		/// <summary>Represents the columns of the nested documents.<para>(Kind: Class member, Scope: Internal)</para></summary>
		private PathNode[] joinedColumns;
		
		/// <summary>Constructor.<para>(Kind: Class method, Scope: Internal)</para></summary>
		public BsonDocumentSink (MongoConnectionSettings jcon, IRowBatch cur_id, PathNode key_repo, PathNode[] proj_exprs, PathNode[] index_no) : base(jcon, cur_id) {
			documentPath = key_repo;
			documentParser = new DocumentBuilder(this);
			joinedColumns = proj_exprs;
			ownColumns = index_no;
			// One slot for each projected column; Index values from FieldMapping address this
			// array.
			rowValues = new object[joinedColumns.Length + ownColumns.Length];
		}

		/// <summary>Feeds a received portion of the reply to the parser<para>(Kind: Class member, Scope: Public)</para></summary>
		/// <exception cref="EvdeFen.Sql.SqlException">If network IO causes ERROR</exception>
		public override void Write(byte[] b, int off, int len) {
			documentParser.FeedBytes(b, off, len);
		}

		/// <summary>Not used.<para>(Kind: Class member, Scope: Public)</para></summary>
		public void SetStringValue ( string k ) {
		}

		/// <summary>Check trigger time and update field of main documents then trigger the virtual method(callback) for owner<para>(Kind: Class member, Scope: Public)</para></summary>
		public void CloseContainer ( string n ) {
			// Only the end of a top-level document (null name) emits rows; closes of nested
			// containers are ignored.
			if (null != n) {
				return;
			}
			int prs_no = documentParser.GetChildren().MW();
			// The document just finished is the last child the parser has built so far.
			ElementNode last = documentParser.GetChildren().sV(prs_no-1);
			ElementNode main = ParameterBinder.FindNodeByPath(last, documentPath);
			// When the nested path is missing no rows are produced and the document stays with the
			// parser.
			if (null == main) return;
			for (int i = 0; i < rowValues.Length; i++) {
				rowValues [ i ] = null;
			}
			// Append the projected column of main document
			for ( int k = 0; k < ownColumns.Length; k++ ) {
				ParameterBinder.BindParameter ( rowValues, last, ownColumns[k], connection.StrictMode, connection.SerializeDateTimeAsUnixTs );
			}
			for ( int i = 0; i < main.GetChildCount(); i++ ) {
				// values are copied to avoid of updating to all rows
				object[] Sc = new object[ rowValues.Length ];
				Clock.j ( rowValues, 0, Sc, 0, Sc.Length );
				ElementNode inner_doc = main.GetChild(i); // primitive value or document
				ElementNode p = new ElementNode();
				p.Type = 16;
				p.Name = "_index";
				// _index is 1-based: the first array element gets 1.
				p.Value = (i+1);
				inner_doc.AddChild ( p ); // additional fields in 'INNER' data sets
				// A scalar element is given a child carrying its own value under the array's name,
				// so projections of that name resolve on it.
				if ( inner_doc.Type != 3 && inner_doc.Type != 4 ) {
					ElementNode new_doc = new ElementNode();
					new_doc.Type = inner_doc.Type;
					new_doc.Name = inner_doc.Parent.Name;
					new_doc.Value = inner_doc.Value;
					inner_doc.AddChild(new_doc); // 'Virtual' duplicated column
				}
				for ( int k = 0; k < joinedColumns.Length; k++ ) {
					ParameterBinder.BindParameter( Sc, inner_doc, joinedColumns[k], connection.StrictMode, connection.SerializeDateTimeAsUnixTs );
				}
				results.AddRow ( Sc );
			}
			// The finished document is detached and cleared so parsed documents do not pile up
			// while a long cursor is streamed.
			last.ClearChildren(); // it is a document from cursor, so cleanup is beneficial
			documentParser.GetChildren().Remove(last);
		}

		/// <summary>Not used.<para>(Kind: Class member, Scope: Public)</para></summary>
		public void WriteTypedValue(int t, string v) {
		}

		/// <summary>Not used.<para>(Kind: Class member, Scope: Public)</para></summary>
		public void BeginElement(string n, int l) {
		}

		/// <summary>Not used.<para>(Kind: Class member, Scope: Public)</para></summary>
		public void SetInt64Value(long n) {
		}

		/// <summary>Not used.<para>(Kind: Class member, Scope: Public)</para></summary>
		public void SetInt32Value(int n) {
		}

		/// <summary>Not used.<para>(Kind: Class member, Scope: Public)</para></summary>
		public void SetDecimalValue(System.Nullable<decimal> d) {
		}

		/// <summary>Not used.<para>(Kind: Class member, Scope: Public)</para></summary>
		public void SetDoubleValue(System.Nullable<double> d) {
		}

		/// <summary>Not used.<para>(Kind: Class member, Scope: Public)</para></summary>
		public void SetBooleanValue(bool b) {
		}
	}
}
