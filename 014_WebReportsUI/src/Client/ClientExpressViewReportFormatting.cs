/*
 * Copies an ExpressView's section-level report formatting between a client object and the API's
 * ExpressViewReportFormatting. It covers group headers, per-group footer lists, column headers,
 * detail and report footers, plus the theme name, row shading and group color strings. Each
 * section entry is converted by ClientExpressViewSectionFormatting's own Save or Load, and list
 * order and the nested footer shape are kept. Save rebuilds each target list from scratch, and
 * Load returns a new client object.
 */
using System.Collections.Generic;
using System.Web;
using WebReports.Api.Common;
using WebReports.Api.ExpressView;
using WebReports.Api.Reports;

namespace WebReports.UI.Client
{
    /// <summary>
    /// All lists start empty and FormatTheme starts null, so a new instance saves without error and
    /// produces empty lists and a null theme.
    /// </summary>
    public class ClientExpressViewReportFormatting
    {
        public List<ClientExpressViewSectionFormatting> GroupHeaderFormats = new List<ClientExpressViewSectionFormatting>();
        public List<List<ClientExpressViewSectionFormatting>> GroupFooterFormats = new List<List<ClientExpressViewSectionFormatting>>();
        public List<ClientExpressViewSectionFormatting> ColumnHeaderFormats = new List<ClientExpressViewSectionFormatting>();
        public List<ClientExpressViewSectionFormatting> DetailFormats = new List<ClientExpressViewSectionFormatting>();
        public List<ClientExpressViewSectionFormatting> ReportFooterFormats = new List<ClientExpressViewSectionFormatting>();
        public string FormatTheme;
        public List<string> RowShading = new List<string>();
        public List<string> GroupColors = new List<string>();

        /// <summary>
        /// Each API list is replaced with a new list rather than cleared or merged. A new
        /// ExpressViewSectionFormatting is created for every entry before the client section writes
        /// into it.
        /// </summary>
        public void Save(PageInfo pageInfo, ExpressViewReportFormatting reportFormat)
        {
            reportFormat.FormatTheme = this.FormatTheme;
            // SAVE GROUP HEADERS
            reportFormat.GroupHeaderFormats = new List<ExpressViewSectionFormatting>();
            for (int i = 0; i < GroupHeaderFormats.Count; i++)
            {
                ExpressViewSectionFormatting sectionFormat = new ExpressViewSectionFormatting();
                GroupHeaderFormats[i].Save(pageInfo, sectionFormat);
                reportFormat.GroupHeaderFormats.Add(sectionFormat);
            }
            // SAVE GROUP FOOTERS
            reportFormat.GroupFooterFormats = new List<List<ExpressViewSectionFormatting>>();
            for (int i = 0; i < GroupFooterFormats.Count; i++)
            {
                List<ExpressViewSectionFormatting> sectionFormats = new List<ExpressViewSectionFormatting>();
                for (int j = 0; j < GroupFooterFormats[i].Count; j++)
                {
                    ExpressViewSectionFormatting sectionFormat = new ExpressViewSectionFormatting();
                    GroupFooterFormats[i][j].Save(pageInfo, sectionFormat);
                    sectionFormats.Add(sectionFormat);
                }
                reportFormat.GroupFooterFormats.Add(sectionFormats);
            }
            // SAVE COLUMN HEADERS
            reportFormat.ColumnHeaderFormats = new List<ExpressViewSectionFormatting>();
            for (int i = 0; i < ColumnHeaderFormats.Count; i++)
            {
                ExpressViewSectionFormatting sectionFormat = new ExpressViewSectionFormatting();
                ColumnHeaderFormats[i].Save(pageInfo, sectionFormat);
                reportFormat.ColumnHeaderFormats.Add(sectionFormat);
            }
            // SAVE DETAIL FORMATS
            reportFormat.DetailFormats = new List<ExpressViewSectionFormatting>();
            for (int i = 0; i < DetailFormats.Count; i++)
            {
                ExpressViewSectionFormatting sectionFormat = new ExpressViewSectionFormatting();
                DetailFormats[i].Save(pageInfo, sectionFormat);
                reportFormat.DetailFormats.Add(sectionFormat);
            }
            // SAVE REPORT FOOTERS
            reportFormat.ReportFooterFormats = new List<ExpressViewSectionFormatting>();
            for (int i = 0; i < ReportFooterFormats.Count; i++)
            {
                ExpressViewSectionFormatting sectionFormat = new ExpressViewSectionFormatting();
                ReportFooterFormats[i].Save(pageInfo, sectionFormat);
                reportFormat.ReportFooterFormats.Add(sectionFormat);
            }
            // SAVE ROW SHADING
            reportFormat.RowShading = new List<string>();
            for (int i = 0; i < RowShading.Count; i++)
            {
                reportFormat.RowShading.Add(RowShading[i]);
            }
            // SAVE GROUP COLORS
            reportFormat.GroupColors = new List<string>();
            for (int i = 0; i < GroupColors.Count; i++)
            {
                reportFormat.GroupColors.Add(GroupColors[i]);
            }
        }

        /// <summary>
        /// Every API list read here must be non-null, since each loop uses Count directly. The
        /// result holds new section objects, so editing it does not change the API formatting.
        /// </summary>
        public static ClientExpressViewReportFormatting Load(PageInfo pageInfo, ExpressViewReportFormatting reportFormat)
        {
            ClientExpressViewReportFormatting clientReportFormat = new ClientExpressViewReportFormatting();
            clientReportFormat.FormatTheme = reportFormat.FormatTheme;
            // LOAD GROUP HEADERS
            clientReportFormat.GroupHeaderFormats = new List<ClientExpressViewSectionFormatting>();
            for (int i = 0; i < reportFormat.GroupHeaderFormats.Count; i++)
            {
                ClientExpressViewSectionFormatting clientSectionFormat = new ClientExpressViewSectionFormatting();
                clientSectionFormat = ClientExpressViewSectionFormatting.Load(pageInfo, reportFormat.GroupHeaderFormats[i]);
                clientReportFormat.GroupHeaderFormats.Add(clientSectionFormat);
            }
            // LOAD GROUP FOOTERS
            for (int i = 0; i < reportFormat.GroupFooterFormats.Count; i++)
            {
                List<ClientExpressViewSectionFormatting> clientSectionFormats = new List<ClientExpressViewSectionFormatting>();
                for (int j = 0; j < reportFormat.GroupFooterFormats[i].Count; j++)
                {
                    ClientExpressViewSectionFormatting clientSectionFormat = new ClientExpressViewSectionFormatting();
                    clientSectionFormat = ClientExpressViewSectionFormatting.Load(pageInfo, reportFormat.GroupFooterFormats[i][j]);
                    clientSectionFormats.Add(clientSectionFormat);
                }
                clientReportFormat.GroupFooterFormats.Add(clientSectionFormats);
            }
            // LOAD COLUMN HEADERS
            clientReportFormat.ColumnHeaderFormats = new List<ClientExpressViewSectionFormatting>();
            for (int i = 0; i < reportFormat.ColumnHeaderFormats.Count; i++)
            {
                ClientExpressViewSectionFormatting clientSectionFormat = new ClientExpressViewSectionFormatting();
                clientSectionFormat = ClientExpressViewSectionFormatting.Load(pageInfo, reportFormat.ColumnHeaderFormats[i]);
                clientReportFormat.ColumnHeaderFormats.Add(clientSectionFormat);
            }
            // LOAD DETAIL FORMATS
            clientReportFormat.DetailFormats = new List<ClientExpressViewSectionFormatting>();
            for (int i = 0; i < reportFormat.DetailFormats.Count; i++)
            {
                ClientExpressViewSectionFormatting clientSectionFormat = new ClientExpressViewSectionFormatting();
                clientSectionFormat = ClientExpressViewSectionFormatting.Load(pageInfo, reportFormat.DetailFormats[i]);
                clientReportFormat.DetailFormats.Add(clientSectionFormat);
            }
            // LOAD REPORT FOOTERS
            clientReportFormat.ReportFooterFormats = new List<ClientExpressViewSectionFormatting>();
            for (int i = 0; i < reportFormat.ReportFooterFormats.Count; i++)
            {
                ClientExpressViewSectionFormatting clientSectionFormat = new ClientExpressViewSectionFormatting();
                clientSectionFormat = ClientExpressViewSectionFormatting.Load(pageInfo, reportFormat.ReportFooterFormats[i]);
                clientReportFormat.ReportFooterFormats.Add(clientSectionFormat);
            }
            // LOAD ROW SHADING
            clientReportFormat.RowShading = new List<string>();
            for (int i = 0; i < reportFormat.RowShading.Count; i++)
            {
                clientReportFormat.RowShading.Add(reportFormat.RowShading[i]);
            }
            // LOAD GROUP COLORS
            clientReportFormat.GroupColors = new List<string>();
            for (int i = 0; i < reportFormat.GroupColors.Count; i++)
            {
                clientReportFormat.GroupColors.Add(reportFormat.GroupColors[i]);
            }
            return clientReportFormat;
        }
    }
}
