/*
 * Produces INSERT, UPDATE and DELETE MongoDBCommand objects for a MongoDBDataAdapter through
 * DbCommandBuilder, supplying the provider's identifier quoting, "@"-prefixed parameter names and
 * a schema query. The quote characters are read from configuration at construction.
 * DeriveParameters forwards to MongoDBCommand.FillDeriveParameters. Attaching an adapter hooks its
 * RowUpdating event through SetRowUpdatingHandler, so the base builder can supply generated
 * commands during updates.
 */
using System.Data;
using System.Data.Common;

namespace System.Data.CData.MongoDB {
  public class MongoDBCommandBuilder : DbCommandBuilder {
    /// <summary>
    /// The quote characters come from the IdentifierOpenQuote and IdentifierCloseQuote options and
    /// default to [ and ].
    /// </summary>
    public MongoDBCommandBuilder() {
      QuotePrefix = MongoDbProvider.ConfigAccess.R.GetConfigAsString (global::EvdeFen.Sql.DbOptions.IdentifierOpenQuote, "[");
      QuoteSuffix = MongoDbProvider.ConfigAccess.R.GetConfigAsString (global::EvdeFen.Sql.DbOptions.IdentifierCloseQuote, "]");
    }

    public MongoDBCommandBuilder(MongoDBDataAdapter dataAdapter)
      : this() {
      DataAdapter = dataAdapter;
    }

    /// <summary>
    /// A null command throws the wrapped ArgumentNullException. Otherwise the command's existing
    /// parameters are replaced by the ones read from the schema.
    /// </summary>
    public static void DeriveParameters(MongoDBCommand command) {
      if (command == null) {
        throw MongoDbProvider.ErrorFactory.WrapException(new ArgumentNullException("command"));
      }

      command.FillDeriveParameters();
    }

    protected override void ApplyParameterInfo(DbParameter parameter, DataRow dataRow, StatementType statementType, bool whereClause) {
    }

    /// <summary>
    /// Backslashes are escaped first so that the backslashes added for brackets aren't doubled.
    /// Example with the default quotes: a]b becomes a\]b and then [a\]b].
    /// </summary>
    public override string QuoteIdentifier(string unquoted) {
        unquoted = unquoted.Replace("\\", "\\\\").Replace("[", "\\[").Replace("]", "\\]");
        string quoted = QuotePrefix + unquoted + QuoteSuffix;
        return quoted;
    }

    /// <summary>
    /// Only text that starts with [ is unquoted: the first and last characters are dropped and the
    /// escapes undone, so [a\]b] gives a]b. Null, empty and other text are returned unchanged.
    /// </summary>
    public override string UnquoteIdentifier(string quoted) {
        if (string.IsNullOrEmpty(quoted)) {
            return quoted;
        }
        if (quoted[0] == '[') {
          quoted = quoted.Substring(1, quoted.Length-2);
          quoted = quoted.Replace("\\[", "[").Replace("\\]", "]").Replace("\\\\", "\\");
        }
        return quoted;
    }

    public new MongoDBDataAdapter DataAdapter {
      get {
        MongoDBDataAdapter adapter = (MongoDBDataAdapter)base.DataAdapter;
        return adapter;
      }
      set {
        base.DataAdapter = value;
      }
    }

    public new MongoDBCommand GetDeleteCommand() {
      MongoDBCommand command = (MongoDBCommand)base.GetDeleteCommand();
      return command;
    }

    public new MongoDBCommand GetDeleteCommand(bool useColumnsForParameterNames) {
      MongoDBCommand command = (MongoDBCommand)base.GetDeleteCommand(useColumnsForParameterNames);
      return command;
    }

    public new MongoDBCommand GetInsertCommand() {
      MongoDBCommand command = (MongoDBCommand)base.GetInsertCommand();
      return command;
    }

    public new MongoDBCommand GetInsertCommand(bool useColumnsForParameterNames) {
      MongoDBCommand command = (MongoDBCommand)base.GetInsertCommand(useColumnsForParameterNames);
      return command;
    }

    protected override string GetParameterName(int ordinal) {
      string name = "@p" + ordinal;
      return name;
    }

    protected override string GetParameterName(string name) {
      string pName = "@" + name;
      return pName;
    }

    protected override string GetParameterPlaceholder(int ordinal) {
      string placeHolder = GetParameterName(ordinal);
      return placeHolder;
    }

    /// <summary>
    /// Runs the source command with SchemaOnly and KeyInfo; the reader is closed in finally even
    /// when GetSchemaTable throws.
    /// </summary>
    protected override DataTable GetSchemaTable(DbCommand srcCommand) {
      IDataReader idataReader = srcCommand.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo);
      try
      {
        return idataReader.GetSchemaTable();
      }
      finally
      {
        idataReader.Close();
      }
    }

    public new MongoDBCommand GetUpdateCommand() {
      MongoDBCommand command = (MongoDBCommand)base.GetUpdateCommand();
      return command;
    }

    public new MongoDBCommand GetUpdateCommand(bool useColumnsForParameterNames) {
      MongoDBCommand command = (MongoDBCommand)base.GetUpdateCommand(useColumnsForParameterNames);
      return command;
    }

    /// <summary>
    /// Detaches the handler when the adapter is already the current one and attaches it otherwise,
    /// so one method serves both releasing an old adapter and hooking up a new one.
    /// </summary>
    protected override void SetRowUpdatingHandler(DbDataAdapter adapter) {
      if (adapter == base.DataAdapter) {
        ((MongoDBDataAdapter)adapter).RowUpdating -= new RowUpdatingEventHandler(this.OnRowUpdatingHandler);
      }
      else {
        ((MongoDBDataAdapter)adapter).RowUpdating += new RowUpdatingEventHandler(this.OnRowUpdatingHandler);
      }
    }

    private void OnRowUpdatingHandler(object sender, RowUpdatingEventArgs e) {
      RowUpdatingHandler(e);
    }

    /// <summary>
    /// The getter ignores any value that was set and always reports OverwriteChanges, so generated
    /// UPDATE and DELETE statements match rows by primary key only.
    /// </summary>
    public override ConflictOption ConflictOption {
      get {
        return ConflictOption.OverwriteChanges;
      }
    }
  }
}
