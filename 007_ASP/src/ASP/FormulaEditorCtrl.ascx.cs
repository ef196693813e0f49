using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace ASP
{
    /// <summary>
    /// The formula editor (FormulaEditorCtrl.ascx): the data fields and function tree in a splitter, their add buttons
    /// and info areas, and the formula text area. Its shipped markup is older than the code-behind, so the tree is built
    /// from the code-behind's fields in the markup's order.
    /// </summary>
    public class formulaeditorctrl_ascx : WebReports.UI.Controls.FormulaEditorCtrl
    {
        public formulaeditorctrl_ascx() { AppRelativeVirtualPath = "~/FormulaEditorCtrl.ascx"; }

        static T Init<T>(T ctrl, Page page, string id) where T : UserControl
        {
            ctrl.InitializeAsUserControl(page);
            ctrl.ID = id;
            return ctrl;
        }

        static HtmlTextArea InfoArea(string id, string css)
        {
            var area = new HtmlTextArea { ID = id, Rows = 2, Cols = 20 };
            area.Attributes["class"] = css;
            area.Attributes["readonly"] = "readonly";
            return area;
        }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            DataFieldsCtrl = Init(new datafieldsctrl_ascx(), Page, "DataFieldsCtrl");
            FieldAddBtn = SimpleTab.Button(Page, "FieldAddBtn", "Add2.png");
            FieldAddBtn.CssClass = "wrDialogAddButton wrDialogAddConditionalParameterButton";
            ConditionalParameterInfo = InfoArea("ConditionalParameterInfo", "wrFormulaEditorInfoArea");
            FormulaEditorCellValueBtn = SimpleTab.Button(Page, "FormulaEditorCellValueBtn", "Add2.png");
            FormulaEditorCellValueBtn.CssClass = "wrDialogAddButton wrFormulaEditorCellValueBtn";
            FunctionsTree = Init(new treectrl_ascx(), Page, "FunctionsTree");
            FnAddBtn = SimpleTab.Button(Page, "FnAddBtn", "Add2.png");
            FnAddBtn.CssClass = "wrDialogAddButton wrFormulaEditorOpAddBtn";
            FunctionInfoArea = InfoArea("FunctionInfoArea", "wrFormulaEditorInfoArea");

            var fieldsPane = new WebReports.UI.Controls.SplitterPane("SplitterPaneContent") { CssClass = "wrSplitterDataFieldsLeftPane" };
            var fieldsTree = new HtmlGenericControl("div");
            fieldsTree.Attributes["class"] = "wrFullWidth wrDialogTreeContainer";
            ((IParserAccessor)fieldsTree).AddParsedSubObject(DataFieldsCtrl);
            var conditional = new HtmlGenericControl("div");
            conditional.Attributes["class"] = "wrFormulaEditorInfoAreaDiv wrFormulaEditorInfoConditionalChartFormatAreaDiv";
            conditional.Attributes["style"] = "visibility: hidden;";
            ((IParserAccessor)conditional).AddParsedSubObject(ConditionalParameterInfo);
            var fieldButtons = new HtmlGenericControl("div");
            ((IParserAccessor)fieldButtons).AddParsedSubObject(FieldAddBtn);
            ((IParserAccessor)fieldButtons).AddParsedSubObject(conditional);
            foreach (Control c in new Control[] { fieldsTree, fieldButtons, FormulaEditorCellValueBtn }) ((IParserAccessor)fieldsPane).AddParsedSubObject(c);

            var functionsPane = new WebReports.UI.Controls.SplitterPane("SplitterPaneContent") { CssClass = "mainSplitterPane wrDialogGridDiv" };
            FunctionsTreeDiv = new HtmlGenericControl("div") { ID = "FunctionsTreeDiv" };
            FunctionsTreeDiv.Attributes["class"] = "wrFormulaEditorFunctionTreeDiv";
            ((IParserAccessor)FunctionsTreeDiv).AddParsedSubObject(FunctionsTree);
            var info = new HtmlGenericControl("div");
            info.Attributes["class"] = "wrFormulaEditorInfoAreaDiv";
            ((IParserAccessor)info).AddParsedSubObject(FunctionInfoArea);
            foreach (Control c in new Control[] { FunctionsTreeDiv, FnAddBtn, info }) ((IParserAccessor)functionsPane).AddParsedSubObject(c);

            FormulaEditorSplitter = Init(new splitterctrl_ascx(), Page, "FormulaEditorSplitter");
            FormulaEditorSplitter.SplitterPaneContent = fieldsPane;
            FormulaEditorSplitter.SplitterPaneContent = functionsPane;

            FormulaEditorInstructionsLbl = new HtmlGenericControl("div") { ID = "FormulaEditorInstructionsLbl" };
            FormulaEditorInstructionsLbl.Attributes["class"] = "wrLabel1 wrFullWidth wrFormulaEditorInstructions";
            FormulaEditorSplitterOuterContainer = new HtmlGenericControl("div") { ID = "FormulaEditorSplitterOuterContainer" };
            FormulaEditorSplitterOuterContainer.Attributes["class"] = "wrFormulaEditorSplitter";
            ((IParserAccessor)FormulaEditorSplitterOuterContainer).AddParsedSubObject(FormulaEditorSplitter);
            FormulaArea = new HtmlTextArea { ID = "FormulaArea", Rows = 20, Cols = 20 };
            FormulaArea.Attributes["class"] = "wrFormulaEditorEditModeTextArea wrInputText";
            FormulaArea.Attributes["spellcheck"] = "false";
            FormulaCompletionDetailSummaryTitle = new HtmlGenericControl("div") { ID = "FormulaCompletionDetailSummaryTitle" };
            FormulaCompletionDetailExampleTitle = new HtmlGenericControl("div") { ID = "FormulaCompletionDetailExampleTitle" };
            FormulaEditorEditArea = new HtmlGenericControl("div") { ID = "FormulaEditorEditArea" };
            FormulaEditorEditArea.Attributes["class"] = "wrFormulaEditorArea";
            foreach (Control c in new Control[] { FormulaArea, FormulaCompletionDetailSummaryTitle, FormulaCompletionDetailExampleTitle }) ((IParserAccessor)FormulaEditorEditArea).AddParsedSubObject(c);
            FunctionExclusionInfo = new HtmlInputHidden { ID = "FunctionExclusionInfo" };
            MainDiv = SimpleTab.Div(this, "MainDiv", "", FormulaEditorInstructionsLbl, FormulaEditorSplitterOuterContainer, FormulaEditorEditArea, FunctionExclusionInfo);
        }
    }
}
