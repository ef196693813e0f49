/*
 * Builds the chart wizard's data selection tab. The PageInfo setter must run first, because it
 * hands the page info to the numeric edit children and stores it for LoadData. Page_Load then
 * registers four script resources, calls LoadData and adds the help key. LoadData fills every data
 * drop-down from the report, links the align checkbox's label to it, and puts localized text into
 * the render type and sort direction options.
 */
using System;
using WebReports.Api.Common;
using WebReports.Ajax;

namespace WebReports.UI.Controls
{
	public partial class ChartSelectDataCtrl : System.Web.UI.UserControl
	{
		private PageInfo pageInfo;

		protected void Page_Load(object sender, EventArgs e)
		{
			UIUtilities.RegisterJavascriptResource(this, 
				new string[]{ "EditableListCtrl", "ChartSelectDataCtrl", "ChartDataSelectors", "ChartAxesDialog" });
			LoadData();
			UIExtentions.AddHelpKey(this, "tabChartData");
		}

		/// <summary>
		/// This property is write-only. It stores the page info for LoadData and passes it to all
		/// five NumericEditCtrl children. If it is left unset, LoadData fails as soon as it reads
		/// pageInfo.LanguageDict.
		/// </summary>
		public PageInfo PageInfo
		{
			set
			{
				pageInfo = value;
				ChartWizardMinPlotDataValue.PageInfo = value;
				ChartWizardMaxPlotDataValue.PageInfo = value;
				ChartWizardOtherCategoryPcnt.PageInfo = value;
				ChartWizardAxisLowerBound.PageInfo = value;
				ChartWizardAxisUpperBound.PageInfo = value;
			}
		}

		private void LoadData()
		{
			// Each drop-down gets its PageInfo before LoadFromReport(true) is called. This order
			// is kept for all fourteen drop-downs, including the combination values one further
			// down.
			ChartDataSelectorSeriesInColumnsLabelsDD.PageInfo = pageInfo;
			ChartDataSelectorSeriesInColumnsLabelsDD.LoadFromReport(true);
			ChartDataSelectorSeriesInColumnsValuesDD.PageInfo = pageInfo;
			ChartDataSelectorSeriesInColumnsValuesDD.LoadFromReport(true);
			ChartDataSelectorLegacyDataValuesDD.PageInfo = pageInfo;
			ChartDataSelectorLegacyDataValuesDD.LoadFromReport(true);
			ChartDataSelectorLegacyDataLabelsDD.PageInfo = pageInfo;
			ChartDataSelectorLegacyDataLabelsDD.LoadFromReport(true);
			ChartDataSelectorLegacySeriesLabelsDD.PageInfo = pageInfo;
			ChartDataSelectorLegacySeriesLabelsDD.LoadFromReport(true);
			ChartDataSelectorLegacyBubbleSizesDD.PageInfo = pageInfo;
			ChartDataSelectorLegacyBubbleSizesDD.LoadFromReport(true);
			ChartDataSelectorLegacyBubbleLabelsDD.PageInfo = pageInfo;
			ChartDataSelectorLegacyBubbleLabelsDD.LoadFromReport(true);
			ChartDataSelectorPointsInCellsValueDD.PageInfo = pageInfo;
			ChartDataSelectorPointsInCellsValueDD.LoadFromReport(true);
			ChartDataSelectorPointsInCellsLabelDD.PageInfo = pageInfo;
			ChartDataSelectorPointsInCellsLabelDD.LoadFromReport(true);
			ChartDataSelectorScatterMultiSeriesXValuesDD.PageInfo = pageInfo;
			ChartDataSelectorScatterMultiSeriesXValuesDD.LoadFromReport(true);
			ChartDataSelectorScatterMultiSeriesYValuesDD.PageInfo = pageInfo;
			ChartDataSelectorScatterMultiSeriesYValuesDD.LoadFromReport(true);
			ChartDataSelectorScatterMultiSeriesBubbleSizesDD.PageInfo = pageInfo;
			ChartDataSelectorScatterMultiSeriesBubbleSizesDD.LoadFromReport(true);
			ChartDataSelectorScatterMultiSeriesBubbleLabelsDD.PageInfo = pageInfo;
			ChartDataSelectorScatterMultiSeriesBubbleLabelsDD.LoadFromReport(true);
			//AssociateCheckBoxWithLabel
			ChartWizardAlignDataLabelsLbl.Attributes["for"] = ChartWizardAlignDataLabelsCB.ClientID;

			//Load the Combination SeriesInCol data
			ChartDataSelectorSeriesInColumnsCombinationValuesDD.PageInfo = pageInfo;
			// The combination drop-down is loaded the same way as the others. Its render type
			// select only gets new text; no options are added here.
			ChartDataSelectorSeriesInColumnsCombinationValuesDD.LoadFromReport(true);
			//Set the type dropdown texts
			ChartDataSelectorCombinationRenderTypeDD.Items[0].Text = pageInfo.LanguageDict.GetInfo("ChartSelectCombinationSeriesRenderTypeDDEmpty", false).Html;
			// These writes, and the one on the line above, set the options by position. The markup
			// must therefore supply at least five options in this order: empty, column, stacked
			// column, line, area. A shorter list throws an out-of-range exception.
			ChartDataSelectorCombinationRenderTypeDD.Items[1].Text = pageInfo.LanguageDict.GetInfo("ChartSelectCombinationSeriesRenderTypeDDColumn", false).Html;
			ChartDataSelectorCombinationRenderTypeDD.Items[2].Text = pageInfo.LanguageDict.GetInfo("ChartSelectCombinationSeriesRenderTypeDDStackedColumn", false).Html;
			ChartDataSelectorCombinationRenderTypeDD.Items[3].Text = pageInfo.LanguageDict.GetInfo("ChartSelectCombinationSeriesRenderTypeDDLine", false).Html;
			ChartDataSelectorCombinationRenderTypeDD.Items[4].Text = pageInfo.LanguageDict.GetInfo("ChartSelectCombinationSeriesRenderTypeDDArea", false).Html;

			//Sorting info
			ChartWizardSortDirectionSelect.Items[0].Text = pageInfo.LanguageDict.GetInfo("ChartWizardSortDirectionOptionAscending", false).Html;
			// As with the render types, this relies on the markup already defining the ascending
			// and descending options at indexes 0 and 1.
			ChartWizardSortDirectionSelect.Items[1].Text = pageInfo.LanguageDict.GetInfo("ChartWizardSortDirectionOptionDescending", false).Html;

		}

	}
}
