using System;
using EvdeFen.Sql;using System.Data;using System.Collections;using System.Collections.Generic;using System.Text;using System.Text.RegularExpressions;
namespace RedshiftProvider
{
    /// <summary>
    /// Result set for sp
    /// </summary>
    internal abstract class StoredProcResultSet : ResultSetBase, EvdeFen.Sql.ISPResultSet
    {
        #region Instance fields

        /// <summary>
        /// Limit passed with the command.
        /// </summary>
        private Int32 limit;
        /// <summary>
        /// Query string.
        /// </summary>
        private String commandText;
        /// <summary>
        /// Parameter collection.
        /// </summary>
        private EvdeFen.Sql.QueryParameterCollection parameters;
        /// <summary>
        /// Column index by lower-case column name.
        /// </summary>
        private AliasDictionary<String, int> columnIndexes;
        #endregion
        #region Instance methods
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="connection">Connection</param>
        /// <param name="commandText">Query string</param>
        protected internal StoredProcResultSet(RedshiftConnection2 connection, String commandText) : this(connection, commandText, null, 0)
        {
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="connection">Connection</param>
        /// <param name="commandText">Query string</param>
        /// <param name="parameters">Parameter collection</param>
        /// <param name="limit">Limit passed with the command</param>
        protected internal StoredProcResultSet(RedshiftConnection2 connection, String commandText, EvdeFen.Sql.QueryParameterCollection parameters, Int32 limit) : base(connection)
        {
            // The limit is passed on to each CommandRequest, and the two-argument constructor sets
            // it to zero.
            this.commandText = commandText;
            this.parameters = parameters;
            this.limit = limit;
        }
        /// <summary>
        /// Set query string.
        /// </summary>
        /// <param name="commandText">Query string</param>
        protected internal void SetCommandText(String commandText)
        {
            this.commandText = commandText;
        }
        /// <summary>
        /// Get query string.
        /// </summary>
        /// <returns>Query string</returns>
        protected internal String GetCommandText()
        {
            return this.commandText;
        }
        /// <summary>
        /// Get the limit passed with the command.
        /// </summary>
        /// <returns>Limit</returns>
        protected internal Int32 GetConnection()
        {
            return this.limit;
        }
        /// <summary>
        /// Start the command and return its reader.
        /// </summary>
        /// <param name="options">Fetch options</param>
        /// <param name="isAsync">Asynchronous flag</param>
        /// <param name="sendOutput">Output flag</param>
        /// <returns>Reader</returns>
        protected internal override IChainCursor CreateFetchOperation(DataReaderOptions options, Boolean isAsync, Boolean sendOutput)
        {
            // base.GetConnection() is needed here, because this class's own GetConnection returns
            // the limit.
            return ProtocolRunner.Start(new CommandRequest(options, isAsync, sendOutput, this.commandText, base.GetConnection(), this, this.parameters, this.limit));
        }
        /// <summary>
        /// Build a one-row result from the given words.
        /// </summary>
        /// <param name="words">Row values</param>
        /// <param name="tableName">Table name</param>
        /// <param name="firstColumn">Name of the first column</param>
        private void BuildPseudoResult(String[] words, String tableName, String firstColumn)
        {
            // A pseudo result is built only when no real metadata has arrived, so a real result
            // set is never replaced.
            if (this.GetMetadata() == null)
            {
                EvdeFen.Sql.MetaInfo[] array = new EvdeFen.Sql.MetaInfo[words.Length];
                for (Int32 i = 0; i < words.Length; i++)
                {
                    // The first column gets the given name and the others are called Tip1, Tip2
                    // and so on. Every column has type 16 and a size of 100.
                    String text = (i == 0) ? firstColumn : ("Tip" + i);
                    array[i] = new EvdeFen.Sql.MetaInfo(i, "", "", tableName, tableName, text, text, 16, 0, 100, 0, 0, false, false, false, false, false, false, false, "", "", null);
                }
                this.SetMetadata(array);
                ItemList<Object> list = new ItemList<Object>();
                String[] array2 = words;
                for (Int32 j = 0; j < array2.Length; j++)
                {
                    String obj = array2[j];
                    list.Add(obj);
                }
                this.AddRow(list);
            }
        }
        /// <summary>
        /// The words are the completion tag split on spaces. A trailing number is the update count;
        /// for example, "UPDATE 5" gives 5.
        /// </summary>
        protected internal override Int32 ExecuteCommand(String[] words, String error)
        {
            try
            {
                if (words != null)
                {
                    this.BuildPseudoResult(words, "pseudo", "Operation");
                    if (words.Length > 1)
                    {
                        String text = words[words.Length - 1];
                        // IsMatch finds a digit anywhere in the text, so a last word with
                        // non-digits mixed in passes this check, and then Int32.Parse throws. The
                        // catch below turns that into 0.
                        Boolean flag = Regex.IsMatch(text, "\\d+");
                        if (flag)
                        {
                            #region; If have 2 or more operation words, the last word may be update count.
                            return Int32.Parse(words[words.Length - 1]);
                            #endregion
                        }
                    }
                    return 0;
                }
                // When there is no tag but there is an error, the error text becomes a one-row
                // pseudo result with a single Error column.
                if (error != null)
                {
                    #region; If error execute.
                    String[] errorWords = new String[]
                    {
                        error
                    };
                    this.BuildPseudoResult(errorWords, "pseudo", "Error");
                    return 0;
                    #endregion
                }
                // Empty metadata lets GetColumnCount return 0 and not throw.
                if (this.GetMetadata() == null)
                {
                    this.SetMetadata(new EvdeFen.Sql.MetaInfo[0]);
                }
            }
            catch (System.Exception)
            {
            }
            return 0;
        }
        /// <summary>
        /// There is no output parameter result for pgsql.
        /// </summary>
        /// <returns>Empty array</returns>
        public EvdeFen.Sql.SpParameterInfo[] GetOutputParameters()
        {
            return new EvdeFen.Sql.SpParameterInfo[0];
        }
        /// <summary>
        /// Get output parameter value.
        /// </summary>
        /// <param name="name">Column name</param>
        /// <param name="dataType">Data type</param>
        /// <returns>Value</returns>
        public object GetOutputValue(string name, int dataType)
        {
            // Empty names return null before the lookup.
            if (StringHelper.Ro(name))
            {
                return null;
            }
            if (this.columnIndexes == null)
            {
                // The name index is built once, on first use, from the metadata at that moment,
                // and later metadata changes are not reflected in it.
                this.columnIndexes = new AliasDictionary<String, Int32>();
                Int32 num = 0;
                ColumnInfo[] array = this.GetMetadata();
                for (Int32 i = 0; i < array.Length; i++)
                {
                    ColumnInfo columnInfo = array[i];
                    this.columnIndexes.R(columnInfo.GetColumnName().ToLower(), num);
                    num++;
                }
            }
            // A name that is not present is looked up through AliasDictionary.R; what happens for
            // a missing key depends on that method.
            return this.GetValue(this.columnIndexes.R(name.ToLower()), dataType);
        }
        /// <summary>
        /// Get return value.
        /// </summary>
        /// <param name="dataType">Data type</param>
        /// <returns>Value</returns>
        public object GetReturnValue(Int32 dataType)
        {
            // Type 13 returns the result set itself, not a value from it. Any other type reads the
            // first column of the current row.
            return (dataType == 13) ? ((object)this) : this.GetValue(0, dataType);
        }
        #endregion
    }
}
