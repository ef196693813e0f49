/*
 * Holds the code behind the column information dialog. Its Ajax LoadCallback rebuilds a report
 * from the posted reportData and loads this control. It gives the control the report's entities
 * and the session's PageInfo, then renders it. During Page_Load the control passes PageInfo on to
 * the embedded column picker.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using WebReports.Ajax;
using WebReports.Api.Common;
using WebReports.Api.Reports;

namespace WebReports.UI.Controls
{
    public partial class ColumnInfoDialog : UserControl
    {
        public PageInfo PageInfo { get; set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, new string[] { "ColumnInfoDialog" });

            // The child reads PageInfo in its own Page_Load, so PageInfo has to be set before this
            // control loads; LoadCallback sets it after LoadControl and before Render.
            this.ColumnSelectCtrl.PageInfo = this.PageInfo;
        }

        /// <summary>
        /// Write-only; it forwards straight to the column picker.
        /// </summary>
        public List<Entity> Entities
        {
            set { this.ColumnSelectCtrl.Entities = value; }
        }

        [AjaxMethod(AjaxSessionStateRequirement.ReadWriteRequiresSession)]
        public static ResponseContent LoadCallback(string reportData, int colIdx)
        {
            var pageInfo = SessionVar.GetPageInfo();

            var report = pageInfo.ReportObjectFactory.LoadFromData(reportData);
            var controlLoader = new ControlLoader(pageInfo);

            var dialog = (ColumnInfoDialog)controlLoader.LoadControl("ColumnInfoDialog");

            // The entities are copied into a List because the column picker takes a List<Entity>.
            var entityList = new List<Entity>();

            //loop through entities
            foreach (var entity in report.Entities)
            {
                entityList.Add(entity);
            }

            dialog.Entities = entityList;
            dialog.PageInfo = pageInfo;

            return controlLoader.Render("ColumnInfoTitleLbl");
        }
    }
}
