/*
 * Builds the fixed child controls of a parameter editor laid out as a two-column table inside one
 * wrapper div. FrameworkInitialize runs the base setup and then __BuildControlTree, which calls
 * __BuildControlCtrlWrapper; that method calls every smaller builder in display order, writes
 * literal table markup between their results, and also creates the date picker and yes/no select
 * inline. Each builder stores its control in a field inherited from AdminParameterCtrl, so base
 * class code works on the same instances that render. Several table rows carry plain HTML ids
 * rather than being server controls, so only markup or client code can address them.
 */
namespace ASP {
    using System;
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
    
    
    public class adminparameterctrl_ascx : WebReports.UI.Controls.AdminParameterCtrl {
        
        /// <summary>
        /// Set to true by the first constructor run and read only in the constructor; no build step
        /// depends on its value.
        /// </summary>
        private static bool __initialized;
        
        [System.Diagnostics.DebuggerNonUserCode()]
        public adminparameterctrl_ascx() {
            // Records the markup path this control belongs to; the framework resolves relative
            // paths inside the control against it.
            this.AppRelativeVirtualPath = "~/AdminParameterCtrl.ascx";
            if ((global::ASP.adminparameterctrl_ascx.__initialized == false)) {
                global::ASP.adminparameterctrl_ascx.__initialized = true;
            }
        }

        /// <summary>
        /// Casts the request's profile to DefaultProfile; a profile of any other type throws
        /// InvalidCastException on access, and a null profile is returned as null.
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
        /// Creates an empty div hidden by an inline display:none style. No children are added here,
        /// so it renders as an empty hidden div unless other code adds content or changes the
        /// style.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlFilterSQLContainer() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            FilterSQLContainer = (System.Web.UI.HtmlControls.HtmlGenericControl)@__ctrl;
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1 = @__ctrl;
            @__ctrl.ID = "FilterSQLContainer";
            @__ctrl1.Attributes.CssStyle.Value = "display:none;";
            return @__ctrl;
        }

        /// <summary>
        /// Creates the close image with class wrAdminItemCloseBtn and source
        /// Images/CloseButtonSmall.png. It is placed inside CtrlWrapper ahead of the table, not in
        /// any table cell.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlImage __BuildControlCloseBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            CloseBtn = (System.Web.UI.HtmlControls.HtmlImage)@__ctrl;
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl1 = @__ctrl;
            @__ctrl.Alt = "";
            @__ctrl.Src = "Images/CloseButtonSmall.png";
            @__ctrl.ID = "CloseBtn";
            @__ctrl1.Attributes["class"] = "wrAdminItemCloseBtn";
            return @__ctrl;
        }

        /// <summary>
        /// Header text, fixed to New Parameter when built; CtrlWrapper places it in the single
        /// header cell that spans both table columns.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlNewParameterTitle() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            NewParameterTitle = (System.Web.UI.HtmlControls.HtmlGenericControl)@__ctrl;
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__ctrl.ID = "NewParameterTitle";
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("New Parameter"));
            return @__ctrl;
        }

        /// <summary>
        /// Like the other label builders in this class, creates a span holding fixed text and
        /// stores it in its field, so base class code can change the text or visibility later
        /// without looking it up by ID.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlNameLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            NameLbl = (System.Web.UI.HtmlControls.HtmlGenericControl)@__ctrl;
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__ctrl.ID = "NameLbl";
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Name"));
            return @__ctrl;
        }

        /// <summary>
        /// Creates the name input as a nested user control. Unlike the value, prompt, value field
        /// and display value field inputs, it leaves NoTrim unset.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.adminwrappedinputctrl_ascx __BuildControlNameString() {
            global::ASP.adminwrappedinputctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.adminwrappedinputctrl_ascx();
            NameString = (WebReports.UI.Controls.AdminWrappedInputCtrl)@__ctrl;
            global::System.Web.UI.UserControl @__ctrl1 = @__ctrl;
            // InitializeAsUserControl is needed because the input is created with new rather than
            // loaded from markup; it attaches the nested control to this page before it joins the
            // tree.
            @__ctrl1.InitializeAsUserControl(Page);
            @__ctrl.ID = "NameString";
            return @__ctrl;
        }

        /// <summary>
        /// Label for the type row; its select sits in a cell with the extra class wrAdminDDWrapper.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlTypeLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            TypeLbl = (System.Web.UI.HtmlControls.HtmlGenericControl)@__ctrl;
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__ctrl.ID = "TypeLbl";
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Type"));
            return @__ctrl;
        }

        /// <summary>
        /// Creates the parameter type select with classes wrSelect1 and wrAdminFullWidthDD. No
        /// options are added here, so it renders as an empty list unless code elsewhere fills it.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlSelect __BuildControlParameterTypeDD() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            ParameterTypeDD = @__ctrl;
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl1 = @__ctrl;
            @__ctrl.ID = "ParameterTypeDD";
            @__ctrl1.Attributes["class"] = "wrSelect1 wrAdminFullWidthDD";
            return @__ctrl;
        }

        /// <summary>
        /// Label for the row with the HTML id ParameterValueInputRow, which holds the text value,
        /// the date picker and the yes/no select together.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlValueLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            ValueLbl = (System.Web.UI.HtmlControls.HtmlGenericControl)@__ctrl;
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__ctrl.ID = "ValueLbl";
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Value"));
            return @__ctrl;
        }

        /// <summary>
        /// Creates the text value input. NoTrim is set after the ID from the text true, as a markup
        /// attribute would be, not from a bool.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.adminwrappedinputctrl_ascx __BuildControlValueText() {
            global::ASP.adminwrappedinputctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.adminwrappedinputctrl_ascx();
            ValueText = (WebReports.UI.Controls.AdminWrappedInputCtrl)@__ctrl;
            global::System.Web.UI.UserControl @__ctrl1 = @__ctrl;
            @__ctrl1.InitializeAsUserControl(Page);
            global::ASP.adminwrappedinputctrl_ascx @__ctrl2 = @__ctrl;
            @__ctrl.ID = "ValueText";
            @__ctrl2.NoTrim = "true";
            return @__ctrl;
        }

        /// <summary>
        /// Label for the hidden-flag row.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlHiddenLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            HiddenLbl = (System.Web.UI.HtmlControls.HtmlGenericControl)@__ctrl;
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__ctrl.ID = "HiddenLbl";
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Hidden"));
            return @__ctrl;
        }

        /// <summary>
        /// Creates the hidden-flag select with the same classes as the type select; it too starts
        /// with no options.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlSelect __BuildControlIsHiddenDD() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            IsHiddenDD = @__ctrl;
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl1 = @__ctrl;
            @__ctrl.ID = "IsHiddenDD";
            @__ctrl1.Attributes["class"] = "wrSelect1 wrAdminFullWidthDD";
            return @__ctrl;
        }

        /// <summary>
        /// Label for the prompt text row.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlPromptTextLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            PromptTextLbl = (System.Web.UI.HtmlControls.HtmlGenericControl)@__ctrl;
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__ctrl.ID = "PromptTextLbl";
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Prompt Text"));
            return @__ctrl;
        }

        /// <summary>
        /// Creates the prompt text input with NoTrim set to the text true, the same way as the
        /// value input.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.adminwrappedinputctrl_ascx __BuildControlPromptText() {
            global::ASP.adminwrappedinputctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.adminwrappedinputctrl_ascx();
            PromptText = (WebReports.UI.Controls.AdminWrappedInputCtrl)@__ctrl;
            global::System.Web.UI.UserControl @__ctrl1 = @__ctrl;
            @__ctrl1.InitializeAsUserControl(Page);
            global::ASP.adminwrappedinputctrl_ascx @__ctrl2 = @__ctrl;
            @__ctrl.ID = "PromptText";
            @__ctrl2.NoTrim = "true";
            return @__ctrl;
        }

        /// <summary>
        /// Creates a span with no text that fills the label cell of the filter source row; unlike
        /// the other label spans, it has no literal child at build time.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminObjectParameterDropdownObject() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            AdminObjectParameterDropdownObject = (System.Web.UI.HtmlControls.HtmlGenericControl)@__ctrl;
            @__ctrl.ID = "AdminObjectParameterDropdownObject";
            return @__ctrl;
        }

        /// <summary>
        /// Creates the filter source select with classes wrLabel1, wrInputText and
        /// wrAdminFullWidthDD, a different class set from the other selects; it starts with no
        /// options.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlSelect __BuildControlAdminFilterSourceDD() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            AdminFilterSourceDD = @__ctrl;
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl1 = @__ctrl;
            @__ctrl.ID = "AdminFilterSourceDD";
            @__ctrl1.Attributes["class"] = "wrLabel1 wrInputText wrAdminFullWidthDD";
            return @__ctrl;
        }

        /// <summary>
        /// Creates the filter name editor. KeyString is set to name, while ParameterFields uses
        /// parameters, so the two instances of the same control type differ in both ID and key.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.admineditablemenuitemctrl_ascx __BuildControlAdminFilterNameCtrl() {
            global::ASP.admineditablemenuitemctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.admineditablemenuitemctrl_ascx();
            AdminFilterNameCtrl = (WebReports.UI.Controls.AdminEditableMenuItemCtrl)@__ctrl;
            global::System.Web.UI.UserControl @__ctrl1 = @__ctrl;
            @__ctrl1.InitializeAsUserControl(Page);
            global::ASP.admineditablemenuitemctrl_ascx @__ctrl2 = @__ctrl;
            @__ctrl.ID = "AdminFilterNameCtrl";
            @__ctrl2.KeyString = "name";
            return @__ctrl;
        }

        /// <summary>
        /// Creates the custom SQL button image from Images/SQL.png. The ID is set before Src and
        /// Alt here, the reverse of the close button, which makes no difference because all are
        /// plain property sets before the control is added.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlImage __BuildControlFilterCustomSQLBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            FilterCustomSQLBtn = (System.Web.UI.HtmlControls.HtmlImage)@__ctrl;
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl1 = @__ctrl;
            @__ctrl.ID = "FilterCustomSQLBtn";
            @__ctrl1.Src = "Images/SQL.png";
            @__ctrl.Alt = "";
            return @__ctrl;
        }

        /// <summary>
        /// Creates the delete image from Images/DeleteItem.png; it sits in its own wrapper div
        /// after the SQL button.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlImage __BuildControlObjectFilterDeleteBtn() {
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlImage();
            ObjectFilterDeleteBtn = (System.Web.UI.HtmlControls.HtmlImage)@__ctrl;
            global::System.Web.UI.HtmlControls.HtmlImage @__ctrl1 = @__ctrl;
            @__ctrl.ID = "ObjectFilterDeleteBtn";
            @__ctrl1.Src = "Images/DeleteItem.png";
            @__ctrl.Alt = "";
            return @__ctrl;
        }

        /// <summary>
        /// Label for the row with the HTML id ParameterDisplayValueDependencyRow, which holds the
        /// stored procedure parameter editor.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminParameterStoredProcParamsLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            AdminParameterStoredProcParamsLbl = (System.Web.UI.HtmlControls.HtmlGenericControl)@__ctrl;
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__ctrl.ID = "AdminParameterStoredProcParamsLbl";
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Stored Procedure Parameters"));
            return @__ctrl;
        }

        /// <summary>
        /// Creates the stored procedure parameter editor with KeyString parameters, the second
        /// instance of the editable menu item control in this tree.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.admineditablemenuitemctrl_ascx __BuildControlParameterFields() {
            global::ASP.admineditablemenuitemctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.admineditablemenuitemctrl_ascx();
            ParameterFields = (WebReports.UI.Controls.AdminEditableMenuItemCtrl)@__ctrl;
            global::System.Web.UI.UserControl @__ctrl1 = @__ctrl;
            @__ctrl1.InitializeAsUserControl(Page);
            global::ASP.admineditablemenuitemctrl_ascx @__ctrl2 = @__ctrl;
            @__ctrl.ID = "ParameterFields";
            @__ctrl2.KeyString = "parameters";
            return @__ctrl;
        }

        /// <summary>
        /// Label for the row with the HTML id ParameterValueFieldRow.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminParameterValueFieldLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            AdminParameterValueFieldLbl = (System.Web.UI.HtmlControls.HtmlGenericControl)@__ctrl;
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__ctrl.ID = "AdminParameterValueFieldLbl";
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Value Field"));
            return @__ctrl;
        }

        /// <summary>
        /// Creates the value field input, with NoTrim set to the text true.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.adminwrappedinputctrl_ascx __BuildControlValueField() {
            global::ASP.adminwrappedinputctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.adminwrappedinputctrl_ascx();
            ValueField = (WebReports.UI.Controls.AdminWrappedInputCtrl)@__ctrl;
            global::System.Web.UI.UserControl @__ctrl1 = @__ctrl;
            @__ctrl1.InitializeAsUserControl(Page);
            global::ASP.adminwrappedinputctrl_ascx @__ctrl2 = @__ctrl;
            @__ctrl.ID = "ValueField";
            @__ctrl2.NoTrim = "true";
            return @__ctrl;
        }

        /// <summary>
        /// Label for the row with the HTML id ParameterDisplayValueFieldRow.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlAdminParameterDisplayValueFieldLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            AdminParameterDisplayValueFieldLbl = (System.Web.UI.HtmlControls.HtmlGenericControl)@__ctrl;
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__ctrl.ID = "AdminParameterDisplayValueFieldLbl";
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Display Value Field"));
            return @__ctrl;
        }

        /// <summary>
        /// Creates the display value field input, with NoTrim set to the text true.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private global::ASP.adminwrappedinputctrl_ascx __BuildControlDisplayValueField() {
            global::ASP.adminwrappedinputctrl_ascx @__ctrl;
            @__ctrl = new global::ASP.adminwrappedinputctrl_ascx();
            DisplayValueField = (WebReports.UI.Controls.AdminWrappedInputCtrl)@__ctrl;
            global::System.Web.UI.UserControl @__ctrl1 = @__ctrl;
            @__ctrl1.InitializeAsUserControl(Page);
            global::ASP.adminwrappedinputctrl_ascx @__ctrl2 = @__ctrl;
            @__ctrl.ID = "DisplayValueField";
            @__ctrl2.NoTrim = "true";
            return @__ctrl;
        }

        /// <summary>
        /// Label for the row with the HTML id ParameterDisplayValueTypeRow, the last row of the
        /// table.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlDisplayTypeLbl() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("span");
            DisplayTypeLbl = (System.Web.UI.HtmlControls.HtmlGenericControl)@__ctrl;
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__ctrl.ID = "DisplayTypeLbl";
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("Display Value Type"));
            return @__ctrl;
        }

        /// <summary>
        /// Creates the display type select with the same classes as the type and hidden-flag
        /// selects; no options are added here.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlSelect __BuildControlParameterDisplayTypeDD() {
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlSelect();
            ParameterDisplayTypeDD = @__ctrl;
            global::System.Web.UI.HtmlControls.HtmlSelect @__ctrl1 = @__ctrl;
            @__ctrl.ID = "ParameterDisplayTypeDD";
            @__ctrl1.Attributes["class"] = "wrSelect1 wrAdminFullWidthDD";
            return @__ctrl;
        }

        /// <summary>
        /// Assembles the whole editor. CtrlWrapper holds, in order, the hidden SQL container, the
        /// close image and one table; the table rows are name, type, value, hidden, prompt text,
        /// filter source, stored procedure parameters, value field, display value field and display
        /// value type. Each row's label goes in a cell with wrAdminLabelCell and its input in the
        /// next cell.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private System.Web.UI.HtmlControls.HtmlGenericControl __BuildControlCtrlWrapper() {
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl;
            @__ctrl = new global::System.Web.UI.HtmlControls.HtmlGenericControl("div");
            CtrlWrapper = (System.Web.UI.HtmlControls.HtmlGenericControl)@__ctrl;
            global::System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1 = @__ctrl;
            @__ctrl.ID = "CtrlWrapper";
            // position:relative makes this div the reference box for any absolutely positioned
            // descendant; margin-bottom spaces it from what follows.
            @__ctrl1.Attributes.CssStyle.Value = "position:relative; margin-bottom:10px;";
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl1));
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl2;
            @__ctrl2 = this.__BuildControlFilterSQLContainer();
            @__parser.AddParsedSubObject(@__ctrl2);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t"));
            System.Web.UI.HtmlControls.HtmlImage @__ctrl3;
            @__ctrl3 = this.__BuildControlCloseBtn();
            @__parser.AddParsedSubObject(@__ctrl3);
            // Opens the table at full width and its header row, whose single cell spans both
            // columns to hold the title.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t<table class=\"wrAdminGeneralCtrlDiv\" style=\"width:100%;\">\r\n        <tr" +
                    " class=\"wrAdminHeaderRow\">\r\n            <td class=\"wrAdminHeaderCell\" colspa" +
                    "n=\"2\">"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl4;
            @__ctrl4 = this.__BuildControlNewParameterTitle();
            @__parser.AddParsedSubObject(@__ctrl4);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n        </tr>\r\n        <tr class=\"wrAdminTableRow\">\r\n            <td cl" +
                    "ass=\"wrAdminTableCell wrAdminLabelCell\">"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl5;
            @__ctrl5 = this.__BuildControlNameLbl();
            @__parser.AddParsedSubObject(@__ctrl5);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n            <td class=\"wrAdminTableCell\">\r\n\t\t\t    "));
            global::ASP.adminwrappedinputctrl_ascx @__ctrl6;
            @__ctrl6 = this.__BuildControlNameString();
            @__parser.AddParsedSubObject(@__ctrl6);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t</td>\r\n        </tr>\r\n\t\t<tr class=\"wrAdminTableRow\">\r\n     " +
                    "       <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl7;
            @__ctrl7 = this.__BuildControlTypeLbl();
            @__parser.AddParsedSubObject(@__ctrl7);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n            <td class=\"wrAdminTableCell  wrAdminDDWrapper\">\r\n\t\t\t    "));
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl8;
            @__ctrl8 = this.__BuildControlParameterTypeDD();
            @__parser.AddParsedSubObject(@__ctrl8);
            // The row ids here and below are plain HTML attributes in literals, not server
            // controls, so no field in this class refers to those rows.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t</td>\r\n        </tr>\r\n\t\t<tr class=\"wrAdminTableRow\" id=\"Pa" +
                    "rameterValueInputRow\">\r\n            <td class=\"wrAdminTableCell wrAdminLabelC" +
                    "ell\">"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl9;
            @__ctrl9 = this.__BuildControlValueLbl();
            @__parser.AddParsedSubObject(@__ctrl9);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n            <td class=\"wrAdminTableCell\">\r\n\t\t\t    "));
            global::ASP.adminwrappedinputctrl_ascx @__ctrl10;
            @__ctrl10 = this.__BuildControlValueText();
            @__parser.AddParsedSubObject(@__ctrl10);
            // The date picker and the yes/no list show in place of the text value for date and boolean parameters.
            this.ParameterDatePicker = new global::ASP.datetimeeditctrl_ascx();
            // As in the builder methods, InitializeAsUserControl runs before the ID is set and
            // before the control is added to the tree.
            this.ParameterDatePicker.InitializeAsUserControl(this.Page);
            this.ParameterDatePicker.ID = "ParameterDatePicker";
            @__parser.AddParsedSubObject(this.ParameterDatePicker);
            // The yes/no select gets no class attribute and no options here, unlike the other
            // selects in the table.
            this.ParameterBooleanValueDD = new System.Web.UI.HtmlControls.HtmlSelect();
            this.ParameterBooleanValueDD.ID = "ParameterBooleanValueDD";
            // The text value, the date picker and this select end up in the same table cell in
            // that order, with no literal between them.
            @__parser.AddParsedSubObject(this.ParameterBooleanValueDD);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t    </td>\r\n        </tr>\r\n\t\t<tr class=\"wrAdminTableRow\">\r\n  " +
                    "          <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl11;
            @__ctrl11 = this.__BuildControlHiddenLbl();
            @__parser.AddParsedSubObject(@__ctrl11);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n            <td class=\"wrAdminTableCell wrAdminDDWrapper\">\r\n\t\t\t    "));
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl12;
            @__ctrl12 = this.__BuildControlIsHiddenDD();
            @__parser.AddParsedSubObject(@__ctrl12);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t</td>\r\n        </tr>\t\t\t\t\t\r\n\t\t<tr class=\"wrAdminTableRow" +
                    "\">\r\n            <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl13;
            @__ctrl13 = this.__BuildControlPromptTextLbl();
            @__parser.AddParsedSubObject(@__ctrl13);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n            <td class=\"wrAdminTableCell\">\r\n\t\t\t    "));
            global::ASP.adminwrappedinputctrl_ascx @__ctrl14;
            @__ctrl14 = this.__BuildControlPromptText();
            @__parser.AddParsedSubObject(@__ctrl14);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t    </td>\r\n        </tr>\r\n\t\t<tr class=\"wrAdminTableRow\">\r\n    " +
                    "        <td class=\"wrAdminTableCell wrAdminLabelCell\">"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl15;
            @__ctrl15 = this.__BuildControlAdminObjectParameterDropdownObject();
            @__parser.AddParsedSubObject(@__ctrl15);
            // The filter row's input cell nests a wrapper div with four inner divs: source select,
            // filter name editor, custom SQL button and delete button. The wrapper divs are plain
            // HTML, so only the controls inside them are server controls.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n            <td class=\"wrAdminTableCell\">\r\n\t\t\t\t<div class=\"wrAdminObject" +
                    "ContainerAndButtonWrapper\" id=\"AdminFilterObjectContainerAndButtonWrapper\">\r" +
                    "\n\t\t\t\t\t<div id=\"AdminFilterSourceDDWrapper\" class=\"wrAdminSourceDDWrapper\">\r" +
                    "\n\t\t\t\t\t\t"));
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl16;
            @__ctrl16 = this.__BuildControlAdminFilterSourceDD();
            @__parser.AddParsedSubObject(@__ctrl16);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t</" +
                    "div>\r\n\t\t\t\t\t<div id=\"FilterNameStringWrapper\" class=\"wrAdminObjectContain" +
                    "erWrapper2\">\r\n\t\t\t\t\t\t"));
            global::ASP.admineditablemenuitemctrl_ascx @__ctrl17;
            @__ctrl17 = this.__BuildControlAdminFilterNameCtrl();
            @__parser.AddParsedSubObject(@__ctrl17);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t</div>\r\n\t\t\t\t\t<div id=\"EditFilterSQLBtnWrapper\" class=\"wrAdmin" +
                    "ObjectButtonWrapper2\">\r\n\t\t\t\t\t\t"));
            System.Web.UI.HtmlControls.HtmlImage @__ctrl18;
            @__ctrl18 = this.__BuildControlFilterCustomSQLBtn();
            @__parser.AddParsedSubObject(@__ctrl18);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t</div>\r\n\t\t\t\t\t<div id=\"ObjectFilterDeleteBtnWrapper\" class=\"wrAdmin" +
                    "ObjectButtonWrapper\">\r\n\t\t\t\t\t\t"));
            System.Web.UI.HtmlControls.HtmlImage @__ctrl19;
            @__ctrl19 = this.__BuildControlObjectFilterDeleteBtn();
            @__parser.AddParsedSubObject(@__ctrl19);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t\t\t</div>\r\n\t\t\t\t</div>\r\n\t\t\t</td>\r\n        </tr>\r\n\t\t<tr class" +
                    "=\"wrAdminTableRow\" id=\"ParameterDisplayValueDependencyRow\">\r\n            <td " +
                    "class=\"wrAdminTableCell wrAdminLabelCell\">"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl20;
            @__ctrl20 = this.__BuildControlAdminParameterStoredProcParamsLbl();
            @__parser.AddParsedSubObject(@__ctrl20);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n            <td class=\"wrAdminTableCell\">\r\n\t\t\t\t"));
            global::ASP.admineditablemenuitemctrl_ascx @__ctrl21;
            @__ctrl21 = this.__BuildControlParameterFields();
            @__parser.AddParsedSubObject(@__ctrl21);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t    </td>\r\n        </tr>\r\n\t\t<tr class=\"wrAdminTableRow\" " +
                    "id=\"ParameterValueFieldRow\">\r\n            <td class=\"wrAdminTableCell wrAdminL" +
                    "abelCell\">"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl22;
            @__ctrl22 = this.__BuildControlAdminParameterValueFieldLbl();
            @__parser.AddParsedSubObject(@__ctrl22);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n            <td class=\"wrAdminTableCell\">\r\n\t\t\t    "));
            global::ASP.adminwrappedinputctrl_ascx @__ctrl23;
            @__ctrl23 = this.__BuildControlValueField();
            @__parser.AddParsedSubObject(@__ctrl23);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t    </td>\r\n        </tr>\r\n\t\t<tr class=\"wrAdminTableRow\" i" +
                    "d=\"ParameterDisplayValueFieldRow\">\r\n            <td class=\"wrAdminTableCell wr" +
                    "AdminLabelCell\">"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl24;
            @__ctrl24 = this.__BuildControlAdminParameterDisplayValueFieldLbl();
            @__parser.AddParsedSubObject(@__ctrl24);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n            <td class=\"wrAdminTableCell\">\r\n\t\t\t    "));
            global::ASP.adminwrappedinputctrl_ascx @__ctrl25;
            @__ctrl25 = this.__BuildControlDisplayValueField();
            @__parser.AddParsedSubObject(@__ctrl25);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t    </td>\r\n        </tr>\r\n\t\t<tr class=\"wrAdminTableRow\" i" +
                    "d=\"ParameterDisplayValueTypeRow\">\r\n            <td class=\"wrAdminTableCell wr" +
                    "AdminLabelCell\">"));
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl26;
            @__ctrl26 = this.__BuildControlDisplayTypeLbl();
            @__parser.AddParsedSubObject(@__ctrl26);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("</td>\r\n            <td class=\"wrAdminTableCell  wrAdminDDWrapper\">\r" +
                    "\n\t\t\t    "));
            System.Web.UI.HtmlControls.HtmlSelect @__ctrl27;
            @__ctrl27 = this.__BuildControlParameterDisplayTypeDD();
            @__parser.AddParsedSubObject(@__ctrl27);
            // Closes the display type cell, its row and the table; nothing else is added to
            // CtrlWrapper after this literal.
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n\t\t\t</td>\r\n        </tr>\r\n   </table>\r\n"));
            return @__ctrl;
        }

        /// <summary>
        /// Adds CtrlWrapper and a trailing newline literal as the only children of this control, so
        /// every other server control reaches the page through CtrlWrapper.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode()]
        private void __BuildControlTree(global::ASP.adminparameterctrl_ascx @__ctrl) {
            System.Web.UI.HtmlControls.HtmlGenericControl @__ctrl1;
            @__ctrl1 = this.__BuildControlCtrlWrapper();
            global::System.Web.UI.IParserAccessor @__parser = ((global::System.Web.UI.IParserAccessor)(@__ctrl));
            @__parser.AddParsedSubObject(@__ctrl1);
            @__parser.AddParsedSubObject(new System.Web.UI.LiteralControl("\r\n"));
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
