/*
 * Generates insert, update and delete commands for an ElasticsearchDataAdapter: the
 * DbCommandBuilder base reads the select command's schema through GetSchemaTable and names
 * parameters @p0, @p1 and so on. Identifiers are wrapped in configured open and close strings,
 * with brackets and backslashes inside escaped by a backslash. The builder hooks the adapter's
 * RowUpdating event so the base class can supply generated commands during updates, and
 * DeriveParameters fills a command's parameters from procedure metadata.
 */
using System;
using System.Data;
using System.Data.Common;
using SqlFunctions;

namespace System.Data.CData.Elasticsearch {
  public class ElasticsearchCommandBuilder : DbCommandBuilder {
    public ElasticsearchCommandBuilder() : base() {  
      // The quote strings come from provider configuration, defaulting to "[" and "]".
      QuotePrefix = ProviderSetup.OptionBuilder.GetConfigAsString(global::EvdeFen.Sql.DbOptions.IdentifierOpenQuote, "[");
      QuoteSuffix = ProviderSetup.OptionBuilder.GetConfigAsString(global::EvdeFen.Sql.DbOptions.IdentifierCloseQuote, "]");
    }

    public ElasticsearchCommandBuilder(ElasticsearchDataAdapter dataAdapter) : this() {
      DataAdapter = dataAdapter;
    }

    public static void DeriveParameters(ElasticsearchCommand command) {
      if (command == null) {
        // The null check is wrapped like other provider errors; a non-null command has its whole
        // parameter collection replaced by FillDeriveParameters.
        throw ErrorMessages6.WrapProviderError(new ArgumentNullException("command"));
      }

      command.FillDeriveParameters();
    }

    protected override void ApplyParameterInfo(System.Data.Common.DbParameter parameter, DataRow dataRow, StatementType statementType, bool whereClause) {
    }

    public override string QuoteIdentifier(string unquoted) {
      // need to escape the quotes in the unquoted identifier
      unquoted = unquoted.Replace("\\", "\\\\").Replace("[", "\\[").Replace("]", "\\]");
      string quoted = QuotePrefix + unquoted + QuoteSuffix;
      return quoted;
    }

    public override string UnquoteIdentifier(string quoted) {
      if (string.IsNullOrEmpty(quoted))
      {
        return quoted;
      }
      // Only text starting with '[' is changed: the first and last characters are stripped and the
      // escapes are undone, so [a\]b] gives a]b; any other text is returned as is.
      if (quoted[0] == '[')
      {
        quoted = quoted.Substring(1, quoted.Length - 2);
        quoted = quoted.Replace("\\[", "[").Replace("\\]", "]").Replace("\\\\", "\\");
      }
      return quoted;
    }

    public new ElasticsearchDataAdapter DataAdapter {
      get {  return (ElasticsearchDataAdapter)base.DataAdapter;  }
      set {  base.DataAdapter = value;  }
    }

    public new ElasticsearchCommand GetDeleteCommand() {
      return (ElasticsearchCommand)base.GetDeleteCommand();
    }
    public new ElasticsearchCommand GetDeleteCommand(bool useColumnsForParameterNames) {
      return (ElasticsearchCommand)base.GetDeleteCommand(useColumnsForParameterNames);
    }

    public new ElasticsearchCommand GetInsertCommand() {
      return (ElasticsearchCommand)base.GetInsertCommand();
    }
    public new ElasticsearchCommand GetInsertCommand(bool useColumnsForParameterNames) {
      return (ElasticsearchCommand)base.GetInsertCommand(useColumnsForParameterNames);
    }

    protected override string GetParameterName(int ordinal) {
      // Ordinal 3 gives "@p3"; placeholders in the generated SQL use the same names, so the text
      // and the parameter collection match.
      return "@p" + ordinal;
    }

    protected override string GetParameterName(string name) {
      return "@" + name;
    }

    protected override string GetParameterPlaceholder(int ordinal) {
      return GetParameterName(ordinal);
    }

    protected override DataTable GetSchemaTable(System.Data.Common.DbCommand srcCommand) {

      // SchemaOnly with KeyInfo asks for column and key metadata without rows, and the reader is
      // closed in finally even if GetSchemaTable throws.
      IDataReader dataReader = srcCommand.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo);

      try {
          return dataReader.GetSchemaTable();
      } finally {
          dataReader.Close();
      }
    }

    public new ElasticsearchCommand GetUpdateCommand() {
      return (ElasticsearchCommand)base.GetUpdateCommand();
    }
    public new ElasticsearchCommand GetUpdateCommand(bool useColumnsForParameterNames) {
      return (ElasticsearchCommand)base.GetUpdateCommand(useColumnsForParameterNames);
    }

    protected override void SetRowUpdatingHandler(System.Data.Common.DbDataAdapter adapter) {
      // The base class calls this with the old adapter while it is still assigned and with the new
      // one before assignment, so the handler comes off the old adapter and goes onto the new one.
      if (adapter == base.DataAdapter) {
        ((ElasticsearchDataAdapter)adapter).RowUpdating -= new RowUpdatingEventHandler(OnRowUpdatingHandler);
      } else {
        ((ElasticsearchDataAdapter)adapter).RowUpdating += new RowUpdatingEventHandler(OnRowUpdatingHandler);
      }
    }

    private void OnRowUpdatingHandler(object sender, System.Data.Common.RowUpdatingEventArgs e) {
      RowUpdatingHandler(e);
    }

    public override ConflictOption ConflictOption {
      get {
        // Reads always return OverwriteChanges.
        return System.Data.ConflictOption.OverwriteChanges;
      }
    }
  }
}
