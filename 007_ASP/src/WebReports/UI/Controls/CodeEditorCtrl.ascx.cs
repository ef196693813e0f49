/*
 * Declares the code-behind fields of a code-editing user control: a language dropdown, reference
 * and namespace inputs with their captions, a checkmark image, a test wrapper and the code text
 * area.
 */
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.WebControls.Expressions;

namespace WebReports.UI.Controls
{
///<summary>
/// Code editor for custom .NET code in the admin module.
///</summary>
public partial class CodeEditorCtrl : System.Web.UI.UserControl
{
#region Controls

	protected HtmlGenericControl CodeEditorLanguage;

	protected HtmlSelect wrLanguageDD;

	protected HtmlGenericControl CodeEditorReferences;

	protected HtmlInputText CodeEditorReferencesInput;

	protected HtmlGenericControl CodeEditorNamespaces;

	protected HtmlInputText CodeEditorNamespacesInput;

	protected HtmlImage CheckmarkBtn;

	protected HtmlGenericControl CodeEditorTestWrapper;

	/// <summary>
	/// HtmlTextArea.Value holds the text area's contents after a postback.
	/// </summary>
	protected HtmlTextArea CodeArea;

#endregion

}

} // Namespace.
