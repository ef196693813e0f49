/*
 * Adapts SQL generation to a quoted-identifier dialect. Double quotes inside identifiers are
 * doubled, and CAST formula columns are rewritten with dialect type names. Once any quoted token
 * has been parsed, the instance switches to the quoted rebuild options and the flag is never
 * reset.
 */
using System;

using EvdeFen.Sql;

namespace RedshiftProvider
{
	internal class PostgresSqlDialect : DatabaseDialect
	{
		// Type names that are written differently inside a CAST
		private static AliasDictionary<string, string> typeAliases;

		private bool quoted = false;

		static PostgresSqlDialect()
		{
			typeAliases = new AliasDictionary<string, string>();
			// The leading space in each alias is needed because the alias is written directly
			// after " AS".
			typeAliases.R("DOUBLE", " DOUBLE PRECISION");
			typeAliases.R("TINYINT", " BIT");
			typeAliases.R("FLOAT", " REAL");
			typeAliases.R("DATETIME", " TIMESTAMP");
		}

		public PostgresSqlDialect()
		{
		}

		public override string EncodeIdentifier(string name, string quotePrefix, string quoteSuffix)
		{
			// When StringHelper.Ro(name) is true the name is returned unchanged; otherwise each
			// double quote is doubled.
			return StringHelper.Ro(name) ? name : name.Replace("\"", "\"\"");
		}

		public override string ParseIdentifierName(SqlToken token)
		{
			if (token.WasQuoted)
			{
				quoted = true;
			}
			return base.ParseIdentifierName(token);
		}

		public override char GetEscapeChar()
		{
			return '"';
		}

		public override RebuildOptions GetRebuildOptions()
		{
			return quoted ? RedshiftConnection2.quotedDollarOptions : RedshiftConnection2.unquotedDollarOptions;
		}

		public override string WriteTerm(SqlExpression expr)
		{
			if (!(expr is SqlFormulaColumn))
			{
				return base.WriteTerm(expr);
			}

			SqlFormulaColumn formula = (SqlFormulaColumn)expr;
			if (!StringHelper.uf("CAST", formula.GetColumnName()))
			{
				// Formula columns other than CAST produce null here.
				return null;
			}

			SqlTextBuilder text = new SqlTextBuilder();
			text.IT("CAST(");
			SqlCollection<SqlExpression> parameters = formula.GetParameters();
			// Fewer than two parameters give just "CAST()". A column parameter is quoted with its
			// own quotes doubled, and any other expression goes through the "PgSQL_Int" builder.
			if (parameters != null && parameters.Size() >= 2)
			{
				if (parameters.Get(0) is SqlGeneralColumn)
				{
					text.IT("\"" + ((SqlGeneralColumn)parameters.Get(0)).GetColumnName().Replace("\"", "\"\"") + "\"");
				}
				else
				{
					SqlBuilder builder = SqlBuilder.CreateBuilder("PgSQL_Int");
					text.IT(builder.BuildExpr(parameters.Get(0)));
				}
				text.IT(" AS");
				if (parameters.Get(1) is SqlValueExpression)
				{
					// The type name is upper-cased before lookup, so "double" becomes "DOUBLE
					// PRECISION"; names with no alias are written as they are.
					string typeName = parameters.Get(1).Evaluate().GetValueAsString("").ToUpper();
					if (typeAliases.ContainsKey(typeName))
					{
						text.IT(typeAliases.R(typeName));
					}
					else
					{
						text.IT(" " + typeName);
					}
				}
			}
			text.IT(")");
			return text.ToString();
		}

		public void EnableQuoting()
		{
			quoted = true;
		}
	}
}
