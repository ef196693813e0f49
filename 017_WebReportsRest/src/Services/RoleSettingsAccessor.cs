/*
 * Maps a role's general settings to and from a flat client resource. Most settings are stored on
 * the role as strings: booleans and numbers go through the "...Str" properties, and two enum
 * levels are handled both as strings and through Enum.Parse. Reading copies a setting only when
 * its stored form is non-null, so unset settings stay null for the client. On a partial save, a
 * value is applied only when the client supplies it; strings must also be non-blank. On a complete
 * save, every value is written, and omitted ones clear the stored string. The exception is
 * ReadFilterValues, which defaults to true. GetBaseApiResource looks up the role by id, as in the
 * other role accessors.
 */
using System;
using System.Collections.Generic;
using WebReports.Rest.Services.Accessors;
using WebReports.Api;
using WebReports.Api.Roles;

namespace WebReports.Rest.Services
{
    public class RoleSettingsAccessor : SecondarySingleResourceAccessor<Role, RoleSettingsResource>
    {
        protected override Role GetBaseApiResource(WebReports.Api.Api api, string bid)
        {
            return api.SetupData.Roles.GetRole(bid, false);
        }

        protected override RoleSettingsResource CreateClientResource(Role apiResource, bool isAuthorized)
        {
            RoleSettingsResource clientResource = new RoleSettingsResource();
            clientResource.Id = "Settings";
            // Plain string settings are copied only when they are non-null.
            if (apiResource.General.DateFormat != null) clientResource.DateFormat = apiResource.General.DateFormat;
            if (apiResource.General.TimeFormat != null) clientResource.TimeFormat = apiResource.General.TimeFormat;
            if (apiResource.General.DateTimeFormat != null) clientResource.DateTimeFormat = apiResource.General.DateTimeFormat;
            if (apiResource.General.SeparatorSymbol != null) clientResource.SeparatorSymbol = apiResource.General.SeparatorSymbol;
            if (apiResource.General.CurrencySymbol != null) clientResource.CurrencySymbol = apiResource.General.CurrencySymbol;
            // Null-checking the "...Str" form and then reading the typed property keeps an unset
            // boolean as null rather than a converted default.
            if (apiResource.General.ShowGridStr != null) clientResource.ShowGrid = apiResource.General.ShowGrid;
            if (apiResource.General.ShowCrosstabReportsStr != null) clientResource.ShowCrossTabReports = apiResource.General.ShowCrosstabReports;
            if (apiResource.General.ShowCrosstabWizardStr != null) clientResource.ShowCrossTabWizard = apiResource.General.ShowCrosstabWizard;
            if (apiResource.General.ShowExpressReportsStr != null) clientResource.ShowExpressReports = apiResource.General.ShowExpressReports;
            if (apiResource.General.ShowExpressReportsGroupingStr != null) clientResource.ShowExpressReportsGrouping = apiResource.General.ShowExpressReportsGrouping;
            if (apiResource.General.ShowExpressReportsFormulaButtonStr != null) clientResource.ShowExpressReportsFormulas = apiResource.General.ShowExpressReportsFormulaButton;
            if (apiResource.General.ShowDashboardReportsStr != null) clientResource.ShowDashboardReports = apiResource.General.ShowDashboardReports;
            if (apiResource.General.ShowChainedReportsStr != null) clientResource.ShowChainedReports = apiResource.General.ShowChainedReports;
            if (apiResource.General.ShowExpressViewStr != null) clientResource.ShowExpressViews = apiResource.General.ShowExpressViews;
            if (apiResource.General.AllowExpressViewLiveEditStr != null) clientResource.AllowExpressViewLiveEdit = apiResource.General.AllowExpressViewLiveEdit;
            if (apiResource.General.ShowDashboardNewVisualizationButtonStr != null) clientResource.ShowDashboardNewVisualizationButton = apiResource.General.ShowDashboardNewVisualizationButton;
            // The enum name string is sent, and the save side parses it back case-insensitively.
            if (apiResource.General.CacheVisibilityLevelStr != null) clientResource.CacheVisibilityLevel = apiResource.General.CacheVisibilityLevel.ToString();
            if (apiResource.General.AllowReportCustomSQLObjectsStr != null) clientResource.AllowReportCustomSQLObjects = apiResource.General.AllowReportCustomSQLObjects;
            if (apiResource.General.ShowExpressReportsStylingToolbarStr != null) clientResource.ShowExpressReportsStyling = apiResource.General.ShowExpressReportsStylingToolbar;
            if (apiResource.General.ShowExpressReportsThemesStr != null) clientResource.ShowExpressReportsThemes = apiResource.General.ShowExpressReportsThemes;
            // ShowStandardReports and ShowAdvancedReports are both read from the same
            // ShowAdvancedReports setting, so they always carry the same value.
            if (apiResource.General.ShowAdvancedReportsStr != null) clientResource.ShowStandardReports = apiResource.General.ShowAdvancedReports;
            if (apiResource.General.ShowAdvancedReportsStr != null) clientResource.ShowAdvancedReports = apiResource.General.ShowAdvancedReports;
            if (apiResource.General.ShowScheduleReportsStr != null) clientResource.ShowScheduleReports = apiResource.General.ShowScheduleReports;
            if (apiResource.General.ShowScheduleReportsManagerStr != null) clientResource.ShowScheduleReportsManager = apiResource.General.ShowScheduleReportsManager;
            if (apiResource.General.ShowScheduleReportsEmailStr != null) clientResource.ShowScheduleReportsEmail = apiResource.General.ShowScheduleReportsEmail;

            if (apiResource.General.DecimalSymbol != null) clientResource.DecimalSymbol = apiResource.General.DecimalSymbol;
            if (apiResource.General.ReportPath != null) clientResource.ReportPath = apiResource.General.ReportPath;
            if (apiResource.General.LanguageFile != null) clientResource.LanguageFile = apiResource.General.LanguageFile;
            if (apiResource.General.ServerTimeZoneOffset != null) clientResource.ServerTimeZoneOffset = apiResource.General.ServerTimeZoneOffset;
            if (apiResource.General.ReadFilterValuesStr != null) clientResource.ReadFilterValues = apiResource.General.ReadFilterValues;
            if (apiResource.General.DbTimeoutStr != null) clientResource.DbTimeout = apiResource.General.DbTimeout;
            if (apiResource.General.ScheduleManagerViewLevelStr != null) clientResource.ScheduleManagerViewLevel = apiResource.General.ScheduleManagerViewLevel.ToString();
            return clientResource;
        }

        protected override void SaveApiResource(RoleSettingsResource clientResource, Role apiResource, bool isComplete, bool isAuthorized)
        {
            // On a partial save, a blank or whitespace string is ignored. On a complete save, the
            // value is assigned as is, even if null or blank.
            if (isComplete || !String.IsNullOrWhiteSpace(clientResource.DateFormat)) apiResource.General.DateFormat = clientResource.DateFormat;
            if (isComplete || !String.IsNullOrWhiteSpace(clientResource.TimeFormat)) apiResource.General.TimeFormat = clientResource.TimeFormat;
            if (isComplete || !String.IsNullOrWhiteSpace(clientResource.DateTimeFormat)) apiResource.General.DateTimeFormat = clientResource.DateTimeFormat;
            if (isComplete || !String.IsNullOrWhiteSpace(clientResource.SeparatorSymbol)) apiResource.General.SeparatorSymbol = clientResource.SeparatorSymbol;
            if (isComplete || !String.IsNullOrWhiteSpace(clientResource.CurrencySymbol)) apiResource.General.CurrencySymbol = clientResource.CurrencySymbol;
            // Booleans are stored as "True"/"False" through ToString. A null reaches this
            // assignment only on a complete save, where it clears the stored string.
            if (isComplete || clientResource.ShowGrid != null) apiResource.General.ShowGridStr = (clientResource.ShowGrid == null) ? null : clientResource.ShowGrid.Value.ToString();
            if (isComplete || clientResource.ShowCrossTabReports != null) apiResource.General.ShowCrosstabReportsStr = (clientResource.ShowCrossTabReports == null) ? null : clientResource.ShowCrossTabReports.Value.ToString();
            if (isComplete || clientResource.ShowCrossTabWizard != null) apiResource.General.ShowCrosstabWizardStr = (clientResource.ShowCrossTabWizard == null) ? null : clientResource.ShowCrossTabWizard.Value.ToString();
            if (isComplete || clientResource.ShowExpressReports != null) apiResource.General.ShowExpressReportsStr = (clientResource.ShowExpressReports == null) ? null : clientResource.ShowExpressReports.Value.ToString();
            if (isComplete || clientResource.ShowExpressReportsGrouping != null) apiResource.General.ShowExpressReportsGroupingStr = (clientResource.ShowExpressReportsGrouping == null) ? null : clientResource.ShowExpressReportsGrouping.Value.ToString();
            if (isComplete || clientResource.ShowExpressReportsFormulas != null) apiResource.General.ShowExpressReportsFormulaButtonStr = (clientResource.ShowExpressReportsFormulas == null) ? null : clientResource.ShowExpressReportsFormulas.Value.ToString();
            if (isComplete || clientResource.AllowReportCustomSQLObjects != null) apiResource.General.AllowReportCustomSQLObjectsStr = (clientResource.AllowReportCustomSQLObjects == null) ? null : clientResource.AllowReportCustomSQLObjects.Value.ToString();
            if (isComplete || clientResource.ShowExpressReportsStyling != null) apiResource.General.ShowExpressReportsStylingToolbarStr = (clientResource.ShowExpressReportsStyling == null) ? null : clientResource.ShowExpressReportsStyling.Value.ToString();
            if (isComplete || clientResource.ShowExpressReportsThemes != null) apiResource.General.ShowExpressReportsThemesStr = (clientResource.ShowExpressReportsThemes == null) ? null : clientResource.ShowExpressReportsThemes.Value.ToString();
            if (isComplete || clientResource.ShowDashboardReports != null) apiResource.General.ShowDashboardReportsStr = (clientResource.ShowDashboardReports == null) ? null : clientResource.ShowDashboardReports.Value.ToString();
            if (isComplete || clientResource.ShowChainedReports != null) apiResource.General.ShowChainedReportsStr = (clientResource.ShowChainedReports == null) ? null : clientResource.ShowChainedReports.Value.ToString();
            if (isComplete || clientResource.ShowExpressViews != null) apiResource.General.ShowExpressViewStr = (clientResource.ShowExpressViews == null) ? null : clientResource.ShowExpressViews.Value.ToString();
            if (isComplete || clientResource.AllowExpressViewLiveEdit != null) apiResource.General.AllowExpressViewLiveEditStr = (clientResource.AllowExpressViewLiveEdit == null) ? null : clientResource.AllowExpressViewLiveEdit.Value.ToString();
            if (isComplete || clientResource.ShowDashboardNewVisualizationButton != null) apiResource.General.ShowDashboardNewVisualizationButtonStr = (clientResource.ShowDashboardNewVisualizationButton == null) ? null : clientResource.ShowDashboardNewVisualizationButton.Value.ToString();
            // Stores the raw client string; the parse at the end of the method then sets the typed
            // level from the same value.
            if (isComplete || clientResource.CacheVisibilityLevel != null) apiResource.General.CacheVisibilityLevelStr = (clientResource.CacheVisibilityLevel == null) ? null : clientResource.CacheVisibilityLevel.ToString();
            // Both ShowStandardReports and ShowAdvancedReports write ShowAdvancedReportsStr, and
            // the next line runs last. For example, Standard true with Advanced false stores
            // "False", and Standard true with Advanced omitted on a complete save stores null.
            if (isComplete || clientResource.ShowStandardReports != null) apiResource.General.ShowAdvancedReportsStr = (clientResource.ShowStandardReports == null) ? null : clientResource.ShowStandardReports.Value.ToString();
            if (isComplete || clientResource.ShowAdvancedReports != null) apiResource.General.ShowAdvancedReportsStr = (clientResource.ShowAdvancedReports == null) ? null : clientResource.ShowAdvancedReports.Value.ToString();
            if (isComplete || clientResource.ShowScheduleReports != null) apiResource.General.ShowScheduleReportsStr = (clientResource.ShowScheduleReports == null) ? null : clientResource.ShowScheduleReports.Value.ToString();
            if (isComplete || clientResource.ShowScheduleReportsManager != null) apiResource.General.ShowScheduleReportsManagerStr = (clientResource.ShowScheduleReportsManager == null) ? null : clientResource.ShowScheduleReportsManager.Value.ToString();
            if (isComplete || clientResource.ShowScheduleReportsEmail != null) apiResource.General.ShowScheduleReportsEmailStr = (clientResource.ShowScheduleReportsEmail == null) ? null : clientResource.ShowScheduleReportsEmail.Value.ToString();
            if (isComplete || !String.IsNullOrWhiteSpace(clientResource.DecimalSymbol)) apiResource.General.DecimalSymbol = clientResource.DecimalSymbol;
            if (isComplete || !String.IsNullOrWhiteSpace(clientResource.ReportPath)) apiResource.General.ReportPath = clientResource.ReportPath;
            if (isComplete || !String.IsNullOrWhiteSpace(clientResource.LanguageFile)) apiResource.General.LanguageFile = clientResource.LanguageFile;
            // Copied without a blank check, unlike the string settings above.
            if (isComplete || clientResource.ServerTimeZoneOffset != null) apiResource.General.ServerTimeZoneOffset = clientResource.ServerTimeZoneOffset;
            // Unlike the other booleans, an omitted value on a complete save becomes true instead
            // of clearing the setting.
            if (isComplete || clientResource.ReadFilterValues != null) apiResource.General.ReadFilterValues = (clientResource.ReadFilterValues == null) ? true : clientResource.ReadFilterValues.GetValueOrDefault();
            // The timeout is stored through its string form, so a null on a complete save clears
            // it.
            if (isComplete || clientResource.DbTimeout != null) apiResource.General.DbTimeoutStr = (clientResource.DbTimeout == null) ? null : clientResource.DbTimeout.Value.ToString();
            // Handled outside the isComplete pattern: a supplied value is always parsed, and it is
            // cleared only on a complete save that omits it.
            if (clientResource.ScheduleManagerViewLevel != null)
            {
                // Enum.Parse ignores case and also accepts numeric strings. An unknown name
                // throws, and by then every setting above has already been written to the role
                // object.
                apiResource.General.ScheduleManagerViewLevel = (wrScheduleManagerViewLevel)Enum.Parse(typeof(wrScheduleManagerViewLevel), clientResource.ScheduleManagerViewLevel, true);
            }
            else if (isComplete)
            {
                apiResource.General.ScheduleManagerViewLevelStr = null;
            }
            // The same rule as the schedule level: parse when given, clear only on a complete
            // save.
            if (clientResource.CacheVisibilityLevel != null)
            {
                apiResource.General.CacheVisibilityLevel = (wrCacheVisibility)Enum.Parse(typeof(wrCacheVisibility), clientResource.CacheVisibilityLevel, true);
            }
            else if (isComplete)
            {
                apiResource.General.CacheVisibilityLevelStr = null;
            }
        }



    }
}
