/*
 * Loads the argument-info panel used when editing a custom function. LoadCallback passes PageInfo
 * to the variable-arguments checkbox before rendering and sets the response title from the
 * "AdminCustomFunctionArgumentInfo" language entry. Page_Load registers the scripts that the
 * panel's client side uses.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using WebReports.Api.Common;
using WebReports.UI.Core;
using WebReports.Ajax;

namespace WebReports.UI.Controls
{
  public class AdminFunctionArgumentInfoCtrl : System.Web.UI.UserControl
  {
    protected CustomCheckboxCtrl VariableArgumentsCheckbox;

    protected void Page_Load(object sender, EventArgs e)
    {
      UIUtilities.RegisterJavascriptResource(this, new[] { "ListCtrl", "FormulaCompletionCtrl", "RippleButtonCtrl", "AdminFunctionArgumentInfoCtrl" });
    }

    #region Ajax callbacks

    [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
    public static ResponseContent LoadCallback(string functionName)
    {
      PageInfo pi = SessionVar.GetPageInfo();
      var loader = new ControlLoader(pi);
      loader.LoadControl("AdminFunctionArgumentInfoCtrl");
      var ctrl = (AdminFunctionArgumentInfoCtrl)loader.UserControl;
      ctrl.VariableArgumentsCheckbox.PageInfo = pi;
      ResponseContent rc = loader.Render();
      rc.LanguageData.Html = pi.LanguageDict.GetInfo("AdminCustomFunctionArgumentInfo", false).Html;

      return rc;
    }

    #endregion

  }
}
