using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace ASP
{
    /// <summary>The sorts dialog: its main div holding the sorts control (no markup of its own ships; built from the code-behind's fields).</summary>
    public class reportsortsdialog_ascx : WebReports.UI.Controls.ReportSortsDialog
    {
        public reportsortsdialog_ascx()
        {
            AppRelativeVirtualPath = "~/ReportSortsDialog.ascx";
        }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            var sorts = new reportsortsctrl_ascx();
            ReportSortsCtrl = sorts;
            sorts.InitializeAsUserControl(Page);
            sorts.ID = "ReportSortsCtrl";
            MainDiv = new HtmlGenericControl("div") { ID = "MainDiv" };
            MainDiv.Attributes["class"] = "wrReportSortsDialog";
            ((IParserAccessor)MainDiv).AddParsedSubObject(sorts);
            dialogSorts = MainDiv;
            ((IParserAccessor)this).AddParsedSubObject(MainDiv);
        }
    }
}
