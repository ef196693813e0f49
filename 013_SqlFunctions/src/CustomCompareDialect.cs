using EvdeFen.Sql;
using System;

using SqlFunctions;

namespace SqlFunctions  {
	/// <summary>
	/// Represents a dialect of SQL tokens.
	/// </summary>
	internal class CustomCompareDialect : Dialect {
		/// <summary>
		/// Checks if the specified token is a custom relational operator, supported by the datasource
		/// </summary>
		/// <param name="tokenizer">A reference to the tokenizer.</param>
		/// <returns>A custom operator, supported by the datasource or null.</returns>
		public override string GetCustomCompareOp(SqlTokenizer tokenizer) {
			// The list is read again from configuration on every call, with no caching.
			string[] customOp = ProviderConfiguration.ConfigReader.GetConfigAsStringArray(DbOptions.SQLDialectCustomCompareOp);
			if (customOp != null) {
				// Checks the token two positions ahead; the first configured operator that matches
				// wins.
				SqlToken tok2 = tokenizer.LookaheadToken2();
				for (int i = 0; i < customOp.Length; i++) {
					if (tok2.Equals(customOp[i])) {
						return customOp[i];
					}
				}
			}
			return null;
		}
	}
}
