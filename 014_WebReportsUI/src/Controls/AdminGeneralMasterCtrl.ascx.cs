/*
 * Hosts the ten general-settings sub-controls, each in its own container, and shows only the
 * container named by EnableString. The PageInfo setter passes the page info on to every child.
 * LoadCallback sets both PageInfo and EnableString before rendering, so Page_Load can read them.
 * OkCallback passes the posted parcel to AdminGeneralSaveManager, then returns the license details
 * and, when an ETL parcel was sent, whether the ETL folder exists.
 */
#region Namespaces

using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Newtonsoft.Json;
using WebReports.Api.Common;
using WebReports.Ajax;
using WebReports.UI.Callbacks.Data;

#endregion

namespace WebReports.UI.Controls
{
    public partial class AdminGeneralMasterCtrl : UserControl
    {
        #region Private Fields

        private PageInfo pageInfo;
        /// <summary>
        /// The section key passed in by LoadCallback; Page_Load uses it to choose the one visible
        /// container.
        /// </summary>
        private String enableString;
        private HtmlGenericControl[] Containers;

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// This property is set-only. Each child reads PageInfo in its own Page_Load, so setting it
        /// here once supplies all ten children.
        /// </summary>
        public PageInfo PageInfo
        {
            set
            {
                pageInfo = value;
                MainCtrl.PageInfo = value;
                CultureCtrl.PageInfo = value;
                FeatureCtrl.PageInfo = value;
                FilterCtrl.PageInfo = value;
                DatabaseCtrl.PageInfo = value;
                ProgrammableObjectCtrl.PageInfo = value;
                RemoteExecutionCtrl.PageInfo = value;
                UserCtrl.PageInfo = value;
                OtherCtrl.PageInfo = value;
                EtlCtrl.PageInfo = value;
            }
        }

        public string EnableString { set { enableString = value; } }

        #endregion Public Properties

        #region Protected Methods

        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, new string[] { "AdminGeneralMasterCtrl" });

            Containers = new HtmlGenericControl[] {
                MainCtrlContainer,
                CultureCtrlContainer,
                FilterCtrlContainer,
                FeatureCtrlContainer,
                DatabaseCtrlContainer,
                ProgrammableObjectCtrlContainer,
                RemoteExecutionCtrlContainer,
                UserCtrlContainer,
                OtherCtrlContainer,
                EtlCtrlContainer
            };

            // If we don't enable any containers, all of the containers will be hidden
            foreach (HtmlGenericControl container in Containers)
                container.Style["display"] = "none";
            // Matching is exact and case-sensitive, so a null or unknown key leaves all ten
            // containers hidden. For example, "filter" reveals only FilterCtrlContainer. Every
            // child is still loaded and rendered; the others are only hidden through CSS display.
            switch (enableString)
            {
                case "main":
                    MainCtrlContainer.Style["display"] = "";
                    break;
                case "culture":
                    CultureCtrlContainer.Style["display"] = "";
                    break;
                case "feature":
                    FeatureCtrlContainer.Style["display"] = "";
                    break;
                case "filter":
                    FilterCtrlContainer.Style["display"] = "";
                    break;
                case "database":
                    DatabaseCtrlContainer.Style["display"] = "";
                    break;
                case "programmable":
                    ProgrammableObjectCtrlContainer.Style["display"] = "";
                    break;
                case "remote":
                    RemoteExecutionCtrlContainer.Style["display"] = "";
                    break;
                case "user":
                    UserCtrlContainer.Style["display"] = "";
                    break;
                case "other":
                    OtherCtrlContainer.Style["display"] = "";
                    break;
                case "etl":
                    EtlCtrlContainer.Style["display"] = "";
                    break;
            }
        }

        protected void LoadData()
        {
        }

        #endregion Protected Methods

        #region Callbacks

        [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
        public static ResponseContent LoadCallback(string enableString)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo();

            ControlLoader loader = new ControlLoader(pageInfo);
            loader.LoadControl("AdminGeneralMasterCtrl");
            AdminGeneralMasterCtrl ctrl = (AdminGeneralMasterCtrl)loader.UserControl;
            // PageInfo and EnableString are set on the loaded control before Render, so they are
            // in place when Page_Load runs.
            ctrl.PageInfo = pageInfo;
            ctrl.EnableString = enableString;

            return loader.Render("AdminGeneralNode", "TreeGeneral.png");
        }

        [AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
        public static AdminGeneralOkCallbackReturnData OkCallback(AdminGeneralWrapperOkParcel parcelWrapper)
        {
            AdminGeneralOkCallbackReturnData returnData = new AdminGeneralOkCallbackReturnData();

            PageInfo pageInfo = SessionVar.GetPageInfo();

            AdminGeneralSaveManager saveManager = new AdminGeneralSaveManager(pageInfo, parcelWrapper);
            // The license fields below are read only after SaveData has run.
            saveManager.SaveData();

            returnData.RegistrationName = pageInfo.SetupData.General.License.RegistrationName;
            returnData.RegistrationDate = pageInfo.SetupData.General.License.RegistrationDate;
            returnData.RegisteredFeatures = pageInfo.SetupData.General.License.RegisteredFeatures;

            // EtlFolderExists keeps its default of false when the parcel has no ETL part.
            if (parcelWrapper.EtlParcel != null)
                returnData.EtlFolderExists = saveManager.DoesEtlFolderExist();
            
            return returnData;

        }

        #endregion Callbacks

    }

    /// <summary>
    /// The data OkCallback sends back to the client: the license registration name, date and
    /// features, plus the ETL folder flag.
    /// </summary>
    public class AdminGeneralOkCallbackReturnData {
        public bool EtlFolderExists;
        public string RegistrationName;
        public string RegistrationDate;
        public string[] RegisteredFeatures;
    }
}
