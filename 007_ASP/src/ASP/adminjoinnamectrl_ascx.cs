/*
 * Builds the fixed child controls of a join-name editor: one outer div holding a left column
 * labelled FROM and a right column labelled TO, each followed by its own tree control.
 * FrameworkInitialize runs the base setup and then __BuildControlTree, which calls
 * __BuildControlMainDiv; that method calls the four smaller builders in display order and places
 * literal HTML between their results. Each builder also stores its control in a field inherited
 * from AdminJoinNameCtrl, so base class code reaches the same instances that are rendered. The
 * order of the AddParsedSubObject calls is the order of the rendered markup.
 */
namespace ASP {
    using System.Collections.Concurrent;
    using System.Drawing.Imaging;
    using System.Web.Configuration;
    using System.Web.Caching;
    using System.Web.SessionState;
    using System.Web.Security;
    using System.Web.Profile;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;
    using System.Data.SqlClient;
    using System.Data.OleDb;
    using System.Data.Odbc;
    using WebReports;
    using WebReports.UI.Controls;
    
    
    public class adminjoinnamectrl_ascx : WebReports.UI.Controls.AdminJoinNameCtrl {
        
        /// <summary>
        /// Set to true by the first constructor run and read nowhere else in this class, so it has
        /// no effect on how any instance is built.
        /// </summary>
        private static bool __initialized;
        
        [System.Diagnostics.DebuggerNonUserCode()]
        public adminjoinnamectrl_ascx() {
            // Records the markup path this control belongs to; the framework resolves relative
            // paths inside the control against it.
            this.AppRelativeVirtualPath = "~/AdminJoinNameCtrl.ascx";
            if ((global::ASP.adminjoinnamectrl_ascx.__initialized == false)) {
                global::ASP.adminjoinnamectrl_ascx.__initialized = true;
            }
        }

        /// <summary>
        /// Casts the request's profile to DefaultProfile; a profile object of any other type throws
        /// InvalidCastException here, while a null profile comes back as null.
        /// </summary>
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }

        /// <summary>
        /// Same cast pattern for the application object: an application instance that is not a
        /// global_asax throws on access.
        /// </summary>
        protected global::ASP.global_asax ApplicationInstance {
            get {
                return ((global::ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }

        /// <summary>
        /// Creates the FROM label column: a div with class wrAdminJoinNameLabelContainer whose only
        /// child is the literal text FROM. The field is assigned before the ID and class are set,
        /// but both names refer to the one instance, so the base class sees the finished control.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminJoinFromColumn() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            AdminJoinFromColumn = (System.Web.UI.HtmlControls.HtmlGenericControl)@__ctrl;
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1 = @__ctrl;
            @__ctrl.ID = "AdminJoinFromColumn";
            @__ctrl1.Attributes["class"] = "wrAdminJoinNameLabelContainer";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl1));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("FROM"));
            return @__ctrl;
        }

        /// <summary>
        /// Creates the FROM-side tree. InitializeAsUserControl(Page) is called because the tree is
        /// created with new rather than loaded from markup; it ties the nested control to this page
        /// before it is added to the tree.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.treectrl_ascx __BuildControlJoinFromNameTree() {
            global::ASP.treectrl_ascx @__ctrl;
            @__ctrl = new global::ASP.treectrl_ascx();
            JoinFromNameTree = (WebReports.UI.Controls.TreeCtrl)@__ctrl;
            global::System.Web.UI.UserControl @__ctrl1 = @__ctrl;
            @__ctrl1.InitializeAsUserControl(Page);
            @__ctrl.ID = "JoinFromNameTree";
            return @__ctrl;
        }

        /// <summary>
        /// Mirror of the FROM column builder; only the field, the ID and the literal text TO
        /// differ.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminJoinToColumn() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            AdminJoinToColumn = (System.Web.UI.HtmlControls.HtmlGenericControl)@__ctrl;
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1 = @__ctrl;
            @__ctrl.ID = "AdminJoinToColumn";
            @__ctrl1.Attributes["class"] = "wrAdminJoinNameLabelContainer";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl1));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("TO"));
            return @__ctrl;
        }

        /// <summary>
        /// Mirror of the FROM tree builder, stored in JoinToNameTree; the two trees need distinct
        /// IDs because sibling server controls in one naming container must not share an ID.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.treectrl_ascx __BuildControlJoinToNameTree() {
            global::ASP.treectrl_ascx @__ctrl;
            @__ctrl = new global::ASP.treectrl_ascx();
            JoinToNameTree = (WebReports.UI.Controls.TreeCtrl)@__ctrl;
            global::System.Web.UI.UserControl @__ctrl1 = @__ctrl;
            @__ctrl1.InitializeAsUserControl(Page);
            @__ctrl.ID = "JoinToNameTree";
            return @__ctrl;
        }

        /// <summary>
        /// Assembles the layout: MainDiv (class wrAdminObjectNameWrapper) holds a left container
        /// with the FROM label and a tree container, then a right container with the TO label and a
        /// tree container. Those container divs are plain HTML inside literals, so only MainDiv,
        /// the two labels and the two trees exist as server controls.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlMainDiv() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            MainDiv = (System.Web.UI.HtmlControls.HtmlGenericControl)@__ctrl;
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1 = @__ctrl;
            @__ctrl.ID = "MainDiv";
            @__ctrl1.Attributes["class"] = "wrAdminObjectNameWrapper";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl1));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t<div class=\"wrAdminJoinNameLeftContainer\">\r\n\t\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2;
            @__ctrl2 = this.__BuildControlAdminJoinFromColumn();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t<div class=\"wrAdminJoinNameTreeContainer\">\r\n\t\t\t"));
            global::ASP.treectrl_ascx @__ctrl3;
            @__ctrl3 = this.__BuildControlJoinFromNameTree();
            @__parser.AddParsedSubObject(@__ctrl3);
            // This one literal closes the left tree container and the left column, then opens the
            // right column, so its tags must stay paired with the literals before and after it.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t</div>\r\n\t</div>\r\n\t<div class=\"wrAdminJoinNameRightContainer\">\r\n" +
                    "\t\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl4;
            @__ctrl4 = this.__BuildControlAdminJoinToColumn();
            @__parser.AddParsedSubObject(@__ctrl4);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t<div class=\"wrAdminJoinNameTreeContainer\">\r\n\t\t\t"));
            global::ASP.treectrl_ascx @__ctrl5;
            @__ctrl5 = this.__BuildControlJoinToNameTree();
            @__parser.AddParsedSubObject(@__ctrl5);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t</div>\r\n\t</div>\r\n"));
            return @__ctrl;
        }

        /// <summary>
        /// Adds MainDiv as the single server child of this control; every other control reaches the
        /// page only through MainDiv.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(global::ASP.adminjoinnamectrl_ascx @__ctrl) {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.__BuildControlMainDiv();
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(@__ctrl1);
        }

        /// <summary>
        /// Base initialization runs first, then the tree is built, so all child fields are set
        /// before the page's Init and Load stages reach base class code.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            this.__BuildControlTree(this);
        }
    }
}
