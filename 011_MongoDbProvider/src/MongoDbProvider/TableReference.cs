using System;
using EvdeFen;
using EvdeFen.Sql;

namespace MongoDbProvider {
	/// <summary> Split string '.' and wrap as Repository<para>(Kind: File, Scope: Internal)</para></summary>
	/// <remarks> Because a repository can only open a single DataBase. I have to use special dividing method(v.s. PathNode() )</remarks>
	internal sealed class TableReference {
		
		/// <summary>Represents DataBase.<para>(Kind: Class member, Scope: Internal)</para></summary>
		public readonly string DatabaseName;
		
		/// <summary>Represents NameSpace of Collection.<para>(Kind: Class member, Scope: Internal)</para></summary>
		public readonly PathNode NamespacePath;
		
		/// <summary>Represents the path to/level of the collection's node.<para>(Kind: Class method, Scope: Internal)</para></summary>
		private TableReference (string d, PathNode m) {
			DatabaseName = d;
			NamespacePath = m;
		}
		
		/// <summary>Splits a table name into database and collection path.<para>(Kind: Class member, Scope: Internal)</para></summary>
		public static TableReference ParseTableName ( EvdeFen.Sql.SqlTable tbl ) {
			string tbl_name = tbl.GetName() ;
			PathNode repo_and_kata = PathNode.ParseRecord( tbl_name, tbl_name );
			// The first child is the database node; the collection path hangs below it.
			PathNode repo = repo_and_kata.Children.sV(0); // move right 'a' from .a.b
			if ( null == repo.Children || 0 == repo.Children.MW() ){
				return null;
			} else {
				string d = repo.Name;
				return new TableReference ( d, repo );
			}
		}

		/// <summary>Splits a table name into database and collection path unless it names a known table.<para>(Kind: Class member, Scope: Internal)</para></summary>
		public static TableReference ResolveTableName ( EvdeFen.Sql.SqlTable tbl, EvdeFen.Sql.IDataConnection jsqlcon ) {
			String tbl_name = tbl.GetName() ;
			PathNode repo_and_kata = PathNode.ParseRecord( tbl_name, tbl_name );
			PathNode repo = repo_and_kata.Children.sV(0); // move right 'a' from .a.b
			if ( null == repo.Children || 0 == repo.Children.MW() ){
				return null;
			} else {
				String d = repo.Name;

				EvdeFen.Sql.TableInfo[] tables = null;
				try {
					EvdeFen.Sql.TableInfo[] h1, h2, h3;
					TableRegistry bsi = new TableRegistry ();
					if ( jsqlcon is MongoDbConnection2 ) {
						MongoDbConnection2 jsxC = (MongoDbConnection2) jsqlcon;
						EvdeFen.Sql.IDataAccess jsi = jsxC.GetDataAccess();
						while ( !(jsi is MongoDbConnection) && (jsi = jsi.GetNext()) != null );
						if ( jsi != null ) {
							h3 = jsi.GetTables ( null, tbl.GetSchema(), null, new String[] {"TABLE","VIEW"} );
							bsi.B ( h3 );
						}
					} else {
						h1 = jsqlcon.GetTables ( null, tbl.GetSchema(), null );
						h2 = jsqlcon.GetViews ( null, tbl.GetSchema(), null );

						bsi.B ( h1 );
						bsi.B ( h2 );
					}

					tables = bsi.g();
				} catch (Exception e) {
					throw new Exception( StringUtil.Pd(e), e);
				}
				// Only tables carrying an internal type tag count; if a tagged table matches the
				// full name, the name is taken as a plain table and null is returned.
				foreach (EvdeFen.Sql.TableInfo table in tables) {
					if ( null == table.GetExtraInfo ( "____INTERNAL_TYPE" ) ) {
						continue;
					}
					if ( StringUtil.eq ( tbl_name , table.GetTableName() ) ) {
						if ("____RELATIONAL_DATAMODEL_ARRAY".Equals(table.GetExtraInfo ( "____INTERNAL_TYPE" ))) {
							// For a relational array model, breaking here falls through to return
							// a TableReference split from the name.
							break;
						} else if ( "____SOURCE_COLLECTION".Equals(table.GetExtraInfo ( "____INTERNAL_TYPE" ))
								 || "____SOURCE_VIEW".Equals(table.GetExtraInfo ( "____INTERNAL_TYPE" ))) {
							return null;
						}
						return null;
					}
				}
				return new TableReference ( d, repo );
			}

		}
		
		/// <summary>Returns the first name below the database node.<para>(Kind: Class member, Scope: Internal)</para></summary>
		public string GetDatabaseName () {
			String out_str = NamespacePath.Children.sV(0).Name;
			return out_str;
		}
		
		/// <summary>Returns the dotted name of the collection path.<para>(Kind: Class member, Scope: Internal)</para></summary>
		public string GetQualifiedName () {
			PathNode mt = this.NamespacePath;
			TextBuffer wcc = new TextBuffer();
			do {
				// Starts one level below the database node and joins the first child of each
				// level, e.g. a path db.x.y yields "x.y".
				mt = mt.Children.sV(0);
				if ( wcc.n() > 0 ) wcc.lz(".");
				wcc.lz(mt.Name);
			} while ( mt.Children != null && mt.Children.MW() > 0 );
			return wcc.ToString();
		}
	}

}
