/*
 * Builds part of the control tree for an ASP.NET design view: a two-pane splitter, a filters menu
 * with a title and buttons, a standard-filters tab, and the pieces of a top-N filter section. Each
 * builder method creates one control and sets its ID, CSS class and data-languageid attributes.
 * Some builders also store the control in a member, such as ExpressViewDesignSplitter or
 * EVSearchableFieldDD. Children are attached through IParserAccessor.AddParsedSubObject in a fixed
 * order, with whitespace LiteralControls between them, so the rendered markup nests and lays out
 * as the call order dictates. The operator dropdown in the filters tab is built from the
 * FilterOperatorOptions table rather than from one builder per option.
 */
using System.Web.UI;
using System.Web.UI.HtmlControls;
using WebReports.UI.Controls;

namespace ASP
{
    public partial class expressviewdesignctrl_ascx : ExpressViewDesignCtrl
    {
        /// <summary>
        /// Each row pairs an operator code in column 0, which is emitted as the option value, with
        /// a language id in column 1, which is emitted as data-languageid. Row order is the order
        /// the options appear in the select, so reordering rows reorders the dropdown; the 16 rows
        /// yield 16 options.
        /// </summary>
        private static readonly string[,] FilterOperatorOptions =
        {
            { "et", "ReportFiltersEqualTo" },
            { "net", "ReportFiltersNotEqualTo" },
            { "sw", "ReportFiltersStartsWith" },
            { "lt", "ReportFiltersLessThan" },
            { "lte", "ReportFiltersLessThanOrEqualTo" },
            { "gt", "ReportFiltersGreaterThan" },
            { "gte", "ReportFiltersGreaterThanOrEqualTo" },
            { "nsw", "ReportFiltersNotStartsWith" },
            { "ew", "ReportFiltersEndsWith" },
            { "new", "ReportFiltersNotEndsWith" },
            { "ct", "ReportFiltersContains" },
            { "nct", "ReportFiltersNotContains" },
            { "bt", "ReportFiltersIsBetween" },
            { "nbt", "ReportFiltersIsNotBetween" },
            { "oo", "ReportFiltersOneOf" },
            { "noo", "ReportFiltersNotOneOf" }
        };

        /// <summary>
        /// Creates the second splitter pane and adds the top bar and then the design pane
        /// container, each preceded by a whitespace literal. The pane renders its children in the
        /// order they are added here.
        /// </summary>
        private SplitterPane BuildSplitterContentPane()
        {
            SplitterPane pane = new SplitterPane("SplitterPaneContent");
            pane.CssClass = "wrExpressViewSplitterSecondPane";
            // The cast is needed because Control implements IParserAccessor.AddParsedSubObject
            // explicitly, so the method cannot be called through the SplitterPane reference.
            IParserAccessor parser = pane;
            parser.AddParsedSubObject(new LiteralControl("\r\n\t\t"));
            parser.AddParsedSubObject(__BuildControlExpressViewTopBar());
            parser.AddParsedSubObject(new LiteralControl("\r\n\t\t"));
            parser.AddParsedSubObject(__BuildControlDesignPaneContainer());
            parser.AddParsedSubObject(new LiteralControl("\r\n\t"));
            return pane;
        }

        /// <summary>
        /// The splitter is stored in ExpressViewDesignSplitter before it is initialized, so the
        /// member holds the instance while its panes are still being built.
        /// </summary>
        private splitterctrl_ascx __BuildControlExpressViewDesignSplitter()
        {
            splitterctrl_ascx splitter = new splitterctrl_ascx();
            ExpressViewDesignSplitter = splitter;
            // Every user control in this file is initialized with the page right after
            // construction and before its ID or any other property is set; keep that order when
            // adding similar builders.
            splitter.InitializeAsUserControl(Page);
            splitter.ID = "ExpressViewDesignSplitter";
            splitter.KeepFirstPaneWidth = true;
            splitter.SplitterPaneContent = __BuildControl__control2();
            // Each assignment of SplitterPaneContent adds a pane: the one built on the line above
            // is the first pane, the top bar and design container pane below is the second.
            splitter.SplitterPaneContent = BuildSplitterContentPane();
            return splitter;
        }

        /// <summary>
        /// Renders an h1 whose inner text is the literal "Filters", with a class and a
        /// data-languageid attribute written alongside it.
        /// </summary>
        private HtmlGenericControl __BuildControl__control14()
        {
            HtmlGenericControl title = new HtmlGenericControl("h1");
            ((IAttributeAccessor)title).SetAttribute("class", "wrExpressViewToolbarMenuTitle");
            ((IAttributeAccessor)title).SetAttribute("data-languageid", "ExpressViewFiltersMenuTitle");
            ((IParserAccessor)title).AddParsedSubObject(new LiteralControl("Filters"));
            return title;
        }

        /// <summary>
        /// type="button" is set because an HTML button defaults to submit and would otherwise post
        /// the enclosing form. The inline style renders the button both hidden and fully
        /// transparent.
        /// </summary>
        private HtmlButton __BuildControl__control15()
        {
            HtmlButton button = new HtmlButton();
            ((IAttributeAccessor)button).SetAttribute("type", "button");
            ((IAttributeAccessor)button).SetAttribute("class", "wrImageOnlyButton wrExpressViewFiltersApplyButton");
            ((IAttributeAccessor)button).SetAttribute("data-languageid", "ExpressViewFiltersMenuApplyChanges");
            ((IAttributeAccessor)button).SetAttribute("style", "display:none;opacity:0;");
            ((IParserAccessor)button).AddParsedSubObject(new LiteralControl("Apply Changes"));
            return button;
        }

        /// <summary>
        /// As with the apply button, type="button" stops a click from submitting the form.
        /// </summary>
        private HtmlButton __BuildControl__control16()
        {
            HtmlButton button = new HtmlButton();
            ((IAttributeAccessor)button).SetAttribute("type", "button");
            ((IAttributeAccessor)button).SetAttribute("class", "wrImageOnlyButton wrExpressViewFiltersMenuExpandAllButton");
            ((IAttributeAccessor)button).SetAttribute("data-languageid", "ExpressViewFiltersMenuExpandAll");
            ((IParserAccessor)button).AddParsedSubObject(new LiteralControl("expand all"));
            return button;
        }

        /// <summary>
        /// Unlike BuildTopNOption, this adds no inner text, so each operator option renders with
        /// only its value and data-languageid attributes.
        /// </summary>
        private static HtmlGenericControl BuildFilterOperatorOption(string value, string languageId)
        {
            HtmlGenericControl option = new HtmlGenericControl("option");
            ((IAttributeAccessor)option).SetAttribute("value", value);
            ((IAttributeAccessor)option).SetAttribute("data-languageid", languageId);
            return option;
        }

        /// <summary>
        /// Stores the filter edit control in ReportFiltersEditCtrl so it can be reached after the
        /// tab is built.
        /// </summary>
        private reportfilterseditctrl_ascx __BuildControlReportFiltersEditCtrl()
        {
            reportfilterseditctrl_ascx editCtrl = new reportfilterseditctrl_ascx();
            ReportFiltersEditCtrl = editCtrl;
            editCtrl.InitializeAsUserControl(Page);
            editCtrl.ID = "ReportFiltersEditCtrl";
            return editCtrl;
        }

        /// <summary>
        /// Builds the selected standard-filters tab: an empty list div, then a hidden filter-item
        /// template holding the operator select and the edit-control container. The opening and
        /// closing literals contain unbalanced tags, so the options and the edit control must be
        /// added between them, in this order, for the markup to nest correctly.
        /// </summary>
        private TabItem __BuildControl__control17()
        {
            TabItem tab = new TabItem("TabItem");
            tab.ID = "ExpressViewStandardFiltersTab";
            tab.Key = "expressViewStandardFilters";
            tab.Name = "StandardFilters";
            tab.Selected = true;
            ((IAttributeAccessor)tab).SetAttribute("data-tabtitle", "ExpressViewStandardFiltersTab");
            IParserAccessor parser = tab;
            // The empty data-filteritemtemplate attribute renders as a bare marker on the template
            // div, and display:none keeps the template invisible.
            parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t<div class=\"wrExpressViewFiltersMenuFiltersList\"></div>\r\n\t\t\t\t<div data-filteritemtemplate=\"\" class=\"wrExpressViewFilterItem\" style=\"display:none;\">\r\n\t\t\t\t\t<select class=\"wrExpressViewRightPaneSelect wrExpressViewFilterItemOperatorSelect\">\r\n\t\t\t\t\t\t"));
            // GetLength(0) returns the row count of the two-dimensional table, 16 here;
            // GetLength(1) would return the column count of 2.
            int optionCount = FilterOperatorOptions.GetLength(0);
            for (int i = 0; i < optionCount; i++)
            {
                // A whitespace literal goes only between options and not before the first one, so
                // 16 options get 15 separators.
                if (i > 0)
                {
                    parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t\t"));
                }
                // For example, when i is 0 this emits an option with value "et" and
                // data-languageid "ReportFiltersEqualTo".
                parser.AddParsedSubObject(BuildFilterOperatorOption(FilterOperatorOptions[i, 0], FilterOperatorOptions[i, 1]));
            }
            // Closes the select and opens the container div that the edit control is placed into
            // next.
            parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t</select>\r\n\t\t\t\t\t<div class=\"wrExpressViewFiltersMenuEditCtrlContainer\">\r\n\t\t\t\t\t\t"));
            parser.AddParsedSubObject(__BuildControlReportFiltersEditCtrl());
            // Closes the container div and then the template item div, balancing the tags opened
            // in the first literal.
            parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t</div>\r\n\t\t\t\t</div>\r\n\t\t\t"));
            return tab;
        }

        /// <summary>
        /// Stores the checkbox in ExpressViewUseTopNCheckbox. Its label comes from LabelLanguageId,
        /// and the class is set as a raw attribute through IAttributeAccessor.
        /// </summary>
        private customcheckboxctrl_ascx __BuildControlExpressViewUseTopNCheckbox()
        {
            customcheckboxctrl_ascx checkbox = new customcheckboxctrl_ascx();
            ExpressViewUseTopNCheckbox = checkbox;
            checkbox.InitializeAsUserControl(Page);
            checkbox.ID = "ExpressViewUseTopNCheckbox";
            checkbox.LabelLanguageId = "ExpressViewTopNFilterDescription";
            ((IAttributeAccessor)checkbox).SetAttribute("class", "wrExpressViewTopNFilterDescription");
            return checkbox;
        }

        /// <summary>
        /// The "Display" label carries a data-languageid, whereas the "Of" and "For Each" labels
        /// below do not.
        /// </summary>
        private HtmlGenericControl __BuildControlExpressViewTopNFilterDisplayLabel()
        {
            HtmlGenericControl label = new HtmlGenericControl("label");
            ExpressViewTopNFilterDisplayLabel = label;
            label.ID = "ExpressViewTopNFilterDisplayLabel";
            ((IAttributeAccessor)label).SetAttribute("class", "wrExpressViewTopNLabel wrExpressViewTopNFilterDisplayLabel");
            ((IAttributeAccessor)label).SetAttribute("data-languageid", "ExpressViewTopNDisplayLabel");
            ((IParserAccessor)label).AddParsedSubObject(new LiteralControl("Display"));
            return label;
        }

        /// <summary>
        /// Builds a top-N option with a language id, a submitted value and visible inner text. The
        /// value and the text are passed separately because they can differ.
        /// </summary>
        private static HtmlGenericControl BuildTopNOption(string languageId, string value, string text)
        {
            HtmlGenericControl option = new HtmlGenericControl("option");
            ((IAttributeAccessor)option).SetAttribute("data-languageid", languageId);
            ((IAttributeAccessor)option).SetAttribute("value", value);
            ((IParserAccessor)option).AddParsedSubObject(new LiteralControl(text));
            return option;
        }

        /// <summary>
        /// The Top and Bottom options both come from this helper and differ only in their
        /// arguments.
        /// </summary>
        private HtmlGenericControl __BuildControl__control35()
        {
            return BuildTopNOption("ExpressViewTopNDisplayTop", "Top", "Top");
        }

        private HtmlGenericControl __BuildControl__control36()
        {
            return BuildTopNOption("ExpressViewTopNDisplayBottom", "Bottom", "Bottom");
        }

        /// <summary>
        /// The aggregation options from Values through Distinct Count each pass the same string as
        /// value and text, except the last one.
        /// </summary>
        private HtmlGenericControl __BuildControl__control37()
        {
            return BuildTopNOption("ExpressViewTopNAggValues", "Values", "Values");
        }

        private HtmlGenericControl __BuildControl__control38()
        {
            return BuildTopNOption("ExpressViewTopNAggSum", "Sum", "Sum");
        }

        private HtmlGenericControl __BuildControl__control39()
        {
            return BuildTopNOption("ExpressViewTopNAggAvg", "Avg", "Avg");
        }

        private HtmlGenericControl __BuildControl__control40()
        {
            return BuildTopNOption("ExpressViewTopNAggMin", "Min", "Min");
        }

        private HtmlGenericControl __BuildControl__control41()
        {
            return BuildTopNOption("ExpressViewTopNAggMax", "Max", "Max");
        }

        private HtmlGenericControl __BuildControl__control42()
        {
            return BuildTopNOption("ExpressViewTopNAggCount", "Count", "Count");
        }

        private HtmlGenericControl __BuildControl__control43()
        {
            // The value "DistinctCount" has no space, while the displayed text "Distinct Count"
            // does.
            return BuildTopNOption("ExpressViewTopNAggDistinctCount", "DistinctCount", "Distinct Count");
        }

        private HtmlGenericControl __BuildControlExpressViewTopNFilterFieldLabel()
        {
            HtmlGenericControl label = new HtmlGenericControl("label");
            ExpressViewTopNFilterFieldLabel = label;
            label.ID = "ExpressViewTopNFilterFieldLabel";
            ((IAttributeAccessor)label).SetAttribute("class", "wrExpressViewTopNLabel wrExpressViewTopNFilterFieldLabel");
            ((IParserAccessor)label).AddParsedSubObject(new LiteralControl("Of"));
            return label;
        }

        /// <summary>
        /// Stores the field dropdown in EVSearchableFieldDD and gives it the
        /// wrExpressViewFilterFieldDD CSS class.
        /// </summary>
        private searchabledropdownctrl_ascx __BuildControlEVSearchableFieldDD()
        {
            searchabledropdownctrl_ascx dropDown = new searchabledropdownctrl_ascx();
            EVSearchableFieldDD = dropDown;
            dropDown.InitializeAsUserControl(Page);
            dropDown.ID = "EVSearchableFieldDD";
            dropDown.CssClass = "wrExpressViewFilterFieldDD";
            return dropDown;
        }

        /// <summary>
        /// This error paragraph starts hidden; the empty data-topnfilterfielderror attribute
        /// renders as a bare marker that tells it apart from the group error below, which shares
        /// its class.
        /// </summary>
        private HtmlGenericControl __BuildControl__control44()
        {
            HtmlGenericControl error = new HtmlGenericControl("p");
            ((IAttributeAccessor)error).SetAttribute("class", "wrExpressViewReportInfoErrorText");
            ((IAttributeAccessor)error).SetAttribute("data-topnfilterfielderror", "");
            ((IAttributeAccessor)error).SetAttribute("style", "display:none;");
            ((IAttributeAccessor)error).SetAttribute("data-languageid", "ExpressViewTopNNoFilterField");
            ((IParserAccessor)error).AddParsedSubObject(new LiteralControl("Please select a field to be filtered"));
            return error;
        }

        /// <summary>
        /// Shares its class with the field error above and is told apart by its own empty
        /// data-topnforeacherror marker attribute.
        /// </summary>
        private HtmlGenericControl __BuildControl__control45()
        {
            HtmlGenericControl error = new HtmlGenericControl("p");
            ((IAttributeAccessor)error).SetAttribute("class", "wrExpressViewReportInfoErrorText");
            ((IAttributeAccessor)error).SetAttribute("data-topnforeacherror", "");
            ((IAttributeAccessor)error).SetAttribute("data-languageid", "ExpressViewTopNGroupError");
            ((IAttributeAccessor)error).SetAttribute("style", "display:none;");
            ((IParserAccessor)error).AddParsedSubObject(new LiteralControl("Please select a valid group or remove the empty entry"));
            return error;
        }

        private HtmlGenericControl __BuildControlExpressViewTopNForEachLabel()
        {
            HtmlGenericControl label = new HtmlGenericControl("label");
            ExpressViewTopNForEachLabel = label;
            label.ID = "ExpressViewTopNForEachLabel";
            ((IAttributeAccessor)label).SetAttribute("class", "wrExpressViewTopNLabel wrExpressViewTopNForEachLabel");
            ((IParserAccessor)label).AddParsedSubObject(new LiteralControl("For Each"));
            return label;
        }

        /// <summary>
        /// A second searchable dropdown, stored in ExpressViewTopNGroupDD and styled with
        /// wrExpressViewGroupDD instead of the field dropdown's class.
        /// </summary>
        private searchabledropdownctrl_ascx __BuildControlExpressViewTopNGroupDD()
        {
            searchabledropdownctrl_ascx dropDown = new searchabledropdownctrl_ascx();
            ExpressViewTopNGroupDD = dropDown;
            dropDown.InitializeAsUserControl(Page);
            dropDown.ID = "ExpressViewTopNGroupDD";
            dropDown.CssClass = "wrExpressViewGroupDD";
            return dropDown;
        }

        /// <summary>
        /// The error icon starts hidden through an inline style, uses an empty alt text and carries
        /// a data-languageid like the text elements.
        /// </summary>
        private HtmlImage __BuildControl__control46()
        {
            HtmlImage icon = new HtmlImage();
            icon.Src = "Images/exclamation.png";
            icon.Alt = "";
            ((IAttributeAccessor)icon).SetAttribute("class", "wrExpressViewTopNConfigErrorIcon");
            ((IAttributeAccessor)icon).SetAttribute("data-languageid", "ReportFiltersTopNConfigError");
            ((IAttributeAccessor)icon).SetAttribute("style", "display:none");
            return icon;
        }
    }
}
