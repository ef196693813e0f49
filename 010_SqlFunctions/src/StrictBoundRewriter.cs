/*
 * Rewrites bound comparisons on columns of data type 5: a criteria comparing such a column with a
 * literal by <= or > is rebuilt as < or >= against a new literal. That literal is taken from only
 * the year, month and day of the value after AddDays(1), and every node then gets the base
 * traversal.
 */
using System;
using System.Data.Common;
using EvdeFen.Sql;

namespace SqlFunctions {
	internal sealed class StrictBoundRewriter : SqlModifier {
		private IDataSession session;
		/// <summary>
		/// Filled on first use from the session's statement sources and reused for every later
		/// criteria this rewriter visits.
		/// </summary>
		private TypedHashtable<string, ColumnInfoCollection> tables;

		public StrictBoundRewriter(IDataSession session) {
			this.session = session;
			tables = null;
		}
		
		protected override SqlConditionNode Visit(SqlConditionNode criteria) {
			if (criteria is SqlCriteria) {
				SqlCriteria c = (SqlCriteria)criteria;

				SqlExpression parameterLeft = c.GetLeft();
				SqlExpression parameterRight = c.GetRight();
				
				if (parameterLeft is SqlGeneralColumn && parameterRight is SqlValueExpression) {
					SqlColumn field = (SqlColumn) parameterLeft;
				
					if (tables == null) {
						tables = session.GetStatementSources(this._statement);
					}
					
					// An unqualified column passes a null alias, leaving resolution to the
					// statement; the table name is lowercased for the lookup.
					SqlTable fieldTable = _statement.GetResolvedTable(field.GetTable() != null ? field.GetTable().GetAlias() : null);
					ColumnInfoCollection table = tables.GetItem(fieldTable.GetName().ToLower());
					
					// The ordinal check comes first, so the column lookup runs only for a name the
					// table reports.
					if (table != null && table.FindOrdinal(field.GetColumnName(), field.GetAlias()) != -1) {
						// table exists and the field exists
						
						ColumnInfo column = table.RemoveItem(field.GetColumnName());
						if (column.GetDataType() == 5) {
							SqlValueExpression valueParameter = (SqlValueExpression) parameterRight;
							ComparisonType operatorr = c.GetOperator();
							
							if (operatorr == ComparisonType.SMALLER_EQUAL || operatorr == ComparisonType.BIGGER) {
								SqlValueExpression newValue = null;
								
								int dataType = valueParameter.GetParameterDataType();
								if (dataType == 16) { //varchar
									string timeString = valueParameter.GetParameterValueAsString();
						
									FlexibleDateTime aw = FlexibleDateTime.ParseInvariant(timeString, false);
									aw.AddDays(1);
									FlexibleDateTime ax = new FlexibleDateTime(aw.GetYear(), aw.GetMonth(), aw.GetDay());
									
									// The string case yields a STRING literal from ax's text,
									// while the date case below keeps the parameter's name and
									// data type.
									newValue = new SqlValueExpression(SqlValueType.STRING, ax.ToString());
								} else if (dataType == 5 || dataType == 6) { // date and datetime
									FlexibleDateTime ay = (FlexibleDateTime) valueParameter.GetParameterValue();
									ay.AddDays(1);
									FlexibleDateTime ax = new FlexibleDateTime(ay.GetYear(), ay.GetMonth(), ay.GetDay());
				
									newValue = new SqlValueExpression(valueParameter.GetParameterName(), new SqlValue(valueParameter.GetParameterDataType(), ax, SqlValue.DEFAULTDATETIMEFORMATS));
								}
					
								// Parameter types other than those handled leave newValue null and
								// the criteria unchanged.
								if (newValue != null) {
									if (operatorr == ComparisonType.BIGGER) {
										criteria = new SqlCriteria((SqlColumn) parameterLeft, ComparisonType.BIGGER_EQUAL, newValue);
									} else if (operatorr == ComparisonType.SMALLER_EQUAL) {
										criteria = new SqlCriteria(parameterLeft, ComparisonType.SMALLER, newValue);
									}
								}
							}
						}
					}
				}
			}
		
			SqlConditionNode node = base.Visit(criteria);
			return node;
		}
	}
}
