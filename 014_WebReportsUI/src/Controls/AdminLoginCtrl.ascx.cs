/*
 * Code-behind for the admin login panel with user id and password inputs. Page_Load sets the
 * password input's Type to "password" and registers the panel's script. LoadCallback builds the
 * control from session page info and returns its rendered markup for an Ajax request.
 */
using System;
using System.Web.UI;
using WebReports.Api.Common;
using WebReports.Ajax;

namespace WebReports.UI.Controls
{
    public partial class AdminLoginCtrl : UserControl
    {
        #region Private instance variables

        private PageInfo pageInfo;

        #endregion

        #region Protected control methods

        protected void Page_Load(object sender, EventArgs e)
        {
            // Setting Type to "password" on the wrapped control makes the value render as a
            // password field.
            PasswordInput.Type = "password";

            UIUtilities.RegisterJavascriptResource(this, new[] { "AdminLoginCtrl" });
        }

        #endregion

        #region Public properties

        public PageInfo PageInfo
        {
            set { pageInfo = value; }
        }

        #endregion

        #region Ajax methods
        [WebReports.Ajax.AjaxMethod(WebReports.Ajax.AjaxSessionStateRequirement.ReadOnly, false)]
        public static ResponseContent LoadCallback(
            string name)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);

            ControlLoader loader = new ControlLoader(pageInfo);
            loader.LoadControl("AdminLoginCtrl");

            ((AdminLoginCtrl)loader.UserControl).PageInfo = pageInfo;

            // Page info is assigned on the line above, before the control is rendered.
            return loader.Render("AdminLoginTitle");
        }
        #endregion
    }
}
