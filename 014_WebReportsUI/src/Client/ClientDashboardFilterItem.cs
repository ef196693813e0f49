/*
 * Maps a dashboard filter tile between the server DashboardFilterItem and its client form. Loading
 * converts the stored field ids in FieldName and Break to aliases, copies the value and tile lists
 * into new lists, and clones or converts the formatting objects. Save runs the same path
 * backwards, turning aliases back into ids and passing the title through RemoveScriptAttacks.
 * SetDataType recomputes DataType from the setup's entity columns after FieldName changes.
 */
using System.Collections.Generic;
using WebReports.Api.Common;
using WebReports.Api.Composite.Dashboard;
using WebReports.Api.Reports;

namespace WebReports.UI.Client
{
  public class ClientDashboardFilterItem : ClientDashboardItem
  {
    public string FieldName;
    public string Break;
    public int Operator;
    public List<string> Values;
    public bool PullReportSettings;
    public string FilterLevel;
    public bool Prompting;
    public bool Interactive;
    public bool WithOperator;
    public int DataType;
    public List<int> ReportTiles;
    public DashboardFilterInteractiveBasicStyle InteractiveBasicStyle;
    public bool IsFromReport;
    public int ReportFilterIndex;
    public string Orientation;
    public DashboardTileTextFormatting ContentFormatting;
    public ClientCellFormat DataFormat;
    public string SortDirection;
    public bool PullFromDatabase;
    public string FilterTitle;
    public string SelectorColor;
    public bool HasReportLevelParameter;
    public LinkingFiltersInfo LinkingInfo;

    /// <summary>
    /// Leaves Values, ReportTiles and DataFormat null. They must be set before Save, which iterates
    /// both lists and calls DataFormat.SaveToCellFormat.
    /// </summary>
    public ClientDashboardFilterItem()
    {
    }

    public ClientDashboardFilterItem(PageInfo pageInfo, DashboardFilterItem reportFilterItem)
      : base(reportFilterItem)
    {
      this.FieldName                 = Utilities.ConvertIdToAlias(pageInfo, reportFilterItem.FieldName);
      this.Break                     = Utilities.ConvertIdToAlias(pageInfo, reportFilterItem.Break);
      this.Operator                  = reportFilterItem.Operator;
      // Values and ReportTiles are copied into new lists, so later edits to the client lists do
      // not change the server item's lists, and the reverse.
      this.Values                    = new List<string>();
      foreach (string v in reportFilterItem.Values)
      {
        this.Values.Add(v);
      }
      this.PullReportSettings        = reportFilterItem.PullReportSettings;
      this.FilterLevel               = reportFilterItem.FilterLevel;
      this.Prompting                 = reportFilterItem.Prompting;
      this.Interactive               = reportFilterItem.Interactive;
      this.WithOperator              = reportFilterItem.WithOperator;
      this.DataType                  = reportFilterItem.DataType;
      this.ReportTiles               = new List<int>();
      foreach (int rt in reportFilterItem.ReportTiles)
      {
        this.ReportTiles.Add(rt);
      }
      this.InteractiveBasicStyle     = reportFilterItem.InteractiveBasicStyle;
      this.IsFromReport              = reportFilterItem.IsFromReport;
      this.ReportFilterIndex         = reportFilterItem.ReportFilterIndex;
      this.Orientation               = reportFilterItem.Orientation;
      // Formatting is cloned rather than shared, for the same reason. DataFormat goes through
      // ClientCellFormat.Load, which builds a client cell format from the server one.
      this.ContentFormatting         = DashboardTileTextFormatting.CloneFromObject(reportFilterItem.ContentFormatting);
      this.DataFormat                = ClientCellFormat.Load(pageInfo, reportFilterItem.DataFormat);
      this.SortDirection             = reportFilterItem.SortDirection;
      this.PullFromDatabase          = reportFilterItem.PullFromDatabase;
      this.FilterTitle               = reportFilterItem.FilterTitle;
      this.SelectorColor             = reportFilterItem.SelectorColor;
      this.HasReportLevelParameter   = reportFilterItem.HasReportLevelParameter;
    }

    public void Save(PageInfo pageInfo, DashboardFilterItem filterItem)
    {
      // Base tile fields are written first, then the filter-specific ones.
      SaveBase(filterItem);
      // Aliases used on the client are turned back into stored ids, reversing the constructor's
      // conversion.
      filterItem.FieldName                 = Utilities.ConvertAliasToId(pageInfo, this.FieldName);
      filterItem.Break                     = Utilities.ConvertAliasToId(pageInfo, Break);
      filterItem.Operator                  = this.Operator;
      // The server lists are replaced by new lists, so any entries they held before are dropped
      // rather than merged.
      filterItem.Values                    = new List<string>();
      foreach (string v in this.Values)
      {
        filterItem.Values.Add(v);
      }
      filterItem.PullReportSettings        = this.PullReportSettings;
      filterItem.FilterLevel               = this.FilterLevel;
      filterItem.Prompting                 = this.Prompting;
      filterItem.Interactive               = this.Interactive;
      filterItem.WithOperator              = this.WithOperator;
      filterItem.DataType                  = this.DataType;
      filterItem.ReportTiles               = new List<int>();
      foreach (int rt in ReportTiles)
      {
        filterItem.ReportTiles.Add(rt);
      }
      filterItem.InteractiveBasicStyle     = this.InteractiveBasicStyle;
      filterItem.IsFromReport              = this.IsFromReport;
      filterItem.ReportFilterIndex         = this.ReportFilterIndex;
      filterItem.Orientation               = this.Orientation;
      filterItem.ContentFormatting         = DashboardTileTextFormatting.CloneFromObject(this.ContentFormatting);
      filterItem.DataFormat                = this.DataFormat.SaveToCellFormat(pageInfo);
      filterItem.SortDirection             = this.SortDirection;
      filterItem.PullFromDatabase          = this.PullFromDatabase;
      // FilterTitle passes through RemoveScriptAttacks on save only; the constructor copies it
      // unchanged.
      filterItem.FilterTitle               = Utilities.RemoveScriptAttacks(this.FilterTitle);
      filterItem.SelectorColor             = this.SelectorColor;
      filterItem.HasReportLevelParameter   = this.HasReportLevelParameter;
    }
    
    /// <summary>
    /// Recomputes DataType from FieldName. A field starting with "=" is a formula and gets 0.
    /// Otherwise the column is looked up in the setup's entities and its FormatDataType is used,
    /// with 0 when no column matches. FieldName must be non-null, because StartsWith is called on
    /// it.
    /// </summary>
    public void SetDataType(PageInfo pageInfo)
    {
      if (FieldName.StartsWith("="))
        DataType = 0; // formula
      else
      {
        EntityColumn col = pageInfo.SetupData.Entities.GetColumn(FieldName, false);
        DataType = col == null ? 0 : col.FormatDataType;
      }
    }
  }
  /// <summary>
  /// Holds the IsHardFilter flag carried in the LinkingInfo field.
  /// </summary>
  public class LinkingFiltersInfo
  {
    public bool IsHardFilter;
  }
}
