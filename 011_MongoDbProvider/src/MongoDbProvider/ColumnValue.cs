/*
 * Holds one parsed column as a name paired with its value text.
 */
using System;

namespace MongoDbProvider {
	internal class ColumnValue {
		public String Name;
		public String Value;

		public ColumnValue(String sqlColumn, String valueExpression) {
			Name = sqlColumn;
			Value = valueExpression;
		}
	}
}
