/*
 * Rebuilds a report's cells, rows and columns from the HTML of the design grid, then optionally
 * validates it, stores it in the repository and updates the scheduler. SaveReportData(html) does
 * the rebuilding and always writes into pageInfo.Report. The overload that takes a Report
 * validates and saves the report passed to it. The static SaveReportProcess, reached through the
 * SaveReport Ajax method, loads report data and widgets first and then rebuilds from the grid.
 * ScheduleAndSaveJob rebuilds the same way but only adjusts cache scheduling. Each path returns
 * the ids of newly created cells so the client can tag its grid.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Linq;
using WebReports.Api.Common;
using WebReports.Api.Reports;
using WebReports.Api.Scheduler;
using WebReports.Api.Widgets;
using WebReports.Ajax;
using WebReports.UI.Client;
using WebReports.UI.Controls;
using SessionVar = WebReports.Api.Common.SessionVar;


namespace WebReports.UI.Callbacks
{
  public class Design
  {
    /// <summary>
    /// Logs save failures and cache-scheduling notes for every instance.
    /// </summary>
    private static readonly Logger logger = Log.GetLogger("Lanvalin Logger");

    /// <summary>
    /// Supplies the report being edited, the site setup values and the report factory for every
    /// method of the instance.
    /// </summary>
    PageInfo pageInfo;

    public Design(PageInfo pageInfo)
    {
      this.pageInfo = pageInfo;
    }

    /// <summary>
    /// Clears and refills, in this order, the cells, rows, columns and interactive sorts of
    /// pageInfo.Report. It returns a CellId only for saveable cells that arrived without a
    /// data-u-cellid attribute.
    /// </summary>
    public List<CellId> SaveReportData(string html)
    {
      //Html grid starts at (1,2)
      int rowZero = 1;
      // The first two table columns are row-header columns, so a cell's report column is its table
      // column minus 2. For example, table column 5 becomes report column 3.
      int colZero = 2;
      // Starts at -1 and is incremented before use for each non-header table row, so the first
      // counted row gets report row 0.
      int firstRowDatarow = -1;

      HtmTable htmTable = new HtmTable(html);
      List<CellId> cellIds = new List<CellId>();

      Report report = pageInfo.Report;

      //Clear out all existing report cells
      report.Cells.Clear();

      //Save report cells from report design grid
      foreach (HtmTableRow htmRow in htmTable.Rows)
      {
        if (htmRow.IsHeader)
        {
          continue;
        }

        firstRowDatarow++;

        foreach (HtmTableCell htmCell in htmRow.Cells)
        {

          if (!htmCell.IsHeader)
          {
            Cell reportCell = new Cell(pageInfo);
            reportCell.Text = htmCell.Text;
            // A cell is Data when its text matches an entity column name; otherwise it is plain
            // Text.
            reportCell.Type = report.Entities.EntityColumns.GetColumn(reportCell.Text) == null ? CellType.Text : CellType.Data;
            reportCell.Row = firstRowDatarow;
            reportCell.Col = htmCell.Column.Index - colZero;
            reportCell.RowSpan = htmCell.RowSpan;
            reportCell.ColSpan = htmCell.ColSpan;
            reportCell.WrapTextFlag = htmCell.WrapText;

            reportCell.Style.Name = htmCell.FontFamily;
            reportCell.Style.Size = htmCell.FontSize;
            reportCell.Style.Bold = htmCell.Bold;
            reportCell.Style.Italic = htmCell.Italic;
            reportCell.Style.Underline = htmCell.Underline;
            // The parse ignores case, but it throws when the attribute text is not an
            // UnderlineType member name.
            reportCell.Style.UnderlineStyle = (CellStyle.UnderlineType)Enum.Parse(typeof(CellStyle.UnderlineType), htmCell.UnderlineStyle, true);

            //Set the Cell Colors
            reportCell.Style.ForegroundColor = htmCell.Color;
            reportCell.Style.BackgroundColor = htmCell.BackgroundColor;

            //Set the Alignments
            reportCell.Style.HorizontalAlign = ClientHelper.StringToHorizontalAlign(htmCell.TextAlign);
            // A missing vertical-align attribute falls back to "middle".
            reportCell.Style.VerticalAlign = ClientHelper.StringToVerticalAlign(htmCell.GetAttributeValue("data-u-verticalalign", "middle"));

            //Set the Borders
            reportCell.Style.BorderTopWidth = htmCell.BorderTopWidth;
            reportCell.Style.BorderTopColor = htmCell.BorderTopColor;

            reportCell.Style.BorderBottomWidth = htmCell.BorderBottomWidth;
            reportCell.Style.BorderBottomColor = htmCell.BorderBottomColor;

            reportCell.Style.BorderLeftWidth = htmCell.BorderLeftWidth;
            reportCell.Style.BorderLeftColor = htmCell.BorderLeftColor;

            reportCell.Style.BorderRightWidth = htmCell.BorderRightWidth;
            reportCell.Style.BorderRightColor = htmCell.BorderRightColor;


            //Save field spec attribute data
            reportCell.SumFlag = htmCell.Attributes["data-u-sum"] == "1";
            reportCell.WidgetId = htmCell.GetAttributeIntValue("data-u-widgetid", -1);
            // The crosstab id is read only when the crosstab flag is 1; otherwise both crosstab
            // members keep the Cell's defaults.
            if (htmCell.GetAttributeIntValue("data-u-crosstab", 0) == 1)
            {
              reportCell.CrossTabFlag = true;
              reportCell.CrossTabId = htmCell.GetAttributeIntValue("data-u-crosstabid", -1);
            }

            reportCell.DirtyBit = htmCell.GetAttributeValue("data-dirty", "0") == "1";

            reportCell.LinkedReportData.LinkedReportName = htmCell.GetAttributeValue("data-u-lnkrep", "");
            reportCell.LinkedReportData.LinkedReportUdfData = htmCell.GetAttributeValue("data-u-lnkudf", "");
            reportCell.LinkedReportData.LinkedReportCondition = htmCell.GetAttributeValue("data-u-lnkcond", "");
            reportCell.LinkedReportData.LinkedReportFields.DelimitedString = htmCell.GetAttributeValue("data-u-lnkflds", "");
            reportCell.ActionItems.DelimitedString = htmCell.GetAttributeValue("data-u-lnkact", "");

            reportCell.SuppressDuplicatesFlag = htmCell.Attributes["data-u-supdup"] == "1";

            //Save field attribute data
            reportCell.Format.Type = htmCell.GetAttributeValue("data-u-format", "General");
            // Number options are read only for the "Number" format. Missing decimal, separator and
            // currency symbols fall back to the site's general setup values.
            if (reportCell.Format.Type == "Number")
            {
              reportCell.Format.DecimalPlaces = htmCell.GetAttributeIntValue("data-u-decpl", CellFormat.DefaultDecimalPlaces);

              reportCell.Format.DecimalSymbol = htmCell.GetAttributeValue("data-u-decsym", pageInfo.SetupData.General.DecimalSymbol);
              // The separator is on unless the attribute is exactly "0", so a missing attribute
              // turns it on.
              reportCell.Format.UseSeparator = htmCell.Attributes["data-u-usesep"] != "0";
              reportCell.Format.SeparatorSymbol = htmCell.GetAttributeValue("data-u-sepsym", pageInfo.SetupData.General.SeparatorSymbol);

              reportCell.Format.UseCurrency = htmCell.Attributes["data-u-usecur"] == "1";
              reportCell.Format.CurrencySymbol = htmCell.GetAttributeValue("data-u-cursym", pageInfo.SetupData.General.CurrencySymbol);

              reportCell.Format.BlankWhenZero = htmCell.Attributes["data-u-blankz"] == "1";
              reportCell.Format.UsePercentSign = htmCell.Attributes["data-u-useperc"] == "1";
              // The negative sign is on when the attribute is "1" or absent; any other value turns
              // it off.
              reportCell.Format.UseNegativeSymbol = htmCell.Attributes["data-u-useneg"] == "1" || htmCell.Attributes["data-u-useneg"] == null;
              reportCell.Format.UseNegativeParens = htmCell.Attributes["data-u-usenegpar"] == "1";
              reportCell.Format.NegativeColor = htmCell.GetAttributeValue("data-u-negcol", "");
            }
            if (reportCell.Format.Type == "Date")
            {
              reportCell.Format.DateTimeFormat = htmCell.GetAttributeValue("data-u-dtformat", "");
            }

            string condFormats = htmCell.GetAttributeValue("data-u-cond", null);
            // Blank conditional text leaves the Cell's own conditionals untouched.
            if (!string.IsNullOrWhiteSpace(condFormats))
              reportCell.Conditionals.DelimitedString = condFormats;

            // int.Parse throws if the stored id is not numeric. A cell without an id is reported
            // back in table coordinates, with the row index plus rowZero and the raw column index,
            // together with the id the new Cell carries.
            if (htmCell.Attributes["data-u-cellid"] != null)
            {
              reportCell.Id = int.Parse(htmCell.Attributes["data-u-cellid"]);
            }
            else
            {
              if (reportCell.IsSaveable)
              {
                cellIds.Add(new CellId(htmCell.Row.Index + rowZero, htmCell.Column.Index, reportCell.Id.ToString()));
              }
            }

            report.Cells.Add(reportCell);
          }
        }
      }
      // Validation and type assignment run once, after every cell from the grid has been added.
      report.Cells.Validate();
      report.Cells.SetCellTypes();


      //Save report rows from Report Design Grid (the rows hold the cells: they go back in their places after)
      List<Cell> cells = report.Cells.ToList();
      report.Rows.Clear();
      // A start-marker row sets both flags and is not added as a row. The first real row after it
      // takes the start flag, and the flag is then reset. The in-progress flag lasts until the end
      // marker and keeps the group name taken from the start marker.
      bool subreportStartFlag = false;
      bool subreportInProgressFlag = false;
      string currentSectionType = "";
      string currentGroupName = "";
      // Holds the last row built, so that an end-marker row can mark that row as the end of the
      // subreport.
      Row row = null;
      foreach (HtmTableRow htmRow in htmTable.Rows)
      {
        // The first cell of each table row is the row header. It carries the section, group,
        // shading and subreport attributes.
        var rowHeaderCell = htmRow.Cells[0];
        if (htmRow.Cells[0].Attributes["data-subrep-start"] == "1")
        {
          subreportStartFlag = true;
          subreportInProgressFlag = true;
          currentGroupName = rowHeaderCell.Attributes["data-group"];
          continue;
        }
        else if (htmRow.Cells[0].Attributes["data-subrep-end"] == "1")
        {
          row.SubreportEndFlag = true;
          subreportInProgressFlag = false;
          continue;
        }
        else
        {
          // Only rows whose header cell carries data-section change the section. Later rows
          // inherit the current section and group name, and inside a subreport the group stays the
          // one set by the start marker.
          if (rowHeaderCell.Attributes["data-section"] != null)
          {
            currentSectionType = rowHeaderCell.Attributes["data-section"];
            if (!subreportInProgressFlag)
            {
              currentGroupName = rowHeaderCell.Attributes["data-group"];
            }
          }
        }

        row = new Row(pageInfo);

        // The row's height is set only when the table row has one; otherwise the Row keeps its
        // default.
        if (htmRow.Height != System.Web.UI.WebControls.Unit.Empty)
          row.Height = (int)htmRow.Height.Value;

        row.SectionType = currentSectionType;
        row.GroupBreakName = currentGroupName;



        if (!String.IsNullOrEmpty(rowHeaderCell.Attributes["data-shading"]))
        {
          row.ShadingColors.DelimitedString = rowHeaderCell.Attributes["data-shading"];
        }

        row.PagebreakFlag = htmRow.Attributes["data-pg"] == "1";
        row.SuppressFlag = htmRow.Attributes["data-sup"] == "1";
        row.CollapseHeaderFlag = htmRow.Attributes["data-clps"] == "1";
        // The repeat flag applies only to group-header rows, even when data-rpt is "1".
        row.RepeatFlag = row.IsGroupHeader && htmRow.Attributes["data-rpt"] == "1";

        row.SubreportStartFlag = subreportStartFlag;
        row.SubreportEndFlag = false;
        subreportStartFlag = false;

        report.Rows.Add(row);
      }

      cells.ForEach(report.Cells.Add);

      // Save report columns from Report Design Grid
      report.Columns.Clear();
      report.InteractiveSorts.Clear();

      // The loop starts at colZero, so the two header columns are skipped. Report column N comes
      // from table column N + 2.
      for (int colCounter = colZero; colCounter < htmTable.Columns.Count; colCounter++)
      {
        HtmTableColumn htmCol = htmTable.Columns[colCounter];

        Column col = new Column(pageInfo);
        col.Width = (int)htmCol.Width.Value;

        // In ETL designer mode a column keeps type metadata built from data-typeid instead of a
        // label.
        if (pageInfo.SetupData.ReportDesignerMode == wrReportDesignerMode.Etl)
        {
          string typeIdString = htmCol.GetAttributeValue("data-typeid", null);
          col.EtlMetadata = new ColumnEtlMetadata(typeIdString);
        }
        else
        {
          // The label is passed through RemoveScriptAttacks before it is stored.
          col.Label = htmCol.GetAttributeValue("data-label", "").RemoveScriptAttacks();
        }


        col.IsHidden =  htmCol.GetAttributeBoolValue("data-hidden", false);
        col.SortBy = htmCol.GetAttributeValue("data-sortby", "").RemoveScriptAttacks();

        // Each column with a non-blank initial sort clears the sorts collected so far, so only the
        // last such column's sort remains. Only the exact value "ascending" is ascending; any
        // other non-blank value gives a descending sort.
        string initSort = htmCol.GetAttributeValue("data-initsort", "");
        if (!string.IsNullOrWhiteSpace(initSort))
        {
          report.InteractiveSorts.Clear();
          Sort sort = report.InteractiveSorts.NewSort();
          sort.SortText = col.SortBy;
          sort.AscendingFlag = (initSort == "ascending");
          report.InteractiveSorts.Add(sort);
        }

        report.Columns.Add(col);
      }
      return cellIds;
    }

    /// <summary>
    /// Rebuilds from the grid first. Then, only when validateAndSave is true, it validates the
    /// given report. Among validation errors, only MergedCellRangesInvalid stops the save; other
    /// errors still let it proceed. The same cell ids are returned whether or not a save happened.
    /// </summary>
    public List<CellId> SaveReportData(Report report, string html, bool validateAndSave, bool validateEtl = true)
    {
      List<CellId> cellIds = SaveReportData(html);

      if (validateAndSave)
      {
        report.Validate();

        if (report.ValidationErrors.Count > 0)
        {
          foreach (ReportValidationError error in report.ValidationErrors)
          {
            if (error.ReportErrorType == ReportValidationErrorType.MergedCellRangesInvalid)
            {
              throw new WrUserMessage("ReportErrorsMergedCellsError");
            }
          }
        }

        if (pageInfo.SetupData.ReportDesignerMode == wrReportDesignerMode.Etl && validateEtl)
        {
          // ETL validation runs only in ETL designer mode and only when the caller has not turned
          // it off with validateEtl.
          report.ValidateEtl(true, "ReportErrorsEtlContinueSaving", true, true);
        }

        pageInfo.ReportObjectFactory.SaveToRepository(report);
        if (pageInfo.SetupData.General.IsReportSchedulingActive)
        {
          ReportScheduler reportScheduler = new ReportScheduler(pageInfo);
          // The scheduler is refreshed after the repository save, and only when report scheduling
          // is active on the site.
          reportScheduler.UpdateReport();
        }
      }

      return cellIds;
    }

    /// <summary>
    /// Rebuilds pageInfo.Report from the grid and discards the returned cell ids.
    /// </summary>
    public static void SaveReportData(PageInfo pageInfo, string designGridHtml)
    {
      new Design(pageInfo).SaveReportData(designGridHtml);
    }

    public static List<CellId> SaveReportData(PageInfo pageInfo, string reportData, string designGridHtml)
    {
      // The report data is loaded through the factory before the grid is applied; the returned
      // Report is not used here.
      pageInfo.ReportObjectFactory.LoadFromData(reportData);
      return new Design(pageInfo).SaveReportData(designGridHtml);
    }


    /// <summary>
    /// Because &amp;&amp; binds tighter than ||, forceSave alone is enough to save. Without it, a
    /// save needs save-on-execute and a request that is not ShowSql. For example, save-on-execute
    /// true, ShowSql true and forceSave false skips the save and returns an empty result whose
    /// didSaveOccur is false.
    /// </summary>
    public static SaveCallbackData SaveReportProcess(PageInfo pageInfo, string html, string reportData, bool validateAndSave, bool forceSave, object[] widgetParcels,
                       bool validateEtl = true, bool isShowSql = false, List<ClientReportLevelParameter> reportLevelParameters = null)
    {
      if (pageInfo.SetupData.General.IsSaveOnExecute && !isShowSql || forceSave)
      {
        Report report = LoadReport(pageInfo, reportData, widgetParcels);

        // A non-null list replaces the report's parameters entirely; a null list leaves the loaded
        // parameters in place.
        if (reportLevelParameters != null)
        {
          var reportParameterCollection = new ReportLevelParameterCollection();
          foreach (ClientReportLevelParameter parameter in reportLevelParameters)
          {
            reportParameterCollection.Add(parameter.Save());
          }

          report.Parameters = reportParameterCollection;
        }

        // Tags log output on this thread with the report id before saving.
        WebReports.Api.Common.Log.SetThreadReportId(report.Id);

        try
        {
          // A successful save also marks the client's cache as invalid, using localized message
          // and tooltip text.
          return new SaveCallbackData(new Design(pageInfo).SaveReportData(report, html, validateAndSave, validateEtl), pageInfo, report)
          {
            reportInfo =
            {
              IsCacheValid = false,
              cacheMsg = pageInfo.LanguageDict.GetInfo("InvalidCache", false).Html,
              cacheToolTip = pageInfo.LanguageDict.GetInfo("InvalidCacheTooltip", false).Html
            }
          };
        }
        catch (WrUserMessage)
        {
          // User messages pass through unchanged. Any other exception is logged and replaced with
          // the generic ReportSaveError message.
          throw;
        }
        catch (Exception e)
        {
          logger.Error("Error trying to save report", e);
          throw new WrUserMessage("ReportSaveError");
        }
      }
      else
      {
        return new SaveCallbackData(new List<CellId>(), pageInfo, null);
      }
    }


    /// <summary>
    /// Loads the report through the factory and rebuilds its widgets from the parcels. Each parcel
    /// must be a JSON string, because the cast to string throws on any other type. The resulting
    /// collection replaces report.Widgets.
    /// </summary>
    private static Report LoadReport(PageInfo pageInfo,
                      string reportData, object[] widgetParcels)
    {
      Report report = pageInfo.ReportObjectFactory.LoadFromData(reportData);
      WidgetParcel[] parcels = new WidgetParcel[widgetParcels.Length];
      for (int zz = 0; zz < widgetParcels.Length; zz++)
      {
        parcels[zz] = Widget.LoadWidgetParcelFromJson(pageInfo, (string)widgetParcels[zz]);
      }
      report.Widgets = ReportWidgetCollection.LoadFromParcels(parcels, pageInfo);
      return report;
    }

    [AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
    public static SaveCallbackData SaveReport(string html, string reportData,
                          bool validateAndSave, bool forceSave, object[] widgetParcels,
                           bool validateEtl = true, bool isShowSql = false, List<ClientReportLevelParameter> reportLevelParameters = null)
    {
      return SaveReportProcess(SessionVar.GetPageInfo(true), html, reportData, validateAndSave, forceSave, widgetParcels, validateEtl, isShowSql, reportLevelParameters);
    }

    /// <summary>
    /// Loads the report and rebuilds the grid, with no validation. The loaded report's cache flag
    /// is captured before any change. Execution-cache mode creates a schedule and enables cache
    /// execution. Otherwise any existing job is deleted, and cache execution is disabled when no
    /// cached file exists for the report. The report is stored only when the flag has changed.
    /// </summary>
    public SaveCallbackData ScheduleAndSaveJob(string html, string reportData,
    object[] widgetParcels, WebReports.UI.Controls.ScheduleReportFinishPackage finishPackage)
    {
      Report report = LoadReport(pageInfo, reportData, widgetParcels);

      List<CellId> cellIds = SaveReportData(html);
      bool prevCacheStatus = report.UseCacheExecution;

      if (finishPackage.isExecutionCache)
      {
        ScheduleReportSupport soft = new ScheduleReportSupport(pageInfo);
        soft.CreateReportSchedule(finishPackage, null, true);
        pageInfo.Report.UseCacheExecution = true;
      }
      else
      {
        ReportScheduler reportScheduler = new ReportScheduler(pageInfo);

        if (!string.IsNullOrEmpty(finishPackage.jobId))
        {
          reportScheduler.DeleteSchedulerJob(finishPackage.jobId, true);
          // The job id is cleared after deletion so the package no longer refers to the deleted
          // job.
          finishPackage.jobId = null;
        }

        var cachedFileInfo = reportScheduler.GetInfoForCacheJob(report.Id);
        if (cachedFileInfo == null)
        {
          logger.Info("No Caches found for " + report.Id + "; Cache Execution disabled");
          pageInfo.Report.UseCacheExecution = false;
        }
      }

      if (prevCacheStatus != report.UseCacheExecution)
      {
        pageInfo.ReportObjectFactory.SaveToRepository(pageInfo.Report);
      }

      return new SaveCallbackData(cellIds, pageInfo, pageInfo.Report);
    }

    [AjaxMethod(AjaxSessionStateRequirement.ReadWrite)]
    public static SaveCallbackData ScheduleCacheJobAndSave(string html, string reportData, object[] widgetParcels, WebReports.UI.Controls.ScheduleReportFinishPackage finishPackage)
    {
      return new Design(SessionVar.GetPageInfo(true)).ScheduleAndSaveJob(html, reportData, widgetParcels, finishPackage);
    }
  }

  /// <summary>
  /// When the report is null, cellIds and reportInfo stay null, didSaveOccur stays false and
  /// reportData stays empty.
  /// </summary>
  public class SaveCallbackData
  {
    public List<CellId> cellIds;
    public ClientReportInfo reportInfo;
    public string reportData = string.Empty;

    public bool didSaveOccur;

    public SaveCallbackData(List<CellId> cellIds, PageInfo pageInfo, Report report)
    {
      if (report != null)
      {
        this.cellIds = cellIds;
        reportInfo = ClientReportInfo.Load(pageInfo, report);
        didSaveOccur = true;
        reportData = report.GetClientSideData();
      }
    }
  }
}
