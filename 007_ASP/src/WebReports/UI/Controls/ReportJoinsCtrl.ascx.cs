/*
 * A user control that shows the current report document's table joins and a Yes/No dropdown for
 * advanced join processing. Each page load makes the main area visible and binds the dropdown's
 * two options. A caller then runs LoadJoinsObjects, which reads the document from the profile's
 * WRSession value and serializes its table joins to JSON for the page and the grid control. It
 * also selects the dropdown entry that matches the joins' EnableAdvancedProcessing flag.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.UI.Report;
using System.Web.Services;
using WebReports.Core;
using WebReports.Api.Models;
using DataDynamics.ActiveReports.Data;
using WebReports.UI.Controls;
using WebReports.Api.Database;
using WebReports.Api.Utility;
using Newtonsoft.Json;
using FormsAuth = WebReports.Api.Security.FormsAuth;

namespace WebReports.UI.Controls
{
    public class ReportJoinsCtrl : WebReports.UI.Core.UserControl
    {
        #region Constructor, Page Events, Member variables
        public ReportJoinsCtrl() { }

        public Persistent.CrosstabObject crosstabObject = null;
        public string BaseJoinsJson;

        protected HtmlGenericControl MainDiv;
        protected HtmlGenericControl ReportJoinsLbl;
        protected HtmlGenericControl JoinsGridContainer;
        protected WebReports.UI.Controls.ReportJoinsGridCtrl ReportJoinsGridCtrl;
        protected HtmlGenericControl JoinsAdvancedContainer;
        protected WebReports.UI.Controls.ImageBtn AddBtn;
        protected WebReports.UI.Controls.ImageBtn ReportJoinsRecreateBtn;
        protected HtmlGenericControl JoinsCartesianContainer;
        protected HtmlGenericControl ReportJoinsEnableCartesianLbl;
        protected HtmlSelect ReportJoinsEnableCartesianDD;

        public System.Web.Profile.DefaultProfile Profile
        {
            get
            {
                return (System.Web.Profile.DefaultProfile)HttpContext.Current.Profile;
            }
        }


         #region protected void Page_Init(object sender, EventArgs e)
         protected void Page_Init(object sender, EventArgs e)
        {
            // With view state off, the dropdown's options and selection are not kept across
            // postbacks, so Page_Load binds them again on every request.
            this.EnableViewState = false;
        }
        #endregion

        #region protected void Page_Load(object sender, EventArgs e)
        protected void Page_Load(object sender, EventArgs e)
        {
            MainDiv.Visible = true;

            // The options must be bound before LoadJoins sets SelectedIndex, because that index
            // refers to these bound entries.
            FillCartesianOptions();
        }
        #endregion

        #endregion


        #region private void FillCartesianOptions()
        /// <summary>
        /// The option order matters: index 0 is "False"/No and index 1 is "True"/Yes, and LoadJoins
        /// chooses between them by index.
        /// </summary>
        private void FillCartesianOptions()
        {
            HtmlSelect Dropdown = ReportJoinsEnableCartesianDD;

            var Options = new List<KeyValuePair<string, string>>();

            Options.Add(new KeyValuePair<string, string>("False", "No"));
            Options.Add(new KeyValuePair<string, string>("True", "Yes"));

            Dropdown.DataSource = Options;
            Dropdown.DataValueField = "Key";
            Dropdown.DataTextField = "Value";
            Dropdown.DataBind();
        }
        #endregion

        #region public void LoadJoinsObjects()
        public void LoadJoinsObjects()
        {
            LoadJoins();
            LoadCrosstab();
        }
        #endregion

        #region private void LoadJoins()
        private void LoadJoins()
        {
            // Expects the profile to hold a WRSession whose Document carries the report's joins.
            WebReportsDoc doc = ((WRSession)this.Profile.GetPropertyValue("WRSession")).Document;
            JoinCollection joins = doc.GetJoins(WRETTypeMethods.WRDBTable);
            // The joins are serialized twice: once into the public BaseJoinsJson and once for the
            // grid, and the grid copy is skipped when the grid control is null.
            BaseJoinsJson = JsonConvert.SerializeObject(joins);
            if (ReportJoinsGridCtrl != null)
                ReportJoinsGridCtrl.JoinData = JsonConvert.SerializeObject(joins);
            // For example, when EnableAdvancedProcessing is true, index 1 ("Yes") is selected;
            // otherwise index 0 ("No").
            ReportJoinsEnableCartesianDD.SelectedIndex = joins.EnableAdvancedProcessing ? 1 : 0;
        }
        #endregion

        #region private void LoadCrosstab()
        private void LoadCrosstab()
        {
        }
        #endregion
    }
}
