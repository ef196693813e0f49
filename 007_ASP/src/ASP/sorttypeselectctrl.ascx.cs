/*
 * Builds two select lists for choosing a chart sort. One offers three sort-by options (none, data
 * labels, data values) and the other two directions (ascending, descending). The select tags are
 * literal HTML with fixed ids, while each option is a server-side element created by its own
 * builder and stored in an inherited field, so server code can set each option's text, value or
 * selection individually. __BuildControlTree interleaves literals and options in markup order, and
 * that order is the order the options appear in each list. View state is off.
 */
namespace ASP {
    using System.Web;
    using System.Web.Caching;
    using System.Web.Profile;
    using System.Web.Security;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    
    
    public class sorttypeselectctrl_ascx : WebReports.UI.Controls.SortTypeSelectCtrl {
        
        private static bool @__initialized;
        
        [System.Diagnostics.DebuggerNonUserCode()]
        public sorttypeselectctrl_ascx() {
            base.AppRelativeVirtualPath = "~/SortTypeSelectCtrl.ascx";
            if ((sorttypeselectctrl_ascx.@__initialized == false)) {
                sorttypeselectctrl_ascx.@__initialized = true;
            }
        }

        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }

        protected global_asax ApplicationInstance {
            get {
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }

        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlChartWizardSortByOptionNone() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            // Each option builder sets only the ID. No text, value or selected state is given in
            // this class, so an option renders as an empty element unless its field is filled
            // before rendering.
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("option");
            this.ChartWizardSortByOptionNone = @__ctrl;
            @__ctrl.ID = "ChartWizardSortByOptionNone";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlChartWizardSortByOptionDataLabels() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("option");
            this.ChartWizardSortByOptionDataLabels = @__ctrl;
            @__ctrl.ID = "ChartWizardSortByOptionDataLabels";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlChartWizardSortByOptionDataValues() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("option");
            this.ChartWizardSortByOptionDataValues = @__ctrl;
            @__ctrl.ID = "ChartWizardSortByOptionDataValues";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlChartWizardSortDirectionOptionAscending() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("option");
            this.ChartWizardSortDirectionOptionAscending = @__ctrl;
            @__ctrl.ID = "ChartWizardSortDirectionOptionAscending";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl @__BuildControlChartWizardSortDirectionOptionDescending() {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("option");
            this.ChartWizardSortDirectionOptionDescending = @__ctrl;
            @__ctrl.ID = "ChartWizardSortDirectionOptionDescending";
            return @__ctrl;
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        private void @__BuildControlTree(sorttypeselectctrl_ascx @__ctrl) {
            // With view state off, option settings made on the server are not carried across a
            // postback.
            @__ctrl.EnableViewState = false;
            System.Web.UI.IParserAccessor @__parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            // The opening select tag is literal text. The option controls appended next therefore
            // land inside it in the output, even though they are children of this control and not
            // of a select control.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n<select id=\"SortBySelect\">\r\n    "));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1 = this.__BuildControlChartWizardSortByOptionNone();
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n    "));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2 = this.__BuildControlChartWizardSortByOptionDataLabels();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n    "));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl3 = this.__BuildControlChartWizardSortByOptionDataValues();
            @__parser.AddParsedSubObject(@__ctrl3);
            // This literal closes the sort-by list and opens the direction list, so the next two
            // options belong to the direction list.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n</select>\r\n<select id=\"SortDirectionSelect\">\r\n    "));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl4 = this.__BuildControlChartWizardSortDirectionOptionAscending();
            @__parser.AddParsedSubObject(@__ctrl4);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n    "));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl5 = this.__BuildControlChartWizardSortDirectionOptionDescending();
            @__parser.AddParsedSubObject(@__ctrl5);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n</select>\r\n"));
        }
        
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.@__BuildControlTree(this);
        }
    }
}
