/*
 * Builds the fixed child controls of the chart wizard user control: an outer div holding a tab
 * control with four tabs (Type, SelectData, Appearance, SizeAndPreview), each wrapping one chart
 * sub-control. Control runs from FrameworkInitialize through __BuildControlTree,
 * __BuildControlMainDiv and __BuildControlChartTabCtrl, which calls the four tab builders, and
 * each of those calls the builder for its sub-control. Each builder stores the control it makes in
 * an inherited field before returning it, so the base ChartCtrl class holds MainDiv, ChartTabCtrl
 * and the four sub-controls in fields once the tree is built.
 */
using System;
using System.Collections.Concurrent;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ASP {
using System;
    
public class chartctrl_ascx : global::WebReports.UI.Controls.ChartCtrl {

    /// <summary>
    /// Casts the request's profile to DefaultProfile; an explicit reference cast throws
    /// InvalidCastException if Context.Profile is another type, and passes null through unchanged.
    /// </summary>
    protected System.Web.Profile.DefaultProfile Profile {
        get {
            return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }
    
    /// <summary>
    /// Same pattern for the application object: the cast to global_asax throws if the running
    /// application instance is of a different type.
    /// </summary>
    protected global_asax ApplicationInstance {
        get {
            return ((global_asax)(this.Context.ApplicationInstance));
        }
    }
    
    /// <summary>
    /// Creates the chart type sub-control, assigns it to the inherited ChartTypeCtrl field, then
    /// ties it to the current Page with InitializeAsUserControl before giving it an ID; the other
    /// three sub-control builders keep this same order.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode()]
    private charttypectrl_ascx __BuildControlChartTypeCtrl() {
        charttypectrl_ascx @__ctrl;

        @__ctrl = new charttypectrl_ascx();

        this.ChartTypeCtrl = @__ctrl;
        ((System.Web.UI.UserControl)(@__ctrl)).InitializeAsUserControl(this.Page);
        // The client and unique IDs of the control are derived from this ID, so renaming it
        // changes the names it renders and posts back under.
        @__ctrl.ID = "ChartTypeCtrl";

        return @__ctrl;
    }

    /// <summary>
    /// Builds the first tab; Key, Name and data-tabtitle give the tab its identity, and
    /// data-tabtitle repeats the ID string.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode()]
    private global::WebReports.UI.Controls.TabItem __BuildControl__control2() {
        global::WebReports.UI.Controls.TabItem @__ctrl;

        @__ctrl = new global::WebReports.UI.Controls.TabItem("TabItem");

        @__ctrl.ID = "ChartTypeTab";
        @__ctrl.Key = "chartType";
        @__ctrl.Name = "Type";
        // Only this tab sets Selected, so Type is the tab marked selected at start; the other
        // three builders leave Selected at its TabItem default.
        @__ctrl.Selected = true;
        ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tabtitle", "ChartTypeTab");

        // Children are added through IParserAccessor in markup order: a whitespace literal, the
        // sub-control, then a closing whitespace literal, which keeps the rendered indentation of
        // the markup.
        System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
        __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
        charttypectrl_ascx __ctrl1;
        // Building the sub-control here also fills the ChartTypeCtrl field, so that field is set
        // as a side effect of building this tab.
        __ctrl1 = @__BuildControlChartTypeCtrl();
        __parser.AddParsedSubObject(__ctrl1);
        __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));

        return @__ctrl;
    }

    [System.Diagnostics.DebuggerNonUserCode()]
    private chartselectdatactrl_ascx __BuildControlChartSelectDataCtrl() {
        chartselectdatactrl_ascx @__ctrl;

        @__ctrl = new chartselectdatactrl_ascx();

        this.ChartSelectDataCtrl = @__ctrl;
        ((System.Web.UI.UserControl)(@__ctrl)).InitializeAsUserControl(this.Page);
        @__ctrl.ID = "ChartSelectDataCtrl";

        return @__ctrl;
    }

    /// <summary>
    /// Second tab, same shape as the first but without Selected.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode()]
    private global::WebReports.UI.Controls.TabItem __BuildControl__control3() {
        global::WebReports.UI.Controls.TabItem @__ctrl;

        @__ctrl = new global::WebReports.UI.Controls.TabItem("TabItem");

        @__ctrl.ID = "ChartSelectDataTab";
        @__ctrl.Key = "chartSelectData";
        @__ctrl.Name = "SelectData";
        ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tabtitle", "ChartSelectDataTab");

        System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
        __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
        chartselectdatactrl_ascx __ctrl1;
        __ctrl1 = @__BuildControlChartSelectDataCtrl();
        __parser.AddParsedSubObject(__ctrl1);
        __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));

        return @__ctrl;
    }

    [System.Diagnostics.DebuggerNonUserCode()]
    private chartappearancectrl_ascx __BuildControlChartAppearanceCtrl() {
        chartappearancectrl_ascx @__ctrl;

        @__ctrl = new chartappearancectrl_ascx();

        this.ChartAppearanceCtrl = @__ctrl;
        ((System.Web.UI.UserControl)(@__ctrl)).InitializeAsUserControl(this.Page);
        @__ctrl.ID = "ChartAppearanceCtrl";

        return @__ctrl;
    }

    [System.Diagnostics.DebuggerNonUserCode()]
    private global::WebReports.UI.Controls.TabItem __BuildControl__control4() {
        global::WebReports.UI.Controls.TabItem @__ctrl;

        @__ctrl = new global::WebReports.UI.Controls.TabItem("TabItem");

        @__ctrl.ID = "ChartAppearanceTab";
        @__ctrl.Key = "chartAppearance";
        @__ctrl.Name = "Appearance";
        ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tabtitle", "ChartAppearanceTab");

        System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
        __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
        chartappearancectrl_ascx __ctrl1;
        __ctrl1 = @__BuildControlChartAppearanceCtrl();
        __parser.AddParsedSubObject(__ctrl1);
        __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));

        return @__ctrl;
    }

    [System.Diagnostics.DebuggerNonUserCode()]
    private chartsizeandpreviewctrl_ascx __BuildControlChartSizeAndPreviewCtrl() {
        chartsizeandpreviewctrl_ascx @__ctrl;

        @__ctrl = new chartsizeandpreviewctrl_ascx();

        this.ChartSizeAndPreviewCtrl = @__ctrl;
        ((System.Web.UI.UserControl)(@__ctrl)).InitializeAsUserControl(this.Page);
        @__ctrl.ID = "ChartSizeAndPreviewCtrl";

        return @__ctrl;
    }

    [System.Diagnostics.DebuggerNonUserCode()]
    private global::WebReports.UI.Controls.TabItem __BuildControl__control5() {
        global::WebReports.UI.Controls.TabItem @__ctrl;

        @__ctrl = new global::WebReports.UI.Controls.TabItem("TabItem");

        @__ctrl.ID = "ChartSizeAndPreviewTab";
        @__ctrl.Key = "chartSizeAndPreview";
        @__ctrl.Name = "SizeAndPreview";
        ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tabtitle", "ChartSizeAndPreviewTab");

        System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
        __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t"));
        chartsizeandpreviewctrl_ascx __ctrl1;
        __ctrl1 = @__BuildControlChartSizeAndPreviewCtrl();
        __parser.AddParsedSubObject(__ctrl1);
        __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t"));

        return @__ctrl;
    }

    [System.Diagnostics.DebuggerNonUserCode()]
    private tabctrl_ascx __BuildControlChartTabCtrl() {
        tabctrl_ascx @__ctrl;

        @__ctrl = new tabctrl_ascx();

        this.ChartTabCtrl = @__ctrl;
        ((System.Web.UI.UserControl)(@__ctrl)).InitializeAsUserControl(this.Page);
        @__ctrl.ID = "ChartTabCtrl";
        // Wizard mode and both CSS class names are set before any tab item is assigned.
        @__ctrl.IsWizard = true;
        @__ctrl.CssClass = "wrChartWizardContainer";
        @__ctrl.ContentCssClass = "wrTabInnerContent2";

        // TabItem is assigned four times, once per tab, in the order Type, SelectData, Appearance,
        // SizeAndPreview; the tab control's TabItem setter receives each item in that order, so
        // reordering these pairs reorders what it receives.
        global::WebReports.UI.Controls.TabItem __ctrl2;
        __ctrl2 = @__BuildControl__control2();
        @__ctrl.TabItem = __ctrl2;
        global::WebReports.UI.Controls.TabItem __ctrl3;
        __ctrl3 = @__BuildControl__control3();
        @__ctrl.TabItem = __ctrl3;
        global::WebReports.UI.Controls.TabItem __ctrl4;
        __ctrl4 = @__BuildControl__control4();
        @__ctrl.TabItem = __ctrl4;
        global::WebReports.UI.Controls.TabItem __ctrl5;
        __ctrl5 = @__BuildControl__control5();
        @__ctrl.TabItem = __ctrl5;

        return @__ctrl;
    }

    [System.Diagnostics.DebuggerNonUserCode()]
    private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlMainDiv() {
        System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;

        @__ctrl = new System.Web.UI.HtmlControls.HtmlGenericControl("div");

        // MainDiv goes into its field first, then gets its ID and class; the two class names share
        // one space-separated attribute value.
        this.MainDiv = @__ctrl;
        @__ctrl.ID = "MainDiv";
        ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrDialogMainDiv wrDialogChartWizardDiv");

        System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
        // This literal opens a padding div and the literal after the tab control closes it, so the
        // two strings must change together to keep the markup balanced.
        __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t<div class=\"wrChartWizardTopContainerPadding\">\r\n\t\t"));
        tabctrl_ascx __ctrl1;
        __ctrl1 = @__BuildControlChartTabCtrl();
        __parser.AddParsedSubObject(__ctrl1);
        __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t</div>\r\n"));

        return @__ctrl;
    }

    [System.Diagnostics.DebuggerNonUserCode()]
    private void __BuildControlTree(chartctrl_ascx __ctrl) {
        System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1;
        // The user control itself is the parent here, and MainDiv is its only parsed child, so all
        // wizard content sits under that one div.
        System.Web.UI.IParserAccessor __parser = __ctrl;
        __ctrl1 = @__BuildControlMainDiv();
        __parser.AddParsedSubObject(__ctrl1);
    }

    [System.Diagnostics.DebuggerNonUserCode()]
    protected override void FrameworkInitialize() {
        // The base initialization runs first, then the tree is built, so the child controls and
        // their fields already exist when later page events run.
        base.FrameworkInitialize();
        __BuildControlTree(this);
    }

    /// <summary>
    /// Static flag shared by all instances; the constructor sets it on the first construction only.
    /// </summary>
    private static bool __initialized = false;

    [System.Diagnostics.DebuggerNonUserCode()]
    public chartctrl_ascx() {
        // AppRelativeVirtualPath ties each instance to the ~/ChartCtrl.ascx path, which is used
        // when resolving app-relative paths inside the control.
        this.AppRelativeVirtualPath = "~/ChartCtrl.ascx";
        if ((global::ASP.chartctrl_ascx.__initialized == false)) {
            global::ASP.chartctrl_ascx.__initialized = true;
        }
    }
}
}
