/*
 * Builds, once and in the static constructor, a table keyed by upper-cased product name whose
 * values map upper-case script file names to XML script text. ForProduct upper-cases the product
 * name and returns a new instance whose scripts come from that table, or an empty dictionary when
 * the product is unknown. GetScript upper-cases the requested name before looking it up, so
 * callers may pass any case that upper-cases to a stored key.
 */
using System; using System.Reflection; using System.Text; using System.IO; using System.Resources; using System.Collections; using System.Collections.Generic;
namespace RedshiftProvider {
 internal class ProductMetadata
 {
    /// <summary>
    /// Filled only by the static constructor, under the key REDSHIFT.
    /// </summary>
    private static AliasDictionary<string,AliasDictionary<string,string>> productScripts;
    /// <summary>
    /// Starts empty, so an instance for an unknown product finds no scripts and GetScript returns
    /// null.
    /// </summary>
    private         AliasDictionary<string,      string     > scripts     = new AliasDictionary<string,      string     >();
    /// <summary>
    /// Private, so instances come only from ForProduct.
    /// </summary>
    private ProductMetadata(){}
    static ProductMetadata()
    { productScripts = new AliasDictionary<string, AliasDictionary<string, string>>();
      // The key is upper-cased with the same ToUpper call that ForProduct applies, so both sides
      // agree under the current culture.
      AliasDictionary<string,string>                                                                          Jd= new AliasDictionary<string,string>(); productScripts.R("Redshift".ToUpper(),Jd);
      // Each key is a file-style name and each value is a script document; these .RSD entries hold
      // only a title and a description.
      Jd.R("SYS_DATA.RSD"                                , "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">" +
                                                           "  <mirorel:info title=\"sys_data\" description=\"This is a system table that provides data from the specified Oracle DB. Normally you do not use this table directly.\">" +
                                                           "  </mirorel:info>" +
                                                           "</mirorel:script>");
      Jd.R("SYS_TABLECOLUMNS.RSD"                        , "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">" +
                                                           "  <mirorel:info title=\"sys_tablecolumns\" description=\"This scripts lists the table columns.\">" +
                                                           "  </mirorel:info>" +
                                                           "</mirorel:script>");
      Jd.R("SYS_TABLES.RSD"                              , "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">" +
                                                           "  <mirorel:info title=\"sys_tablecolumns\" description=\"This scripts lists the table columns.\">" +
                                                           "  </mirorel:info>" +
                                                           "</mirorel:script>");
      Jd.R("SYS_VIEWS.RSD"                               , "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">"  +
                                                           "  <mirorel:info title=\"sys_views\" description=\"This lists the available views.\">" +
                                                           "  </mirorel:info>" +
                                                           "</mirorel:script>");
      // The .MIROREL entries push an operation, while the .RSD entries above only carry info blocks.
      Jd.R("SYS_ACTIVATELICENSE.MIROREL"                     , "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">" +
                                                           "  <mirorel:info title=\"SYS_ACTIVATELICENSE\" description=\"\" other:ishidden=\"true\">" +
                                                           "    <input name=\"ProductKey\"   required =\"true\"     desc=\"The product key to be activated.\"/>" +
                                                           "    <input name=\"FileLocation\" required =\"true\"     desc=\"The location to store the license file.\"/>" +
                                                           "  </mirorel:info>" +
                                                           "  <mirorel:push op=\"coreInstallLicense\"/>" +
                                                           "</mirorel:script>");
      // CacheType is limited to the listed values, and neither input is marked required.
      Jd.R("SYS_CLEARMETADATACACHE.MIROREL"                  , "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">" +
                                                           "  <mirorel:info title=\"SYS_CLEARMETADATACACHE\" description=\"\" other:ishidden=\"true\">" +
                                                           "    <input name=\"CacheType\" desc=\"The cache type.\" values=\"All,Tables,Views,TableColumns,Procedures,ProcedureParameters\" />" +
                                                           "    <input name=\"Name\" desc=\"The table or procedure name.\"/>" +
                                                           "  </mirorel:info>" +
                                                           "  <mirorel:push op=\"coreClearMetadataCache\"/>" +
                                                           "</mirorel:script>");
      // Requires a name, an email and a file location, and pushes the same operation as
      // SYS_ACTIVATELICENSE.
      Jd.R("SYS_INSTALLTRIALLICENSE.MIROREL"                 , "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">" +
                                                           "  <mirorel:info title=\"SYS_INSTALLTRIALLICENSE\" description=\"\" other:ishidden=\"true\">" +
                                                           "    <input name=\"Name\"         required =\"true\"     desc=\"The user name.\"/>" +
                                                           "    <input name=\"Email\"        required =\"true\"     desc=\"The user email address.\"/>" +
                                                           "    <input name=\"FileLocation\" required =\"true\"     desc=\"The location to store the license file.\"/>" +
                                                           "  </mirorel:info>" +
                                                           "  <mirorel:push op=\"coreInstallLicense\"/>" +
                                                           "</mirorel:script>");
      // Marked internal and declares a single NextPageToken string attribute of column size 255
      // with an extension marker.
      Jd.R("SYS_EXTENSIONCOLUMNS.RSD"                    , "<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns/rsbscript/2\">" +
                                                           "  <mirorel:info title=\"sys_extensionColumns\" description=\"A list of extension columns\" other:isinternal=\"true\">" +
                                                           "    <attr name=\"NextPageToken\" xs:type=\"string\" columnsize=\"255\" description=\"The token of the next page data.\" other:extension=\"api_call\" />" +
                                                           "  </mirorel:info>" +
                                                           "</mirorel:script>");
    }
    /// <summary>
    /// A null or empty name returns null at once. A name with no stored entry also returns null,
    /// because ContainsKey is checked before R reads the value.
    /// </summary>
    public string        GetScript (string name)  { string s = null; if (string.IsNullOrEmpty(name)) return s; string nm = name.ToUpper(); if (scripts.ContainsKey(nm)) s = scripts.R(nm); return s; }    
    /// <summary>
    /// An empty name or an unknown name gives false.
    /// </summary>
    public bool          HasScript (string name)  { return GetScript(name) != null;                                                                                                              }
    /// <summary>
    /// The array is sized from scripts.u() and not grown, so the enumerator from scripts.i() must
    /// yield no more names than that count.
    /// </summary>
    public string[]     GetScriptNames ()             
    { IBoxedValue e = scripts.i();  string[] a= new string[scripts.u()]; int c = 0; while (e.HasNext()) { a[c++] = (string)e.Next(); } return (a);
    }
    public static ProductMetadata             GetRedshiftMetadata()        { return (ForProduct("Redshift"));  }
    
    /// <summary>
    /// A null pA throws NullReferenceException from ToUpper. For example, "redshift" becomes
    /// "REDSHIFT", which is found, while any other product gets an instance with no scripts.
    /// </summary>
    public static ProductMetadata              ForProduct (string     pA) { string pB = pA.ToUpper(); ProductMetadata result = new ProductMetadata(); if (productScripts.ContainsKey(pB)) result.scripts = productScripts.R(pB); return (result); }
 }
}
