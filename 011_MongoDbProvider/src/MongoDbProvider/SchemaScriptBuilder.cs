/*
 * Writes a table schema file, named after the table with an .rsd extension, as an api:script XML
 * document built from column arrays held in an ISymbolTable. HandleCreateSchema checks the target
 * location and stores the input in Request. It then assembles the document, calling the abstract
 * GetInfoElements, GetMethodsHeader and GetMethodScript that subclasses supply. Those overrides
 * can read columns through GetColumnCount and GetColumnAttributes, which use Request, so Request
 * must be set before they run.
 */
using System;
using System.IO;
using System.Security;

namespace MongoDbProvider {
  internal abstract class SchemaScriptBuilder: IDescriber {
    /// <summary>
    /// The array order sets the order of the script blocks in the output.
    /// </summary>
    public static string[] ScriptMethods = new string[] { "GET", "POST", "MERGE", "DELETE" };
    /// <summary>
    /// Assigned at the start of HandleCreateSchema and read by the column helpers below.
    /// </summary>
    protected internal ISymbolTable Request;

    public string GetSchemaDescription() {
      string description = null;

      return (description);
    }

    public void HandleCreateSchema(ISymbolTable input) {
      Request = input;

      string location = input.AP("location");
      string tableName = input.AP("TableName");
      string description = "";

      bool createNotExist = StringUtil.ev(input.AP("CreateNotExist"), false);

      string filePath = StringUtil.i(location, tableName + ".rsd");

      // The checks run in order, so the containment test and the existing-file test are reached
      // only after the earlier checks pass.
      if (!StringUtil.cH(location)) {
        throw MessageFormatter.n("CreateSchemaBase", "The {0} folder does not exist.", location);
      }
      else if (!IsInsideFolder(location, filePath)) {
        throw MessageFormatter.n("CreateSchemaBase", "The {0} file is outside the {1} folder.", new object[] { filePath, location });
      }
      else if (StringUtil.B(filePath)) {
        if (createNotExist) {
          input.sU("AffectedTables", "0");
          input.Ar();
        }
        else {
          throw MessageFormatter.n("CreateSchemaBase", "The {0} file exists.", filePath);
        }
      }
      else {
        TextBuffer builder = new TextBuffer();
        builder.lz("<api:script xmlns:api=\"http://apiscript.com/ns?v1\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\" xmlns:other=\"http://apiscript.com/ns?v1\">" + "\n" + "\n");


        // The table name is XML-escaped because it lands inside an attribute value, while the
        // description is always empty here.
        builder.lz("  <api:info title=\"" + SecurityElement.Escape(tableName) + "\" desc=\"" + description + "\" other:version=\"20\">" + "\n");
        builder.lz("    <!-- You can modify the name, type, and column size here.  The name must match the values in the api:script block below -->" + "\n");

        int columnCount = Request.Ar("ColumnNames");

        // Every one of the seven other column arrays must have as many entries as ColumnNames, or
        // no file is written.
        if (!(columnCount == input.Ar("ColumnAutoIncrements") && columnCount == input.Ar("ColumnDataTypes") && columnCount == input.Ar("ColumnSizes")
           && columnCount == input.Ar("ColumnScales") && columnCount == input.Ar("ColumnIsKeys") && columnCount == input.Ar("ColumnIsNulls")
           && columnCount == input.Ar("ColumnDefaults"))) {
          throw MessageFormatter.n("Create SchemaBase", "The count of attribute for columns does not match.");
        }


        builder.lz(this.GetInfoElements());

        builder.lz("  </api:info>" + "\n" + "\n");

        builder.lz(this.GetMethodsHeader());

        for (int i = 0; i < ScriptMethods.Length; i++) {
          string methodScript = GetMethodScript(ScriptMethods[i]);

          // A method whose script is empty gets no api:script block at all.
          if (!StringUtil.IsEmpty(methodScript)) {
            builder.lz("  <api:script method=\"").lz(ScriptMethods[i]).lz("\">" + "\n");
            builder.lz(methodScript);
            builder.lz("  </api:script>" + "\n");
          }
        }

        builder.lz("</api:script>");

        // Any exception from writing or recording the result is rethrown with the error text
        // added.
        try {
          StringUtil.q(builder.ToString(), filePath);
          input.sU("AffectedTables", "1");
          input.Ar();
        }
        catch (Exception ex) {
          throw MessageFormatter.n("CreateSchemaBase", "Writing CreateSchema script is failed. Error:{0}", new object[] { StringUtil.Pd(ex) });
        }
      }
    }

    protected internal string[] GetColumnAttributes(int index) {
      // The element order differs from the check above: name, data type, size, scale, is-key,
      // is-null, default, then auto-increment last.
      string[] attributes = new string[] { Request.sP("ColumnNames", index), Request.sP("ColumnDataTypes", index), Request.sP("ColumnSizes", index), Request.sP("ColumnScales", index), Request.sP("ColumnIsKeys", index), Request.sP("ColumnIsNulls", index), Request.sP("ColumnDefaults", index), Request.sP("ColumnAutoIncrements", index) };

      return (attributes);
    }

    protected internal int GetColumnCount() {
      int count = Request.Ar("ColumnNames");
      return (count);
    }

    private static bool IsInsideFolder(string folder, string path) {
      // An empty or null folder resolves to the current directory.
      string basePath = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
      // The trailing separator stops a sibling folder from matching. For example,
      // "/data/schemas2/t.rsd" does not start with "/data/schemas/", and "/data/schemas/../t.rsd"
      // resolves to "/data/t.rsd", so both return false.
      if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString())) {
        basePath += Path.DirectorySeparatorChar;
      }
      string fullPath = Path.GetFullPath(path);
      return (fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase));
    }

    protected internal abstract string GetInfoElements();

    protected internal abstract string GetMethodsHeader();

    protected internal abstract string GetMethodScript(string p0);
  }
}
