/*
 * Joins with commas the names of the columns an UPDATE statement sets, leaving out any column
 * assigned NULL or a parameter whose value is null. Other statement types add no names.
 */
using System;

namespace SqlFunctions
{
    class UpdateColumnListBuilder
    {
        public string BuildUpdateColumnList( EvdeFen.Sql.SqlStatement statement ) {
			TextBuilder sQLCommandSB = new TextBuilder( 200 );

			if( statement is EvdeFen.Sql.SqlUpdateStatement ) {
				EvdeFen.Sql.SqlUpdateStatement updateCommand = (EvdeFen.Sql.SqlUpdateStatement) (Object) statement;

				using( EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.SqlColumn> columnsIter = updateCommand.GetColumns().GetEnumerator() ) {
					while( columnsIter.MoveNext() ) {
						EvdeFen.Sql.SqlColumn sqlColumn = columnsIter.Current;

						bool skipColumn = false;

						// A column is skipped when its value is NULL, or when it is a parameter
						// with no expression or a null parameter value.
						if( sqlColumn.IsValueNull() ) {
							skipColumn = true;
						} else if( sqlColumn.IsValueParameter() ) {
							EvdeFen.Sql.SqlValueExpression sqlVal = (EvdeFen.Sql.SqlValueExpression) (Object) sqlColumn.GetValueExpr();

							if( sqlVal == null || null == sqlVal.GetParameterValue() ) {
								skipColumn = true;
							}
						}

						if( !skipColumn ) {
							if( 0 < sQLCommandSB.B() ) {
								sQLCommandSB.uS( "," );
							}

							sQLCommandSB.uS( sqlColumn.GetColumnName() );
						}
					}
				}
			}

			return sQLCommandSB.ToString();
		}
    }
}
