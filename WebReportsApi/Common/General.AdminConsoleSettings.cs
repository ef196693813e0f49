using System;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;

namespace WebReports.Api.Common
{
    /// <summary>The licence the setup's key grants. No licence service is reachable here, so no key is valid.</summary>
    public partial class WrLicense
    {
        public bool ValidLicense { get { return false; } }
        public string RegistrationName { get { return null; } }
        public string RegistrationDate { get { return null; } }
        public string[] RegisteredFeatures { get { return new string[0]; } }
    }

    /// <summary>The general settings the admin console's General pages edit.</summary>
    public partial class General
    {
        public int CurrencyDecimalPlaces { get; set; } = 2;
        public bool ApplyGeneralFormatDecimalPlaces { get; set; }
        public bool ApplyGeneralCurrencyRightAlignment { get; set; }
        public int DbRowLimitStepSize { get; set; }
        public bool IsEnableSpecialCartesianProcessing { get; set; }
        public bool IsAggregateAndGroupInDatabase { get; set; }
        public bool EvaluateFormulasInDatabase { get; set; }
        public string EtlReportFolder { get; set; }
        /// <summary>The report store of the ETL reports (their folder: EtlReportFolder): the report path unless set apart.</summary>
        public string EtlReportPath { get { return string.IsNullOrEmpty(etlReportPath) ? ReportPath : etlReportPath; } set { etlReportPath = value; } }
        string etlReportPath;
        public bool ShouldSerializeEtlReportPath() { return !string.IsNullOrEmpty(etlReportPath); }
        public bool IsShowDashboardNewVisualizationButton
        {
            get { return Own(isShowDashboardNewVisualizationButton, r => r.ShowDashboardNewVisualizationButtonStr); }
            set { isShowDashboardNewVisualizationButton = value; }
        }
        public bool IsSaveOnFinish { get; set; }
        public bool IsEnableRightClickMenus { get; set; } = true;
        public bool IsEnableReportsTreeDragAndDrop { get; set; } = true;
        public bool AllowInteractiveHtml { get; set; }
        public bool DefaultIsDockOpen { get; set; }
        public wrDockLocation DockPlacement { get; set; }
        public bool AllowExecuteSaveToDesign { get; set; }
        public string CssTheme { get; set; }
        public int MaxNumberOfChartPoints { get; set; }
        public string DefaultFont { get; set; }
        public int DefaultFontSize { get; set; }
        public string DefaultChartFont { get; set; }
        public bool IsIncludeNotFilterNullValues { get; set; }
        public bool ReportTreeShortcutRun { get; set; }
        public int MaxJobExecutionMinutes { get; set; }
        public bool AllowMD5OnFIPS { get; set; }
        public bool IsReportListCacheEnabled { get; set; }
        public bool IsReportXmlCacheEnabled { get; set; }
        public int ReportXmlCacheTimeout { get; set; }
        public string LicenseKey { get; set; }
        public wrCacheVisibility CacheVisibilityLevel
        {
            get { return Own(cacheVisibilityLevel, r => r.CacheVisibilityLevelStr); }
            set { cacheVisibilityLevel = value; }
        }
        public bool IsAccessDataSourcesRemotely { get; set; }
        public bool UseExecutionCache { get; set; }
        public bool UserAllowUserReports { get; set; }

        [XmlIgnore] public WrLicense License { get { return new WrLicense(); } }
        [XmlIgnore] public bool IsMapTermsSigned { get { return !string.IsNullOrEmpty(MapTermsSignature); } }
        [XmlIgnore] public bool MapsEnabled { get { return IsShowMapWizard; } }
        [XmlIgnore] public bool GoogleMapsEnabled { get { return IsShowGoogleMapWizard; } }
        [XmlIgnore] public string IsRenewSessionStr { get { return IsRenewSession.ToString().ToLower(); } }
        [XmlIgnore] public bool IsDataMappingActual { get { return IsDataMapping; } }

        /// <summary>The stored form of an admin password: its SHA-256 hash in base64 (empty stays empty).</summary>
        public string EncryptPassword(string password)
        {
            if (string.IsNullOrEmpty(password))
                return password;
            using (var sha = SHA256.Create())
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(password)));
        }
    }
}
