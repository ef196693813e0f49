/*
 * Walks the tables a statement references and reports each visited table to a joiner before the
 * inherited visit logic runs.
 */
namespace SqlFunctions {
	using EvdeFen.Sql;

	internal sealed class TableVisitor : SqlModifier {
	
		/// <summary>
		/// 走査したテーブルを受け取るオブジェクトを取得します。
		/// </summary>
		private ITableJoiner joiner;
	
		public TableVisitor(ITableJoiner tableJoiner) {
			joiner = tableJoiner;
		}
	
		/// <summary>
		/// 指定したステートメントのテーブルを走査します。
		/// </summary>
		/// <param name="statement">ステートメント</param>
		public void Walk(SqlStatement statement) {
			// Sets the inherited clause marker to TABLE before visiting; selects visit their table
			// collection, and other statements visit only their single table when one exists.
			_clause = CLAUSE_TYPE.TABLE;
			if (statement is SqlSelectStatement) {
				SqlSelectStatement select = (SqlSelectStatement)statement;
				Visit(select.GetTables());
			} else {
				if (statement.GetTable() != null) {
					Visit(statement.GetTable());
				}
			}
		}
	
		/// <summary>
		/// テーブルを訪問し、受け取るオブジェクトに通知します。
		/// </summary>
		/// <param name="table">テーブル</param>
		/// <returns>解析されたオブジェクト</returns>
		protected override SqlTable Visit(SqlTable table) {
			joiner.Verify(null, table);
			return base.Visit(table);
		}
	}
}
