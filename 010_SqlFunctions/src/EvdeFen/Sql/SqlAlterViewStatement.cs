using System;
using System.Data.Common;
using SqlFunctions;

namespace EvdeFen.Sql
{
    /// <summary>
    /// Represents ALTER VIEW statement in a SQL-92 (aka SQL 2) grammar
    /// </summary>
    public class SqlAlterViewStatement : SqlStatement
    {
        // Local view flag
        private bool _isLocalView;

        // View columns
        private SqlCollection<SqlColumn> _view_columns = null;

        // Query statement
        private SqlQueryStatement _view_qry = null;
        /// <summary>
        /// Used only by Clone. It leaves the flag, columns and query unset, so Copy must fill them.
        /// </summary>
        private SqlAlterViewStatement(Dialect dialectProcessor) : base(dialectProcessor)
        {
        }

        public SqlAlterViewStatement(SqlTokenizer tokenizer, Dialect dialect) : base(dialect)
        {
            // The tokenizer must sit just before the optional LOCAL and the required VIEW keyword.
            // Parsing happens before the constructor returns.
            Parse(tokenizer);
        }

        private void Parse(SqlTokenizer tokenizer)
        {
            // Local?
            SqlToken v = tokenizer.LookaheadToken2();
            // LOCAL is optional and is consumed only when seen, so the VIEW check below works with
            // or without it.
            if (v.Equals("LOCAL"))
            {
                // Skip token
                _isLocalView = true;

                tokenizer.NextToken();
            }

            // View?
            tokenizer.EnsureNextToken("VIEW");

            // View name
            table = SqlTokenizerHelper.ParseTable(tokenizer, dialectProcessor);
            tableName = table.GetName();
            // The column list is optional. Without an opening parenthesis, _view_columns stays
            // null.
            v = tokenizer.LookaheadToken2();
            if (v.Equals(SqlToken.Open))
            {
                // Skip paren
                tokenizer.NextToken();

                // View columns
                _view_columns = SqlTokenizerHelper.ParseColumnCollection(tokenizer, this);
                // The column list must be closed before AS is expected.
                tokenizer.EnsureNextToken(SqlToken.Close.Value);
            }

            // AS
            tokenizer.EnsureNextToken("AS");

            // Query
            _view_qry = SqlTokenizerHelper.ParseQueryStatement(tokenizer, dialectProcessor);
        }

        /// <summary>
        /// Accepts a visitor
        /// </summary>
        /// <param name="visitor"></param>
        public override void Accept(ISqlQueryVisitor visitor)
        {
        }

        /// <summary>
        /// Clones the current statement
        /// </summary>
        /// <returns>The clone <see cref="SqlStatement"/> object</returns>
        public override object Clone()
        {
            var c = new SqlAlterViewStatement(dialectProcessor);
            c.Copy(this);
            return c;
        }

        /// <summary>
        /// The cast throws InvalidCastException unless the source is an SqlAlterViewStatement.
        /// </summary>
        protected override void Copy(SqlStatement so)
        {
            base.Copy(so);
            var source = (SqlAlterViewStatement)so;

            // Values are taken through the source's getters. Neither the columns nor the query are
            // cloned here.
            _view_columns = source.GetColumns();
            _isLocalView = source.IsLocalView();
            _view_qry = source.GetViewQuery();
        }

        /// <summary>
        /// Gets the view columns
        /// </summary>
        /// <returns>Alter view columns</returns>
        public override SqlCollection<SqlColumn> GetColumns()
        {
            // Null when the statement had no column list.
            return _view_columns;
        }

        /// <summary>
        /// If the view is local or not
        /// </summary>
        /// <returns>If the view is local or not</returns>
        public bool IsLocalView()
        {
            return _isLocalView;
        }

        /// <summary>
        /// Gets the query portion of the view
        /// </summary>
        /// <returns>The query of the view</returns>
        public SqlQueryStatement GetViewQuery()
        {
            return _view_qry;
        }
    }
}
