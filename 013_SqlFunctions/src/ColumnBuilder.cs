/*
 * Fluent builder that copies a column expression and can replace its alias or its table. Each With
 * method stores its value in a field and returns the same instance, and Build reads the fields
 * afterwards. Order among the With calls therefore does not matter, and the last value set wins.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class ColumnBuilder
	{
		/// <summary>
		/// The flag is always set to true, but passing null still leaves Build treating the column
		/// as unaliased.
		/// </summary>
		public ColumnBuilder WithAlias(string newAlias)
		{
			alias = newAlias;
			aliasFlag = true;

			ColumnBuilder builder = this;
			return builder;
		}

		public ColumnBuilder WithAliasFlag(string newAlias, bool flag)
		{
			alias = newAlias;
			aliasFlag = flag;

			ColumnBuilder builder = this;
			return builder;
		}

		public ColumnBuilder WithExpression(SqlExpression newExpression)
		{
			expression = newExpression;

			ColumnBuilder builder = this;
			return builder;
		}

		public ColumnBuilder WithTable(SqlTable newTable)
		{
			this.table = newTable;

			ColumnBuilder builder = this;
			return builder;
		}

		public SqlExpression Build()
		{
			SqlExpression built;

			if (expression is SqlFormulaColumn) {

				// A builder alias replaces the formula's own alias. Without one, an aliased
				// formula is copied without its alias, and an unaliased formula is returned as the
				// same instance.
				if (null != alias) {
					built = new SqlFormulaColumn(((SqlFormulaColumn)expression).GetColumnName(), alias, ((SqlFormulaColumn)expression).GetParameters(), aliasFlag, ((SqlFormulaColumn)expression).GetOverClause());
				} else if (!((SqlFormulaColumn)expression).HasAlias()) {
					built = expression;
				} else {
					built = new SqlFormulaColumn(((SqlFormulaColumn)expression).GetColumnName(), ((SqlFormulaColumn)expression).GetParameters(), ((SqlFormulaColumn)expression).GetOverClause());
				}
			} else if (expression is SqlWildcardColumn) {
				built = new SqlWildcardColumn(null != this.table ? this.table : ((SqlWildcardColumn)expression).GetTable());
			} else if (expression is SqlGeneralColumn) {

				if (null != alias) {
					built = new SqlGeneralColumn(null != this.table ? this.table : ((SqlGeneralColumn)expression).GetTable(), ((SqlGeneralColumn)expression).GetColumnName(), alias, null, aliasFlag);
				} else {
					built = new SqlGeneralColumn(null != this.table ? this.table : ((SqlGeneralColumn)expression).GetTable(), ((SqlGeneralColumn)expression).GetColumnName());
				}
			} else {
				// Other expression types pass through unchanged, and so does a null expression.
				built = expression;
			}

			return built;
		}

		private string alias = null;
		private bool aliasFlag = false;
		private SqlExpression expression = null;
		private SqlTable table = null;
	}
}
