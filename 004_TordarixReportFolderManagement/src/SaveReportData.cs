/*
 * Plain data holders with public fields or auto-properties and no behavior: saved report details,
 * report parameter settings, report source metadata, and a financial year range with its code.
 */
using System;

namespace Tordarix.ReportFolderManagement
{
    public class SaveReportDataOther
    {
        public string x;
        public int y;
    }
    public class SaveReportData
    {
        public string reportName, description;
        public SaveReportDataOther other;
        public string[] array;
    }

    public class ReportParamConfig
{
 public string ShortCode,ColumnName,ParamName,DataType;
public int DisplayOrder;
}

public class ReportMetaData
{
public string ReportName, ShortCode;
public string SourceName,SourceType;
public bool IsCsutom;
}

/// <summary>
/// DtFrom and DtTo bound the year; nothing here checks that DtFrom comes first.
/// </summary>
public class FinancialYear
    {
        public DateTime DtFrom { get; set; }
        public DateTime DtTo { get; set; }
        public string Ext { get; set; }
        public string Yname { get; set; }
        public long Code { get; set; }
    }
}
