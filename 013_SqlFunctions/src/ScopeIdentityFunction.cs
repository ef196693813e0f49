/*
 * Returns the last generated key value for the table recorded in the provider's result state.
 * args[0] must be the FormulaEvaluator; for the first key column whose last results hold a row,
 * the value is read from row 0 under the lower-cased column name, and any exception or missing
 * piece gives null.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {

	internal sealed class ScopeIdentityFunction : FunctionBase2 {
		public ScopeIdentityFunction() : base("SCOPE_IDENTITY", 16, 0, 0) {
		}
		
		public override object Evaluate(object[] args) {
			if(args != null && args.Length >= 2) {
				FormulaEvaluator executor = (FormulaEvaluator)args[0];
				IConnectionExt result = null;
				ResultState schema = null;
				if(executor != null && (result = executor.GetProvider()) != null) {
					schema = result.GetSettings();
					if(schema != null) {
						try {
							ColumnInfo[] cols = result.GetColumns(schema.GetCatalogName(), schema.GetSchemaName(), schema.GetTableName());
							for(int j = 0; cols != null && j < cols.Length; j++) {
								if(cols[j].GetIsKey()) {
									string colname = cols[j].GetColumnName();
									ItemList<ResultRow> rs = schema.LoadLastResults();
									if ( rs != null && rs.CountItems() > 0 && colname != null)
										return  rs.GetItem( 0 ).uT( colname.ToLower() );
								}
							}
						}catch(Exception){}
					}
				}
			}
		    return null;
		}
	}
}
