/*
 * Maps a sort entry between the stored ExpressViewSort and the client, converting its text between
 * id and alias and, on load, building the label shown for it.
 */
using WebReports.Api.Common;
using WebReports.Api.ExpressView;
using WebReports.Api.Reports;


namespace WebReports.UI.Client
{
    public class ClientExpressViewSort
    {
        public string SortText;
        public string DisplayText;
        public bool IsAscending;

        public void Save(PageInfo pageInfo, ExpressViewSort sort)
        {
            sort.SortText = Utilities.ConvertAliasToId(pageInfo, SortText);
            // DisplayText is stored as sent, though Load always rebuilds it from SortText.
            sort.DisplayText = DisplayText;
            sort.IsAscending = IsAscending;
        }

        public static ClientExpressViewSort Load(PageInfo pageInfo, ExpressViewSort sort)
        {
            ClientExpressViewSort clientSort = new ClientExpressViewSort();
            clientSort.SortText = Utilities.ConvertIdToAlias(pageInfo, sort.SortText);
            // Formulas display their full text. Otherwise the second '.'-separated part is shown:
            // "Orders.Total" gives "Total", "A.B.C" gives "B", and a text with no '.' is shown
            // whole.
            if (clientSort.SortText.StartsWith("="))
            {
                clientSort.DisplayText = clientSort.SortText;
            }
            else
            {
                string[] sortTextParts = clientSort.SortText.Split(new char[] { '.' });
                clientSort.DisplayText = sortTextParts.Length > 1 ? sortTextParts[1] : clientSort.SortText;
            }
            clientSort.IsAscending = sort.IsAscending;

            return clientSort;
        }
    }
}
