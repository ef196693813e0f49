/*
 * Maps one report column between the stored ExpressViewColumn and the client, translating its text
 * between stored id form and client alias form and cleaning it in both directions. On load it also
 * works out values the client needs but the server column does not hold: a data type code and
 * whether the column may be filtered or sorted. These come from formula detection, blank detection
 * or the entity setup metadata.
 */
using System.Linq;

using WebReports.Api.Common;
using WebReports.Api.ExpressView;
using WebReports.Api.Reports;


namespace WebReports.UI.Client
{
    public class ClientExpressViewColumn
    {
        public string ColumnText;
        public int Width;
        public CellAggFunction.AggMethod AggType;
        public string FormulaTitle;
        public int DataType;
        public bool IsFilterable;
        public bool IsSortable;
        /// <summary>
        /// A column whose text starts with '=' is treated as a formula rather than as a reference
        /// to an entity field.
        /// </summary>
        public bool IsFormula
        {
            get
            {
                return ColumnText.StartsWith("=");
            }
        }
        public bool IsCustomColumn;
        public bool IsBlank
        {
            get
            {
                return string.IsNullOrEmpty(ColumnText);
            }
        }

        /// <summary>
        /// Only text, width, aggregation and formula title are stored; Load recomputes DataType,
        /// IsFilterable, IsSortable and IsCustomColumn every time.
        /// </summary>
        public void Save(PageInfo pageInfo, ExpressViewColumn column)
        {
            column.ColumnText = Utilities.RemoveScriptAttacks(Utilities.ConvertAliasToId(pageInfo, ColumnText));
            column.Width = Width;
            column.AggType = AggType;
            column.FormulaTitle = Utilities.RemoveScriptAttacks(FormulaTitle);
        }

        public static ClientExpressViewColumn Load(PageInfo pageInfo, ExpressViewColumn column)
        {
            ClientExpressViewColumn clientColumn = new ClientExpressViewColumn();
            clientColumn.ColumnText = Utilities.RemoveScriptAttacks(Utilities.ConvertIdToAlias(pageInfo, column.ColumnText));
            clientColumn.Width = column.Width;
            clientColumn.AggType = column.AggType;
            clientColumn.FormulaTitle = Utilities.RemoveScriptAttacks(column.FormulaTitle);

            // Formulas get code 6 and blank columns get 0 without touching setup; any other text
            // is looked up as an entity column by its alias.
            if (clientColumn.IsFormula)
                clientColumn.DataType = 6;
            else if (clientColumn.IsBlank)
                clientColumn.DataType = 0;
            else
                clientColumn.DataType = pageInfo.SetupData.Entities.GetColumn(clientColumn.ColumnText, false).FormatDataType;

            if (clientColumn.IsFormula)
            {
                clientColumn.IsFilterable = true;
                clientColumn.IsSortable = Utilities.IsFormulaSortable(pageInfo, column.ColumnText);
            }
            else if (clientColumn.IsBlank)
            {
                clientColumn.IsFilterable = false;
                clientColumn.IsSortable = false;
            }
            else
            {
                // Splits the stored text at its first '.', e.g. "Orders.Total" gives entity
                // "Orders" and column "Total". A text with no '.' makes IndexOf return -1, so
                // Substring(0, -1) throws.
                string columnName = column.ColumnText.Substring(column.ColumnText.IndexOf(".") + 1);
                WebReports.Api.Reports.Entity entity = pageInfo.SetupData.Entities.GetEntity(column.ColumnText.Substring(0, column.ColumnText.IndexOf(".")), true, true);
                EntityColumnMetadata entityColumnMetadata = entity.ColumnMetadatas.GetMetadata(columnName, false);

                // Missing metadata means no restriction, while data type 10 blocks both filtering
                // and sorting whatever the metadata says.
                clientColumn.IsFilterable = (entityColumnMetadata == null || entityColumnMetadata.IsFilterable != FilterableType.NotAllowedToFilter) && clientColumn.DataType != 10;
                clientColumn.IsSortable = (entityColumnMetadata == null || entityColumnMetadata.IsSortable != ConditionalBoolean.NotAllowedToSort) && clientColumn.DataType != 10;
                // Finds the entity column whose FullName equals the alias form of the text and
                // takes its formula flag.
                clientColumn.IsCustomColumn = entity.Columns.ToList().Find(e => e.FullName == clientColumn.ColumnText).IsLanvalinFormula;
            }

            return clientColumn;
        }
    }
}
