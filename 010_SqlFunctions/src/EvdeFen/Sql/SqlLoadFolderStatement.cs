/*
 * Parses and holds a load-folder statement: an optional INTO destination table followed by an
 * optional WITH list of name = expression cache options. Options are gathered in the order
 * written; an OnModified value must be APPEND or UPSERT, and a Projection value's string is
 * tokenized again into a list of columns. Column definitions come only from outside, through
 * SetColumnDefinitions. GetStatementName always returns LOADFOLDER.
 */
using System;
using SqlFunctions;

namespace EvdeFen.Sql
{
    public class SqlLoadFolderStatement : SqlStatement
    {
        private SqlCollection<SqlCacheOption> cacheOptions = new SqlCollection<SqlCacheOption>();
        private SqlCollection<SqlColumn> projectionColumn = new SqlCollection<SqlColumn>();
        private SqlCollection<SqlColumnDefinition> columnDefinitions = new SqlCollection<SqlColumnDefinition>();
        private String destinationTable = null;
	/// <summary>
	/// These are the only two values allowed for OnModified; the match uses Equals and so is
	/// case-sensitive.
	/// </summary>
	private static readonly String APPEND = "APPEND";
	private static readonly String UPSERT = "UPSERT";

        public SqlLoadFolderStatement(Dialect dialectProcessor) : base(dialectProcessor)
        {

        }

        public SqlLoadFolderStatement(SqlTokenizer tokenizer, Dialect dialectProcessor) : base(dialectProcessor)
        {
           // Skips the leading keyword. INTO is tested on a freshly read token. If INTO is absent,
           // that same token is tested for WITH; otherwise the token after the table is tested.
           tokenizer.NextToken();
           SqlToken token = null;
           token = tokenizer.NextToken();
           if (token.Equals("INTO")) {
               // ParseTable consumes the table tokens; the result goes into the inherited table
               // field and its name becomes the destination.
               table = SqlTokenizerHelper.ParseTable(tokenizer, dialectProcessor);
               destinationTable = table.GetName();
               token = tokenizer.NextToken();
           }

           // With neither INTO nor WITH present, no options are parsed and the destination stays
           // null.
           if (token.Equals("WITH"))
           {
               // One token after WITH is skipped before the list; ParseCacheOptions then reads the
               // first option name itself.
               tokenizer.NextToken();
               ParseCacheOptions(cacheOptions, tokenizer);
           }
        }

        /// <summary>
        /// Each pass reads an option name, requires an equals sign and parses the value expression.
        /// A comma seen by LookaheadToken2 starts another pass, and any other token ends the list;
        /// OnModified = 'UPSERT', A = 1, for example, adds two options in that order.
        /// </summary>
        private void ParseCacheOptions(SqlCollection<SqlCacheOption> cacheOptions, SqlTokenizer tokenizer) {
            String unsupportedMethod = null;
            while (true) {
                SqlToken nextToken = tokenizer.NextToken();
                tokenizer.EnsureNextToken("=");
                SqlExpression sqlExpression = SqlTokenizerHelper.ParseExpression(tokenizer, this);
                if (nextToken.Value.Equals("OnModified"))
                {
                    // The value is evaluated at once and cast to String, so it must be a string
                    // expression; a value such as MERGE stops parsing with a malformed-SQL error.
                    unsupportedMethod = (String)sqlExpression.Evaluate().GetOriginalValue();
                    if(! unsupportedMethod.Equals(APPEND) && ! unsupportedMethod.Equals(UPSERT)){
                        throw tokenizer.MalformedSql("Wrong value for OnModified: '" + unsupportedMethod + "'. " +
                            "Allowed values are UPSERT and APPEND");
                    }
                }
                // OnModified and Projection options are stored too, so they also appear in
                // GetOptions.
                SqlCacheOption sqlCacheOption = new SqlCacheOption(nextToken.Value, sqlExpression);
                cacheOptions.Add(sqlCacheOption);
                if (nextToken.Value.Equals("Projection"))
                {
                    // A later Projection option replaces the earlier column list instead of adding
                    // to it.
                    SetProjectionColumns(ParseProjection((String)sqlExpression.Evaluate().GetOriginalValue()));
                }
                // The comma is only peeked at here and consumed by NextToken once confirmed, so
                // the token that ends the list is left unread.
                SqlToken commaToken = tokenizer.LookaheadToken2();
                if (commaToken.Equals(","))
                {
                    tokenizer.NextToken();
                }
                else
                {
                    break;
                }
            }
        }
        public SqlCollection<SqlColumnDefinition> GetColumnDefinitions() {
            SqlCollection<SqlColumnDefinition> columnDefinitons = this.columnDefinitions;
            return columnDefinitons;
        }

        /// <summary>
        /// Appends one definition to the existing list; nothing is replaced.
        /// </summary>
        public void SetColumnDefinitions(SqlColumnDefinition definition) {
            columnDefinitions.Add(definition);
        }

        /// <summary>
        /// Replaces the whole option list with the given collection, which is then held by
        /// reference.
        /// </summary>
        public void SetOptions(SqlCollection<SqlCacheOption> options) {
            cacheOptions = options;
        }
        private void SetProjectionColumns(SqlCollection<SqlColumn> columns)
        {
            projectionColumn = columns;
        }

        public SqlCollection<SqlColumn> GetProjectionColumn() {
            SqlCollection<SqlColumn> columns = this.projectionColumn;
            return columns;
        }

        /// <summary>
        /// Reads each column as three tokens, a name, one token that is skipped and a value passed
        /// with the name to SqlGeneralColumn, with commas between columns; the six tokens a x b , c
        /// y d, for example, give two columns built from a and b and from c and d.
        /// </summary>
        private SqlCollection<SqlColumn> ParseProjection(String value)
        {
            SqlTokenizer tokenizer = new SqlTokenizer(value);
            SqlCollection<SqlColumn> projectionColumns = new SqlCollection<SqlColumn>();
            while (true)
            {
                SqlToken colName= tokenizer.NextToken();
                tokenizer.NextToken();
                SqlToken sqlToken = tokenizer.NextToken();
                projectionColumns.Add(new SqlGeneralColumn(colName.Value, sqlToken.Value));

                SqlToken commaToken = tokenizer.LookaheadToken2();
                if (commaToken.Equals(","))
                {
                    tokenizer.NextToken();
                }
                else
                {
                    break;
                }
            }

            return projectionColumns;
        }

        public SqlCollection<SqlCacheOption> GetOptions()
        {
            SqlCollection<SqlCacheOption> cacheOptions = this.cacheOptions;
            return cacheOptions;
        }

        public string GetDestinationTable() {
            string retVal = this.destinationTable;
            return retVal;
        }

        public string GetStatementName() {
            String cacheName = "LOADFOLDER"; 
            return cacheName;
        }

        public override void Accept(ISqlQueryVisitor visitor)
        {
        }

        /// <summary>
        /// The copy shares the same collections as this statement instead of getting new ones, so a
        /// definition added to either one shows up in both.
        /// </summary>
        public override object Clone()
        {
            SqlLoadFolderStatement iCopy = new SqlLoadFolderStatement(null);
            iCopy.Copy(this);
            iCopy.cacheOptions = this.cacheOptions;
            iCopy.projectionColumn = this.projectionColumn;
            iCopy.columnDefinitions = this.columnDefinitions;
            iCopy.destinationTable = this.destinationTable;
            return iCopy;
        }
    }
}
