/*
 * Builds the server-side editor for a single report parameter, which the client gets through the
 * static LoadCallback. The callback loads the control, hands it the session's PageInfo and the
 * parameter name, and then renders it. On load, the type, display-type, boolean, hidden and
 * data-source dropdowns are filled first. Only then, when a name was given, is the stored
 * Parameter from SetupData copied into the inputs, by matching dropdown values and filling text
 * fields. With no name, the form stays blank and gets the localized new-parameter title.
 */
using WebReports.Ajax;
using WebReports.Api.Common;
using Constants = WebReports.Api.Common.Constants;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.Api.Data;
using WebReports.Api.Reports;

namespace WebReports.UI.Controls
{
    public class AdminParameterCtrl : System.Web.UI.UserControl
    {
        #region Variable

        /// <summary>
        /// Shared with the date picker through the PageInfo setter. Every dropdown setup and the
        /// parameter lookup read it, so it has to be set before Page_Load runs.
        /// </summary>
        private PageInfo pageInfo;
        /// <summary>
        /// Name of the parameter to edit; null or empty means a new parameter is being created.
        /// </summary>
        private string name;

        protected HtmlGenericControl CtrlWrapper;
        protected HtmlGenericControl FilterSQLContainer;
        protected HtmlImage CloseBtn;
        protected HtmlGenericControl NewParameterTitle;
        protected HtmlGenericControl NameLbl;
        protected AdminWrappedInputCtrl NameString;
        protected HtmlGenericControl TypeLbl;
        protected HtmlSelect ParameterTypeDD;
        protected HtmlGenericControl ValueLbl;
        protected AdminWrappedInputCtrl ValueText;
        protected DateTimeEditCtrl ParameterDatePicker;
        protected HtmlSelect ParameterBooleanValueDD;
        protected HtmlGenericControl HiddenLbl;
        protected HtmlSelect IsHiddenDD;
        protected HtmlGenericControl PromptTextLbl;
        protected AdminWrappedInputCtrl PromptText;
        protected HtmlGenericControl AdminObjectParameterDropdownObject;
        protected HtmlSelect AdminFilterSourceDD;
        protected AdminEditableMenuItemCtrl AdminFilterNameCtrl;
        protected HtmlImage FilterCustomSQLBtn;
        protected HtmlImage ObjectFilterDeleteBtn;
        protected HtmlGenericControl AdminParameterStoredProcParamsLbl;
        protected AdminEditableMenuItemCtrl ParameterFields;
        protected HtmlGenericControl AdminParameterValueFieldLbl;
        protected AdminWrappedInputCtrl ValueField;
        protected HtmlGenericControl AdminParameterDisplayValueFieldLbl;
        protected AdminWrappedInputCtrl DisplayValueField;
        protected HtmlGenericControl DisplayTypeLbl;
        protected HtmlSelect ParameterDisplayTypeDD;

        #endregion Variable

        #region UI Events

        protected void Page_Load(object sender, System.EventArgs e)
        {
            // The dropdowns are filled before the parameter is read, because the index searches
            // below walk their Items and would find nothing in an empty list.
            SetupTypeDD();
            SetupIsHiddenDD();
            SetupSourceNameDD();

            if (!string.IsNullOrEmpty(name))
            {
                NameString.Value = name;
                NewParameterTitle.InnerText = name;

                // The name is expected to match a parameter in SetupData, since every branch below
                // reads param directly.
                WebReports.Api.Common.Parameter param = pageInfo.SetupData.Parameters.GetParameter(name);
                
                // Counts up to the item whose value equals the stored data type. For example,
                // "integer" stops the loop at index 2, following the order set up in SetupTypeDD.
                int selectedIndex = 0;
                foreach (ListItem item in ParameterTypeDD.Items)
                {
                    if (param.DataTypeStr == item.Value)
                    {
                        break;
                    }
                    selectedIndex++;
                }
                // When no item matches, the counter ends at Items.Count (5), so the first item,
                // "string", is selected instead of an out-of-range index.
                if (selectedIndex == ParameterTypeDD.Items.Count)
                {
                    selectedIndex = 0; // if user has changed to a bad value via using the config file, display an empty string
                }
                
                ParameterTypeDD.SelectedIndex = selectedIndex;

                // The same search is repeated for the display type, which is kept apart from the
                // data type and may differ from it.
                selectedIndex = 0;                
                foreach (ListItem item in ParameterDisplayTypeDD.Items)
                {
                    if (param.DisplayDataTypeStr == item.Value)
                    {
                        break;
                    }
                    selectedIndex++;
                }
                if (selectedIndex == ParameterDisplayTypeDD.Items.Count)
                {
                    selectedIndex = 0; // if user has changed to a bad value via using the config file, display an empty string
                }
                
                ParameterDisplayTypeDD.SelectedIndex = selectedIndex;

                // The boolean list holds True with value "1" at index 0 and False with value "0"
                // at index 1. A saved "0" therefore selects False, and any other saved value,
                // including empty, selects True.
                if (param.DataTypeStr == "boolean")
                {
                    if (param.SaveValue == "0")
                    {
                        ParameterBooleanValueDD.SelectedIndex = 1;
                    }
                    else
                    {
                        ParameterBooleanValueDD.SelectedIndex = 0;
                    }
                }

                // The date picker is driven by the display type, not the data type, and the saved
                // value is parsed in year-month-day form.
                if (param.DisplayDataTypeStr == "date")
                {
                    DataValue dataValue = new DataValue(pageInfo, 1);
                    ParameterDatePicker.Value = dataValue.ParseDateTime("yyyy-MM-dd", param.SaveValue);
                }
                // The raw saved value also goes into the text input whenever one exists, whatever
                // the type.
                if (!string.IsNullOrEmpty(param.SaveValue))
                {
                    ValueText.Value = param.SaveValue;
                }

                if (!string.IsNullOrEmpty(param.PromptText))
                {
                    PromptText.Value = param.PromptText;
                }
                
                // The data-source fields are filled in only when the parameter has a dropdown
                // object name.
                if (!string.IsNullOrEmpty(param.DropdownDbName))
                {
                    // Joins schema and object name with a dot, or uses the object name alone when
                    // there is no schema. Schema "sales" with object "Orders" gives
                    // "sales.Orders".
                    string name = (string.IsNullOrEmpty(param.DropdownSchemaName) ? "" : param.DropdownSchemaName + ".") + param.DropdownDbName;
                    AdminFilterNameCtrl.Value = name;
                    if (string.IsNullOrEmpty(name))
                    {
                        AdminFilterSourceDD.SelectedIndex = 0;
                    }
                    else
                    {
                        // Selects the source by its Id as text, the same value SetupSourceNameDD
                        // gives each option.
                        AdminFilterSourceDD.Value = param.DropdownDataSourceId.ToString();
                    }
                    // The separate dropdown settings are also written as data attributes on the
                    // wrapper. This keeps the source id, schema and object name apart from the
                    // combined display name.
                    AdminFilterNameCtrl.SetWrapperAttribute("data-sourceid", param.DropdownDataSourceId.ToString());
                    AdminFilterNameCtrl.SetWrapperAttribute("data-schemaname", param.DropdownSchemaName);
                    AdminFilterNameCtrl.SetWrapperAttribute("data-dbname", param.DropdownDbName);
                    AdminFilterNameCtrl.SetWrapperAttribute("data-type", param.DropdownObjectType);
                    AdminFilterNameCtrl.SetWrapperAttribute("data-display-type", param.DropdownObjectType);
                    // InnerText HTML-encodes the stored SQL, so it shows as text rather than
                    // markup.
                    FilterSQLContainer.InnerText = param.DropdownSqlStmt;
                }

                // IsHiddenDD lists True at index 0 and False at index 1, so the index follows the
                // flag directly.
                if (param.IsHidden)
                {
                    IsHiddenDD.SelectedIndex = 0;
                }
                else
                {
                    IsHiddenDD.SelectedIndex = 1;
                }

                if (!string.IsNullOrEmpty(param.DropdownValueField))
                {
                    ValueField.Value = param.DropdownValueField;
                }

                if (!string.IsNullOrEmpty(param.DropdownDisplayValueField))
                {
                    DisplayValueField.Value = param.DropdownDisplayValueField;
                }

                // Assigned without a check, unlike the fields above, so a null or empty value
                // passes through as is.
                ParameterFields.Value = param.StoredProcParams;
                
            }
            else
            {
                // New parameter: only the title is set, and every input keeps its default.
                NewParameterTitle.InnerText = pageInfo.LanguageDict.GetInfo("NewParameterName").Html;
            }
        }

        /// <summary>
        /// Builds an option whose visible text and Title tooltip come from the language dictionary,
        /// while its value stays the fixed English id. Matching against stored parameter values
        /// therefore does not depend on the display language.
        /// </summary>
        private ListItem GetListItem(string langId, string engId)
        {
            LanguageInfo info = pageInfo.LanguageDict.GetInfo(langId);

            return new ListItem(info.Html, engId) {Attributes = {["Title"] = info.Tooltip}};
        }

        /// <summary>
        /// Clears the list first, so repeated loads do not duplicate options. This item order fixes
        /// the indexes that Page_Load uses for IsHidden.
        /// </summary>
        private void SetupIsHiddenDD()
        {
            HtmlSelect isHiddenDD = this.IsHiddenDD;
            isHiddenDD.Items.Clear();
            isHiddenDD.Items.Add(GetListItem("True", "true"));
            isHiddenDD.Items.Add(GetListItem("False", "false"));
        }

        /// <summary>
        /// Fills the data-type and display-type lists with the same five values in the same order,
        /// and the boolean list with "1" then "0". Page_Load relies on these orders when it picks
        /// indexes.
        /// </summary>
        private void SetupTypeDD()
        {
            HtmlSelect typeDd = this.ParameterTypeDD;
            typeDd.Items.Clear();
            typeDd.Items.Add(GetListItem("StringType", "string"));
            typeDd.Items.Add(GetListItem("DateType", "date"));
            typeDd.Items.Add(GetListItem("IntegerType", "integer"));
            typeDd.Items.Add(GetListItem("DecimalType", "decimal"));
            typeDd.Items.Add(GetListItem("BooleanType", "boolean"));

            HtmlSelect displayTypeDd = this.ParameterDisplayTypeDD;
            displayTypeDd.Items.Clear();
            displayTypeDd.Items.Add(GetListItem("StringType", "string"));
            displayTypeDd.Items.Add(GetListItem("DateType", "date"));
            displayTypeDd.Items.Add(GetListItem("IntegerType", "integer"));
            displayTypeDd.Items.Add(GetListItem("DecimalType", "decimal"));
            displayTypeDd.Items.Add(GetListItem("BooleanType", "boolean"));

            HtmlSelect booleanValues = this.ParameterBooleanValueDD;
            booleanValues.Items.Clear();
            booleanValues.Items.Add(GetListItem("True", "1"));
            booleanValues.Items.Add(GetListItem("False", "0"));

        }

        /// <summary>
        /// Starts with a blank option at index 0 meaning no source. It then adds one option per
        /// data source, in name order, for each source whose database type passes
        /// IsValidFilterObject. Each option's value is the source Id as text.
        /// </summary>
        private void SetupSourceNameDD()
        {
            AdminFilterSourceDD.Items.Add(new ListItem("", ""));
            foreach (WebReports.Api.Data.DataSource dataSource in pageInfo.SetupData.DataSources.GetListSortedByName())
            {
                var item = new ListItem(dataSource.Name, dataSource.Id.ToString());
                item.Attributes.Add("data-type",dataSource.DbType);
                
                if (Constants.DatabaseType.IsValidFilterObject(dataSource.DbType)) 
                {
                    var filterItem = new ListItem(dataSource.Name, dataSource.Id.ToString() ?? "");
                    AdminFilterSourceDD.Items.Add(filterItem);
                }
            }
        }


        #endregion UI Events

        #region Properties

        /// <summary>
        /// Also hands the same PageInfo to the embedded date picker, which needs it as well.
        /// </summary>
        public PageInfo PageInfo
        {
            set
            {
                pageInfo = value;
                ParameterDatePicker.PageInfo = value;
            }
        }

        public string Name
        {
            set
            {
                name = value;
            }
        }

        #endregion Properties

        #region Ajax Methods

        /// <summary>
        /// Loads the control and assigns PageInfo and Name before rendering, because Page_Load
        /// reads both. It then renders with "AdminParametersNode".
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.Read)]
        public static ResponseContent LoadCallback(string name)
        {
            PageInfo info = SessionVar.GetPageInfo();
            ControlLoader ctrlLoader = new ControlLoader(info);
            Control control = ctrlLoader.LoadControl("AdminParameterCtrl");
            AdminParameterCtrl mainCtrl = (AdminParameterCtrl)ctrlLoader.UserControl;
            mainCtrl.PageInfo = info;
            mainCtrl.Name = name;

            //return a response
            return ctrlLoader.Render("AdminParametersNode");
        }

        #endregion Ajax Methods
    }
}
