/*
 * Adapts the provider's commands to the ADO.NET data adapter model. Four private fields hold the
 * select, insert, update and delete commands. The typed properties and the explicit IDbDataAdapter
 * properties both read and write those same fields. Row update notifications are stored in the
 * component's Events list under two static keys: the event accessors add and remove handlers, and
 * the On methods invoke them. GetConnection finds a connection by checking the commands in a fixed
 * priority order.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using SqlFunctions;

namespace System.Data.CData.Snowflake
{
    [ToolboxItem("System.Data.CData.Snowflake.SnowflakeDataAdapterToolboxItem, System.Data.CData.Snowflake.Designer, Version=19.0.0.40, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf")]
    [Designer("System.Data.CData.Snowflake.SnowflakeDataAdapterDesigner, System.Data.CData.Snowflake.Designer, Version=19.0.0.40, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf")]
    public class SnowflakeDataAdapter : BatchDataAdapter, IDbDataAdapter, IDataAdapter
    {
        [Description("Information about the component. Click to visit the product web page.")]
        [ParenthesizePropertyName(true)]
        [Editor(typeof(AboutSnowflakeConnectionTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [DefaultValue("CData ADO.NET Provider for Snowflake 2019 - www.cdata.example")]
        public string About
        {
            get { return "CData ADO.NET Provider for Snowflake 2019 [Build 7207]"; }
            // The setter discards any assigned value, so the getter's fixed text is always what is
            // read back.
            set { }
        }

        /// <summary>
        /// These private object instances serve only as unique keys into the inherited Events list,
        /// and using one per event keeps RowUpdating and RowUpdated handlers apart.
        /// </summary>
        private static readonly object EventRowUpdated = new object();
        private static readonly object EventRowUpdating = new object();

        /// <summary>
        /// All four commands start null, and only the constructors and the property setters assign
        /// them.
        /// </summary>
        private SnowflakeCommand selectCommand;
        private SnowflakeCommand insertCommand;
        private SnowflakeCommand updateCommand;
        private SnowflakeCommand deleteCommand;

        public SnowflakeDataAdapter()
        {
        }

        public SnowflakeDataAdapter(SnowflakeCommand command)
        {
            selectCommand = command;
        }

        public SnowflakeDataAdapter(string commandText, SnowflakeConnection connection)
        {
            selectCommand = new SnowflakeCommand(commandText, connection);
        }

        public SnowflakeDataAdapter(string commandText, string connectionString)
        {
            // A new connection is built from the string, so each adapter made this way gets its
            // own connection object, reachable only through SelectCommand.
            selectCommand = new SnowflakeCommand(commandText, new SnowflakeConnection(connectionString));
        }

        public override int UpdateBatchSize
        {
          // Both accessors defer to base helpers, so the batch size is stored and checked there,
          // not in this class.
          get { return GetBatchSize(); }
          set { SetBatchSize(value); }
        }

        public SnowflakeCommand SelectCommand
        {
            get { return selectCommand; }
            set { selectCommand = value; }
        }

        IDbCommand IDbDataAdapter.SelectCommand
        {
            get { return selectCommand; }
            // The cast throws InvalidCastException for any IDbCommand that is not a
            // SnowflakeCommand, while a null value passes the cast and clears the field.
            set { selectCommand = (SnowflakeCommand)value; }
        }

        public SnowflakeCommand InsertCommand
        {
            get { return insertCommand; }
            set { insertCommand = value; }
        }

        IDbCommand IDbDataAdapter.InsertCommand
        {
            get { return insertCommand; }
            set { insertCommand = (SnowflakeCommand)value; }
        }

        public SnowflakeCommand UpdateCommand
        {
            get { return updateCommand; }
            set { updateCommand = value; }
        }

        IDbCommand IDbDataAdapter.UpdateCommand
        {
            get { return updateCommand; }
            set { updateCommand = (SnowflakeCommand)value; }
        }

        public SnowflakeCommand DeleteCommand
        {
            get { return deleteCommand; }
            set { deleteCommand = value; }
        }

        IDbCommand IDbDataAdapter.DeleteCommand
        {
            get { return deleteCommand; }
            set { deleteCommand = (SnowflakeCommand)value; }
        }

        /// <summary>
        /// Returns the sealed template args type, so RowUpdated handlers receive a
        /// TemplateRowUpdatedEventArgs carrying the row, command, statement type and mapping
        /// unchanged.
        /// </summary>
        protected override RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
        {
            return new TemplateRowUpdatedEventArgs(dataRow, command, statementType, tableMapping);
        }

        protected override RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
        {
            return new TemplateRowUpdatingEventArgs(dataRow, command, statementType, tableMapping);
        }

        protected override void OnRowUpdating(RowUpdatingEventArgs value)
        {
            // Looks up the combined delegate stored under the RowUpdating key, which is null when
            // no handler was added or all were removed.
            RowUpdatingEventHandler handler = (RowUpdatingEventHandler)this.Events[EventRowUpdating];
            // The call is skipped when nobody listens or the args are null, so a null value never
            // reaches a handler.
            if ((null != handler) && (null != value))
                handler(this, value);
        }

        protected override void OnRowUpdated(RowUpdatedEventArgs value)
        {
            RowUpdatedEventHandler handler = (RowUpdatedEventHandler)this.Events[EventRowUpdated];
            if ((null != handler) && (null != value))
                handler(this, value);
        }

        /// <summary>
        /// Returns the connection of the first command that has one, checking select, insert,
        /// update and delete in that order. For example, with no select command and an insert
        /// command bound to a connection, the insert command's connection is returned. When none of
        /// the four has a connection, the result is null.
        /// </summary>
        protected override AdoConnection GetConnection()
        {
            if (selectCommand != null && selectCommand.Connection != null)
            {
                return selectCommand.Connection;
            }

            if (insertCommand != null && insertCommand.Connection != null)
            {
                return insertCommand.Connection;
            }

            if (updateCommand != null && updateCommand.Connection != null)
            {
                return updateCommand.Connection;
            }

            if (deleteCommand != null && deleteCommand.Connection != null)
            {
                return deleteCommand.Connection;
            }

            return null;
        }

        public event RowUpdatingEventHandler RowUpdating
        {
            // Handlers are combined per key in the Events list, so adding the same handler twice
            // makes it run twice.
            add { Events.AddHandler(EventRowUpdating, value); }
            remove { Events.RemoveHandler(EventRowUpdating, value); }
        }

        public event RowUpdatedEventHandler RowUpdated
        {
            add { Events.AddHandler(EventRowUpdated, value); }
            remove { Events.RemoveHandler(EventRowUpdated, value); }
        }
    }
}
