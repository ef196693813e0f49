/*
 * Fills the feature-settings section of the admin general settings with dropdowns, numeric editors
 * and text inputs, then shows the stored values from the session's general setup data in them.
 * Page_Load first adds the options to every select and then calls LoadData, which picks the option
 * whose value matches each stored setting. The PageInfo setter has to run before Page_Load,
 * because the setup helpers, LoadData and the numeric editors all read it. The static LoadCallback
 * builds the control from the session PageInfo, assigns it and returns the rendered output for an
 * Ajax request.
 */
using System;
using System.IO;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using WebReports.Ajax;
using WebReports.Api;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
    /// <summary>
    /// User control whose state is the PageInfo it is handed plus the select options it builds.
    /// Most settings are shown through an HtmlSelect paired with an HtmlGenericControl named Admin
    /// plus the setting name; colour lists and keys use AdminWrappedInputCtrl, and numbers use
    /// NumericEditCtrl.
    /// </summary>
    public class AdminGeneralFeatureCtrl : System.Web.UI.UserControl
    {
        //Non-public
        //Variables
        private PageInfo pageInfo;

        //Controls
        protected HtmlImage CloseBtn;
        /// <summary>
        /// Holds the map-terms flag as lowercase "true" or "false", the same text form the
        /// true/false dropdowns use as values.
        /// </summary>
        protected HtmlInputHidden IsMapTermsSigned;
        protected HtmlGenericControl AdminGeneralReportTypeSettings;
        protected HtmlGenericControl AdminGeneralShowAdvancedReports;
        protected HtmlSelect ShowAdvancedReports;
        protected HtmlGenericControl AdminGeneralShowCrosstabReports;
        protected HtmlSelect ShowCrosstabReports;
        protected HtmlGenericControl AdminGeneralShowDashboardReports;
        protected HtmlSelect ShowDashboardReports;
        protected HtmlGenericControl AdminGeneralShowChainedReports;
        protected HtmlSelect ShowChainedReports;
        protected HtmlGenericControl AdminGeneralShowExpressViews;
        protected HtmlSelect ShowExpressViews;
        protected HtmlGenericControl AdminGeneralExpressViewSettings;
        protected HtmlGenericControl AdminGeneralAllowExpressViewLiveEdit;
        protected HtmlSelect AllowExpressViewLiveEdit;
        protected HtmlGenericControl AdminGeneralExpressViewDataFieldsDisplay;
        protected HtmlSelect ExpressViewDataFieldsDisplay;
        protected HtmlGenericControl AdminGeneralExpressViewJoinPathAlgorithm;
        protected HtmlSelect ExpressViewJoinPathAlgorithm;
        protected HtmlGenericControl AdminGeneralTutorialExpressView;
        protected HtmlSelect ShowTutorialExpressView;
        protected HtmlGenericControl AdminGeneralTipsExpressView;
        protected HtmlSelect ShowTipsExpressView;
        protected HtmlGenericControl AdminGeneralAdvancedReportSettings;
        protected HtmlGenericControl AdminGeneralShowCrosstabWizard;
        protected HtmlSelect ShowCrosstabWizard;
        protected HtmlGenericControl AdminGeneralShowChartWizard;
        protected HtmlSelect ShowChartWizard;
        protected HtmlGenericControl AdminGeneralChartColors;
        protected AdminWrappedInputCtrl ChartColors;
        protected HtmlGenericControl AdminGeneralMaxNumberOfChartPoints;
        protected NumericEditCtrl MaxNumberOfChartPoints;
        protected HtmlGenericControl AdminGeneralDefaultChartFont;
        protected FontDropDownCtrl DefaultChartFont;
        protected HtmlGenericControl AdminGeneralShowMapWizard;
        protected HtmlSelect ShowMapWizard;
        protected HtmlGenericControl AdminGeneralGeochartMapKey;
        protected AdminWrappedInputCtrl GeochartMapKey;
        protected HtmlGenericControl AdminGeneralMapColors;
        protected AdminWrappedInputCtrl MapColors;
        protected HtmlGenericControl AdminGeneralShowGoogleMapWizard;
        protected HtmlSelect ShowGoogleMapWizard;
        protected HtmlGenericControl AdminGeneralGoogleMapJSAPIKey;
        protected AdminWrappedInputCtrl GoogleMapJSAPIKey;
        protected HtmlGenericControl AdminGeneralGoogleMapGeocodeAPIKey;
        protected AdminWrappedInputCtrl GoogleMapGeocodeAPIKey;
        protected HtmlGenericControl AdminGeneralGoogleMapColors;
        protected AdminWrappedInputCtrl GoogleMapColors;
        protected HtmlGenericControl AdminGeneralShowGaugeWizard;
        protected HtmlSelect ShowGaugeWizard;
        protected HtmlGenericControl AdminGeneralGaugeColors;
        protected AdminWrappedInputCtrl GaugeColors;
        protected HtmlGenericControl AdminGeneralShowDocTemplate;
        protected HtmlSelect ShowDocTemplate;
        protected HtmlGenericControl AdminGeneralShowTemplateUploadButton;
        protected HtmlSelect ShowTemplateUploadButton;
        protected HtmlGenericControl AdminGeneralShowLinkedReport;
        protected HtmlSelect ShowLinkedReport;
        protected HtmlGenericControl AdminGeneralShowLinkedReportFields;
        protected HtmlSelect ShowLinkedReportFields;
        protected HtmlGenericControl AdminGeneralShowLinkedReportFormula;
        protected HtmlSelect ShowLinkedReportFormula;
        protected HtmlGenericControl AdminGeneralShowLinkedAction;
        protected HtmlSelect ShowLinkedAction;
        protected HtmlGenericControl AdminGeneralShowInsertImage;
        protected HtmlSelect ShowInsertImage;
        protected HtmlGenericControl AdminGeneralShowJoinsWindow;
        protected HtmlSelect ShowJoinsWindow;
        protected HtmlGenericControl AdminGeneralShowAdvancedJoins;
        protected HtmlSelect ShowAdvancedJoins;
        /// <summary>
        /// Filled by SetupComplexJoinsDisplay rather than SetupTrueFalseDD, so its "false" and
        /// "true" values get Standard and Complex labels instead of True and False.
        /// </summary>
        protected HtmlGenericControl AdminGeneralShowComplexJoins;
        protected HtmlSelect ShowComplexJoins;
        protected HtmlGenericControl AdminGeneralShowCategoryAlias;
        protected HtmlSelect ShowCategoryAlias;
        protected HtmlGenericControl AdminGeneralShowEventsWindow;
        protected HtmlSelect ShowEventsWindow;
        protected HtmlGenericControl AdminGeneralShowReportParametersWindow;
        protected HtmlSelect ShowReportParametersWindow;
        protected HtmlGenericControl AdminGeneralShowSQLWindow;
        protected HtmlSelect ShowSQLWindow;
        protected HtmlGenericControl AdminGeneralLinkedReportDisplay;
        protected HtmlSelect LinkedReportDisplay;
        protected HtmlGenericControl AdminGeneralShowGroupHeadersFormulaButton;
        protected HtmlSelect ShowGroupHeadersFormulaButton;
        protected HtmlGenericControl AdminGeneralReportCustomSqlObjects;
        protected HtmlSelect AllowReportCustomSQLObjects;
        protected HtmlGenericControl AdminGeneralExcludeDataSourcesReportCustomSQL;
        protected AdminWrappedInputCtrl ExcludeDataSourcesReportCustomSQL;
        protected HtmlGenericControl AdminGeneralDashboardReportSettings;
        protected HtmlGenericControl AdminGeneralDashboardPromptAtExecution;
        protected HtmlSelect DashboardPromptAtExecution;
        protected HtmlGenericControl AdminGeneralDashboardShowUrlItemButton;
        protected HtmlSelect DashboardShowUrlItemButton;
        protected HtmlGenericControl AdminGeneralShowDashboardNewVisualizationButton;
        protected HtmlSelect DashboardShowNewVisualizationButton;
        protected HtmlGenericControl AdminGeneralSilentDashboardRefresh;
        protected HtmlSelect SilentDashboardRefresh;
        protected HtmlGenericControl AdminGeneralMinTileWidth;
        /// <summary>
        /// LoadData and the PageInfo setter refer to this editor by this exact field name.
        /// </summary>
        protected NumericEditCtrl MinTileWdith;
        protected HtmlGenericControl AdminGeneralMinDesktopWidth;
        protected NumericEditCtrl MinDesktopWidth;
        /// <summary>
        /// Unlike the other numeric settings, no wrapping HtmlGenericControl field is declared for
        /// this editor; it still receives PageInfo from the setter.
        /// </summary>
        protected NumericEditCtrl VisualizationDbRowLimit;
        protected HtmlGenericControl AdminGeneralCommonFeatureSettings;
        protected HtmlGenericControl AdminGeneralDefaultFont;
        protected FontDropDownCtrl DefaultFont;
        protected HtmlGenericControl AdminGeneralDefaultFontSize;
        protected NumericEditCtrl DefaultFontSize;
        protected HtmlGenericControl AdminGeneralShowHelp;
        protected HtmlSelect ShowHelp;
        protected HtmlGenericControl AdminGeneralCustomHelpSource;
        protected AdminWrappedInputCtrl CustomHelpSource;
        protected HtmlGenericControl AdminGeneralShowExportsinTab;
        protected HtmlSelect ShowExportsInTab;
        protected HtmlGenericControl AdminGeneralShowIeDownloadButton;
        protected HtmlSelect ShowIeDownloadButton;
        protected HtmlGenericControl AdminGeneralShowJoinFields;
        protected HtmlSelect ShowJoinFields;
        protected HtmlGenericControl AdminGeneralShowDesignGrid;
        protected HtmlSelect ShowGrid;
        protected HtmlGenericControl AdminGeneralShowEnhancedTooltips;
        protected HtmlSelect ShowEnhancedTooltips;
        protected HtmlGenericControl AdminGeneralSaveOnExecute;
        protected HtmlSelect SaveOnExecute;
        protected HtmlGenericControl AdminGeneralSaveOnFinish;
        protected HtmlSelect SaveOnFinish;
        protected HtmlGenericControl AdminGeneralEnableRightClickMenus;
        protected HtmlSelect EnableRightClickMenus;
        protected HtmlGenericControl AdminGeneralEnableReportsTreeDragAndDrop;
        protected HtmlSelect EnableReportsTreeDragAndDrop;
        protected HtmlGenericControl AdminGeneralShowReportUploadDownloadOptions;
        protected HtmlSelect ShowReportUploadDownloadOptions;
        protected HtmlGenericControl AdminGeneralInteractiveHtml;
        protected HtmlSelect AllowInteractiveHtmlDD;
        protected HtmlGenericControl AdminGeneralShowHtmlToolbar;
        protected HtmlSelect ShowHtmlToolbarDD;
        protected HtmlGenericControl AdminGeneralDefaultIsDockOpen;
        protected HtmlSelect DefaultIsDockOpenDD;
        protected HtmlGenericControl AdminGeneralDockPlacement;
        protected HtmlSelect DockPlacementDD;
        protected HtmlGenericControl AdminGeneralExecuteSaveToDesign;
        protected HtmlSelect AllowExecuteSaveToDesignDD;
        protected HtmlGenericControl AdminGeneralCrossTabMaximumFields;
        protected NumericEditCtrl CrossTabMaximumFields;
        protected HtmlGenericControl AdminGeneralUseSVGForAppIcons;
        protected HtmlSelect UseSVGForAppIcons;
        protected HtmlGenericControl AdminGeneralCssTheme;
        /// <summary>
        /// Options come from the theme folder names found on disk by SetupCssThemes, not from
        /// language entries.
        /// </summary>
        protected HtmlSelect CssTheme;
        protected HtmlGenericControl AdminGeneralDataFieldsSearchMode;
        /// <summary>
        /// Filled with the three wrDataFieldsSearchMode names; LoadData selects the option whose
        /// value equals the stored mode's ToString text.
        /// </summary>
        protected HtmlSelect DataFieldsSearchMode;

        //Event Handlers
        protected void Page_Load(object sender, EventArgs e)
        {
            // Every select in this array gets only the lowercase "true" and "false" options, so a
            // select that holds an enum value (such as ShowHtmlToolbarDD or LinkedReportDisplay)
            // must not be added here.
            HtmlSelect[] selects =               {
                                           ShowCrosstabReports,
                                           ShowCrosstabWizard,
                                           ShowDashboardReports,
                                           ShowChainedReports,
                                           ShowExpressViews,
                                           ShowAdvancedReports,
                                           ShowAdvancedJoins,
                                           ShowCategoryAlias,
                                           ShowJoinsWindow,
                                           ShowEventsWindow,
                                           ShowChartWizard,
                                           ShowMapWizard,
                                           ShowGoogleMapWizard,
                                           ShowGaugeWizard,
                                           ShowHelp,
                                           ShowGrid,
                                           ShowDocTemplate,
                                           ShowTemplateUploadButton,
                                           DashboardPromptAtExecution,
                                           DashboardShowUrlItemButton,
                                           DashboardShowNewVisualizationButton,
                                           ShowIeDownloadButton,
                                           ShowExportsInTab,
                                           ShowInsertImage,
                                           ShowJoinFields,
                                           ShowLinkedReport,
                                           ShowLinkedReportFields,
                                           ShowLinkedReportFormula,
                                           ShowLinkedAction,
                                           ShowGroupHeadersFormulaButton,
                                           AllowReportCustomSQLObjects,
                                           ShowEnhancedTooltips,
                                           SaveOnExecute,
                                           SaveOnFinish,
                                           EnableRightClickMenus,
                                           EnableReportsTreeDragAndDrop,
                                           ShowReportUploadDownloadOptions,
                                           AllowInteractiveHtmlDD,
                                           DefaultIsDockOpenDD,
                                           AllowExecuteSaveToDesignDD,
                                           UseSVGForAppIcons,
                                           SilentDashboardRefresh,
                                           AllowExpressViewLiveEdit,
                                           ShowSQLWindow,
                                           ShowReportParametersWindow
                                       };
            // All option lists are built before LoadData runs, because SetDropdownValue can only
            // select an option that already exists; if LoadData ran first, every select would keep
            // its default and the stored values would be lost from view.
            SetupTrueFalseDD(selects);
            SetupShowHtmlToolbar();
            SetupDockPlacement();
            SetupCssThemes();
            SetupDataFieldsDisplay();
            SetupExpressViewJoinAlgorithm();
            SetupDataFieldsSearchMode();
            SetupLinkedReportDisplay();
            SetupComplexJoinsDisplay();
            // The tutorial and tips selects share one option list, so one helper is called once
            // for each.
            SetupTutorialAvailability(ShowTutorialExpressView);
            SetupTutorialAvailability(ShowTipsExpressView);
            // Runs after all Setup calls so that every stored value can be matched against a
            // filled option list.
            LoadData();

            // Registers the script resources for this control, the map terms dialog and the font
            // dropdown, so the rendered markup has its client behaviour.
            UIUtilities.RegisterJavascriptResource(this, new[] { "AdminGeneralFeatureCtrl", "AdminMapTermsDialogCtrl", "FontDropDownCtrl" }, false);
        }

        //Methods
        public void LoadData()
        {
            // Every value shown below comes from this one General object in the page's setup data.
            General general = pageInfo.SetupData.General;

            // A bool's ToString gives "True" or "False", and ToLower turns it into the "true" or
            // "false" form that matches the dropdown values.
            IsMapTermsSigned.Value = general.IsMapTermsSigned.ToString().ToLower();
            if(general.IsMapTermsSigned)
            {
                // The decrypted signature is split on ';'. Element 0 is passed as the signer and
                // element 1 as the date, so the decrypted text must hold at least two parts or the
                // indexing throws.
                string[] signInfo = SymmetricCryptography.DecryptData(general.MapTermsSignature, false).Split(';');
                // The date part is split on '-', and the three pieces are passed to the DateTime
                // constructor as year, month and day in that order; a non-numeric piece makes
                // int.Parse throw.
                string[] dateArray = signInfo[1].Split('-');
                // The new DateTime has an unspecified kind, so ToLocalTime treats it as UTC and
                // shifts it to server local time. It is then printed with the short date pattern
                // of the page culture and put into the language entry's tooltip format as the map
                // wizard select's title.
                ShowMapWizard.Attributes.Add("title", string.Format(pageInfo.LanguageDict.GetInfo("AdminGeneralFeatureSignedBy", false).Tooltip, signInfo[0], new DateTime(int.Parse(dateArray[0]), int.Parse(dateArray[1]), int.Parse(dateArray[2])).ToLocalTime().ToString("d", pageInfo.CultureInfo.DateTimeFormat)));
            }

            // Each bool setting goes through the same lowercase conversion; for example, false
            // becomes "False" and then "false", which selects the second option that
            // SetupTrueFalseDD added.
            SetDropdownValue(ShowAdvancedReports, general.IsShowAdvancedReports.ToString().ToLower());
            SetDropdownValue(ShowCrosstabReports, general.IsShowCrosstabReports.ToString().ToLower());
            SetDropdownValue(ShowCrosstabWizard, general.IsShowCrosstabWizard.ToString().ToLower());
            SetDropdownValue(ShowDashboardReports, general.IsShowDashboardReports.ToString().ToLower());
            SetDropdownValue(ShowChainedReports, general.IsShowChainedReports.ToString().ToLower());
            SetDropdownValue(ShowExpressViews, general.IsShowExpressViews.ToString().ToLower());
            SetDropdownValue(AllowExpressViewLiveEdit, general.IsAllowExpressViewLiveEdit.ToString().ToLower());
            // Enum.GetName gives the member name, which must equal the value that
            // SetupDataFieldsDisplay stored through ClientHelper.DataFieldsDisplayToString; if the
            // two differ, nothing is selected.
            SetDropdownValue(ExpressViewDataFieldsDisplay, Enum.GetName(typeof(DataFieldsDisplay), general.ExpressViewDataFieldsDisplay));
            // The stored join algorithm's name is matched against the Legacy and Standard values
            // added by SetupExpressViewJoinAlgorithm.
            SetDropdownValue(ExpressViewJoinPathAlgorithm, Enum.GetName(typeof(wrExpressViewJoinAlgorithm), general.ExpressviewJoinAlgorithm));
            // Tutorial and tips availability are enum values, not bools, even though the General
            // members are named like flags; their names match the Enabled, EnabledAutoOff and
            // Disabled options.
            SetDropdownValue(ShowTutorialExpressView, Enum.GetName(typeof(wrTutorialAvailability), general.IsShowTutorialExpressView));
            SetDropdownValue(ShowTipsExpressView, Enum.GetName(typeof(wrTutorialAvailability), general.IsShowTipsExpressView));
            SetDropdownValue(DashboardPromptAtExecution, general.IsDashboardPromptAtExecution.ToString().ToLower());
            SetDropdownValue(DashboardShowUrlItemButton, general.IsDashboardShowUrlItemButton.ToString().ToLower());
            SetDropdownValue(DashboardShowNewVisualizationButton, general.IsShowDashboardNewVisualizationButton.ToString().ToLower());
            // Uses ToString with no lowercasing, because the options were built from
            // wrDataFieldsSearchMode member names via ToString.
            SetDropdownValue(DataFieldsSearchMode, general.DataFieldsSearchMode.ToString());
            SetDropdownValue(SilentDashboardRefresh, general.IsSilentDashboardRefresh.ToString().ToLower());
            // The General values are cast to decimal because the numeric editors take a decimal
            // Value.
            MinTileWdith.Value = (decimal)general.MinTileWidth;
            MinDesktopWidth.Value = (decimal)general.MinDesktopWidth;
            // No explicit cast is written here, so the General member's type must convert
            // implicitly to the editor's Value type.
            VisualizationDbRowLimit.Value = general.VisualizationDbRowLimit;

            SetDropdownValue(ShowChartWizard, general.IsShowChartWizard.ToString().ToLower());
            // The map wizard select reflects MapsEnabled; its title was set above only when the
            // map terms are signed.
            SetDropdownValue(ShowMapWizard, general.MapsEnabled.ToString().ToLower());
            SetDropdownValue(ShowGoogleMapWizard, general.GoogleMapsEnabled.ToString().ToLower());
            SetDropdownValue(ShowGaugeWizard, general.IsShowGaugeWizard.ToString().ToLower());
            ChartColors.Value = general.ChartColors;
            GeochartMapKey.Value = general.GeochartMapKey;
            MapColors.Value = general.MapColors;
            GoogleMapJSAPIKey.Value = general.GoogleMapJSAPIKey;
            // When the geocode key equals the JavaScript API key, the field is shown empty; for
            // example, both keys "K" give an empty geocode field, while "K" and "G" show "G".
            GoogleMapGeocodeAPIKey.Value = (general.GoogleMapGeocodeAPIKey == general.GoogleMapJSAPIKey) ? "" : general.GoogleMapGeocodeAPIKey;
            GoogleMapColors.Value = general.GoogleMapColors;
            GaugeColors.Value = general.GaugeColors;

            SetDropdownValue(ShowDocTemplate, general.IsShowPdfTemplate.ToString().ToLower());
            SetDropdownValue(ShowTemplateUploadButton, general.IsShowTemplateUploadButton.ToString().ToLower());
            SetDropdownValue(ShowLinkedReport, general.IsShowLinkReport.ToString().ToLower());
            SetDropdownValue(ShowLinkedReportFields, general.IsShowLinkReportFields.ToString().ToLower());
            SetDropdownValue(ShowLinkedReportFormula, general.IsShowLinkReportFormula.ToString().ToLower());
            SetDropdownValue(ShowLinkedAction, general.IsShowLinkAction.ToString().ToLower());
            SetDropdownValue(ShowInsertImage, general.IsShowInsertImage.ToString().ToLower());
            SetDropdownValue(ShowJoinsWindow, general.IsShowJoinsWindow.ToString().ToLower());
            SetDropdownValue(ShowAdvancedJoins, general.IsShowAdvancedJoins.ToString().ToLower());
            SetDropdownValue(ShowComplexJoins, general.IsShowComplexJoins.ToString().ToLower());
            SetDropdownValue(ShowCategoryAlias, general.IsShowCategoryAlias.ToString().ToLower());
            SetDropdownValue(ShowEventsWindow, general.IsShowEventsWindow.ToString().ToLower());
            SetDropdownValue(ShowSQLWindow, general.IsShowSQLWindow.ToString().ToLower());
            SetDropdownValue(ShowReportParametersWindow, general.IsShowReportParametersWindow.ToString().ToLower());
            // The stored linked report display name must match one of AtCursor, NewTab or
            // ScreenCenter as added by SetupLinkedReportDisplay.
            SetDropdownValue(LinkedReportDisplay, Enum.GetName(typeof(wrLinkedReportDisplay), general.LinkedReportDisplay));
            SetDropdownValue(ShowGroupHeadersFormulaButton, general.IsShowGroupHeadersFormulaButton.ToString().ToLower());
            SetDropdownValue(AllowReportCustomSQLObjects, general.IsAllowReportCustomSQLObjects.ToString().ToLower());
            ExcludeDataSourcesReportCustomSQL.Value = general.ExcludeDataSourcesReportCustomSQL;

            SetDropdownValue(ShowGrid, general.IsShowGrid.ToString().ToLower());
            SetDropdownValue(ShowHelp, general.IsShowHelp.ToString().ToLower());
            CustomHelpSource.Value = general.CustomHelpSource;
            SetDropdownValue(ShowExportsInTab, general.IsShowExportsInTab.ToString().ToLower());
            SetDropdownValue(ShowIeDownloadButton, general.IsShowIeDownloadButton.ToString().ToLower());
            SetDropdownValue(ShowJoinFields, general.IsShowJoinFields.ToString().ToLower());
            SetDropdownValue(ShowEnhancedTooltips, general.IsShowEnhancedTooltips.ToString().ToLower());
            SetDropdownValue(SaveOnExecute, general.IsSaveOnExecute.ToString().ToLower());
            SetDropdownValue(SaveOnFinish, general.IsSaveOnFinish.ToString().ToLower());
            SetDropdownValue(EnableRightClickMenus, general.IsEnableRightClickMenus.ToString().ToLower());
            SetDropdownValue(EnableReportsTreeDragAndDrop, general.IsEnableReportsTreeDragAndDrop.ToString().ToLower());
            SetDropdownValue(ShowReportUploadDownloadOptions, general.IsShowReportUploadDownloadOptions.ToString().ToLower());
            SetDropdownValue(AllowInteractiveHtmlDD, general.AllowInteractiveHtml.ToString().ToLower());
            // The option values "Auto", "Always" and "Never" are compared with the member name
            // from wrUiManagedShowType, so the options only match if the enum's names are spelled
            // the same way.
            SetDropdownValue(ShowHtmlToolbarDD, Enum.GetName(typeof(wrUiManagedShowType), general.IsShowHtmlToolbar));
            SetDropdownValue(DefaultIsDockOpenDD, general.DefaultIsDockOpen.ToString().ToLower());
            // Uses the same ClientHelper conversion as SetupDockPlacement, so the stored location
            // and the option values are always formatted alike.
            SetDropdownValue(DockPlacementDD, ClientHelper.DockLocationToString(general.DockPlacement));
            SetDropdownValue(AllowExecuteSaveToDesignDD, general.AllowExecuteSaveToDesign.ToString().ToLower());
            SetDropdownValue(UseSVGForAppIcons, general.UseSVGForAppIcons.ToString().ToLower());
            // Selected only if a theme folder with exactly this name was found by SetupCssThemes;
            // otherwise the select stays on its default option.
            SetDropdownValue(CssTheme, general.CssTheme);

            // Numeric and font settings are written last; they do not depend on any select option
            // list.
            MaxNumberOfChartPoints.Value = (decimal)general.MaxNumberOfChartPoints;
            DefaultFont.Value = general.DefaultFont;
            DefaultFontSize.Value = (decimal)general.DefaultFontSize;
            DefaultChartFont.Value = general.DefaultChartFont;
            CrossTabMaximumFields.Value = (decimal)general.CrossTabMaximumFields;
        }

        /// <summary>
        /// Option values here are fixed English words, while the visible text and tooltip come from
        /// the language dictionary through GetListItem.
        /// </summary>
        private void SetupShowHtmlToolbar()
        {
            ShowHtmlToolbarDD.Items.Add(GetListItem("AdminGeneralAuto", "Auto"));
            ShowHtmlToolbarDD.Items.Add(GetListItem("AdminGeneralAlways", "Always"));
            ShowHtmlToolbarDD.Items.Add(GetListItem("AdminGeneralNever", "Never"));
        }

        /// <summary>
        /// Only left and right placements are offered, and their values are produced by the same
        /// helper LoadData uses to format the stored placement.
        /// </summary>
        private void SetupDockPlacement()
        {
            DockPlacementDD.Items.Add(GetListItem("AdminGeneralDockPlacementLeft", ClientHelper.DockLocationToString(wrDockLocation.Left)));
            DockPlacementDD.Items.Add(GetListItem("AdminGeneralDockPlacementRight", ClientHelper.DockLocationToString(wrDockLocation.Right)));
        }

        /// <summary>
        /// Lists each top-level subfolder of the ApplicationThemes folder under the app path as a
        /// theme option; adding a string makes its text and value both the folder name.
        /// </summary>
        private void SetupCssThemes()
        {
            DirectoryInfo folder = new DirectoryInfo(PathInfo.MapPath(pageInfo.SetupData.RawData.appPath, "ApplicationThemes", true));
            // TopDirectoryOnly means nested folders inside a theme are not offered as separate
            // themes.
            foreach(DirectoryInfo theme in folder.GetDirectories("*.*", SearchOption.TopDirectoryOnly))
            {
                CssTheme.Items.Add(theme.Name);
            }
        }

        /// <summary>
        /// Option values come from ClientHelper.DataFieldsDisplayToString, which LoadData matches
        /// against Enum.GetName of the stored value, so the two must give the same text.
        /// </summary>
        private void SetupDataFieldsDisplay()
        {
            ExpressViewDataFieldsDisplay.Items.Add(GetListItem("AdminGeneralDataFieldsDisplayAnyPath", ClientHelper.DataFieldsDisplayToString(DataFieldsDisplay.AnyPath)));
            ExpressViewDataFieldsDisplay.Items.Add(GetListItem("AdminGeneralDataFieldsDisplayDirect", ClientHelper.DataFieldsDisplayToString(DataFieldsDisplay.Direct)));
        }

        /// <summary>
        /// Values are the ToString names of wrExpressViewJoinAlgorithm members, which are the same
        /// text LoadData gets from Enum.GetName.
        /// </summary>
        private void SetupExpressViewJoinAlgorithm()
        {
            ExpressViewJoinPathAlgorithm.Items.Add(GetListItem("AdminGeneralExpressViewJoinAlgorithmLegacy", wrExpressViewJoinAlgorithm.Legacy.ToString()));
            ExpressViewJoinPathAlgorithm.Items.Add(GetListItem("AdminGeneralExpressViewJoinAlgorithmStandard", wrExpressViewJoinAlgorithm.Standard.ToString()));
        }

        /// <summary>
        /// The option values are the enum member names exactly as they are declared, including
        /// Diabled, so LoadData's ToString of the stored mode finds them.
        /// </summary>
        private void SetupDataFieldsSearchMode()
        {
            DataFieldsSearchMode.Items.Add(GetListItem("AdminGeneralDataFieldsSearchModeDisabled", wrDataFieldsSearchMode.Diabled.ToString()));
            DataFieldsSearchMode.Items.Add(GetListItem("AdminGeneralDataFieldsSearchModeOnSubmit", wrDataFieldsSearchMode.OnSubmit.ToString()));
            DataFieldsSearchMode.Items.Add(GetListItem("AdminGeneralDataFieldsSearchModeAsYouType", wrDataFieldsSearchMode.AsYouType.ToString()));
        }

        /// <summary>
        /// Used for both the tutorial and tips selects, so each receives its own three new ListItem
        /// objects.
        /// </summary>
        private void SetupTutorialAvailability(HtmlSelect selectElement)
        {
            selectElement.Items.Add(GetListItem("AdminGeneralTutorialAvailabilityEnabled", wrTutorialAvailability.Enabled.ToString()));
            selectElement.Items.Add(GetListItem("AdminGeneralTutorialAvailabilityEnabledOff", wrTutorialAvailability.EnabledAutoOff.ToString()));
            selectElement.Items.Add(GetListItem("AdminGeneralTutorialAvailabilityDisabled", wrTutorialAvailability.Disabled.ToString()));
        }

        /// <summary>
        /// The three values are wrLinkedReportDisplay member names, and the order they are added in
        /// is the order shown in the list.
        /// </summary>
        private void SetupLinkedReportDisplay()
        {
            LinkedReportDisplay.Items.Add(GetListItem("AdminGeneralLinkedReportCursor", wrLinkedReportDisplay.AtCursor.ToString()));
            LinkedReportDisplay.Items.Add(GetListItem("AdminGeneralLinkedReportNewTab", wrLinkedReportDisplay.NewTab.ToString()));
            LinkedReportDisplay.Items.Add(GetListItem("AdminGeneralLinkedReportScreenCenter", wrLinkedReportDisplay.ScreenCenter.ToString()));
        }

        /// <summary>
        /// Values stay "false" and "true" so LoadData's lowercased bool selects the right one, but
        /// the labels come from the standard and complex language entries.
        /// </summary>
        private void SetupComplexJoinsDisplay()
        {
            ShowComplexJoins.Items.Add(GetListItem("AdminGeneralComplexJoinsStandard", "false"));
            ShowComplexJoins.Items.Add(GetListItem("AdminGeneralComplexJoinsComplex", "true"));
        }

        /// <summary>
        /// Sets the value of the dropdown
        /// If there is no matching value then nothing is changed
        /// </summary>
        /// <param name="dd">DropDown to modify</param>
        /// <param name="value">Value of item to select</param>
        private void SetDropdownValue(HtmlSelect dd, string value)
        {
            // Looks up the option by its value; because the bool settings are lowercased before
            // this call, "true" matches the option made by SetupTrueFalseDD.
            ListItem item = dd.Items.FindByValue(value);
            // A value with no matching option leaves the select as it is, so a missing theme
            // folder or an unknown enum name does not throw.
            if(item != null) item.Selected = true;
        }

        /// <summary>
        /// Gets the value of the given dropdown
        /// </summary>
        /// <param name="dd">DropDown to use</param>
        /// <returns>Value of the selected item</returns>
        private string GetDropdownValue(HtmlSelect dd)
        {
            // Reads the value of the item at SelectedIndex, so the select must have options for
            // the index to point at an item.
            return dd.Items[dd.SelectedIndex].Value;
        }

        /// <summary>
        /// Gets a list item
        /// </summary>
        /// <param name="langId">LanguageID of Html</param>
        /// <param name="engId">Value of the item</param>
        /// <returns>A ListItem with the given Html and Value</returns>
        private ListItem GetListItem(string langId, string engId)
        {
            // Short form that builds an unselected item.
            return GetListItem(langId, engId, false);
        }

        /// <summary>
        /// Gets a list item
        /// </summary>
        /// <param name="langId">LanguageID of Html</param>
        /// <param name="engId">Value of the item</param>
        /// <param name="setSelected">Set the item as selected</param>
        /// <returns>A ListItem with the given Html and Value, and selected attribute</returns>
        private ListItem GetListItem(string langId, string engId, bool setSelected)
        {
            // The language entry supplies both the visible HTML text and the tooltip; engId is
            // used as the item value that settings are matched against.
            Api.Common.LanguageInfo langInfo = pageInfo.LanguageDict.GetInfo(langId, false);
            // The tooltip goes into a Title attribute on the option, and Selected is set from the
            // parameter.
            var listItem = new System.Web.UI.WebControls.ListItem(langInfo.Html, engId)
            {
                Attributes = { ["Title"] = langInfo.Tooltip },
                Selected = setSelected
            };
            return listItem;
        }

        /// <summary>
        /// Sets up the selected dropdowns with true and false select options
        /// </summary>
        /// <param name="selects">List of dropdowns to setup</param>
        private void SetupTrueFalseDD(HtmlSelect[] selects)
        {
            // Clears each select before adding its two options, so calling this again does not add
            // duplicate true and false entries.
            foreach (var dropdown in selects)
            {
                dropdown.Items.Clear();
                // "True" and "False" are language IDs for the labels, while the lowercase values
                // are what LoadData's converted bools are compared with.
                dropdown.Items.Add(GetListItem("True", "true"));
                dropdown.Items.Add(GetListItem("False", "false"));
            }
        }

        //Properties
        ///<summary>
        ///The PageInfo of this instance
        ///</summary>
        ///<value>The value of PageInfo</value>
        ///<remarks>Also passed on to the numeric edit controls</remarks>
        public PageInfo PageInfo
        {
            get { return pageInfo; }
            set
            {
                // The stored field is what Page_Load, the Setup helpers and LoadData read, so this
                // setter must run before the control loads.
                pageInfo = value;
                // Each of the six numeric editors is given the same PageInfo; the font dropdowns
                // and wrapped inputs are not passed it here.
                MaxNumberOfChartPoints.PageInfo = value;
                DefaultFontSize.PageInfo = value;
                CrossTabMaximumFields.PageInfo = value;
                MinTileWdith.PageInfo = value;
                MinDesktopWidth.PageInfo = value;
                VisualizationDbRowLimit.PageInfo = value;
            }
        }

        /// <summary>
        /// Loads the Feature Settings control
        /// </summary>
        [AjaxMethod(AjaxSessionStateRequirement.ReadOnly, false, true)]
        public static ResponseContent LoadCallback()
        {
            // The PageInfo comes from session state, which the AjaxMethod attribute marks as
            // read-only for this call.
            PageInfo pageinfo = SessionVar.GetPageInfo(true);
            // The control is loaded by name through ControlLoader and then cast back to this type
            // so its PageInfo can be set.
            ControlLoader loader = new ControlLoader(pageinfo);
            loader.LoadControl("AdminGeneralFeatureCtrl");
            ((AdminGeneralFeatureCtrl)loader.UserControl).PageInfo = pageinfo;
            // PageInfo is assigned before Render is called, so the rendered output holds the
            // selects filled from this session's settings.
            return loader.Render("AdminGeneralFeatureSettings", "TreeFeature");
        }
    }
}
