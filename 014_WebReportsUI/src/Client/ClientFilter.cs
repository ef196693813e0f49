/*
 * Client-side forms of filter values and number formats, with conversions to the server's report
 * objects. ClientDataFormat either copies a CellFormat or builds defaults from the setup's general
 * settings, and its Save produces a new CellFormat. ClientFilterValueList holds the filter values
 * the client edits. Its Reports property gathers their reports without duplicates, and its Save
 * turns each value into a Filter inside a new ReportFilterCollection. ClientFilterValue can mark
 * itself as using a report-level parameter by scanning its filter text.
 */
using System;
using System.Collections.Generic;
using WebReports.Api.Common;
using WebReports.Api.Reports;
using System.Text.RegularExpressions;

namespace WebReports.UI.Client
{
  public class ClientDataFormat
  {
    public string Format;
    public int DecimalPlaces;
    public string DecimalSymbol;
    public bool UseSeparator;
    public string SeparatorSymbol;
    public bool UseCurrency;
    public string CurrencySymbol;
    public bool IsBlankWhenZero;
    public bool UsePercentSign;
    public bool UseNegativeSymbol;
    public bool UseNegativeParens;
    public string NegativeColor;
    public string DateTimeFormat;

    public ClientDataFormat()
    {
    }

    /// <summary>
    /// Default numeric format: General type, separators on, a negative sign rather than
    /// parentheses, and decimal places and symbols taken from the setup's general settings.
    /// </summary>
    public ClientDataFormat(PageInfo pageInfo)
    {
      Format = "General";
      DecimalPlaces = pageInfo.SetupData.General.DecimalPlaces;
      DecimalSymbol = pageInfo.SetupData.General.DecimalSymbol;
      UseSeparator = true;
      SeparatorSymbol = pageInfo.SetupData.General.SeparatorSymbol;
      UseCurrency = false;
      CurrencySymbol = pageInfo.SetupData.General.CurrencySymbol;
      IsBlankWhenZero = false;
      UsePercentSign = false;
      UseNegativeSymbol = true;
      UseNegativeParens = false;
      NegativeColor = "";
      DateTimeFormat = "";
    }

    public ClientDataFormat(CellFormat format)
    {
      Format = format.Type;
      DecimalPlaces = format.DecimalPlaces;
      DecimalSymbol = format.DecimalSymbol;
      UseSeparator = format.UseSeparator;
      SeparatorSymbol = format.SeparatorSymbol;
      UseCurrency = format.UseCurrency;
      CurrencySymbol = format.CurrencySymbol;
      IsBlankWhenZero = format.BlankWhenZero;
      UsePercentSign = format.UsePercentSign;
      UseNegativeSymbol = format.UseNegativeSymbol;
      UseNegativeParens = format.UseNegativeParens;
      NegativeColor = format.NegativeColor;
      DateTimeFormat = format.DateTimeFormat;
    }

    /// <summary>
    /// The CellFormat constructor runs first, and the initializer then overwrites each listed
    /// property. Format maps to Type and IsBlankWhenZero to BlankWhenZero.
    /// </summary>
    public CellFormat Save(PageInfo pageInfo)
    {
      return new CellFormat(pageInfo)
      {
        Type = Format,
        DecimalPlaces = DecimalPlaces,
        DecimalSymbol = DecimalSymbol,
        UseSeparator = UseSeparator,
        SeparatorSymbol = SeparatorSymbol,
        UseCurrency = UseCurrency,
        CurrencySymbol = CurrencySymbol,
        BlankWhenZero = IsBlankWhenZero,
        UsePercentSign = UsePercentSign,
        UseNegativeSymbol = UseNegativeSymbol,
        UseNegativeParens = UseNegativeParens,
        NegativeColor = NegativeColor,
        DateTimeFormat = DateTimeFormat
      };
    }
  }

  public class ClientFilterValueList
  {
    public List<ClientFilterValue> Values = new List<ClientFilterValue>();

    /// <summary>
    /// Rebuilt on every read from all values in order, keeping the first report seen for each Id.
    /// For two values whose reports have Ids 1, 2 and 2, 3, the result holds 1, 2 and 3.
    /// </summary>
    public List<ClientFilterValueReport> Reports
    {
      get
      {
        List<ClientFilterValueReport> reports = new List<ClientFilterValueReport>();
        foreach (ClientFilterValue fv in Values)
        {
          foreach (ClientFilterValueReport report in fv.Reports)
          {
            if (!reports.Exists(r => r.Id == report.Id))
              reports.Add(report);
          }
        }
        return reports;
      }
    }

    /// <summary>
    /// Each value's Values list must be non-null, because it is iterated.
    /// </summary>
    public ReportFilterCollection Save(PageInfo pageInfo)
    {
      ReportFilterCollection coll = new ReportFilterCollection(pageInfo);
      foreach (ClientFilterValue cfv in Values)
      {
        Filter filter = new Filter(pageInfo, cfv.DataType);
        filter.FilterText = cfv.Name;
        filter.Id = cfv.Id;
        filter.ReportFilterIndex = cfv.ReportFilterIndex;
        // A filter tied to exactly one report takes that report's Id as its parent; with no
        // reports or with several, ParentReportIndex is -1. For a single report with Id 4 the
        // result is 4; for Ids 4 and 7 it is -1.
        filter.ParentReportIndex = cfv.Reports.Count == 1 ? cfv.Reports[0].Id : -1;
        filter.Operator = ClientHelper.StringToFilterOperator(cfv.Operator);
        foreach (string value in cfv.Values)
        {
          filter.AddValue(value);
        }
        coll.Add(filter);
      }
      return coll;
    }
  }

  public class ClientFilterValueReport
  {
    public int Id;
    public string Name;
    public string Data;
    public string DisplayText;
    public string UdfData;
  }

  public class ClientFilterValue
  {
    public int Id;
    public string Name;
    public string Description;
    public int DataType;
    public string Operator;
    public List<string> Values;
    public bool IsCompare;
    public List<ClientFilterValueReport> Reports = new List<ClientFilterValueReport>();
    public bool IsFormula;
    /// <summary>
    /// IsAssignedValue and CanModifyOperator start true, while ReportFilterIndex and
    /// CompositeFilterDependencyGroup start at -1.
    /// </summary>
    public bool IsAssignedValue = true;
    public bool CanModifyOperator = true;
    public int ReportFilterIndex = -1;
    public bool CanTranslateFormulaToSql;
    public int CompositeFilterDependencyGroup = -1;
    public bool HasReportLevelParameter;

    /// <summary>
    /// Finds every parameter reference in filterText with ParameterCollection.ParamRegex, looks
    /// each one up in the setup's parameters, and stops at the first report-level one. The method
    /// only ever sets HasReportLevelParameter to true, so a value that is already true stays true
    /// when nothing matches.
    /// </summary>
    public void SetHasReportLevelParameter(PageInfo pageInfo, string filterText)
    {
      MatchCollection matches = ParameterCollection.ParamRegex.Matches(filterText);
      foreach (Match match in matches)
      {
        Parameter parameter = pageInfo.SetupData.Parameters.GetParameter(match.Value, true);
        if (parameter != null && parameter.IsReportLevelParameter)
        {
          HasReportLevelParameter = true;
          break;
        }
      }
    }
  }
}
