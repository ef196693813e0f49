/*
 * Holds built-in XML script resources, keyed first by an uppercased provider name and then by an
 * uppercased resource name. The static constructor fills one shared two-level table once per
 * process. GetDefault or GetForProvider then builds an instance whose resources are that
 * provider's inner table, or an empty table when the name is unknown. Callers fetch a script by
 * name through GetResource or HasResource, or list the names with GetResourceNames.
 */
using System;

namespace SqlFunctions {
	internal class SchemaRegistry {
		/// <summary>
		/// The outer key is an upper-case provider name, the inner key an upper-case resource name
		/// such as SYS_TABLES.RSD, and the value is the script text; only the static constructor
		/// fills it.
		/// </summary>
		private static TypedHashtable<string, TypedHashtable<string, string>> tables;
		/// <summary>
		/// Starts as an empty table, so an instance for an unknown provider answers every lookup
		/// with null and lists no names; GetForProvider swaps in the provider's table when one
		/// exists.
		/// </summary>
		private TypedHashtable<string, String> resources = new TypedHashtable<string, String>();
#region Constructors
		private SchemaRegistry() {}
		/// <summary>
		/// Runs once before the type is first used, so every instance sees the fully built table. A
		/// new resource needs one more Put here with an upper-case key, because GetResource
		/// uppercases the name it looks up.
		/// </summary>
		static SchemaRegistry() {
			tables = new TypedHashtable<string, TypedHashtable<string, string>>();
			TypedHashtable<string, String> p1 = new TypedHashtable<string, string>();
			// Registered under the uppercased form of the same literal GetDefault passes, so the
			// default instance resolves to this table.
			tables.Put("Elasticsearch".ToUpper(), p1);

            	// Connection test table: its script declares no columns or inputs and only calls
            	// the test-connection operation.
            	p1.Put("SYS_CONNECT.RSD", @"<mirorel:script xmlns:mirorel=""http://www.melmetro.com/ns/rsbscript/2"">  <mirorel:info title=""sys_connect"" description=""This is a system table that allows you to test a connection."">  </mirorel:info>  <mirorel:call op=""elasticsearchadoTestConnection"" out=""toout"" />      </mirorel:script>");
            	// Generic data table: a GET request is routed to the select operation, while POST,
            	// MERGE and DELETE all go to the one modify operation, with TableName and any
            	// other inputs passed through.
            	p1.Put("SYS_DATA.RSD", @"<mirorel:script xmlns:mirorel=""http://www.melmetro.com/ns/rsbscript/2"">  <mirorel:info title=""sys_data"" description=""This is a system table that provides data from Elasticsearch. Normally you do not use this table directly. It is used when you access data from Elasticsearch tables."">    <input name=""*""           desc=""Input varies depending on the table."" />    <input name=""TableName""   desc=""The name of the table."" />      </mirorel:info>    <mirorel:script method=""GET"">    <mirorel:push op=""elasticsearchadoSelect"" out=""toout"" />  </mirorel:script>    <mirorel:script method=""POST"">    <mirorel:push op=""elasticsearchadoModify"" out=""toout"" />  </mirorel:script>    <mirorel:script method=""MERGE"">    <mirorel:push op=""elasticsearchadoModify"" out=""toout"" />  </mirorel:script>    <mirorel:script method=""DELETE"">    <mirorel:push op=""elasticsearchadoModify"" out=""toout"" />  </mirorel:script>  </mirorel:script>");
            	// Index listing is handed to a core operation rather than a provider one; the attr
            	// elements fix the columns returned for a given TableName.
            	p1.Put("SYS_INDEXES.RSD", @"<mirorel:script xmlns:mirorel=""http://www.melmetro.com/ns/rsbscript/2"">  <mirorel:info title=""Sys_Indexes"" description=""This is a system table that lists the indexes of the table."">    <attr name=""IndexName""                    desc=""The name of the index."" />    <attr name=""ColumnName""                   desc=""The name of the column."" />    <attr name=""CatalogName""                  desc=""The name of the catalog."" />    <attr name=""SchemaName""                   desc=""The name of the schema."" />    <attr name=""TableName""                    desc=""The name of the table."" />    <attr name=""IsUnique""   xs:type=""boolean"" desc=""Indicates whether the index value is unique.""/>    <attr name=""IsPrimary""  xs:type=""boolean"" desc=""Indicates whether the column is primary key.""  />    <attr name=""Type""                         desc=""The type of the column."" />    <attr name=""SortOrder""                    desc=""The order used in the collation of the index."" />        <input name=""TableName"" desc=""The name of the table to list indexes for."" />  </mirorel:info>  <mirorel:push op=""coreListIndexes"" /></mirorel:script>");
	    	// Invoked when a result set closes; it receives the result set's page tokens and
	    	// iterator ids through its two inputs.
	    	p1.Put("SYS_RESULTSET_CLOSE.RSD", @"<mirorel:script xmlns:mirorel=""http://www.melmetro.com/ns/rsbscript/2"">  <mirorel:info title=""sys_resultset_close"" description=""It's invoked when the ResultSet is closed."">    <input name=""pagetoken#"" desc=""The page tokens of the resultset."" />    <input name=""iteratorid#"" desc=""The query iterator ids of the resultset."" />  </mirorel:info>    <mirorel:push op=""elasticsearchadoCloseResultSet""/>  </mirorel:script>");
                p1.Put("SYS_SCHEMAS.RSD", @"<mirorel:script xmlns:mirorel=""http://www.melmetro.com/ns/rsbscript/2"">  <mirorel:info title=""sys_schemas"" description=""This lists the available schemas."">  </mirorel:info>  <mirorel:script method=""GET"">    <mirorel:push op=""elasticsearchadoSysSchemas""/>  </mirorel:script></mirorel:script>");
            	// Column metadata: the attr list fixes five columns per described column, and
            	// SchemaName and TableName select what to describe.
            	p1.Put("SYS_TABLECOLUMNS.RSD", @"<mirorel:script xmlns:mirorel=""http://www.melmetro.com/ns/rsbscript/2"">  <mirorel:info title=""sys_tablecolumns"" description=""This is a system table that lists the metadata of the table columns."">    <attr name=""ColumnName""     desc=""The name of the column."" />    <attr name=""IsKey""          desc=""Whether or not the column is a key."" xs:type=""boolean"" />    <attr name=""SystemDataType"" desc=""The data type of the column."" />    <attr name=""IsReadOnly""     desc=""Whether or not the column is read-only."" xs:type=""boolean"" />    <attr name=""Description""    desc=""The description of the column."" />    <input name=""SchemaName"" desc=""The name of the schema to describe."" />    <input name=""TableName""  desc=""The name of the table to describe."" />    <input name=""*""          desc=""Additional inputs which may vary for various operations."" />  </mirorel:info>  <mirorel:call op=""elasticsearchadoSysTableColumns"" out=""toout"" ignoreprefix=""ahb"">    <mirorel:push item=""toout""/>  </mirorel:call></mirorel:script>");
            	// Runs two calls in sequence, tables first and then views, pushing both outputs,
            	// so one query on this resource returns both kinds of object.
            	p1.Put("SYS_TABLES.RSD", @"<mirorel:script xmlns:mirorel=""http://www.melmetro.com/ns/rsbscript/2"">  <mirorel:info title=""sys_tables"" description=""Lists the tables for the specified project and dataset."">    <attr name=""Id"" />    <attr name=""SchemaName"" />    <attr name=""CatalogName"" />    <attr name=""Type"" />    <attr name=""TableName"" desc=""The name of the table."" />    <attr name=""TableType#"" desc=""type of the table""  />        <input name=""SchemaName"" desc=""The name of the schema to describe."" />    <input name=""*""          desc=""Additional inputs which may vary for various operations."" />  </mirorel:info>  <mirorel:call op=""elasticsearchadoSysTables"" out=""toout"" >    <mirorel:push item=""toout""/>  </mirorel:call>  <mirorel:call op=""elasticsearchadoSysViews"" out=""toout"" >    <mirorel:push item=""toout""/>  </mirorel:call></mirorel:script>");
            	// Schema generation: TableName is the only required input, and by its own
            	// description FileName takes precedence over FileLocation; the Result output
            	// reports success or failure.
            	p1.Put("CREATESCHEMA.MIROREL", @"<mirorel:script xmlns:mirorel=""http://www.melmetro.com/ns/rsbscript/2"">  <mirorel:info title=""CreateSchema"" desc=""Creates a schema file for the collection."">    <input name=""SchemaName""      desc=""The name of the schema (the Elasticsearch index).""        required=""False""/>    <input name=""TableName""       desc=""The name of the collection (the Elasticsearch Type).""     required=""True""/>        <input name=""FileLocation""    desc=""The folder path where the generated schema (RSD) file will be stored. When specified the TableName will be used as the schema file name.""  />    <input name=""FileName""        desc=""The complete schema (RSD) file name of the generated schema. This input takes precedence of FileLocation.""  />        <output name=""Result""         desc=""Returns Success or Failure.""/>  </mirorel:info>  <mirorel:call op=""elasticsearchadoCreateSchema"">    <mirorel:push/>  </mirorel:call></mirorel:script>");
            	// Each input may hold several semicolon-separated values, per its description;
            	// only Action# and Index# are marked required, and the Success output reports the
            	// outcome.
            	p1.Put("MODIFYINDEXALIASES.MIROREL", @"<mirorel:script xmlns:mirorel=""http://www.melmetro.com/ns/rsbscript/2"">  <mirorel:info title=""ModifyIndexAliases"" desc=""Submits an alias request to modify index aliases."">    <input name=""Action#""           desc=""The action to perform such as 'add', 'remove', or 'remove_index'. Multiple actions are semi-colon separated.""        required=""True""/>    <input name=""Index#""            desc=""The name of the index. Multiple indexes are semi-colon separated.""                                                   required=""True""/>        <input name=""Alias#""            desc=""The name of the alias. Multiple aliases are semi-colon separated.""  />    <input name=""Filter#""           desc=""A filter to use when creating the alias.  This takes the raw JSON filter using Query DSL. Multiple filters are semi-colon separated.""  />    <input name=""Routing#""          desc=""The routing value to associate with the alias. Multiple routing values are semi-colon separated.""  />    <input name=""SearchRouting#""    desc=""The routing value to associate with the alias for searching operations. Multiple search routing values are semi-colon separated.""  />    <input name=""IndexRouting#""     desc=""The routing value to associate with the alias for indexing operations. Multiple index routing values are semi-colon separated.""  />        <output name=""Success""         desc=""Returns True if successful.""/>  </mirorel:info>  <mirorel:call op=""elasticsearchadoModifyIndexAliases"">    <mirorel:push/>  </mirorel:call></mirorel:script>");
            	// Marked hidden through other:ishidden; it pushes the same core install-license
            	// operation as SYS_INSTALLTRIALLICENSE below and differs only in the inputs it
            	// requires.
            	p1.Put("SYS_ACTIVATELICENSE.MIROREL", @"<mirorel:script xmlns:mirorel=""http://www.melmetro.com/ns/rsbscript/2"">  <mirorel:info title=""SYS_ACTIVATELICENSE"" description="""" other:ishidden=""true"">    <input name=""ProductKey""   required =""true""     desc=""The product key to be activated.""/>    <input name=""FileLocation"" required =""true""     desc=""The location to store the license file.""/>  </mirorel:info>  <mirorel:push op=""coreInstallLicense""/></mirorel:script>");
            	// Also marked hidden; CacheType is limited to the listed values, from All down to
            	// single object kinds, and Name narrows the clear to one table or procedure.
            	p1.Put("SYS_CLEARMETADATACACHE.MIROREL", @"<mirorel:script xmlns:mirorel=""http://www.melmetro.com/ns/rsbscript/2"">  <mirorel:info title=""SYS_CLEARMETADATACACHE"" description="""" other:ishidden=""true"">    <input name=""CacheType"" desc=""The cache type."" values=""All,Tables,Views,TableColumns,Procedures,ProcedureParameters"" />    <input name=""Name"" desc=""The table or procedure name.""/>  </mirorel:info>  <mirorel:push op=""coreClearMetadataCache""/></mirorel:script>");
            	// Requires name, email and file location, then pushes the same core
            	// install-license operation as the product-key entry above.
            	p1.Put("SYS_INSTALLTRIALLICENSE.MIROREL", @"<mirorel:script xmlns:mirorel=""http://www.melmetro.com/ns/rsbscript/2"">  <mirorel:info title=""SYS_INSTALLTRIALLICENSE"" description="""" other:ishidden=""true"">    <input name=""Name""         required =""true""     desc=""The user name.""/>    <input name=""Email""        required =""true""     desc=""The user email address.""/>    <input name=""FileLocation"" required =""true""     desc=""The location to store the license file.""/>  </mirorel:info>  <mirorel:push op=""coreInstallLicense""/></mirorel:script>");
            	// Has no call or push, only an info block marked internal. It serves only to
            	// declare the NextPageToken column, tagged as an api_call extension with size 255.
            	p1.Put("SYS_EXTENSIONCOLUMNS.RSD", @"<mirorel:script xmlns:mirorel=""http://www.melmetro.com/ns/rsbscript/2"">  <mirorel:info title=""sys_extensionColumns"" description=""A list of extension columns"" other:isinternal=""true"">    <attr name=""NextPageToken"" xs:type=""string"" columnsize=""255"" description=""The token of the next page data."" other:extension=""api_call"" />  </mirorel:info></mirorel:script>");
		}
#endregion
#region Public members

		/// <summary>
		/// The name is uppercased before the key test, so sys_tables.rsd finds SYS_TABLES.RSD. A
		/// null or empty name, or a name this instance's provider lacks, returns null rather than
		/// throwing.
		/// </summary>
		public String GetResource(String name) {
			String result = null;
			String key;
			if (string.IsNullOrEmpty(name)) return result;
			key = name.ToUpper();
			if (resources.ContainsKey(key)) result = resources.GetItem(key);
			return result;
		}
		/// <summary>
		/// True exactly when GetResource finds a script, so it follows the same uppercasing and the
		/// null-or-empty rule.
		/// </summary>
		public bool HasResource(string n) { return (GetResource(n) != null); }
		/// <summary>
		/// Sizes the array from the table's count and fills it from the key enumerator, so it
		/// yields the stored upper-case names; an instance for an unknown provider gets an empty
		/// array.
		/// </summary>
		public String[] GetResourceNames() {
			var e = resources.GetKeyList();
			var r = new string[resources.GetCount()];
			int i = 0;
			while (e.MoveNext()) r[i++] = (string)e.GetCurrent();
			return r;
		}

	    public static SchemaRegistry GetDefault() {
		return GetForProvider("Elasticsearch");
	    }
#endregion
#region Private members
		/// <summary>
		/// The name is uppercased to match the stored keys, so any casing of a registered name
		/// works. An unknown name still yields an instance, only with the empty table, and a null
		/// name throws NullReferenceException at ToUpper.
		/// </summary>
		public static SchemaRegistry GetForProvider(String table) {
			var util = new SchemaRegistry();
			var t = table.ToUpper();
			if (tables.ContainsKey(t)) util.resources = tables.GetItem(t);
			return util;
		}
#endregion
	}
}
