namespace System.Data.CData.Snowflake {
  /// <summary>
  /// Automatically generates single-table parameters for an instance of SnowflakeDataAdapter by setting the SelectCommand property.
  /// </summary>
  /// <remarks>The SnowflakeCommandBuilder requires a preexisting schema in order to perform insert, update, and delete operations.
  /// You should call DeriveParameters prior to execution of the command in order to have a paramterized query.</remarks>
  public class SnowflakeCommandBuilder : System.Data.Common.DbCommandBuilder {
	/// <summary>
	/// Initializes a new instance of the SnowflakeCommandBuilder class.
	/// </summary>
  public SnowflakeCommandBuilder() {
    QuotePrefix = SqlFunctions.ProviderConfiguration.ConfigReader.GetConfigAsString(global::EvdeFen.Sql.DbOptions.IdentifierOpenQuote, "[");
    QuoteSuffix = SqlFunctions.ProviderConfiguration.ConfigReader.GetConfigAsString(global::EvdeFen.Sql.DbOptions.IdentifierCloseQuote, "]");
  }

	/// <summary>
	/// Initializes a new instance of the SnowflakeCommandBuilder class.
	/// </summary>
	/// <param name="dataAdapter">The SnowflakeDataAdapter to use.</param>
  public SnowflakeCommandBuilder(SnowflakeDataAdapter dataAdapter) : this() {
    this.DataAdapter = dataAdapter;
  }

	/// <summary>
	/// Fills the SelectCommand.Parameters of the specified SnowflakeCommand with the schema of the corresponding table in the database.
	/// </summary>
	/// <param name="command">The SnowflakeCommand to be parameterized.</param>
	/// <exception cref="SnowflakeException">If database returned error message.</exception>
  public static void DeriveParameters(SnowflakeCommand command) {
    if (command == null)
      throw SqlFunctions.SnowflakeErrors.WrapException(new System.ArgumentNullException("command"));
    command.FillDeriveParameters();
  }

  protected override void ApplyParameterInfo(System.Data.Common.DbParameter parameter, DataRow dataRow, StatementType statementType, bool whereClause) {
  }

	/// <summary>
	/// Given an unquoted identifier in the correct catalog case, returns the correct quoted form of that identifier,
	/// including properly escaping any embedded quotes in the identifier.
	/// </summary>
	/// <param name="unquoted">The original unquoted identifier.</param>
	/// <returns></returns>
  public override string QuoteIdentifier(string unquoted) {
    unquoted = unquoted.Replace("\\", "\\\\").Replace("[", "\\[").Replace("]", "\\]");
    string retVal = this.QuotePrefix + unquoted + this.QuoteSuffix;
    return retVal;
  }

	/// <summary>
	/// Given a quoted identifier, returns the correct unquoted form of that identifier, including correctly un-escaping
	/// any embedded quotes in the identifier.
	/// </summary>
	/// <param name="quoted">The identifier that will have its embedded quotes removed.</param>
	/// <returns></returns>
  public override string UnquoteIdentifier(string quoted) {
    if (string.IsNullOrEmpty(quoted))
      return quoted;
    if (quoted[0] == '[') {
      quoted = quoted.Substring(1, quoted.Length - 2);
      quoted = quoted.Replace("\\[", "[").Replace("\\]", "]").Replace("\\\\", "\\");
    }
    return quoted;
  }

	/// <summary>
	/// Gets or sets a SnowflakeDataAdapter object for which SQL statements are automatically generated.
	/// </summary>
  public SnowflakeDataAdapter DataAdapter {
	  get { return (SnowflakeDataAdapter)base.DataAdapter; }
	  set {
      base.DataAdapter = value;
	  }
  }

  /// <summary>
  /// Gets the automatically generated SnowflakeCommand object required to perform deletions on the database.
  /// </summary>
  /// <returns>The automatically generated SnowflakeCommand object required to perform deletions.</returns>
  new public SnowflakeCommand GetDeleteCommand() {
    return (SnowflakeCommand)base.GetDeleteCommand();
  }


  new public SnowflakeCommand GetDeleteCommand(bool useColumnsForParameterNames) {
		return (SnowflakeCommand)base.GetDeleteCommand(useColumnsForParameterNames);
	}

  new public SnowflakeCommand GetInsertCommand() {
		return (SnowflakeCommand)base.GetInsertCommand();
	}


  new public SnowflakeCommand GetInsertCommand(bool useColumnsForParameterNames) {
		return (SnowflakeCommand)base.GetInsertCommand(useColumnsForParameterNames);
	}

  protected override string GetParameterName(int ordinal) {
    return "@p" + ordinal;
  }

  protected override string GetParameterName(string name) {
    return "@" + name;
  }

  protected override string GetParameterPlaceholder(int ordinal) {
    return GetParameterName(ordinal);
  }

  protected override DataTable GetSchemaTable(System.Data.Common.DbCommand srcCommand) {
    // quickest way to get a schema table for a given result-set
    IDataReader reader = srcCommand.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo);
    try {
      DataTable schema = reader.GetSchemaTable();
      return schema;
    } finally {
      reader.Close();
    }
  }

  /// <summary>
  /// Gets the automatically generated SnowflakeCommand object required to perform updates on the database.
  /// </summary>
	new public SnowflakeCommand GetUpdateCommand() {
		return (SnowflakeCommand)base.GetUpdateCommand();
	}


	new public SnowflakeCommand GetUpdateCommand(bool useColumnsForParameterNames) {
		return (SnowflakeCommand)base.GetUpdateCommand(useColumnsForParameterNames);
	}

  protected override void SetRowUpdatingHandler(System.Data.Common.DbDataAdapter adapter) {
    if (adapter == this.DataAdapter) {
      ((SnowflakeDataAdapter)adapter).RowUpdating -= new RowUpdatingEventHandler(OnRowUpdatingHandler);
    } else {
      ((SnowflakeDataAdapter)adapter).RowUpdating += new RowUpdatingEventHandler(OnRowUpdatingHandler);
    }
  }

  private void OnRowUpdatingHandler(object sender, System.Data.Common.RowUpdatingEventArgs e) {
    RowUpdatingHandler(e);
  }

  /// <summary>
  /// Gets the conflict option used by the generated commands.
  /// </summary>
  public override ConflictOption ConflictOption {
    get {
      return ConflictOption.OverwriteChanges;
    }
  }
}

}
