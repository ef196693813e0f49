/*
 * Two schema generators share this code. CreateSchemaOperation reads one table's metadata and
 * column list through the context's connection. It renames the table after the output file,
 * gathers rsdattr: inputs as properties and passes everything to
 * DataConnectionHelper.BuildApiScript before writing the file. SchemaBuilderBase instead builds an
 * api:script document from parallel column inputs; subclasses supply the attribute, input and
 * per-method XML, while the base checks the target path, handles existing files and writes the
 * result. Both set result items on the context before calling PushResult.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions {

  /// <summary>
  /// Creates a schema file for a single table from its metadata.
  /// </summary>
  internal class CreateSchemaOperation : ITextSource {
    /// <summary>
    /// Returns a fixed info block describing the accepted inputs and the Result output; Apply never
    /// reads it.
    /// </summary>
    public string GetText() {
      string info =
"<mirorel:info title=\"CreateSchema\" desc=\"Creates a schema file for the specified table.\">\r\n" +
"  <input name=\"TableName\"       desc=\"The name of the table.\" required=\"True\"/>\r\n" +
"  <input name=\"FileName\"        desc=\"The full file path and name of the schema to generate.\" required=\"True\"/>\r\n" +
"  <input name=\"SimplifyNames\"   desc=\"Whether to output simple names for columns or not. Default is to simplify.\"/>\r\n" +
"  <input name=\"GetOp\"           desc=\"The name of the op used for executing a get.\"/>\r\n" +
"  <input name=\"PostOp\"          desc=\"The name of the op used for executing an insert.\"/>\r\n" +
"  <input name=\"MergeOp\"         desc=\"The name of the op used for executing an update.\"/>\r\n" +
"  <input name=\"DeleteOp\"        desc=\"The name of the op used for executing a delete.\"/>\r\n" +
"  <input name=\"GetDeletedOp\"    desc=\"The name of the op used for executing a getdeleted.\"/>\r\n" +
"  <output name=\"Result\"      desc=\"Returns Success or Failure.\"/>\r\n" +
"</mirorel:info>";
      return info;
    }

    /// <summary>
    /// The provider permission check runs before any metadata is read or file written, so a refused
    /// permission stops the operation with nothing on disk.
    /// </summary>
    public virtual void Apply(IScriptContext opState) {

      DataConnection conn = (DataConnection)opState.GetContextObject("connection");
      conn.ValidateProviderPermissions("createschema", "CreateSchema");

      // Create a file on the file-system containing the schema for the table.
      string schema = GenerateSchema(opState);
      StringUtil.WriteSchemaFile(opState, schema, opState.GetItemText("FileName"), false);

      // The result item is set before PushResult so the pushed row carries it.
      opState.SetItemValue("result", "success");
      opState.PushResult();
    }

    private string GenerateSchema (IScriptContext opState) {

      // Get the connection object.
      IDataConnection conn = (IDataConnection)opState.GetContextObject("connection");

      // Get the table catalog, schema, and name.
      string tableCatalog = StringUtil.CheckForObfuscation(opState.GetItemText("CatalogName"), null);
      string tableSchema = StringUtil.CheckForObfuscation(opState.GetItemText("SchemaName"), null);
      string tableName = opState.GetItemText("TableName");

      // Do not generate schema files while the table and column metadata are retrieved.
      try {
        // A failure to set the property is swallowed, so metadata retrieval still proceeds on
        // connections that reject it.
        conn.SetConnectionProperty("_ignore_generateschemafiles", "true");
      }
      catch (Exception) { }

      TableInfo table;
      ColumnInfo[] columns;
      // The finally block resets the property even when ListTableInfo or ListColumnsOrThrow
      // throws. Lookups use the original TableName; only the returned TableInfo carries the
      // renamed name.
      try {
      // Get the table metadata for the table.
      // Pass parameters to force retrieval of exact case
      table = DataConnectionHelper.ListTableInfo(conn, tableCatalog, tableSchema, tableName, true, false);

      // Rename the table after the base name of the output file.
      table = this.ApplyTableName(table, opState.GetItemText("FileName"));
      
      // Get the column metadata for the table.
      columns = DataConnectionHelper.ListColumnsOrThrow(conn, tableCatalog, tableSchema, tableName);
      }
      finally {
      // Done getting column names; reset ignore generate schema
      try {
        conn.SetConnectionProperty("_ignore_generateschemafiles", "false");
      }
      catch (Exception) { }
      }

      // Create a properties object containing all the rsdattr: input to the CreateSchema operation.
      IValueNode props = opState.CreateItem();
      // Each output item matching rsdattr:* is stored without its prefix, so an item rsdattr:foo
      // becomes property foo holding that item's text.
      foreach (string propName in opState.GetOutputItem().GetValueArray("rsdattr:*")) { props.SetValue(StringUtil2.Substring(propName, "rsdattr:".Length), opState.GetItemText(propName)); }
      
      // Create the schema definition for the table.
      bool simplifyNames = StringUtil.ParseBool(opState.GetItemText("SimplifyNames"), true);
      // Names are simplified only when both the SimplifyNames input and the connection's
      // UseSimpleNames property parse as true; true is the default passed to each ParseBool.
      if (simplifyNames) {
        simplifyNames = StringUtil.ParseBool(conn.GetConnectionProperty("UseSimpleNames"), true);
      }
      string getOp = opState.GetItemText("GetOp");
      string postOp = opState.GetItemText("PostOp");
      string mergeOp = opState.GetItemText("MergeOp");
      string deleteOp = opState.GetItemText("DeleteOp");
      string getDeletedOp = opState.GetItemText("GetDeletedOp");
      // Op names are passed exactly as read, including empty ones.
      string schemaDef = DataConnectionHelper.BuildApiScript(table, columns, props, getOp, postOp, mergeOp, deleteOp, getDeletedOp, simplifyNames);

      return schemaDef;
    }

    /// <summary>
    /// Returns a copy of the table with only its name replaced by the file path's base name. An
    /// empty path, or any exception while deriving the name or copying, returns the original table
    /// unchanged.
    /// </summary>
    public TableInfo ApplyTableName(TableInfo table, string filePath) {
      if(StringUtil.IsInputEmpty(filePath)) {
        return table;
      }

      try {
        string name = StringUtil.GetBaseName(filePath);
        return TableInfo.CreateFrom(table, table.GetCatalogName(), table.GetSchemaName(), name, table.GetTableType(), table.GetProperties(), table.GetRemark(), table.GetIsHidden());
      }
      catch (Exception) {
        return table;
      }
    }
  }
  /// <summary>
  /// Base builder for schema scripts created from supplied column details.
  /// </summary>
  internal abstract class SchemaBuilderBase : ITextSource {
    /// <summary>
    /// The array order fixes the order of the api:script method blocks in the output.
    /// </summary>
    public static string[] HttpMethods = new string[]{ "GET", "POST", "MERGE", "DELETE" };

    /// <summary>
    /// Both fields are assigned at the start of Apply, so the abstract XML methods may rely on them
    /// only during Apply.
    /// </summary>
    protected internal IScriptContext Context;
    protected internal DataConnection Connection;

    protected internal abstract string GetAttributesXml();
    protected internal abstract string GetInputsXml();
    protected internal abstract string GetMethodXml(string name);

    public string GetText() {
      return null;
    }

    public void Apply(IScriptContext opState) {
      Context = opState;
      Connection = (DataConnection)opState.GetContextObject("connection");

      string folder = opState.GetItemText("location");
      string resource = opState.GetItemText("TableName");
      string description = "";
      bool createIfNotExists = StringUtil.ParseBool(opState.GetItemText("CreateNotExist"), false);
      // The target is location combined with TableName plus ".rsd", so TableName controls the file
      // name.
      string filePath = StringUtil.PathCombine(folder, resource + ".rsd");

      if(!StringUtil.IsDirectoryExists(folder)) {
        throw ErrorFactory.Create("CreateSchemaBase", "The {0} folder does not exist.", new string[] { folder });
      }

      // Rejects a TableName whose separators or ".." segments resolve the file outside the
      // location folder.
      if(!IsWithinFolder(folder, filePath)) {
        throw ErrorFactory.Create("CreateSchemaBase", "The {0} file is outside the {1} folder.", new string[] { filePath, folder });
      }

      // With CreateNotExist true, an existing file is left untouched and AffectedTables is
      // reported as 0; otherwise an existing file is an error.
      if(StringUtil.IsFileExists(filePath)) {
        if(createIfNotExists) {
          opState.SetItemValue("AffectedTables", "0");
          opState.PushResult();
          return;
        }
        else {
          throw ErrorFactory.Create("CreateSchemaBase", "The {0} file exists.", new string[] { filePath });
        }
      }

      SqlTextBuilder schema = new SqlTextBuilder();
      schema.Append("<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\" xmlns:other=\"http://apiscript.com/ns?v1\">\n");
      schema.Append("\n");
      // The description is always empty; both values are XML-escaped for use inside attributes.
      schema.Append("  <api:info title=\"" + System.Security.SecurityElement.Escape(resource) + "\" desc=\"" + System.Security.SecurityElement.Escape(description) + "\" other:version=\"20\" ");
      schema.Append(this.GetExtraAttributes());
      schema.Append(">\n");
      schema.Append("    <!-- You can modify the name, type, and column size here.  The name must match the values in the api:script block below -->\n");

      // All eight column arrays must have the same item count. The check runs before anything is
      // written, so a mismatch throws with no file created.
      int count = Context.GetItemCount("ColumnNames");
      if(count != opState.GetItemCount("ColumnAutoIncrements") ||
         count != opState.GetItemCount("ColumnDataTypes") ||
         count != opState.GetItemCount("ColumnSizes") ||
         count != opState.GetItemCount("ColumnScales") ||
         count != opState.GetItemCount("ColumnIsKeys") ||
         count != opState.GetItemCount("ColumnIsNulls") ||
         count != opState.GetItemCount("ColumnDefaults")) {
        throw ErrorFactory.Create("Create SchemaBase", "The count of attribute for columns does not match.", new object[0]);
      }

      schema.Append(this.GetAttributesXml());

      schema.Append("  </api:info>\n");
      schema.Append("\n");

      schema.Append(this.GetInputsXml());

      // A method block is emitted only when the subclass returns non-empty XML for it.
      for(int i = 0; i < HttpMethods.Length; i++) {
        string op = this.GetMethodXml(HttpMethods[i]);
        if(!StringUtil.IsInputEmpty(op)) {
          schema.Append("  <api:script method=\"").Append(HttpMethods[i]).Append("\">\n");
          schema.Append(op);
          schema.Append("  </api:script>\n");
        }
      }

      schema.Append("</api:script>");

      // Then write the schema to a file.
      try {
        // AffectedTables is set to 1 only after a successful write. Exceptions from PushResult are
        // also caught here and reported as a write failure.
        StringUtil.WriteFile(schema.ToString(), filePath);
        opState.SetItemValue("AffectedTables", "1");
        opState.PushResult();
      }
      catch(Exception ex) {
        throw ErrorFactory.Create("CreateSchemaBase", "Writing CreateSchema script is failed. Error:{0}", new string[] { StringUtil.GetExceptionMessage(ex) });
      }
    }

    /// <summary>
    /// The return value is appended inside the api:info opening tag, so overrides must return
    /// attribute text.
    /// </summary>
    protected internal virtual string GetExtraAttributes() {
      string security = "";
      return security;
    }

    private static bool IsWithinFolder(string folder, string filePath) {
      string baseDir = System.IO.Path.GetFullPath(folder);
      // Ensuring a trailing separator stops sibling folders that share a prefix from matching. For
      // folder C:\data, baseDir becomes C:\data\, so C:\data2\x.rsd fails the check.
      if(!baseDir.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) && !baseDir.EndsWith(System.IO.Path.AltDirectorySeparatorChar.ToString())) {
        baseDir += System.IO.Path.DirectorySeparatorChar;
      }
      string fullPath = System.IO.Path.GetFullPath(filePath);
      // The prefix comparison ignores case.
      return fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
    }
  }
}
