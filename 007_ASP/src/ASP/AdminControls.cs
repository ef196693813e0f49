using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace ASP
{
    /// <summary>
    /// Builds the child trees of the admin controls whose compiled classes are missing: markup text and server
    /// controls in order, the way the page compiler builds them.
    /// </summary>
    internal static class AdminMarkup
    {
        public static T Ctrl<T>(TemplateControl owner, string id) where T : UserControl, new()
        {
            var ctrl = new T();
            ctrl.InitializeAsUserControl(owner.Page);
            ctrl.ID = id;
            return ctrl;
        }

        public static HtmlGenericControl Tag(string tag, string id, string text = null, string cssClass = null)
        {
            var ctrl = new HtmlGenericControl(tag) { ID = id };
            if (text != null) ctrl.InnerText = text;
            if (cssClass != null) ctrl.Attributes["class"] = cssClass;
            return ctrl;
        }

        public static HtmlImage CloseBtn()
        {
            var img = new HtmlImage { ID = "CloseBtn", Src = "Images/CloseButtonSmall.png", Alt = "" };
            img.Attributes["class"] = "wrAdminItemCloseBtn";
            return img;
        }

        public static HtmlInputCheckBox CheckBox(string id)
        {
            var cb = new HtmlInputCheckBox { ID = id };
            cb.Attributes["class"] = "wrCheckbox";
            return cb;
        }

        /// <summary>
        /// For a control whose markup is lost, or whose compiled class is of a version without some of them: one
        /// server control per field its code-behind declares and nothing has built yet (the compiled
        /// class of a user control where there is one, by the page compiler's naming), each with its field's name as
        /// ID, a label beside each input, in a table.
        /// </summary>
        public static void Fields(TemplateControl owner, System.Type codeBehind)
        {
            Add(owner, "<table class=\"wrAdminGeneralCtrlDiv\" style=\"width:100%;\">");
            foreach (var field in codeBehind.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
            {
                if (!typeof(Control).IsAssignableFrom(field.FieldType) || field.GetValue(owner) != null)
                    continue;
                System.Type compiled = typeof(AdminMarkup).Assembly.GetType("ASP." + field.FieldType.Name.ToLowerInvariant() + "_ascx");
                var ctrl = (Control)System.Activator.CreateInstance(compiled ?? field.FieldType);
                if (ctrl is UserControl)
                    ((UserControl)ctrl).InitializeAsUserControl(owner.Page);
                ctrl.ID = field.Name;
                field.SetValue(owner, ctrl);
                if (ctrl is HtmlTableRow)
                    continue; // the layout's rows are its own; the code only shows or hides them
                bool label = ctrl is HtmlGenericControl;
                Add(owner, label ? "<tr class=\"wrAdminTableRow\"><td class=\"wrAdminTableCell wrAdminLabelCell\">" : "<td class=\"wrAdminTableCell\">", ctrl, label ? "</td>" : "</td></tr>");
            }
            Add(owner, "</table>");
        }

        /// <summary>Adds markup text (strings) and controls to parent in order.</summary>
        public static Control Add(Control parent, params object[] parts)
        {
            IParserAccessor parser = parent;
            foreach (object part in parts)
                parser.AddParsedSubObject(part as Control ?? new LiteralControl((string)part));
            return parent;
        }

        /// <summary>The admin master layout: the item control, then the Apply and OK buttons.</summary>
        public static void Master(TemplateControl owner, Control item, out imagebtn_ascx apply, out imagebtn_ascx ok)
        {
            apply = Ctrl<imagebtn_ascx>(owner, "ApplyBtn");
            apply.CssClass = "wrImageButton wrRippleButton wrRippleButtonBold";
            apply.ImageName = "";
            ok = Ctrl<imagebtn_ascx>(owner, "OkBtn");
            ok.CssClass = "wrImageButton wrAdminOkBtn wrRippleButton";
            ok.ImageName = "";
            Add(owner, "<div class=\"AdminMasterOuter\" id=\"AdminMasterOuter\"><div class=\"AdminMasterInner\" id=\"AdminMasterInner\">", item,
                "</div></div><div class=\"wrLine wrAdminOkLine\"></div><div class=\"wrAdminOkBtnDiv wrMenuButtonStrip\" style=\"left:0; right:0; text-align:center;\"><div class=\"wrInlineContainer\">",
                apply, ok, "</div></div>");
        }

        /// <summary>A grid item: close button, title, the grid in its container and the add button.</summary>
        public static HtmlGenericControl GridItem(TemplateControl owner, HtmlImage closeBtn, HtmlGenericControl title, gridctrl_ascx grid, imagebtn_ascx addBtn)
        {
            addBtn.CssClass = "wrAdminMenuAddButton";
            addBtn.ImageName = "Add2.png";
            var wrapper = Tag("div", "CtrlWrapper");
            wrapper.Attributes["style"] = "position:relative; margin-bottom:10px;";
            Add(wrapper, closeBtn, "<table class=\"wrAdminItemTable\"><tr class=\"wrAdminHeaderRow\"><td class=\"wrAdminHeaderCell\">", title,
                "</td></tr></table><div class=\"wrAdminMenuGridContainer\">", grid, "</div>", addBtn);
            Add(owner, wrapper);
            return wrapper;
        }
    }

    /// <summary>The compiled NumericEditCtrl: its base builds its markup in code.</summary>
    public class numericeditctrl_ascx : global::WebReports.UI.Controls.NumericEditCtrl
    {
        public numericeditctrl_ascx() { this.AppRelativeVirtualPath = "~/NumericEditCtrl.ascx"; }
    }

    /// <summary>The compiled DateTimeEditCtrl: its base builds its markup in code.</summary>
    public class datetimeeditctrl_ascx : global::WebReports.UI.Controls.DateTimeEditCtrl
    {
        public datetimeeditctrl_ascx() { this.AppRelativeVirtualPath = "~/DateTimeEditCtrl.ascx"; }
    }

    public class admindataobjectmasterctrl_ascx : global::WebReports.UI.Controls.AdminDataObjectMasterCtrl
    {
        public admindataobjectmasterctrl_ascx() { this.AppRelativeVirtualPath = "~/AdminDataObjectMasterCtrl.ascx"; }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            this.DataObjectCtrl = AdminMarkup.Ctrl<admindataobjectctrl_ascx>(this, "DataObjectCtrl");
            AdminMarkup.Master(this, this.DataObjectCtrl, out var apply, out var ok);
            this.ApplyBtn = apply;
            this.OkBtn = ok;
        }
    }

    /// <summary>Follows AdminRoleMainCtrl.ascx.</summary>
    public class adminrolemainctrl_ascx : global::WebReports.UI.Controls.AdminRoleMainCtrl
    {
        protected HtmlGenericControl AdminRoleActiveLbl;
        protected HtmlInputCheckBox ActiveCB;

        public adminrolemainctrl_ascx() { this.AppRelativeVirtualPath = "~/AdminRoleMainCtrl.ascx"; }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            const string cell = "</td><td class=\"wrAdminTableCell wrAdminRoleCell\">";
            CloseBtn = AdminMarkup.CloseBtn();
            AdminRoleMain = AdminMarkup.Tag("span", "AdminRoleMain", "Main");
            AdminRoleID = AdminMarkup.Tag("span", "AdminRoleID", "ID");
            AdminRoleActiveLbl = AdminMarkup.Tag("span", "AdminRoleActiveLbl", "Active");
            AdminRoleIncludeAllFoldersLbl = AdminMarkup.Tag("span", "AdminRoleIncludeAllFoldersLbl", "Include All Folders");
            AdminRoleFoldersReadOnlyLbl = AdminMarkup.Tag("span", "AdminRoleFoldersReadOnlyLbl", "Folders All Read Only");
            AdminRoleFolderMgmtLbl = AdminMarkup.Tag("span", "AdminRoleFolderMgmtLbl", "Allow Folder Mgmt");
            AdminRoleIncludeAllObjectsLbl = AdminMarkup.Tag("span", "AdminRoleIncludeAllObjectsLbl", "Include All Data Objects");
            IdString = AdminMarkup.Ctrl<adminwrappedinputctrl_ascx>(this, "IdString");
            ActiveCB = AdminMarkup.CheckBox("ActiveCB");
            AllFoldersCB = AdminMarkup.CheckBox("AllFoldersCB");
            FoldersReadOnlyCB = AdminMarkup.CheckBox("FoldersReadOnlyCB");
            FolderMgmtCB = AdminMarkup.CheckBox("FolderMgmtCB");
            AllObjectsCB = AdminMarkup.CheckBox("AllObjectsCB");
            AdminMarkup.Add(this, CloseBtn, "<table class=\"wrAdminItemTable\"><tr class=\"wrAdminHeaderRow\"><td class=\"wrAdminHeaderCell\" colspan=\"6\">", AdminRoleMain,
                "</td></tr><tr class=\"wrAdminTableRow\"><td class=\"wrAdminTableCell wrAdminRoleMainLeftCell\">", AdminRoleID, cell, AdminRoleActiveLbl, cell,
                AdminRoleIncludeAllFoldersLbl, cell, AdminRoleFoldersReadOnlyLbl, cell, AdminRoleFolderMgmtLbl, cell, AdminRoleIncludeAllObjectsLbl,
                "</td></tr><tr><td class=\"wrAdminTableCell wrAdminRoleMainLeftCell\">", IdString, cell, ActiveCB, cell, AllFoldersCB, cell, FoldersReadOnlyCB,
                cell, FolderMgmtCB, cell, AllObjectsCB, "</td></tr></table>");
        }
    }

    public class adminroleobjectsctrl_ascx : global::WebReports.UI.Controls.AdminRoleObjectsCtrl
    {
        public adminroleobjectsctrl_ascx() { this.AppRelativeVirtualPath = "~/AdminRoleObjectsCtrl.ascx"; }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            CtrlWrapper = AdminMarkup.GridItem(this, CloseBtn = AdminMarkup.CloseBtn(), AdminRoleObjects = AdminMarkup.Tag("span", "AdminRoleObjects", "Data Objects"),
                (gridctrl_ascx)(ObjectsGrid = AdminMarkup.Ctrl<gridctrl_ascx>(this, "ObjectsGrid")), (imagebtn_ascx)(AddBtn = AdminMarkup.Ctrl<imagebtn_ascx>(this, "AddBtn")));
            IncludeCustomSQLObjectsCB = AdminMarkup.CheckBox("IncludeCustomSQLObjectsCB");
            AdminRoleIncludeCustomSQLObjectsLbl = AdminMarkup.Tag("span", "AdminRoleIncludeCustomSQLObjectsLbl", "Include Custom SQL Objects");
            AdminMarkup.Add(CtrlWrapper, "<div class=\"wrAdminRoleCustomSQL\">", IncludeCustomSQLObjectsCB, AdminRoleIncludeCustomSQLObjectsLbl, "</div>");
        }
    }

    public class adminrolerowsctrl_ascx : global::WebReports.UI.Controls.AdminRoleRowsCtrl
    {
        public adminrolerowsctrl_ascx() { this.AppRelativeVirtualPath = "~/AdminRoleRowsCtrl.ascx"; }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            CtrlWrapper = AdminMarkup.GridItem(this, CloseBtn = AdminMarkup.CloseBtn(), AdminRoleRows = AdminMarkup.Tag("span", "AdminRoleRows", "Rows"),
                (gridctrl_ascx)(RowsGrid = AdminMarkup.Ctrl<gridctrl_ascx>(this, "RowsGrid")), (imagebtn_ascx)(AddBtn = AdminMarkup.Ctrl<imagebtn_ascx>(this, "AddBtn")));
        }
    }

    /// <summary>AdminGeneralDatabaseCtrl's markup is not in the parts; its controls are built from its fields.</summary>
    public class admingeneraldatabasectrl_ascx : global::WebReports.UI.Controls.AdminGeneralDatabaseCtrl
    {
        public admingeneraldatabasectrl_ascx() { this.AppRelativeVirtualPath = "~/AdminGeneralDatabaseCtrl.ascx"; }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            AdminMarkup.Fields(this, typeof(global::WebReports.UI.Controls.AdminGeneralDatabaseCtrl));
        }
    }

    /// <summary>Follows CodeEditorCtrl.ascx.</summary>
    public class codeeditorctrl_ascx : global::WebReports.UI.Controls.CodeEditorCtrl
    {
        public codeeditorctrl_ascx() { this.AppRelativeVirtualPath = "~/CodeEditorCtrl.ascx"; }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            CodeEditorLanguage = AdminMarkup.Tag("span", "CodeEditorLanguage", "Language", "wrLabel1");
            wrLanguageDD = new HtmlSelect { ID = "wrLanguageDD" };
            wrLanguageDD.Attributes["class"] = "wrSelect1";
            CodeEditorReferences = AdminMarkup.Tag("span", "CodeEditorReferences", "References", "wrLabel1");
            CodeEditorReferencesInput = new HtmlInputText { ID = "CodeEditorReferencesInput" };
            CodeEditorReferencesInput.Attributes["class"] = "wrCodeEditorInput";
            CodeEditorNamespaces = AdminMarkup.Tag("span", "CodeEditorNamespaces", "Namespaces", "wrLabel1");
            CodeEditorNamespacesInput = new HtmlInputText { ID = "CodeEditorNamespacesInput" };
            CodeEditorNamespacesInput.Attributes["class"] = "wrCodeEditorInput";
            CheckmarkBtn = new HtmlImage { ID = "CheckmarkBtn", Src = "Images/Checkmark.png", Alt = "Test" };
            CheckmarkBtn.Attributes["data-languageid"] = "AdminGeneralCheckmarkCustomCodeBtn";
            CheckmarkBtn.Attributes["class"] = "wrAdminCheckmark wrCodeEditorTestBtn";
            CodeEditorTestWrapper = AdminMarkup.Tag("div", "CodeEditorTestWrapper", null, "wrCodeEditorTestWrapper");
            AdminMarkup.Add(CodeEditorTestWrapper, CheckmarkBtn);
            CodeArea = new HtmlTextArea { ID = "CodeArea", Rows = 40, Cols = 120 };
            CodeArea.Attributes["class"] = "wrAdminContentTextArea";
            AdminMarkup.Add(this, "<div class=\"wrCodeEditorWrapper\"><div class=\"wrCodeEditorLanguageWrapper\" id=\"CodeEditorLanguageWrapper\"><div class=\"wrCodeEditorLanguageLabelWrapper\" id=\"CodeEditorLanguageLabelWrapper\">",
                CodeEditorLanguage, "</div><div class=\"wrCodeEditorLanguageDDWrapper\" id=\"CodeEditorLanguageDDWrapper\">", wrLanguageDD,
                "</div></div><div class=\"wrCodeEditorReferencesWrapper\" id=\"CodeEditorReferencesWrapper\"><div class=\"wrCodeEditorReferencesLabelWrapper\" id=\"CodeEditorReferencesLabelWrapper\">",
                CodeEditorReferences, "</div><div class=\"wrCodeEditorReferencesInputWrapper\" id=\"CodeEditorReferencesInputWrapper\"><div class=\"wrCodeEditorInputInnerWrapper\">", CodeEditorReferencesInput,
                "</div></div></div><div class=\"wrCodeEditorNamespacesWrapper\" id=\"CodeEditorNamespacesWrapper\"><div class=\"wrCodeEditorReferencesLabelWrapper\" id=\"CodeEditorNamespacesLabelWrapper\">",
                CodeEditorNamespaces, "</div><div class=\"wrCodeEditorReferencesInputWrapper\" id=\"CodeEditorNamespacesInputWrapper\"><div class=\"wrCodeEditorInputInnerWrapper\">", CodeEditorNamespacesInput,
                "</div></div></div>", CodeEditorTestWrapper, "<div class=\"wrCodeEditorTextAreaWrapper\">", CodeArea, "</div></div>");
        }
    }

    /// <summary>AdminActionEventCtrl's markup is not in the parts; its controls are built from its fields.</summary>
    public class adminactioneventctrl_ascx : global::WebReports.UI.Controls.AdminActionEventCtrl
    {
        public adminactioneventctrl_ascx() { this.AppRelativeVirtualPath = "~/AdminActionEventCtrl.ascx"; }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            AdminMarkup.Fields(this, typeof(global::WebReports.UI.Controls.AdminActionEventCtrl));
        }
    }

    /// <summary>AdminDataDiscoveryCtrl's markup is not in the parts; its controls are built from its fields.</summary>
    public class admindatadiscoveryctrl_ascx : global::WebReports.UI.Controls.AdminDataDiscoveryCtrl
    {
        public admindatadiscoveryctrl_ascx() { this.AppRelativeVirtualPath = "~/AdminDataDiscoveryCtrl.ascx"; }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            AdminMarkup.Fields(this, typeof(global::WebReports.UI.Controls.AdminDataDiscoveryCtrl));
        }
    }

    /// <summary>AdminDataObjectSQLCtrl's compiled class is not in the parts; its controls are built from its fields.</summary>
    public class admindataobjectsqlctrl_ascx : global::WebReports.UI.Controls.AdminDataObjectSQLCtrl
    {
        public admindataobjectsqlctrl_ascx() { this.AppRelativeVirtualPath = "~/AdminDataObjectSQLCtrl.ascx"; }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            AdminMarkup.Fields(this, typeof(global::WebReports.UI.Controls.AdminDataObjectSQLCtrl));
        }
    }

    /// <summary>AdminDataObjectParameterCtrl's compiled class is not in the parts; its controls are built from its fields.</summary>
    public class admindataobjectparameterctrl_ascx : global::WebReports.UI.Controls.AdminDataObjectParameterCtrl
    {
        public admindataobjectparameterctrl_ascx() { this.AppRelativeVirtualPath = "~/AdminDataObjectParameterCtrl.ascx"; }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            AdminMarkup.Fields(this, typeof(global::WebReports.UI.Controls.AdminDataObjectParameterCtrl));
        }
    }

    /// <summary>AdminDataObjectColumnMetadataCtrl's compiled class is not in the parts; its controls are built from its fields.</summary>
    public class admindataobjectcolumnmetadatactrl_ascx : global::WebReports.UI.Controls.AdminDataObjectColumnMetadataCtrl
    {
        public admindataobjectcolumnmetadatactrl_ascx() { this.AppRelativeVirtualPath = "~/AdminDataObjectColumnMetadataCtrl.ascx"; }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            AdminMarkup.Fields(this, typeof(global::WebReports.UI.Controls.AdminDataObjectColumnMetadataCtrl));
        }
    }

    /// <summary>AdminCustomOptionListItemsCtrl's compiled class is not in the parts; its controls are built from its fields.</summary>
    public class admincustomoptionlistitemsctrl_ascx : global::WebReports.UI.Controls.AdminCustomOptionListItemsCtrl
    {
        public admincustomoptionlistitemsctrl_ascx() { this.AppRelativeVirtualPath = "~/AdminCustomOptionListItemsCtrl.ascx"; }

        protected override void FrameworkInitialize()
        {
            base.FrameworkInitialize();
            AdminMarkup.Fields(this, typeof(global::WebReports.UI.Controls.AdminCustomOptionListItemsCtrl));
        }
    }
}
