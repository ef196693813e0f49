/*
 * Carries a parsed query and its columns, fixed at construction, plus writable row and
 * transformed-result fields left null by the constructor.
 */
using System;

namespace EvdeFen.Sql
{
	public sealed class TransformEventArgs : EventArgs {
		public readonly	SqlParser			Query;
		public readonly ColumnInfo[]		Columns;
		public TransformRow					Row;
		public ColumnInfo[]					TransformedColumns;
		public TransformRow[]				TransformedRows;

		public TransformEventArgs(SqlParser query, ColumnInfo[] columns) {
			Query = query;
			Columns = columns;
		}
	}
}
