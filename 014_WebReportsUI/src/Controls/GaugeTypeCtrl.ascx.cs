/*
 * Code-behind for the gauge type step of the gauge wizard, which holds the type image buttons and
 * the height and width editors. Page_Load registers the control's script, runs LoadData and adds
 * the help key for the gauge type tab. The parent sets PageInfo, which stores the value and passes
 * it on to both numeric editors.
 */
using System;
using System.Web;
using System.Web.UI;
using WebReports.Api.Common;
using WebReports.UI.Client;

namespace WebReports.UI.Controls
{
    public partial class GaugeTypeCtrl : System.Web.UI.UserControl
    {
        // web controls
        protected System.Web.UI.HtmlControls.HtmlGenericControl GaugeWizardTypeLbl;
        protected System.Web.UI.HtmlControls.HtmlImage GaugeWizardGaugeTypeAngularButton;
        protected System.Web.UI.HtmlControls.HtmlImage GaugeWizardGaugeTypeLinearButton;
        protected System.Web.UI.HtmlControls.HtmlImage GaugeWizardGaugeTypeBulbButton;
        protected System.Web.UI.HtmlControls.HtmlImage GaugeWizardGaugeTypeThermometerButton;
        protected System.Web.UI.HtmlControls.HtmlGenericControl GaugeWizardDimensionsLbl;
        protected System.Web.UI.HtmlControls.HtmlGenericControl GaugeWizardDimensionsWrapper;
        protected System.Web.UI.HtmlControls.HtmlGenericControl GaugeWizardHeightLbl;
        protected NumericEditCtrl GaugeWizardHeight;
        protected System.Web.UI.HtmlControls.HtmlGenericControl GaugeWizardWidthLbl;
        protected NumericEditCtrl GaugeWizardWidth;
        protected System.Web.UI.HtmlControls.HtmlGenericControl GaugeWizardFitToCell;

        // member variables
        private PageInfo pageInfo;

        #region Page Events

        /// <summary>
        /// Runs on every load of the control, so the script registration and the help key are added
        /// each time.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, "GaugeTypeCtrl", false);

            LoadData();

            // Add Help keys.
            UIExtentions.AddHelpKey(this, "tabGaugeType");
        }

        /// <summary>
        /// Write-only: the value can't be read back through this property. Setting it needs both
        /// numeric editors to exist already, since the setter assigns to them.
        /// </summary>
        public PageInfo PageInfo
        {
            set 
            {
                pageInfo = value;
                GaugeWizardHeight.PageInfo = value;
                GaugeWizardWidth.PageInfo = value;
            }
        }

        #endregion

        private void LoadData()
        {
          
        }
    }
}
