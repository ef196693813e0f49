/*
 * Carries a chart's settings between the server ExpressViewChart and the client. Save builds new
 * value and label field objects from the client lists, converting each UseValueOfGroup alias to a
 * stored id, and hands the appearance to ClientExpressViewChartAppearance.Save. Load goes the
 * other way: it converts ids back to aliases and clones each field before cleaning its series
 * name.
 */
using System.Collections.Generic;

using WebReports.Api.Charts;
using WebReports.Api.Common;
using WebReports.Api.ExpressView;


namespace WebReports.UI.Client
{
    public class ClientExpressViewChart
    {
        public string ChartType;
        public List<ExpressViewChartFieldObject> ValuesFields;
        public List<ExpressViewChartFieldObject> LabelsFields;
        public ChartDataMethod DataMethod;
        public ExpressViewChartDesignPaneLocation ChartLocation;
        public bool ShowChart;
        public ClientExpressViewChartAppearance Appearance;
        public string ErrorMessage;

        /// <summary>
        /// ValuesFields, LabelsFields and Appearance must be non-null. Both field lists on the
        /// chart are replaced, and each entry is a fresh object rather than the client's own, so
        /// later edits to the client lists do not reach the chart.
        /// </summary>
        public void Save(PageInfo pageInfo, ExpressViewChart chart)
        {
            chart.ChartType = ChartType;

            chart.ValuesFields = new List<ExpressViewChartFieldObject>();
            for (int i = 0; i < ValuesFields.Count; i++)
            {
                ExpressViewChartFieldObject valuesField = new ExpressViewChartFieldObject();
                // Only UseValueOfGroup is translated; AggType, SeriesName, IsFromDetail and
                // FieldIndex are copied unchanged.
                valuesField.UseValueOfGroup = Utilities.ConvertAliasToId(pageInfo, ValuesFields[i].UseValueOfGroup);
                valuesField.AggType = ValuesFields[i].AggType;
                valuesField.SeriesName = ValuesFields[i].SeriesName;
                valuesField.IsFromDetail = ValuesFields[i].IsFromDetail;
                valuesField.FieldIndex = ValuesFields[i].FieldIndex;
                chart.ValuesFields.Add(valuesField);
            }

            chart.LabelsFields = new List<ExpressViewChartFieldObject>();
            for (int i = 0; i < LabelsFields.Count; i++)
            {
                ExpressViewChartFieldObject labelsField = new ExpressViewChartFieldObject();
                labelsField.UseValueOfGroup = Utilities.ConvertAliasToId(pageInfo, LabelsFields[i].UseValueOfGroup);
                labelsField.AggType = LabelsFields[i].AggType;
                labelsField.SeriesName = LabelsFields[i].SeriesName;
                labelsField.IsFromDetail = LabelsFields[i].IsFromDetail;
                labelsField.FieldIndex = LabelsFields[i].FieldIndex;
                chart.LabelsFields.Add(labelsField);
            }

            chart.DataMethod = DataMethod;
            chart.ChartLocation = ChartLocation;
            chart.ShowChart = ShowChart;
            chart.ErrorMessage = ErrorMessage;
            chart.Appearance = new ExpressViewChartAppearance();
            Appearance.Save(pageInfo, chart.Appearance);
        }

        /// <summary>
        /// Returns a new client chart whose lists hold clones of the server field objects, never
        /// the objects themselves.
        /// </summary>
        public static ClientExpressViewChart Load(PageInfo pageInfo, ExpressViewChart chart)
        {
            ClientExpressViewChart clientChart = new ClientExpressViewChart();
            clientChart.ChartType = chart.ChartType;

            clientChart.ValuesFields = new List<ExpressViewChartFieldObject>();
            for (int i = 0; i < chart.ValuesFields.Count; i++)
            {
                // The alias is written back into the chart's own field before Clone, so the chart
                // passed in is left holding aliases instead of ids, and the clone inherits the
                // alias.
                chart.ValuesFields[i].UseValueOfGroup = Utilities.ConvertIdToAlias(pageInfo, chart.ValuesFields[i].UseValueOfGroup);
                ExpressViewChartFieldObject field = chart.ValuesFields[i].Clone(); 
                // Only the clone's SeriesName is cleaned; the chart's own field keeps its original
                // text.
                field.SeriesName = Utilities.RemoveScriptAttacks(field.SeriesName);
                clientChart.ValuesFields.Add(field);
            }

            clientChart.LabelsFields = new List<ExpressViewChartFieldObject>();
            for (int i = 0; i < chart.LabelsFields.Count; i++)
            {
                chart.LabelsFields[i].UseValueOfGroup = Utilities.ConvertIdToAlias(pageInfo, chart.LabelsFields[i].UseValueOfGroup);
                ExpressViewChartFieldObject field = chart.LabelsFields[i].Clone();
                field.SeriesName = Utilities.RemoveScriptAttacks(field.SeriesName);
                clientChart.LabelsFields.Add(field);
            }

            clientChart.DataMethod = chart.DataMethod;
            clientChart.ChartLocation = chart.ChartLocation;
            clientChart.ShowChart = chart.ShowChart;
            clientChart.ErrorMessage = chart.ErrorMessage;
            clientChart.Appearance = ClientExpressViewChartAppearance.Load(pageInfo, chart.Appearance);

            return clientChart;
        }
    }
}
