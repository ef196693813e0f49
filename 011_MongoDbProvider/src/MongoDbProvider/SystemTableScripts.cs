/*
 * Holds built-in script texts, grouped per provider in a static table that the static constructor
 * fills once with a single "MONGODB" group. ForProvider, or GetDefault, which asks for "MongoDB",
 * builds a new instance whose scripts table is that provider's group, or an empty table for an
 * unknown name. GetScript, HasScript and GetScriptNames then read only from that table. Provider
 * and script names are upper-cased both when stored and when looked up, so lookups ignore case.
 */
using System;
using MongoDbProvider;
namespace MongoDbProvider {
    internal class SystemTableScripts {
        /// <summary>
        /// Maps an upper-cased provider name to that provider's script-name-to-text table; it is
        /// written only in the static constructor.
        /// </summary>
        private static TypedHashtable<string, TypedHashtable<string, string>> providerScripts;
        /// <summary>
        /// Script table of this instance: empty from the constructor, and replaced by ForProvider
        /// when the provider name is known.
        /// </summary>
        private TypedHashtable<string, string> scripts;
        private SystemTableScripts() {
            this.scripts = new TypedHashtable<string, string>();
        }
        /// <summary>
        /// Fills the provider table before any instance or static method can use it, because the
        /// runtime runs the static constructor before the first access to the type.
        /// </summary>
        static SystemTableScripts() {
			
            SystemTableScripts.providerScripts = new TypedHashtable<string, TypedHashtable<string, string>>();
            TypedHashtable<string, string> mongoScripts = new TypedHashtable<string, string>();
            // The key is upper-cased so that it matches ForProvider, which upper-cases its
            // argument before the lookup.
            SystemTableScripts.providerScripts.Replace("MongoDB".ToUpper(), mongoScripts);
            // Names ending in .RSD describe system tables and carry only an info block; names
            // ending in .MIROREL also run an operation and push its result.
            mongoScripts.Replace("SYS_CALL.RSD", "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">  <mirorel:info title=\"sys_call\" description=\"This is a system table that enables you call a store procedure from the specified MongoDB. Normally you do not use this table directly.\">  </mirorel:info></mirorel:script>");
            mongoScripts.Replace("SYS_CONNECT.RSD", "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">  <mirorel:info title=\"Sys_Connect\" description=\"This is a system table that allows you to test a connection.\">  </mirorel:info></mirorel:script>");
            // The "*" input lets callers pass any input name, alongside the named Table input.
            mongoScripts.Replace("SYS_DATA.RSD", "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">  <mirorel:info title=\"sys_data\" description=\"This is a system table that provides data from the specified MongoDB. Normally you do not use this table directly.\">    <input name=\"*\" desc=\"Input varies depending on the table.\" />    <input name=\"Table\" desc=\"The name of the table.\" />  </mirorel:info></mirorel:script>");
            mongoScripts.Replace("SYS_DISCONNECT.RSD", "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">  <mirorel:info title=\"sys_disconnect\" description=\"This is a system table that allows you to disconnect a connection.\">  </mirorel:info></mirorel:script>");
            mongoScripts.Replace("SYS_SCHEMAS.RSD", "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">  <mirorel:info title=\"sys_schemas\" description=\"This lists the available schemas.\">  </mirorel:info></mirorel:script>");
            mongoScripts.Replace("SYS_SPPARAMS.RSD", "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">  <mirorel:info title=\"sys_spparams\" description=\"This is a system table that lists the metadata of the procedure parameters.\">  </mirorel:info></mirorel:script>");
            mongoScripts.Replace("SYS_SPS.RSD", "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">  <mirorel:info title=\"sys_procedures\" description=\"This lists the available procedures.\">  </mirorel:info></mirorel:script>");
            // Declares five attributes for each column, plus three inputs that narrow the listing
            // to one table within a catalog and schema.
            mongoScripts.Replace("SYS_TABLECOLUMNS.RSD", "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">  <mirorel:info title=\"sys_tablecolumns\" description=\"This scripts lists the table columns.\">    <attr name=\"ColumnName\" desc=\"The name of the column.\" />    <attr name=\"IsKey\" desc=\"Whether or not the column is a key.\"  />    <attr name=\"SystemDataType\" desc=\"The data type of the column.\" />    <attr name=\"IsReadOnly\" desc=\"Whether or not the column is read-only.\" />    <attr name=\"Description\" desc=\"The description of the column.\" />    <input name=\"TableName\" desc=\"The table name for which to list columns.\" />    <input name=\"CatalogName\" desc=\"The catalog name for which to list columns.\" />    <input name=\"SchemaName\" desc=\"The schema name for which to list columns.\" />  </mirorel:info></mirorel:script>");
            // Each listed table carries Id, SchemaName, CatalogName, Type and TableName;
            // CatalogName and SchemaName also serve as filter inputs.
            mongoScripts.Replace("SYS_TABLES.RSD", "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">  <mirorel:info title=\"sys_tables\" description=\"This lists the available tables.\">  <attr name=\"Id\" />  <attr name=\"SchemaName\" />  <attr name=\"CatalogName\" />  <attr name=\"Type\" />  <attr name=\"TableName\" desc=\"The name of the table.\" />  <input name=\"CatalogName\" desc=\"The catalog name for which to list tables.\" />  <input name=\"SchemaName\" desc=\"The schema name for which to list tables.\" />  </mirorel:info></mirorel:script>");
            // Operation scripts follow one sequence. They set query to a call statement, then fill
            // its ? placeholders in order from the param# values taken from named inputs. They run
            // coreExecOperation into toout and push toout as the result. For AddDocument,
            // collection fills the first ? and document the second.
            mongoScripts.Replace("ADDDOCUMENT.MIROREL", "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">\t<mirorel:info title=\"AddDocument\" description=\"Insert entire JSON documents to MongoDB as-is.\">\t    <input  name=\"collection\"   desc=\"The collection name to be inserted.\" required=\"true\"/>    <input  name=\"document\"     desc=\"The JSON document to be inserted.\" required=\"true\"/>        \t\t<output name=\"success\"      desc=\"Returns true if the operation is successful, else an exception is returned.\" /> \t</mirorel:info>  <mirorel:set attr=\"query\" value=\"call AddDocument (?, ?)\" />  <mirorel:set attr=\"param#\" value=\"[_input.collection]\" />  <mirorel:set attr=\"param#\" value=\"[_input.document]\" />  <mirorel:call op=\"coreExecOperation\" out=\"toout\">    <mirorel:push item=\"toout\"/>  </mirorel:call></mirorel:script>");
            // The three param# values follow the order SchemaName, TableName, FileName, which must
            // match the three placeholders in the call statement.
            mongoScripts.Replace("CREATESCHEMA.MIROREL", "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">  <mirorel:info title=\"CreateSchema\" desc=\"Creates a schema file for the collection.\">    <input name=\"SchemaName\"       desc=\"The schema of the collection.\" required=\"True\"/>    <input name=\"TableName\"       desc=\"The name of the collection.\" required=\"True\"/>    <input name=\"FileName\"       desc=\"\tThe full file path and name of the schema to generate.\" required=\"True\"/>    <output name=\"Result\"      desc=\"Returns Success or Failure.\"/>  </mirorel:info>    <mirorel:set attr=\"query\" value=\"call CreateSchema (?, ?, ?)\" />  <mirorel:set attr=\"param#\" value=\"[_input.SchemaName]\" />  <mirorel:set attr=\"param#\" value=\"[_input.TableName]\" />  <mirorel:set attr=\"param#\" value=\"[_input.FileName]\" />    <mirorel:call op=\"coreExecOperation\" out=\"toout\">    <mirorel:push item=\"toout\"/>  </mirorel:call></mirorel:script>");
            // Declares no inputs and builds no query; it calls coreCreateUserTableImpl directly
            // and pushes its output.
            mongoScripts.Replace("CREATEUSERTABLE.MIROREL", "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">  <mirorel:info title=\"CreateUserTable\" desc=\"Creates a schema file for the collection.\">      </mirorel:info>      <mirorel:call op=\"coreCreateUserTableImpl\" out=\"toout\">    <mirorel:push item=\"toout\"/>  </mirorel:call></mirorel:script>");
            // Uses one placeholder, filled from the jsfunction input; the output columns vary with
            // what the function returns.
            mongoScripts.Replace("EVAL.MIROREL", "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">  <mirorel:info title=\"Eval\" description=\"Provides the ability to run JavaScript code on the MongoDB server.\">\t    <input  name=\"jsfunction\"      desc=\"A JavaScript function to execute.\" required=\"true\"/>    <output name=\"*\" desc=\"Output will vary for each collection.\"/>       </mirorel:info>  <mirorel:set attr=\"query\" value=\"call Eval (?)\" />  <mirorel:set attr=\"param#\" value=\"[_input.jsfunction]\" />  <mirorel:call op=\"coreExecOperation\" out=\"toout\">    <mirorel:push item=\"toout\"/>  </mirorel:call></mirorel:script>");
            // The placeholders are filled in the order collection, query, projection, and all
            // three inputs are marked required.
            mongoScripts.Replace("GETDOCUMENT.MIROREL", "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">\t<mirorel:info title=\"GetDocument\" description=\"Take a pass-through query to retrieve documents.\">\t    <input  name=\"collection\"      desc=\"The collection name to be inserted.\" required=\"true\"/>    <input  name=\"query\"           desc=\"The Mongo pass-through JSON-style query.\" required=\"true\"/>            <input  name=\"projection\"      desc=\"The Mongo pass-through JSON-style projection.\" required=\"true\"/>       <output name=\"*\" desc=\"Output will vary for each collection.\"/>     \t</mirorel:info>  <mirorel:set attr=\"query\" value=\"call GetDocument (?, ?, ?)\" />  <mirorel:set attr=\"param#\" value=\"[_input.collection]\" />  <mirorel:set attr=\"param#\" value=\"[_input.query]\" />  <mirorel:set attr=\"param#\" value=\"[_input.projection]\" />  <mirorel:call op=\"coreExecOperation\" out=\"toout\">    <mirorel:push item=\"toout\"/>  </mirorel:call></mirorel:script>");
            // Looks up one document by collection and _id and returns it as a single Document
            // string.
            mongoScripts.Replace("SEARCHDOCUMENT.MIROREL", "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">\t<mirorel:info title=\"SearchDocument\" description=\"Get the entire document as a string.\">\t    <input  name=\"collection\"    desc=\"The collection name to search.\" required=\"true\"/>    <input  name=\"_id\"           desc=\"The primary key value of the collection.\" required=\"true\"/>        \t\t<output name=\"Document\"      desc=\"Returns the entire document as a string.\" /> \t</mirorel:info>  <mirorel:set attr=\"query\" value=\"call SearchDocument (?, ?)\" />  <mirorel:set attr=\"param#\" value=\"[_input.collection]\" />  <mirorel:set attr=\"param#\" value=\"[_input._id]\" />  <mirorel:call op=\"coreExecOperation\" out=\"toout\">    <mirorel:push item=\"toout\"/>  </mirorel:call>  </mirorel:script>");
            // This and the other SYS_ operation scripts are marked hidden and push the result of a
            // core operation directly, with no query or parameters set first.
            mongoScripts.Replace("SYS_ACTIVATELICENSE.MIROREL", "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">  <mirorel:info title=\"SYS_ACTIVATELICENSE\" description=\"\" other:ishidden=\"true\">    <input name=\"ProductKey\"   required =\"true\"     desc=\"The product key to be activated.\"/>    <input name=\"FileLocation\" required =\"true\"     desc=\"The location to store the license file.\"/>  </mirorel:info>  <mirorel:push op=\"coreInstallLicense\"/></mirorel:script>");
            // The values list limits CacheType to All, Tables, Views, TableColumns, Procedures or
            // ProcedureParameters; Name narrows the clear to one table or procedure.
            mongoScripts.Replace("SYS_CLEARMETADATACACHE.MIROREL", "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">  <mirorel:info title=\"SYS_CLEARMETADATACACHE\" description=\"\" other:ishidden=\"true\">    <input name=\"CacheType\" desc=\"The cache type.\" values=\"All,Tables,Views,TableColumns,Procedures,ProcedureParameters\" />    <input name=\"Name\" desc=\"The table or procedure name.\"/>  </mirorel:info>  <mirorel:push op=\"coreClearMetadataCache\"/></mirorel:script>");
            // Uses the same coreInstallLicense operation as SYS_ACTIVATELICENSE, but with Name and
            // Email inputs in place of a product key.
            mongoScripts.Replace("SYS_INSTALLTRIALLICENSE.MIROREL", "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">  <mirorel:info title=\"SYS_INSTALLTRIALLICENSE\" description=\"\" other:ishidden=\"true\">    <input name=\"Name\"         required =\"true\"     desc=\"The user name.\"/>    <input name=\"Email\"        required =\"true\"     desc=\"The user email address.\"/>    <input name=\"FileLocation\" required =\"true\"     desc=\"The location to store the license file.\"/>  </mirorel:info>  <mirorel:push op=\"coreInstallLicense\"/></mirorel:script>");
            // Marked internal; declares NextPageToken as a string extension column of up to 255
            // characters.
            mongoScripts.Replace("SYS_EXTENSIONCOLUMNS.RSD", "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">  <mirorel:info title=\"sys_extensionColumns\" description=\"A list of extension columns\" other:isinternal=\"true\">    <attr name=\"NextPageToken\" xs:type=\"string\" columnsize=\"255\" description=\"The token of the next page data.\" other:extension=\"api_call\" />  </mirorel:info></mirorel:script>");
        }
        /// <summary>
        /// Returns null when the name is null or empty, or when it is absent from this instance's
        /// table; otherwise returns the text stored under the upper-cased name.
        /// </summary>
        public string GetScript(string name) {
            string result = null;
            if (string.IsNullOrEmpty(name)) {
                return result;
            }
            // Because keys are stored in upper case, "Eval.mirorel" becomes "EVAL.MIROREL" and
            // finds the Eval script.
            string key = name.ToUpper();
            if (this.scripts.ContainsKey(key)) {
                result = this.scripts.Get(key);
            }
            return result;
        }
        /// <summary>
        /// True only when GetScript finds a non-null text, so null or empty names give false.
        /// </summary>
        public bool HasScript(string name) {
            return this.GetScript(name) != null;
        }
        /// <summary>
        /// Sizes the array from CountEntries, then fills it with keys read from the key collection
        /// until its loop call returns false. The names come back in their stored upper-case form.
        /// </summary>
        public string[] GetScriptNames() {
            IHolder enumerator = this.scripts.GetKeyCollection();
            string[] result = new string[this.scripts.CountEntries()];
            int num = 0;
            while (enumerator.lj()) {
                result[num++] = (string)enumerator.lQ();
            }
            return result;
        }
        /// <summary>
        /// Equivalent to ForProvider("MongoDB"), which upper-cases the name to match the stored
        /// "MONGODB" key.
        /// </summary>
        public static SystemTableScripts GetDefault() {
            return SystemTableScripts.ForProvider("MongoDB");
        }
        /// <summary>
        /// A null providerName throws NullReferenceException at ToUpper. An unknown name still
        /// returns an instance, but with the empty table from the constructor, so GetScript finds
        /// nothing in it.
        /// </summary>
        public static SystemTableScripts ForProvider(string providerName) {
            string key = providerName.ToUpper();
            SystemTableScripts instance = new SystemTableScripts();
            if (SystemTableScripts.providerScripts.ContainsKey(key)) {
                instance.scripts = SystemTableScripts.providerScripts.Get(key);
            }
            return instance;
        }
    }
}
