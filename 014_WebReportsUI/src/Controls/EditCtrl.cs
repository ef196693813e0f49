/*
 * Builds a server-side edit widget for filter values with a search-mode popup menu and one hidden
 * panel per value kind (text, numeric, date, date-time, boolean). Each panel holds an input plus
 * image buttons for a data dropdown and a function picker. RenderControl rebuilds the whole child
 * tree and sets parentControls first; every panel helper appends to that collection, so the
 * helpers only work after that assignment. Property setters must run before rendering, because the
 * build reads their fields once. Static Ajax methods list the session's filter functions and
 * evaluate one chosen by its "=Name()" value after checking its declared return type.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.Api.Common;
using WebReports.Ajax;

#endregion

namespace WebReports.UI.Controls {
    public class EditCtrl : CustomUserControl {
        /// <summary>
        /// Entry sent to the client for the function picker; Value holds the text inserted into the
        /// input ("=" + name + "()"), Display and Tooltip come from the language dictionary and
        /// DisplayHtml, and Weight orders the list before Display does.
        /// </summary>
        public class FunctionDef {
            public string Value;
            public string Display;
            public string Tooltip;
            public string Compute;
            public int Weight;
            public string Type;
        }

        #region Members

        /// <summary>
        /// Supplies setup flags, image paths and language text during rendering, so it must be set
        /// before RenderControl runs.
        /// </summary>
        private PageInfo pageInfo;
        private string value = "";
        private string cssClass = "wrEditCtrlContainer";
        private string id;
        private bool showDataDropdownBtn = true;
        /// <summary>
        /// Collection that receives the menu and every panel; it is either this control's own
        /// Controls or the wrapper div's children, depending on whether id is set.
        /// </summary>
        private ControlCollection parentControls;
        /// <summary>
        /// Passed only to the date editor, not to the date-time editor.
        /// </summary>
        private bool mangleEditIds = false;
        /// <summary>
        /// When true, AddTblDiv appends a no-border class to each panel's class list.
        /// </summary>
        private bool hideBorder = false;
        /// <summary>
        /// Forwarded to both the date and the date-time editors.
        /// </summary>
        private bool constrainInput = true;

        #endregion

        #region Methods

        /// <summary>
        /// Builds the child tree without rendering the numeric and date sub-editors, then registers
        /// the PopupMenu script that the search-mode menu needs on the client.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            RenderControl(false);
            UIUtilities.RegisterJavascriptResource(this, new[] { "PopupMenu" });
        }

        #endregion

        #region Properties

        public PageInfo PageInfo {
            set { pageInfo = value; }
        }

        public override string Value {
            get { return value; }
            set { this.value = value; }
        }

        public string CssClass {
            set { cssClass = value; }
        }

        public string Id {
            set { id = value; }
        }

        public bool ShowDataDropdownBtn {
            set { showDataDropdownBtn = value; }
        }

        public bool MangleEditIds {
            set { mangleEditIds = value; }
        }

        public bool HideBorder {
            set { hideBorder = value; }
        }

        public bool ConstrainInput {
            set { constrainInput = value; }
        }

        #endregion

        #region ControlRendering

        /// <summary>
        /// Public entry that rebuilds the tree and also renders the numeric and date sub-editors.
        /// </summary>
        public void RenderControl()
        {
            RenderControl(true);
        }

        protected override void RenderControl(bool renderChildren)
        {
            // Clearing first lets repeated calls rebuild the tree instead of adding a second copy
            // of every panel.
            Controls.Clear();

            // With a non-blank id the panels go inside a wrapper div that carries that id and
            // cssClass; otherwise they are added straight to this control.
            if (!string.IsNullOrWhiteSpace(id)) {
                HtmlGenericControl idDiv = new HtmlGenericControl("div");
                Controls.Add( idDiv );
                idDiv.ID = id;
                idDiv.Attributes["class"] = cssClass;
                parentControls = idDiv.Controls;
            } else {
                parentControls = Controls;
            }

            // Picks the two-button layout only when the setup allows reading filter values and the
            // dropdown button is enabled; the same choice later sets each button div's class and
            // decides whether a dropdown button is added.
            string inputDivCss = ((pageInfo.SetupData.General.IsReadFilterValues && showDataDropdownBtn) ? "wrEditCtrlInputDivBtns2" : "wrEditCtrlInputDivBtns1");

            // Kept outside the panel blocks so the optional child rendering at the end can reach
            // them.
            NumericEditCtrl numericEdit;
            DateTimeEditCtrl dateEdit;
            DateTimeEditCtrl dateTimeEdit;

            #region Dropdown Menu

            // Hidden div with the search-setting button class, added before the menu it belongs
            // to.
            HtmlGenericControl modeMenuDiv = new HtmlGenericControl("div");
            modeMenuDiv.Attributes["class"] = "wrEditCtrlSearchSettingBtn";
            modeMenuDiv.Style["display"] = "none";
            parentControls.Add(modeMenuDiv);

            PopupMenuCtrl modeMenuCtrl = new PopupMenuCtrl();
            parentControls.Add(modeMenuCtrl);
            modeMenuCtrl.PageInfo = pageInfo;
            modeMenuCtrl.ID = "wrReportFiltersSearchMode";
            modeMenuCtrl.MenuType = PopupMenuType.Context;
            // The two items give the StartsWith and Contains search modes; their boolean arguments
            // are passed to PopupMenuItem as they stand.
            modeMenuCtrl.AddItem(new PopupMenuItem("ReportFiltersSearchModeStartsWith", "StartsWith", null, false, true, false, true, false, false, false), null);
            modeMenuCtrl.AddItem(new PopupMenuItem("ReportFiltersSearchModeContains", "Contains", null, false, true, false, true, false, false, false), null);
            #endregion

            #region Text
            { 
                HtmlGenericControl textDiv = AddTblDiv("TextTbl");

                HtmlGenericControl inputDiv = AddInputDiv(textDiv, "TextInputDiv", inputDivCss);

                HtmlInputText input = new HtmlInputText("text");
                inputDiv.Controls.Add(input);
                input.ID = "TextEdit";
                input.Attributes["class"] = "wrEditCtrlInput wrBorderBox";
                input.Attributes["runat"] = "server";

                HtmlGenericControl textBtnDiv = new HtmlGenericControl("div");
                textDiv.Controls.Add(textBtnDiv);
                // One-button layout uses the image-button class; the two-button layout uses a
                // class that makes room for the extra dropdown button.
                if (inputDivCss.Equals("wrEditCtrlInputDivBtns1")) {
                    textBtnDiv.Attributes["class"] = "wrEditCtrlImgBtn";
                } else {
                    textBtnDiv.Attributes["class"] = "wrEditCtrlDateBtn1";
                }

                if (inputDivCss.Equals("wrEditCtrlInputDivBtns2")) {
                    AddDropdownImageBtn(textBtnDiv, "TextEditBtn", null);
                }

                // The function button appears in every layout, so every panel has at least one
                // button.
                AddImageBtn(textBtnDiv, "TextFunctionBtn", null, UIUtilities.GetImageSource("Images/Function.png", pageInfo));
            }

            #endregion

            #region Numeric
            {
                HtmlGenericControl numericDiv = AddTblDiv("NumericTbl");

                HtmlGenericControl inputDiv = AddInputDiv(numericDiv, "NumericInputDiv", inputDivCss);
                NumericEditCtrl input = new NumericEditCtrl();
                numericEdit = input;
                inputDiv.Controls.Add(input);
                input.ID = "NumericEdit";

                // The numeric editor is borderless, arrowless and full width so it blends into the
                // panel's own border.
                input.Width = new Unit("100%");
                input.ShowBorder = false;
                input.Is10Pt = false;
                input.ShowArrows = false;
                input.AllowBlank = true;
                // Decimal built with every bit of its 96-bit magnitude set and the sign flag true,
                // which is the most negative decimal, so no lower bound applies to entered
                // numbers.
                input.MinValue = new decimal(-1, -1, -1, true, 0);
                input.Attributes["runat"] = "server";
                // Allows a parameter in place of a literal number.
                input.AllowParameter = true;
                input.PageInfo = pageInfo;

                HtmlGenericControl numericBtnDiv = new HtmlGenericControl("div");
                numericDiv.Controls.Add(numericBtnDiv);
                if (inputDivCss.Equals("wrEditCtrlInputDivBtns1")) {
                    numericBtnDiv.Attributes["class"] = "wrEditCtrlImgBtn";
                } else {
                    numericBtnDiv.Attributes["class"] = "wrEditCtrlDateBtn1";
                }

                if (inputDivCss.Equals("wrEditCtrlInputDivBtns2")) {
                    AddDropdownImageBtn(numericBtnDiv, "NumericEditBtn", null);
                }

                AddImageBtn(numericBtnDiv, "NumericFunctionBtn", null, UIUtilities.GetImageSource("Images/Function.png", pageInfo));
            }

            #endregion

            #region Date
            {
                HtmlGenericControl dateDiv = AddTblDiv("DateTbl");

                HtmlGenericControl inputDiv = AddInputDiv(dateDiv, "DateInputDiv", inputDivCss);
                DateTimeEditCtrl input = new DateTimeEditCtrl();
                dateEdit = input;
                input.PageInfo = pageInfo;
                inputDiv.Controls.Add(input);
                input.ID = "DateEdit";
                // Forwards the id mangling flag to the date editor.
                input.MangleEditId = mangleEditIds;
                input.Width = new Unit("100%");
                input.ShowBorder = false;
                input.Is10Pt = false;
                input.ConstrainInput = constrainInput;
                // The Type string sets the date editor's kind; the next panel uses "datetime" with
                // the same control class.
                input.Type = "date";
                input.Attributes["runat"] = "server";

                HtmlGenericControl dateBtnDiv = new HtmlGenericControl("div");
                dateDiv.Controls.Add(dateBtnDiv);
                if (inputDivCss.Equals("wrEditCtrlInputDivBtns1")) {
                    dateBtnDiv.Attributes["class"] = "wrEditCtrlImgBtn";
                } else {
                    dateBtnDiv.Attributes["class"] = "wrEditCtrlDateBtn1";
                }

                if (inputDivCss.Equals("wrEditCtrlInputDivBtns2")) {
                    AddDropdownImageBtn(dateBtnDiv, "DateEditBtn", null);
                }

                AddImageBtn(dateBtnDiv, "DateFunctionBtn", null, UIUtilities.GetImageSource("Images/Function.png", pageInfo));
            }

            #endregion

            #region DateTime
            {
                HtmlGenericControl dateTimeDiv = AddTblDiv("DateTimeTbl");

                HtmlGenericControl dateInputDiv = AddInputDiv(dateTimeDiv, "DateTimeInputDiv", inputDivCss);
                DateTimeEditCtrl input = new DateTimeEditCtrl();
                dateTimeEdit = input;
                input.PageInfo = pageInfo;
                dateInputDiv.Controls.Add(input);
                input.ID = "DateTimeEdit";
                input.Width = new Unit("100%");
                input.ShowBorder = false;
                input.Is10Pt = false;
                input.ConstrainInput = constrainInput;
                input.Type = "datetime";
                input.Attributes["runat"] = "server";

                // The class is set before the div is attached here, unlike the other panels; the
                // resulting markup is the same.
                HtmlGenericControl dateTimeBtnDiv = new HtmlGenericControl("div");
                if (inputDivCss.Equals("wrEditCtrlInputDivBtns1")) {
                    dateTimeBtnDiv.Attributes["class"] = "wrEditCtrlImgBtn";
                } else {
                    dateTimeBtnDiv.Attributes["class"] = "wrEditCtrlDateBtn1";
                }
                dateTimeDiv.Controls.Add(dateTimeBtnDiv);

                if (inputDivCss.Equals("wrEditCtrlInputDivBtns2")) {
                    AddDropdownImageBtn(dateTimeBtnDiv, "DateTimeEditBtn", null);
                }

                AddImageBtn(dateTimeBtnDiv, "DateTimeFunctionBtn", null, UIUtilities.GetImageSource("Images/Function.png", pageInfo));
            }

            #endregion

            #region boolean
            {
                HtmlGenericControl booleanDiv = AddTblDiv("BooleanTbl");

                // The boolean input div gets an empty class instead of inputDivCss, yet its button
                // div still follows inputDivCss below.
                HtmlGenericControl inputDiv = AddInputDiv(booleanDiv, "BooleanInputDiv", "");
                HtmlInputText input = new HtmlInputText("text");
                inputDiv.Controls.Add(input);
                input.ID = "BooleanEdit";
                input.Attributes["class"] = "wrEditCtrlInput wrBorderBox";
                input.Attributes["runat"] = "server";

                HtmlGenericControl booleanBtnDiv = new HtmlGenericControl("div");
                booleanDiv.Controls.Add(booleanBtnDiv);
                if (inputDivCss.Equals("wrEditCtrlInputDivBtns1")) {
                    booleanBtnDiv.Attributes["class"] = "wrEditCtrlImgBtn";
                } else {
                    booleanBtnDiv.Attributes["class"] = "wrEditCtrlDateBtn1";
                }

                if (inputDivCss.Equals("wrEditCtrlInputDivBtns2")) {
                    AddDropdownImageBtn(booleanBtnDiv, "BooleanEditBtn", null);
                }

                AddImageBtn(booleanBtnDiv, "BooleanFunctionBtn", null, UIUtilities.GetImageSource("Images/Function.png", pageInfo));
            }

            #endregion

            // Sub-editors render their own inner markup only when asked; Page_Load passes false
            // and the public RenderControl passes true.
            if (renderChildren) {
                numericEdit.RenderControl();
                dateEdit.RenderControl();
                dateTimeEdit.RenderControl();
            }
        }

        #endregion

        #region Controls

        /// <summary>
        /// Builds a list item whose text is the language entry's HTML, whose value is the given
        /// English id and whose Title attribute is the entry's tooltip.
        /// </summary>
        ListItem GetListItem(string langId, string engId)
        {
            LanguageInfo lang = pageInfo.LanguageDict.GetInfo(langId, false);
            return new ListItem(lang.Html, engId) { Attributes = { ["Title"] = lang.Tooltip } };
        }

        /// <summary>
        /// Appends a hidden panel to parentControls, so parentControls must already be set; the
        /// client shows the panel that matches the value type.
        /// </summary>
        HtmlGenericControl AddTblDiv(string id)
        {
            HtmlGenericControl container = new HtmlGenericControl("div");
            parentControls.Add(container);
            container.ID = id;
            container.Attributes["class"] = "wrEditCtrlDiv" + (hideBorder ? " wrEditCtrlDivNoBorder" : "");
            container.Attributes["runat"] = "server";
            container.Style["display"] = "none";

            return container;
        }

        /// <summary>
        /// Appends the div that holds a panel's input; an empty className gives an empty class
        /// attribute.
        /// </summary>
        HtmlGenericControl AddInputDiv(HtmlGenericControl tblIdv, string id, string className)
        {
            HtmlGenericControl container = new HtmlGenericControl("div");
            tblIdv.Controls.Add(container);
            container.ID = id;
            container.Attributes["class"] = className;

            return container;
        }

        /// <summary>
        /// Dropdown buttons are image buttons that use the dropdown arrow image.
        /// </summary>
        void AddDropdownImageBtn(HtmlGenericControl parentContainer, string id, string className)
        {
            AddImageBtn(parentContainer, id, className, UIUtilities.GetImageSource("Images/DropDownArrow2.png", pageInfo));
        }

        /// <summary>
        /// A null or blank className leaves the class attribute off; the high tabindex puts these
        /// images after the page's normal tab stops.
        /// </summary>
        void AddImageBtn(HtmlGenericControl parentContainer, string id, string className, string src)
        {
            HtmlImage button = new HtmlImage();
            parentContainer.Controls.Add(button);
            button.ID = id;
            if (!string.IsNullOrWhiteSpace(className)) {
                button.Attributes["class"] = className;
            }
            button.Src = src;

            button.Attributes["runat"] = "server";
            button.Attributes["tabindex"] = "9999";
        }
        #endregion

        #region Functions

        /// <summary>
        /// Returns filter functions whose return type equals tag and that take no arguments. A tag
        /// outside Date, Integer, Decimal and String gives an empty list even if some function
        /// declares that type.
        /// </summary>
        [AjaxMethod()]
        public static List<FunctionDef> GetFunctions(string tag)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);
            // The language dictionary must be loaded before the Display lookups below read it.
            pageInfo.LoadLanguageDict();
            List<FunctionDef> functions = new List<FunctionDef>();
            string[] allowedTypes = { "Date", "Integer", "Decimal", "String" };
            foreach (UdfFunction function in pageInfo.SetupData.Functions) {
                if (function.AvailableIn == UdfFunctionAvailableType.Filters && Array.IndexOf(allowedTypes, tag) >= 0 && function.FilterReturnType == tag && function.MinArguments == 0) {
                    // The function name is the fallback text when the name + "_wrFunctionId" key
                    // has no language entry.
                    functions.Add(new FunctionDef { Display = pageInfo.LanguageDict.GetInfo(function.Name + "_wrFunctionId", function.Name).Html, Value = "=" + function.Name + "()", Tooltip = function.DisplayHtml(pageInfo), Weight = function.Weight, Type = function.FilterReturnType});
                }
            }

            // Lighter weights come first; equal weights are ordered by Display text, for example
            // weights 2, 1, 1 with displays "B", "Z", "A" give A, Z, B.
            functions.Sort((A, B) => {
                int result = A.Weight.CompareTo(B.Weight);
                if (result == 0) {
                    return A.Display.CompareTo(B.Display);
                }
                return result;
            });
            return functions;
        }

        [AjaxMethod()]
        public static List<FunctionDef> GetAllFunctions()
        {
            Log.GetLogger("Lanvalin Logger").Info("GetAllFunctions: Lets get a pageInfo");
            PageInfo pageInfo = SessionVar.GetPageInfo(true);
            pageInfo.LoadLanguageDict();
            List<FunctionDef> functions = new List<FunctionDef>();
            foreach (UdfFunction function in pageInfo.SetupData.Functions) {
                if (function.AvailableIn == UdfFunctionAvailableType.Filters) {
                    functions.Add(new FunctionDef { Display = pageInfo.LanguageDict.GetInfo(function.Name + "_wrFunctionId", function.Name).Html, Value = "=" + function.Name + "()", Tooltip = function.DisplayHtml(pageInfo), Weight = function.Weight, Type = function.FilterReturnType });
                }
            }
            functions.Sort((A, B) => {
                int result = A.Weight.CompareTo(B.Weight);
                if (result == 0) {
                    return A.Display.CompareTo(B.Display);
                }
                return result;
            });
            return functions;
        }

        [AjaxMethod()]
        public static string GetDateFunctionValue(string name)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);
            // Strips the leading "=" and the trailing "()" from a picker value, so "=Today()"
            // (length 8) becomes Substring(1, 5) = "Today". A null name throws, and so does a name
            // shorter than three characters.
            UdfFunction function = pageInfo.SetupData.Functions.GetItem(name.Substring(1, name.Length - 3));
            if (function == null) {
                throw new Exception("Unknown User Defined function");
            }
            // Only a Date function is evaluated; any other return type throws, and so does an
            // unknown name above.
            if (function.FilterReturnType == "Date") {
                // Formats as year-month-day with a 24-hour time and milliseconds, a
                // culture-independent layout the client can parse.
                return ((DateTime)function.EvaluateFunction("Date")).ToString("yyyy-MM-dd HH:mm:ss.fff");
            } else {
                throw new Exception("FormulaErrorBadDateFormat");
            }
        }

        [AjaxMethod()]
        public static int GetIntegerFunctionValue(string name)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);
            UdfFunction function = pageInfo.SetupData.Functions.GetItem(name.Substring(1, name.Length - 3));
            if (function == null) {
                throw new Exception("Unknown User Defined function");
            }
            // Non-integer functions are refused rather than converted.
            if (function.FilterReturnType == "Integer") {
                return (int)function.EvaluateFunction("Integer");
            } else {
                throw new Exception("FormulaErrorBadIntegerFormat");
            }
        }

        [AjaxMethod()]
        public static double GetDoubleFunctionValue(string name)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);
            UdfFunction function = pageInfo.SetupData.Functions.GetItem(name.Substring(1, name.Length - 3));
            if (function == null) {
                throw new Exception("Unknown User Defined function");
            }
            // Accepts both Decimal and Integer functions; the integer result is widened to double
            // on return.
            if (function.FilterReturnType == "Decimal") {
                return Convert.ToDouble(function.EvaluateFunction("Decimal"));
            } else if (function.FilterReturnType == "Integer") {
                return Convert.ToInt32(function.EvaluateFunction("Integer"));
            } else {
                throw new Exception("FormulaErrorBadDecimalFormat");
            }
        }

        [AjaxMethod()]
        public static string GetStringFunctionValue(string name)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);
            UdfFunction function = pageInfo.SetupData.Functions.GetItem(name.Substring(1, name.Length - 3));
            if (function == null) {
                throw new Exception("Unknown User Defined function");
            }
            // The result is cast directly, so a null result is returned as null.
            if (function.FilterReturnType == "String") {
                return (string)function.EvaluateFunction("String");
            } else {
                throw new Exception("FormulaErrorBadStringFormat");
            }
        }

        #endregion

    }
}
