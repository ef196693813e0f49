using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using WebReports.Api.Common;

namespace WebReports.Api.Widgets
{
    /// <summary>The client's copy of a widget: its id, kind and settings (JSON).</summary>
    public partial class WidgetParcel
    {
        public int Id;
        public string Name;
        public string JavascriptClassName;
        public string Settings;
    }

    /// <summary>A widget a report shows in a cell (a chart, a gauge, a map), with its settings.</summary>
    public partial class Widget
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string JavascriptClassName { get; set; }
        public string Settings { get; set; }

        public WidgetParcel GetWidgetParcel(bool forDesign, object context, bool forExecution = false)
        {
            var report = context as Reports.Report;
            // a widget without settings of its own (a visualization's chart) sends its properties, so a save rebuilds it
            var settings = Settings ?? JsonConvert.SerializeObject(this);
            return new WidgetParcel { Id = Id, Name = Name, JavascriptClassName = JavascriptClassName, Settings = settings, data = report == null ? null : GetData(report.PageInfo, report) };
        }

        public static WidgetParcel LoadWidgetParcelFromJson(PageInfo pageInfo, string json)
        {
            return JsonConvert.DeserializeObject<WidgetParcel>(json);
        }
    }

    public partial class ReportWidgetCollection : List<Widget>
    {
        public Widget GetById(int id) { return this.FirstOrDefault(w => w.Id == id); }

        public static ReportWidgetCollection LoadFromParcels(WidgetParcel[] parcels, PageInfo pageInfo)
        {
            var widgets = new ReportWidgetCollection();
            // the chart, gauge or map the parcel names, with its settings (a plain widget lost a chart's fields on a designer save)
            widgets.AddRange(parcels.Select(p => WidgetFactory.LoadFromWidgetParcel(new SessionInfo(pageInfo), p.Name, p)));
            return widgets;
        }
    }
}
