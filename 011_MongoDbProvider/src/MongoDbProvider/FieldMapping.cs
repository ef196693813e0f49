using System;
using EvdeFen;
using EvdeFen.Sql;

namespace MongoDbProvider {
	/// <summary>Represents a object which is used to distinguish the SELECT statement column(PROJ_REC) contains the sub document.<para>(Kind: File, Scope: Internal)</para></summary>
	internal sealed class FieldMapping {
		
		/// <summary>Represents documents's nested sub documents.<para>(Kind: Class member, Scope: Internal)</para></summary>
		public readonly PathNode[] JoinedColumns;
		
		/// <summary>Represents documents's first level columns.<para>(Kind: Class member, Scope: Internal)</para></summary>
		public readonly PathNode[] OwnColumns;
		
		/// <summary>Represents HybridTreeInfo.<para>(Kind: Class method, Scope: Internal)</para></summary>
		/// <param name="proj_exprs">columns of nested sub documents.</param>
		/// <param name="index_no">columns of the main document.</param>
		private FieldMapping (PathNode[] proj_exprs, PathNode[] index_no) {
			this.JoinedColumns = proj_exprs;
			this.OwnColumns = index_no;
		}
		
		/// <summary>Represents parserHybridTreeInfo.<para>(Kind: Class member, Scope: Internal)</para></summary>
		public static FieldMapping BuildMapping ( EvdeFen.Sql.SqlStatement stmt ) {
			EvdeFen.Sql.SqlTable tbl_jsqlast = stmt.GetTable();
			ItemList<PathNode> ns_proj_list = new ItemList<PathNode>();
			ItemList<PathNode> ns_main_proj_list = new ItemList<PathNode>();
			FieldMapping.SplitColumns ( stmt.GetColumns() , tbl_jsqlast, ns_proj_list, ns_main_proj_list );
			FieldMapping infob = new FieldMapping ( ns_proj_list.J(), ns_main_proj_list.J() );
			return infob;
		}
		
		/// <summary>Represents preprocess.<para>(Kind: Class member, Scope: Internal)</para></summary>
		private static void SplitColumns ( EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> proj_jsqlast_list, EvdeFen.Sql.SqlTable tbl_jsqlast, ItemList<PathNode> ns_proj_list, ItemList<PathNode> ns_main_proj_list ) {
			for (int i=0; i <proj_jsqlast_list.Size(); i++) {
				EvdeFen.Sql.SqlColumn column_jsqlast = proj_jsqlast_list.Get(i);
				// _index is always resolved against the main document.
				if ( column_jsqlast.Equals("_index") ) {
					PathNode in_ns = PathNode.ParseRecord("_index", "_index");
					// Index keeps the column's position in the projection, so values land in the
					// right slot of the row array.
					in_ns.Index = i;
					ns_main_proj_list.Add(in_ns);
				} else if ( column_jsqlast.Equals("P_id") ) {
					PathNode in_ns = PathNode.ParseRecord( "_id", "_id" );
					in_ns.Index = i;
					ns_proj_list.Add(in_ns);
				} else {
					PathNode in_ns;
					if ( column_jsqlast is EvdeFen.Sql.SqlFormulaColumn ) {
						// Formula columns are addressed by alias, since they have no stored field
						// name.
						in_ns = PathNode.ParseRecord( column_jsqlast.GetAlias(), column_jsqlast.GetAlias() );
					} else {
						in_ns = PathNode.ParseRecord( column_jsqlast.GetColumnName(), column_jsqlast.GetAlias() );
					}
					in_ns.Index = i;
					if ( column_jsqlast.GetTable() != null ) {
						EvdeFen.Sql.SqlTable tbl = column_jsqlast.GetTable();
						// Only columns qualified with the main table's alias come from the main
						// document; other qualifiers refer to nested documents.
						if ( StringUtil.eq ( tbl.GetAlias(), tbl_jsqlast.GetAlias() ) ) {
							ns_main_proj_list.Add(in_ns); // main document
						} else {
							ns_proj_list.Add(in_ns); // internal documents
						}
					} else {
						ns_main_proj_list.Add(in_ns); // main document
					}
				}
			}
		}
	}
}
