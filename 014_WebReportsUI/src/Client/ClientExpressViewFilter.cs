/*
 * Maps a report filter between the stored ExpressViewFilter and the client, converting the
 * filter's column reference between id and alias. On load it also adds the filter's data type and
 * custom-column flag from entity setup.
 */
using WebReports.Api.Common;
using WebReports.Api.ExpressView;
using WebReports.Api.Reports;


namespace WebReports.UI.Client
{
    public class ClientExpressViewFilter
    {
        public string FilterText;
        public int DataType;
        public string Operator;
        public string[] Values;
        public string Title;
        public bool IsCustomColumn;

        public void Save(PageInfo pageInfo, ExpressViewFilter filter)
        {
            filter.FilterText = Utilities.ConvertAliasToId(pageInfo, FilterText);
            filter.Operator = Operator;
            // The same array is assigned, not copied, so the cleaning loop below rewrites the
            // client's Values as well; Values must be non-null.
            filter.Values = Values;
            filter.Title = Title;

            for (int i = 0; i < Values.Length; i++)
            {
                filter.Values[i] = Utilities.RemoveScriptAttacks(filter.Values[i]);
            }

            filter.Title = Utilities.RemoveScriptAttacks(filter.Title);
        }

        public static ClientExpressViewFilter Load(PageInfo pageInfo, ExpressViewFilter filter)
        {
            ClientExpressViewFilter clientFilter = new ClientExpressViewFilter();
            clientFilter.FilterText = Utilities.ConvertIdToAlias(pageInfo, filter.FilterText);
            clientFilter.Operator = filter.Operator;
            clientFilter.Values = filter.Values;
            clientFilter.Title = filter.Title;

            EntityColumn column = null;
            // Formula filters skip the entity lookup and get data type 0 and no custom-column
            // flag; all other filters are looked up by their alias text.
            if (!filter.IsFormula())
            {
                column = pageInfo.SetupData.Entities.GetColumn(clientFilter.FilterText, false);
            }

            clientFilter.DataType = filter.IsFormula() ? 0 : column.FormatDataType;
            clientFilter.IsCustomColumn = !filter.IsFormula() && column.IsLanvalinFormula;

            return clientFilter;
        }
    }
}
