/*
 * Backs an admin control that edits column metadata for one data object. LoadCallback, an Ajax
 * entry point, loads the control and hands it the session PageInfo. LoadData then fills the column
 * tree, the dropdowns and the metadata grid, and the control is rendered as the response.
 * ReadSchemaCallback instead reads column names and types from the data source and returns them as
 * plain data. Both methods apply the incoming parcel to a copy of the setup's entities through
 * AdminDataObjectCtrlManager and put the saved collection back in a finally block. The small
 * classes at the end carry column data between the page script and these callbacks.
 */
using System;
using System.Data.Linq;
using WebReports.Ajax;
using WebReports.Api.Common;
using WebReports.Api.Data;
using WebReports.Api.Reports;
using WebReports.UI.Callbacks.Data;

namespace WebReports.UI.Controls
{
    public class AdminDataDiscoverySaveManager
    {
        private PageInfo pageInfo;

        public AdminDataDiscoverySaveManager(PageInfo pageInfo)
        {
            this.pageInfo = pageInfo;
        }

        public void SaveData(UI.Client.ClientMetadataRequestParcel objectInfo)
        {
            DiscoveryObjectResponseParcel response = new DiscoveryObjectResponseParcel();
        }
    }

    public class AdminDataObjectColumnMetadataCtrl : System.Web.UI.UserControl
    {
        /// <summary>
        /// Written only through the PageInfo property. GetListItem and LoadData read it, so it has
        /// to be set before LoadData runs, as LoadCallback does.
        /// </summary>
        PageInfo pageInfo;

        /// <summary>
        /// Server-side handles for the elements in the control's markup. TypeDD, VisibleDD,
        /// SortableDD and FilterableDD start empty and get their options from the Setup methods
        /// inside LoadData.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlGenericControl MainDiv;
        protected System.Web.UI.HtmlControls.HtmlGenericControl AdminColumnMetadataSelectColumnsLbl;
        protected SplitterCtrl AdminColumnMetadataSplitter;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ColumnsTreeDiv;
        protected TreeCtrl ColumnsTree;
        protected ImageBtn AddNewBtn;
        protected ImageBtn AddBtn;
        protected ImageBtn ReadSchemaBtn;
        protected System.Web.UI.HtmlControls.HtmlImage FilterHelpBtn;
        protected GridCtrl MetadataGrid;
        protected System.Web.UI.HtmlControls.HtmlGenericControl ColumnMetadataEditArea;
        protected System.Web.UI.HtmlControls.HtmlGenericControl AdminColumnMetadataTypeLbl;
        protected System.Web.UI.HtmlControls.HtmlSelect TypeDD;
        protected System.Web.UI.HtmlControls.HtmlGenericControl AdminColumnMetadataFilterableLbl;
        protected System.Web.UI.HtmlControls.HtmlSelect FilterableDD;
        protected System.Web.UI.HtmlControls.HtmlGenericControl AdminColumnMetadataSortableLbl;
        protected System.Web.UI.HtmlControls.HtmlSelect SortableDD;
        protected System.Web.UI.HtmlControls.HtmlGenericControl AdminColumnMetadataVisibleLbl;
        protected System.Web.UI.HtmlControls.HtmlSelect VisibleDD;
        protected System.Web.UI.HtmlControls.HtmlGenericControl AdminColumnMetadataColumnAlias;
        protected System.Web.UI.HtmlControls.HtmlInputText ColumnNameInput;
        protected System.Web.UI.HtmlControls.HtmlGenericControl AdminColumnMetadataDescription;
        protected System.Web.UI.HtmlControls.HtmlInputText ColumnDescriptionInput;
        protected System.Web.UI.HtmlControls.HtmlGenericControl MetadataRightMidContainer;
        protected System.Web.UI.HtmlControls.HtmlGenericControl AdminColumnMetadataColumnValue;
        protected System.Web.UI.HtmlControls.HtmlInputText ColumnValueTB;
        protected System.Web.UI.HtmlControls.HtmlGenericControl AdminColumnMetadataColumnSortAndGroupByValue;
        protected System.Web.UI.HtmlControls.HtmlInputText SortAndGroupByTB;
        protected System.Web.UI.HtmlControls.HtmlGenericControl MetadataRightLowerContainer;
        protected System.Web.UI.HtmlControls.HtmlGenericControl AdminColumnMetadataDateFormat;
        protected System.Web.UI.HtmlControls.HtmlInputText DateFormatTB;
        protected System.Web.UI.HtmlControls.HtmlGenericControl NewColumnDialog;
        protected System.Web.UI.HtmlControls.HtmlGenericControl AdminColumnMetadataNewColumnId;
        protected System.Web.UI.HtmlControls.HtmlInputText NewColumnTB;

        /// <summary>
        /// Registers the control's client script by name each time the control loads.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, new string[] { "AdminDataObjectColumnMetadataCtrl" }, false);
        }

        /// <summary>
        /// This property can be set but not read. It is the only way pageInfo gets a value.
        /// </summary>
        public PageInfo PageInfo
        {
            set
            {
                this.pageInfo = value;
            }
        }

        /// <summary>
        /// Same as the three-argument overload, with the item left unselected.
        /// </summary>
        private System.Web.UI.WebControls.ListItem GetListItem(string langId, string engId)
        {
            return (GetListItem(langId, engId, false));
        }

        /// <summary>
        /// The option value is always engId, so the client sees the same ids in every language.
        /// Only the shown text and tooltip come from the language entry. For example, (null, "")
        /// gives an item with empty text, value and title. A non-null langId needs the language
        /// dictionary, which LoadData loads before any Setup method runs.
        /// </summary>
        private System.Web.UI.WebControls.ListItem GetListItem(string langId, string engId, bool setSelected)
        {
            string text = engId;
            string tooltip = "";
            if (langId != null)
            {
                LanguageInfo language = pageInfo.LanguageDict.GetInfo(langId, false);
                text = language.Html;
                tooltip = language.Tooltip;
            }
            var item = new System.Web.UI.WebControls.ListItem(text, engId);
            item.Attributes["Title"] = tooltip;
            item.Selected = setSelected;
            return (item);
        }

        /// <summary>
        /// The first option has an empty value, so a column's type can be left unset.
        /// </summary>
        private void SetupTypeDD()
        {
            TypeDD.Items.Add(GetListItem(null, ""));
            TypeDD.Items.Add(GetListItem("AdminColumnMetadataString", "string"));
            TypeDD.Items.Add(GetListItem("AdminColumnMetadataDate", "date"));
            TypeDD.Items.Add(GetListItem("AdminColumnMetadataDateTime", "datetime"));
            TypeDD.Items.Add(GetListItem("AdminColumnMetadataTime", "time"));
            TypeDD.Items.Add(GetListItem("AdminColumnMetadataInt", "int"));
            TypeDD.Items.Add(GetListItem("AdminColumnMetadataDecimal", "decimal"));
            TypeDD.Items.Add(GetListItem("AdminColumnMetadataImage", "image"));
            TypeDD.Items.Add(GetListItem("AdminColumnMetadataFloat", "float"));
            TypeDD.Items.Add(GetListItem("AdminColumnMetadataBoolean", "boolean"));
            TypeDD.Items.Add(GetListItem("AdminColumnMetadataGUID", "guid"));
            TypeDD.Items.Add(GetListItem("AdminColumnMetadataCurrency", "currency"));
        }

        /// <summary>
        /// Both dropdowns get the values "true" and "false" in lowercase, the same case as the
        /// lowercased data-visible and data-sortable row attributes. NotSet is written as an empty
        /// string, and no option has that value.
        /// </summary>
        private void SetupBooleanDDs()
        {
            foreach (var dd in new System.Web.UI.HtmlControls.HtmlSelect[] { VisibleDD, SortableDD })
            {
                dd.Items.Add(GetListItem("True", "true"));
                dd.Items.Add(GetListItem("False", "false"));
            }
        }

        /// <summary>
        /// The option values are the enum names as they stand, without lowercasing. This matches
        /// data-filterable, where NotSet is written as AllowAll, so such a row still matches an
        /// option.
        /// </summary>
        private void SetupFilterDD()
        {
            var dd = FilterableDD;
            dd.Items.Add(GetListItem("AdminColumnMetadataColumnFilterAll", FilterableType.AllowAll.ToString()));
            dd.Items.Add(GetListItem("AdminColumnMetadataColumnFilterDynamic", FilterableType.DynamicOnly.ToString()));
            dd.Items.Add(GetListItem("AdminColumnMetadataColumnFilterStatic", FilterableType.StaticOnly.ToString()));
            dd.Items.Add(GetListItem("AdminColumnMetadataColumnFilterNone", FilterableType.NotAllowed.ToString()));
        }

        /// <summary>
        /// Builds the grid columns, loads the language dictionary and applies the parcel to a
        /// copied entity collection. It then adds one tree node per column, fills the dropdowns and
        /// adds one grid row per metadata entry. The live entity collection is restored whether or
        /// not any of these steps throws.
        /// </summary>
        public void LoadData(AdminObjectParcel parcel)
        {
            // Icon column keyed "iscustom"; each row fills it below with an image that shows the
            // metadata's source.
            var col1 = MetadataGrid.Columns.AddNewColumn(HtmlTableColumnIdType.Image);
            col1.Id = "AdminColumnMetadataIsCustom";
            col1.Key = "iscustom";

            // Column keyed "name"; each row fills its cell with the encoded column name.
            var col2 = MetadataGrid.Columns.AddNewColumn(HtmlTableColumnIdType.RowAttribute);
            col2.Id = "AdminColumnMetadataSelectedColumns";
            col2.Key = "name";
            col2.Resizable = true;

            // A column with the Remove template and no key, so the grid shows a remove control on
            // each row.
            var col4 = MetadataGrid.Columns.AddNewColumn();

            col4.Template.TemplateType = HtmlTableColumnTemplateType.Remove;

            // The tree is flat: every node added below is marked as a leaf.
            ColumnsTree.TreatAsListBox = true;

            if (parcel.Type != "assembly")
            {
                // Set to valid value that should not be in database.
                parcel.IdString = "wrLanvalinInternalDummyObjectId";
            }
            
            // Load the dictionary for the language item.
            //
            pageInfo.LoadLanguageDict();

            // The collection returned here is assigned back to pageInfo.SetupData.Entities in the
            // finally block. Whatever ApplyParcel changes meanwhile therefore does not outlast
            // this call, even when loading fails.
            AdminDataObjectCtrlManager manager = new AdminDataObjectCtrlManager(pageInfo);
            EntityCollection live = manager.UseCopyOfEntities();
            try
            {
                Entity entity = manager.ApplyParcel(parcel);

                // Each column becomes a leaf node showing its actual name. Its column data and
                // data type go into data- attributes for the client script.
                foreach (EntityColumn entityColumn in entity.SortedColumns)
                {
                    TreeNode nameNode = new TreeNode(TreeNode.NodeType.Any);
                    nameNode.Html = entityColumn.ActualName;
                    nameNode.Attributes["data-data"] = entityColumn.ColumnData;
                    nameNode.Attributes["data-datatype"] = entityColumn.DataType.ToString();
                    nameNode.Attributes["data-leaf"] = "1";
                    ColumnsTree.Nodes.Add(nameNode);
                }

                SetupTypeDD();
                SetupBooleanDDs();
                SetupFilterDD();

                // With no metadata entries the grid gets no rows, but its columns and the
                // dropdowns are still set up.
                if (entity.ColumnMetadatas.Count > 0)
                {
                    // Load Column MetaData Grid
                    foreach (EntityColumnMetadata metaData in entity.ColumnMetadatas.SortedItems)
                    {
                        var gridRow = MetadataGrid.Rows.AddNewRow();

                        // The column name is HTML-encoded for both the row attribute and the
                        // name cell, while alias, description, value and formula below are
                        // attribute-encoded; type and date format are written as they stand.
                        gridRow.Attributes["data-columnname"] = gridRow.Cells.GetCell("name").Text = System.Web.HttpUtility.HtmlEncode(metaData.ColumnName);
                        // Alias, description, type and date format are left out when null or
                        // empty. Value and formula are checked with IsNullOrWhiteSpace, so a value
                        // of only spaces is also left out. In each case the client sees no
                        // attribute at all, not an empty one.
                        if (!String.IsNullOrEmpty(metaData.MnemonicName))
                        {
                            gridRow.Attributes["data-alias"] = System.Web.HttpUtility.HtmlAttributeEncode(metaData.MnemonicName);
                        }

                        if (!String.IsNullOrEmpty(metaData.ColumnDescription))
                        {
                            gridRow.Attributes["data-description"] = System.Web.HttpUtility.HtmlAttributeEncode(metaData.ColumnDescription);
                        }

                        if (!String.IsNullOrEmpty(metaData.ColumnType))
                        {
                            gridRow.Attributes["data-type"] = metaData.ColumnType;
                        }

                        if (!String.IsNullOrEmpty(metaData.DateFormat))
                        {
                            gridRow.Attributes["data-dateformat"] = metaData.DateFormat;
                        }

                        if (!String.IsNullOrWhiteSpace(metaData.ColumnValue))
                        {
                            gridRow.Attributes["data-value"] = System.Web.HttpUtility.HtmlAttributeEncode(metaData.ColumnValue);
                        }

                        if (!String.IsNullOrWhiteSpace(metaData.SortAndGroupByFormula))
                        {
                            gridRow.Attributes["data-sortandgroupbyvalue"] = System.Web.HttpUtility.HtmlAttributeEncode(metaData.SortAndGroupByFormula);
                        }

                        // Only these three sources get an icon; any other source leaves the
                        // iscustom cell empty.
                        switch (metaData.ColumnSource)
                        {
                            case EntityColumnSource.ColumnData:
                                gridRow.Cells.GetCell("iscustom").Text = "<img class=\"wrMdl\" runat=\"server\" src=\"" + UIUtilities.GetImageSource("Images/ColumnData.png", pageInfo) + "\">";
                                break;
                            case EntityColumnSource.Lanvalin:
                                gridRow.Cells.GetCell("iscustom").Text = "<img class=\"wrMdl\" runat=\"server\" src=\"" + UIUtilities.GetImageSource("Images/ColumnLanvalin.png", pageInfo) + "\">";
                                break;
                            case EntityColumnSource.UserDefinedSQL:
                                gridRow.Cells.GetCell("iscustom").Text = "<img class=\"wrMdl\" runat=\"server\" src=\"" + UIUtilities.GetImageSource("Images/ColumnSQL.png", pageInfo) + "\">";
                                break;
                        }

                        // The source name is lowercased, so UserDefinedSQL becomes
                        // "userdefinedsql".
                        gridRow.Attributes["data-source"] = metaData.ColumnSource.ToString().ToLower();
                        gridRow.Attributes["data-visible"] = metaData.IsVisible == ConditionalBoolean.NotSet ? "" : metaData.IsVisible.ToString().ToLower();
                        gridRow.Attributes["data-filterable"] = metaData.IsFilterable == FilterableType.NotSet ? FilterableType.AllowAll.ToString() : metaData.IsFilterable.ToString();
                        gridRow.Attributes["data-sortable"] = metaData.IsSortable == ConditionalBoolean.NotSet ? "" : metaData.IsSortable.ToString().ToLower();
                    }
                }
            }
            catch (DuplicateKeyException dke)
            {
                // Only a DuplicateKeyException is logged and turned into a localized user message
                // naming the object. Any other exception passes through unchanged, after the
                // finally block has restored the entities.
                Log.GetLogger("Lanvalin Logger").Error("Exception in LoadColumnsProcess", dke);
                throw new WrUserMessage("AdminErrorLoadingColumnsMsg", parcel.Name, pageInfo.LanguageDict.GetInfo("AdminErrorDuplicateId", false).Html);
            }
            finally
            {
                pageInfo.SetupData.Entities = live;
            }
        }

        /// <summary>
        /// Creates the control outside any page and needs read-only session access. PageInfo is set
        /// before LoadData because GetListItem and LoadData use it. The rendered control goes back
        /// with the title label id.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.RequiresReadOnly, false, true)]
        public static ResponseContent LoadCallback(AdminObjectParcel parcel)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);
            ControlLoader loader = new ControlLoader(pageInfo);
            loader.LoadControl("AdminDataObjectColumnMetadataCtrl");
            AdminDataObjectColumnMetadataCtrl ctrl = (AdminDataObjectColumnMetadataCtrl)loader.UserControl;
            ctrl.PageInfo = pageInfo;
            ctrl.LoadData(parcel);
            return loader.Render("AdminColumnMetadataTitleLbl");
        }

        /// <summary>
        /// Returns no HTML. The response Data is a list of name and data type pairs, one per column
        /// found in the database.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.RequiresReadOnly, false, true)]
        public static ResponseContent ReadSchemaCallback(AdminColumnMetadataParcelList parcelList, AdminObjectParcel parcel)
        {
            var columnAliases = new System.Collections.Generic.List<ColumnNameAndDataType>();

            PageInfo pageInfo = SessionVar.GetPageInfo(true);

            // Reading the schema leaves the setup as it was: the parcel goes to a copy of its data objects.
            AdminDataObjectCtrlManager manager = new AdminDataObjectCtrlManager(pageInfo);
            EntityCollection live = manager.UseCopyOfEntities();
            Entity entity = null;
            try
            {
                // A failure while applying the parcel (entity still null) is not turned into the
                // column-loading message below.
                entity = manager.ApplyParcel(parcel);

                // Reading schema means connecting to a remote database and getting the column data.
                //
                var eDO = pageInfo.SetupData.DataSources.GetItem(entity.DataSourceId);
                var sqlDialect = eDO.DbType;
                var connStr = eDO.DataConnStr;

                DataObjectBase dataObject = DataObjectBase.GetDataObject(pageInfo, entity.ObjectType, sqlDialect, connStr);

                // The database object name has to be set before GetEntityColumnData reads columns
                // for the entity's id.
                dataObject.BaseDataObjectName = entity.DbName;

                foreach (EntityColumn entityColumn in dataObject.GetEntityColumnData(entity.Id, true))
                {
                    var columnData = new ColumnNameAndDataType();
                    columnData.Name = entityColumn.ActualName;
                    columnData.DataType = entityColumn.DataTypeString;
                    columnAliases.Add(columnData);
                }
            }
            catch (System.Exception exc) when (entity != null)
            {
                throw new WrUserMessage("AdminErrorLoadingColumnsMsg", entity.DbName, exc.Message);
            }
            finally
            {
                pageInfo.SetupData.Entities = live;
            }

            // Built only after the finally block has restored the entities. If every column read
            // succeeded but none were found, the list is empty.
            var returnData = new ResponseContent();
            returnData.Data = columnAliases;
            return returnData;
        }
    }

    /// <summary>
    /// One entry in ReadSchemaCallback's response: the column's actual name and its data type
    /// string.
    /// </summary>
    public class ColumnNameAndDataType
    {
        public string Name;
        public string DataType;
    }

    /// <summary>
    /// A list of column metadata parcels, as received from the client by ReadSchemaCallback.
    /// </summary>
    public class AdminColumnMetadataParcelList
    {
        public System.Collections.Generic.List<AdminColumnMetadataParcel> parcels;
    }

    /// <summary>
    /// One column's metadata as the client sends it. Every field is a string, including the flags,
    /// such as IsVisibleStr, that are enums on the server.
    /// </summary>
    public class AdminColumnMetadataParcel
    {
        public string ColumnName;
        public string Alias;
        public string DataType;
        public string IsVisibleStr;
        public string IsFilterableStr;
        public string IsSortableStr;
        public string Source;
        public string Value;
        public string SortAndGroupByFormula;
        public string DateFormat;
        public string ColumnDescription;
        public string InheritCategory;
        public string InheritDescription;
    }
}
