/*
 * Builds the chained-design toolbar's markup as a fixed tree of child controls beneath this user
 * control. FrameworkInitialize calls __BuildControlTree, which interleaves literal HTML fragments
 * with three built controls: a save image, a nested export-type selector and a hidden input. Each
 * __BuildControl method creates one control, stores it in an inherited field so the base class can
 * reach it by name, gives it an ID and attributes, and returns it. The tree's order and nesting
 * come entirely from the order of the AddParsedSubObject calls.
 */
namespace ASP
{
    using System.Web;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using System.Web.Profile;
    
    /// <summary>
    ///chaineddesigntoolbarctrl_ascx 的类层次结构
    ///</summary>
    /// <seealso cref="T:WebReports.UI.Controls.ChainedDesignToolbarCtrl" />
    public class chaineddesigntoolbarctrl_ascx : WebReports.UI.Controls.ChainedDesignToolbarCtrl
    {
        
        /// <summary>
        /// Shared by all instances; the first constructor call sets it to true, so later
        /// constructions skip the branch.
        /// </summary>
        private static bool @__initialized;
        
        /// <summary>
        ///初始化一个新的ASP.chaineddesigntoolbarctrl_ascx的实例。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public chaineddesigntoolbarctrl_ascx()
        {
            // Sets the app-relative path this control reports as its source, from which its
            // template directory is taken.
            this.AppRelativeVirtualPath = "~/ChainedDesignToolbarCtrl.ascx";
            // Runs the branch only once per application domain, because the flag is static and is
            // never reset here.
            if ((global::ASP.chaineddesigntoolbarctrl_ascx.@__initialized == false))
            {
                global::ASP.chaineddesigntoolbarctrl_ascx.@__initialized = true;
            }
        }
        
        /// <summary>
        ///获取当前Web请求的<see cref="T:System.Web.Profile.DefaultProfile"/>对象。
        ///</summary>
        /// <value>
        ///当前Web请求的<see cref="T:System.Web.Profile.DefaultProfile"/>对象。
        ///</value>
        protected global::System.Web.Profile.DefaultProfile Profile
        {
            get
            {
                // A direct cast: a null profile yields null, but a profile object of another type
                // throws InvalidCastException.
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        /// <summary>
        ///获取当前Web请求的<see cref="T:ASP.global_asax"/>对象。
        ///</summary>
        /// <value>
        ///当前Web请求的<see cref="T:ASP.global_asax"/>对象。
        ///</value>
        protected global_asax ApplicationInstance
        {
            get
            {
                // Same cast pattern, applied to the application instance of the current request.
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        /// <summary>
        ///<see cref="T:System.Web.UI.HtmlControls.HtmlImage" />控件
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlImage __BuildControlChainedDesignSaveReportBtn()
        {
            global::System.Web.UI.HtmlControls.HtmlImage __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            // Assigns the inherited field before the ID and attributes are set, so the base class
            // sees the same instance that is added to the tree.
            this.ChainedDesignSaveReportBtn = __ctrl;
            __ctrl.ID = "ChainedDesignSaveReportBtn";
            ((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("tabindex", "0");
            // A relative path, resolved against the control's location when rendered.
            __ctrl.Src = "Images/ExpressSave.png";
            __ctrl.Alt = "";
            ((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("class", "wrTbImg");
            ((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("data-tbtype", "");
            ((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("data-key", "save");
            return __ctrl;
        }
        
        /// <summary>
        ///<see cref="T:WebReports.UI.Controls.ExportSelectCtrl" />控件
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::ASP.exportselectctrl_ascx __BuildControlExportSelectCtrl()
        {
            global::ASP.exportselectctrl_ascx __ctrl;
            __ctrl = new global::ASP.exportselectctrl_ascx();
            // Stored in the inherited field so base-class code can configure the selector later in
            // the page life cycle.
            this.ExportSelectCtrl = __ctrl;
            // Binds the nested user control to the hosting page before its properties are set, so
            // it can build its own children.
            __ctrl.InitializeAsUserControl(this.Page);
            __ctrl.ID = "ExportSelectCtrl";
            // Passes the ID of the popup menu that the selector is to use.
            __ctrl.PopupMenuId = "wrChainedExportTypeMenu";
            return __ctrl;
        }
        
        /// <summary>
        ///<see cref="T:System.Web.UI.HtmlControls.HtmlInputHidden" />控件
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private global::System.Web.UI.HtmlControls.HtmlInputHidden __BuildControlImageUrlParams()
        {
            global::System.Web.UI.HtmlControls.HtmlInputHidden __ctrl;
            __ctrl = new global::System.Web.UI.HtmlControls.HtmlInputHidden();
            // The hidden input's value posts back with the form, so the base class can read what
            // client script wrote into it.
            this.ImageUrlParams = __ctrl;
            ((global::System.Web.UI.IAttributeAccessor)(__ctrl)).SetAttribute("type", "hidden");
            __ctrl.ID = "ImageUrlParams";
            return __ctrl;
        }
        
        /// <summary>
        ///生成控件树。
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        private void __BuildControlTree(global::ASP.chaineddesigntoolbarctrl_ascx __ctrl)
        {
            System.Web.UI.IParserAccessor __parser = ((System.Web.UI.IParserAccessor)(__ctrl));
            // Opens the outer container div and the section div here; they are closed only by the
            // later literals, so removing or reordering any AddParsedSubObject call breaks the
            // HTML nesting.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\r\n<div id=\"ChainedDesignToolbarContainer\" class=\"wrTbContainer wrChainedDsgnTbCo" +
                        "ntainer\" style=\"overflow:visible;\">\r\n\t<div class=\"wrTbSection wrChainedDsgnTbSection\">" +
                        "\r\n\t\t"));
            // Added inside the section div, ahead of the export wrapper, so the save button
            // renders first.
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl1 = this.__BuildControlChainedDesignSaveReportBtn();
            __parser.AddParsedSubObject(@__ctrl1);
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t<div id=\"ChainedDesignExportSelectCtrl\" class=\"wrChainedDsgnExportSelectContai" +
                        "ner\">\r\n\t\t\t"));
            global::ASP.exportselectctrl_ascx @__ctrl2 = this.__BuildControlExportSelectCtrl();
            __parser.AddParsedSubObject(@__ctrl2);
            // Closes the export wrapper and the section div; the hidden input that follows stays
            // inside the outer container.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t</div>\r\n\t</div>\r\n\t"));
            global::System.Web.UI.HtmlControls.HtmlInputHidden @__ctrl3 = this.__BuildControlImageUrlParams();
            __parser.AddParsedSubObject(@__ctrl3);
            // Closes the outer container opened by the first literal.
            __parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n</div>\r\n"));
        }
        
        /// <summary>
        ///类的FrameworkInitialize方法
        ///</summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected override void FrameworkInitialize()
        {
            // Runs the base initialization first, then fills this control's Controls collection
            // with the tree.
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
