namespace WebReports.UI.Controls
{
    public partial class AdminDataObjectCtrl
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl CtrlWrapper;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl SQLContainer;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl FilterSQLContainer;
        protected global::System.Web.UI.HtmlControls.HtmlImage CloseBtn;
        protected global::System.Web.UI.HtmlControls.HtmlTable DataObjectTable;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl NewDataObjectTitle;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow ObjectNameRow;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl NameLbl;
        protected global::System.Web.UI.HtmlControls.HtmlSelect SourceNameDD;
        protected AdminEditableMenuItemCtrl NameString;
        protected global::System.Web.UI.HtmlControls.HtmlImage CustomSQLBtn;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow AliasInputRow;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl AdminObjectsAliasLbl;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl AliasInputContainer;
        protected AdminWrappedInputCtrl AliasInput;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow KeyFieldsRow;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl AdminObjectsKeyFields;
        protected AdminEditableMenuItemCtrl KeyFields;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow CategoryRow;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl AdminObjectsCategoryLbl;
        protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox InheritCategory;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl AdminCloneInheritCategoryLbl;
        protected AdminWrappedInputCtrl CategoryInput;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl AdminObjectsIdLbl;
        protected AdminWrappedInputCtrl IdInput;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow ParameterFieldsRow;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl AdminObjectsParametersLbl;
        protected AdminEditableMenuItemCtrl ParameterFields;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow TenantFieldsRow;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl AdminObjectsTenantColumns;
        protected AdminEditableMenuItemCtrl TenantFields;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow DescriptionRow;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl AdminObjectsDescriptionLbl;
        protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox InheritDescription;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl AdminCloneInheritDescriptionLbl;
        protected AdminWrappedInputCtrl ObjectDescriptionInput;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow MetaDataRow;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl AdminObjectsColumnMetadata;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl MetadataStringWrapper;
        protected global::System.Web.UI.HtmlControls.HtmlImage MetadataBtn;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow SchemaAccessRow;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl AdminObjectSchemaAccessType;
        protected global::System.Web.UI.HtmlControls.HtmlSelect SchemaAccessDD;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow FilterDropdownObjectRow;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl AdminObjectFilterDropdownObject;
        protected global::System.Web.UI.HtmlControls.HtmlSelect AdminFilterSourceDD;
        protected AdminEditableMenuItemCtrl AdminFilterNameCtrl;
        protected global::System.Web.UI.HtmlControls.HtmlImage FilterCustomSQLBtn;
        protected global::System.Web.UI.HtmlControls.HtmlImage ObjectFilterDeleteBtn;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow SuppressSortFilterRow;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl AdminObjectSuppressSortFilter;
        protected global::System.Web.UI.HtmlControls.HtmlSelect SuppressSortFilterDD;
    }
}
