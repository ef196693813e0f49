/*
 * Publishes tables, views, columns, stored procedures and their parameters from .rsd and .mirorel
 * scripts, and runs queries against those scripts, layered over an optional inner access held in
 * nextAccess. ListScriptFiles gathers script names from several sources. The metadata methods walk
 * that list and resolve each name through the ObjectCache from GetQueryBuilder, then append or
 * merge what nextAccess reports. ExecuteQuery and CanExecute both go through GetScriptInfo, which
 * stores its ResultRow in the query settings under "@scriptinfo" so later calls on the same query
 * reuse it. Transaction and lifecycle calls go straight to nextAccess, with fixed defaults when
 * there is none.
 */
namespace SqlFunctions {
  using System;
  using System.Data;
  using System.Collections;
  using System.Data.SqlClient;
  using EvdeFen.Sql;
  using System.Collections.Generic;

  /// <summary>
  /// Publishes tables, views and stored procedures defined by .rsd and .mirorel script files, and
  /// forwards everything else to nextAccess when one is set. Script results come first in every
  /// metadata list, and inner results are appended after them.
  /// </summary>
  internal class ScriptedConnection : DataAccessBase2 {
    /// <summary>
    /// Entry looked for, ignoring case, in the QueryFullMetadata option list; when present,
    /// GetColumns with a null table scans every .rsd script.
    /// </summary>
    private const string ColumnsOption = "Columns";
    /// <summary>
    /// Same check for GetProcedureParameters with a null procedure; it gates both the script scan
    /// and the call to nextAccess.
    /// </summary>
    private const string ProcedureParametersOption = "SPParameters";
    /// <summary>
    /// Static, so all instances share it; null until InitReservedInfoKeys fills it, and
    /// IsReservedInfoKey reads it.
    /// </summary>
    private static string [] reservedInfoKeys;

    /// <summary>
    /// Holds no state of its own; both arguments go to DataAccessBase2.
    /// </summary>
    public ScriptedConnection (EvdeFen.Sql.IDataConnection connection, EvdeFen.Sql.IDataAccess access) : base (connection, access) {
    }

    /// <summary>
    /// Without nextAccess, auto-commit is reported as on.
    /// </summary>
    public override bool GetAutoCommit () {
      bool autoCommit;
      if (nextAccess != null) {
        autoCommit = nextAccess.GetAutoCommit ();
      } else {
        autoCommit = true;
      }
      return autoCommit;
    }

    /// <summary>
    /// This setter and the transaction calls below do nothing when there is no nextAccess, so a
    /// script-only connection accepts them without error.
    /// </summary>
    public override void SetAutoCommit (bool autoCommit) {
      if (nextAccess != null) {
        nextAccess.SetAutoCommit (autoCommit);
      }
    }

    public override void BeginTransaction () {
      if (nextAccess != null) {
        nextAccess.BeginTransaction ();
      }
    }

    public override void CommitTransaction () {
      if (nextAccess != null) {
        nextAccess.CommitTransaction ();
      }
    }

    public override void RollbackTransaction () {
      if (nextAccess != null) {
        nextAccess.RollbackTransaction ();
      }
    }

    /// <summary>
    /// Returns -1 when there is no inner access to ask.
    /// </summary>
    public override int GetIsolationLevel () {
      int level;
      if (nextAccess != null) {
        level = nextAccess.GetIsolationLevel ();
      } else {
        level = -1;
      }
      return level;
    }

    public override void SetIsolationLevel (int level) {
      if (nextAccess != null) {
        nextAccess.SetIsolationLevel (level);
      }
    }

    /// <summary>
    /// Does nothing and does not forward to nextAccess, unlike the other lifecycle calls.
    /// </summary>
    public override void Reset () {
    }

    /// <summary>
    /// Catalogs come only from nextAccess; without one this throws a ConnectionException naming
    /// "Catalog" instead of returning an empty array.
    /// </summary>
    public override string [] GetCatalogs () {
      string [] catalogs;
      if (nextAccess != null) {
        catalogs = nextAccess.GetCatalogs ();
      } else {
        throw ErrorFactory.Create ("ConnectionException", "Invalid object name '{0}'.", new object [] { "Catalog" });
      }
      return catalogs;
    }

    /// <summary>
    /// Same rule as GetCatalogs, with "Schema" in the message.
    /// </summary>
    public override EvdeFen.Sql.SchemaInfo [] GetSchemas (string catalog) {
      EvdeFen.Sql.SchemaInfo [] schemas;
      if (nextAccess != null) {
        schemas = nextAccess.GetSchemas (catalog);
      } else {
        throw ErrorFactory.Create ("ConnectionException", "Invalid object name '{0}'.", new object [] { "Schema" });
      }
      return schemas;
    }

    /// <summary>
    /// GetTables and GetViews share GetTableInfos; the TableKind argument decides which scripts
    /// count as matches.
    /// </summary>
    public override EvdeFen.Sql.TableInfo [] GetTables (string catalog, string schema, string table) {
      EvdeFen.Sql.TableInfo [] tables = GetTableInfos (catalog, schema, table, TableKind.TABLE);
      return tables;
    }

    public override EvdeFen.Sql.TableInfo [] GetViews (string catalog, string schema, string table) {
      EvdeFen.Sql.TableInfo [] views = GetTableInfos (catalog, schema, table, TableKind.VIEW);
      return views;
    }

    /// <summary>
    /// Has two script paths. With a null table, a full scan over all .rsd scripts runs only if the
    /// Columns option is set. With a named table, only "&lt;table&gt;.rsd" is looked up, and a hit
    /// returns its columns alone, without asking nextAccess. Everything else falls through to
    /// nextAccess.
    /// </summary>
    public override EvdeFen.Sql.ColumnInfo [] GetColumns (string catalog, string schema, string table) {
      // An empty GenerateSchemaFiles value, or _ignore_generateschemafiles set to true, forces
      // "Never". Any other value brackets the script work between GenerateSchemaFilesSetting.Begin
      // and End.
      string generateSchemaFiles = connection.GetConnectionProperty ("GenerateSchemaFiles");
      bool ignoreGenerateSchemaFiles = connection.GetPropertyAsBoolean ("_ignore_generateschemafiles", false);
      if (Utilities.IsNullOrEmpty (generateSchemaFiles) || ignoreGenerateSchemaFiles) {
        generateSchemaFiles = "Never";
      }
      bool generating = false;
      if (!Utilities.EqualsInvariant ("Never", generateSchemaFiles)) {
        generating = true;
        GenerateSchemaFilesSetting.Begin ();
      }
      // Stays null unless the full scan runs; the merge below depends on that.
      ItemList<EvdeFen.Sql.ColumnInfo> scriptColumns = null;
      try {
        if (table == null) {
          // The option value is cast to string[] and searched ignoring case, so a list holding
          // "columns" also turns the scan on.
          if (Utilities.IndexOfIgnoreCase ((string []) connection.GetDbOption (EvdeFen.Sql.DbOptions.QueryFullMetadata), ColumnsOption) > -1) {
            scriptColumns = new ItemList<EvdeFen.Sql.ColumnInfo> ();
            ItemList<ResultRow> scriptFiles = ListScriptFiles ();
            ObjectCache cache = GetQueryBuilder ();
            SourceEnumerator<ResultRow> files = scriptFiles.GetTypedEnumerator ();
            try {
              while (files.MoveNext ()) {
                ResultRow file = files.Current;
                string fileName = file.GetValue ("mirorel:filename");
                // Only .rsd scripts describe tables and views; .mirorel procedure scripts are
                // skipped here.
                if (!Utilities.EndsWithOption (fileName, ".rsd", true)) {
                  continue;
                }
                ObjectInfo info = cache.ResolveObject (fileName);
                if (info != null) {
                  ItemList<ResultRow> rows = cache.Describe (info);
                  if (rows != null && rows.CountItems () > 0) {
                    // An other:isinternal value of true on the first described row skips the whole
                    // script.
                    if (Utilities.ParseBoolStrict (rows.GetItem (0).GetValue ("other:isinternal"), false)) {
                      continue;
                    }
                    // The table name comes from info:name on the first row, not from the file
                    // name.
                    string tableName = rows.GetItem (0).GetValue ("info:name");
                    AddColumns (tableName, rows, scriptColumns);
                  }
                }
              }
            } finally {
              // Disposes the enumerator even when resolving or describing a script throws.
              if (files != null) {
                ((IDisposable) files).Dispose ();
              }
            }
          }
        } else {
          // Builds the script name from the table, e.g. "Orders" gives "Orders.rsd".
          TextBuilder scriptName = new TextBuilder ();
          scriptName.Append (table).Append (".").Append ("rsd");
          ObjectCache cache = GetQueryBuilder ();
          ObjectInfo info = cache.ResolveObject (scriptName.ToString ());
          if (info != null) {
            ItemList<ResultRow> rows = cache.Describe (info);
            if (rows != null && rows.CountItems () > 0) {
              if (!Utilities.ParseBoolStrict (rows.GetItem (0).GetValue ("other:isinternal"), false)) {
                ItemList<EvdeFen.Sql.ColumnInfo> columns = new ItemList<EvdeFen.Sql.ColumnInfo> ();
                AddColumns (table, rows, columns);
                // Early return: the finally still ends schema generation, but nextAccess is never
                // asked. A missing or internal script falls through to nextAccess instead.
                return columns.ToArray ();
              }
            }
          }
        }
      } finally {
        // End is paired with Begin only when Begin was called above.
        if (generating) {
          GenerateSchemaFilesSetting.End ();
        }
      }
      // Reached after a full scan, when no scan ran, or when the named script gave no columns.
      EvdeFen.Sql.ColumnInfo [] innerColumns = null;
      if (nextAccess != null) {
        innerColumns = nextAccess.GetColumns (catalog, schema, table);
      }
      EvdeFen.Sql.ColumnInfo [] result;
      // Script columns come first and inner columns are appended. For example, 3 script columns
      // and 2 inner ones give 5, in that order. With no script columns, the inner array is
      // returned as is, or an empty array when there is none.
      if (scriptColumns != null && scriptColumns.CountItems () > 0) {
        if (innerColumns != null && innerColumns.Length > 0) {
          for (int i = 0; i < innerColumns.Length; i ++) {
            scriptColumns.Add (innerColumns [i]);
          }
        }
        result = scriptColumns.ToArray ();
      } else {
        result = innerColumns == null ? new EvdeFen.Sql.ColumnInfo [0] : innerColumns;
      }
      return result;
    }

    /// <summary>
    /// Indexes come only from nextAccess; an empty array is returned otherwise.
    /// </summary>
    public override EvdeFen.Sql.IndexInfo [] GetIndexes (string catalog, string schema, string table) {
      EvdeFen.Sql.IndexInfo [] indexes;
      if (nextAccess != null) {
        indexes = nextAccess.GetIndexes (catalog, schema, table);
      } else {
        indexes = new EvdeFen.Sql.IndexInfo [0];
      }
      return indexes;
    }

    /// <summary>
    /// Builds one SpInfo for each matching .mirorel script in each schema from GetMatchingSchemas,
    /// sorts them, and appends nextAccess results with no de-duplication.
    /// </summary>
    public override EvdeFen.Sql.SpInfo [] GetProcedures (string catalog, string schema, string procedure) {
      ItemList<EvdeFen.Sql.SpInfo> procedures;
      ProcedureInfoList scriptProcedures = new ProcedureInfoList ();
      // If this is empty, no script procedures are produced, though the scripts are still parsed.
      EvdeFen.Sql.SchemaInfo [] schemas = GetMatchingSchemas (catalog, schema);
      ItemList<ResultRow> scriptFiles = ListScriptFiles ();
      ObjectCache cache = GetQueryBuilder ();
      SourceEnumerator<ResultRow> files = scriptFiles.GetTypedEnumerator ();
      try {
        while (files.MoveNext ()) {
          ResultRow file = files.Current;
          string fileName = file.GetValue ("mirorel:filename");
          if (!Utilities.EndsWithOption (fileName, ".mirorel", true)) {
            continue;
          }
          ObjectInfo info = cache.ResolveObject (fileName);
          if (info != null) {
            ScriptParser scriptParser = cache.CreateRequestTarget (info);
            EntityDefinition definition = scriptParser.rootElement.GetDefinition ();
            if (definition != null) {
              string name;
              // Scripts whose source is ObjectCache.FlagCache are named by their definition with
              // spaces removed, so "Get Items" becomes "GetItems". Others use the file base name,
              // so "MyProc.mirorel" becomes "MyProc".
              if (ObjectCache.FlagCache == info.Source) {
                name = definition.Name.Replace (" ", "");
              } else {
                name = GetFileBaseName (fileName);
              }
              bool hidden = IsHidden (definition);
              ItemList<string> extraInfo = new ItemList<string> ();
              AddKeyValue (extraInfo, "Properties", definition.Properties);
              bool matches = true;
              // A null procedure matches every script; otherwise the derived name must equal it,
              // ignoring case.
              if (procedure != null && !Utilities.EqualsIgnoreCase (procedure, name)) {
                matches = false;
              }
              // An empty description is passed on as null.
              string description = Utilities.IsNullOrEmpty (definition.Description) ? null : definition.Description;
              for (int i = 0; i < schemas.Length; i ++) {
                EvdeFen.Sql.SchemaInfo schemaInfo = schemas [i];
                string catalogName = schemaInfo.GetCatalogName ();
                string schemaName = schemaInfo.GetSchemaName ();
                if (matches) {
                  scriptProcedures.Append (new EvdeFen.Sql.SpInfo (catalogName, schemaName, name, "PROCEDURE", hidden, description, (ItemList<string>) null));
                }
              }
            }
          }
        }
      } finally {
        if (files != null) {
          ((IDisposable) files).Dispose ();
        }
      }
      // Only the script procedures are sorted; inner procedures keep their own order after them.
      scriptProcedures.Sort ();
      procedures = scriptProcedures.GetList ();
      if (nextAccess != null) {
        EvdeFen.Sql.SpInfo [] innerProcedures = nextAccess.GetProcedures (catalog, schema, procedure);
        if (innerProcedures != null) {
          for (int i = 0; i < innerProcedures.Length; i ++) {
            procedures.Add (innerProcedures [i]);
          }
        }
      }
      EvdeFen.Sql.SpInfo [] result = procedures.ToArrayOf (typeof (EvdeFen.Sql.SpInfo));
      return result;
    }

    /// <summary>
    /// A reserved system-table name is answered only from a FlagCache script. Otherwise a null
    /// procedure triggers an optional full scan, and a named procedure is looked up as
    /// "&lt;procedure&gt;.mirorel". What the scripts leave unanswered goes to nextAccess.
    /// </summary>
    public override EvdeFen.Sql.SpParameterInfo [] GetProcedureParameters (string catalog, string schema, string procedure) {
      ItemList<ResultRow> rows = null;
      ItemList<EvdeFen.Sql.SpParameterInfo> parameters = new ItemList<EvdeFen.Sql.SpParameterInfo> ();
      ObjectCache cache = GetQueryBuilder ();
      ObjectInfo info;
      // For a reserved name, only "<procedure>.mirorel" in the FlagCache source is tried. A hit
      // returns at once with the caller's catalog and schema; a miss continues to the general path
      // below.
      if (SqlMetadataHelper.IsReservedSystemTable (procedure)) {
        TextBuilder scriptName = new TextBuilder ();
        scriptName.Append (procedure).Append (".").Append ("mirorel");
        info = cache.ResolveObjectName (scriptName.ToString (), ObjectCache.FlagCache);
        if (info != null) {
          rows = cache.Describe (info);
          if (rows != null) {
            AddProcedureParameters (catalog, schema, procedure, rows, parameters);
            return parameters.ToArrayOf (typeof (EvdeFen.Sql.SpParameterInfo));
          }
        }
      }
      // The schemas are used only by the full scan below.
      EvdeFen.Sql.SchemaInfo [] schemas = GetMatchingSchemas (catalog, schema);
      if (procedure == null) {
        // The full scan over .mirorel scripts runs only when SPParameters is in the
        // QueryFullMetadata list.
        if (Utilities.IndexOfIgnoreCase ((string []) connection.GetDbOption (EvdeFen.Sql.DbOptions.QueryFullMetadata), ProcedureParametersOption) > -1) {
          ItemList<ResultRow> scriptFiles = ListScriptFiles ();
          SourceEnumerator<ResultRow> files = scriptFiles.GetTypedEnumerator ();
          try {
            while (files.MoveNext ()) {
              ResultRow file = files.Current;
              string fileName = file.GetValue ("mirorel:filename");
              if (!Utilities.EndsWithOption (fileName, ".mirorel", true)) {
                continue;
              }
              info = cache.ResolveObject (fileName);
              if (info != null) {
                ScriptParser scriptParser = cache.CreateRequestTarget (info);
                EntityDefinition definition = scriptParser.rootElement.GetDefinition ();
                // With no definition the name starts as "". Non-FlagCache scripts take the file
                // base name anyway.
                string name = definition != null ? definition.Name : "";
                if (ObjectCache.FlagCache == info.Source) {
                  name = name.Replace (" ", "");
                } else {
                  name = GetFileBaseName (fileName);
                }
                // IsHidden reads definition.OtherProperties, so it is only asked when a definition
                // exists.
                if (definition != null && IsHidden (definition)) {
                  continue;
                }
                // The same described rows are added once per matching schema, each time with that
                // schema's catalog and schema names.
                rows = cache.Describe (info);
                if (rows != null) {
                  for (int i = 0; i < schemas.Length; i ++) {
                    EvdeFen.Sql.SchemaInfo schemaInfo = schemas [i];
                    string catalogName = schemaInfo.GetCatalogName ();
                    string schemaName = schemaInfo.GetSchemaName ();
                    AddProcedureParameters (catalogName, schemaName, name, rows, parameters);
                  }
                }
              }
            }
          } finally {
            if (files != null) {
              ((IDisposable) files).Dispose ();
            }
          }
        }
      } else {
        // A named procedure resolves "<procedure>.mirorel" from any source. If it describes, the
        // result returns without nextAccess and uses the caller's catalog and schema unchanged.
        TextBuilder scriptName = new TextBuilder ();
        scriptName.Append (procedure).Append (".").Append ("mirorel");
        info = cache.ResolveObject (scriptName.ToString ());
        if (info != null) {
          rows = cache.Describe (info);
          if (rows != null) {
            AddProcedureParameters (catalog, schema, procedure, rows, parameters);
            return parameters.ToArray ();
          }
        }
      }
      // nextAccess is asked for all parameters only under the same SPParameters option. For a
      // named procedure it is asked whenever no script answered.
      EvdeFen.Sql.SpParameterInfo [] innerParameters = null;
      if (nextAccess != null) {
        if (procedure == null) {
          if (Utilities.IndexOfIgnoreCase ((string []) connection.GetDbOption (EvdeFen.Sql.DbOptions.QueryFullMetadata), ProcedureParametersOption) > -1) {
            innerParameters = nextAccess.GetProcedureParameters (catalog, schema, procedure);
          }
        } else {
          innerParameters = nextAccess.GetProcedureParameters (catalog, schema, procedure);
        }
      }
      EvdeFen.Sql.SpParameterInfo [] result;
      // Merges the same way as GetColumns: script parameters first, then inner ones; otherwise the
      // inner array, or an empty one.
      if (parameters != null && parameters.CountItems () > 0) {
        if (innerParameters != null && innerParameters.Length > 0) {
          for (int i = 0; i < innerParameters.Length; i ++) {
            parameters.Add (innerParameters [i]);
          }
        }
        result = parameters.ToArrayOf (typeof (EvdeFen.Sql.SpParameterInfo));
      } else {
        result = innerParameters == null ? new EvdeFen.Sql.SpParameterInfo [0] : innerParameters;
      }
      return result;
    }

    /// <summary>
    /// Binds parameters, then runs the query through the script found by GetScriptInfo when there
    /// is one. An .rsd script without methods, or no script at all, sends the query to nextAccess.
    /// </summary>
    public override EvdeFen.Sql.IResultSet ExecuteQuery (EvdeFen.Sql.SQLQuery query, EvdeFen.Sql.QueryParameterCollection parameters, int commandBehavior) {
      EvdeFen.Sql.SqlParser parser = query.GetQuery ();
      // Binding into the parser is skipped when bit two of commandBehavior is set. Datetime
      // strings use the configured SourceDatetimeStringFormat, falling back to
      // SqlValue.DEFAULTDATETIMEFORMAT.
      if (!CacheModeFlags.HasBitTwo (commandBehavior)) {
        DataHelper.BindParameters (parser, parameters, ProviderConfiguration.ConfigReader.GetConfigAsString (EvdeFen.Sql.DbOptions.SourceDatetimeStringFormat, EvdeFen.Sql.SqlValue.DEFAULTDATETIMEFORMAT));
      }
      // Null means no script exists for the target, so the query goes straight to nextAccess.
      ResultRow scriptInfo = GetScriptInfo (query);
      if (scriptInfo != null) {
        // Runs before any execution, so writes against a get-only script throw without reaching
        // the script or nextAccess.
        CheckUpdatable (parser, scriptInfo);
        string scriptType = scriptInfo.GetValue ("info:scripttype");
        bool useScript = true;
        if (Utilities.EqualsIgnoreCase ("rsd", scriptType)) {
          if (Utilities.IsNullOrEmpty (scriptInfo.GetValue ("mirorel:methods"))) {
            try {
              TypedHashtable<string, object> settings = query.GetSettings ();
              // Each set: name loses everything up to its first colon, so "set:pagesize" becomes
              // the settings key "pagesize". A name with several values is stored as a string[],
              // and a single one as a string.
              string [] names = scriptInfo.GetNames ("set:*");
              for (int i = 0, count = names.Length; i < count; i ++) {
                string name = names [i];
                string key = name;
                int colon = name.IndexOf (":");
                if (colon != -1) {
                  key = StringSlicer.SubstringFrom (name, colon + 1);
                }
                object value;
                int valueCount = scriptInfo.GetValueCount (name);
                if (valueCount > 1) {
                  string [] values = new string [valueCount];
                  for (int j = 0; j < valueCount; j ++) {
                    values [j] = scriptInfo.GetValueAt (name, j);
                  }
                  value = values;
                } else {
                  value = scriptInfo.GetValue (name);
                }
                settings.SetItem (key, value);
              }
            } catch (Exception) {
            }
            // An .rsd script with no mirorel:methods is not executed itself. Its set: values are
            // copied into the query settings with the prefix stripped, and the query then falls
            // through to nextAccess. A failure while copying is swallowed, so the fall-through
            // still happens.
            useScript = false;
          }
        }
        if (useScript) {
          PropertyMap queryParameters;
          // A pass-through query that does not need schema only gets an empty PropertyMap. Other
          // queries have their parameters built by StatementParameterBuilder.
          if (DataHelper.IsPassThroughQuery (connection, query) && !DataHelper.RequiresSchemaOnly (query, connection)) {
            queryParameters = new PropertyMap ();
          } else {
            queryParameters = new StatementParameterBuilder (connection).BuildParameters (query, parameters);
          }
          // The base class runs the script named in info:scriptname, such as "Orders.rsd".
          EvdeFen.Sql.IResultSet resultSet = base.ExecuteQueryInternal (query, parameters, commandBehavior, scriptInfo.GetValue ("info:scriptname"), queryParameters);
          return resultSet;
        }
      }
      // With no script run and no inner access, the result is null rather than an exception.
      if (nextAccess != null) {
        return nextAccess.ExecuteQuery (query, parameters, commandBehavior);
      } else {
        return null;
      }
    }

    public override void TestConnection () {
      if (nextAccess != null) {
        nextAccess.TestConnection ();
      }
    }

    public override void Connect () {
      if (nextAccess != null) {
        nextAccess.Connect ();
      }
    }

    public override void Disconnect () {
      if (nextAccess != null) {
        nextAccess.Disconnect ();
      }
    }

    /// <summary>
    /// A script marked other:ispseudotable reports ResultInfo.None; the base class decides every
    /// other case.
    /// </summary>
    public override EvdeFen.Sql.IQueryEvaluationResult CanExecute (EvdeFen.Sql.SQLQuery query) {
      ResultRow scriptInfo = GetScriptInfo (query);
      if (scriptInfo != null && Utilities.ParseBoolStrict (scriptInfo.GetValue ("other:ispseudotable"), false)) {
        return new QueryEvaluationResult (EvdeFen.Sql.ResultInfo.None);
      } else {
        return base.CanExecute (query);
      }
    }

    private ResultRow GetScriptInfo (EvdeFen.Sql.SQLQuery query) {
      ResultRow scriptInfo = null;
      TypedHashtable<string, object> settings = query.GetSettings ();
      if (settings != null && settings.ContainsKey ((object) "@scriptinfo")) {
        scriptInfo = (ResultRow) settings.GetItem ("@scriptinfo");
      } else {
        EvdeFen.Sql.SqlParser parser = query.GetQuery ();
        int commandType = query.GetCommandType ();
        // The target name comes from the parser through the base class helper, using the command
        // type.
        string tableName = DataAccessBase2.ResolveTableName (parser, commandType);
        // Only a command type of 1 that is not a stored procedure maps to a table script (.rsd).
        // Anything else looks for a procedure script (.mirorel).
        bool isTableScript = commandType == 1 && !parser.IsStoredProcedure ();
        // For example, table "Orders" with command type 1 and no stored procedure gives
        // "Orders.rsd"; otherwise it gives "Orders.mirorel".
        string scriptName = tableName + "." + (isTableScript ? "rsd" : "mirorel");
        ObjectCache cache = GetQueryBuilder ();
        ObjectInfo info = cache.ResolveObject (scriptName);
        if (info != null) {
          // .rsd scripts are parsed so their definition and set: values reach the row. A .mirorel
          // script only gets an empty row, so it never takes the no-methods branch in
          // ExecuteQuery.
          if (isTableScript) {
            ScriptParser scriptParser = cache.CreateRequestTarget (info);
            if (scriptParser != null) {
              scriptInfo = BuildScriptInfo (scriptParser);
            }
          } else {
            scriptInfo = RecordFactory.CreateEmpty ();
          }
        }
        if (scriptInfo != null) {
          scriptInfo.SetValue ("info:scriptname", scriptName);
          scriptInfo.SetValue ("info:scripttype", isTableScript ? "rsd" : "mirorel");
          // Settings are created when the query has none, so the cached row can be stored.
          if (settings == null) {
            settings = new TypedHashtable<string, object> ();
            query.SetSettings (settings);
          }
          settings.SetItem ("@scriptinfo", (object) scriptInfo);
        }
      }
      return scriptInfo;
    }

    /// <summary>
    /// Throws for INSERT, UPSERT, UPDATE or DELETE when the script's whole methods value equals
    /// "get", ignoring case. "GET,POST" passes, and a .mirorel row with no methods value never
    /// throws.
    /// </summary>
    private void CheckUpdatable (EvdeFen.Sql.SqlParser parser, ResultRow scriptInfo) {
      if (scriptInfo != null && (parser.GetInsert () != null || parser.GetUpsert () != null || parser.GetUpdate () != null || parser.GetDelete () != null)) {
        string methods = scriptInfo.GetValue ("mirorel:methods");
        if (Utilities.EqualsIgnoreCase ("get", methods)) {
          throw ErrorFactory.Create ("ExecutionException", "Views cannot be updated.", new object [0]);
        }
      }
    }

    /// <summary>
    /// Appends one ColumnInfo per usable describe row. The ordinal counts only added columns and
    /// starts at 0 on each call, so every table in a full scan numbers its columns from 0.
    /// </summary>
    private void AddColumns (string tableName, ItemList<ResultRow> rows, ItemList<EvdeFen.Sql.ColumnInfo> columns) {
      int ordinal = 0;
      bool normalizeSchema = connection.GetPropertyAsBoolean ("Normalizeschema", false);
      for (int i = 0, count = rows.CountItems (); i < count; i ++) {
        string isArray = "false";
        ResultRow row = rows.GetItem (i);
        bool isPseudoColumn = false;
        // Types are compared uppercased. SUMMARY rows are skipped, OUTPUT and DATA become normal
        // columns, INPUT becomes a pseudo column, and any other type is skipped.
        string columnType = row.GetValue ("info:type").ToUpper ();
        if (columnType.Equals ("SUMMARY")) {
          continue;
        }
        if (columnType.Equals ("OUTPUT") || columnType.Equals ("DATA")) {
        } else {
          if (columnType.Equals ("INPUT")) {
            isPseudoColumn = true;
          } else {
            continue;
          }
        }
        string columnName = row.GetValue ("info:name");
        // The "rows@next" entry is not reported as a column.
        if (StringSlicer.Matches (columnName, "rows@next")) {
          continue;
        }
        // A trailing "#" marks an array column: "Tags#" is reported as "Tags" with IsArray "true".
        if (columnName.EndsWith ("#")) {
          columnName = StringSlicer.Substring (columnName, 0, columnName.Length - 1);
          isArray = "true";
        }
        string dataType = row.GetValue ("info:datatype");
        // A missing or empty datatype defaults to "string" before MapIgnoredType runs.
        if (dataType == null || Utilities.IsNullOrEmpty (dataType)) {
          dataType = "string";
        }
        dataType = MapIgnoredType (dataType);
        string references = row.GetValue ("info:references");
        bool hasReferences = !Utilities.IsNullOrEmpty (references);
        bool isKey = Utilities.ParseBoolStrict (row.GetValue ("info:iskey"), false);
        bool isReadOnly = Utilities.ParseBoolStrict (row.GetValue ("info:isreadonly"), false);
        // The fallback given to ParseBoolStrict is the opposite of isKey, so a key column without
        // a parsable isnullable value is reported as not nullable.
        bool isNullable = Utilities.ParseBoolStrict (row.GetValue ("info:isnullable"), !isKey);
        string description = row.GetValue ("info:description");
        // A missing description falls back to the column name.
        if (description == null || Utilities.IsNullOrEmpty (description)) {
          description = columnName;
        }
        int sqlType = SqlMetadataHelper.MapSqlTypeToCode (dataType);
        // Returns size, precision and scale, in that order. The last argument is true for key
        // columns and for columns with references.
        int [] sizes = SqlMetadataHelper.ComputeColumnSizes ((EvdeFen.Sql.IDataConnection) connection, sqlType, row.GetValue ("info:columnsize"), row.GetValue ("info:scale"), isKey ? true : hasReferences);
        int columnSize = sizes [0];
        int precision = sizes [1];
        int scale = sizes [2];
        // With Normalizeschema on, a column is dropped only when info:normalized is non-empty and
        // parses as false; an empty or unparsable value keeps it.
        if (normalizeSchema) {
          string normalized = row.GetValue ("info:normalized");
          if (!(Utilities.IsNullOrEmpty (normalized) || Utilities.ParseBoolStrict (normalized, true))) {
            continue;
          }
        }
        // Uppercasing happens after all filtering and affects only the reported name.
        if (connection.IsUpperCaseIdentifiers ()) {
          columnName = columnName.ToUpper ();
        }
        ItemList<string> extraInfo = new ItemList<string> ();
        AddKeyValue (extraInfo, "IsArray", isArray);
        AddKeyValue (extraInfo, "info:type", columnType);
        if (isPseudoColumn) {
          AddKeyValue (extraInfo, "IsPseudoColumn", "true");
        }
        string other = row.GetValue ("info:other");
        if (other != null) {
          AddKeyValue (extraInfo, "other", other);
        }
        string alias = row.GetValue ("info:alias");
        if (alias != null) {
          AddKeyValue (extraInfo, "alias", alias);
        }
        string required = row.GetValue ("info:required");
        if (required != null) {
          AddKeyValue (extraInfo, "required", required);
        }
        // Must run before IsReservedInfoKey, which reads the static array.
        InitReservedInfoKeys ();
        // info:* attributes that are not already mapped to ColumnInfo fields are copied into
        // extraInfo. Several values are joined with commas, e.g. "a" and "b" become "a,b".
        string [] infoNames = row.GetNames ("info:*");
        for (int j = 0, nameCount = infoNames.Length; j < nameCount; j ++) {
          if (IsReservedInfoKey (infoNames [j])) {
            continue;
          }
          int valueCount = row.GetValueCount (infoNames [j]);
          string value;
          if (valueCount > 1) {
            TextBuilder joined = new TextBuilder ();
            for (int k = 0; k < valueCount; k ++) {
              if (joined.GetLength () > 0) {
                joined.Append (",");
              }
              joined.Append (row.GetValueAt (infoNames [j], k));
            }
            value = joined.ToString ();
          } else {
            value = row.GetValue (infoNames [j]);
          }
          AddKeyValue (extraInfo, infoNames [j], value);
        }
        // other:* attributes are copied by name with their first value only.
        string [] otherNames = row.GetNames ("other:*");
        for (int j = 0, nameCount = otherNames.Length; j < nameCount; j ++) {
          AddKeyValue (extraInfo, otherNames [j], row.GetValue (otherNames [j]));
        }
        AddKeyValue (extraInfo, "SystemDataType", SchemaDefinitions.GetSqlTypeName (sqlType));
        string catalogName = connection.GetCatalogName ();
        string schemaName = connection.GetSchemaName ();
        int binaryEncoding = SqlMetadataHelper.GetBinaryEncoding (dataType);
        bool isKeyReadOnly = isKey && isReadOnly;
        columns.Add (new EvdeFen.Sql.ColumnInfo (ordinal ++, catalogName, schemaName, tableName, columnName, sqlType, binaryEncoding, columnSize, precision, scale, false, isKeyReadOnly, false, isNullable, isReadOnly, isKey, false, description, references, extraInfo));
      }
    }

    /// <summary>
    /// Collects script names from the default provider, then from the option source or, without
    /// one, a directory, then from the embedded registry unless ExcludeEmbeddedSchemas is set.
    /// AddIfAbsent keys by name, so the first source to list a name wins, and only directory
    /// entries carry a full path.
    /// </summary>
    private ItemList<ResultRow> ListScriptFiles () {
      NamedItemRegistry<ResultRow> scripts = new NamedItemRegistry<ResultRow> ();
      IDefaultProvider defaults = connection.GetDefaultProvider ();
      if (defaults != null) {
        ItemList<string> defaultNames = defaults.GetValues ();
        SourceEnumerator<string> entries = defaultNames.GetTypedEnumerator ();
        try {
          while (entries.MoveNext ()) {
            string name = entries.Current;
            if (!IsScriptFile (name)) {
              continue;
            }
            ResultRow script = RecordFactory.CreateEmpty ();
            script.SetValue ("mirorel:fullpath", (string) null);
            script.SetValue ("mirorel:filename", name);
            scripts.AddIfAbsent (name, script);
          }
        } finally {
          if (entries != null) {
            ((IDisposable) entries).Dispose ();
          }
        }
      }
      // Stays null when an option source exists, so the directory scan below is skipped in that
      // case.
      string location = null;
      IOptionSource options = connection.GetOptionSource ();
      if (options != null) {
        SourceEnumerator<string> entries = options.GetEntryNames ().GetTypedEnumerator ();
        try {
          while (entries.MoveNext ()) {
            string name = entries.Current;
            if (!IsScriptFile (name)) {
              continue;
            }
            ResultRow script = RecordFactory.CreateEmpty ();
            script.SetValue ("mirorel:fullpath", (string) null);
            script.SetValue ("mirorel:filename", name);
            scripts.AddIfAbsent (name, script);
          }
        } finally {
          if (entries != null) {
            ((IDisposable) entries).Dispose ();
          }
        }
      } else {
        // A configured location is used in its resolved form; otherwise the default location is
        // used.
        string configuredLocation = connection.GetLocation ();
        if (!Utilities.IsNullOrEmpty (configuredLocation)) {
          location = Utilities.GetFullPathSafe (connection.GetResolvedLocation ());
        } else {
          location = Utilities.GetFullPathSafe (connection.GetDefaultLocation ());
        }
      }
      if (!Utilities.IsNullOrEmpty (location)) {
        System.IO.DirectoryInfo directory = new System.IO.DirectoryInfo (location);
        // A missing directory adds nothing. GetFiles with a pattern reads only the top directory,
        // not subfolders.
        if (directory.Exists) {
          System.IO.FileInfo [] files = directory.GetFiles ("*.*");
          for (int i = 0; i < files.Length; i ++) {
            System.IO.FileInfo file = files [i];
            string name = file.Name;
            if (!IsScriptFile (name)) {
              continue;
            }
            ResultRow script = RecordFactory.CreateEmpty ();
            script.SetValue ("mirorel:fullpath", file.FullName);
            script.SetValue ("mirorel:filename", name);
            scripts.AddIfAbsent (name, script);
          }
        }
      }
      // Embedded scripts come from the ObjectCache's schema registry and are added last.
      if (!connection.GetPropertyAsBoolean ("ExcludeEmbeddedSchemas", false)) {
        ObjectCache cache = GetQueryBuilder ();
        ScriptRegistry registry = cache.GetSchema ();
        string [] embeddedNames = registry.GetScriptNames ();
        for (int i = 0, count = embeddedNames.Length; i < count; i ++) {
          string name = embeddedNames [i];
          if (!IsScriptFile (name)) {
            continue;
          }
          ResultRow script = RecordFactory.CreateEmpty ();
          script.SetValue ("mirorel:fullpath", (string) null);
          script.SetValue ("mirorel:filename", name);
          scripts.AddIfAbsent (name, script);
        }
      }
      ItemList<ResultRow> result = scripts.GetItems ();
      return result;
    }

    /// <summary>
    /// Path.GetFileNameWithoutExtension strips only the last extension: "Orders.rsd" gives
    /// "Orders", and "a.b.rsd" gives "a.b".
    /// </summary>
    private string GetFileBaseName (string fileName) {
      string baseName = System.IO.Path.GetFileNameWithoutExtension (fileName);
      return baseName;
    }

    /// <summary>
    /// Reads every OtherProperties key; when several keys equal "IsHidden" ignoring case, the last
    /// one read decides. A missing or empty property map means not hidden.
    /// </summary>
    private bool IsHidden (EntityDefinition definition) {
      bool hidden = false;
      if (definition.OtherProperties != null && definition.OtherProperties.GetCount () > 0) {
        IObjectHolder keys = definition.OtherProperties.GetKeys ();
        while (keys.IsDirty ()) {
          string key = (string) keys.GetObject ();
          string value = (string) definition.OtherProperties.GetValue (key);
          if (Utilities.EqualsIgnoreCase ("IsHidden", key)) {
            hidden = Utilities.ParseBoolStrict (value, false);
          }
        }
      }
      return hidden;
    }

    /// <summary>
    /// A summary row renames the procedure for all later rows to its info:title. Rows named "*" are
    /// skipped, and a missing column size becomes "2000". Array names ending in "#" are trimmed as
    /// in AddColumns, and the ordinal counts only added parameters.
    /// </summary>
    private void AddProcedureParameters (string catalog, string schema, string procedure, ItemList<ResultRow> rows, ItemList<EvdeFen.Sql.SpParameterInfo> parameters) {
      string procedureName = procedure;
      int ordinal = 0;
      SourceEnumerator<ResultRow> entries = rows.GetTypedEnumerator ();
      try {
        while (entries.MoveNext ()) {
          ResultRow row = entries.Current;
          string type = row.GetValue ("info:type");
          if (type != null && StringSlicer.Matches (type, "summary")) {
            procedureName = row.GetValue ("info:title");
            continue;
          }
          string name = row.GetValue ("info:name");
          string dataType = row.GetValue ("info:datatype");
          string description = row.GetValue ("info:description");
          string isArray = "false";
          bool required = Utilities.ParseBoolStrict (row.GetValue ("info:required"), false);
          if (name.Equals ("*")) {
            continue;
          }
          if (name.EndsWith ("#")) {
            name = StringSlicer.Substring (name, 0, name.Length - 1);
            isArray = "true";
          }
          string columnSize = row.GetValue ("info:columnsize");
          if (columnSize == null || columnSize.Length <= 0) {
            columnSize = "2000";
          }
          // An input type gives direction "IN"; any other row uses info:paramType, or
          // "RESULT_COLUMN" when that is empty.
          string direction = type == null ? null : type.ToUpper ();
          if (StringSlicer.Matches (direction, "input")) {
            direction = "IN";
          } else {
            string paramType = row.GetValue ("info:paramType");
            direction = Utilities.IsNullOrEmpty (paramType) ? "RESULT_COLUMN" : paramType;
          }
          ItemList<string> extraInfo = new ItemList<string> ();
          AddKeyValue (extraInfo, "IsArray", isArray);
          if (Utilities.EqualsIgnoreCase ("output", type)) {
            AddKeyValue (extraInfo, "IsResultOutput", "true");
          }
          string [] otherNames = row.GetNames ("other:*");
          for (int i = 0, count = otherNames.Length; i < count; i ++) {
            AddKeyValue (extraInfo, otherNames [i], row.GetValue (otherNames [i]));
          }
          // The catalog and schema arguments are reassigned here, so once filled from the
          // connection they stay filled for all later rows of this call.
          if (Utilities.IsNullOrEmpty (catalog) && ProviderConfiguration.ConfigReader.GetConfigAsBoolean (EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false)) {
            catalog = connection.GetCatalogName ();
          }
          if (Utilities.IsNullOrEmpty (schema) && ProviderConfiguration.ConfigReader.GetConfigAsBoolean (EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false)) {
            schema = connection.GetSchemaName ();
          }
          parameters.Add (SqlMetadataHelper.CreateProcedureParameter (catalog, schema, procedureName, name, direction, required, dataType, columnSize, (string) null, description, ordinal ++, extraInfo));
        }
      } finally {
        if (entries != null) {
          ((IDisposable) entries).Dispose ();
        }
      }
    }

    /// <summary>
    /// Lists .rsd scripts of the requested kind for each matching schema, sorts them, then appends
    /// inner tables whose key is not already known. Every script is recorded in knownTables even
    /// when it fails the kind or name filter, so an inner table with the same key is still left
    /// out.
    /// </summary>
    private EvdeFen.Sql.TableInfo [] GetTableInfos (string catalog, string schema, string table, TableKind kind) {
      EvdeFen.Sql.SchemaInfo [] schemas = GetMatchingSchemas (catalog, schema);
      ItemList<ResultRow> scriptFiles = ListScriptFiles ();
      TypedHashtable<string, EvdeFen.Sql.TableInfo> knownTables = new TypedHashtable<string, EvdeFen.Sql.TableInfo> ();
      ItemList<EvdeFen.Sql.TableInfo> tableList;
      TableInfoCollection tables = new TableInfoCollection ();
      ObjectCache cache = GetQueryBuilder ();
      SourceEnumerator<ResultRow> files = scriptFiles.GetTypedEnumerator ();
      try {
        while (files.MoveNext ()) {
          ResultRow file = files.Current;
          string fileName = file.GetValue ("mirorel:filename");
          if (!Utilities.EndsWithOption (fileName, ".rsd", true)) {
            continue;
          }
          ObjectInfo info = cache.ResolveObject (fileName);
          if (info != null) {
            ScriptParser scriptParser = cache.CreateRequestTarget (info);
            EntityDefinition definition = scriptParser.rootElement.GetDefinition ();
            if (definition != null) {
              string name;
              if (ObjectCache.FlagCache == info.Source) {
                name = definition.Name.Replace (" ", "");
              } else {
                name = GetFileBaseName (fileName);
              }
              bool hidden = false;
              ItemList<string> extraInfo = new ItemList<string> ();
              if (definition.OtherProperties != null && definition.OtherProperties.GetCount () > 0) {
                // The mere presence of an isinternal key, whatever its value, leaves the script
                // out entirely.
                if (definition.OtherProperties.ContainsKey ((object) "isinternal")) {
                  continue;
                }
                IObjectHolder keys = definition.OtherProperties.GetKeys ();
                while (keys.IsDirty ()) {
                  string key = (string) keys.GetObject ();
                  string value = (string) definition.OtherProperties.GetValue (key);
                  if (Utilities.EqualsIgnoreCase ("IsHidden", key)) {
                    hidden = Utilities.ParseBoolStrict (value, false);
                  }
                  // Every other property is also passed on as "other:<key>" in the table's extra
                  // info.
                  AddKeyValue (extraInfo, "other:" + key, value);
                }
              }
              // This can throw for an invalid methods value, which aborts the whole listing.
              TableKind tableKind = GetTableKind (definition.Methods);
              bool matches = tableKind == kind;
              // A null table matches every name; otherwise the match ignores case.
              if (table != null && !Utilities.EqualsIgnoreCase (table, name)) {
                matches = false;
              }
              string properties = Utilities.IsNullOrEmpty (definition.Properties) ? null : definition.Properties;
              string description = Utilities.IsNullOrEmpty (definition.Description) ? "" : definition.Description;
              for (int i = 0; i < schemas.Length; i ++) {
                EvdeFen.Sql.SchemaInfo schemaInfo = schemas [i];
                string catalogName = schemaInfo.GetCatalogName ();
                string schemaName = schemaInfo.GetSchemaName ();
                string tableType = tableKind == TableKind.TABLE ? "TABLE" : "VIEW";
                EvdeFen.Sql.TableInfo tableInfo = new EvdeFen.Sql.TableInfo (catalogName, schemaName, name, tableType, properties, description, hidden, extraInfo);
                knownTables.SetItem (GetTableKey (tableInfo), tableInfo);
                if (matches) {
                  tables.Append (tableInfo);
                }
              }
            }
          }
        }
      } finally {
        if (files != null) {
          ((IDisposable) files).Dispose ();
        }
      }
      ((ItemCollection<EvdeFen.Sql.TableInfo>) tables).Sort ();
      tableList = tables.GetList ();
      if (nextAccess != null) {
        EvdeFen.Sql.TableInfo [] innerTables;
        // The requested kind chooses whether nextAccess is asked for views or for tables.
        if (kind == TableKind.VIEW) {
          innerTables = nextAccess.GetViews (catalog, schema, table);
        } else {
          innerTables = nextAccess.GetTables (catalog, schema, table);
        }
        if (innerTables != null) {
          for (int i = 0; i < innerTables.Length; i ++) {
            EvdeFen.Sql.TableInfo innerTable = innerTables [i];
            // The same key check also drops duplicates within the inner results themselves.
            if (!knownTables.ContainsKey (GetTableKey (innerTable))) {
              tableList.Add (innerTable);
              knownTables.SetItem (GetTableKey (innerTable), innerTable);
            }
          }
        }
      }
      EvdeFen.Sql.TableInfo [] result = tableList.ToArrayOf (typeof (EvdeFen.Sql.TableInfo));
      return result;
    }

    /// <summary>
    /// Builds a lowercase "catalog.schema.table" key and leaves out empty parts, preferring the
    /// InternalTableName extra info over the table name. For example, "Main", "dbo" and "Orders"
    /// give "main.dbo.orders".
    /// </summary>
    private static string GetTableKey (EvdeFen.Sql.TableInfo tableInfo) {
      TextBuilder key = new TextBuilder ();
      if (!Utilities.IsNullOrEmpty (tableInfo.GetCatalogName ())) {
        key.Append (tableInfo.GetCatalogName () + ".");
      }
      if (!Utilities.IsNullOrEmpty (tableInfo.GetSchemaName ())) {
        key.Append (tableInfo.GetSchemaName () + ".");
      }
      string tableName = tableInfo.GetExtraInfo ("InternalTableName");
      if (tableName == null) {
        tableName = tableInfo.GetTableName ();
      }
      key.Append (tableName);
      string result = key.ToString ().ToLower ();
      return result;
    }

    /// <summary>
    /// An empty value means VIEW. A single method must match GET or the call throws. A list is
    /// split on commas and spaces and must contain GET; POST, MERGE or DELETE make it a TABLE. For
    /// example, "GET,POST" is a TABLE, "GET,GETDELETED" is a VIEW, and "POST,DELETE" throws.
    /// Unknown entries in a list are ignored.
    /// </summary>
    private static TableKind GetTableKind (string methods) {
      if (methods == null || Utilities.IsNullOrEmpty (methods)) {
        return TableKind.VIEW;
      }
      if (!methods.Contains (",")) {
        if (StringSlicer.Matches (methods, "GET")) {
          return TableKind.VIEW;
        } else {
          throw ErrorFactory.Create ("ConnectionException", "Invalid method {0} found in the script.", new object [] { methods });
        }
      }
      bool hasGet = false, hasGetDeleted = false, hasPost = false, hasMerge = false, hasDelete = false;
      string [] methodList = Utilities.SplitStringOptions (methods, true, ", ");
      for (int i = 0; i < methodList.Length; i ++) {
        string method = methodList [i];
        if (StringSlicer.Matches (method, "GET")) {
          hasGet = true;
          continue;
        }
        if (StringSlicer.Matches (method, "GETDELETED")) {
          hasGetDeleted = true;
          continue;
        }
        if (StringSlicer.Matches (method, "POST")) {
          hasPost = true;
          continue;
        }
        if (StringSlicer.Matches (method, "MERGE")) {
          hasMerge = true;
          continue;
        }
        if (StringSlicer.Matches (method, "DELETE")) {
          hasDelete = true;
          continue;
        }
      }
      if (!hasGet) {
        throw ErrorFactory.Create ("ConnectionException", "Invalid method {0} found in the script.", new object [] { methods });
      }
      bool writable = hasPost || hasMerge || hasDelete;
      TableKind kind = writable ? TableKind.TABLE : TableKind.VIEW;
      return kind;
    }

    /// <summary>
    /// Linear search that ignores case; InitReservedInfoKeys must have run first.
    /// </summary>
    private static bool IsReservedInfoKey (string name) {
      for (int i = 0; i < reservedInfoKeys.Length; i ++) {
        if (Utilities.EqualsIgnoreCase (reservedInfoKeys [i], name)) {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Fills the ten info: keys that AddColumns maps to ColumnInfo fields directly; later calls
    /// keep the existing array.
    /// </summary>
    private static void InitReservedInfoKeys () {
      if (reservedInfoKeys == null) {
        string [] keys = new string [10];
        keys [0] = "info:type";
        keys [1] = "info:name";
        keys [2] = "info:datatype";
        keys [3] = "info:iskey";
        keys [4] = "info:isreadonly";
        keys [5] = "info:isnullable";
        keys [6] = "info:description";
        keys [7] = "info:columnsize";
        keys [8] = "info:scale";
        keys [9] = "info:references";
        reservedInfoKeys = keys;
      }
    }

    /// <summary>
    /// Copies the definition's operation name, methods, properties and description into mirorel:*
    /// values, and other properties into other:*. Then reads set elements two levels below the root
    /// under ScriptNode2 nodes. A set with attr "pagesize" and value "100" becomes "set:pagesize" =
    /// "100".
    /// </summary>
    private static ResultRow BuildScriptInfo (ScriptParser scriptParser) {
      ResultRow scriptInfo = RecordFactory.CreateEmpty ();
      EntityDefinition definition = scriptParser.rootElement.GetDefinition ();
      if (definition != null) {
        scriptInfo.SetValue ("mirorel:opname", definition.OperationName);
        scriptInfo.SetValue ("mirorel:methods", definition.Methods);
        scriptInfo.SetValue ("mirorel:properties", definition.Properties);
        scriptInfo.SetValue ("mirorel:description", definition.Description);
        if (definition.OtherProperties != null && definition.OtherProperties.GetCount () > 0) {
          IObjectHolder keys = definition.OtherProperties.GetKeys ();
          while (keys.IsDirty ()) {
            string key = (string) keys.GetObject ();
            scriptInfo.SetValue ("other:" + key, (string) definition.OtherProperties.GetValue (key));
          }
        }
      }
      if (scriptParser.rootNode != null) {
        for (int i = 0, count = scriptParser.rootNode.GetChildCount (); i < count; i ++) {
          ScriptNode node = scriptParser.rootNode.GetChild (i);
          if (node != null && node.Element is ScriptNode2) {
            for (int j = 0, childCount = node.GetChildCount (); j < childCount; j ++) {
              ScriptNode child = node.GetChild (j);
              if (child != null && child.Element is SetElement) {
                string attributeName = null;
                string attributeValue = null;
                System.Collections.IEnumerator attributes = child.Attributes.GetEnumerator ();
                try {
                  while (attributes.MoveNext ()) {
                    object current = attributes.Current;
                    if (current is TagAttribute) {
                      TagAttribute attribute = (TagAttribute) current;
                      if (Utilities.EqualsIgnoreCase ("attr", attribute.GetName ())) {
                        attributeName = attribute.GetValue ();
                      } else {
                        if (Utilities.EqualsIgnoreCase ("value", attribute.GetName ())) {
                          attributeValue = attribute.GetValue ();
                        }
                      }
                    }
                  }
                } finally {
                  System.IDisposable disposable = attributes as System.IDisposable;
                  if (disposable != null) {
                    disposable.Dispose ();
                  }
                }
                // A set element needs a non-empty attr and a non-null value to be recorded.
                if (!Utilities.IsNullOrEmpty (attributeName) && attributeValue != null) {
                  scriptInfo.SetValue ("set:" + attributeName, attributeValue);
                }
              }
            }
          }
        }
      }
      return scriptInfo;
    }

    /// <summary>
    /// Accepts .rsd and .mirorel files, ignoring case, and rejects reserved system tables.
    /// </summary>
    private static bool IsScriptFile (string fileName) {
      // Extensions match ignoring case, so "orders.RSD" is accepted.
      if (!Utilities.EndsWithOption (fileName, ".rsd", true) && !Utilities.EndsWithOption (fileName, ".mirorel", true)) {
        return false;
      }
      if (SqlMetadataHelper.IsReservedSystemTable (fileName)) {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Has four cases, chosen by the connection's support for several catalogs and several schemas.
    /// Null filters match everything, and name filters ignore case. Missing catalog names on schema
    /// entries are filled in from the catalog being read.
    /// </summary>
    private EvdeFen.Sql.SchemaInfo [] GetMatchingSchemas (string catalog, string schema) {
      ItemList<EvdeFen.Sql.SchemaInfo> schemas = new ItemList<EvdeFen.Sql.SchemaInfo> ();
      string currentCatalog = connection.GetCatalogName ();
      string currentSchema = connection.GetSchemaName ();
      if (connection.SupportsOption (EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs) && connection.SupportsOption (EvdeFen.Sql.DbOptions.SupportsMultipleSchemas)) {
        string [] catalogs = connection.GetCatalogNames ();
        // When GetCatalogNames returns null, one pass runs with a null catalog name, and the
        // catalog filter is not applied.
        int catalogCount = catalogs == null ? 1 : catalogs.Length;
        for (int i = 0; i < catalogCount; i ++) {
          string catalogName = null;
          if (catalogs != null) {
            catalogName = catalogs [i];
            if (catalog != null && !Utilities.EqualsIgnoreCase (catalog, catalogName)) {
              continue;
            }
          }
          EvdeFen.Sql.SchemaInfo [] candidates = connection.GetSchemaInfos (catalogName);
          for (int j = 0; candidates != null && j < candidates.Length; j ++) {
            EvdeFen.Sql.SchemaInfo candidate = candidates [j];
            if (schema != null && !Utilities.EqualsIgnoreCase (schema, candidate.GetSchemaName ())) {
              continue;
            }
            if (candidate.GetCatalogName () == null) {
              candidate = EvdeFen.Sql.SchemaInfo.CreateFrom (candidate, catalogName, candidate.GetSchemaName ());
            }
            schemas.Add (candidate);
          }
        }
      } else {
        // With several catalogs but one schema, each matching catalog is paired with the
        // connection's current schema.
        if (connection.SupportsOption (EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs)) {
          string [] catalogs = connection.GetCatalogNames ();
          if (catalogs != null && catalogs.Length > 0) {
            for (int i = 0; i < catalogs.Length; i ++) {
              string catalogName = catalogs [i];
              if (catalog != null && !Utilities.EqualsIgnoreCase (catalog, catalogName)) {
                continue;
              }
              if (schema != null && !Utilities.EqualsIgnoreCase (schema, currentSchema)) {
                continue;
              }
              schemas.Add (new EvdeFen.Sql.SchemaInfo (catalogName, currentSchema, (PropertyMap) null));
            }
          }
        } else {
          if (connection.SupportsOption (EvdeFen.Sql.DbOptions.SupportsMultipleSchemas)) {
            EvdeFen.Sql.SchemaInfo [] candidates = connection.GetSchemaInfos (currentCatalog);
            for (int j = 0; candidates != null && j < candidates.Length; j ++) {
              EvdeFen.Sql.SchemaInfo candidate = candidates [j];
              // This check does not depend on the candidate, so a catalog other than the current
              // one excludes every schema.
              if (catalog != null && !Utilities.EqualsIgnoreCase (catalog, currentCatalog)) {
                continue;
              }
              if (candidate.GetCatalogName () == null) {
                candidate = EvdeFen.Sql.SchemaInfo.CreateFrom (candidate, currentCatalog, candidate.GetSchemaName ());
              }
              if (schema != null && !Utilities.EqualsIgnoreCase (schema, candidate.GetSchemaName ())) {
                continue;
              }
              schemas.Add (candidate);
            }
          } else {
            // When neither is supported, only the current catalog and schema pair is returned, and
            // only if both filters allow it; otherwise the result is empty.
            if ((catalog != null && !Utilities.EqualsIgnoreCase (catalog, currentCatalog)) || (schema != null && !Utilities.EqualsIgnoreCase (schema, currentSchema))) {
            } else {
              schemas.Add (new EvdeFen.Sql.SchemaInfo (currentCatalog, currentSchema, (PropertyMap) null));
            }
          }
        }
      }
      EvdeFen.Sql.SchemaInfo [] result = schemas.ToArray ();
      return result;
    }
  }
}
