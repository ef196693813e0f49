using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.Api.Common;
using WebReports.UI.Core;
using WebReports.Api.Programmability;

namespace WebReports.UI.Controls
{
    /// <summary>
    /// Editor for program code, its language, references and namespaces.
    /// </summary>
    public class CodeEditorCtrl : WebReports.UI.Client.BaseCtrl
    {
        protected HtmlGenericControl CodeEditorLanguage;
        protected HtmlSelect wrLanguageDD;
        protected HtmlGenericControl CodeEditorReferences;
        protected HtmlInputText CodeEditorReferencesInput;
        protected HtmlGenericControl CodeEditorNamespaces;
        protected HtmlInputText CodeEditorNamespacesInput;
        protected HtmlGenericControl CodeEditorTestWrapper;
        protected HtmlImage CheckmarkBtn;
        protected HtmlTextArea CodeArea;

        /// <summary>
        /// Sets the program code.
        /// </summary>
        /// <value>
        /// The program code.
        /// </value>
        public string ProgramCode { set { CodeArea.Value = value; } }

        /// <summary>
        /// Sets the reference string.
        /// For example: CodeEditorReferencesInput.Value = "System.Web.dll;System.dll;System.Data.dll;System.Windows.Forms.dll";
        /// </summary>
        /// <value>
        /// The reference string.
        /// </value>
        public string ReferenceStr { set { CodeEditorReferencesInput.Value = value; } }

        /// <summary>
        /// Sets the namespace string.
        /// </summary>
        /// <value>
        /// The namespace string.
        /// </value>
        public string NamespaceStr { set { CodeEditorNamespacesInput.Value = value; } }

        /// <summary>
        /// Sets the language of the current UserFunction or CustomGroup
        /// </summary>
        /// <value>
        /// The language.
        /// </value>
        public CodeLanguage Language { set { wrLanguageDD.Value = value.ToString(); ; } }

        /// <summary>
        /// A flag that indicates whether the parent object is a CustomAggregate
        /// </summary>
        public bool IsCustomAggregate = false;

        /// <summary>
        /// Handles the Load event of the Page control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            // During Postback there could be an issue when the populating must of the data, when the javascript is used this is not a problem as 
            // the data is preserved during postback as long as the DropDownControl Id has not changed.
            if (wrLanguageDD == null || wrLanguageDD.Items.Count == 0)
            {
                // The dropdown is filled only when empty, so calls from Page_Load and the setters
                // never list a language twice.
                InitLanguageDD();
            }

            UIUtilities.RegisterJavascriptResource(this, new string[] { "CodeEditorCtrl" });
            UIUtilities.RegisterJavascriptResource(this, new string[] { "codemirror", "clike", "vb", "javascript", "matchbrackets", "show-hint", "javascript-hint", "lint", "javascript-lint" });
            UIUtilities.RegisterJavascriptResource(this, "jshint");
        }

        public override void Initialize(PageInfo pageInfo)
        {
            base.Initialize(pageInfo);
        }

        /// <summary>
        /// Initializes the language of the drop down.
        /// </summary>
        protected void InitLanguageDD()
        {
            // Languages appear in enum declaration order.
            foreach (string codeLanguage in Enum.GetNames(typeof(CodeLanguage)))
            {
                // IsCustomAggregate must be set before the first fill, because later fills are
                // skipped once items exist.
                if (IsCustomAggregate && codeLanguage == CodeLanguage.JavaScript.ToString())
                {
                    continue;
                }

                ListItem item = new ListItem(codeLanguage, codeLanguage);
                wrLanguageDD.Items.Add(item);
            }
        }

        /// <summary>
        /// Sets the list of the references.
        /// </summary>
        /// <param name="refList">The reference list.</param>
        private void SetReferencesFromList(List<string> refList)
        {
            int i = 0;

            CodeEditorReferencesInput.Value = "";
            foreach (var refName in refList)
            {
                // Joins with ';' and no leading separator. ["System.dll","System.Data.dll"] gives
                // "System.dll;System.Data.dll", and an empty list gives "".
                if (++i > 1)
                {
                    CodeEditorReferencesInput.Value += ";";
                }
                CodeEditorReferencesInput.Value += refName;
            }
        }

        /// <summary>
        /// Sets the list of the namespaces.
        /// </summary>
        /// <param name="namespaceList">The namespace list.</param>
        private void SetNamespacesFromList(List<string> namespaceList)
        {
            int i = 0;

            CodeEditorNamespacesInput.Value = "";
            foreach (var nameSpace in namespaceList)
            {
                // Same joining rule as SetReferencesFromList.
                if (++i > 1)
                {
                    CodeEditorNamespacesInput.Value += ";";
                }
                CodeEditorNamespacesInput.Value += nameSpace;
            }
        }

        /// <summary>
        /// Sets all the editor fields from the UserFunction
        /// </summary>
        /// <value>The user function.</value>
        public UdfFunction UserFunction
        {
            set
            {
                ProgramCode = value.ProgramCode;

                // During Postback there could be an issue when the populating must of the data, when the javascript is used this is not a problem as 
                // the data is preserved during postback as long as the DropDownControl Id has not changed.
                if (wrLanguageDD == null || wrLanguageDD.Items.Count == 0)
                {
                    // The list is filled before Language is set, so there is an option for the
                    // value to select.
                    InitLanguageDD();
                }

                // Matching ignores case. An unrecognised name leaves the dropdown selection
                // unchanged, and a null Language throws.
                switch (value.Language.ToLower())
                {
                    case "c#":
                    case "cs":
                    case "csharp":
                        Language = CodeLanguage.CSharp;
                        break;
                    case "vb":
                    case "visualbasic":
                        Language = CodeLanguage.VisualBasic;
                        break;
                    case "js":
                    case "javascript":
                        Language = CodeLanguage.JavaScript;
                        break;
                }

                SetReferencesFromList(value.References);
                SetNamespacesFromList(value.Namespaces);
            }
        }

        /// <summary>
        /// Sets all the editor fields from the ServerCode
        /// </summary>
        /// <value>The server code.</value>
        public ServerCode ServerCode
        {
            set
            {
                ProgramCode = value.CustomCode.ProgramCode;

                // During Postback there could be an issue when the populating must of the data, when the javascript is used this is not a problem as 
                // the data is preserved during postback as long as the DropDownControl Id has not changed.
                if (wrLanguageDD == null || wrLanguageDD.Items.Count == 0)
                {
                    // Filled first for the same reason as in UserFunction.
                    InitLanguageDD();
                }

                Language = value.CustomCode.Language;
                SetReferencesFromList(value.CustomCode.References);
                SetNamespacesFromList(value.CustomCode.Namespaces);
            }
        }

        public CustomServerCode Code
        {
            set
            {
                ProgramCode = value.ProgramCode;

                // During Postback there could be an issue when the populating must of the data, when the javascript is used this is not a problem as 
                // the data is preserved during postback as long as the DropDownControl Id has not changed.
                if (wrLanguageDD == null || wrLanguageDD.Items.Count == 0)
                {
                    // Filled first for the same reason as in UserFunction.
                    InitLanguageDD();
                }

                Language = value.Language;
                SetReferencesFromList(value.References);
                SetNamespacesFromList(value.Namespaces);
            }
        }

        #region Callback Methods
        [Ajax.AjaxMethod(Ajax.AjaxSessionStateRequirement.ReadWrite)]
        public static void TestConnection(CodeEditorParcel parcel)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);

            // Accepts ';' or ',' as separators and drops empty entries. "a.dll;,b.dll" gives
            // ["a.dll","b.dll"].
            string[] refs = parcel.ReferenceStr.Split(new char[] { ';', ',' }, System.StringSplitOptions.RemoveEmptyEntries);
            string[] namespaces = parcel.NamespaceStr.Split(new char[] { ';', ',' }, System.StringSplitOptions.RemoveEmptyEntries);

            // The return value is not kept. The callback exists to run this build of the supplied
            // code.
            CompilerBase.GetCompiler(pageInfo, parcel.Language.ToString(), parcel.ProgramCode, parcel.IsClassDefinition, refs, namespaces, true);
        }
        #endregion
    }
}
