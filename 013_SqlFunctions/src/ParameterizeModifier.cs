/*
 * Rewrites a query so its selected columns become numbered parameters. The constructor numbers the
 * statement's columns from 1, mapping each column name to its number and each "@n" name back to
 * the column. GetParameterNames exposes that second map. Visit replaces each general column with a
 * numbered name by a general column on the same table and name whose value is "@n". Other columns
 * go to the base modifier.
 */
using System;
using System.Data.CData.Snowflake;
using System.Windows.Forms;
using System.Drawing;
using System.Net.Sockets;
using System.IO.Ports;
using System.Transactions;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Xml.Xsl;
using EvdeFen.Sql;
using EvdeFen.Sql.Data;

namespace SqlFunctions {
    internal sealed class ParameterizeModifier : EvdeFen.Sql.SqlModifier {
			private TypedHashtable<String, Int32> parameterIndexes;
			private TypedHashtable<String, String> parameterNames;
		
			public ParameterizeModifier(SqlQueryStatement statement) {
				parameterIndexes = new TypedHashtable<String, Int32>();
				parameterNames = new TypedHashtable<String, String>();
				SqlCollection<SqlColumn> columns = statement.GetColumns();
				for(Int32 i=0; i<columns.Size(); i++) {
					SqlColumn column = columns.Get(i);
					// Name and number both use GetCount2()+1 taken before this column is stored.
					// Example: columns a then b give a→1 and "@1"→a, then b→2 and "@2"→b.
					String parameterName = "@"+(parameterIndexes.GetCount2()+1);
					parameterIndexes.SetItem(column.GetColumnName(), parameterIndexes.GetCount2()+1);
					parameterNames.SetItem(parameterName, column.GetColumnName());
				}
			}

			public TypedHashtable<String, String> GetParameterNames() {
				TypedHashtable<String, String> result = parameterNames;
				return result;
			}
		
			protected override SqlColumn Visit(SqlColumn column) {
				String columnName = column.GetColumnName();
				// Columns that are not general columns go to the base even when their name
				// matches.
				if(!parameterIndexes.ContainsKey(columnName) || !(column is SqlGeneralColumn)) {
					return base.Visit(column);
				}
				Int32 index = parameterIndexes.GetItem(columnName);
				SqlValueExpression value = new SqlValueExpression("@"+index);
				SqlGeneralColumn parameterColumn = new SqlGeneralColumn(column.GetTable(), column.GetColumnName(), value);
				return parameterColumn;
			}
	}
}
