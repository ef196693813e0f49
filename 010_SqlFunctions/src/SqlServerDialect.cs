/*
 * Renders and parses SQL Server column DDL: column definitions, primary-key constraints, the ADD,
 * ALTER COLUMN and DROP COLUMN parts of ALTER TABLE, and two special expression terms. Identifiers
 * pass through EncodeIdentifier, which doubles the close-bracket character, and then through the
 * SQL rebuild options' dotted-identifier quoting in QuoteName. ParseAlterAction builds the same
 * three action kinds that BuildAlterAction writes back out, each carrying exactly one column
 * definition. Anything these overrides do not recognise is handed to the base Dialect.
 */
using System;
using System.Text;

namespace SqlFunctions
{
    internal class SqlServerDialect : EvdeFen.Sql.Dialect
    {
        /// <summary>
        /// Escapes the close-quote character by doubling it. With the default brackets, "a]b"
        /// becomes "a]]b". Other characters, including the open quote, are copied as they are, and
        /// no surrounding quotes are added here.
        /// </summary>
        public override string EncodeIdentifier(string str, string openQuote, string closeQuote)
        {
            char oq;
            char cq;
            StringBuilder sb;
            int i;
            char c;
            // When StringUtil.Xh accepts the input, it is returned unchanged before any quote
            // handling.
            if (StringUtil.Xh(str))
                return str;
            // An empty quote string in either position turns escaping off, and the text comes back
            // as given.
            if ((openQuote != null && openQuote.Length == 0) || (closeQuote != null && closeQuote.Length == 0))
                return str;
            // A null in either quote falls back to square brackets for both, so a custom close
            // quote given with a null open quote is replaced too.
            if (openQuote == null || closeQuote == null)
            {
                openQuote = "[";
                closeQuote = "]";
            }
            // Only the first character of each quote string counts; any further characters are
            // ignored.
            oq = openQuote[0];
            cq = closeQuote[0];
            sb = new StringBuilder();
            for (i = 0; i < str.Length; i++)
            {
                c = str[i];
                if (c == cq)
                {
                    // The character is appended once here and again below, which gives the doubled
                    // close quote.
                    sb.Append(c);
                }
                sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Writes the fragment that follows ALTER TABLE, starting with a space, for the three
        /// column actions. Each action needs exactly one column definition and throws LogException
        /// otherwise. Other options, and actions that are not AlterTableAction, go to the base
        /// dialect.
        /// </summary>
        public override string BuildAlterAction(EvdeFen.Sql.AlterAction action)
        {
            if (action is EvdeFen.Sql.AlterTableAction)
            {
                EvdeFen.Sql.AlterTableAction a = (EvdeFen.Sql.AlterTableAction)action;
                EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> coldefs = a.GetColumnDefinitions();

                if (a.GetAlterOption() == EvdeFen.Sql.SqlAlterOptions.ADD_COLUMN)
                {
                    if (coldefs.Size() != 1)
                        throw new LogException("SqlServerDialect", "Add column action must have one column definition.");
                    StringBuilder sb = new StringBuilder();

                    sb.Append(" ADD ");
                    // The added column is written in full by BuildColumnDefinition, so NOT NULL,
                    // UNIQUE, IDENTITY and DEFAULT come along.
                    sb.Append(BuildColumnDefinition(coldefs.Get(0)));
                    return sb.ToString();
                }
                else if (a.GetAlterOption() == EvdeFen.Sql.SqlAlterOptions.ALTER_COLUMN)
                {
                    if (coldefs.Size() != 1)
                        throw new LogException("SqlServerDialect", "Alter column action must have one column definition.");
                    StringBuilder sb = new StringBuilder();

                    sb.Append(" ALTER COLUMN");
                    EvdeFen.Sql.SqlColumnDefinition c = coldefs.Get(0);
                    sb.Append(" ").Append(QuoteName(c.ColumnName));
                    // ALTER COLUMN carries only the name and the data type with its size and
                    // scale; nullability and the other column flags are not written.
                    sb.Append(" ").Append(EvdeFen.Sql.DialectUtilities.AppendDataType(c.DataType, c.ColumnSize, c.Scale));
                    return sb.ToString();
                }
                else if (a.GetAlterOption() == EvdeFen.Sql.SqlAlterOptions.DROP_COLUMN)
                {
                    if (coldefs.Size() != 1)
                        throw new LogException("SqlServerDialect", "Drop column action must have one column definition.");
                    StringBuilder sb = new StringBuilder();

                    sb.Append(" DROP COLUMN");
                    EvdeFen.Sql.SqlColumnDefinition c = coldefs.Get(0);
                    // Only the column name is used for DROP COLUMN.
                    sb.Append(" ").Append(QuoteName(c.ColumnName));
                    return sb.ToString();
                }
            }
            return base.BuildAlterAction(action);
        }

        /// <summary>
        /// Parses the reverse of BuildAlterAction. The keyword from LookaheadToken2 picks the
        /// branch, and each branch calls NextToken to step past it. ADD is followed directly by a
        /// column definition, while ALTER and DROP require the COLUMN keyword and then a column
        /// name. Any other keyword goes to the base parser.
        /// </summary>
        public override EvdeFen.Sql.AlterAction ParseAlterAction(EvdeFen.Sql.SqlTokenizer tok)
        {
            EvdeFen.Sql.SqlToken t = tok.LookaheadToken2();
            if (t.Equals("ADD"))
            {
                tok.NextToken();
                EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> cols = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition>();
                // The ADD branch always yields a single column, which matches the one-definition
                // rule in BuildAlterAction.
                cols.Add(ParseColumnDefinition(tok));
                return new EvdeFen.Sql.AddColumnAction(cols, false, false);
            }
            else if (t.Equals("ALTER"))
            {
                EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> cols = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition>();
                tok.NextToken();
                tok.EnsureNextToken("COLUMN");
                t = tok.NextToken();

                EvdeFen.Sql.SqlColumnDefinition c = new EvdeFen.Sql.SqlColumnDefinition();
                // This dialect is passed in so that its identifier rules apply to the parsed name.
                c.ColumnName = EvdeFen.Sql.DialectUtilities.ParseIdentifierName(t, this);
                EvdeFen.Sql.DataTypeDefinition dt = EvdeFen.Sql.DialectUtilities.ParseDataType(tok, null);
                c.DataType = dt.GetDataType();
                // The first type factor is kept as the column size and the second, such as the 2 in
                // DECIMAL(10, 2), as the scale.
                if (dt.GetFactors().Length >= 1)
                    c.ColumnSize = dt.GetFactors()[0];
                if (dt.GetFactors().Length >= 2)
                    c.Scale = dt.GetFactors()[1];
                cols.Add(c);
                return new EvdeFen.Sql.AlterColumnAction(cols);
            }
            else if (t.Equals("DROP"))
            {
                EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> cols = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition>();
                tok.NextToken();
                tok.EnsureNextToken("COLUMN");
                t = tok.NextToken();

                EvdeFen.Sql.SqlColumnDefinition c = new EvdeFen.Sql.SqlColumnDefinition();
                c.ColumnName = EvdeFen.Sql.DialectUtilities.ParseIdentifierName(t, this);
                cols.Add(c);
                return new EvdeFen.Sql.DropColumnAction(cols, false);
            }

            return base.ParseAlterAction(tok);
        }

        /// <summary>
        /// Output order is name, type, then NOT NULL, UNIQUE, IDENTITY and DEFAULT, each only when
        /// its flag or value applies. AutoIncrement only decides whether IDENTITY appears; its text
        /// is not written. DefaultValue is appended as raw SQL text, with no quoting added.
        /// </summary>
        public override String BuildColumnDefinition(EvdeFen.Sql.SqlColumnDefinition colDef)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(QuoteName(colDef.ColumnName));
            sb.Append(" ").Append(EvdeFen.Sql.DialectUtilities.AppendDataType(colDef.DataType, colDef.ColumnSize, colDef.Scale));

            if (!colDef.IsNullable)
                sb.Append(" NOT NULL");
            if (colDef.IsUnique)
                sb.Append(" UNIQUE");
            if (!StringUtil.Xh(colDef.AutoIncrement))
                sb.Append(" IDENTITY");
            if (!StringUtil.Xh(colDef.DefaultValue))
                sb.Append(" DEFAULT ").Append(colDef.DefaultValue);
            return sb.ToString();
        }

        public override EvdeFen.Sql.SqlColumnDefinition ParseColumnDefinition(EvdeFen.Sql.SqlTokenizer tokenizer)
        {
            // Delegates to the shared column parser and passes this dialect along for identifier
            // handling.
            return EvdeFen.Sql.DialectUtilities.ParseColumnDefinition(tokenizer, null, this);
        }

        /// <summary>
        /// Collects the IsKey columns, in collection order, into one clause such as "PRIMARY KEY(A,
        /// B)". Unique flags are not handled here, because BuildColumnDefinition writes UNIQUE
        /// inline. With no key columns, the base dialect decides the result.
        /// </summary>
        public override String BuildTableConstraint(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> coldefs)
        {
            StringBuilder keys = new StringBuilder();
            EvdeFen.Sql.SqlColumnDefinition colDef;
            EvdeFen.Sql.SqlCollectionEnum<EvdeFen.Sql.SqlColumnDefinition> en = coldefs.GetEnumerator();
            try
            {
                while (en.MoveNext())
                {
                    colDef = en.Current;

                    if (colDef.IsKey)
                    {
                        if (keys.Length > 0)
                            keys.Append(", ");
                        keys.Append(QuoteName(colDef.ColumnName));
                    }
                }
            }
            finally
            {
                // The enumerator is disposed in finally, so it is released even if QuoteName
                // throws partway through.
                if (en != null)
                    en.Dispose();
            }

            if (keys.Length > 0)
            {
                // The prefix is inserted after the loop, so the clause is only formed once at
                // least one key column was found.
                keys.Insert(0, "PRIMARY KEY(");
                keys.Append(")");
                return keys.ToString();
            }
            else
            {
                return base.BuildTableConstraint(coldefs);
            }
        }

        /// <summary>
        /// Returns custom text for two term shapes and null for every other expression.
        /// </summary>
        public override string WriteTerm(EvdeFen.Sql.SqlExpression expression)
        {
            if (expression is EvdeFen.Sql.SqlConstantColumn)
            {
                EvdeFen.Sql.SqlConstantColumn col = (EvdeFen.Sql.SqlConstantColumn)expression;

                if (col.GetExpr() is EvdeFen.Sql.SqlValueExpression)
                {
                    EvdeFen.Sql.SqlValueExpression expr = (EvdeFen.Sql.SqlValueExpression)col.GetExpr();

                    // Parameters whose name begins with "@@", such as @@ROWCOUNT, are written as
                    // the bare name, so SQL Server reads them as system variables rather than
                    // bound parameters.
                    if (expr.IsParameter() && expr.GetParameterName().StartsWith("@@"))
                        return expr.GetParameterName();
                }
            }
            else if (expression is EvdeFen.Sql.SqlFormulaColumn)
            {
                EvdeFen.Sql.SqlFormulaColumn col = (EvdeFen.Sql.SqlFormulaColumn)expression;
                // A formula column named NEGATE, as compared by StringUtil.sx, is rebuilt through
                // a new SqlBuilder tied to this dialect and using the SQL rebuild options.
                if (StringUtil.sx(col.GetColumnName(), "NEGATE"))
                {
                    EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder(this);
                    builder.SetBuildOptions(EvdeFen.Sql.RebuildOptions.SQL);
                    return EvdeFen.Sql.DialectUtilities.BuildNegateColumn(col, builder);
                }
            }
            return null;
        }

        /// <summary>
        /// Always escapes with square brackets, whatever quote characters other callers pass to
        /// EncodeIdentifier. The escaped name then goes through the SQL rebuild options'
        /// QuoteIdentifierWithDot.
        /// </summary>
        private string QuoteName(string n)
        {
            String ret = EvdeFen.Sql.RebuildOptions.SQL.QuoteIdentifierWithDot(EncodeIdentifier(n, "[", "]"));
            return ret;
        }
    }
}
