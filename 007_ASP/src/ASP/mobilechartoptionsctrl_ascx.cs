/*
 * Builds the control tree for a mobile chart-options popup: a mostly static HTML list of chart
 * settings (type, 3D switch, color type, theme, colors, legend position, sort order, inverted
 * data), where data-widgetdataproperty attributes name the chart property each row edits. Most of
 * the markup is emitted as large literal blocks. The labels, value cells and select options are
 * built as separate HtmlGenericControl objects and spliced between those literals in a fixed order
 * in __BuildControlTree. Label divs carry data-languageid keys alongside their English default
 * text. Six of the option elements are stored in base-class fields with server IDs, so the
 * MobileChartOptionsCtrl base class can reach them once FrameworkInitialize has run.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Wr = WebReports;

namespace ASP
{
    public class mobilechartoptionsctrl_ascx : global::WebReports.UI.Controls.MobileChartOptionsCtrl
    {

        private static bool __initialized;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public mobilechartoptionsctrl_ascx()
        {
            // Pointing AppRelativeVirtualPath at the .ascx file makes relative URLs inside the
            // control resolve against the control's own location rather than against the hosting
            // page.
            this.AppRelativeVirtualPath = "~/MobileChartOptionsCtrl.ascx";
            // The flag is static and shared by all instances, so this branch runs only for the
            // first instance created in the application domain; later instances skip it.
            if ((global::ASP.mobilechartoptionsctrl_ascx.__initialized == false))
            {
                global::ASP.mobilechartoptionsctrl_ascx.__initialized = true;
            }
        }

        /// <summary>
        /// The cast expects the request's profile to be a DefaultProfile; any other profile type
        /// throws InvalidCastException when this property is read, not when the control is built.
        /// </summary>
        protected global::System.Web.Profile.DefaultProfile Profile
        {
            get
            {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }

        /// <summary>
        /// Same pattern as Profile: reading this property throws InvalidCastException if the
        /// running application object is not the global_asax class.
        /// </summary>
        protected global::ASP.global_asax ApplicationInstance
        {
            get
            {
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control2()
        {
            // Title of the chart-type row: the class places it as the row title, data-languageid
            // carries the key for a translated caption, and 'Type' is the English text written
            // into the markup.
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            @__ctrl.Attributes["class"] = "item-title";
            @__ctrl.Attributes["data-languageid"] = "ChartWizardTypeLbl";
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Type"));
            return @__ctrl;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control3()
        {
            // Value cell of the chart-type row, showing 'Pie' when the popup first renders; it has
            // no data-languageid, so it carries no translation key.
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            @__ctrl.Attributes["class"] = "item-after";
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Pie"));
            return @__ctrl;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control4()
        {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            // The extra 'label' class marks the titles of rows that hold an inline input (the 3D
            // switch here, and likewise the color-type, colors and invert-data rows), while rows
            // whose whole item is a link use plain 'item-title'.
            @__ctrl.Attributes["class"] = "item-title label";
            @__ctrl.Attributes["data-languageid"] = "ChartWizardIs3DLbl";
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("3D"));
            return @__ctrl;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control5()
        {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            // Title of the color-type row, whose inline select is filled by the two option
            // builders that follow.
            @__ctrl.Attributes["class"] = "item-title label";
            @__ctrl.Attributes["data-languageid"] = "ChartEditMenuColorType";
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Color Type"));
            return @__ctrl;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control6()
        {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            // First choice of the color-type select: the value attribute is what the select
            // reports when this choice is picked, the data-languageid key is for its caption, and
            // 'Theme' is the default caption text.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("option");
            @__ctrl.Attributes["value"] = "Theme";
            @__ctrl.Attributes["data-languageid"] = "ColorTypeTheme";
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Theme"));
            return @__ctrl;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control7()
        {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            // Second color-type choice; its value 'LinearRange' differs from its caption 'Linear
            // Range', so code that reads the select must compare against the value, not the
            // visible text.
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("option");
            @__ctrl.Attributes["value"] = "LinearRange";
            @__ctrl.Attributes["data-languageid"] = "ColorTypeLinearRange";
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Linear Range"));
            return @__ctrl;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control8()
        {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            // Title of the theme row, which is a link item rather than a select, so it uses the
            // plain 'item-title' class like the other link rows.
            @__ctrl.Attributes["class"] = "item-title";
            @__ctrl.Attributes["data-languageid"] = "ChartEditMenuTheme";
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Theme"));
            return @__ctrl;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control9()
        {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            // Theme name shown in the theme row's value cell when the popup first renders.
            @__ctrl.Attributes["class"] = "item-after";
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Crayola"));
            return @__ctrl;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control10()
        {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            // Title of the colors row; that row is emitted with style display:none and an empty
            // item-input div, so it starts hidden and holds no editor.
            @__ctrl.Attributes["class"] = "item-title label";
            @__ctrl.Attributes["data-languageid"] = "ChartWizardColorsLbl";
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Colors"));
            return @__ctrl;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlChartWizardLegendNoLbl()
        {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("option");
            // Stored in a base-class field with a fixed server ID so the base class can reach this
            // option. Only the value 'No' is set and no child text is added, so the option renders
            // with an empty caption unless its content is set after the tree is built.
            this.ChartWizardLegendNoLbl = @__ctrl;
            @__ctrl.ID = "ChartWizardLegendNoLbl";
            @__ctrl.Attributes["value"] = "No";
            return @__ctrl;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlChartWizardLegendRightLbl()
        {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("option");
            // Like the 'No' option: it is kept in a field, given a server ID and the value
            // 'Right', and receives no caption text here.
            this.ChartWizardLegendRightLbl = @__ctrl;
            @__ctrl.ID = "ChartWizardLegendRightLbl";
            @__ctrl.Attributes["value"] = "Right";
            return @__ctrl;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlChartWizardLegendBottomLbl()
        {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("option");
            // Third legend option, value 'Bottom'. The three legend builders are called in the
            // order No, Right, Bottom, and that is the order in which the choices appear in the
            // select.
            this.ChartWizardLegendBottomLbl = @__ctrl;
            @__ctrl.ID = "ChartWizardLegendBottomLbl";
            @__ctrl.Attributes["value"] = "Bottom";
            return @__ctrl;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control11()
        {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            // Title of the legend-position row; the select placed before it in the markup is
            // filled from the three legend option builders.
            @__ctrl.Attributes["class"] = "item-title";
            @__ctrl.Attributes["data-languageid"] = "ChartWizardLegendPositionLbl";
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Legend Position"));
            return @__ctrl;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control12()
        {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            // Value cell of the legend row, showing 'None' when the popup first renders.
            @__ctrl.Attributes["class"] = "item-after";
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("None"));
            return @__ctrl;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlChartWizardSortByOptionNone()
        {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("option");
            // First sort option, value 'None', kept in a field with a server ID; like the legend
            // options, it gets no caption text here.
            this.ChartWizardSortByOptionNone = @__ctrl;
            @__ctrl.ID = "ChartWizardSortByOptionNone";
            @__ctrl.Attributes["value"] = "None";
            return @__ctrl;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlChartWizardSortByOptionDataLabels()
        {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("option");
            // Sort option with the value 'SortByDataLabels'; when it is chosen, the select reports
            // this value string, not the ID.
            this.ChartWizardSortByOptionDataLabels = @__ctrl;
            @__ctrl.ID = "ChartWizardSortByOptionDataLabels";
            @__ctrl.Attributes["value"] = "SortByDataLabels";
            return @__ctrl;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlChartWizardSortByOptionDataValues()
        {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("option");
            // Last sort option, value 'SortByDataValues'. The sort builders are called in the
            // order None, DataLabels, DataValues, which fixes the option order in the select.
            this.ChartWizardSortByOptionDataValues = @__ctrl;
            @__ctrl.ID = "ChartWizardSortByOptionDataValues";
            @__ctrl.Attributes["value"] = "SortByDataValues";
            return @__ctrl;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control13()
        {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            // Title of the sort row, placed after the sort select inside the same link item.
            @__ctrl.Attributes["class"] = "item-title";
            @__ctrl.Attributes["data-languageid"] = "ChartWizardSortByLbl";
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Sort By"));
            return @__ctrl;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control14()
        {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            // Value cell of the sort row; it shows 'None' on first render, the same string as the
            // first sort option's value.
            @__ctrl.Attributes["class"] = "item-after";
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("None"));
            return @__ctrl;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControl__control15()
        {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            // Title of the invert-data row: the caption 'Invert Data' sits under the key
            // ChartEditMenuFlipData, while the row's data-widgetdataproperty names
            // isTransposeData.
            @__ctrl.Attributes["class"] = "item-title label";
            @__ctrl.Attributes["data-languageid"] = "ChartEditMenuFlipData";
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Invert Data"));
            return @__ctrl;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void __BuildControlTree(global::ASP.mobilechartoptionsctrl_ascx @__ctrl)
        {
            // Every child is appended through IParserAccessor.AddParsedSubObject, so children keep
            // their call order. The literal blocks and built controls must alternate exactly as
            // below, because tags opened in one literal are closed only in a later one.
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
            // Opens the popup, the navbar with its Done link, the page container, the form and the
            // list, then the chart-type row up to its item-inner div. The Type select is emitted
            // with no options in this markup.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n<div class=\"popup\">\r\n    <div id=\"view-mobilechartoptions\" class=\"view\">\r\n        <!-- Top Navbar-->\r\n        <div class=\"navbar\">\r\n            <div class=\"navbar-inner\">\r\n                <div class=\"center sliding\">Chart Options</div>\r\n                <div class=\"right\">\r\n                    <a href=\"#\" class=\"link\" data-donebutton=\"\">Done</a>\r\n                </div>\r\n            </div>\r\n        </div>\r\n        <!-- Pages container, because we use fixed-through navbar and toolbar, it has additional appropriate classes-->\r\n        <div class=\"pages navbar-through\">\r\n            <div data-page=\"MobileChartOptions\" class=\"page\">\r\n                <div class=\"page-content\">\r\n                    <form class=\"list-block\">\r\n                        <ul id=\"ItemList\">\r\n                            <li data-widgetdataproperty=\"chartType\">\r\n                                <a href=\"#\" class=\"item-link smart-select\" data-back-on-select=\"true\" data-chartchangetypebutton=\"\">\r\n                                    <select name=\"Type\">\r\n                                    </select>\r\n                                    <div class=\"item-content\">\r\n                                        <div class=\"item-inner\">\r\n                                            "));
            // The type title and its value cell go inside the item-inner div left open by the
            // literal above.
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl1 = this.__BuildControl__control2();
            __parser.AddParsedSubObject(__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n                                            "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl2 = this.__BuildControl__control3();
            __parser.AddParsedSubObject(__ctrl2);
            // Closes the chart-type row and opens the is3d row up to its item-inner div.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n                                        </div>\r\n                                    </div>\r\n                                </a>\r\n                            </li>\r\n                            <li data-widgetdataproperty=\"is3d\">\r\n                                <div class=\"item-content\">\r\n                                    <div class=\"item-inner\">\r\n                                        "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl3 = this.__BuildControl__control4();
            __parser.AddParsedSubObject(__ctrl3);
            // After the 3D title, adds a plain checkbox switch that is not a server control, so no
            // field refers to it; then closes the row and opens the color-type row.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n                                        <div class=\"item-input\">\r\n                                            <label class=\"label-switch\">\r\n                                                <input type=\"checkbox\">\r\n                                                <div class=\"checkbox\"></div>\r\n                                            </label>\r\n                                        </div>\r\n                                    </div>\r\n                                </div>\r\n                            </li>\r\n                            <li data-themetype=\"\">\r\n                                <div class=\"item-content\">\r\n                                    <div class=\"item-inner\">\r\n                                        "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl4 = this.__BuildControl__control5();
            __parser.AddParsedSubObject(__ctrl4);
            // Opens the inline select that the next two option controls fill.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n                                        <div class=\"item-input\">\r\n                                            <select>\r\n                                                "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl5 = this.__BuildControl__control6();
            __parser.AddParsedSubObject(__ctrl5);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n                                                "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl6 = this.__BuildControl__control7();
            __parser.AddParsedSubObject(__ctrl6);
            // Closes the color-type select and row, then opens the theme row as a link item.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n                                            </select>\r\n                                        </div>\r\n                                    </div>\r\n                                </div>\r\n                            </li>\r\n                            <li data-widgetdataproperty=\"themeName\">\r\n                                <a href=\"#\" class=\"item-link item-content\" data-themechooserbutton=\"\">\r\n                                    <div class=\"item-inner\">\r\n                                        "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl7 = this.__BuildControl__control8();
            __parser.AddParsedSubObject(__ctrl7);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n                                        "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl8 = this.__BuildControl__control9();
            __parser.AddParsedSubObject(__ctrl8);
            // Closes the theme row and opens the hidden colors row.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n                                    </div>\r\n                                </a>\r\n                            </li>\r\n                            <li data-widgetdataproperty=\"colors\" style=\"display:none\">\r\n                                <div class=\"item-content\">\r\n                                    <div class=\"item-inner\">\r\n                                        "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl9 = this.__BuildControl__control10();
            __parser.AddParsedSubObject(__ctrl9);
            // Closes the colors row and opens the legend-location row: a smart-select link whose
            // select receives the three legend options.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n                                        <div class=\"item-input\"></div>\r\n                                    </div>\r\n                                </div>\r\n                            </li>\r\n                            <li data-widgetdataproperty=\"legendLocation\">\r\n                                <a href=\"#\" class=\"item-link smart-select\" data-back-on-select=\"true\">\r\n                                    <select name=\"AggType\">\r\n                                        "));
            // The legend options are separated by newline-and-indent literals, which keep the
            // markup's layout in the output.
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl10 = this.__BuildControlChartWizardLegendNoLbl();
            __parser.AddParsedSubObject(__ctrl10);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n                                        "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl11 = this.__BuildControlChartWizardLegendRightLbl();
            __parser.AddParsedSubObject(__ctrl11);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n                                        "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl12 = this.__BuildControlChartWizardLegendBottomLbl();
            __parser.AddParsedSubObject(__ctrl12);
            // Closes the legend select and opens the item-content in which its title and value
            // cells sit.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n                                    </select>\r\n                                    <div class=\"item-content\">\r\n                                        <div class=\"item-inner\">\r\n                                            "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl13 = this.__BuildControl__control11();
            __parser.AddParsedSubObject(__ctrl13);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n                                            "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl14 = this.__BuildControl__control12();
            __parser.AddParsedSubObject(__ctrl14);
            // Closes the legend row and opens the sort row, which is again a smart-select link
            // holding a select.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n                                        </div>\r\n                                    </div>\r\n                                </a>\r\n                            </li>\r\n                            <li data-widgetdataproperty=\"dataSortType\">\r\n                                <a href=\"#\" class=\"item-link smart-select\" data-back-on-select=\"true\">\r\n                                    <select name=\"AggType\">\r\n                                        "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl15 = this.__BuildControlChartWizardSortByOptionNone();
            __parser.AddParsedSubObject(__ctrl15);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n                                        "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl16 = this.__BuildControlChartWizardSortByOptionDataLabels();
            __parser.AddParsedSubObject(__ctrl16);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n                                        "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl17 = this.__BuildControlChartWizardSortByOptionDataValues();
            __parser.AddParsedSubObject(__ctrl17);
            // Closes the sort select and opens the cells that hold its title and value.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n                                    </select>\r\n                                    <div class=\"item-content\">\r\n                                        <div class=\"item-inner\">\r\n                                            "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl18 = this.__BuildControl__control13();
            __parser.AddParsedSubObject(__ctrl18);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n                                            "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl19 = this.__BuildControl__control14();
            __parser.AddParsedSubObject(__ctrl19);
            // Closes the sort row and opens the invert-data row.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n                                        </div>\r\n                                    </div>\r\n                                </a>\r\n                            </li>\r\n                            <li data-widgetdataproperty=\"isTransposeData\">\r\n                                <div class=\"item-content\">\r\n                                    <div class=\"item-inner\">\r\n                                        "));
            global::System.Web.UI.HtmlControls.HtmlGenericControl __ctrl20 = this.__BuildControl__control15();
            __parser.AddParsedSubObject(__ctrl20);
            // After the invert-data title, adds a checkbox switch named GroupBy, then closes every
            // element still open: the list, form, page content, page, pages container, view and
            // popup.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n                                        <div class=\"item-input\">\r\n                                            <label class=\"label-switch\">\r\n                                                <input type=\"checkbox\" name=\"GroupBy\">\r\n                                                <div class=\"checkbox\"></div>\r\n                                            </label>\r\n                                        </div>\r\n                                    </div>\r\n                                </div>\r\n                            </li>\r\n                        </ul>\r\n                    </form>\r\n                </div>\r\n            </div>\r\n        </div>\r\n    </div>\r\n</div>\r\n"));
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize()
        {
            // The base initialization runs first and the tree is built afterwards, so the six
            // option fields are set only once this method returns, and base-class code that reads
            // them must run after it.
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
#pragma warning restore 1591
