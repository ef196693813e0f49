using System.Web.UI;
using WebReports.UI.Controls;

namespace ASP
{
    public partial class expressviewdesignctrl_ascx
    {
        /// <summary>
        /// The controls the code-behind uses that this compiled tree predates: the toolbar buttons, truncated data and
        /// cell edit menus, the formula text editor and the visualization menu (from its markup, ExpressViewVizMenuCtrl.ascx).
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
