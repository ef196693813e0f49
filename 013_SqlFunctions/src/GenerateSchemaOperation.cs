/*
 * Creates a schema script for one table and writes it to the file named by the editor's FileName
 * metadata, then sets the "result" alias to "success" and calls CountRows. GenerateScript sets the
 * connection property "_ignore_generateschemafiles" to "true" while it reads the table info and
 * columns. It then collects every table attribute matching "rsdattr:*" and passes them, together
 * with the optional op names and the SimplifyNames choice, to DataHelper.BuildApiScript. GetName
 * returns an info block listing these inputs and the output.
 */
using System;

namespace SqlFunctions {
  internal class GenerateSchemaOperation : IQueryBuilder {
    /// <summary>
    /// Returns a descriptive info block rather than a bare name; only TableName and FileName are
    /// marked as required.
    /// </summary>
    public string GetName() {
      string info = "<mirorel:info title=\"CreateSchema\" desc=\"Creates a schema file for the specified table.\">\r\n  <input name=\"TableName\"       desc=\"The name of the table.\" required=\"True\"/>\r\n  <input name=\"FileName\"        desc=\"The full file path and name of the schema to generate.\" required=\"True\"/>\r\n  <input name=\"SimplifyNames\"   desc=\"Whether to output simple names for columns or not. Default is to simplify.\"/>\r\n  <input name=\"GetOp\"           desc=\"The name of the op used for executing a get.\"/>\r\n  <input name=\"PostOp\"          desc=\"The name of the op used for executing an insert.\"/>\r\n  <input name=\"MergeOp\"         desc=\"The name of the op used for executing an update.\"/>\r\n  <input name=\"DeleteOp\"        desc=\"The name of the op used for executing a delete.\"/>\r\n  <input name=\"GetDeletedOp\"    desc=\"The name of the op used for executing a getdeleted.\"/>\r\n  <output name=\"Result\"      desc=\"Returns Success or Failure.\"/>\r\n</mirorel:info>";
      return info;
    }
    public virtual void Build(ISchemaEditor editor) {
      string script = this.GenerateScript(editor);
      Utilities.WriteTextToService(editor, script, editor.GetMetadataValue("FileName"), false);
      editor.SetAlias("result", "success");
      editor.CountRows();
    }
    private string GenerateScript(ISchemaEditor editor) {
      EvdeFen.Sql.IDataConnection connection = (EvdeFen.Sql.IDataConnection)editor.GetContextObject("connection");
      string tableName = editor.GetMetadataValue("TableName");
      try {
        // A failure to set the property is swallowed, so script generation still goes ahead.
        connection.SetConnectionProperty("_ignore_generateschemafiles", "true");
      } catch (Exception) {
      }
      EvdeFen.Sql.TableInfo tableInfo;
      EvdeFen.Sql.ColumnInfo[] columns;
      try {
        tableInfo = DataHelper.GetTableInfoFromContext(editor, tableName, true);
        columns = DataHelper.ListColumns(connection, tableName);
      } finally {
        // The flag is set back to "false" after the column listing, also when a lookup throws.
        try {
          connection.SetConnectionProperty("_ignore_generateschemafiles", "false");
        } catch (Exception) {
        }
      }
      ResultRow attributes = editor.CreateReadOnlyItem();
      // Each attribute value is stored under the name as cut by c at the length of "rsdattr:".
      string[] attributeNames = editor.GetTable().uH("rsdattr:*");
      for (int i = 0; i < attributeNames.Length; i++) {
        string attributeName = attributeNames[i];
        attributes.Tn(StringSlicer.c(attributeName, "rsdattr:".Length), editor.GetMetadataValue(attributeName));
      }
      // True is passed as the default, matching the info block's note that names are simplified by
      // default.
      bool simplifyNames = Utilities.ParseBoolStrict(editor.GetMetadataValue("SimplifyNames"), true);
      string script = DataHelper.BuildApiScript(tableInfo, columns, attributes, editor.GetMetadataValue("GetOp"), editor.GetMetadataValue("PostOp"), editor.GetMetadataValue("MergeOp"), editor.GetMetadataValue("DeleteOp"), editor.GetMetadataValue("GetDeletedOp"), simplifyNames);
      return script;
    }
  }
}
