/*
 * Converts an ExpressView's per-cell data formats between client lists of ClientCellFormat and the
 * API's ExpressViewDataFormatting. It covers group headers, group footers, detail cells and report
 * footers. Save replaces each API list with a new one, filled by calling SaveToCellFormat on each
 * client entry in order. Load builds client entries with ClientCellFormat.Load. Group footers are
 * a list of inner lists, so both loops walk an outer index and then each inner list.
 */
using System.Collections.Generic;
using System.Web;
using WebReports.Api.ExpressView;
using WebReports.Api.Common;
using WebReports.Api.Reports;

namespace WebReports.UI.Client
{
    /// <summary>
    /// The four lists are initialized empty, so a new instance saves four empty lists instead of
    /// failing on a null list.
    /// </summary>
    public class ClientExpressViewDataFormatting
    {
        public List<ClientCellFormat> GroupHeaderFormats = new List<ClientCellFormat>();
        public List<List<ClientCellFormat>> GroupFooterFormats = new List<List<ClientCellFormat>>();
        public List<ClientCellFormat> DetailFormats = new List<ClientCellFormat>();
        public List<ClientCellFormat> ReportFooterFormats = new List<ClientCellFormat>();

        /// <summary>
        /// Each API list is assigned a new list before it is filled, so any formats the target held
        /// before are discarded rather than merged.
        /// </summary>
        public void Save(PageInfo pageInfo, ExpressViewDataFormatting dataFormat)
        {
            // SAVE GROUP HEADERS
            dataFormat.GroupHeaderFormats = new List<CellFormat>();
            for (int i = 0; i < GroupHeaderFormats.Count; i++)
            {
                CellFormat cellFormat = GroupHeaderFormats[i].SaveToCellFormat(pageInfo);
                dataFormat.GroupHeaderFormats.Add(cellFormat);
            }
            // SAVE GROUP FOOTERS
            dataFormat.GroupFooterFormats = new List<List<CellFormat>>();
            // The outer-inner shape is kept. For example, client footers with counts [2, 0, 3]
            // save as three API inner lists holding 2, 0 and 3 cell formats, with an empty inner
            // list kept in its place.
            for (int i = 0; i < GroupFooterFormats.Count; i++)
            {
                List<CellFormat> cellFormats = new List<CellFormat>();
                for (int j = 0; j < GroupFooterFormats[i].Count; j++)
                {
                    CellFormat cellFormat = GroupFooterFormats[i][j].SaveToCellFormat(pageInfo);    
                    cellFormats.Add(cellFormat);
                }
                dataFormat.GroupFooterFormats.Add(cellFormats);
            }
            // SAVE DETAIL FORMATS
            dataFormat.DetailFormats = new List<CellFormat>();
            for (int i = 0; i < DetailFormats.Count; i++)
            {
                CellFormat cellFormat = DetailFormats[i].SaveToCellFormat(pageInfo);
                dataFormat.DetailFormats.Add(cellFormat);
            }
            // SAVE REPORT FOOTERS
            dataFormat.ReportFooterFormats = new List<CellFormat>();
            for (int i = 0; i < ReportFooterFormats.Count; i++)
            {
                CellFormat cellFormat = ReportFooterFormats[i].SaveToCellFormat(pageInfo);
                dataFormat.ReportFooterFormats.Add(cellFormat);
            }
        }

        /// <summary>
        /// Builds a new client object from the API formatting. Each API list must be non-null,
        /// because every loop reads Count directly.
        /// </summary>
        public static ClientExpressViewDataFormatting Load(PageInfo pageInfo, ExpressViewDataFormatting reportFormat)
        {
            ClientExpressViewDataFormatting clientReportFormat = new ClientExpressViewDataFormatting();
            // LOAD GROUP HEADERS
            clientReportFormat.GroupHeaderFormats = new List<ClientCellFormat>();
            for (int i = 0; i < reportFormat.GroupHeaderFormats.Count; i++)
            {
                ClientCellFormat clientCellFormat = ClientCellFormat.Load(pageInfo, reportFormat.GroupHeaderFormats[i]);
                clientReportFormat.GroupHeaderFormats.Add(clientCellFormat);
            }
            // LOAD GROUP FOOTERS
            for (int i = 0; i < reportFormat.GroupFooterFormats.Count; i++)
            {
                List<ClientCellFormat> clientCellFormats = new List<ClientCellFormat>();
                for (int j = 0; j < reportFormat.GroupFooterFormats[i].Count; j++)
                {
                    ClientCellFormat clientCellFormat = ClientCellFormat.Load(pageInfo, reportFormat.GroupFooterFormats[i][j]);
                    clientReportFormat.GroupHeaderFormats.Add(clientCellFormat);
                    clientCellFormats.Add(clientCellFormat);
                }
                clientReportFormat.GroupFooterFormats.Add(clientCellFormats);
            }
            // LOAD DETAIL FORMATS
            clientReportFormat.DetailFormats = new List<ClientCellFormat>();
            for (int i = 0; i < reportFormat.DetailFormats.Count; i++)
            {
                ClientCellFormat clientCellFormat = ClientCellFormat.Load(pageInfo, reportFormat.DetailFormats[i]);
                clientReportFormat.DetailFormats.Add(clientCellFormat);
            }
            // LOAD REPORT FOOTERS
            clientReportFormat.ReportFooterFormats = new List<ClientCellFormat>();
            for (int i = 0; i < reportFormat.ReportFooterFormats.Count; i++)
            {
                ClientCellFormat clientCellFormat = ClientCellFormat.Load(pageInfo, reportFormat.ReportFooterFormats[i]);
                clientReportFormat.ReportFooterFormats.Add(clientCellFormat);
            }
            return clientReportFormat;
        }
    }
}
