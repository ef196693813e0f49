/*
 * Declares a user control type that adds no members to the base UserControl, so the class itself
 * behaves exactly as that base class.
 */
#region Using Statements

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ClassLibrary2;
using ClassLibrary2.Wizard;
using ClassLibrary2.Queries;
using ClassLibrary2.Pages;
using ClassLibrary2.Tables;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Design;

#endregion


namespace WebReports.UI.Controls
{
    public class DateTimeEditCtrl : UserControl
    {
    } // class
} // namespace
