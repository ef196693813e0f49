/*
 * Data adapter that keeps four command slots (select, insert, update and delete) in private fields
 * and exposes each as a typed property and an IDbDataAdapter property backed by the same field.
 * Row updating and updated events are stored in the component's Events list under two static keys.
 * The On* methods fire them with the typed event args that the Create* methods build.
 * GetConnection picks the connection from the first command that has one.
 */
using System;
using System.Data;
using System.Data.Common;
using System.ComponentModel;
using System.Security.Permissions;
using MongoDbProvider;

namespace System.Data.CData.MongoDB {
  /// <summary>
  /// Adds nothing to the base args; used so created events carry a provider-specific type.
  /// </summary>
  sealed class TemplateRowUpdatingEventArgs : RowUpdatingEventArgs {
    public TemplateRowUpdatingEventArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping) : base(row, command, statementType, tableMapping) { }
  }

  sealed class TemplateRowUpdatedEventArgs : RowUpdatedEventArgs {
    public TemplateRowUpdatedEventArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping) : base(row, command, statementType, tableMapping) { }
  }


  /// <summary>
  /// Represents a set of data commands and a database connection that are used to fill the data source and update the data source with <see cref="MongoDBDataAdapter" />. This class cannot be inherited.
  /// </summary>
  [ToolboxItem("System.Data.CData.MongoDB.MongoDBDataAdapterToolboxItem, System.Data.CData.MongoDB.Designer, Version=20.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
  [Designer("System.Data.CData.MongoDB.MongoDBDataAdapterDesigner, System.Data.CData.MongoDB.Designer, Version=20.0.0.40, Culture=neutral, PublicKeyToken=f57f3fbecba6b076")]
  public class MongoDBDataAdapter : DataAdapterBase, IDbDataAdapter, IDataAdapter {

    #region Member Variables


    /// <summary>
    /// Each slot starts null and is set only through constructors or the properties.
    /// </summary>
    private MongoDBCommand selectCommand;
    private MongoDBCommand insertCommand;
    private MongoDBCommand updateCommand;
    private MongoDBCommand deleteCommand;

    #endregion Member Variables

    #region Properties
    [Editor(typeof(AboutMongoDBConnectionTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [DefaultValue("CData ADO.NET Provider for MongoDB 2020 - www.cdata.com")]
    [Description("Information about the component. Click to visit the product web page.")]
    [ParenthesizePropertyName(true)]
    public string About {
      get {
        return "CData ADO.NET Provider for MongoDB 2020 [Build 7524]";
      }
      set {
      }
    }

    #endregion Properties

    #region Constructors

    public MongoDBDataAdapter() {
    }

    public MongoDBDataAdapter(MongoDBCommand command) {
      selectCommand = command;
    }

    /// <summary>
    /// Only the select command is created; the other slots stay null.
    /// </summary>
    public MongoDBDataAdapter(String commandText, MongoDBConnection connection) {
      selectCommand = new MongoDBCommand(commandText, connection);
    }

    public MongoDBDataAdapter(String commandText, String connectionString)  {
      // Creates a new connection from the string but does not open it.
      selectCommand = new MongoDBCommand(commandText, new MongoDBConnection(connectionString));
    }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// Storage and checking of the batch size are left to the inherited helpers.
    /// </summary>
    public override int UpdateBatchSize {
      get { return GetUpdateBatchSize(); }
      set { SetUpdateBatchSize(value); }
    }

    /// <summary>
    /// Hides the inherited member to give typed access; the typed and interface properties share
    /// one field.
    /// </summary>
    public new MongoDBCommand SelectCommand {
      get { return this.selectCommand; }
      set { this.selectCommand = value; }
    }

    IDbCommand IDbDataAdapter.SelectCommand {
      get { return this.selectCommand; }
      // Assigning a command of another type throws InvalidCastException; null is stored as null.
      set { this.selectCommand = (MongoDBCommand)value; }
    }

    public new MongoDBCommand InsertCommand {
      get { return this.insertCommand; }
      set { this.insertCommand = value; }
    }

    IDbCommand IDbDataAdapter.InsertCommand {
      get { return this.insertCommand; }
      set { this.insertCommand = (MongoDBCommand)value; }
    }

    public new MongoDBCommand UpdateCommand {
      get { return this.updateCommand; }
      set { this.updateCommand = value; }
    }

    IDbCommand IDbDataAdapter.UpdateCommand {
      get { return this.updateCommand; }
      set { this.updateCommand = (MongoDBCommand)value; }
    }

    public new MongoDBCommand DeleteCommand {
      get { return this.deleteCommand; }
      set { this.deleteCommand = value; }
    }

    IDbCommand IDbDataAdapter.DeleteCommand {
      get { return this.deleteCommand; }
      set { this.deleteCommand = (MongoDBCommand)value; }
    }

    #endregion Properties

    #region Methods

    protected override RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping) {
      return new TemplateRowUpdatedEventArgs(dataRow, command, statementType, tableMapping);
    }

    protected override RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping)
    {
      return new TemplateRowUpdatingEventArgs(dataRow, command, statementType, tableMapping);
    }

    protected override void OnRowUpdating(RowUpdatingEventArgs value) {
      // Looks the handler list up by the same key the RowUpdating accessor adds to; with no
      // subscriber or null args nothing runs.
      RowUpdatingEventHandler handler = (RowUpdatingEventHandler)this.Events[EventRowUpdating];
      if ((null != handler) && (null != value)) {
        handler(this, (RowUpdatingEventArgs)value);
      }
    }

    protected override void OnRowUpdated(RowUpdatedEventArgs value) {
      RowUpdatedEventHandler handler = (RowUpdatedEventHandler)this.Events[EventRowUpdated];
      if ((null != handler) && (null != value)) {
        handler(this, (RowUpdatedEventArgs)value);
      }
    }

    /// <summary>
    /// Checks select, insert, update and delete in that order, e.g. with only an update command
    /// holding a connection, that connection is returned; null if none has one.
    /// </summary>
    protected override CDataConnection GetConnection() {
      if (this.selectCommand != null && this.selectCommand.Connection != null) {
        return this.selectCommand.Connection;
      }
      if (this.insertCommand != null && this.insertCommand.Connection != null) {
        return this.insertCommand.Connection;
      }
      if (this.updateCommand != null && this.updateCommand.Connection != null) {
        return this.updateCommand.Connection;
      }
      if (this.deleteCommand != null && this.deleteCommand.Connection != null) {
        return this.deleteCommand.Connection;
      }
      return null;
    }

    #endregion Methods

    #region Events

    /// <summary>
    /// Static, so the keys are shared by all adapters; their distinct identities keep the two
    /// handler lists apart in each instance's Events.
    /// </summary>
    private static readonly object EventRowUpdated = new object();
    private static readonly object EventRowUpdating = new object();



    /// <summary>
    /// Hides the inherited event so handlers land in Events under the key OnRowUpdating reads.
    /// </summary>
    public new event RowUpdatingEventHandler RowUpdating {
      add { Events.AddHandler(EventRowUpdating, value); }
      remove { Events.RemoveHandler(EventRowUpdating, value); }
    }

    public new event RowUpdatedEventHandler RowUpdated {
      add { Events.AddHandler(EventRowUpdated, value); }
      remove { Events.RemoveHandler(EventRowUpdated, value); }
    }

    #endregion Events
  }
}
