/*
 * Builds the server-side control tree for a dashboard execution view on top of the inherited
 * DashboardExecuteCtrl behaviour. FrameworkInitialize calls __BuildControlTree, which adds a
 * filter-parameter popup menu and then MainDiv. MainDiv holds, in render order, a top menu, an
 * empty execute area, hidden per-item toolbars for widgets, reports and visualizations, a hidden
 * report find/paging bar, hidden filter and parameter value editors, and a visualization editor.
 * Each __BuildControl* method creates one element, stores it in an inherited field, sets its ID
 * and attributes, and has its children built through nested builder calls. Parents add children
 * through IParserAccessor.AddParsedSubObject, so call order decides markup order.
 */
using System.Web;
using System.Web.Security;
using System.Web.Profile;
using System.Web.UI.WebControls;
using System.Data.SqlClient;

using WebReports.Common;
using WebReports.Custom;
using WebReports.DatabaseExpert;
using WebReports.DBAccess;
using WebReports.DesignerOptions;
using WebReports.FileSystem;
using WebReports.IO;
using WebReports.Options;
using WebReports.Parameters;
using WebReports.Reports;
using WebReports.Session;
using WebReports.Visualizations;
using WebReports.UI;
using WebReports.UI.Controls;
using WebReports.Variables;

    namespace ASP {
        
        
        /// <summary>
        /// dashboardexecutectrl_ascx class.
        /// </summary>
        /// <remarks>
        /// Auto-generated class.
        /// </remarks>
        public class dashboardexecutectrl_ascx : global::WebReports.UI.Controls.DashboardExecuteCtrl {
            
            /// <summary>
            /// Static, so one value is shared by every instance in the AppDomain. Only the
            /// constructor touches it: the first instance flips it to true and later instances skip
            /// the assignment.
            /// </summary>
            private static bool @__initialized;
            
            /// <summary>
            /// Binds the instance to its .ascx virtual path and sets the one-time static flag. The
            /// control tree itself is built later, in FrameworkInitialize, not here.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCode()]
            public dashboardexecutectrl_ascx() {
                // App-relative path of the markup file this class renders. ASP.NET resolves
                // relative URLs inside the control against this path, such as the "Images/..."
                // sources set below.
                this.AppRelativeVirtualPath = "~/DashboardExecuteCtrl.ascx";
                // Checked on every construction, but the flag can only go from false to true.
                // After the first instance, this branch does nothing.
                if ((global::ASP.dashboardexecutectrl_ascx.@__initialized == false)) {
                    global::ASP.dashboardexecutectrl_ascx.@__initialized = true;
                }
            }
            
            /// <summary>
            /// Typed view of the request's profile. The direct cast throws InvalidCastException if
            /// Context.Profile holds a different profile type, so code using this property depends
            /// on the default profile type being configured.
            /// </summary>
            protected System.Web.Profile.DefaultProfile Profile {
                get {
                    return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
                }
            }
            
            /// <summary>
            /// Typed view of the running HttpApplication as global_asax. Like Profile, this is a
            /// hard cast that throws if the application instance is of another type.
            /// </summary>
            protected global_asax ApplicationInstance {
                get {
                    return ((global_asax)(this.Context.ApplicationInstance));
                }
            }
            
            /// <summary>
            /// Build the control tree.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCode()]
            private void __BuildControlTree(dashboardexecutectrl_ascx __ctrl) {
                // View state is off for this control and, through inheritance, for its children
                // unless they turn it back on. Any server-side value set on these elements is not
                // carried across postbacks and must be set again on each request.
                __ctrl.EnableViewState = false;
                // Built first so the popup menu comes before MainDiv in the markup. The builder
                // also stores it in the inherited field wrDashboardFilterParameterPopupMenu before
                // it returns.
                global::ASP.popupmenuctrl_ascx wrDashboardFilterParameterPopupMenu = this.__BuildControlwrDashboardFilterParameterPopupMenu();
                // Children are added through IParserAccessor rather than Controls.Add. On a
                // standard Control this forwards to AddParsedSubObject, which appends to the
                // Controls collection in call order.
                System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
                __parser.AddParsedSubObject(wrDashboardFilterParameterPopupMenu);
                // Whitespace between the popup menu and MainDiv, kept as a literal so the output
                // keeps the markup's line breaks.
                __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n"));
                // MainDiv and its whole subtree are built in one call. By the time this line
                // returns, every inherited field below MainDiv has been assigned.
                System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1 = this.__BuildControlMainDiv();
                __parser.AddParsedSubObject(@__ctrl1);
            }
            
            /// <summary>
            /// Creates the popup menu user control used for filter parameters. It is assigned to
            /// the inherited field before initialization, so base-class code can reach it through
            /// that field.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCode()]
            private global::ASP.popupmenuctrl_ascx __BuildControlwrDashboardFilterParameterPopupMenu() {
                global::ASP.popupmenuctrl_ascx @__ctrl;
                @__ctrl = new global::ASP.popupmenuctrl_ascx();
                // Assignment to a field declared on the base class. This class declares no such
                // field itself, so the base type must expose it for this line to compile.
                this.wrDashboardFilterParameterPopupMenu = @__ctrl;
                ((System.Web.UI.UserControl)(@__ctrl)).InitializeAsUserControl(this.Page);
                // Server ID only. Because a UserControl is a naming container, the client-side id
                // is prefixed with this control's own ID path.
                @__ctrl.ID = "wrDashboardFilterParameterPopupMenu";
                // Selects the FilterParameter variant of the popup menu. Other menu types are not
                // used anywhere in this class.
                @__ctrl.MenuType = WebReports.UI.Controls.PopupMenuType.FilterParameter;
                return @__ctrl;
            }
            
            /// <summary>
            /// Refresh image for the dashboard-level toolbar. It shares the class list and image
            /// with three other refresh buttons, so data-key "refresh" together with the element's
            /// position tells them apart.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCode()]
            private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlDashboardExecuteMenuRefreshBtn() {
                global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
                @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
                // Stored in the inherited DashboardExecuteMenuRefreshBtn field so that code
                // elsewhere can work with this exact instance.
                this.DashboardExecuteMenuRefreshBtn = @__ctrl;
                @__ctrl.ID = "DashboardExecuteMenuRefreshBtn";
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrTbImg wrDashboardExecuteMenuTbImg");
                // A relative image path, resolved against the control's app-relative path, so with
                // "~/DashboardExecuteCtrl.ascx" it points at "~/Images/Refresh.png".
                @__ctrl.Src = "Images/Refresh.png";
                // An empty Alt marks the image as decorative to assistive technology. The button's
                // meaning is carried only by data-key.
                @__ctrl.Alt = "";
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tbtype", "");
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-key", "refresh");
                return @__ctrl;
            }
            
            /// <summary>
            /// Filter-edit image for the dashboard toolbar. The inline display:none set after it
            /// means it renders hidden and only appears if something later changes its style.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCode()]
            private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlDashboardExecuteMenuFilterEditBtn() {
                global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
                @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
                this.DashboardExecuteMenuFilterEditBtn = @__ctrl;
                // Unlike the report-item filter button further down, this one is hidden by its own
                // style attribute and not by its container.
                @__ctrl.ID = "DashboardExecuteMenuFilterEditBtn";
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrTbImg wrDashboardExecuteMenuTbImg");
                @__ctrl.Src = "Images/EditFilter.png";
                @__ctrl.Alt = "";
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("style", "display:none;");
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tbtype", "");
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-key", "filter");
                return @__ctrl;
            }
            
            /// <summary>
            /// Parameter-edit image for the dashboard toolbar. It starts hidden in the same way as
            /// the filter-edit button, and its data-key "parameter" separates it from that button.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCode()]
            private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlDashboardExecuteMenuParameterEditBtn() {
                global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
                @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
                // Assigned to the inherited DashboardExecuteMenuParameterEditBtn field before its
                // attributes are set, so the field always refers to this configured instance.
                this.DashboardExecuteMenuParameterEditBtn = @__ctrl;
                @__ctrl.ID = "DashboardExecuteMenuParameterEditBtn";
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrTbImg wrDashboardExecuteMenuTbImg");
                @__ctrl.Src = "Images/EditParameter.png";
                @__ctrl.Alt = "";
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("style", "display:none;");
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tbtype", "");
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-key", "parameter");
                return @__ctrl;
            }
            
            /// <summary>
            /// Dashboard toolbar div. It wraps the refresh button and a group holding the filter
            /// and parameter edit buttons inside literal section markup.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCode()]
            private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDashboardToolBar() {
                global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
                @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
                this.DashboardToolBar = @__ctrl;
                @__ctrl.ID = "DashboardToolBar";
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrTbContainer wrDashboardExecuteTbContainer");
                System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
                // Opens a plain HTML section div as literal text. That div has no server object,
                // and it stays open until the closing literal at the end of this method.
                __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t<div class=\"wrTbSection wrDashboardExecuteTbSection\">\r\n\t\t\t\t"));
                global::System.Web.UI.HtmlControls.HtmlImage @__ctrl1;
                @__ctrl1 = this.__BuildControlDashboardExecuteMenuRefreshBtn();
                __parser.AddParsedSubObject(@__ctrl1);
                // Literal opening of the button group div whose data-group and data-toggle
                // attributes mark it in the markup. It encloses only the filter and parameter
                // buttons, not refresh.
                __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t<div class=\"wrDashboardExecuteMenuTbGroup\" data-group=\"1\" data-toggle=\"1\">\r\n\t\t\t\t\t"));
                global::System.Web.UI.HtmlControls.HtmlImage @__ctrl2;
                @__ctrl2 = this.__BuildControlDashboardExecuteMenuFilterEditBtn();
                __parser.AddParsedSubObject(@__ctrl2);
                __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t"));
                global::System.Web.UI.HtmlControls.HtmlImage @__ctrl3;
                @__ctrl3 = this.__BuildControlDashboardExecuteMenuParameterEditBtn();
                __parser.AddParsedSubObject(@__ctrl3);
                // Closes both the group div and the section div opened by earlier literals. The
                // literals must stay balanced with them or the rendered HTML nesting breaks.
                __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t</div>\r\n\t\t\t</div>\r\n\t\t"));
                return @__ctrl;
            }
            
            /// <summary>
            /// Empty div with no children at build time, so anything it later shows must be added
            /// or filled at run time.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCode()]
            private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDashboardExecuteMenuExpandContainer() {
                global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
                @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
                this.DashboardExecuteMenuExpandContainer = @__ctrl;
                @__ctrl.ID = "DashboardExecuteMenuExpandContainer";
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrDashboardExecuteMenuExpandContainer");
                return @__ctrl;
            }
            
            /// <summary>
            /// Top menu container. It holds the toolbar and then the expand container, and that
            /// order puts the toolbar first in the rendered markup.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCode()]
            private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExecuteMenuContainer() {
                global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
                @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
                this.ExecuteMenuContainer = @__ctrl;
                @__ctrl.ID = "ExecuteMenuContainer";
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrDashboardExecuteMenuContainer");
                System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
                __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
                global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
                // The toolbar subtree is fully built, with its three buttons, before it is added
                // here.
                @__ctrl1 = this.__BuildControlDashboardToolBar();
                __parser.AddParsedSubObject(@__ctrl1);
                __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
                global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2;
                @__ctrl2 = this.__BuildControlDashboardExecuteMenuExpandContainer();
                __parser.AddParsedSubObject(@__ctrl2);
                __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
                return @__ctrl;
            }
            
            /// <summary>
            /// Empty div with no children at build time. Content shown in it must come from other
            /// code at run time.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCode()]
            private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlExecuteArea() {
                global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
                @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
                this.ExecuteArea = @__ctrl;
                @__ctrl.ID = "ExecuteArea";
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrDashboardExecuteArea");
                return @__ctrl;
            }
            
            /// <summary>
            /// Refresh image for a widget item. Its attributes match the dashboard refresh button,
            /// so only its ID and position in the top-left corner menu distinguish it.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCode()]
            private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlDashboardWidgetItemMenuRefreshBtn() {
                global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
                @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
                this.DashboardWidgetItemMenuRefreshBtn = @__ctrl;
                @__ctrl.ID = "DashboardWidgetItemMenuRefreshBtn";
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrTbImg wrDashboardExecuteMenuTbImg");
                @__ctrl.Src = "Images/Refresh.png";
                @__ctrl.Alt = "";
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tbtype", "");
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-key", "refresh");
                return @__ctrl;
            }
            
            /// <summary>
            /// Corner menu for widget items. It renders hidden through inline style and contains
            /// only the widget refresh button.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCode()]
            private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlWidgetItemTopLeftCornerMenu() {
                global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
                @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
                this.WidgetItemTopLeftCornerMenu = @__ctrl;
                @__ctrl.ID = "WidgetItemTopLeftCornerMenu";
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("style", "display:none");
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrDashboardExecuteTopLeftCornerMenu");
                System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
                // Whitespace literals around the single image inside the corner menu div.
                __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
                global::System.Web.UI.HtmlControls.HtmlImage @__ctrl1;
                @__ctrl1 = this.__BuildControlDashboardWidgetItemMenuRefreshBtn();
                __parser.AddParsedSubObject(@__ctrl1);
                __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
                return @__ctrl;
            }
            
            /// <summary>
            /// Refresh image for a report item. It sits inside the hidden report right toolbar, so
            /// it is not visible until that toolbar is shown.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCode()]
            private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlDashboardReportItemMenuRefreshBtn() {
                global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
                @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
                this.DashboardReportItemMenuRefreshBtn = @__ctrl;
                @__ctrl.ID = "DashboardReportItemMenuRefreshBtn";
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrTbImg wrDashboardExecuteMenuTbImg");
                @__ctrl.Src = "Images/Refresh.png";
                @__ctrl.Alt = "";
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tbtype", "");
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-key", "refresh");
                return @__ctrl;
            }
            
            /// <summary>
            /// Report-item filter button. It carries no display:none of its own, unlike the
            /// dashboard filter button, so its visibility follows its hidden parent toolbar.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCode()]
            private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlDashboardReportItemFilterEditBtn() {
                global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
                @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
                this.DashboardReportItemFilterEditBtn = @__ctrl;
                @__ctrl.ID = "DashboardReportItemFilterEditBtn";
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrTbImg wrDashboardExecuteMenuTbImg");
                @__ctrl.Src = "Images/EditFilter.png";
                @__ctrl.Alt = "";
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tbtype", "");
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-key", "filter");
                return @__ctrl;
            }
            
            /// <summary>
            /// Report-item parameter button. Like the report filter button, it depends on its
            /// parent toolbar's visibility and not on its own style.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCode()]
            private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlDashboardReportItemParameterEditBtn() {
                global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
                @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
                this.DashboardReportItemParameterEditBtn = @__ctrl;
                @__ctrl.ID = "DashboardReportItemParameterEditBtn";
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrTbImg wrDashboardExecuteMenuTbImg");
                @__ctrl.Src = "Images/EditParameter.png";
                @__ctrl.Alt = "";
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tbtype", "");
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-key", "parameter");
                return @__ctrl;
            }
            
            /// <summary>
            /// Export type selector for report items. It is initialized as a user control tied to
            /// this page and stored in the inherited ExportSelectCtrl field.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCode()]
            private global::ASP.exportselectctrl_ascx __BuildControlExportSelectCtrl() {
                global::ASP.exportselectctrl_ascx @__ctrl;
                @__ctrl = new global::ASP.exportselectctrl_ascx();
                this.ExportSelectCtrl = @__ctrl;
                ((System.Web.UI.UserControl)(@__ctrl)).InitializeAsUserControl(this.Page);
                @__ctrl.ID = "ExportSelectCtrl";
                // Holds the same menu ID string that the visualization export selector sets, so
                // both selectors name one popup menu.
                @__ctrl.PopupMenuId = "wrDashboardExecuteExportTypeMenu";
                // Small rendering, the toolbar image class list shared with the other buttons, and
                // BoxParent on. These four settings are repeated exactly on the visualization
                // selector.
                @__ctrl.IsSmall = true;
                @__ctrl.CssClass = "wrTbImg wrDashboardExecuteMenuTbImg";
                @__ctrl.BoxParent = true;
                // HTML is excluded from the selector's export choices here, as it is on the
                // visualization selector.
                @__ctrl.IncludeHtml = false;
                return @__ctrl;
            }
            
            /// <summary>
            /// Right toolbar for report items, hidden by inline style. Its children are a refresh
            /// button, a filter/parameter group and the export selector, each wrapped in a literal
            /// div.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCode()]
            private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlReportItemRightToolbar() {
                global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
                @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
                this.ReportItemRightToolbar = @__ctrl;
                @__ctrl.ID = "ReportItemRightToolbar";
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("style", "display:none");
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrDashboardExecuteRightToolbar");
                System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
                // Literal wrapper div for the refresh image. The wrapper class names are plain
                // HTML with no server objects behind them.
                __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n        <div class=\"wrDashboardItemRightToolbarRefreshButton\">\r\n            "));
                global::System.Web.UI.HtmlControls.HtmlImage @__ctrl1;
                @__ctrl1 = this.__BuildControlDashboardReportItemMenuRefreshBtn();
                __parser.AddParsedSubObject(@__ctrl1);
                // Closes the refresh wrapper and opens the button group plus the filter button
                // wrapper. This group repeats the data-group and data-toggle values of the
                // dashboard toolbar group.
                __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n        </div>\r\n\t\t<div class=\"wrDashboardExecuteMenuTbGroup wrDashboardItemRightToolbarButtonGroup\" data-group=\"1\" data-toggle=\"1\">\r\n\t\t\t<div class=\"wrDashboardItemRightToolbarFilterEditButton\">\r\n                "));
                global::System.Web.UI.HtmlControls.HtmlImage @__ctrl2;
                @__ctrl2 = this.__BuildControlDashboardReportItemFilterEditBtn();
                __parser.AddParsedSubObject(@__ctrl2);
                // Closes the filter wrapper and opens the parameter wrapper. Each open and close
                // must be matched across these literals.
                __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n            </div>\r\n            <div class=\"wrDashboardItemRightToolbarParameterEditButton\">\r\n\t\t\t    "));
                global::System.Web.UI.HtmlControls.HtmlImage @__ctrl3;
                @__ctrl3 = this.__BuildControlDashboardReportItemParameterEditBtn();
                __parser.AddParsedSubObject(@__ctrl3);
                // Closes the group and opens a div with a literal id. That id is emitted exactly
                // as written, without the naming-container prefix applied to server control IDs.
                __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n            </div>\r\n\t\t</div>\r\n        <div id=\"DashboardReportItemExportSelectCtrl\" class=\"wrDashboardItemRightToolbarExportSelectCtrl\">\r\n            "));
                global::ASP.exportselectctrl_ascx @__ctrl4;
                @__ctrl4 = this.__BuildControlExportSelectCtrl();
                __parser.AddParsedSubObject(@__ctrl4);
                // Closes the export wrapper div opened in the literal before the selector.
                __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n        </div>\r\n\t"));
                return @__ctrl;
            }
            
            /// <summary>
            /// Refresh image for visualization items, set up like the other three refresh buttons
            /// but stored in its own inherited field.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCode()]
            private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlDashboardVisualizationItemMenuRefreshBtn() {
                global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
                @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
                this.DashboardVisualizationItemMenuRefreshBtn = @__ctrl;
                @__ctrl.ID = "DashboardVisualizationItemMenuRefreshBtn";
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrTbImg wrDashboardExecuteMenuTbImg");
                @__ctrl.Src = "Images/Refresh.png";
                @__ctrl.Alt = "";
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tbtype", "");
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-key", "refresh");
                return @__ctrl;
            }
            
            /// <summary>
            /// Second export selector, for visualization items. Every property except ID and target
            /// field matches the report selector.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCode()]
            private global::ASP.exportselectctrl_ascx __BuildControlVisualizationExportSelectCtrl() {
                global::ASP.exportselectctrl_ascx @__ctrl;
                @__ctrl = new global::ASP.exportselectctrl_ascx();
                this.VisualizationExportSelectCtrl = @__ctrl;
                ((System.Web.UI.UserControl)(@__ctrl)).InitializeAsUserControl(this.Page);
                @__ctrl.ID = "VisualizationExportSelectCtrl";
                @__ctrl.PopupMenuId = "wrDashboardExecuteExportTypeMenu";
                @__ctrl.IsSmall = true;
                @__ctrl.CssClass = "wrTbImg wrDashboardExecuteMenuTbImg";
                @__ctrl.BoxParent = true;
                @__ctrl.IncludeHtml = false;
                return @__ctrl;
            }
            
            /// <summary>
            /// Right toolbar for visualization items, hidden by inline style. It has a refresh
            /// button and an export selector but no filter or parameter buttons, unlike the report
            /// toolbar.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCode()]
            private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlVisualizationItemRightToolbar() {
                global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
                @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
                this.VisualizationItemRightToolbar = @__ctrl;
                @__ctrl.ID = "VisualizationItemRightToolbar";
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("style", "display:none");
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrDashboardExecuteRightToolbar");
                System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
                __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n        <div class=\"wrDashboardItemRightToolbarRefreshButton\">\r\n            "));
                global::System.Web.UI.HtmlControls.HtmlImage @__ctrl1;
                @__ctrl1 = this.__BuildControlDashboardVisualizationItemMenuRefreshBtn();
                __parser.AddParsedSubObject(@__ctrl1);
                // Closes the refresh wrapper and opens a div with the literal id
                // "VisualizationItemExportSelectCtrl". That id is emitted as written and, as a
                // plain string, is not checked against the server ID of the same text.
                __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n        </div>\r\n        <div id=\"VisualizationItemExportSelectCtrl\" class=\"wrDashboardItemRightToolbarExportSelectCtrl\">\r\n            "));
                global::ASP.exportselectctrl_ascx @__ctrl2;
                @__ctrl2 = this.__BuildControlVisualizationExportSelectCtrl();
                __parser.AddParsedSubObject(@__ctrl2);
                __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n        </div>\r\n\t"));
                return @__ctrl;
            }
            
            /// <summary>
            /// Span holding the static "Find" label. It is a server control so that base code can
            /// reach it through DashboardReportItemFindLbl.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCode()]
            private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDashboardReportItemFindLbl() {
                global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
                @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
                this.DashboardReportItemFindLbl = @__ctrl;
                @__ctrl.ID = "DashboardReportItemFindLbl";
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrDashboardExecuteMenuTbLabel wrDashboardExecuteMenuTbLabelFind");
                System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
                // The label text is a literal and is not localized here.
                __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Find"));
                return @__ctrl;
            }
            
            /// <summary>
            /// Search-up image. Its class lacks "wrTbImg", unlike the toolbar buttons above, so
            /// styles keyed on that class do not apply to it.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCode()]
            private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlDashboardReportItemSearchUpBtn() {
                global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
                @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
                this.DashboardReportItemSearchUpBtn = @__ctrl;
                @__ctrl.ID = "DashboardReportItemSearchUpBtn";
                @__ctrl.Src = "Images/SearchUp.png";
                @__ctrl.Alt = "";
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrDashboardExecuteMenuTbImg");
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tbtype", "");
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-key", "searchup");
                return @__ctrl;
            }
            
            /// <summary>
            /// Search-down image, the counterpart of search-up, told apart from it by data-key
            /// "searchdown".
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCode()]
            private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlDashboardReportItemSearchDownBtn() {
                global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
                @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
                this.DashboardReportItemSearchDownBtn = @__ctrl;
                @__ctrl.ID = "DashboardReportItemSearchDownBtn";
                @__ctrl.Src = "Images/SearchDown.png";
                @__ctrl.Alt = "";
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrDashboardExecuteMenuTbImg");
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tbtype", "");
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-key", "searchdown");
                return @__ctrl;
            }
            
            /// <summary>
            /// Find control: the label, a text input and the two search images, in that order.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCode()]
            private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlReportItemFindCtrl() {
                global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
                @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
                this.ReportItemFindCtrl = @__ctrl;
                @__ctrl.ID = "ReportItemFindCtrl";
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrDashboardExecuteFindCtrl");
                System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
                __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t    "));
                global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
                @__ctrl1 = this.__BuildControlDashboardReportItemFindLbl();
                __parser.AddParsedSubObject(@__ctrl1);
                // The search text input is literal HTML with no server object or ID, so server
                // code cannot read it as a control. It is identified only by data-key "find".
                __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t    <input type=\"text\" class=\"wrDashboardExecuteMenuTbInput wrDashboardExecuteMenuTbInputFind\" data-key=\"find\" />\r\n\t\t    "));
                global::System.Web.UI.HtmlControls.HtmlImage @__ctrl2;
                @__ctrl2 = this.__BuildControlDashboardReportItemSearchUpBtn();
                __parser.AddParsedSubObject(@__ctrl2);
                __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t    "));
                global::System.Web.UI.HtmlControls.HtmlImage @__ctrl3;
                @__ctrl3 = this.__BuildControlDashboardReportItemSearchDownBtn();
                __parser.AddParsedSubObject(@__ctrl3);
                __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t    "));
                return @__ctrl;
            }
            
            /// <summary>
            /// First-page image with data-key "home". The four paging images share one class list
            /// and differ only in ID, image and data-key.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCode()]
            private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlDashboardReportItemPageHomeBtn() {
                global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
                @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
                this.DashboardReportItemPageHomeBtn = @__ctrl;
                @__ctrl.ID = "DashboardReportItemPageHomeBtn";
                @__ctrl.Src = "Images/PageHome.png";
                @__ctrl.Alt = "";
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrDashboardExecuteMenuTbImg");
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tbtype", "");
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-key", "home");
                return @__ctrl;
            }
            
            /// <summary>
            /// Previous-page image, data-key "pgup".
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCode()]
            private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlDashboardReportItemPageUpBtn() {
                global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
                @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
                this.DashboardReportItemPageUpBtn = @__ctrl;
                @__ctrl.ID = "DashboardReportItemPageUpBtn";
                @__ctrl.Src = "Images/PageUp.png";
                @__ctrl.Alt = "";
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrDashboardExecuteMenuTbImg");
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tbtype", "");
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-key", "pgup");
                return @__ctrl;
            }
            
            /// <summary>
            /// Next-page image, data-key "pgdn".
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCode()]
            private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlDashboardReportItemPageDownBtn() {
                global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
                @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
                this.DashboardReportItemPageDownBtn = @__ctrl;
                @__ctrl.ID = "DashboardReportItemPageDownBtn";
                @__ctrl.Src = "Images/PageDown.png";
                @__ctrl.Alt = "";
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrDashboardExecuteMenuTbImg");
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tbtype", "");
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-key", "pgdn");
                return @__ctrl;
            }
            
            /// <summary>
            /// Last-page image, data-key "end".
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCode()]
            private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlDashboardReportItemPageEndBtn() {
                global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
                @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
                this.DashboardReportItemPageEndBtn = @__ctrl;
                @__ctrl.ID = "DashboardReportItemPageEndBtn";
                @__ctrl.Src = "Images/PageEnd.png";
                @__ctrl.Alt = "";
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrDashboardExecuteMenuTbImg");
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-tbtype", "");
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("data-key", "end");
                return @__ctrl;
            }
            
            /// <summary>
            /// Paging control: the four navigation images followed by a page-number input and a
            /// page-count span.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCode()]
            private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlReportItemPageCtrl() {
                global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
                @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
                this.ReportItemPageCtrl = @__ctrl;
                @__ctrl.ID = "ReportItemPageCtrl";
                ((System.Web.UI.IAttributeAccessor)(@__ctrl)).SetAttribute("class", "wrDashboardExecutePageCtrl");
                System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
                __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t    "));
                global::System.Web.UI.HtmlControls.HtmlImage @__ctrl1;
                @__ctrl1 = this.__BuildControlDashboardReportItemPageHomeBtn();
                __parser.AddParsedSubObject(@__ctrl1);
                __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t    "));
                global::System.Web.UI.HtmlControls.HtmlImage @__ctrl2;
                @__ctrl2 = this.__BuildControlDashboardReportItemPageUpBtn();
                __parser.AddParsedSubObject(@__ctrl2);
                __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t    "));
                global::System.Web.UI.HtmlControls.HtmlImage @__ctrl3;
                @__ctrl3 = this.__BuildControlDashboardReportItemPageDownBtn();
                __parser.AddParsedSubObject(@__ctrl3);
                __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t    "));
                global::System.Web.UI.HtmlControls.HtmlImage @__ctrl4;
                @__ctrl4 = this.__BuildControlDashboardReportItemPageEndBtn();
                __parser.AddParsedSubObject(@__ctrl4);
                // The page-number input and the count span are literal HTML. The count span
                // renders empty, so for "3 / 10" to appear, something must fill data-key "pgcnt"
                // after rendering.
                __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t    <input type=\"text\" class=\"wrDashboardExecuteMenuTbInput wrDashboardExecuteMenuTbInputPgNum\" data-key=\"pgnum\" />\r\n\t\t    <span class=\"wrDashboardExecuteMenuTbLabel wrDashboardExecuteMenuTbLabelOf\">/</span>\r\n\t\t    <span class=\"wrDashboardExecuteMenuTbLabel wrDashboardExecuteMenuTbLabelPgCnt\" data-key=\"pgcnt\"></span>\r\n\t    "));
                return @__ctrl;
            }
            
            /// <summary>
            /// Filter values editor. It is given the class name used for expand elements, though it
            /// is placed in a hidden div further down, not in the expand container.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCode()]
            private global::ASP.filtervaluesctrl_ascx __BuildControlFilterValuesCtrl() {
                global::ASP.filtervaluesctrl_ascx @__ctrl;
                @__ctrl = new global::ASP.filtervaluesctrl_ascx();
                this.FilterValuesCtrl = @__ctrl;
                ((System.Web.UI.UserControl)(@__ctrl)).InitializeAsUserControl(this.Page);
                @__ctrl.ID = "FilterValuesCtrl";
                @__ctrl.ClassName = "wrDashboardExecuteMenuExpandElement";
                return @__ctrl;
            }
            
            /// <summary>
            /// Parameter values editor, set up like the filter values editor with the same class
            /// name.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCode()]
            private global::ASP.parametervaluesctrl_ascx __BuildControlParameterValuesCtrl() {
                global::ASP.parametervaluesctrl_ascx @__ctrl;
                @__ctrl = new global::ASP.parametervaluesctrl_ascx();
                this.ParameterValuesCtrl = @__ctrl;
                ((System.Web.UI.UserControl)(@__ctrl)).InitializeAsUserControl(this.Page);
                @__ctrl.ID = "ParameterValuesCtrl";
                @__ctrl.ClassName = "wrDashboardExecuteMenuExpandElement";
                return @__ctrl;
            }
            
            /// <summary>
            /// Visualization editor user control. Only its ID is set, so every other property keeps
            /// the value its own class gives it.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCode()]
            private global::ASP.visualizationeditctrl_ascx __BuildControlVisualizationEditCtrl() {
                global::ASP.visualizationeditctrl_ascx @__ctrl;
                @__ctrl = new global::ASP.visualizationeditctrl_ascx();
                this.VisualizationEditCtrl = @__ctrl;
                ((System.Web.UI.UserControl)(@__ctrl)).InitializeAsUserControl(this.Page);
                @__ctrl.ID = "VisualizationEditCtrl";
                return @__ctrl;
            }
            
            /// <summary>
            /// Root div of the view. It collects, in a fixed order, every section built by the
            /// methods above, and that order is the order they render in.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCode()]
            private global::System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlMainDiv() {
                global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
                @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
                this.MainDiv = @__ctrl;
                @__ctrl.ID = "MainDiv";
                System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(@__ctrl));
                __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
                global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
                // The top menu comes first, so it precedes the execute area in the rendered
                // markup.
                @__ctrl1 = this.__BuildControlExecuteMenuContainer();
                __parser.AddParsedSubObject(@__ctrl1);
                __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
                global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2;
                @__ctrl2 = this.__BuildControlExecuteArea();
                __parser.AddParsedSubObject(@__ctrl2);
                // Blank lines and a tab kept from the markup between the execute area and the
                // widget corner menu.
                __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n\t\r\n\t"));
                global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl3;
                @__ctrl3 = this.__BuildControlWidgetItemTopLeftCornerMenu();
                __parser.AddParsedSubObject(@__ctrl3);
                __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n\t\r\n\t"));
                global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl4;
                // The report and visualization toolbars are siblings under MainDiv, not children
                // of the execute area. They start hidden through their own inline styles.
                @__ctrl4 = this.__BuildControlReportItemRightToolbar();
                __parser.AddParsedSubObject(@__ctrl4);
                __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n    "));
                global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl5;
                @__ctrl5 = this.__BuildControlVisualizationItemRightToolbar();
                __parser.AddParsedSubObject(@__ctrl5);
                // Opens the report bottom toolbar as literal HTML, hidden inline. Its id is
                // emitted exactly and has no server object, so only its child find and page
                // controls are reachable from server code.
                __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n\t\r\n    <div id=\"ReportItemBottomToolbar\" class=\"wrDashboardItemBottomToolbar\" style=\"display:none\">\r\n\t    "));
                global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl6;
                @__ctrl6 = this.__BuildControlReportItemFindCtrl();
                __parser.AddParsedSubObject(@__ctrl6);
                __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t    "));
                global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl7;
                @__ctrl7 = this.__BuildControlReportItemPageCtrl();
                __parser.AddParsedSubObject(@__ctrl7);
                // Closes the bottom toolbar and opens an unnamed hidden div. Because that div is
                // hidden, the filter and parameter editors placed in it render invisible.
                __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n    </div>\r\n\r\n\t<div style=\"display:none\">\r\n\t\t"));
                global::ASP.filtervaluesctrl_ascx @__ctrl8;
                @__ctrl8 = this.__BuildControlFilterValuesCtrl();
                __parser.AddParsedSubObject(@__ctrl8);
                __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t"));
                global::ASP.parametervaluesctrl_ascx @__ctrl9;
                @__ctrl9 = this.__BuildControlParameterValuesCtrl();
                __parser.AddParsedSubObject(@__ctrl9);
                // Closes the hidden div and opens the visualization edit container, whose literal
                // id is emitted as written.
                __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t</div>\r\n\r\n    <div id=\"VisualizationEditContainer\">\r\n        "));
                global::ASP.visualizationeditctrl_ascx @__ctrl10;
                @__ctrl10 = this.__BuildControlVisualizationEditCtrl();
                __parser.AddParsedSubObject(@__ctrl10);
                // Closes the visualization edit container, which is the last child of MainDiv.
                __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n    </div>\r\n"));
                return @__ctrl;
            }
            
            /// <summary>
            /// Hook through which ASP.NET builds the control. Building the tree here means every
            /// inherited field is assigned before later lifecycle events such as Init and Load run.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCode()]
            protected override void FrameworkInitialize() {
                // The base initialization runs before the tree is built, so base setup is in place
                // before child controls are added.
                base.FrameworkInitialize();
                // The control passes itself as the tree root. __BuildControlTree then applies
                // EnableViewState = false and adds the popup menu and MainDiv to it.
                this.__BuildControlTree(this);
            }
        }
    }
