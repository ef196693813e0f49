/*
 * Copies the data and series labels of a selected chart point between the API object and its
 * client form. Both methods take pageInfo without using it, and Save writes into an existing
 * point.
 */
namespace WebReports.UI.Client
{
    public class ClientExpressViewChartSelectedPoint
    {
        public string DataLabel;
        public string SeriesLabel;

        public void Save(Api.Common.PageInfo pageInfo, Api.ExpressView.ExpressViewChartSelectedPoint selectedPoint)
        {
            selectedPoint.DataLabel = DataLabel;
            selectedPoint.SeriesLabel = SeriesLabel;
        }

        public static ClientExpressViewChartSelectedPoint Load(Api.Common.PageInfo pageInfo, Api.ExpressView.ExpressViewChartSelectedPoint selectedPoint)
        {
            return new ClientExpressViewChartSelectedPoint
            {
                DataLabel = selectedPoint.DataLabel,
                SeriesLabel = selectedPoint.SeriesLabel
            };
        }
    }
}
