using System.Web.UI;
using System.Web.UI.HtmlControls;
using WebReports.UI.Controls;

namespace ASP
{
    public partial class expressviewdesignctrl_ascx
    {
        /// <summary>
        /// The controls the code-behind uses that this compiled tree predates: the toolbar buttons, truncated data and
        /// cell edit menus, the formula text editor and the visualization menu (from its markup, ExpressViewVizMenuCtrl.ascx), the right pane
        /// buttons' div.
        /// </summary>
        private void __BuildNewerControls(expressviewdesignctrl_ascx __ctrl)
        {
            IParserAccessor parser = __ctrl;
            wrEVToolbarButtonsMenu = Menu("wrEVToolbarButtonsMenu");
            wrEVTruncatedDataMenu = Menu("wrEVTruncatedDataMenu");
            ExecuteCellEditPopupMenu = Menu("ExecuteCellEditPopupMenu");
            var formulaEditor = new formulaeditorctrl_ascx();
            formulaEditor.InitializeAsUserControl(Page);
            formulaEditor.ID = "FormulaEditorCtrl";
            FormulaEditorCtrl = formulaEditor;
            ExpressViewVizMenuCtrl = (ExpressViewVizMenuCtrl)LoadControl("~/ExpressViewVizMenuCtrl.ascx");
            ExpressViewVizMenuCtrl.ID = "ExpressViewVizMenuCtrl";
            foreach (Control c in new Control[] { wrEVToolbarButtonsMenu, wrEVTruncatedDataMenu, ExecuteCellEditPopupMenu, FormulaEditorCtrl, ExpressViewVizMenuCtrl })
                parser.AddParsedSubObject(c);
            // the top bar's right pane buttons (settings, chart, filters, sorts, format) in the div read-only mode hides
            ExpressViewRightPaneButtonDiv = new HtmlGenericControl("div");
            ExpressViewRightPaneButtonDiv.ID = "ExpressViewRightPaneButtonDiv";
            Control topBar = ExpressViewSettingsButton.Parent;
            topBar.Controls.AddAt(topBar.Controls.IndexOf(ExpressViewSettingsButton), ExpressViewRightPaneButtonDiv);
            foreach (Control c in new Control[] { ExpressViewSettingsButton, ExpressViewChartButton, ExpressViewFilterButton, ExpressViewSortsButton, ExpressViewFormatButton })
                ExpressViewRightPaneButtonDiv.Controls.Add(c);
        }

        /// <summary>
        /// The controls this tree builds that the code-behind does not initialize (the data fields, the chart tabs' number
        /// edits, check boxes and colour choosers) get the session as the designer's other controls do, once its page load has
        /// added its menus and before theirs run.
        /// </summary>
        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            GivePageInfo(this, PageInfo);
        }

        private static void GivePageInfo(Control parent, WebReports.Api.Common.PageInfo pageInfo)
        {
            // splitters and tab controls keep their panes and tabs apart from their children until they render
            var children = new System.Collections.Generic.List<Control>(System.Linq.Enumerable.Cast<Control>(parent.Controls));
            if (parent is SplitterCtrl) children.AddRange(((SplitterCtrl)parent).Panes);
            if (parent is TabCtrl) children.AddRange(((TabCtrl)parent).TabItems);
            foreach (Control child in children)
            {
                var property = child.GetType().GetProperty("PageInfo", typeof(WebReports.Api.Common.PageInfo));
                var field = child.GetType().GetField("PageInfo");   // the check boxes keep it in a field
                if (property != null && property.CanWrite)
                    property.SetValue(child, pageInfo, null);
                else if (field != null && field.FieldType == typeof(WebReports.Api.Common.PageInfo))
                    field.SetValue(child, pageInfo);
                GivePageInfo(child, pageInfo);
            }
        }

        private popupmenuctrl_ascx Menu(string id)
        {
            var menu = new popupmenuctrl_ascx();
            menu.InitializeAsUserControl(Page);
            menu.ID = id;
            return menu;
        }
    }
}
