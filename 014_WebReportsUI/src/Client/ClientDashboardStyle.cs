/*
 * Mirrors the API Style of a dashboard item, holding the horizontal and vertical alignments as
 * strings. ClientHelper converts the alignments between enum and string in both directions. Border
 * colors and widths, background and rounded edges are copied one to one. The client field
 * Background corresponds to the API property BackgroundColor.
 */
using System;
using WebReports.Api;
using WebReports.Api.Composite.Dashboard;

namespace WebReports.UI.Client
{
    public class ClientDashboardStyle
    {
        public String HorizontalAlign;
        public String VerticalAlign;
        public String BorderTopColor;
        public String BorderBottomColor;
        public String BorderLeftColor;
        public String BorderRightColor;
        public int BorderTopWidth;
        public int BorderBottomWidth;
        public int BorderLeftWidth;
        public int BorderRightWidth;
        public String Background;
        public bool RoundedEdges;

        /// <summary>
        /// Defaults are the string forms of the Default alignments, empty colors and background,
        /// zero border widths and square edges.
        /// </summary>
        public ClientDashboardStyle()
        {
            HorizontalAlign = ClientHelper.HorizontalAlignToString(wrHorizontalAlign.Default);
            VerticalAlign = ClientHelper.VerticalAlignToString(wrVerticalAlign.Default);
            BorderTopColor = "";
            BorderBottomColor = "";
            BorderLeftColor = "";
            BorderRightColor = "";
            BorderTopWidth = 0;
            BorderBottomWidth = 0;
            BorderLeftWidth = 0;
            BorderRightWidth = 0;
            Background = "";
            RoundedEdges = false;
        }

        public ClientDashboardStyle(Style reportStyle)
        {
            HorizontalAlign = ClientHelper.HorizontalAlignToString(reportStyle.HorizontalAlign);
            VerticalAlign = ClientHelper.VerticalAlignToString(reportStyle.VerticalAlign);
            BorderTopColor = reportStyle.BorderTopColor;
            BorderBottomColor = reportStyle.BorderBottomColor;
            BorderLeftColor = reportStyle.BorderLeftColor;
            BorderRightColor = reportStyle.BorderRightColor;
            BorderTopWidth = reportStyle.BorderTopWidth;
            BorderBottomWidth = reportStyle.BorderBottomWidth;
            BorderLeftWidth = reportStyle.BorderLeftWidth;
            BorderRightWidth = reportStyle.BorderRightWidth;
            Background = reportStyle.BackgroundColor;
            RoundedEdges = reportStyle.RoundedEdges;
        }

        /// <summary>
        /// Save writes every property into a Style that the caller supplies; it does not create or
        /// return one.
        /// </summary>
        public void Save(Style reportDashboardStyle)
        {
            // The alignment strings must be in a form the ClientHelper parse methods accept,
            // because that is how they become enum values again.
            reportDashboardStyle.HorizontalAlign = ClientHelper.StringToHorizontalAlign(HorizontalAlign);
            reportDashboardStyle.VerticalAlign = ClientHelper.StringToVerticalAlign(VerticalAlign);
            reportDashboardStyle.BorderTopColor = BorderTopColor;
            reportDashboardStyle.BorderBottomColor = BorderBottomColor;
            reportDashboardStyle.BorderLeftColor = BorderLeftColor;
            reportDashboardStyle.BorderRightColor = BorderRightColor;
            reportDashboardStyle.BorderTopWidth = BorderTopWidth;
            reportDashboardStyle.BorderBottomWidth = BorderBottomWidth;
            reportDashboardStyle.BorderLeftWidth = BorderLeftWidth;
            reportDashboardStyle.BorderRightWidth = BorderRightWidth;
            reportDashboardStyle.BackgroundColor = Background;
            reportDashboardStyle.RoundedEdges = RoundedEdges;
        }
    }
}
