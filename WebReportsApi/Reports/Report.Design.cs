using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using WebReports.Api.Common;

namespace WebReports.Api.Reports
{
    // What the report designers set on a report beside what a run reads: data objects (categories), columns,
    // options, theme; kept in the report's stored XML under <Design>.
    public partial class Report
    {
        public enum ReportNoDataRenderType { ShowReport = 0, ShowMessage = 1, NoData = 2, Select = 3, Select100PercentRows = 4 }
        public enum TreeShortcut { Default = 0, Viewer = 1, Export = 2, DirectExport = 3 }

        public string ReportTheme { get; set; }
        public string IncludeSetupInfo { get; set; } = "none";
        public bool ShowExecuteForm { get; set; }
        public ReportNoDataRenderType NoDataRenderType { get; set; }
        public bool SuppressFormatting { get; set; }
        public string PageSize { get; set; } = "Letter";
        public string PageOrientation { get; set; } = "Portrait";
        public wrFilterExecutionWindow FilterExecutionWindow { get; set; }
        /// <summary>Excel output: rows and columns frozen (1 = none), and whether the grid lines show.</summary>
        public int ExcelFreezeRows { get; set; } = 1;
        public int ExcelFreezeColumns { get; set; } = 1;
        public bool ExcelShowGridLines { get; set; }

        /// <summary>The report's data objects (its categories): copies of the setup's, with the report's own settings.</summary>
        public ReportEntityCollection Entities { get; set; } = new ReportEntityCollection();
        public ReportEntityCollection EntitiesNoSchema { get { return Entities; } }
        public void ClearEntities() { Entities.Clear(); }

        public ColumnCollection Columns { get; set; } = new ColumnCollection();
        /// <summary>Background colours the body rows take in turn.</summary>
        public List<string> ShadingPattern { get; set; } = new List<string>();

        static readonly string[] designProperties = { "Description", "FilterDescription", "ReportTheme", "IncludeSetupInfo", "ShowExecuteForm",
            "NoDataRenderType", "ShowGrid", "SuppressFormatting", "PageSize", "PageOrientation", "FitToPageWidth", "SimulatePdf", "AllowOutputHtml",
            "AllowOutputExcel", "AllowOutputPdf", "AllowOutputRtf", "AllowOutputCsv", "ReportTreeShortcut", "FilterExecutionWindow", "ExcelFreezeRows", "ExcelFreezeColumns", "ExcelShowGridLines",
            "UseCacheExecution" };

        XElement WriteDesign()
        {
            var e = DesignXmlIo.Write(new XElement("Design"), this, designProperties);
            e.Add(Entities.Select(x => new XElement("Entity", new XAttribute("Name", x.Name ?? ""), new XAttribute("Category", x.Category ?? ""),
                new XAttribute("GroupByFlag", x.GroupByFlag), new XAttribute("ClonedFrom", x.ClonedFrom ?? ""))));
            e.Add(Columns.Select(c => DesignXmlIo.Write(new XElement("Column"), c)));
            e.Add(ShadingPattern.Select(s => new XElement("Shading", s)));
            e.Add(WriteParameters());
            e.Add(Widgets.Select(w => w.ToXml()));
            ServerEvents.Write(e);
            WriteDialogs(e);
            WriteRuns(e);
            for (int r = 0; r < Rows.Count; r++)
            {
                e.Add(DesignXmlIo.Write(new XElement("Row", new XAttribute("r", r), new XAttribute("Shading", Rows[r].ShadingColors.DelimitedString)), Rows[r], "Role", "Height", "PagebreakFlag", "CollapseHeaderFlag", "RepeatFlag", "SubreportStartFlag", "SubreportEndFlag"));
                for (int c = 0; c < Rows[r].Cells.Count; c++)
                    e.Add(Rows[r].Cells[c].DesignXml(r, c));
            }
            return e;
        }

        void ReadDesign(XElement e)
        {
            if (e == null) return;
            DesignXmlIo.Read(e, this);
            foreach (var x in e.Elements("Entity"))
            {
                var name = (string)x.Attribute("Name");
                var source = pageInfo == null || pageInfo.SetupData == null ? null : pageInfo.SetupData.Entities.GetEntity(name);
                var entity = source != null ? source.Clone() : new Entity { Name = name, Id = name };
                entity.Category = (string)x.Attribute("Category");
                entity.GroupByFlag = (bool?)x.Attribute("GroupByFlag") ?? false;
                entity.ClonedFrom = NullIfEmpty((string)x.Attribute("ClonedFrom"));
                Entities.Add(entity);
            }
            Columns.AddRange(e.Elements("Column").Select(x => { var c = new Column(pageInfo); DesignXmlIo.Read(x, c); return c; }));
            ShadingPattern.AddRange(e.Elements("Shading").Select(x => x.Value));
            ReadParameters(e);
            Widgets.AddRange(e.Elements("Widget").Select(WebReports.Api.Widgets.Widget.FromXml));
            ServerEvents.Read(e);
            ReadDialogs(e);
            foreach (var x in e.Elements("Row"))
            {
                int r = (int)x.Attribute("r");
                if (r < Rows.Count) { DesignXmlIo.Read(x, Rows[r]); Rows[r].ShadingColors.DelimitedString = (string)x.Attribute("Shading"); }
            }
            foreach (var x in e.Elements("Cell"))
            {
                int r = (int)x.Attribute("r"), c = (int)x.Attribute("c");
                if (r < Rows.Count && c < Rows[r].Cells.Count) Rows[r].Cells[c].ReadDesignXml(x);
            }
            ReadRuns(e);
        }
    }

    public partial class ReportObject
    {
        public string Description { get; set; } = "";
        public Report.TreeShortcut ReportTreeShortcut { get; set; }
        public string FilterDescription { get; set; }
    }

    public partial class Row
    {
        public Row() { }
        public Row(PageInfo pageInfo) { }

        /// <summary>Part of the express layout the row holds: title, separator, header, groupheader, groupspace, detail, grouptotal, reporttotal, footer.</summary>
        public string Role { get; set; }
        public int Height { get; set; }
        public bool PagebreakFlag { get; set; }
        public bool CollapseHeaderFlag { get; set; }
        public bool RepeatFlag { get; set; }
        public bool SubreportStartFlag { get; set; }
        public bool SubreportEndFlag { get; set; }
        public DelimitedList ShadingColors { get; set; } = new DelimitedList();
        public bool IsGroupHeader { get { return SectionType == "Group Header"; } }
    }

    /// <summary>A layout column: its width, label and the aggregate its totals show.</summary>
    public partial class Column
    {
        public Column() { }
        public Column(PageInfo pageInfo) { }

        public int Width { get; set; } = 100;
        public string Label { get; set; }
        public bool IsHidden { get; set; }
        public string SortBy { get; set; }
        public CellAggFunction.AggMethod AggMethod { get; set; }
    }

    public partial class ColumnCollection : List<Column> { }

    /// <summary>The data objects of a report.</summary>
    public partial class ReportEntityCollection : List<Entity>
    {
        public Entity GetEntity(string name)
        {
            return this.FirstOrDefault(e => string.Equals(e.Name, name, StringComparison.OrdinalIgnoreCase) || string.Equals(e.Id, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Adds the data object unless one of that name is there.</summary>
        public new void Add(Entity entity)
        {
            if (GetEntity(entity.Name) == null) base.Add(entity);
        }

        public void AddAllowingDuplicates(Entity entity) { base.Add(entity); }
    }
}

namespace WebReports.Api.Reports
{
    using WebReports.Api.Widgets;

    public partial class Report
    {
        public ReportCrossTabCollection CrossTabs { get; set; } = new ReportCrossTabCollection();
        public ReportWidgetCollection Widgets { get; set; } = new ReportWidgetCollection();
        public ReportLevelParameterCollection Parameters { get; set; } = new ReportLevelParameterCollection();
        /// <summary>Runs read the rows the report's cache job kept while its cache is valid (see ExecuteReport.ReadCache).</summary>
        public bool UseCacheExecution { get; set; }
        /// <summary>Set for a cache job's run: the file it keeps its rows in (not stored with the report).</summary>
        public string ExecutionCacheFile { get; set; }
        public SortCollection InteractiveSorts { get; set; } = new SortCollection();
    }

    /// <summary>The parameters a report defines itself.</summary>
    public partial class ReportLevelParameterCollection : ParameterCollection { }
}
