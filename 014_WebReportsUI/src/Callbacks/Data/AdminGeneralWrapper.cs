/*
 * Plain data classes for the settings the admin General screen sends back on OK.
 * AdminGeneralWrapperOkParcel groups one parcel per settings area, and the database parcel nests
 * one entry per database kind. They are field-only shapes with no behavior.
 */
using System;
using WebReports.Api.Common;

namespace WebReports.UI.Callbacks.Data
{
    #region AdminGeneralWrapperOkParcel
    /// <summary>
    /// One field per settings area, from culture and database through ETL.
    /// </summary>
    public class AdminGeneralWrapperOkParcel
    {
        public AdminGeneralCultureOkParcel CultureParcel;
        public AdminGeneralDatabaseOkParcel DatabaseParcel;
        public AdminGeneralFeatureOkParcel FeatureParcel;
        public AdminGeneralFilterOkParcel FilterParcel;
        public AdminGeneralMainOkParcel MainParcel;
        public AdminGeneralOtherOkParcel OtherParcel;
        public AdminGeneralProgrammableObjectOkParcel ProgrammableParcel;
        public AdminGeneralRemoteExecutionOkParcel RemoteExecutionParcel;
        public AdminGeneralUserOkParcel UserParcel;
        public AdminGeneralEtlOkParcel EtlParcel;
    }
    #endregion

    #region AdminGeneralMainOkParcel
    /// <summary>
    /// Paths, output switches and the default output type for the main settings area.
    /// </summary>
    public class AdminGeneralMainOkParcel
    {
        public string ReportPath;
        public string TempPath;
        public string TempCloudService;
        public string LanguageFile;
        public string TempUrl;
        public bool AllowHomeDirect;
        public bool AllowHtmlOutput;
        public bool ReportTreeShortcutRun;
        public bool AllowExcelOutput;
        public bool AllowPdfOutput;
        public bool AllowRtfOutput;
        public bool AllowCsvOutput;
        public string DefaultOutputType;
        public string ActiveRoleId;
    }
    #endregion

    #region AdminGeneralCultureOkParcel
    public class AdminGeneralCultureOkParcel
    {
        public string DateFormat;
        public string TimeFormat;
        public string DateTimeFormat;
        public string DateTimeTreatedAs;
        public string SeparatorSymbol;
        public string CurrencySymbol;
        public string DecimalSymbol;
        public int DecimalPlaces;
        public int CurrencyDecimalPlaces;
        public bool ApplyGeneralFormatDecimalPlaces;
        public bool ApplyGeneralCurrencyRightAlignment;
        /// <summary>
        /// Nullable, so a missing offset can be told apart from an offset of zero.
        /// </summary>
        public Decimal? ServerTimeZoneOffset;
        public string TimeZoneName;
    }
    #endregion

    #region AdminGeneralDatabaseOkParcel
    public class AdminGeneralDatabaseOkParcel
    {
        public int DbTimeout;
        /// <summary>
        /// Row limit and its step size are plain integers; no range is checked here.
        /// </summary>
        public int DbRowLimit;
        public int DbRowLimitStepSize;
        public bool DetectJoinedObjects;
        public bool EnableSpecialCartesianProcessing;
        public bool AggregateAndGroupInDatabase;
        public bool EvaluateFormulasInDatabase;

        /// <summary>
        /// One AdminGeneralDatabaseDb per database kind, each with its provider and its default
        /// schemas for tables, views, functions and procedures.
        /// </summary>
        public AdminGeneralDatabaseDb MsSql;
        public AdminGeneralDatabaseDb MySql;
        public AdminGeneralDatabaseDb ODBC;
        public AdminGeneralDatabaseDb Oracle;
        public AdminGeneralDatabaseDb Postgres;
        public AdminGeneralDatabaseDb DB2;
        public AdminGeneralDatabaseDb Informix;
    }

    public class AdminGeneralDatabaseDb
    {
        public string Provider;
        public string TableSchema;
        public string ViewSchema;
        public string FunctionSchema;
        public string ProcedureSchema;
    }
    #endregion
}
