namespace WebReports.UI.Controls
{
	public partial class GoogleMapAppearanceCtrl
	{
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl MainDiv;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl GoogleMapPrimaryMetricColorLbl;
		protected TreeCtrl GoogleMapAppearanceSelectTree;
		protected CustomCheckboxCtrl GoogleMapShowLegendCheckbox;
		protected TreeCtrl GoogleMapAppearanceThemeSelectTree;
		protected DataDropDownCtrl GoogleMapAppearancePiecewiseCellValueIDs;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl GoogleMapDrillLevelsLbl;
		protected global::System.Web.UI.HtmlControls.HtmlImage GoogleMapAppearanceMetricLevelInfo;
		protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox GoogleMapAppearanceDrillAllLevelsCB;
		protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox GoogleMapAppearanceDrillCountryLevelCB;
		protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox GoogleMapAppearanceDrillStateLevelCB;
		protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox GoogleMapAppearanceDrillCountyLevelCB;
		protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox GoogleMapAppearanceDrillZipcodeLevelCB;
		protected global::System.Web.UI.HtmlControls.HtmlImage GoogleMapAppearanceShowDropPins;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl GoogleMapAppearanceDropPinsMsg;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl ConditionalDropPinFormattingButton;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl GoogleMapWizardConditionalDropPinFormatLbl;
	}
}
