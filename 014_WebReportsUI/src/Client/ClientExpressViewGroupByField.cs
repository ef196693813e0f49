/*
 * Maps one group-by break between the stored ExpressViewGroupByField and the client. Load turns
 * the stored break text into a cleaned alias. Unless that text is a formula, it then derives the
 * client-only data type, custom-column flag and filterability from entity setup. Save turns the
 * alias back into a cleaned id and keeps only the text, sort direction and formula title.
 */
using WebReports.Api.Common;
using WebReports.Api.ExpressView;
using WebReports.Api.Reports;


namespace WebReports.UI.Client
{
    public class ClientExpressViewGroupByField
    {
        public string BreakText;
        public int DataType;
        public bool IsFilterable;
        public bool IsSortedAscending;
        public string FormulaTitle;
        /// <summary>
        /// A break text starting with '=' is a formula; BreakText must be non-null when this is
        /// read.
        /// </summary>
        public bool IsFormula
        {
            get
            {
                return BreakText.StartsWith("=");
            }
        }
        public bool IsCustomColumn;

        public static ClientExpressViewGroupByField Load(PageInfo pageInfo, ExpressViewGroupByField groupByField)
        {
            ClientExpressViewGroupByField clientField = new ClientExpressViewGroupByField();
            clientField.BreakText = Utilities.RemoveScriptAttacks(Utilities.ConvertIdToAlias(pageInfo, groupByField.BreakText));

            EntityColumn column = null;
            // Column stays null for formulas, and the two lines after this block check IsFormula
            // before reading it.
            if (!clientField.IsFormula)
            {
                column = pageInfo.SetupData.Entities.GetColumn(clientField.BreakText, false);
            }
            clientField.DataType = clientField.IsFormula ? 0 : column.FormatDataType;
            clientField.IsSortedAscending = groupByField.IsSortedAscending;
            clientField.FormulaTitle = Utilities.RemoveScriptAttacks(groupByField.FormulaTitle);
            clientField.IsCustomColumn = !clientField.IsFormula && column.IsLanvalinFormula;

            // Formula breaks are always filterable; for entity columns, missing metadata also
            // means filtering is allowed.
            if (clientField.IsFormula)
            {
                clientField.IsFilterable = true;
            }
            else
            {
                // Entity and column names come from the stored id form of the break text, not the
                // alias; the column name is everything after the first '.'.
                WebReports.Api.Reports.Entity entity = pageInfo.SetupData.Entities.GetEntity(Utilities.GetEntityName(groupByField.BreakText), true, true);
                string columnName = groupByField.BreakText.Substring(groupByField.BreakText.IndexOf(".") + 1);
                EntityColumnMetadata entityColumnMetadata = entity.ColumnMetadatas.GetMetadata(columnName, false);

                clientField.IsFilterable = entityColumnMetadata == null || entityColumnMetadata.IsFilterable != FilterableType.NotAllowedToFilter;
            }

            return clientField;
        }

        public void Save(PageInfo pageInfo, ExpressViewGroupByField groupByField)
        {
            groupByField.BreakText = Utilities.RemoveScriptAttacks(Utilities.ConvertAliasToId(pageInfo, BreakText));
            groupByField.IsSortedAscending = IsSortedAscending;
            groupByField.FormulaTitle = Utilities.RemoveScriptAttacks(FormulaTitle);
        }
    }
}
