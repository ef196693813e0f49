using System;
using System.Collections.Generic;
using System.Linq;
using WebReports.Api.Common;
using WebReports.Api.Reports;

namespace WebReports.Api.ReportBuild
{
    /// <summary>
    /// Builds and reads the layout of an express report on the page's report: data columns (a header in the
    /// page header, a field in the detail row), groups on sorted fields (header, space, totals), report totals,
    /// and a page header (title, image, separator) and footer (page number, image). Rows and cells carry their
    /// part of the layout in Role.
    /// </summary>
    public partial class ExpressReportBuilder
    {
        const string PageHeader = "Page Header", GroupHeader = "Group Header", GroupFooter = "Group Footer";
        readonly PageInfo pageInfo;
        readonly Report report;

        public ExpressReportBuilder(PageInfo pageInfo) : this(pageInfo, pageInfo.Report) { }

        /// <summary>A builder over another report than the page's (a stored theme's).</summary>
        public ExpressReportBuilder(PageInfo pageInfo, Report report)
        {
            this.pageInfo = pageInfo;
            this.report = report;
        }

        Row RowOf(string role, string group = null)
        {
            return report.Rows.FirstOrDefault(r => RoleOf(r) == role && (group == null || r.GroupBreakName == group));
        }

        /// <summary>A row's part of the layout; for rows of other designers, the one its section stands for.</summary>
        static string RoleOf(Row r)
        {
            if (r.Role != null) return r.Role;
            switch (r.SectionType)
            {
                case PageHeader: return "header";
                case "Detail": return "detail";
                case GroupHeader: return "groupheader";
                case GroupFooter: return "grouptotal";
                case "Report Footer": return "reporttotal";
                case "Page Footer": return "footer";
            }
            return null;
        }

        Row AddRow(string section, string role, string group = null, int at = -1)
        {
            var row = new Row(pageInfo) { SectionType = section, Role = role, GroupBreakName = group };
            if (at < 0) report.Rows.Add(row); else report.Rows.Insert(at, row);
            return row;
        }

        static Cell NewCell(string text, string role = null)
        {
            return new Cell { Type = CellType.Text, Text = text ?? "", Role = role };
        }

        /// <summary>Text naming a field of the setup's data objects (Entity.Column) makes a data cell; other text stays text.</summary>
        void SetText(Cell cell, string text)
        {
            cell.Text = text ?? "";
            string f = cell.Text.Trim().TrimStart('[', '{').TrimEnd(']', '}');
            int dot = f.IndexOf('.');
            cell.Type = dot > 0 && pageInfo.SetupData != null && pageInfo.SetupData.Entities.GetEntity(f.Substring(0, dot)) != null ? CellType.Data : CellType.Text;
        }

        public int NumDataColumns { get { return report.Columns.Count; } }

        /// <summary>The layout's mistakes: columns whose field names no column of the setup's data objects; with repair their cells become text.</summary>
        public List<string> Validate(bool repair = false)
        {
            var errors = new List<string>();
            var detail = RowOf("detail");
            if (detail != null)
                foreach (var cell in detail.Cells.Where(c => c.Type == CellType.Data && !c.AreDataFieldsValid))
                {
                    errors.Add(cell.Text);
                    if (repair) cell.Type = CellType.Text;
                }
            return errors;
        }

        public int AddDataColumn(int width, string headerText, string bodyText, CellAggFunction.AggMethod aggMethod)
        {
            var header = RowOf("header") ?? AddRow(PageHeader, "header");
            var detail = RowOf("detail") ?? AddRow("Detail", "detail");
            report.Columns.Add(new Column(pageInfo) { Width = width, Label = headerText, AggMethod = aggMethod });
            header.Cells.Add(NewCell(headerText));
            var body = NewCell(null);
            SetText(body, bodyText);
            detail.Cells.Add(body);
            foreach (var total in report.Rows.Where(r => RoleOf(r) == "grouptotal" || RoleOf(r) == "reporttotal"))
                total.Cells.Add(TotalCell(report.Columns.Count - 1));
            return report.Columns.Count - 1;
        }

        Cell TotalCell(int i)
        {
            var method = report.Columns[i].AggMethod;
            var body = GetDataCell(i);
            var function = CellAggFunction.FunctionName(method);
            if (function == null || body == null || body.Type != CellType.Data) return NewCell(null);
            return new Cell { Type = CellType.Data, Text = body.Text, SumFlag = true, AggFunction = function, Format = body.Format };
        }

        public void SetColumnInfo(int i, string label) { report.Columns[i].Label = label; }
        public int GetColumnWidth(int i) { return report.Columns[i].Width; }
        public CellAggFunction.AggMethod GetAggregateMethod(int i) { return report.Columns[i].AggMethod; }

        Cell CellAt(Row row, int i) { return row != null && i < row.Cells.Count ? row.Cells[i] : null; }
        public Cell GetDataHeaderCell(int i) { return CellAt(RowOf("header"), i); }
        public Cell GetDataCell(int i) { return CellAt(RowOf("detail"), i); }

        public bool SuppressDetailRow
        {
            get { var row = RowOf("detail"); return row != null && row.SuppressFlag; }
            set { var row = RowOf("detail"); if (row != null) row.SuppressFlag = value; }
        }

        public List<string> ShadingPattern
        {
            get { return report.ShadingPattern; }
            set { report.ShadingPattern = value ?? new List<string>(); }
        }

        /// <summary>Adds a group on a sorted field; groups nest in the order they are added.</summary>
        public void AddGroup(string name, bool hasHeader, bool hasSpace, string headerText, bool hasTotal)
        {
            int at = report.Rows.FindIndex(r => RoleOf(r) == "detail");
            if (at < 0) at = report.Rows.Count;
            if (hasHeader)
            {
                var header = AddRow(GroupHeader, "groupheader", name, at++);
                var cell = NewCell(null);
                SetText(cell, string.IsNullOrEmpty(headerText) ? name : headerText);
                cell.ColSpan = Math.Max(1, NumDataColumns);
                header.Cells.Add(cell);
            }
            if (hasSpace)
                AddRow(GroupHeader, "groupspace", name, at++).Cells.Add(NewCell(null));
            if (hasTotal)
            {
                int footerAt = report.Rows.FindIndex(at, r => RoleOf(r) == "detail") + 1;
                var total = AddRow(GroupFooter, "grouptotal", name, footerAt);
                for (int i = 0; i < NumDataColumns; i++) total.Cells.Add(TotalCell(i));
            }
        }

        public List<string> GroupNames
        {
            get
            {
                var names = new List<string>();
                foreach (var r in report.Rows.Where(r => (r.SectionType == GroupHeader || r.SectionType == GroupFooter) && r.GroupBreakName != null))
                    if (!names.Contains(r.GroupBreakName)) names.Add(r.GroupBreakName);
                return names;
            }
        }

        public bool HasGroupHeader(string name) { return RowOf("groupheader", name) != null; }
        public bool HasGroupSpace(string name) { return RowOf("groupspace", name) != null; }
        public bool HasGroupTotal(string name) { return RowOf("grouptotal", name) != null; }
        public Cell GetGroupHeaderCell(string name) { return CellAt(RowOf("groupheader", name), 0); }
        public Cell GetGroupSpaceCell(string name) { return CellAt(RowOf("groupspace", name), 0); }
        public Cell GetGroupTotalCell(string name, int i) { return CellAt(RowOf("grouptotal", name), i); }

        public void AddReportTotal()
        {
            var total = AddRow("Report Footer", "reporttotal");
            for (int i = 0; i < NumDataColumns; i++) total.Cells.Add(TotalCell(i));
        }

        public bool HasReportTotal { get { return RowOf("reporttotal") != null; } }
        public Cell GetReportTotalCell(int i) { return CellAt(RowOf("reporttotal"), i); }

        public bool HasPageHeader { get { return RowOf("title") != null; } }

        /// <summary>Adds the title/image row and a separator row above the column headers.</summary>
        public void AddPageHeader(bool hasTitle, bool hasImage, bool isTitleLeft, int titleColSpan, int imageColSpan, string imageText)
        {
            int at = Math.Max(0, report.Rows.FindIndex(r => RoleOf(r) == "header"));
            var row = AddRow(PageHeader, "title", null, at);
            AddPair(row, hasTitle ? new Cell { Type = CellType.Text, Text = report.BaseName ?? "", Role = "title", ColSpan = titleColSpan } : null,
                hasImage ? new Cell { Type = CellType.Text, Text = imageText ?? "", Role = "image", ColSpan = imageColSpan } : null, isTitleLeft);
            AddRow(PageHeader, "separator", null, at + 1).Cells.Add(new Cell { Type = CellType.Text, Text = "", Role = "separator", ColSpan = Math.Max(1, NumDataColumns) });
        }

        static void AddPair(Row row, Cell first, Cell other, bool firstLeft)
        {
            var cells = new[] { first, other }.Where(c => c != null).ToList();
            if (!firstLeft) cells.Reverse();
            row.Cells.AddRange(cells);
        }

        Cell RoleCell(string rowRole, string cellRole)
        {
            var row = RowOf(rowRole);
            return row == null ? null : row.Cells.FirstOrDefault(c => c.Role == cellRole);
        }

        bool IsLeft(string rowRole, string cellRole)
        {
            var row = RowOf(rowRole);
            return row != null && row.Cells.Count > 0 && row.Cells[0].Role == cellRole;
        }

        public Cell PageHeaderTitleCell { get { return RoleCell("title", "title"); } }
        public Cell PageHeaderImageCell { get { return RoleCell("title", "image"); } }
        public Cell PageHeaderSeparatorCell { get { return RoleCell("separator", "separator"); } }
        public bool IsPageHeaderTitleLeft { get { return IsLeft("title", "title"); } }
        public bool IsPageHeaderImageLeft { get { return IsLeft("title", "image"); } }

        /// <summary>Adds the page footer row: page number and image.</summary>
        public void AddPageFooter(bool hasNumber, bool hasImage, bool isNumberLeft, int numberColSpan, int imageColSpan, string imageText)
        {
            var row = AddRow("Page Footer", "footer");
            AddPair(row, hasNumber ? new Cell { Type = CellType.Text, Text = "", Role = "number", ColSpan = numberColSpan } : null,
                hasImage ? new Cell { Type = CellType.Text, Text = imageText ?? "", Role = "image", ColSpan = imageColSpan } : null, isNumberLeft);
        }

        public Cell PageFooterNumberCell { get { return RoleCell("footer", "number"); } }
        public Cell PageFooterImageCell { get { return RoleCell("footer", "image"); } }
        public bool IsPageFooterNumberLeft { get { return IsLeft("footer", "number"); } }
        public bool IsPageFooterImageLeft { get { return IsLeft("footer", "image"); } }
    }
}
