namespace ASP {
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    
    
    /// <summary>
    ///admindataobjectctrl_ascx 类。
    ///</summary>
    public class admindataobjectctrl_ascx : global::WebReports.UI.Controls.AdminDataObjectCtrl {
        
        /// <summary>
        /// AdminObjectsDescriptionLbl 控件。
        /// </summary>
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl AdminObjectsDescriptionLbl;
        
        public admindataobjectctrl_ascx() {
            base.AppRelativeVirtualPath = "~/AdminDataObjectCtrl.ascx";
        }
        
        protected override void FrameworkInitialize() {
            base.FrameworkInitialize();
            BuildControlTree();
            // the controls of the code-behind that this compiled version does not build
            AdminMarkup.Fields(this, typeof(global::WebReports.UI.Controls.AdminDataObjectCtrl));
        }
        
        private void BuildControlTree() {
            IParserAccessor parser = this;
            AddChild(parser, null, BuildCtrlWrapper());
            parser.AddParsedSubObject(new LiteralControl("\r\n\r\n"));
        }
        
        private HtmlGenericControl BuildCtrlWrapper() {
            HtmlGenericControl wrapper = new HtmlGenericControl("div");
            CtrlWrapper = wrapper;
            ((IAttributeAccessor)wrapper).SetAttribute("style", "position:relative; margin-bottom:10px;");
            wrapper.ID = "CtrlWrapper";
            IParserAccessor parser = wrapper;
            
            SQLContainer = CreateElement("div", "SQLContainer", "style", "display:none;");
            AddChild(parser, "\r\n\t", SQLContainer);
            
            FilterSQLContainer = CreateElement("div", "FilterSQLContainer", "style", "display:none;");
            AddChild(parser, "\r\n\t", FilterSQLContainer);
            
            HtmlImage closeBtn = CreateImage("CloseBtn", "Images/CloseButtonSmall.png");
            ((IAttributeAccessor)closeBtn).SetAttribute("class", "wrAdminItemCloseBtn");
            CloseBtn = closeBtn;
            AddChild(parser, "\r\n\t", closeBtn);
            
            NewDataObjectTitle = CreateLabel("NewDataObjectTitle", "New Data Object");
            AddChild(parser, "\r\n\t\t<table class=\"wrAdminGeneralCtrlDiv\" style=\"width:100%;\">\r\n        <tr class=\"wrAdminHeaderRow\">\r\n\t\t\t<td class=\"wrAdminHeaderCell\" colspan=\"2\">", NewDataObjectTitle);
            
            NameLbl = CreateLabel("NameLbl", "Name");
            AddChild(parser, "</td>\r\n        </tr>\r\n        <tr class=\"wrAdminTableRow\">\r\n            <td class=\"wrAdminTableCell wrAdminLabelCell\">", NameLbl);
            
            SourceNameDD = CreateDropDown("SourceNameDD");
            AddChild(parser, "</td>\r\n            <td class=\"wrAdminTableCell\">\r\n\t\t\t\t<div class=\"wrAdminObjectContainerAndButtonWrapper\" id=\"AdminObjectContainerAndButtonWrapper\">\r\n\t\t\t\t\t<div id=\"SourceDDWrapper\" class=\"wrAdminSourceDDWrapper\">\r\n\t\t\t\t\t\t", SourceNameDD);
            
            admineditablemenuitemctrl_ascx nameString = CreateMenuItemCtrl("NameString", "name");
            NameString = nameString;
            AddChild(parser, "\r\n\t\t\t\t\t</div>\r\n\t\t\t\t\t<div id=\"NameStringWrapper\" class=\"wrAdminObjectContainerWrapper\">\r\n\t\t\t\t\t\t", nameString);
            
            CustomSQLBtn = CreateImage("CustomSQLBtn", "Images/SQL.png");
            AddChild(parser, "\r\n\t\t\t\t\t</div>\r\n\t\t\t\t\t<div id=\"EditSQLBtnWrapper\" class=\"wrAdminObjectButtonWrapper\">\r\n\t\t\t\t\t\t", CustomSQLBtn);
            
            AdminObjectsAliasLbl = CreateLabel("AdminObjectsAliasLbl", "Alias");
            AddChild(parser, "\r\n\t\t\t\t\t</div>\r\n\t\t\t\t</div>\r\n\t\t\t</td>\r\n        </tr>\r\n        <tr class=\"wrAdminTableRow\">\r\n            <td class=\"wrAdminTableCell wrAdminLabelCell\">", AdminObjectsAliasLbl);
            
            adminwrappedinputctrl_ascx aliasInput = CreateWrappedInputCtrl("AliasInput");
            AliasInput = aliasInput;
            AddChild(parser, "</td>\r\n            <td class=\"wrAdminTableCell\">\r\n\t\t\t\t", aliasInput);
            
            AdminObjectsKeyFields = CreateLabel("AdminObjectsKeyFields", "Columns");
            AddChild(parser, "\r\n\t\t\t</td>\r\n        </tr>\r\n\t    <tr class=\"wrAdminTableRow\">\r\n\t\t\t<td class=\"wrAdminTableCell wrAdminLabelCell\">", AdminObjectsKeyFields);
            
            admineditablemenuitemctrl_ascx keyFields = CreateMenuItemCtrl("KeyFields", "keys");
            KeyFields = keyFields;
            AddChild(parser, "</td>\r\n\t\t\t<td class=\"wrAdminTableCell\">\r\n\t\t\t\t", keyFields);
            
            AdminObjectsCategoryLbl = CreateLabel("AdminObjectsCategoryLbl", "Category");
            AddChild(parser, "\r\n\t\t\t</td>\r\n        </tr>\r\n        <tr class=\"wrAdminTableRow\">\r\n            <td class=\"wrAdminTableCell wrAdminLabelCell\">", AdminObjectsCategoryLbl);
            
            adminwrappedinputctrl_ascx categoryInput = CreateWrappedInputCtrl("CategoryInput");
            CategoryInput = categoryInput;
            AddChild(parser, "</td>\r\n            <td class=\"wrAdminTableCell\">\r\n\t\t\t\t", categoryInput);
            
            AdminObjectsIdLbl = CreateLabel("AdminObjectsIdLbl", "Category");
            AddChild(parser, "\r\n\t\t\t</td>\r\n        </tr>\r\n        <tr class=\"wrAdminTableRow\">\r\n            <td class=\"wrAdminTableCell wrAdminLabelCell\">", AdminObjectsIdLbl);
            
            adminwrappedinputctrl_ascx idInput = CreateWrappedInputCtrl("IdInput");
            IdInput = idInput;
            AddChild(parser, "</td>\r\n            <td class=\"wrAdminTableCell\">\r\n\t\t\t\t", idInput);
            
            AdminObjectsParametersLbl = CreateLabel("AdminObjectsParametersLbl", "Parameters");
            AddChild(parser, "\r\n\t\t\t</td>\r\n        </tr>\r\n\t\t<tr class=\"wrAdminTableRow\">\r\n            <td class=\"wrAdminTableCell wrAdminLabelCell\">", AdminObjectsParametersLbl);
            
            admineditablemenuitemctrl_ascx parameterFields = CreateMenuItemCtrl("ParameterFields", "parameters");
            ParameterFields = parameterFields;
            AddChild(parser, "</td>\r\n            <td class=\"wrAdminTableCell\">\r\n\t\t\t\t", parameterFields);
            
            AdminObjectsTenantColumns = CreateLabel("AdminObjectsTenantColumns", "Tenant Columns");
            AddChild(parser, "\r\n\t\t\t</td>\r\n        </tr>\r\n\t\t<tr class=\"wrAdminTableRow\">\r\n            <td class=\"wrAdminTableCell wrAdminLabelCell\">", AdminObjectsTenantColumns);
            
            admineditablemenuitemctrl_ascx tenantFields = CreateMenuItemCtrl("TenantFields", "tenants");
            TenantFields = tenantFields;
            AddChild(parser, "</td>\r\n            <td class=\"wrAdminTableCell\">\r\n\t\t\t\t", tenantFields);
            
            AdminObjectsDescriptionLbl = CreateLabel("AdminObjectsDescriptionLbl", "Description");
            AddChild(parser, "\r\n\t\t\t</td>\r\n        </tr>\r\n\t\t<tr class=\"wrAdminTableRow\">\r\n\t\t<td class=\"wrAdminTableCell wrAdminLabelCell\">", AdminObjectsDescriptionLbl);
            
            adminwrappedinputctrl_ascx descriptionInput = CreateWrappedInputCtrl("ObjectDescriptionInput");
            ObjectDescriptionInput = descriptionInput;
            AddChild(parser, "</td>\r\n\t\t<td class=\"wrAdminTableCell\">\r\n\t\t\t", descriptionInput);
            
            AdminObjectsColumnMetadata = CreateLabel("AdminObjectsColumnMetadata", "Column Metadata");
            AddChild(parser, "\r\n\t\t</td>\r\n\t\t</tr>\r\n\t\t<tr class=\"wrAdminTableRow\">\r\n            <td class=\"wrAdminTableCell wrAdminLabelCell\">", AdminObjectsColumnMetadata);
            
            MetadataStringWrapper = CreateElement("div", "MetadataStringWrapper", "class", "wrAdminObjectContainerWrapper wrAdminObjectMetadataText wrLabel1");
            AddChild(parser, "</td>\r\n            <td class=\"wrAdminTableCell wrAdminObjectMetadataImageWrapper\">\r\n\t\t\t\t<div class=\"wrAdminObjectContainerAndButtonWrapper wrAdminObjectMetadataWrapper\" id=\"MetadataButtonWrapper\">\r\n\t\t\t\t\t", MetadataStringWrapper);
            
            MetadataBtn = CreateImage("MetadataBtn", "Images/Metadata.png");
            AddChild(parser, "\r\n\t\t\t\t\t<div id=\"MetadataBtnWrapper\" class=\"wrAdminObjectButtonWrapper\">\r\n\t\t\t\t\t\t", MetadataBtn);
            
            AdminObjectSchemaAccessType = CreateLabel("AdminObjectSchemaAccessType", "Schema Access Type");
            AddChild(parser, "\r\n\t\t\t\t\t</div>\r\n\t\t\t\t</div>\r\n\t\t\t</td>\r\n        </tr>\r\n\t\t<tr class=\"wrAdminTableRow\">\r\n            <td class=\"wrAdminTableCell wrAdminLabelCell\">", AdminObjectSchemaAccessType);
            
            SchemaAccessDD = CreateDropDown("SchemaAccessDD");
            AddChild(parser, "</td>\r\n            <td class=\"wrAdminTableCell\">\r\n\t\t\t\t", SchemaAccessDD);
            
            AdminObjectFilterDropdownObject = CreateLabel("AdminObjectFilterDropdownObject", null);
            AddChild(parser, "\r\n\t\t\t</td>\r\n        </tr>\r\n        <tr class=\"wrAdminTableRow\">\r\n            <td class=\"wrAdminTableCell wrAdminLabelCell\">", AdminObjectFilterDropdownObject);
            
            AdminFilterSourceDD = CreateDropDown("AdminFilterSourceDD");
            AddChild(parser, "</td>\r\n            <td class=\"wrAdminTableCell\">\r\n\t\t\t\t<div class=\"wrAdminObjectContainerAndButtonWrapper\" id=\"AdminFilterObjectContainerAndButtonWrapper\">\r\n\t\t\t\t\t<div id=\"AdminFilterSourceDDWrapper\" class=\"wrAdminSourceDDWrapper\">\r\n\t\t\t\t\t\t", AdminFilterSourceDD);
            
            admineditablemenuitemctrl_ascx filterNameCtrl = CreateMenuItemCtrl("AdminFilterNameCtrl", "name");
            AdminFilterNameCtrl = filterNameCtrl;
            AddChild(parser, "\r\n\t\t\t\t\t</div>\r\n\t\t\t\t\t<div id=\"FilterNameStringWrapper\" class=\"wrAdminObjectContainerWrapper2\">\r\n\t\t\t\t\t\t", filterNameCtrl);
            
            FilterCustomSQLBtn = CreateImage("FilterCustomSQLBtn", "Images/SQL.png");
            AddChild(parser, "\r\n\t\t\t\t\t</div>\r\n\t\t\t\t\t<div id=\"EditFilterSQLBtnWrapper\" class=\"wrAdminObjectButtonWrapper2\">\r\n\t\t\t\t\t\t", FilterCustomSQLBtn);
            
            ObjectFilterDeleteBtn = CreateImage("ObjectFilterDeleteBtn", "Images/DeleteItem.png");
            AddChild(parser, "\r\n\t\t\t\t\t</div>\r\n\t\t\t\t\t<div id=\"ObjectFilterDeleteBtnWrapper\" class=\"wrAdminObjectButtonWrapper\">\r\n\t\t\t\t\t\t", ObjectFilterDeleteBtn);
            
            parser.AddParsedSubObject(new LiteralControl("\r\n\t\t\t\t\t</div>\r\n\t\t\t\t</div>\r\n\t\t\t</td>\r\n        </tr>\r\n\t</table>\r\n"));
            return wrapper;
        }
        
        private static void AddChild(IParserAccessor parser, string leadingText, object control) {
            if (leadingText != null) {
                parser.AddParsedSubObject(new LiteralControl(leadingText));
            }
            parser.AddParsedSubObject(control);
        }
        
        private static HtmlGenericControl CreateElement(string tagName, string id, string attributeName, string attributeValue) {
            HtmlGenericControl element = new HtmlGenericControl(tagName);
            element.ID = id;
            ((IAttributeAccessor)element).SetAttribute(attributeName, attributeValue);
            return element;
        }
        
        private static HtmlGenericControl CreateLabel(string id, string text) {
            HtmlGenericControl label = new HtmlGenericControl("span");
            label.ID = id;
            if (text != null) {
                ((IParserAccessor)label).AddParsedSubObject(new LiteralControl(text));
            }
            return label;
        }
        
        private static HtmlImage CreateImage(string id, string src) {
            HtmlImage image = new HtmlImage();
            image.ID = id;
            image.Src = src;
            image.Alt = "";
            return image;
        }
        
        private static HtmlSelect CreateDropDown(string id) {
            HtmlSelect dropDown = new HtmlSelect();
            dropDown.ID = id;
            ((IAttributeAccessor)dropDown).SetAttribute("class", "wrLabel1 wrInputText wrAdminFullWidthDD");
            return dropDown;
        }
        
        private admineditablemenuitemctrl_ascx CreateMenuItemCtrl(string id, string keyString) {
            admineditablemenuitemctrl_ascx control = new admineditablemenuitemctrl_ascx();
            ((UserControl)control).InitializeAsUserControl(this.Page);
            ((Control)control).ID = id;
            control.KeyString = keyString;
            return control;
        }
        
        private adminwrappedinputctrl_ascx CreateWrappedInputCtrl(string id) {
            adminwrappedinputctrl_ascx control = new adminwrappedinputctrl_ascx();
            ((UserControl)control).InitializeAsUserControl(this.Page);
            ((Control)control).ID = id;
            return control;
        }
    }
}
