using System;

using RedshiftProvider;using EvdeFen.Sql;using System.Data;using System.Collections;using System.Collections.Generic;using System.Text;
namespace RedshiftProvider
{
    /// <summary>
    /// Result set for pgsql.
    /// </summary>
    internal abstract class ResultSetBase : EvdeFen.Sql.IResultSet
    {
        #region Instance fields

        /// <summary>
        /// Column metadata.
        /// </summary>
        private MetaInfo[] metadata;
        /// <summary>
        /// A stuff for reading result.
        /// </summary>
        private IChainCursor cursor;
        /// <summary>
        /// The connection that refer to this object.
        /// </summary>
        private RedshiftConnection2 connection;
        /// <summary>
        /// Current row.
        /// </summary>
        private ItemList<Object> currentRow;
        /// <summary>
        /// A flag whether the read all record.
        /// </summary>
        private bool completed;
        /// <summary>
        /// A flag whether the data absorbing is finished.
        /// </summary>
        private bool prefetchDone;
        /// <summary>
        /// Number of rows affected.
        /// </summary>
        private Int32 rowsAffected;
        #endregion
        #region Virtual methods
        /// <summary>
        /// Create a reader.
        /// </summary>
        /// <param name="options">Fetch options</param>
        /// <param name="isAsync">Asynchronous flag</param>
        /// <param name="sendOutput">Output flag</param>
        /// <returns>Reader</returns>
        protected internal abstract IChainCursor CreateFetchOperation(DataReaderOptions options, Boolean isAsync, Boolean sendOutput);

        /// <summary>
        /// Call back function reading a result.
        /// </summary>
        protected internal abstract void OnRun();

        /// <summary>
        /// Pseudo execute method. Some data sources does not have a result set. In that case this method may be used.
        /// </summary>
        /// <param name="words">Operation string</param>
        /// <param name="error">Error string</param>
        /// <returns>Update count</returns>
        protected internal abstract Int32 ExecuteCommand(String[] words, String error);

        #endregion
        #region Instance methods
        /// <summary>
        /// Cache of this result set.
        /// </summary>
        private readonly ItemList<ItemList<Object>> rows = new ItemList<ItemList<Object>>();
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="connection">Connection</param>
        protected internal ResultSetBase(RedshiftConnection2 connection)
        {
            this.connection = connection;
        }

        /// <summary>
        /// Convert hex numbers on pgsql.
        /// </summary>
        /// <param name="str">Hex number with prefix '\x'.</param>
        /// <returns>Bytes</returns>
        private static Byte[] HexToBytes(string str)
        {
            // The "\x" prefix is optional. The rest is read two characters at a time, so "\x0aff"
            // gives the bytes 0x0A and 0xFF.
            String text = (!str.StartsWith("\\x")) ? str : str.Substring(2);
            Int32 length = text.Length;
            // An odd-length string makes the last Substring(num, 2) throw, and a character that is
            // not a hex digit makes ToByte throw.
            Byte[] array = new Byte[length / 2];
            for (Int32 num = 0; num < length; num += 2)
            {
                array[num / 2] = System.Convert.ToByte(text.Substring(num, 2), 16);
            }
            return array;
        }
        /// <summary>
        /// Trim leading and trailing characters that are not part of a number.
        /// </summary>
        /// <param name="value">Numeric string.</param>
        /// <returns>Trimed numeric string.</returns>
        private static String TrimNumber(String value)
        {
            Int32 num = 0;
            Boolean flag = true;
            // This scan skips leading characters until it reaches a digit, sign, comma or period;
            // continue leaves the loop because flag is then false.
            while (flag && num < value.Length)
            {
                Char c = value[num];
                switch (c)
                {
                    case '+':
                    case ',':
                    case '-':
                    case '.':
                    case '0':
                    case '1':
                    case '2':
                    case '3':
                    case '4':
                    case '5':
                    case '6':
                    case '7':
                    case '8':
                    case '9':
                        {
                            flag = false;
                            continue;
                        }
                }
                num++;
            }
            Int32 num2 = num;
            num = value.Length - 1;
            flag = true;
            // The backward scan stops at index 1, so a value whose only numeric character is at
            // index 0 gives an empty result. For example, "$12.50 " gives "12.50".
            while (flag && num > 0)
            {
                Char c = value[num];
                switch (c)
                {
                    case '+':
                    case ',':
                    case '-':
                    case '.':
                    case '0':
                    case '1':
                    case '2':
                    case '3':
                    case '4':
                    case '5':
                    case '6':
                    case '7':
                    case '8':
                    case '9':
                        {
                            flag = false;
                            continue;
                        }
                }
                num--;
            }
            // The end position is one past the last numeric character, which makes it exclusive.
            Int32 num3 = num + 1;
            return StringUtil3.x(value, num2, num3);
        }
        /// <summary>
        /// Execute limitted reader.
        /// </summary>
        internal void Run()
        {
            this.OnRun();
        }
        /// <summary>
        /// Execute reader.
        /// </summary>
        /// <param name="isAsync">Asynchronous flag</param>
        /// <param name="sendOutput">Output flag</param>
        internal void Reopen(Boolean isAsync, Boolean sendOutput)
        {
            Close();
            lock (this.rows)
            {
                this.completed = false;
            }
            this.cursor = this.CreateFetchOperation(DataReaderOptions.Rewind, isAsync, sendOutput);
        }
        /// <summary>
        /// Get the connection of this result set.
        /// </summary>
        /// <returns>Connection</returns>
        protected internal RedshiftConnection2 GetConnection()
        {
            return this.connection;
        }
        /// <summary>
        /// Scroll backward is not supported.
        /// </summary>
        /// <returns>False</returns>
        public Boolean Previous()
        {
            return false;
        }
        /// <summary>
        /// Scroll forward.
        /// </summary>
        /// <returns>This result set has was moved to next record.</returns>
        public Boolean Next()
        {
            // FetchAvailable may block and wait for the protocol thread, so it is called before
            // the buffer lock is taken here.
            if (this.FetchAvailable())
            {
                Boolean result;
                lock (this.rows)
                {
                    // Rows are used from the front of the buffer, so they come out in the order
                    // the server sent them.
                    this.currentRow = this.rows.cY(0);
                    this.rows.RemoveAt(0);
                    result = true;
                }
                return result;
            }
            this.currentRow = null;
            // When the rows run out, the statement is unregistered from the connection; after
            // that, Next keeps returning false unless the result set is reopened.
            this.GetConnection().UnregisterStatement(this);
            return false;
        }
        /// <summary>
        /// Restart reading when the position is -1, then check for a record.
        /// </summary>
        /// <param name="row">Row position</param>
        /// <returns>True if a record is available.</returns>
        public Boolean Absolute(Int32 row)
        {
            // Only -1 restarts the read. Any other position just reports whether a row is buffered
            // and does not move the cursor.
            if (row == -1)
            {
                if (this.cursor != null)
                {
                    // The reopened read keeps the asynchronous and output settings of the previous
                    // request.
                    this.Reopen(this.cursor.GetHandler().GetRequest().IsAsync(), this.cursor.GetHandler().GetRequest().ShouldSendOutput());
                }
                else
                {
                    this.Reopen(false, false);
                }
            }
            return this.FetchAvailable();
        }
        /// <summary>
        /// Close this result set.
        /// </summary>
        public void Close()
        {
            lock (this.rows)
            {
                // A read that is not finished but has rows waiting counts as cancelled, so the
                // statements are released. If it has no rows, Close returns early and keeps the
                // state.
                if (!this.completed)
                {
                    if (!this.FetchAvailable())
                    {
                        return;
                    }
                    ProtocolRunner.LogLine(2, this.GetConnection(), "Result set has been canceled.");
                    this.GetConnection().ReleaseStatements();
                }
                // The buffered rows are dropped only after the cancellation handling above has
                // run.
                this.currentRow = null;
                this.rows.Clear();
            }
        }
        /// <summary>
        /// Get meta data.
        /// </summary>
        /// <returns>Column metadata</returns>
        public ColumnInfo[] GetMetadata()
        {
            return this.metadata;
        }
        /// <summary>
        /// Get data internal.
        /// </summary>
        /// <param name="index">Field index.</param>
        /// <returns>Raw value</returns>
        public object GetRawValue(int index)
        {
            // The index is checked against the column count, but currentRow is not null-checked
            // here; GetValue checks it before calling.
            return (index < 0 || index >= this.GetColumnCount()) ? null : this.currentRow.cY(index);
        }
        /// <summary>
        /// Get field value.
        /// </summary>
        /// <param name="index">Field index.</param>
        /// <returns>Value</returns>
        public object GetValue(Int32 index)
        {
            // This uses the column's declared type; passing -99 instead returns the raw value with
            // no conversion.
            return (index < 0 || index >= this.GetColumnCount()) ? null : this.GetValue(index, this.GetMetadata()[index].GetDataType());
        }
        /// <summary>
        /// Get field value.
        /// </summary>
        /// <param name="index">Field index.</param>
        /// <param name="dataType">Data type.</param>
        /// <returns>Value.</returns>
        public Object GetValue(Int32 index, Int32 dataType)
        {
            ItemList<Object> row = this.currentRow;
            if (row == null)
            {
                return null;
            }
            if (index < 0)
            {
                #region Invalid  index value.
                return null;
                #endregion
            }
            if (index >= this.GetColumnCount())
            {
                #region Index is too large.
                return null;
                #endregion
            }
            Object value = this.GetRawValue(index);
            if (value == null)
            {
                #region Has NULL value.
                return value;
                #endregion
            }
            if (dataType == -99)
            {
                #region Not defined data type type.
                return value;
                #endregion
            }
            ColumnInfo[] columns = this.GetMetadata();
            ColumnInfo columnInfo = columns[index];
            // String-to-string access skips conversion, but blank-padded character types are
            // passed through StringHelper.Co first.
            if (dataType == 16 && columnInfo.GetDataType() == 16)
            {
                #region There is no need to convert the value if the column data type is same.
                Object obj;
                if (value is String && ((obj = columnInfo.GetExtraInfo("native type")) != null && (obj.Equals("bpchar") || obj.Equals("character"))))
                {
                    return StringHelper.Co((String)value);
                }
                return value;
                #endregion
            }
            Int32 num = columnInfo.GetScale();
            // The value is turned into text using the connection's conversion options before any
            // type-specific handling.
            String text = System.Convert.ToString(value, this.connection.GetConversionOptions().o());
            if (text == null)
            {
                return null;
            }
            if (PgTypeConverter.IsNumericColumn(columnInfo))
            {
                // When the column has the scale marker, the scale is taken from the digits after
                // the period. For example, "3.140" gives a scale of 3.
                if (num == TypeMapper.w(7))
                {
                    Int32 num2 = text.IndexOf('.');
                    if (num2 >= 0)
                    {
                        num = text.Length - num2 - 1;
                    }
                }
            }
            else if (PgTypeConverter.IsByteaColumn(columnInfo))
            {
                #region Binary native type
                Byte[] array = ResultSetBase.HexToBytes(text);
                // A dataType of 1 returns the decoded bytes. Any other type converts the bytes to
                // text before the final conversion.
                if (dataType == 1)
                {
                    #region Return raw data.
                    return array;
                    #endregion
                }
                text = this.connection.GetRowConversionOptions().lj(array);
                #endregion
            }
            else if (PgTypeConverter.IsIntervalColumn(columnInfo))
            {
                // Interval values are returned as text with no further conversion.
                return text;
            }
            else if (PgTypeConverter.IsMoneyColumn(columnInfo))
            {
                // Money text has its currency symbols trimmed off before numeric conversion.
                text = ResultSetBase.TrimNumber(text);
            }
            return this.connection.GetRowConversionOptions().u(text, dataType, num);
        }
        /// <summary>
        /// Get the number of columns.
        /// </summary>
        /// <returns>Column count</returns>
        public Int32 GetColumnCount()
        {
            // This throws if the metadata has not been set yet.
            return this.metadata.Length;
        }
        /// <summary>
        /// Get the number of rows affected.
        /// </summary>
        /// <returns>Rows affected</returns>
        public int GetRowsAffected()
        {
            return this.rowsAffected;
        }
        /// <summary>
        /// Page watchers are not used.
        /// </summary>
        /// <param name="watcher">Watcher</param>
        public void AddNextPageWatcher(EvdeFen.Sql.INextPageWatcher watcher)
        {
        }
        /// <summary>
        /// Set column metadata.
        /// </summary>
        /// <param name="columns">Column metadata</param>
        public void SetMetadata(MetaInfo[] columns)
        {
            this.metadata = columns;
        }
        /// <summary>
        /// Add a received row and wake up the reader.
        /// </summary>
        /// <param name="row">Row values</param>
        public void AddRow(ItemList<Object> row)
        {
            lock (this.rows)
            {
                // A row whose width does not match the metadata is logged and dropped, and the
                // waiting reader is not woken for it.
                if (this.metadata.Length != row.j())
                {
                    this.connection.LogMessage("Accepted row size is different", 4, new Object[0]);
                }
                else
                {
                    this.rows.Add(row);
                    // The pulse wakes the reader that is waiting in FetchAvailable.
                    ProtocolRunner.PulseWaiter(this.rows);
                }
            }
        }
        /// <summary>
        /// Mark the command as complete and store its update count.
        /// </summary>
        /// <param name="commandTag">Command completion text</param>
        /// <param name="error">Error text</param>
        public void ExecuteAndCount(String commandTag, String error)
        {
            // Only the first completion counts; later calls keep the first update count.
            if (!this.completed)
            {
                lock (this.rows)
                {
                    // The completed flag is set under the lock before the count is worked out, and
                    // the finally block always wakes the reader, even if ExecuteCommand throws.
                    this.completed = true;
                    try
                    {
                        this.rowsAffected = this.ExecuteCommand(StringHelper.uQ(commandTag, ' '), error);
                    }
                    finally
                    {
                        ProtocolRunner.PulseWaiter(this.rows);
                    }
                }
            }
        }
        /// <summary>
        /// Exit state of reading. Data reading is end.
        /// </summary>
        public void MarkPrefetchComplete()
        {
            if (!this.prefetchDone)
            {
                lock (this.rows)
                {
                    this.prefetchDone = true;
                }
            }
        }
        /// <summary>
        /// This method returns true when a row can be taken and false at the end of the data. Every
        /// path calls ValidateSession, which may throw on a broken session.
        /// </summary>
        private Boolean FetchAvailable()
        {
            lock (this.rows)
            {
                // Buffered rows are handed out first, before anything is checked for completion.
                if (this.rows.j() > 0)
                {
                    return this.connection.ValidateSession(true);
                }
                if (this.completed)
                {
                    return this.connection.ValidateSession(false);
                }
                // When a prefetch batch has ended but the command has not completed, the next
                // batch is pulled synchronously.
                if (this.prefetchDone)
                {
                    this.prefetchDone = false;
                    if (this.cursor != null)
                    {
                        this.cursor.RunSynchronous();
                    }
                }
                if (this.cursor != null && this.cursor.GetHandler().GetRequest().IsAsync())
                {
                    // The loop waits in steps of one unit, for at most the connection's timeout,
                    // and stops early when a row or the completion arrives.
                    Int32 i = this.GetConnection().GetTimeout();
                    while (!this.completed && this.rows.j() == 0 && i > 0 && this.connection.ValidateSession(true))
                    {
                        ProtocolRunner.WaitTimed(this.rows, 1);
                        i--;
                    }
                    // CheckTimeout is called with the remaining count, so running out of the wait
                    // budget is handled there.
                    ProtocolHandler<ProtocolRequest>.CheckTimeout(i);
                }
                if (this.rows.j() > 0)
                {
                    return this.connection.ValidateSession(true);
                }
            }
            // A second locked check catches rows that arrive after the first lock was released.
            lock (this.rows)
            {
                if (this.rows.j() > 0)
                {
                    return this.connection.ValidateSession(true);
                }
            }
            return this.connection.ValidateSession(false);
        }
        /// <summary>
        /// Cancel an unfinished read and discard the remaining rows.
        /// </summary>
        public void DrainRows()
        {
            // Draining happens only while the socket check d() returns true; otherwise this method
            // does nothing.
            Boolean flag = !this.connection.GetSocket().d();
            if (!flag)
            {
                if (this.completed)
                {
                    return;
                }
                // The query is cancelled through a new connection; the rows still on the wire are
                // then read and thrown away so the socket can be used again.
                this.connection.CancelQueryOnNewConnection();
                Int32 num = 0;
                try
                {
                    // Errors while discarding rows are swallowed, so the count logged afterwards
                    // may be only part of the total.
                    while (this.connection.GetSocket().d() && this.Next())
                    {
                        num++;
                    }
                }
                catch (System.Exception)
                {
                }
                ProtocolRunner.LogFormatted(2, this.connection, "Result set reading was canceled. {0} cached rows were cleaned.", num);
            }
        }

        /// <summary>
        /// NOTE:: dummy.
        /// </summary>
        /// <param name="values">Parameter values</param>
        public void ApplyParameters(String[] values)
        {
        }
        #endregion
    }
}
