/*
 * Builds the new-report control's tree in code: a label div, followed by a container div wrapping
 * the simple design user control. AddContent turns strings into literal markup and appends
 * children in argument order.
 */
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using WebReports.UI.Controls;

namespace ASP
{
    public class newreportctrl_ascx : NewReportCtrl
    {
        public newreportctrl_ascx()
        {
            AppRelativeVirtualPath = "~/NewReportCtrl.ascx";
        }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();

            NewReportLbl = new HtmlGenericControl("div");
            NewReportLbl.ID = "NewReportLbl";
            ((IAttributeAccessor)NewReportLbl).SetAttribute("class", "wrLabel3 wrFullWidth wrNewReportLbl");
            AddContent(NewReportLbl, "Complete the steps in the wizard below to create a new report");

            simpledesignctrl_ascx simpleDesignCtrl = new simpledesignctrl_ascx();
            SimpleDesignCtrl = simpleDesignCtrl;
            // The control is initialized against this control's Page before its ID is set.
            simpleDesignCtrl.InitializeAsUserControl(Page);
            simpleDesignCtrl.ID = "SimpleDesignCtrl";

            NewReportContainer = new HtmlGenericControl("div");
            NewReportContainer.ID = "NewReportContainer";
            AddContent(NewReportContainer, "\r\n\t", simpleDesignCtrl, "\r\n");

            AddContent(this, NewReportLbl, "\r\n", NewReportContainer, "\r\n");
        }

        /// <summary>
        /// Adds strings as LiteralControls and all other items unchanged, in argument order.
        /// </summary>
        private static void AddContent(Control parent, params object[] items)
        {
            IParserAccessor parser = parent;
            foreach (object item in items)
            {
                string text = item as string;
                parser.AddParsedSubObject(text != null ? new LiteralControl(text) : item);
            }
        }
    }
}
