/*
 * Builds the chart-type picker for the user control at ~/ChartTypeCtrl.ascx as a fixed tree of
 * server controls: one heading, five legend captions and twenty buttons, each button tagged with a
 * data-charttype token, all laid out inside static div and fieldset markup. When the framework
 * calls FrameworkInitialize, __BuildControlTree runs once for the instance and calls each
 * __BuildControl method in document order. Every builder creates one element, stores it in the
 * matching field inherited from the base class, and returns it so the tree builder can append it
 * between chunks of literal markup. Nothing in these members reacts to clicks or reads a
 * selection; the elements carry only IDs, CSS classes, captions and data attributes.
 */
#pragma warning disable 1591

namespace ASP
{
    /// <summary>
    ///ChartTypeCtrl 的 charttypectrl_ascx 控件。
    ///</summary>
    public class charttypectrl_ascx : global::WebReports.UI.Controls.ChartTypeCtrl
    {
        /// <summary>
        /// Static, so one value is shared by every instance in the application domain. The
        /// constructor sets it on the first construction, and no other member reads it, so its
        /// value changes nothing about how a control is built or rendered.
        /// </summary>
        private static bool @__initialized;
        
        /// <summary>
        ///__BuildControl__控件生成。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public charttypectrl_ascx()
        {
            // Sets the app-relative path of the .ascx this control stands for. ResolveUrl and
            // TemplateSourceDirectory work from this path, so it has to match the location of the
            // markup file for relative URLs to resolve correctly.
            this.AppRelativeVirtualPath = "~/ChartTypeCtrl.ascx";
            // The body runs only while the flag is still false, which means only on the first
            // construction; every later instance sees true and skips it.
            if ((global::ASP.charttypectrl_ascx.@__initialized == false))
            {
                // Only flips the flag. No other one-time setup follows, so the branch has no
                // effect beyond this assignment.
                global::ASP.charttypectrl_ascx.@__initialized = true;
            }
        }
        
        /// <summary>
        ///Profile 的无法编辑强类型配置文件属性。
        ///</summary>
        protected global::System.Web.Profile.DefaultProfile Profile
        {
            get
            {
                // A direct cast, so if Context.Profile is any other type, reading this property
                // throws InvalidCastException instead of returning null; a null profile passes
                // through the cast as null.
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        ///ApplicationInstance 的无法编辑强类型版本。
        ///</summary>
        protected global::ASP.global_asax ApplicationInstance
        {
            get
            {
                // Uses the same cast pattern. The running application object must be of type
                // ASP.global_asax, otherwise reading this property throws InvalidCastException.
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        /// <summary>
        ///生成 ChartTabTypeInstructions 控件。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlChartTabTypeInstructions()
        {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            // The tag name passed here decides the output element, so this control renders as <h1
            // ...>caption</h1>. Changing the string changes the element without touching anything
            // else.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("h1");
            // The instance is stored in the inherited field before it is attached to the tree.
            // Base-class code can reach the heading through this field once FrameworkInitialize
            // has run; before that, this method has put nothing in it.
            this.ChartTabTypeInstructions = @__ctrl;
            // This is the server ID. The id written to HTML is the ClientID, which can carry
            // naming-container prefixes, so client code should not assume the rendered id equals
            // this string.
            @__ctrl.ID = "ChartTabTypeInstructions";
            // Two CSS classes separated by a space. The string is stored as given and renders as a
            // single class attribute on the h1.
            @__ctrl.Attributes.Add("class", "wrLabel3 wrChartWizardPromptText");
            // Casting to IParserAccessor lets the caption be added as a child of the h1 through
            // AddParsedSubObject, the same call the tree builder uses on the control itself.
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // The caption is a LiteralControl, so it is written out as raw text without HTML
            // encoding. If you change it to text that contains < or &, that text would render as
            // markup.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Choose a chart type"));
            return @__ctrl;
        }
        
        /// <summary>
        ///生成 ChartTypeCategoryLine 控件。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlChartTypeCategoryLine()
        {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            // Uses legend rather than h1. Each category caption becomes the legend of the fieldset
            // that __BuildControlTree places it in. For that reason the tree builder appends it
            // directly after the literal that opens the fieldset.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("legend");
            this.ChartTypeCategoryLine = @__ctrl;
            @__ctrl.ID = "ChartTypeCategoryLine";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // The caption "Line" heads the group of five line-family buttons that the tree builder
            // appends after it.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Line"));
            return @__ctrl;
        }
        
        /// <summary>
        ///生成 ChartWizardTypeLineButton 控件。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlButton __BuildControlChartWizardTypeLineButton()
        {
            global::System.Web.UI.HtmlControls.HtmlButton @__ctrl;
            // HtmlButton renders a <button> element. No child controls are added, so the button
            // has no text content, and only its attributes set it apart from the others.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlButton();
            // Kept in the inherited field so base-class code can reach this button directly by
            // member rather than searching the control tree.
            this.ChartWizardTypeLineButton = @__ctrl;
            // Every button shares the class wrChartWizardChartTypeImage and adds a second class
            // made from the same words as its ID. For example, ID ChartWizardTypeLineButton gets
            // the class wrChartWizardTypeLineButton.
            @__ctrl.Attributes.Add("class", "wrChartWizardChartTypeImage wrChartWizardTypeLineButton");
            // data-charttype holds the chart kind as a lowercase token, here "line". Apart from ID
            // and class, it is the only value that tells the twenty buttons apart, and all twenty
            // tokens are distinct.
            @__ctrl.Attributes.Add("data-charttype", "line");
            // Here the ID is set after the attributes, the reverse of the legend builders. The
            // order has no effect, because attributes and ID are stored separately.
            @__ctrl.ID = "ChartWizardTypeLineButton";
            return @__ctrl;
        }
        
        /// <summary>
        ///生成 ChartWizardTypeSplineButton 控件。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlButton __BuildControlChartWizardTypeSplineButton()
        {
            global::System.Web.UI.HtmlControls.HtmlButton @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlButton();
            this.ChartWizardTypeSplineButton = @__ctrl;
            @__ctrl.Attributes.Add("class", "wrChartWizardChartTypeImage wrChartWizardTypeSplineButton");
            // The token is "spline". Tokens are lowercase with no separators, so the spline-area
            // button further down gets "splinearea", not a hyphenated form.
            @__ctrl.Attributes.Add("data-charttype", "spline");
            @__ctrl.ID = "ChartWizardTypeSplineButton";
            return @__ctrl;
        }
        
        /// <summary>
        ///生成 ChartWizardTypeAreaButton 控件。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlButton __BuildControlChartWizardTypeAreaButton()
        {
            global::System.Web.UI.HtmlControls.HtmlButton @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlButton();
            this.ChartWizardTypeAreaButton = @__ctrl;
            @__ctrl.Attributes.Add("class", "wrChartWizardChartTypeImage wrChartWizardTypeAreaButton");
            // "area" is the third of the five buttons in the line fieldset. Its place in the
            // output follows the call order in __BuildControlTree, not the order in which these
            // methods are declared.
            @__ctrl.Attributes.Add("data-charttype", "area");
            @__ctrl.ID = "ChartWizardTypeAreaButton";
            return @__ctrl;
        }
        
        /// <summary>
        ///生成 ChartWizardTypeSplineAreaButton 控件。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlButton __BuildControlChartWizardTypeSplineAreaButton()
        {
            global::System.Web.UI.HtmlControls.HtmlButton @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlButton();
            this.ChartWizardTypeSplineAreaButton = @__ctrl;
            @__ctrl.Attributes.Add("class", "wrChartWizardChartTypeImage wrChartWizardTypeSplineAreaButton");
            // This button shows the naming rule: the name SplineArea gives ID
            // ChartWizardTypeSplineAreaButton, class wrChartWizardTypeSplineAreaButton and token
            // splinearea.
            @__ctrl.Attributes.Add("data-charttype", "splinearea");
            @__ctrl.ID = "ChartWizardTypeSplineAreaButton";
            return @__ctrl;
        }
        
        /// <summary>
        ///生成 ChartWizardTypeSparkLineButton 控件。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlButton __BuildControlChartWizardTypeSparkLineButton()
        {
            global::System.Web.UI.HtmlControls.HtmlButton @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlButton();
            this.ChartWizardTypeSparkLineButton = @__ctrl;
            @__ctrl.Attributes.Add("class", "wrChartWizardChartTypeImage wrChartWizardTypeSparkLineButton");
            // "sparkline" is the last button in the line fieldset. The literal appended right
            // after it closes that fieldset and its div.
            @__ctrl.Attributes.Add("data-charttype", "sparkline");
            @__ctrl.ID = "ChartWizardTypeSparkLineButton";
            return @__ctrl;
        }
        
        /// <summary>
        ///生成 ChartTypeCategoryBarAndColumn 控件。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlChartTypeCategoryBarAndColumn()
        {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("legend");
            this.ChartTypeCategoryBarAndColumn = @__ctrl;
            @__ctrl.ID = "ChartTypeCategoryBarAndColumn";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // Caption for the second fieldset, which holds eight buttons, from bar through
            // sparkcolumn.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Bar and Column"));
            return @__ctrl;
        }
        
        /// <summary>
        ///生成 ChartWizardTypeBarButton 控件。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlButton __BuildControlChartWizardTypeBarButton()
        {
            global::System.Web.UI.HtmlControls.HtmlButton @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlButton();
            this.ChartWizardTypeBarButton = @__ctrl;
            @__ctrl.Attributes.Add("class", "wrChartWizardChartTypeImage wrChartWizardTypeBarButton");
            // "bar" is the first button after the Bar and Column legend.
            @__ctrl.Attributes.Add("data-charttype", "bar");
            @__ctrl.ID = "ChartWizardTypeBarButton";
            return @__ctrl;
        }
        
        /// <summary>
        ///生成 ChartWizardTypeStackBarButton 控件。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlButton __BuildControlChartWizardTypeStackBarButton()
        {
            global::System.Web.UI.HtmlControls.HtmlButton @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlButton();
            this.ChartWizardTypeStackBarButton = @__ctrl;
            @__ctrl.Attributes.Add("class", "wrChartWizardChartTypeImage wrChartWizardTypeStackBarButton");
            @__ctrl.Attributes.Add("data-charttype", "stackbar");
            @__ctrl.ID = "ChartWizardTypeStackBarButton";
            return @__ctrl;
        }
        
        /// <summary>
        ///生成 ChartWizardTypeStackBar100Button 控件。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlButton __BuildControlChartWizardTypeStackBar100Button()
        {
            global::System.Web.UI.HtmlControls.HtmlButton @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlButton();
            this.ChartWizardTypeStackBar100Button = @__ctrl;
            @__ctrl.Attributes.Add("class", "wrChartWizardChartTypeImage wrChartWizardTypeStackBar100Button");
            // The 100 suffix is kept from the ID, giving "stackbar100", a token distinct from
            // "stackbar". This keeps all eight tokens in this group different from one another.
            @__ctrl.Attributes.Add("data-charttype", "stackbar100");
            @__ctrl.ID = "ChartWizardTypeStackBar100Button";
            return @__ctrl;
        }
        
        /// <summary>
        ///生成 ChartWizardTypeColumnButton 控件。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlButton __BuildControlChartWizardTypeColumnButton()
        {
            global::System.Web.UI.HtmlControls.HtmlButton @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlButton();
            this.ChartWizardTypeColumnButton = @__ctrl;
            @__ctrl.Attributes.Add("class", "wrChartWizardChartTypeImage wrChartWizardTypeColumnButton");
            // "column" starts the column half of the group. It follows the same pattern as the
            // three bar buttons before it.
            @__ctrl.Attributes.Add("data-charttype", "column");
            @__ctrl.ID = "ChartWizardTypeColumnButton";
            return @__ctrl;
        }
        
        /// <summary>
        ///生成 ChartWizardTypeStackColumnButton 控件。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlButton __BuildControlChartWizardTypeStackColumnButton()
        {
            global::System.Web.UI.HtmlControls.HtmlButton @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlButton();
            this.ChartWizardTypeStackColumnButton = @__ctrl;
            @__ctrl.Attributes.Add("class", "wrChartWizardChartTypeImage wrChartWizardTypeStackColumnButton");
            @__ctrl.Attributes.Add("data-charttype", "stackcolumn");
            @__ctrl.ID = "ChartWizardTypeStackColumnButton";
            return @__ctrl;
        }
        
        /// <summary>
        ///生成 ChartWizardTypeStackColumn100Button 控件。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlButton __BuildControlChartWizardTypeStackColumn100Button()
        {
            global::System.Web.UI.HtmlControls.HtmlButton @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlButton();
            this.ChartWizardTypeStackColumn100Button = @__ctrl;
            @__ctrl.Attributes.Add("class", "wrChartWizardChartTypeImage wrChartWizardTypeStackColumn100Button");
            // "stackcolumn100" mirrors "stackbar100": the same suffix rule, applied to the column
            // variant.
            @__ctrl.Attributes.Add("data-charttype", "stackcolumn100");
            @__ctrl.ID = "ChartWizardTypeStackColumn100Button";
            return @__ctrl;
        }
        
        /// <summary>
        ///生成 ChartWizardTypeParetoButton 控件。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlButton __BuildControlChartWizardTypeParetoButton()
        {
            global::System.Web.UI.HtmlControls.HtmlButton @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlButton();
            this.ChartWizardTypeParetoButton = @__ctrl;
            @__ctrl.Attributes.Add("class", "wrChartWizardChartTypeImage wrChartWizardTypeParetoButton");
            // "pareto" sits in the bar and column fieldset. Its token has no bar or column prefix.
            @__ctrl.Attributes.Add("data-charttype", "pareto");
            @__ctrl.ID = "ChartWizardTypeParetoButton";
            return @__ctrl;
        }
        
        /// <summary>
        ///生成 ChartWizardTypeSparkColumnButton 控件。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlButton __BuildControlChartWizardTypeSparkColumnButton()
        {
            global::System.Web.UI.HtmlControls.HtmlButton @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlButton();
            this.ChartWizardTypeSparkColumnButton = @__ctrl;
            @__ctrl.Attributes.Add("class", "wrChartWizardChartTypeImage wrChartWizardTypeSparkColumnButton");
            // "sparkcolumn" is the eighth and last button of the second fieldset.
            @__ctrl.Attributes.Add("data-charttype", "sparkcolumn");
            @__ctrl.ID = "ChartWizardTypeSparkColumnButton";
            return @__ctrl;
        }
        
        /// <summary>
        ///生成 ChartTypeCategoryPieAndOtherSingleSeries 控件。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlChartTypeCategoryPieAndOtherSingleSeries()
        {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("legend");
            this.ChartTypeCategoryPieAndOtherSingleSeries = @__ctrl;
            @__ctrl.ID = "ChartTypeCategoryPieAndOtherSingleSeries";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // The hyphenated caption is written out as literal text. The fieldset it heads gets
            // four buttons: pie, doughnut, pyramid and funnel.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Pie and Other Single-Series"));
            return @__ctrl;
        }
        
        /// <summary>
        ///生成 ChartWizardTypePieButton 控件。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlButton __BuildControlChartWizardTypePieButton()
        {
            global::System.Web.UI.HtmlControls.HtmlButton @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlButton();
            this.ChartWizardTypePieButton = @__ctrl;
            @__ctrl.Attributes.Add("class", "wrChartWizardChartTypeImage wrChartWizardTypePieButton");
            // "pie" is the first button of the third div.
            @__ctrl.Attributes.Add("data-charttype", "pie");
            @__ctrl.ID = "ChartWizardTypePieButton";
            return @__ctrl;
        }
        
        /// <summary>
        ///生成 ChartWizardTypeDoughnutButton 控件。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlButton __BuildControlChartWizardTypeDoughnutButton()
        {
            global::System.Web.UI.HtmlControls.HtmlButton @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlButton();
            this.ChartWizardTypeDoughnutButton = @__ctrl;
            @__ctrl.Attributes.Add("class", "wrChartWizardChartTypeImage wrChartWizardTypeDoughnutButton");
            @__ctrl.Attributes.Add("data-charttype", "doughnut");
            @__ctrl.ID = "ChartWizardTypeDoughnutButton";
            return @__ctrl;
        }
        
        /// <summary>
        ///生成 ChartWizardTypePyramidButton 控件。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlButton __BuildControlChartWizardTypePyramidButton()
        {
            global::System.Web.UI.HtmlControls.HtmlButton @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlButton();
            this.ChartWizardTypePyramidButton = @__ctrl;
            @__ctrl.Attributes.Add("class", "wrChartWizardChartTypeImage wrChartWizardTypePyramidButton");
            @__ctrl.Attributes.Add("data-charttype", "pyramid");
            @__ctrl.ID = "ChartWizardTypePyramidButton";
            return @__ctrl;
        }
        
        /// <summary>
        ///生成 ChartWizardTypeFunnelButton 控件。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlButton __BuildControlChartWizardTypeFunnelButton()
        {
            global::System.Web.UI.HtmlControls.HtmlButton @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlButton();
            this.ChartWizardTypeFunnelButton = @__ctrl;
            @__ctrl.Attributes.Add("class", "wrChartWizardChartTypeImage wrChartWizardTypeFunnelButton");
            // "funnel" is the last button of the pie group. A second fieldset opens after it,
            // inside the same div.
            @__ctrl.Attributes.Add("data-charttype", "funnel");
            @__ctrl.ID = "ChartWizardTypeFunnelButton";
            return @__ctrl;
        }
        
        /// <summary>
        ///生成 ChartTypeCategoryScatterAndBubble 控件。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlChartTypeCategoryScatterAndBubble()
        {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("legend");
            this.ChartTypeCategoryScatterAndBubble = @__ctrl;
            @__ctrl.ID = "ChartTypeCategoryScatterAndBubble";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // This caption heads the only fieldset that shares a div with another fieldset. It
            // sits beside the pie group in the third div.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Scatter and Bubble"));
            return @__ctrl;
        }
        
        /// <summary>
        ///生成 ChartWizardTypeScatterButton 控件。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlButton __BuildControlChartWizardTypeScatterButton()
        {
            global::System.Web.UI.HtmlControls.HtmlButton @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlButton();
            this.ChartWizardTypeScatterButton = @__ctrl;
            @__ctrl.Attributes.Add("class", "wrChartWizardChartTypeImage wrChartWizardTypeScatterButton");
            @__ctrl.Attributes.Add("data-charttype", "scatter");
            @__ctrl.ID = "ChartWizardTypeScatterButton";
            return @__ctrl;
        }
        
        /// <summary>
        ///生成 ChartWizardTypeBubbleButton 控件。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlButton __BuildControlChartWizardTypeBubbleButton()
        {
            global::System.Web.UI.HtmlControls.HtmlButton @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlButton();
            this.ChartWizardTypeBubbleButton = @__ctrl;
            @__ctrl.Attributes.Add("class", "wrChartWizardChartTypeImage wrChartWizardTypeBubbleButton");
            // "bubble" is the second and last button of the scatter fieldset.
            @__ctrl.Attributes.Add("data-charttype", "bubble");
            @__ctrl.ID = "ChartWizardTypeBubbleButton";
            return @__ctrl;
        }
        
        /// <summary>
        ///生成 ChartTypeCategoryCombination 控件。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlChartTypeCategoryCombination()
        {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("legend");
            this.ChartTypeCategoryCombination = @__ctrl;
            @__ctrl.ID = "ChartTypeCategoryCombination";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // Caption for the last fieldset, which holds a single button.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("Combination Charts"));
            return @__ctrl;
        }
        
        /// <summary>
        ///生成 ChartWizardTypeCombinationButton 控件。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlButton __BuildControlChartWizardTypeCombinationButton()
        {
            global::System.Web.UI.HtmlControls.HtmlButton @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlButton();
            this.ChartWizardTypeCombinationButton = @__ctrl;
            @__ctrl.Attributes.Add("class", "wrChartWizardChartTypeImage wrChartWizardTypeCombinationButton");
            // "combination" is the only button in its group and the last control that
            // __BuildControlTree builds.
            @__ctrl.Attributes.Add("data-charttype", "combination");
            @__ctrl.ID = "ChartWizardTypeCombinationButton";
            return @__ctrl;
        }
        
        /// <summary>
        ///生成控件树。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void __BuildControlTree(global::ASP.charttypectrl_ascx @__ctrl)
        {
            // Turns off view state for this control and, because child controls inherit the
            // setting, for every element added below it. The tree is rebuilt on each request in
            // FrameworkInitialize, so the IDs, classes and captions set by the builders do not
            // need to survive postbacks.
            @__ctrl.EnableViewState = false;
            // The control itself is the parser target, so each AddParsedSubObject call appends to
            // this control's own Controls collection in call order. That order is also the order
            // of the rendered HTML.
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            // This static markup opens the outer container. Its id is plain text, so it renders
            // exactly as ChartTypeCtrlContainer, with no naming-container prefix, unlike the IDs
            // of the server elements.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\r\n<div id=\"ChartTypeCtrlContainer\" class=\"wrDialogForm\">\r\n\t"));
            // The heading is appended first, inside the outer container and before any category
            // div.
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1 = this.__BuildControlChartTabTypeInstructions();
            @__parser.AddParsedSubObject(@__ctrl1);
            // Opens the first div and fieldset. The legend must come directly after, so that it is
            // the fieldset's first child.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t<div>\r\n\t\t<fieldset class=\"wrDialogFormFieldSet wrDialogFormInlineFieldset\">\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2 = this.__BuildControlChartTypeCategoryLine();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlButton @__ctrl3 = this.__BuildControlChartWizardTypeLineButton();
            @__parser.AddParsedSubObject(@__ctrl3);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlButton @__ctrl4 = this.__BuildControlChartWizardTypeSplineButton();
            @__parser.AddParsedSubObject(@__ctrl4);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlButton @__ctrl5 = this.__BuildControlChartWizardTypeAreaButton();
            @__parser.AddParsedSubObject(@__ctrl5);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlButton @__ctrl6 = this.__BuildControlChartWizardTypeSplineAreaButton();
            @__parser.AddParsedSubObject(@__ctrl6);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlButton @__ctrl7 = this.__BuildControlChartWizardTypeSparkLineButton();
            @__parser.AddParsedSubObject(@__ctrl7);
            // A single literal closes the line fieldset and its div and opens the bar and column
            // ones. If you split or reorder these chunks, keep the tags balanced, because nothing
            // checks the markup.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t</fieldset>\r\n\t</div>\r\n\t<div>\r\n\t\t<fieldset class=\"wrDialogFormFieldSet wrDialogFormInlineFieldset\">\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl8 = this.__BuildControlChartTypeCategoryBarAndColumn();
            @__parser.AddParsedSubObject(@__ctrl8);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlButton @__ctrl9 = this.__BuildControlChartWizardTypeBarButton();
            @__parser.AddParsedSubObject(@__ctrl9);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlButton @__ctrl10 = this.__BuildControlChartWizardTypeStackBarButton();
            @__parser.AddParsedSubObject(@__ctrl10);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlButton @__ctrl11 = this.__BuildControlChartWizardTypeStackBar100Button();
            @__parser.AddParsedSubObject(@__ctrl11);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlButton @__ctrl12 = this.__BuildControlChartWizardTypeColumnButton();
            @__parser.AddParsedSubObject(@__ctrl12);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlButton @__ctrl13 = this.__BuildControlChartWizardTypeStackColumnButton();
            @__parser.AddParsedSubObject(@__ctrl13);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlButton @__ctrl14 = this.__BuildControlChartWizardTypeStackColumn100Button();
            @__parser.AddParsedSubObject(@__ctrl14);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlButton @__ctrl15 = this.__BuildControlChartWizardTypeParetoButton();
            @__parser.AddParsedSubObject(@__ctrl15);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlButton @__ctrl16 = this.__BuildControlChartWizardTypeSparkColumnButton();
            @__parser.AddParsedSubObject(@__ctrl16);
            // Does the same close-and-open step for the third div, which will hold two fieldsets.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t</fieldset>\r\n\t</div>\r\n\t<div>\r\n\t\t<fieldset class=\"wrDialogFormFieldSet wrDialogFormInlineFieldset\">\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl17 = this.__BuildControlChartTypeCategoryPieAndOtherSingleSeries();
            @__parser.AddParsedSubObject(@__ctrl17);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlButton @__ctrl18 = this.__BuildControlChartWizardTypePieButton();
            @__parser.AddParsedSubObject(@__ctrl18);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlButton @__ctrl19 = this.__BuildControlChartWizardTypeDoughnutButton();
            @__parser.AddParsedSubObject(@__ctrl19);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlButton @__ctrl20 = this.__BuildControlChartWizardTypePyramidButton();
            @__parser.AddParsedSubObject(@__ctrl20);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlButton @__ctrl21 = this.__BuildControlChartWizardTypeFunnelButton();
            @__parser.AddParsedSubObject(@__ctrl21);
            // Closes the pie fieldset but not its div, then opens a second fieldset, so scatter
            // and bubble share the third div with the pie group.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t</fieldset>\r\n\t\t<fieldset class=\"wrDialogFormFieldSet wrDialogFormInlineFieldset\">\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl22 = this.__BuildControlChartTypeCategoryScatterAndBubble();
            @__parser.AddParsedSubObject(@__ctrl22);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlButton @__ctrl23 = this.__BuildControlChartWizardTypeScatterButton();
            @__parser.AddParsedSubObject(@__ctrl23);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlButton @__ctrl24 = this.__BuildControlChartWizardTypeBubbleButton();
            @__parser.AddParsedSubObject(@__ctrl24);
            // Closes the scatter fieldset and the third div, then opens the fourth div and its
            // fieldset.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t</fieldset>\r\n\t</div>\r\n\t<div>\r\n\t\t<fieldset class=\"wrDialogFormFieldSet wrDialogFormInlineFieldset\">\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl25 = this.__BuildControlChartTypeCategoryCombination();
            @__parser.AddParsedSubObject(@__ctrl25);
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t\t"));
            global::System.Web.UI.HtmlControls.HtmlButton @__ctrl26 = this.__BuildControlChartWizardTypeCombinationButton();
            @__parser.AddParsedSubObject(@__ctrl26);
            // Closes the last fieldset, the fourth div and the outer container. In total, the five
            // fieldsets hold 5, 8, 4, 2 and 1 buttons, twenty in all.
            @__parser.AddParsedSubObject(new global::System.Web.UI.LiteralControl("\r\n\t\t</fieldset>\r\n\t</div>\r\n</div>\r\n\r\n"));
        }
        
        /// <summary>
        ///FrameworkInitialize 方法。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize()
        {
            // The base call comes first, and the tree is built after it on the same instance.
            base.FrameworkInitialize();
            // Passes this instance as the target. The builders also write to this instance's
            // fields, so the tree and the fields refer to the same element objects.
            this.__BuildControlTree(this);
        }
    }
}

#pragma warning restore 1591
