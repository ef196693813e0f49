/*
 * Builds the HTML select element used to pick the field that a group filter applies to. When the
 * report has sorts, it writes two option groups: the sorts' entity names, and the non-formula sort
 * texts. It always finishes with an option for the entire data set, written last. The three
 * private helpers only append markup to the shared StringBuilder, so they have to be called in
 * open, add, close order.
 */
using System.Net;
using System.Text;
using WebReports.Api.Common;
using WebReports.Api.Reports;

public class DesignGroupCtrlDDHtml
{
    public static string GetData(PageInfo pageInfo, Report report)
    {
        StringBuilder html = new StringBuilder();
        html.Append("<select size=\"1\" id=\"GroupFieldDD\" class=\"dropDown\" style=\"width:100%;\">");
        if (report.Sorts.Count > 0)
        {
            // Entity names and sort texts are HTML-encoded before they are appended. Localized
            // labels are inserted as their Html text without encoding.
            StartGroup(html, pageInfo.LanguageDict.GetInfo("ReportFiltersDataCategoryLbl", false).Html);
            foreach (string entityName in report.Sorts.EntityNames)
            {
                AddOption(html, WebUtility.HtmlEncode(entityName));
            }
            EndGroup(html);

            StartGroup(html, pageInfo.LanguageDict.GetInfo("ReportFiltersSortFieldLbl", false).Html);
            foreach (Sort sort in report.Sorts)
            {
                // Formula sorts are left out of the sort-field group, so only plain sort fields
                // can be picked.
                if (!sort.IsFormula)
                {
                    AddOption(html, WebUtility.HtmlEncode(sort.SortText));
                }
            }
            EndGroup(html);
        }
        // The entire-data-set option shows localized text, but its value is
        // GroupFilter.ForEntireDataSet, so the posted value does not depend on the language.
        AddOption(html, pageInfo.LanguageDict.GetInfo("ReportFiltersGroupFilterEntireDataSet", false).Html, GroupFilter.ForEntireDataSet);
        html.Append("</select>");
        return html.ToString();
    }

    private static void StartGroup(StringBuilder sb, string headerName)
    {
        sb.AppendFormat("<optgroup label=\"{0}\">", headerName);
    }

    private static void AddOption(StringBuilder sb, string text, string value = null)
    {
        // With no explicit value the option's value equals its text. For example, AddOption(sb,
        // "Region") writes <option value="Region">Region</option>.
        sb.AppendFormat("<option value=\"{0}\">{1}</option>", value == null ? text : value, text);
    }

    private static void EndGroup(StringBuilder sb)
    {
        sb.Append("</optgroup>");
    }
}
