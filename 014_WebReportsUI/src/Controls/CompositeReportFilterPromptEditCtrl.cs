/*
 * Builds the markup for one editable cell of a filter prompt grid: a filter-value area holding an
 * operator dropdown and a value editor, and a prompt-text area holding a text input item.
 * Page_Load builds the tree without asking the child editors to render, while the public
 * parameterless RenderControl rebuilds it and also renders both children. Both top-level
 * containers start with an inline display of none. PageInfo is handed to the value editor at build
 * time, so it has to be set before either path runs.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using WebReports.Api.Common;

namespace WebReports.UI.Controls {
    public class CompositeReportFilterPromptEditCtrl : CustomUserControl {
        private PageInfo pageInfo;

        public PageInfo PageInfo {
            // Write-only, and read only when the tree is built, so a value set after RenderControl
            // has no effect on the value editor already created.
            set { pageInfo = value; }
        }

        protected void Page_Load(object sender, EventArgs e) {
            RenderControl(false);
        }

        public void RenderControl() {
            RenderControl(true);
        }

        /// <summary>
        /// Clearing first means a later call rebuilds the whole tree instead of appending a second
        /// copy after the one Page_Load made.
        /// </summary>
        protected override void RenderControl(bool renderChildren) {
            Controls.Clear();

            //Main
            var main = new HtmlGenericControl("div");
            Controls.Add(main);

            //FilterValueContainer
            var filterValueContainer = new HtmlGenericControl("div");
            main.Controls.Add(filterValueContainer);

            // The two top-level containers keep fixed IDs, while the inner controls get a
            // Utilities.GetGuid() prefix on their IDs.
            filterValueContainer.ID = "FilterValueContainer";
            filterValueContainer.Style["display"] = "none";

            var filterValueOperatorContainer = new HtmlGenericControl("div");
            filterValueContainer.Controls.Add(filterValueOperatorContainer);

            filterValueOperatorContainer.ID = Utilities.GetGuid() + "FilterValueOperatorContainer";
            filterValueOperatorContainer.Attributes["class"] = "wrCompositeReportFilterPromptOperatorContainer";

            var filterValueOperatorDD = new HtmlSelect();
            filterValueOperatorContainer.Controls.Add(filterValueOperatorDD);

            filterValueOperatorDD.ID = Utilities.GetGuid() + "FilterValueOperatorDD";
            filterValueOperatorDD.Attributes["class"] = "grDD wrCompositeReportFilterPromptOperator";

            var filterValueValueContainer = new HtmlGenericControl("div");
            filterValueContainer.Controls.Add(filterValueValueContainer);

            filterValueValueContainer.Attributes["class"] = "wrCompositeReportFilterPromptValueContainer";

            var filterValueValueEditCtrl = new FilterValueEditCtrl();
            filterValueValueContainer.Controls.Add(filterValueValueEditCtrl);

            filterValueValueEditCtrl.ID = Utilities.GetGuid() + "FilterValueEditCtrl";

            filterValueValueEditCtrl.PageInfo = pageInfo;

            //PromptTextContainer
            var promptTextContainer = new HtmlGenericControl("div");
            main.Controls.Add(promptTextContainer);

            promptTextContainer.ID = "PromptTextContainer";
            promptTextContainer.Style["display"] = "none";

            var textInputGridItemCtrl = new TextInputGridItemCtrl();
            promptTextContainer.Controls.Add(textInputGridItemCtrl);

            // Only the public RenderControl() passes true; from Page_Load the children are added
            // but not asked to render themselves.
            if(renderChildren) {
                filterValueValueEditCtrl.RenderControl();

                textInputGridItemCtrl.RenderControl();
            }
        }
    }
}
