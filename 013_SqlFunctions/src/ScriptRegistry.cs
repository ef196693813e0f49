/*
 * Maps a provider name to a table of named script texts, and hands out registry objects that look
 * scripts up by name. The static constructor fills one shared table, stored under the upper-cased
 * provider name. ForProvider gives each new registry that shared table when the provider is known,
 * or leaves it an empty one when it is not. FindScript, HasScript and GetScriptNames then read
 * only that table. Both the stored keys and every lookup are upper-cased, so names match
 * regardless of case.
 */
namespace SqlFunctions
{
    using System;

    internal class ScriptRegistry
    {
        /// <summary>
        /// Outer key is the upper-cased provider name. The inner table maps upper-cased script file
        /// names, extension included, to script text. It is filled once and shared by every
        /// registry made for that provider.
        /// </summary>
        private static TypedHashtable<string, TypedHashtable<string, string>> providerScripts;
        /// <summary>
        /// Starts empty, so a registry for an unknown provider finds nothing and reports no names.
        /// ForProvider replaces it by reference, not by copy, when the provider is registered.
        /// </summary>
        private TypedHashtable<string, string> scripts = new TypedHashtable<string, string>();

        static ScriptRegistry()
        {
            providerScripts = new TypedHashtable<string, TypedHashtable<string, string>>();
            TypedHashtable<string, string> scripts = new TypedHashtable<string, string>();
            // The key is stored upper-cased to match the ToUpper call in ForProvider. A mixed-case
            // key here could never be found.
            providerScripts.SetItem("Snowflake".ToUpper(), scripts);
            // Keys are written already in upper case because FindScript upper-cases the requested
            // name before lookup. The extension is part of the key, so "sys_catalogs" without
            // ".rsd" will not match.
            scripts.SetItem("SYS_CATALOGS.RSD", "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">  <mirorel:info title=\"sys_schemas\" description=\"This is the schema name of the Snowflake. \">    <input name=\"*\" desc=\"\" />   </mirorel:info>  <mirorel:call op=\"snowflakeadoListCatalog\" out=\"toout\">    <mirorel:push item=\"toout\" />  </mirorel:call></mirorel:script>");
            scripts.SetItem("SYS_CONNECT.RSD", "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">  <mirorel:info title=\"Sys_Connect\" description=\"This is a system table that allows you to test a connection to Snowflake.\">  </mirorel:info>  <mirorel:call op=\"snowflakeadoListCatalog\" out=\"toout\" /></mirorel:script>");
            scripts.SetItem("SYS_DATA.RSD", "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">  <mirorel:info title=\"sys_tables\" description=\"This lists the available tables.\">    <input name=\"*\" desc=\"\" />  </mirorel:info>   <mirorel:script method=\"GET\">    <mirorel:call op=\"snowflakeadoExecuteSelect\" in=\"_input\">      <mirorel:push/>    </mirorel:call>  </mirorel:script>  <mirorel:script method=\"MERGE\">    <mirorel:call op=\"snowflakeadoExecuteUpdate\" input=\"_input\">      <mirorel:push />    </mirorel:call>  </mirorel:script>  <mirorel:script method=\"POST\">    <mirorel:call op=\"snowflakeadoExecutePost\" input=\"_input\">     <mirorel:push />    </mirorel:call>  </mirorel:script>  <mirorel:script method=\"DELETE\">    <mirorel:call op=\"snowflakeadoExecuteDelete\" input=\"_input\">      <mirorel:push />    </mirorel:call>    </mirorel:script></mirorel:script>");
            scripts.SetItem("SYS_SCHEMAS.RSD", "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">  <mirorel:info title=\"sys_schemas\" description=\"This is the schema name of the Snowflake. \">    <input name=\"*\" desc=\"\" />   </mirorel:info>  <mirorel:call op=\"snowflakeadoListSchema\" out=\"toout\">    <mirorel:push item=\"toout\" />  </mirorel:call></mirorel:script>");
            scripts.SetItem("SYS_TABLECOLUMNS.RSD", "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">  <mirorel:info title=\"sys_tablecolumns\" description=\"This scripts lists the table columns.\">     <input name=\"*\" desc=\"\" />   </mirorel:info>  <mirorel:call op=\"snowflakeadoListColumns\" out=\"toout\">    <mirorel:push item=\"toout\" />  </mirorel:call></mirorel:script>");
            scripts.SetItem("SYS_TABLES.RSD", "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">  <mirorel:info title=\"sys_tables\" description=\"This lists the available tables.\">    <input name=\"*\" desc=\"\" />  </mirorel:info>  <mirorel:script method=\"GET\">     <mirorel:set attr=\"action\" value=\"Get\" />    <mirorel:call op=\"snowflakeadoListTables\" out=\"toout\">      <mirorel:push item=\"toout\"/>    </mirorel:call>  </mirorel:script>  <mirorel:script method=\"MERGE\">    <mirorel:set attr=\"action\" value=\"Merge\" />    <mirorel:call op=\"snowflakeadoListTables\" out=\"toout\">      <mirorel:push item=\"toout\"/>    </mirorel:call>  </mirorel:script>  <mirorel:script method=\"POST\">    <mirorel:set attr=\"action\" value=\"Post\" />    <mirorel:call op=\"snowflakeadoListTables\" out=\"toout\">      <mirorel:push item=\"toout\"/>    </mirorel:call>  </mirorel:script>  <mirorel:script method=\"DELETE\">    <mirorel:set attr=\"action\" value=\"Delete\" />    <mirorel:call op=\"snowflakeadoListTables\" out=\"toout\">      <mirorel:push item=\"toout\"/>    </mirorel:call>  </mirorel:script>  </mirorel:script>");
            scripts.SetItem("SYS_VIEWS.RSD", "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">  <mirorel:info title=\"sys_views\" description=\"This lists the views available to the data provider.\">    <input name=\"*\" desc=\"\" />  </mirorel:info>  <mirorel:call op=\"snowflakeadoListViews\" out=\"toout\" >    <mirorel:push item=\"toout\" />  </mirorel:call></mirorel:script>");
            // Entries with the .MIROREL extension sit in the same table as the .RSD ones. Callers
            // must ask for the exact extension to reach either kind.
            scripts.SetItem("SYS_ACTIVATELICENSE.MIROREL", "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">  <mirorel:info title=\"SYS_ACTIVATELICENSE\" description=\"\" other:ishidden=\"true\">    <input name=\"ProductKey\"   required =\"true\"     desc=\"The product key to be activated.\"/>    <input name=\"FileLocation\" required =\"true\"     desc=\"The location to store the license file.\"/>  </mirorel:info>  <mirorel:push op=\"coreInstallLicense\"/></mirorel:script>");
            scripts.SetItem("SYS_CLEARMETADATACACHE.MIROREL", "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">  <mirorel:info title=\"SYS_CLEARMETADATACACHE\" description=\"\" other:ishidden=\"true\">    <input name=\"CacheType\" desc=\"The cache type.\" values=\"All,Tables,Views,TableColumns,Procedures,ProcedureParameters\" />    <input name=\"Name\" desc=\"The table or procedure name.\"/>  </mirorel:info>  <mirorel:push op=\"coreClearMetadataCache\"/></mirorel:script>");
            scripts.SetItem("SYS_INSTALLTRIALLICENSE.MIROREL", "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">  <mirorel:info title=\"SYS_INSTALLTRIALLICENSE\" description=\"\" other:ishidden=\"true\">    <input name=\"Name\"         required =\"true\"     desc=\"The user name.\"/>    <input name=\"Email\"        required =\"true\"     desc=\"The user email address.\"/>    <input name=\"FileLocation\" required =\"true\"     desc=\"The location to store the license file.\"/>  </mirorel:info>  <mirorel:push op=\"coreInstallLicense\"/></mirorel:script>");
            // This entry carries only an info block declaring one attribute, with no call or push
            // step.
            scripts.SetItem("SYS_EXTENSIONCOLUMNS.RSD", "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">  <mirorel:info title=\"sys_extensionColumns\" description=\"A list of extension columns\" other:isinternal=\"true\">    <attr name=\"NextPageToken\" xs:type=\"string\" columnsize=\"255\" description=\"The token of the next page data.\" other:extension=\"api_call\" />  </mirorel:info></mirorel:script>");
        }

        /// <summary>
        /// Private, so instances come only from ForProvider or ForSnowflake, which decide which
        /// table the instance reads.
        /// </summary>
        private ScriptRegistry()
        {
        }

        /// <summary>
        /// Returns null for a null or empty name and for a name with no entry, and never throws for
        /// a missing script. Example: "sys_tables.rsd" is upper-cased to "SYS_TABLES.RSD", found,
        /// and its text returned.
        /// </summary>
        public string FindScript(string name)
        {
            string str = null;
            string str2;
            if (string.IsNullOrEmpty(name))
            {
                return str;
            }
            if (this.scripts.ContainsKey(str2 = name.ToUpper()))
            {
                str = this.scripts.GetItem(str2);
            }
            return str;
        }

        /// <summary>
        /// True exactly when FindScript returns text, so it follows the same case and extension
        /// rules.
        /// </summary>
        public bool HasScript(string name)
        {
            return (this.FindScript(name) != null);
        }

        /// <summary>
        /// The array is sized by GetCount2 and filled one slot per key the holder yields while
        /// IsDirty reports true, so those two counts must agree. Names come out in whatever order
        /// the key list gives, already upper-cased.
        /// </summary>
        public string[] GetScriptNames()
        {
            IObjectHolder keys = this.scripts.GetKeyList();
            string[] strArray = new string[this.scripts.GetCount2()];
            int num = 0;
            while (keys.IsDirty())
            {
                strArray[num++] = (string) keys.GetObject();
            }
            return strArray;
        }

        public static ScriptRegistry ForSnowflake()
        {
            return ForProvider("Snowflake");
        }

        /// <summary>
        /// A null provider makes the ToUpper call throw NullReferenceException. Example:
        /// "snowflake" becomes "SNOWFLAKE", which is registered, so the registry shares the static
        /// script table. Any other name yields an empty registry rather than an error.
        /// </summary>
        public static ScriptRegistry ForProvider(string provider)
        {
            string key = provider.ToUpper();
            ScriptRegistry registry = new ScriptRegistry();
            if (providerScripts.ContainsKey(key))
            {
                registry.scripts = providerScripts.GetItem(key);
            }
            return registry;
        }
    }
}
