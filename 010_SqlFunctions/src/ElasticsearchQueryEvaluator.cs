/*
 * Decides whether a SQL select can be handled by a search back end, and provides the pieces used
 * on the way there. The dialect recognizes a DSLQUERY call inside a SQL term. The evaluator
 * inspects a parsed select and fills an evaluation result. That result starts as Complete and
 * drops to Partial once any element is recorded as unsupported. QueryException carries an error
 * code beside its message. QueryNode2 is a tree node for building query text: it keeps named
 * parameters in two parallel lists, and it builds its leading and trailing text by joining the
 * same text from each ancestor.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions
{
    internal sealed class QueryException : System.Exception
    {
        private string code;
        private string details;

        public QueryException(string errorCode, string message) : base(message)
        {
            code = errorCode;
            // A null error code gives an empty prefix, so details is always " -- " plus the
            // message at the least.
            details = (errorCode == null ? "" : errorCode) + " -- " + message;
        }
    }
}

namespace SqlFunctions
{
    internal class DslQueryDialect : Dialect
    {
        /// <summary>
        /// Reads a DSLQUERY call in either of two forms and falls back to the base dialect
        /// otherwise. With DSLQUERY(t, 'q'), the arguments are the column t._id and the string 'q'.
        /// With DSLQUERY(x), the only argument is x as an UNKNOWN-typed value. The formula keeps
        /// the identifier text exactly as written.
        /// </summary>
        public override SqlExpression ReadTerm(SqlTokenizer tokenizer)
        {
            SqlToken token = tokenizer.LookaheadToken2();
            // The start position is saved so that every token consumed while probing can be undone
            // by Backtrack.
            int start = tokenizer.CurrentPosition();
            SqlExpression term = null;
            bool flag = (token.Kind == TokenKind.Identifier);
            if (flag)
            {
                tokenizer.NextToken();
                SqlToken next = tokenizer.LookaheadToken2();
                // A call is only attempted when StringUtil.sx holds for "DSLQUERY" and the
                // identifier, and an opening token follows.
                flag = !StringUtil.sx("DSLQUERY", token.Value) || next.Kind != TokenKind.Open;
                if (!flag)
                {
                    tokenizer.NextToken();
                    next = tokenizer.LookaheadToken2();
                    // The token after the opening token is taken as the table name whatever its
                    // kind.
                    string tableName = next.Value;
                    tokenizer.NextToken();
                    SqlCollection<SqlExpression> arguments = new SqlCollection<SqlExpression>();
                    SqlToken argument = tokenizer.LookaheadToken2();
                    flag = argument.Kind != TokenKind.Close;
                    if (flag)
                    {
                        flag = argument.Kind != TokenKind.Operator || !StringUtil.sx(argument.Value, ",");
                        if (!flag)
                        {
                            tokenizer.NextToken();
                            argument = tokenizer.LookaheadToken2();
                            flag = argument.Kind != TokenKind.Str;
                            if (!flag)
                            {
                                tokenizer.NextToken();
                                // The two-argument form is only accepted when a closing token
                                // follows the string; any other token leaves term null.
                                flag = tokenizer.LookaheadToken2().Kind != TokenKind.Close;
                                if (!flag)
                                {
                                    arguments.Add(new SqlGeneralColumn(new SqlTable(tableName), "_id"));
                                    arguments.Add(new SqlValueExpression(SqlValueType.STRING, argument.Value));
                                    term = new SqlFormulaColumn(token.Value, arguments);
                                    tokenizer.NextToken();
                                }
                            }
                        }
                    }
                    else
                    {
                        arguments.Add(new SqlValueExpression(SqlValueType.UNKNOWN, tableName));
                        tokenizer.NextToken();
                        term = new SqlFormulaColumn(token.Value, arguments);
                    }
                }
            }
            flag = term == null;
            SqlExpression result;
            if (flag)
            {
                // Rewinding is required because NextToken has already consumed tokens; without it
                // base.ReadTerm would start in the middle of the term.
                tokenizer.Backtrack(start);
                result = base.ReadTerm(tokenizer);
            }
            else
            {
                result = term;
            }
            return result;
        }
    }
}

namespace SqlFunctions
{
    internal class ElasticsearchEvaluationResult : SqlCapabilityEvaluator2, IQueryEvaluationResult
    {
        public ResultInfo Status;
        public RecordList<object> UnsupportedElements;
        /// <summary>
        /// Groups recorded elements by rank. A rank gets an empty bucket even when it is registered
        /// with a null element.
        /// </summary>
        private TypedHashtable<OperationRank, RecordList<object>> unsupportedOperations = new TypedHashtable<OperationRank, RecordList<object>>();

        public SQLQuery GetExecutableQuery()
        {
            SQLQuery result = null;
            return result;
        }

        public ResultInfo GetResultInfo()
        {
            ResultInfo result = Status;
            return result;
        }

        /// <summary>
        /// Creates the list lazily, and every call downgrades Status to Partial.
        /// </summary>
        protected internal void AddUnsupportedElement(object element)
        {
            bool missing = UnsupportedElements == null;
            if (missing)
            {
                UnsupportedElements = new RecordList<object>();
            }
            UnsupportedElements.Add(element);
            Status = ResultInfo.Partial;
        }

        /// <summary>
        /// Registers the rank first, then records a non-null element both in its rank bucket and in
        /// the flat list. A null element only creates the bucket and leaves Status unchanged.
        /// </summary>
        public void AddUnsupportedOperation(object element, OperationRank rank)
        {
            RecordList<object> list;
            bool flag = unsupportedOperations.ContainsKey(rank);
            if (!flag)
            {
                list = new RecordList<object>();
                unsupportedOperations.Put(rank, list);
            }
            else
            {
                list = unsupportedOperations.GetItem(rank);
            }
            flag = element != null;
            if (flag)
            {
                list.Add(element);
                AddUnsupportedElement(element);
            }
        }

        public RecordList<object> GetUnsupportedElements()
        {
            RecordList<object> result = UnsupportedElements;
            return result;
        }

        /// <summary>
        /// Returns null until at least one rank has been registered. After
        /// AddUnsupportedOperation(null, r) it returns a table holding r with an empty list.
        /// </summary>
        public TypedHashtable<OperationRank, RecordList<object>> GetUnsupportedOperations()
        {
            TypedHashtable<OperationRank, RecordList<object>> result;
            bool empty = unsupportedOperations.GetCount() == 0;
            if (empty)
            {
                result = null;
            }
            else
            {
                result = unsupportedOperations;
            }
            return result;
        }

        public TypedHashtable<object, object> GetExecutionTips()
        {
            TypedHashtable<object, object> result = null;
            return result;
        }
    }
}

namespace SqlFunctions
{
    internal class ElasticsearchQueryEvaluator : IQueryEvaluation
    {
        private DataConnection connection;

        /// <summary>
        /// Checks are applied in order and the first match decides the result. A missing query or a
        /// non-SqlSelectStatement select gives None, as does a subquery used as the table or a
        /// join. A HAVING clause gives Partial. Otherwise the status stays Complete unless the
        /// builder path records unsupported elements.
        /// </summary>
        public IQueryEvaluationResult CanExecute(SQLQuery query)
        {
            ElasticsearchEvaluationResult evaluation = new ElasticsearchEvaluationResult();
            evaluation.Status = ResultInfo.Complete;
            bool exactMatchesOnly;
            bool flag = query != null && query.GetQuery().GetSelect() != null && query.GetQuery().GetSelect() is SqlSelectStatement;
            IQueryEvaluationResult result;
            if (!flag)
            {
                evaluation.Status = ResultInfo.None;
                result = evaluation;
            }
            else
            {
                // The connection must already be set through SetConnection, or this call throws
                // NullReferenceException for any non-null select.
                exactMatchesOnly = connection.GetBoolProperty("ExactMatchesOnly", true);
                SqlSelectStatement select = (SqlSelectStatement)query.GetQuery().GetSelect();
                // The exact-match check is turned off only when Xh is false for the table name and
                // sx holds for it and "Dummytablename".
                flag = StringUtil.Xh(select.GetTable().GetName()) || !StringUtil.sx(select.GetTable().GetName(), "Dummytablename");
                if (!flag)
                {
                    exactMatchesOnly = false;
                }
                flag = select.GetTable().GetQuery() != null;
                if (flag)
                {
                    evaluation.Status = ResultInfo.None;
                }
                else
                {
                    flag = select.IsJoinQuery();
                    if (flag)
                    {
                        evaluation.Status = ResultInfo.None;
                    }
                    else
                    {
                        flag = select.GetHavingClause() != null;
                        if (flag)
                        {
                            evaluation.Status = ResultInfo.Partial;
                        }
                        else
                        {
                            flag = exactMatchesOnly;
                            if (flag)
                            {
                                SqlTable table = select.GetTable();
                                // A '*' anywhere, or a ',' or '.' after the first character, makes
                                // the name a pattern rather than a single table, so a VIEW
                                // descriptor is built instead of being looked up. For example,
                                // "logs-*" becomes a view, while ".x" has its '.' at index 0 and
                                // is looked up.
                                flag = table.GetName().IndexOf('*') >= 0 || table.GetName().IndexOf(',') > 0 || table.GetName().IndexOf('.') > 0;
                                TableInfo tableInfo;
                                if (flag)
                                {
                                    tableInfo = new TableInfo("CData", "Elasticsearch", table.GetName(), "VIEW", null, null, false, null);
                                }
                                else
                                {
                                    tableInfo = DataConnectionHelper.ListTableInfo(connection, table.GetCatalog(), table.GetSchema(), select.GetTableName(), true, false);
                                }
                                ColumnInfoCollection columns = DataConnectionHelper.ListColumnSet(connection, tableInfo.GetCatalogName(), tableInfo.GetSchemaName(), tableInfo.GetTableName());
                                ElasticQueryBuilder builder = new ElasticQueryBuilder();
                                // The server version passed in is sf applied to the connection's
                                // "_esversion" property and
                                // ElasticsearchConnection2.DefaultVersion.
                                builder.SetServerVersion(StringUtil.sf(connection.GetConnectionProperty("_esversion"), ElasticsearchConnection2.DefaultVersion));
                                // The same evaluation object is given to the builder and to the
                                // connection before r and d run over the select and its columns.
                                builder.x(evaluation);
                                evaluation.SetConnection(connection);
                                builder.r(select, columns);
                                builder.d(select, null, columns);
                            }
                        }
                    }
                }
                result = evaluation;
            }
            return result;
        }

        /// <summary>
        /// Insert, update and delete are never supported, so the result is always None.
        /// </summary>
        public IQueryEvaluationResult CanExecuteCUD(SQLQuery query)
        {
            ElasticsearchEvaluationResult evaluation = new ElasticsearchEvaluationResult();
            evaluation.Status = ResultInfo.None;
            IQueryEvaluationResult result = evaluation;
            return result;
        }

        public IDataConnection GetConnection()
        {
            IDataConnection result = connection;
            return result;
        }

        public void SetConnection(IDataConnection dataConnection)
        {
            // Throws InvalidCastException for any IDataConnection that is not a DataConnection.
            connection = (DataConnection)dataConnection;
        }
    }
}

namespace SqlFunctions
{
    internal class QueryNode2
    {
        public int Priority;
        public string Label;
        public string Title;
        public string Prefix;
        public string Suffix;
        /// <summary>
        /// ParameterNames and ParameterValues are parallel: the value for the name at index i is at
        /// index i.
        /// </summary>
        public GrowList<string> ParameterNames;
        public GrowList<string> ParameterValues;
        private GrowList<QueryNode2> children;
        private string leadingText;
        private string trailingText;

        public QueryNode2() : this(0)
        {
        }

        public QueryNode2(int priority) : this(priority, "", "")
        {
        }

        public QueryNode2(int priority, string label, string title) : this(priority, label, title, "", "")
        {
        }

        private QueryNode2 parent = null;

        public QueryNode2(int priority, string label, string title, string prefix, string suffix)
        {
            Priority = priority;
            Label = label;
            Title = title;
            Prefix = prefix;
            Suffix = suffix;
            ParameterNames = new GrowList<string>();
            this.ParameterValues = new GrowList<string>();
            children = new GrowList<QueryNode2>();
            leadingText = "";
            trailingText = "";
        }

        public void AddParameter(string name, object value)
        {
            SetParameter(name, value, false);
        }

        /// <summary>
        /// Searches the names linearly. On a match it passes the new text and that index to
        /// ParameterValues.a and returns without appending, so names stay unique. The stored text
        /// is StringUtil.XR of the value, wrapped in double quotes when quoted is true. A null name
        /// throws on Equals once any parameter exists.
        /// </summary>
        public void SetParameter(string name, object value, bool quoted)
        {
            int index = 0;
            while (index < ParameterNames.I())
            {
                bool found = name.Equals(ParameterNames.W(index));
                if (found)
                {
                    this.ParameterValues.a((quoted ? "\"" : "") + StringUtil.XR(value) + (quoted ? "\"" : ""), index);
                    return;
                }
                index++;
            }
            ParameterNames.Add(name);
            this.ParameterValues.Add((quoted ? "\"" : "") + StringUtil.XR(value) + (quoted ? "\"" : ""));
        }

        public QueryNode2 GetParent()
        {
            QueryNode2 result = parent;
            return result;
        }

        /// <summary>
        /// Overwrites the child's parent, so full texts computed on the child from then on use this
        /// node's chain.
        /// </summary>
        public void AddChild(QueryNode2 child)
        {
            child.parent = this;
            children.Add(child);
        }

        public GrowList<QueryNode2> GetChildren()
        {
            GrowList<QueryNode2> result = children;
            return result;
        }

        /// <summary>
        /// Builds the leading text from the full trailing text of every ancestor followed by this
        /// node's own leading text. With a root trailing "a", a child trailing "b" and a grandchild
        /// leading "c", the grandchild gives "abc".
        /// </summary>
        public string GetFullLeadingText()
        {
            string result;
            bool isRoot = parent == null;
            if (isRoot)
            {
                result = leadingText;
            }
            else
            {
                result = parent.GetFullTrailingText() + leadingText;
            }
            return result;
        }

        public void SetLeadingText(string text)
        {
            leadingText = text;
        }

        /// <summary>
        /// Recurses up to the root and concatenates each trailing text from the root down to this
        /// node.
        /// </summary>
        public string GetFullTrailingText()
        {
            string result;
            bool isRoot = parent == null;
            if (isRoot)
            {
                result = trailingText;
            }
            else
            {
                result = parent.GetFullTrailingText() + trailingText;
            }
            return result;
        }

        public string GetTrailingText()
        {
            string result = trailingText;
            return result;
        }

        public void SetTrailingText(string text)
        {
            trailingText = text;
        }
    }
}
