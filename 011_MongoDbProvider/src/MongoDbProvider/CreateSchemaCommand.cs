/*
 * Generates a schema file for one table. HandleCreateSchema checks provider permissions, builds
 * the script with BuildSchemaScript, writes it to the FileName input and reports success.
 * BuildSchemaScript reads table and column metadata while a connection property is temporarily set
 * to true, gathers every "rsdattr:" input into an attribute row, and passes the op names and the
 * simple-name choice to the script builder. ApplyTableFileName gives the table a name derived from
 * FileName.
 */
using System;
using System.Reflection;

namespace MongoDbProvider {
  internal class CreateSchemaCommand : IDescriber {
    public string GetSchemaDescription() {
      // TableName and FileName are the only inputs marked required; the op names and SimplifyNames
      // may be absent.
      string description = "<mirorel:info title=\"CreateSchema\" desc=\"Creates a schema file for the specified table.\">" + "\r\n" + "  <input name=\"TableName\"       desc=\"The name of the table.\" required=\"True\"/>" + "\r\n" + "  <input name=\"FileName\"        desc=\"The full file path and name of the schema to generate.\" required=\"True\"/>" + "\r\n" + "  <input name=\"SimplifyNames\"   desc=\"Whether to output simple names for columns or not. Default is to simplify.\"/>" + "\r\n" + "  <input name=\"GetOp\"           desc=\"The name of the op used for executing a get.\"/>" + "\r\n" + "  <input name=\"PostOp\"          desc=\"The name of the op used for executing an insert.\"/>" + "\r\n" + "  <input name=\"MergeOp\"         desc=\"The name of the op used for executing an update.\"/>" + "\r\n" + "  <input name=\"DeleteOp\"        desc=\"The name of the op used for executing a delete.\"/>" + "\r\n" + "  <input name=\"GetDeletedOp\"    desc=\"The name of the op used for executing a getdeleted.\"/>" + "\r\n" + "  <output name=\"Result\"      desc=\"Returns Success or Failure.\"/>" + "\r\n" + "</mirorel:info>";

      return (description);
    }

    public virtual void HandleCreateSchema(ISymbolTable input) {
      MongoDbConnection2 connection = (MongoDbConnection2)input.lb("connection");
      // The permission check runs before any metadata is read or any file is written.
      connection.CheckProviderPermissions("createschema", "CreateSchema");

      string script = BuildSchemaScript(input);
      StringUtil.k(input, script, input.AP("FileName"), false);

      input.sU("result", "success");
      input.Ar();
    }

    private string BuildSchemaScript(ISymbolTable input) {
      EvdeFen.Sql.IDataConnection connection = (EvdeFen.Sql.IDataConnection) input.lb("connection");

      string tableName = input.AP("TableName");

      // Errors from setting the property are ignored, so connections that reject it still build
      // the schema.
      try {
        connection.SetConnectionProperty("_ignore_generateschemafiles", "true");
      }
      catch (Exception) {
      }

      EvdeFen.Sql.TableInfo table;
      EvdeFen.Sql.ColumnInfo[] columns;
      try {
        table = DataTypeMapper.v(input, tableName, true);
        table = ApplyTableFileName(table, input.AP("FileName"));
        columns = DataTypeMapper.x(connection, tableName);
      }
      finally {
        // This runs in the finally block, so the property goes back to false even when the
        // metadata lookup throws.
        try {
          connection.SetConnectionProperty("_ignore_generateschemafiles", "false");
        }
        catch (Exception) {
        }
      }

      ResultRow attributes = input.AK();
      string[] attributeNames = input.AV().ld("rsdattr:*");

      for (int i = 0; i < attributeNames.Length; i++) {
        string attributeName = attributeNames[i];
        // The prefix length, 8, is passed along with each full name such as "rsdattr:title", and
        // that input's value is stored with it.
        attributes.MK(NameEquality.u(attributeName, "rsdattr:".Length), input.AP(attributeName));
      }

      bool simplifyNames = StringUtil.ev(input.AP("SimplifyNames"), true);

      // Simple names need both the SimplifyNames input and the connection's UseSimpleNames setting
      // to allow them. The setting is only read when the input allows them.
      if (simplifyNames) {
        simplifyNames = StringUtil.ev(connection.GetConnectionProperty("UseSimpleNames"), true);
      }

      string script = DataTypeMapper.l(table, columns, attributes, input.AP("GetOp"), input.AP("PostOp"), input.AP("MergeOp"), input.AP("DeleteOp"), input.AP("GetDeletedOp"), simplifyNames);

      return (script);
    }

    public EvdeFen.Sql.TableInfo ApplyTableFileName(EvdeFen.Sql.TableInfo table, string fileName) {
      // With no file name, the table keeps its original name.
      if (StringUtil.IsEmpty(fileName)) {
        return (table);
      }

      try {
        string newTableName = StringUtil.co(fileName);
        EvdeFen.Sql.TableInfo renamed = EvdeFen.Sql.TableInfo.CreateFrom(table, table.GetCatalogName(), table.GetSchemaName(),
            newTableName, table.GetTableType(), table.GetProperties(), table.GetRemark(), table.GetIsHidden());

        return (renamed);
      }
      catch (Exception) {
        return (table);
      }
    }
  }
}
