/*
 * Dialect that writes and reads column definitions for CREATE TABLE, quoting names with double
 * quotes through a shared static RebuildOptions. A column is written as its name, its data type,
 * NOT NULL and any auto-increment text. Key columns are gathered into a single PRIMARY KEY table
 * constraint.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions
{
	internal class StandardSqlDialect : Dialect
	{
		private static RebuildOptions quoteOptions = new RebuildOptions("\"{0}\"", "@{0}", true, false, true, true, false);

		public override string BuildColumnDefinition(SqlColumnDefinition columnDefinition)
		{
			TextBuilder builder = new TextBuilder();

			builder.uS(" ").uS(quoteOptions.QuoteIdentifierWithDot(NameResolver.D(columnDefinition.ColumnName, quoteOptions)));

			builder.uS(" ").uS(DialectUtilities.AppendDataType(columnDefinition.DataType, columnDefinition.ColumnSize, columnDefinition.Scale));

			// Key columns never get NOT NULL here; their constraint comes from
			// BuildTableConstraint.
			if (!columnDefinition.IsNullable && !columnDefinition.IsKey)
			{
				builder.uS(" NOT NULL");
			}
			if (!columnDefinition.AutoIncrement.Equals(""))
			{
				builder.uS(" ").uS(columnDefinition.AutoIncrement);
			}
			string result = builder.ToString();
			return result;
		}

		public override SqlColumnDefinition ParseColumnDefinition(SqlTokenizer sqlTokenizer)
		{
			SqlToken sqlToken = sqlTokenizer.NextToken();
			SqlColumnDefinition sqlColumnDefinition = new SqlColumnDefinition();
			sqlColumnDefinition.ColumnName = ParseIdentifierName(sqlToken);
			DataTypeDefinition dataTypeDefinition = DialectUtilities.ParseDataType(sqlTokenizer, null);
			sqlColumnDefinition.DataType = dataTypeDefinition.GetDataType();
			// The first type factor becomes the column size and the second becomes the scale, so a
			// type parsed with factors 10 and 2 gives size 10 and scale 2. A type without factors
			// leaves both untouched.
			if (dataTypeDefinition.GetFactors().Length >= 1)
			{
				sqlColumnDefinition.ColumnSize = dataTypeDefinition.GetFactors()[0];
			}
			if (dataTypeDefinition.GetFactors().Length >= 2)
			{
				sqlColumnDefinition.Scale = dataTypeDefinition.GetFactors()[1];
			}
			sqlToken = sqlTokenizer.LookaheadToken2();
			// PRIMARY KEY is checked before NOT NULL, so the two clauses are recognized only in
			// that order.
			if (sqlToken.Equals("PRIMARY"))
			{
				sqlTokenizer.NextToken();
				sqlTokenizer.EnsureNextToken("KEY");
				sqlColumnDefinition.IsKey = true;
			}
			sqlToken = sqlTokenizer.LookaheadToken2();
			if (sqlToken.Equals("NOT"))
			{
				sqlTokenizer.NextToken();
				sqlTokenizer.EnsureNextToken("NULL");
				sqlColumnDefinition.IsNullable = false;
			}
			return sqlColumnDefinition;
		}

		public override string BuildTableConstraint(SqlCollection<SqlColumnDefinition> columnDefinitions)
		{
			TextBuilder builder = new TextBuilder();
			foreach (SqlColumnDefinition columnDefinition in columnDefinitions)
			{
				if (columnDefinition.IsKey)
				{
					if (builder.B() > 0)
					{
						builder.uS(", ");
					}
					builder.uS(quoteOptions.QuoteIdentifierWithDot(NameResolver.D(columnDefinition.ColumnName, quoteOptions)));
				}
			}
			// When no column is a key, the base class decides the constraint.
			if (builder.B() > 0)
			{
				builder.TH(0, "PRIMARY KEY(");
				builder.uS(")");
				string tableConstraint = builder.ToString();
				return tableConstraint;
			}
			return base.BuildTableConstraint(columnDefinitions);
		}
	}
}
