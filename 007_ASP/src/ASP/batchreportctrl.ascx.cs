/*
 * Builds the batch-report panel: a checkbox and its label at the top, then a lower container div
 * holding two fieldsets. The first fieldset covers the summary email, with a legend, an
 * instruction paragraph and a two-row table of To and Cc text inputs. The second covers the email
 * column, with a legend, instructions and a nested data-fields control. FrameworkInitialize
 * disables view state and calls __BuildControlTree, which calls each factory in markup order. The
 * lower container builds its whole subtree before it is returned, and named elements are kept in
 * inherited fields for the base class.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.UI.Controls;

namespace ASP {
    /// <summary>
    /// batchreportctrl_ascx
    ///Represents the UI for running a report as a batch report, with the batch summary email and the batch email column.
    /// </summary>
    public class batchreportctrl_ascx : global::WebReports.UI.Controls.BatchReportCtrl {
        
        ///<summary>
        ///Gets the <see cref="System.Web.Profile.DefaultProfile"/> object.
        ///</summary>
        protected System.Web.Profile.DefaultProfile Profile
        {
        // Casts the request's profile to DefaultProfile; any other profile type makes the cast
        // throw.
        get
        {
            return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
        }
        
        ///<summary>
        ///Gets the <see cref="global_asax"/> object.
        ///</summary>
        protected global::ASP.global_asax ApplicationInstance
        {
        // Casts the running application object to global_asax; any other type makes the cast
        // throw.
        get
        {
            return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
        }
        }
        
        private static bool __initialized;
        
        [System.Diagnostics.DebuggerNonUserCode()]
        public batchreportctrl_ascx() {
            // Ties this instance to its markup file under the application root.
            this.AppRelativeVirtualPath = "~/BatchReportCtrl.ascx";
            if ((global::ASP.batchreportctrl_ascx.__initialized == false)) {
                global::ASP.batchreportctrl_ascx.__initialized = true;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlInputCheckBox __BuildControlisBatchReportCB() {
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputCheckBox();
            // The checkbox is stored in isBatchReportCB so the base class can reach it. The label
            // built next points at the same ID string through its for attribute.
            this.isBatchReportCB = @__ctrl;
            @__ctrl.Attributes["type"] = "checkbox";
            @__ctrl.ID = "isBatchReportCB";
            @__ctrl.Attributes["class"] = "wrInlineCheckbox";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlScheduleBatchRunAsBatchLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.ScheduleBatchRunAsBatchLbl = @__ctrl;
            @__ctrl.ID = "ScheduleBatchRunAsBatchLbl";
            // The for value is the literal string isBatchReportCB. Clicking the label toggles the
            // checkbox only while the checkbox's rendered id is that same string.
            @__ctrl.Attributes["for"] = "isBatchReportCB";
            @__ctrl.Attributes["class"] = "wrLabel1 wrBoundItem";
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Run as Batch Report"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlScheduleBatchEmailLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            // This is a legend element. It has to stay the first child of the fieldset that the
            // container's literal markup opens just before it.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("legend");
            this.ScheduleBatchEmailLbl = @__ctrl;
            @__ctrl.ID = "ScheduleBatchEmailLbl";
            @__ctrl.Attributes["class"] = "wrLegend2";
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Batch Summary Email"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control2() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            // This paragraph has no ID and no field, so server code cannot reach it. It gets no
            // text here and carries only the data-languageid key.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("p");
            @__ctrl.Attributes["class"] = "wrLabel1";
            @__ctrl.Attributes["data-languageid"] = "ScheduleBatchSummaryEmailInstructions";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlScheduleBatchToLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            this.ScheduleBatchToLbl = @__ctrl;
            @__ctrl.ID = "ScheduleBatchToLbl";
            @__ctrl.Attributes["class"] = "wrLabel2";
            // data-type marks this label as the To label; the Cc label below carries cc in the
            // same attribute.
            @__ctrl.Attributes["data-type"] = "to";
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("To:"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlInputText __BuildControlBatchEmailTo() {
            global::System.Web.UI.HtmlControls.HtmlInputText @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputText();
            // The To and Cc inputs share the same class list and differ only in ID and field. Both
            // start empty.
            this.BatchEmailTo = @__ctrl;
            @__ctrl.Attributes["type"] = "text";
            @__ctrl.ID = "BatchEmailTo";
            @__ctrl.Attributes["class"] = "wrScheduleBatchInput wrInputText wrBorderBox";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlScheduleBatchCcLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("label");
            // This mirrors the To label, with the text Cc: and data-type cc.
            this.ScheduleBatchCcLbl = @__ctrl;
            @__ctrl.ID = "ScheduleBatchCcLbl";
            @__ctrl.Attributes["class"] = "wrLabel2";
            @__ctrl.Attributes["data-type"] = "cc";
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Cc:"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlInputText __BuildControlBatchEmailCc() {
            global::System.Web.UI.HtmlControls.HtmlInputText @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlInputText();
            this.BatchEmailCc = @__ctrl;
            @__ctrl.Attributes["type"] = "text";
            @__ctrl.ID = "BatchEmailCc";
            @__ctrl.Attributes["class"] = "wrScheduleBatchInput wrInputText wrBorderBox";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlScheduleBatchTableLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("legend");
            // This second legend heads the data-fields fieldset and has to be its first child,
            // just like the summary email legend.
            this.ScheduleBatchTableLbl = @__ctrl;
            @__ctrl.ID = "ScheduleBatchTableLbl";
            @__ctrl.Attributes["class"] = "wrLegend2";
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Batch Email Column"));
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control3() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            // This paragraph, like the earlier one, has no ID or field and is keyed only by its
            // data-languageid value.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("p");
            @__ctrl.Attributes["class"] = "wrLabel1";
            @__ctrl.Attributes["data-languageid"] = "ScheduleBatchEmailColumnInstructions";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.nesteddatafieldsctrl_ascx __BuildControlDataFieldsCtrl() {
            global::ASP.nesteddatafieldsctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.nesteddatafieldsctrl_ascx();
            // The nested data-fields control is stored in DataFieldsCtrl and initialized against
            // this page before its ID is set, following the same order as the other user-control
            // children.
            this.DataFieldsCtrl = @__ctrl;
            @__ctrl.InitializeAsUserControl(this.Page);
            @__ctrl.ID = "DataFieldsCtrl";
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlScheduleBatchLowerContainer() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            // One field, ScheduleBatchLowerContainer, reaches both fieldsets at once.
            // position:relative makes it the containing block for absolutely positioned
            // descendants.
            this.ScheduleBatchLowerContainer = @__ctrl;
            @__ctrl.ID = "ScheduleBatchLowerContainer";
            @__ctrl.Attributes["style"] = "position:relative";
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // Two line-break divs come first, then the first fieldset opens, so the legend added
            // next is that fieldset's first child.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n        \r\n        <div class=\"wrLineBreak1\"></div>\r\n        <div class=\"wrLineBreak1\"></div" +
                        ">\r\n        <fieldset class=\"wrScheduleBatchEmail\">\r\n            "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.__BuildControlScheduleBatchEmailLbl();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2;
            @__ctrl2 = this.__BuildControl__control2();
            @__parser.AddParsedSubObject(@__ctrl2);
            // This opens the To/Cc table. Each label and input is spliced between literal cell
            // tags, giving two rows: To: next to its input, and Cc: next to its input.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t        <table class=\"wrScheduleBatchTable\">\r\n\t\t        <tr>\r\n\t\t\t        <td c" +
                        "lass=\"wrScheduleBatchTableColumn\">"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl3;
            @__ctrl3 = this.__BuildControlScheduleBatchToLbl();
            @__parser.AddParsedSubObject(@__ctrl3);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n\t\t\t        <td>"));
            global::System.Web.UI.HtmlControls.HtmlInputText @__ctrl4;
            @__ctrl4 = this.__BuildControlBatchEmailTo();
            @__parser.AddParsedSubObject(@__ctrl4);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n\t\t        </tr>\r\n\t\t        <tr>\r\n\t\t\t        <td>"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl5;
            @__ctrl5 = this.__BuildControlScheduleBatchCcLbl();
            @__parser.AddParsedSubObject(@__ctrl5);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n\t\t\t        <td>"));
            global::System.Web.UI.HtmlControls.HtmlInputText @__ctrl6;
            @__ctrl6 = this.__BuildControlBatchEmailCc();
            @__parser.AddParsedSubObject(@__ctrl6);
            // This closes the table and the first fieldset, adds two line-break divs and opens the
            // data-fields fieldset, whose legend follows directly.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("</td>\r\n\t\t        </tr>\r\n            </table>\r\n        </fieldset>\r\n        <div" +
                        " class=\"wrLineBreak1\"></div>\r\n        <div class=\"wrLineBreak1\"></div>\r\n\t   " +
                        " <fieldset class=\"wrScheduleBatchDataFields\">\r\n\t\t    "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl7;
            @__ctrl7 = this.__BuildControlScheduleBatchTableLbl();
            @__parser.AddParsedSubObject(@__ctrl7);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl8;
            @__ctrl8 = this.__BuildControl__control3();
            @__parser.AddParsedSubObject(@__ctrl8);
            // The wrapper div is 200px wide and has height:inherit. The nested data-fields control
            // is added as its only server child.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n            <div id=\"BatchDataFieldsCtrlContainer\" style=\"position:relative; w" +
                        "idth:200px; height:inherit;\">\r\n                "));
            global::ASP.nesteddatafieldsctrl_ascx @__ctrl9;
            @__ctrl9 = this.__BuildControlDataFieldsCtrl();
            @__parser.AddParsedSubObject(@__ctrl9);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n            </div>\r\n        </fieldset>\r\n    "));
            // The container is returned with all nine server children and their literals already
            // attached; the caller adds it to the tree once.
            return @__ctrl;
        }
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(global::ASP.batchreportctrl_ascx __ctrl) {
            // View state is turned off for this control. Its children therefore save none either,
            // and inputs get their values back from posted form data.
            __ctrl.EnableViewState = false;
            global::System.Web.UI.IParserAccessor @__parser;
            @__parser = ((global::System.Web.UI.IParserAccessor)(__ctrl));
            // This opens the main dialog div and the top row that holds the checkbox and its
            // label.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\r\n<div class=\"wrDialogMainDiv wrScheduleBatchMainDiv\">\r\n    <div>\r\n        "));
            global::System.Web.UI.HtmlControls.HtmlInputCheckBox @__ctrl1;
            @__ctrl1 = this.__BuildControlisBatchReportCB();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n        "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2;
            @__ctrl2 = this.__BuildControlScheduleBatchRunAsBatchLbl();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n    </div>\r\n\r\n    "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl3;
            // The lower container follows the top row inside the main dialog div, and the final
            // literal closes that div.
            @__ctrl3 = this.__BuildControlScheduleBatchLowerContainer();
            @__parser.AddParsedSubObject(@__ctrl3);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n</div>\r\n"));
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            // The base call runs first, then the whole tree is built before Init.
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
