using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using WebReports.Api.Common;
using WebReports.Api.Reports;

namespace WebReports.Api.Reports
{
    public partial class LinkedReportData
    {
        /// <summary>The stored field pairs ("from|^|to", joined by "|~|"): the report's field and the linked report's field its value filters.</summary>
        public List<string[]> FieldPairs
        {
            get
            {
                return Utilities.SplitString(Fields, "|~|").Select(p => Utilities.SplitString(p, "|^|")).Where(p => p.Length == 2 && p[0] != "" && p[1] != "").ToList();
            }
        }
    }
}

namespace WebReports.Api.Execute
{
    public partial class OutputRow
    {
        /// <summary>
        /// Per cell (null: none), a linked cell's link as Callbacks.Execute.StartExecuteLinked takes it: the linked report, its udf
        /// data, the linked report's fields and the row's values of the report's fields (ReportOutput.FieldSeparator between them).
        /// </summary>
        public string[][] Links;
    }

    public partial class ReportOutput
    {
        /// <summary>What separates the fields and the values of a link, as StartExecuteLinked splits them.</summary>
        public const string FieldSeparator = "[wrFieldSeparator]";

        /// <summary>
        /// The links of the row's linked cells: the link's field pairs, or without pairs the cell's own field, with the data row's
        /// values of the report's fields, each escaped as StartExecuteLinked unescapes it (Regex.Unescape).
        /// </summary>
        static void SetLinks(OutputRow outRow, Row source, object[] row, Func<string, int> index)
        {
            for (int i = 0; i < source.Cells.Count; i++)
            {
                var cell = source.Cells[i];
                var link = cell.LinkedReportData;
                if (!link.HasData || row == null)
                {
                    continue;
                }
                var pairs = link.FieldPairs;
                if (pairs.Count == 0 && cell.Type == CellType.Data)
                {
                    pairs.Add(new[] { cell.Text, cell.Text });
                }
                var values = pairs.Select(p => index(p[0]) < 0 ? "" : LinkValue(row[index(p[0])]));
                outRow.Links = outRow.Links ?? new string[source.Cells.Count][];
                outRow.Links[i] = new[] { link.LinkedReportName, link.LinkedReportUdfData, string.Join(FieldSeparator, pairs.Select(p => p[1])),
                    string.Join(FieldSeparator, values.Select(Regex.Escape)) };
            }
        }

        static string LinkValue(object value)
        {
            if (value is DateTime)
            {
                return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
            return value == null || value is DBNull ? "" : Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
