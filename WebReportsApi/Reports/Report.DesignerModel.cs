using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Xml.Linq;
using WebReports.Api.Common;
using WebReports.Api.ExpressView;

namespace WebReports.Api.Reports
{
    // What the advanced designer (DesignCtrl and its dialogs) reads of a report beside the execution model.
    public partial class Report
    {
        /// <summary>The designer's options menu leaves out categories, sorts or filters.</summary>
        public bool SuppressCategoryOptions { get; set; }
        public bool SuppressSortsInterface { get; set; }
        public bool SuppressFiltersInterface { get; set; }
    }

    public partial class Section
    {
        /// <summary>A repeating group (sub report) holding its own sections; sections worked out from rows are plain.</summary>
        public bool IsSubreport { get; set; }
        public List<Section> Sections { get; set; } = new List<Section>();
        /// <summary>The crosstab whose control cell sits in this section, or -1.</summary>
        public int CrossTabId { get { var c = Cells.FirstOrDefault(x => x.IsCrossTabControl); return c == null ? -1 : c.CrossTabId; } }
        public bool HasCrossTab { get { return CrossTabId >= 0; } }
    }

    public partial class SectionCollection
    {
        /// <summary>Gathers the sections of each repeating group (from its first row's start flag to the end flag) into one sub report section.</summary>
        void NestSubreports()
        {
            for (int i = 0; i < Count; i++)
            {
                if (!this[i].Rows[0].SubreportStartFlag)
                    continue;
                int end = i;
                while (end < Count - 1 && !this[end].Rows.Last().SubreportEndFlag)
                    end++;
                var inner = GetRange(i, end - i + 1);
                var subreport = new Section { IsSubreport = true, SectionType = inner[0].SectionType, GroupBreakName = inner[0].GroupBreakName, StartRowNum = inner[0].StartRowNum, EndRowNum = inner[inner.Count - 1].EndRowNum,
                    Sections = inner, Rows = inner.SelectMany(s => s.Rows).ToList(), Cells = inner.SelectMany(s => s.Cells).ToList() };
                RemoveRange(i, inner.Count);
                Insert(i, subreport);
            }
        }
    }

    /// <summary>The cell that holds a crosstab (its upper left corner) and its place.</summary>
    public partial class ControlCell
    {
        public ControlCell(Cell cell) { Cell = cell; Row = cell.Row; Col = cell.Col; }
        public Cell Cell { get; private set; }
        public int Row { get; private set; }
        public int Col { get; private set; }
    }

    public partial class ReportCellCollection
    {
        public ControlCell GetControlCellByCrossTabId(int crossTabId)
        {
            var cell = this.FirstOrDefault(c => c.IsCrossTabControl && c.CrossTabId == crossTabId);
            return cell == null ? null : new ControlCell(cell);
        }
    }

    public partial class Row
    {
        /// <summary>A group header or footer row.</summary>
        public bool IsGroup { get { return SectionType == "Group Header" || SectionType == "Group Footer"; } }
    }

    public partial class ReportSortCollection
    {
        /// <summary>The data objects the sorts name, once each.</summary>
        public List<string> EntityNames { get { return this.SelectMany(s => s.EntityNames).Distinct(StringComparer.OrdinalIgnoreCase).ToList(); } }
    }

    public partial class GroupFilter
    {
        /// <summary>The group name of a filter on the totals of the whole data set (no group).</summary>
        public const string ForEntireDataSet = "wrEntireDataSet";
    }

    public partial class ReportValidationError
    {
        /// <summary>The message as html for the report errors list.</summary>
        public string GetErrorHtml(PageInfo pageInfo, Report report) { return HttpUtility.HtmlEncode(Message); }
    }

    /// <summary>An action event a cell runs when clicked, by the setup's event id.</summary>
    public partial class ReportActionItem
    {
        public int EventId { get; set; }
    }

    /// <summary>A cell's action events, kept as the ids in Cell.ActionItems' delimited text.</summary>
    public partial class ReportActionItemCollection : List<ReportActionItem>
    {
        public ReportActionItemCollection(PageInfo pageInfo) { }

        public string DelimitedString
        {
            get { var list = new DelimitedList(); list.AddRange(this.Select(i => i.EventId.ToString())); return list.DelimitedString; }
            set
            {
                Clear();
                int id;
                foreach (var s in new DelimitedList { DelimitedString = value })
                    if (int.TryParse(s, out id)) Add(new ReportActionItem { EventId = id });
            }
        }
    }
}

namespace WebReports.Api.ExpressView
{
    public partial class ExpressView
    {
        /// <summary>The sorts of the ExpressView as an advanced report has them: groups first, then the sorts.</summary>
        public Reports.SortCollection AdvancedSorts
        {
            get { return ExpressViewConverter.ConvertToAdvancedReport(pageInfo, this, new ExpressViewConverterOptions()).Sorts; }
        }
    }
}

namespace WebReports.Api.Common
{
    public partial class ParameterCollection
    {
        /// <summary>The ids of the parameters users see, sorted by id when asked.</summary>
        public string[] GetNonHiddenParameterIds(bool sort)
        {
            var ids = this.Where(p => !p.IsHidden).Select(p => p.Id);
            return (sort ? ids.OrderBy(i => i, StringComparer.OrdinalIgnoreCase) : ids).ToArray();
        }
    }

    public partial class SetupData
    {
        /// <summary>
        /// The data source ETL reports write to, in the ETL designer mode only (else null). ETL is a licensed feature
        /// and no licence is valid here, so no target's data types are set up.
        /// </summary>
        public Data.DbConnect GetEtlTargetDbConnect()
        {
            return ReportDesignerMode == wrReportDesignerMode.Etl ? new Data.DbConnect() : null;
        }
    }
}

namespace WebReports.Api.Data
{
    /// <summary>A column data type an ETL target offers.</summary>
    public partial class EtlDataType
    {
        public string Title { get; set; }
    }

    public partial class DbConnect
    {
        /// <summary>The ETL target's column data types by id; null when not set up.</summary>
        public Dictionary<string, EtlDataType> EtlDataTypes { get; set; }
    }
}

namespace WebReports.Api.Reports
{
    using WebReports.Api.Programmability;

    /// <summary>A report's own event: at the point EventType, the setup's server event EventId runs.</summary>
    public partial class ReportServerEvent
    {
        public ReportServerEvent(PageInfo pageInfo) { }
        public ServerEventType EventType { get; set; }
        public int EventId { get; set; }
    }

    /// <summary>The report's events (ReportEventCtrl sets them); with them the setup's events set to the same point (global ones) run.</summary>
    public partial class ReportServerEventCollection : List<ReportServerEvent>
    {
        readonly Func<SetupData> setup;
        public ReportServerEventCollection(Func<SetupData> setup) { this.setup = setup; }

        /// <summary>The points of a dialog's OK: the setup's global event and the report's own one are the same point.</summary>
        static readonly ServerEventType[][] dialogOkPoints =
        {
            new[] { ServerEventType.OnOkParametersDialog, ServerEventType.ReportParametersDialogOkAction },
            new[] { ServerEventType.OnOkFiltersDialog, ServerEventType.ReportFiltersDialogOkAction }
        };

        static ServerEventType[] SamePoint(ServerEventType type)
        {
            return dialogOkPoints.FirstOrDefault(p => p.Contains(type)) ?? new[] { type };
        }

        public bool IsEventDefined(ServerEventType type)
        {
            return SamePoint(type).Any(t => this.Any(e => e.EventType == t) || setup().ServerEvents.GetItems(t).Count > 0);
        }

        /// <summary>Runs the report's events of the point, then the global ones (each event once); returns the last result (null: none ran).</summary>
        public object Execute(ServerEventType type, bool? isReportEvent, params object[] args)
        {
            object result = null;
            ServerEventType[] types = SamePoint(type);
            var reportEvents = this.Where(e => types.Contains(e.EventType)).Select(e => setup().ServerEvents.GetItem(e.EventId)).Where(e => e != null);
            foreach (var serverEvent in reportEvents.Concat(types.SelectMany(t => setup().ServerEvents.GetItems(t))).Distinct())
                result = serverEvent.Execute(args);
            return result;
        }

        internal void Write(XElement design)
        {
            design.Add(this.Select(e => new XElement("ServerEvent", new XAttribute("EventType", e.EventType), new XAttribute("EventId", e.EventId))));
        }

        internal void Read(XElement design)
        {
            foreach (var x in design.Elements("ServerEvent"))
                Add(new ReportServerEvent(null) { EventType = (ServerEventType)Enum.Parse(typeof(ServerEventType), (string)x.Attribute("EventType")), EventId = (int)x.Attribute("EventId") });
        }
    }
}

namespace WebReports.Api.Programmability
{
    public partial class ServerEvent
    {
        /// <summary>The points a report's own events can be set to (those the report's screens and runs fire).</summary>
        public static ServerEventType[] GetReportEventTypes()
        {
            return new[] { ServerEventType.BeforeOpenParameterForm, ServerEventType.PromptParameters, ServerEventType.RenderingDataFieldsSortFields,
                ServerEventType.ReportExecParametersLoad, ServerEventType.ReportFiltersDialogOkAction, ServerEventType.ReportParametersDialogOkAction };
        }
    }
}
