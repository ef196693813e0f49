using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace ASP
{
    /// <summary>The name dialog: its main div holding the name control (no markup of its own ships; built from the code-behind's fields).</summary>
    public class reportnamedialog_ascx : WebReports.UI.Controls.ReportNameDialog
    {
        public reportnamedialog_ascx()
        {
            AppRelativeVirtualPath = "~/ReportNameDialog.ascx";
        }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            var name = new reportnamectrl_ascx();
            ReportNameCtrl = name;
            name.InitializeAsUserControl(Page);
            name.ID = "ReportNameCtrl";
            MainDiv = new HtmlGenericControl("div") { ID = "MainDiv" };
            ((IParserAccessor)MainDiv).AddParsedSubObject(name);
            ((IParserAccessor)this).AddParsedSubObject(MainDiv);
        }
    }
}
