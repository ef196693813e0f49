using System;
using System.Globalization;
using WebReports.Api.Roles;

namespace WebReports.Api.Common
{
    // The active role's own settings stand in place of the general ones they set, wherever General is read.
    public partial class General
    {
        /// <summary>The setup whose general settings these are (its General property sets it).</summary>
        internal SetupData Setup;

        /// <summary>Set on a thread within AsStored: the settings read as stored, without the role's.</summary>
        [ThreadStatic] static bool storing;

        /// <summary>The active role's settings; none in the admin console (whose setup is the config) or within AsStored.</summary>
        internal RoleGeneral RoleSettings
        {
            get
            {
                return Setup == null || Setup.IsAdmin || storing ? null : Setup.Roles.ActiveRole.General;
            }
        }

        /// <summary>
        /// Runs write with the general settings read as stored (not the active role's in their place): a setup written, REST
        /// Settings answered (PATCH and PUT write them back), the general symbols a run tells a cell's own from.
        /// </summary>
        public static void AsStored(Action write)
        {
            bool outer = storing;
            storing = true;
            try
            {
                write();
            }
            finally
            {
                storing = outer;
            }
        }

        /// <summary>The role's value where the role sets one (its text form not empty), else the general one.</summary>
        T Own<T>(T general, Func<RoleGeneral, string> own)
        {
            RoleGeneral role = RoleSettings;
            string text = role == null ? null : own(role);
            if (string.IsNullOrEmpty(text))
            {
                return general;
            }
            return typeof(T).IsEnum ? (T)Enum.Parse(typeof(T), text, true) : (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
        }

        bool isReadFilterValues, isShowGrid, isShowScheduleReports, isShowScheduleReportsManager, isShowScheduleReportsEmail;
        bool isShowCrosstabReports, isShowCrosstabWizard, isShowDashboardReports, isShowChainedReports, isShowExpressViews;
        bool isAllowExpressViewLiveEdit, isShowExpressReports, isShowExpressReportsGrouping, isShowExpressReportsFormulaButton;
        bool isShowExpressReportsStylingToolbar, isShowExpressReportsThemes, isShowAdvancedReports, isAllowReportCustomSQLObjects;
        bool isShowDashboardNewVisualizationButton;
        int dbTimeout;
        wrScheduleManagerViewLevel scheduleManagerViewLevel;
        wrCacheVisibility cacheVisibilityLevel;
        decimal serverTimeZoneOffset;
        string reportPath, dateFormat, timeFormat, dateTimeFormat, separatorSymbol, currencySymbol, decimalSymbol, languageFile, clientTimeZoneName;
    }
}
