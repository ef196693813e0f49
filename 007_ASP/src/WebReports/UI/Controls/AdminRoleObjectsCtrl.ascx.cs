/*
 * Holds only protected control references and no logic; ASP.NET assigns each field from the server
 * control with the same ID in this control's markup.
 */
#region Using Statements

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using ClassLibrary2;
using ClassLibrary2.Wizard;
using ClassLibrary2.Queries;
using ClassLibrary2.Pages;
using ClassLibrary2.Tables;


#endregion


namespace WebReports.UI.Controls
{
    public class AdminRoleObjectsCtrl : UserControl
    {
        /// <summary>
        /// Any field whose ID has no matching control in the markup stays null.
        /// </summary>
        protected HtmlGenericControl CtrlWrapper;
        protected HtmlGenericControl AdminRoleObjects;
        protected HtmlImage CloseBtn;
        protected GridCtrl ObjectsGrid;
        protected ImageBtn AddBtn;
    } // class
} // namespace
