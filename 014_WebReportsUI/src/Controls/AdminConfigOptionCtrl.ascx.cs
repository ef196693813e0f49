/*
 * Edits the configuration options in the session's setup data: configuration type, life span and
 * parent config. Page_Load fills the type dropdown. LoadData then selects the stored type, shows
 * the life span and lists candidate parents from the static config files. OkCallback parses the
 * client's parcel, applies it, checks that the parent yields a loadable config and only then
 * saves. TestParent runs the same check without saving.
 */
using System;
using System.IO;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using WebReports.Api.Common;
using WebReports.Ajax;

namespace WebReports.UI.Controls
{
    public class AdminConfigOptionCtrl : System.Web.UI.UserControl
    {
        private PageInfo pageInfo;
        protected HtmlImage CloseBtn;
        protected HtmlGenericControl CtrlWrapper;
        protected HtmlGenericControl AdminConfigOption;
        protected HtmlGenericControl AdminConfigOptionType;
        protected HtmlSelect ConfigType;
        protected HtmlGenericControl AdminConfigOptionLifespan;
        protected AdminWrappedInputCtrl AdminConfigLifeSpan;
        protected HtmlGenericControl AdminConfigOptionParent;
        protected HtmlSelect ConfigFnDD;
        protected ImageBtn OkBtn;

        protected void Page_Load(object sender, EventArgs e)
        {
            SetupConfigType(ConfigType);
            LoadData();
            UIUtilities.RegisterJavascriptResource(this, new string[] { "AdminConfigOptionCtrl" }, false);
        }

        public void LoadData()
        {
            ConfigOptions configOptions = pageInfo.SetupData.ConfigOptions;
            // The stored type is matched by enum name against the item values DYNAMIC and STATIC,
            // so SetupConfigType must have run first.
            SetDropdownValue(ConfigType, configOptions.ConfigurationType.ToString());
            AdminConfigLifeSpan.Value = configOptions.LifeSpan.ToString();
            LoadConfigFNDD(configOptions.Parent);
        }

        private void SetDropdownValue(HtmlSelect dd, string value)
        {
            // A value with no matching item leaves the selection as it is.
            ListItem listItem = dd.Items.FindByValue(value);
            if (listItem != null) listItem.Selected = true;
        }

        private string GetDropdownValue(HtmlSelect dd)
        {
            return dd.Items[dd.SelectedIndex].Value;
        }

        private ListItem GetListItem(string langId, string engId)
        {
            return GetListItem(langId, engId, false);
        }

        /// <summary>
        /// The item text and its Title tooltip come from the language entry langId. engId is the
        /// value posted back.
        /// </summary>
        private ListItem GetListItem(string langId, string engId, bool setSelected)
        {
            LanguageInfo langInfo = pageInfo.LanguageDict.GetInfo(langId, false);
            return new ListItem(langInfo.Html, engId)
            {
                Attributes = { ["Title"] = langInfo.Tooltip },
                Selected = setSelected
            };
        }

        private void SetupConfigType(HtmlSelect select)
        {
            select.Items.Clear();
            select.Items.Add(GetListItem("AdminConfigDynamic", "DYNAMIC"));
            select.Items.Add(GetListItem("AdminConfigStatic", "STATIC"));
        }

        protected void LoadConfigFNDD(string currentParent)
        {
            // The "None" item takes index 0 with an empty value, so real files start at index 1.
            string[] files = PageInfo.GetConfigList(pageInfo, WebReports.Api.Common.ConfigType.Static);

            ConfigFnDD.Items.Add(new ListItem { Text = "None", Value = string.Empty });

            // The setup's own derived config is left out, so a config cannot be chosen as its own
            // parent. Names are compared without extension and ignoring case.
            string derivedConfigFn = Path.GetFileNameWithoutExtension(pageInfo.SetupData.DerivedConfigFn);

            // index counts only files actually added, so it always equals that file's dropdown
            // position. With files A, D and B, derived config D and parent "b", the items are
            // None, A and B, and SelectedIndex becomes 2.
            int index = 1;
            foreach (string file in files)
            {
                string fileName = Path.GetFileNameWithoutExtension(file);

                if (!fileName.Equals(derivedConfigFn, StringComparison.CurrentCultureIgnoreCase)) // this config file cannot be a parent
                {
                    ConfigFnDD.Items.Add(fileName);

                    if (currentParent != null && fileName.Equals(currentParent, StringComparison.CurrentCultureIgnoreCase))
                        ConfigFnDD.SelectedIndex = index;

                    index++;
                }
            }
        }

        public PageInfo PageInfo
        {
            get { return pageInfo; }
            set { pageInfo = value; }
        }

        #region Ajax
        private static readonly Logger logger = Log.GetLogger("Lanvalin Logger");

        /// <summary>
        /// Ajax entry that renders the control under the config options tree node with its icon.
        /// PageInfo is set before Render because LoadData reads it.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.ReadOnly, fudgeRequest: true)]
        public static ResponseContent LoadCallback()
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);

            ControlLoader loader = new ControlLoader(pageInfo);
            loader.LoadControl("AdminConfigOptionCtrl");
            ((AdminConfigOptionCtrl)loader.UserControl).PageInfo = pageInfo;
            return loader.Render("AdminConfigOptionsNode", "TreeConfigOptions.png");
        }

        /// <summary>
        /// Enum.Parse throws ArgumentException for a name outside ConfigType, and Int32.Parse
        /// throws FormatException for a non-numeric life span; either stops before saving. Type and
        /// life span are assigned before the parent check. If the check throws, they stay changed
        /// on the session's options, but SaveAdminData is skipped.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.ReadWrite, fudgeRequest: true)]
        public static void OkCallback(AdminConfigOptionOkParcel parcel)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);

            logger.Info("ConfigOptions: Type:" + parcel.ConfigurationType + " LifeSpan:" + parcel.LifeSpan + " Parent:" + parcel.Parent);

            pageInfo.SetupData.ConfigOptions.ConfigurationType = (ConfigType)Enum.Parse(typeof(ConfigType), parcel.ConfigurationType);
            pageInfo.SetupData.ConfigOptions.LifeSpan = Int32.Parse(parcel.LifeSpan);

            SetAndTestParentConfig(pageInfo, parcel.Parent);
            
            pageInfo.SetupData.SaveAdminData();
        }

        /// <summary>
        /// Validates a parent name for the client. Running the check assigns that name to the
        /// session's options, but nothing is saved.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.ReadOnly, fudgeRequest: true)]
        public static void TestParent(string parentName)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);

            logger.Info("TestParent: Parent:" + parentName);

            SetAndTestParentConfig(pageInfo, parentName);
        }

        /// <summary>
        /// The parent is assigned first, and then GetConfig receives the same pageInfo. The loaded
        /// config is discarded, since only whether loading throws matters. Any failure is logged
        /// and rethrown as a WrUserMessage that names the parent.
        /// </summary>
        private static void SetAndTestParentConfig(PageInfo pageInfo, string parentName)
        {
            try
            {
                pageInfo.SetupData.ConfigOptions.Parent = parentName;
                var testConfig = StaticConfig.GetConfig(pageInfo);
            }
            catch (Exception ex)
            {
                logger.Error("Exception testing parent config:" + parentName, ex);
                throw new WrUserMessage("AdminConfigInvalidParent", WrUserMessageType.Error, pageInfo, parentName);
            }
        }
        #endregion
    }

    /// <summary>
    /// The values arrive as strings and are parsed in OkCallback.
    /// </summary>
    public class AdminConfigOptionOkParcel
    {
        public string ConfigurationType;
        public string LifeSpan;
        public string Parent;
    }
}
