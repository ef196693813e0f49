/*
 * Edits the report's server events as a grid of rows, each pairing an event type with a configured
 * action and having a delete button. On load, LoadCallback restores the report from client data,
 * renders the control and returns its HTML. Page_Load defines the columns first and then adds one
 * row per event in the report. On confirm, OkCallback restores the report again, and SaveData
 * replaces the event list with the grid rows before the updated report data is returned. Both
 * callbacks depend on PageInfo being set first, since every method reads the report through it.
 */
using System;
using WebReports.Ajax;
using WebReports.Api.Common;
using WebReports.Api.Programmability;
using WebReports.Api.Reports;
using WebReports.UI.Client;

namespace WebReports.UI.Controls
{

    public class ReportEventCtrl : System.Web.UI.UserControl
    {
        // to avoid compiler warning "is never assigned to and will always have its default value null":
        protected System.Web.UI.HtmlControls.HtmlGenericControl MainDiv;
        protected GridCtrl EventGrid;
        protected ImageBtn AddBtn;

        /// <summary>
        /// Write-only through the PageInfo property; SetupEventsGrid, LoadData and SaveData all
        /// read it, so it must be set before any of them runs.
        /// </summary>
        private PageInfo pageInfo;

        protected void Page_Load(object sender, EventArgs e)
        {
            // register js
            UIUtilities.RegisterJavascriptResource(this, "ReportEventCtrl");
            // The columns must exist before LoadData, because rows address their cells by the
            // column keys "event" and "action".
            SetupEventsGrid();

            // fill table
            LoadData();
        }

        public PageInfo PageInfo { set { pageInfo = value; } }

        // Events
        private void SetupEventsGrid()
        {
            // report events
            HtmTableColumn eventsColumn = EventGrid.Columns.AddNewColumn();
            eventsColumn.Id = "ReportEventType";
            eventsColumn.Key = "event";
            eventsColumn.Template.TemplateType = HtmlTableColumnTemplateType.DropDown;

            foreach (ServerEventType et in ServerEvent.GetReportEventTypes())
            {
                // The caption is a language key built from the enum name, e.g.
                // "ReportEvent{0}Event" becomes a key with the type's name in it, and the value is
                // the plain enum name that SaveData later parses.
                eventsColumn.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem(string.Format("ReportEvent{0}Event", et.ToString()), et.ToString(), HtmlTableColumnTemplateDropdownItemType.Language));
            }

            // events actions
            eventsColumn = EventGrid.Columns.AddNewColumn();
            eventsColumn.Id = "ReportEventAction";
            eventsColumn.Key = "action";
            eventsColumn.Template.TemplateType = HtmlTableColumnTemplateType.DropDown;
            eventsColumn.Resizable = true;

            foreach (ServerEvent se in pageInfo.SetupData.ServerEvents)
            {
                // Each action item shows the server event's name and uses its Id as text, which
                // SaveData converts back with Int32.Parse.
                eventsColumn.Template.Dropdown.Items.Add(new HtmlTableColumnTemplateDropdownItem(null, se.Name, se.Id.ToString(), HtmlTableColumnTemplateDropdownItemType.Language));
            }

            // delete button
            eventsColumn = EventGrid.Columns.AddNewColumn();
            // The third column holds only the row delete button.
            eventsColumn.Template.TemplateType = HtmlTableColumnTemplateType.DeleteButton;
        }

        private void LoadData()
        {
            // The rows follow the order of the report's ServerEvents list, and SaveData rebuilds
            // that list in grid row order.
            foreach (ReportServerEvent serverEvent in pageInfo.Report.ServerEvents)
            {
                HtmTableRow row = EventGrid.Rows.AddNewRow();

                // Selected values are stored as strings: the enum name for the event and the
                // numeric Id for the action.
                row.Cells.GetCell("event").SelectedValue = serverEvent.EventType.ToString();
                row.Cells.GetCell("action").SelectedValue = serverEvent.EventId.ToString();
            }
        }

        public void SaveData(string gridHtml)
        {
            // first remove all events from the report object
            pageInfo.Report.ServerEvents.Clear();

            // The grid HTML posted from the client is parsed into rows; any row left in the grid,
            // including a newly added one, becomes an event.
            HtmTable table = new HtmTable(gridHtml);
            foreach (HtmTableRow row in table.Rows)
            {
                ReportServerEvent re = new ReportServerEvent(pageInfo);

                // Enum.Parse is called with ignoreCase true, so the type name matches regardless
                // of letter case. An unknown name throws, and so does a non-numeric action on the
                // next step; since the list was already cleared, the rows before the failing one
                // stay added and the rest do not.
                re.EventType = (ServerEventType)Enum.Parse(typeof(ServerEventType), row.Cells.GetCell("event").SelectedValue, true);

                // converte to int
                re.EventId = Int32.Parse(row.Cells.GetCell("action").SelectedValue);

                // add it to the end of the list
                pageInfo.Report.ServerEvents.Add(re);
            }
        }

        /// <summary>
        /// The session is required exclusively, so the load and edit of the session's page info are
        /// not interleaved with other requests in that session.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.RequireExclusive, false, false)]
        public static ResponseContent LoadCallback(string reportData)
        {
            // refresh report info
            PageInfo pageInfo = SessionVar.GetPageInfo(true);
            // The report is rebuilt from the client's serialized data before the control reads it,
            // so the grid shows the client's current events rather than a stale session copy.
            pageInfo.ReportObjectFactory.LoadFromData(reportData);

            // load the page
            ControlLoader loader = new ControlLoader(pageInfo);
            // The control is loaded through ControlLoader, so its child controls exist and
            // Page_Load can build and fill EventGrid.
            loader.LoadControl("ReportEventCtrl");

            ReportEventCtrl ctrl = (ReportEventCtrl)loader.UserControl;
            // PageInfo is set on the loaded instance before Render, giving SetupEventsGrid and
            // LoadData the report and setup data they read.
            ctrl.PageInfo = pageInfo;

            // render the container div and send back
            return loader.Render("ReportEventTitleLbl");
        }

        /// <summary>
        /// Like LoadCallback, this takes the session exclusively and reloads the report from client
        /// data first, so SaveData edits the current report.
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.RequireExclusive, false, false)]
        public static string OkCallback(string gridHtml, string reportData)
        {
            PageInfo pageInfo = SessionVar.GetPageInfo(true);
            pageInfo.ReportObjectFactory.LoadFromData(reportData);

            // get grid rows
            ReportEventCtrl ctrl = new ReportEventCtrl();
            // The control is created with new and not through ControlLoader; only SaveData is
            // called, and it needs nothing but PageInfo.
            ctrl.PageInfo = pageInfo;
            ctrl.SaveData(gridHtml);

            // send back report data (Need to add new HTML entities, i.e. marked data table cells need ids)
            return pageInfo.Report.GetClientSideData();
        }
    }
}
