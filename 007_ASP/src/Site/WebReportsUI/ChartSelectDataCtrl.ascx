<%@ Control Language="C#" AutoEventWireup="false" Inherits="WebReports.UI.Controls.ChartSelectDataCtrl" EnableViewState="false" CompilationMode="Auto" %>
<%@ Register TagPrefix="wr" TagName="DataDropdownCtrl" Src="~/DataDropdownCtrl.ascx" %>
<%@ Register TagPrefix="wr" TagName="NumericEditCtrl" Src="~/NumericEditCtrl.ascx" %>
<%@ Register TagPrefix="wr" TagName="ImageBtn" Src="~/ImageBtn.ascx" %>

<div id="ChartSelectDataCtrlContainer" class="wrDialogForm">
	<h1 id="ChartTabSelectDataInstructions" runat="server" class="wrLabel3 wrChartWizardPromptText">Setup the data to show in the chart</h1>
	<fieldset class="wrDialogFormFieldSet wrDialogFormInlineFieldset">
		<legend id="ChartWizardSelectDataLbl" runat="server" class="wrLegend2">Data for Chart</legend>
		<div id="ChartDataSelectorSeriesInColumnsContainer" style="display:none;">
			<div class="wrDialogFormSideBySideDiv">
				<label id="ChartDataSelectorSeriesInColumnsDataLabelsLabel">X-Axis Labels</label>
				<wr:DataDropdownCtrl id="ChartDataSelectorSeriesInColumnsLabelsDD" runat="server" CssClass="wrChartDataDropdownSelect" />
			</div>
			<div class="wrLineBreak1"></div>
			<div id="ChartDataSelectorSeriesInColumnsSeriesInfoContainer"></div>
			<div data-seriestemplate="1" style="display:none;">
				<div class="wrDialogFormSideBySideDiv wrChartWizardSeriesItemsSideBySide">
					<wr:DataDropdownCtrl id="ChartDataSelectorSeriesInColumnsValuesDD" runat="server" CssClass="wrChartDataDropdownSelect" />
				</div>
				<div class="wrDialogFormSideBySideDiv wrChartWizardSeriesItemsSideBySide">
					<input id="ChartDataSelectorSeriesInColumnsSeriesNameInput" type="text" />
				</div>
			</div>
			<!--Template for CombinationCharts -->
			<div data-seriestemplatecombination="1" style="display:none;">
				<div class="wrDialogFormSideBySideDiv wrChartWizardSeriesItemsSideBySide">
					<wr:DataDropdownCtrl id="ChartDataSelectorSeriesInColumnsCombinationValuesDD" runat="server" CssClass="wrChartDataDropdownSelect" />
				</div>
				<div class="wrDialogFormSideBySideDiv wrChartWizardSeriesItemsSideBySide">
					<select id="ChartDataSelectorCombinationRenderTypeDD" runat="server" class="wrChartDataDropdownSelectHalfWidth">
						<option value="-1" class="wrChartDataDropdownSelectOption">Select a Chart Type</option>
						<option value="1" class="wrChartDataDropdownSelectOption">Column</option>
						<option value="2" class="wrChartDataDropdownSelectOption">Stacked Column</option>
						<option value="3" class="wrChartDataDropdownSelectOption">Line</option>
						<option value="4" class="wrChartDataDropdownSelectOption">Area</option>
					</select>
				</div>
				<div class="wrDialogFormSideBySideDiv wrChartWizardSeriesItemsSideBySide">
					<input id="ChartDataSelectorSeriesInColumnsSeriesNameCombinationInput" type="text" />
				</div>
			</div>
			<div class="wrLineBreak1"></div>
		</div>
		<div id="ChartDataSelectorPointsInCellsContainer" style="display:none;">
			<div id="ChartDataSelectorPointsInCellsPointsInfoContainer"></div>
			<div data-pointtemplate="1" style="display:none;">
				<div class="wrDialogFormSideBySideDiv wrChartWizardSeriesItemsSideBySide">
					<wr:DataDropdownCtrl id="ChartDataSelectorPointsInCellsValueDD" runat="server" CssClass="wrChartDataDropdownSelect" />
				</div>
				<div class="wrDialogFormSideBySideDiv wrChartWizardSeriesItemsSideBySide">
					<wr:DataDropdownCtrl id="ChartDataSelectorPointsInCellsLabelDD" runat="server" CssClass="wrChartDataDropdownSelect" />
				</div>
			</div>
			<div class="wrLineBreak1"></div>
		</div>
		<div id="ChartDataSelectorLegacyContainer" style="display:none;">
			<div class="wrDialogFormSideBySideDiv">
				<label id="ChartDataSelectorLegacyDataValuesLabel" data-languageid="ChartWizardDataValuesLbl" runat="server">Data Values</label>
				<wr:DataDropdownCtrl id="ChartDataSelectorLegacyDataValuesDD" runat="server" CssClass="wrChartDataDropdownSelect" />
			</div>
			<div class="wrLineBreak1"></div>
			<div class="wrDialogFormSideBySideDiv">
				<label id="ChartDataSelectorLegacyDataLabelsLabel" data-languageid="ChartWizardDataLabelsLbl" runat="server">Data Labels</label>
				<wr:DataDropdownCtrl id="ChartDataSelectorLegacyDataLabelsDD" runat="server" CssClass="wrChartDataDropdownSelect" />
			</div>
			<div class="wrLineBreak1"></div>
			<div id="ChartDataSelectorLegacySeriesLabelsContainer" class="wrDialogFormSideBySideDiv">
				<label data-languageid="ChartWizardSeriesLabelsLbl" runat="server">Series Labels</label>
				<wr:DataDropdownCtrl id="ChartDataSelectorLegacySeriesLabelsDD" runat="server" CssClass="wrChartDataDropdownSelect" />
			</div>
			<div class="wrLineBreak1"></div>
			<div id="ChartDataSelectorLegacyBubbleSizesContainer" class="wrDialogFormSideBySideDiv">
				<label data-languageid="ChartWizardBubbleSizesLbl" runat="server">Bubble Sizes</label>
				<wr:DataDropdownCtrl id="ChartDataSelectorLegacyBubbleSizesDD" runat="server" CssClass="wrChartDataDropdownSelect" />
			</div>
			<div class="wrLineBreak1"></div>
			<div id="ChartDataSelectorLegacyBubbleLabelsContainer" class="wrDialogFormSideBySideDiv">
				<label data-languageid="ChartWizardBubbleLabelsLbl" runat="server">Bubble Labels</label>
				<wr:DataDropdownCtrl id="ChartDataSelectorLegacyBubbleLabelsDD" runat="server" CssClass="wrChartDataDropdownSelect" />
			</div>
		</div>
		<div id="ChartDataSelectorScatterMultiSeriesContainer" style="display:none;">
			<div id="ChartDataSelectorScatterMultiSeriesSeriesInfoContainer"></div>
			<div data-seriestemplate="1" style="display:none;">
				<div class="wrDialogFormSideBySideDiv wrChartWizardSeriesItemsSideBySide">
					<wr:DataDropdownCtrl id="ChartDataSelectorScatterMultiSeriesXValuesDD" runat="server" CssClass="wrChartDataDropdownSelect" />
				</div>
				<div class="wrDialogFormSideBySideDiv wrChartWizardSeriesItemsSideBySide">
					<wr:DataDropdownCtrl id="ChartDataSelectorScatterMultiSeriesYValuesDD" runat="server" CssClass="wrChartDataDropdownSelect" />
				</div>
				<div class="wrDialogFormSideBySideDiv wrChartWizardSeriesItemsSideBySide">
					<wr:DataDropdownCtrl id="ChartDataSelectorScatterMultiSeriesBubbleSizesDD" runat="server" CssClass="wrChartDataDropdownSelect" />
				</div>
				<div class="wrDialogFormSideBySideDiv wrChartWizardSeriesItemsSideBySide">
					<wr:DataDropdownCtrl id="ChartDataSelectorScatterMultiSeriesBubbleLabelsDD" runat="server" CssClass="wrChartDataDropdownSelect" />
				</div>
				<div class="wrDialogFormSideBySideDiv wrChartWizardSeriesItemsSideBySide">
					<input id="ChartDataSelectorScatterMultiSeriesSeriesNameInput" type="text" />
				</div>
			</div>
			<div class="wrLineBreak1"></div>
		</div>
		<div class="wrLineBreak1"></div>
		<div class="wrChartWizardDataLayoutButtonContainer">
			<wr:ImageBtn id="ChartDataLayoutButton" runat="server" CssClass="wrImageButton" ImageName="ApplyBtn.png" />
		</div>
	</fieldset>
	<fieldset class="wrDialogFormFieldSet wrDialogFormInlineFieldset">
		<legend id="ChartWizardOtherOptionsLbl" runat="server" class="wrLegend2">Other Options</legend>

		<div id="ChartWizardSortOptionsContainer">
			<div class="wrDialogFormSideBySideDiv">
				<label id="ChartWizardSortByLbl" runat="server" for="ChartWizardSortBySelect">Sort Data by</label>
				<select id="ChartWizardSortBySelect" runat="server">
					<option id="ChartWizardSortByOptionNone" value="None">Report Order</option>
					<option id="ChartWizardSortByOptionDataLabels" value="SortByDataLabels">Data Labels</option>
					<option id="ChartWizardSortByOptionDataValues" value="SortByDataValues">Data Values</option>
				</select>

				<select id="ChartWizardSortDirectionSelect" runat="server">
					<option id="ChartWizardSortDirectionOptionAscending" value="Ascending">Ascending</option>
					<option id="ChartWizardSortDirectionOptionDescending" value="Descending">Descending</option>
				</select>
			</div>

			<div class="wrLineBreak1"></div>
		</div>
		<div class="wrDialogFormSideBySideDiv">
			<label id="ChartWizardMinPlotDataValueLbl" runat="server">Exclude values less than</label>
			<wr:NumericEditCtrl id="ChartWizardMinPlotDataValue" runat="server" Width="50px" AllowBlank="true" />
		</div>

		<div class="wrDialogFormSideBySideDiv">
			<label id="ChartWizardMaxPlotDataValueLbl" runat="server">Exclude values greater than</label>
			<wr:NumericEditCtrl id="ChartWizardMaxPlotDataValue" runat="server" Width="50px" AllowBlank="true" />
		</div>

		<div id="ChartWizardOtherCategoryPcntContainer" class="wrDialogFormSideBySideDiv">
			<label id="ChartWizardOtherCategoryPcntLbl" runat="server">Other Category Percent</label>
			<wr:NumericEditCtrl id="ChartWizardOtherCategoryPcnt" runat="server" Width="50px" BlankWhenZero="false" MinValue="0" MaxValue="100" />
		</div>

		<div class="wrLineBreak1"></div>

		<div id="ChartWizardAxisBoundsContainer">
			<div class="wrDialogFormSideBySideDiv">
				<label id="ChartWizardAxisLowerBoundLbl" runat="server">Data Axis Minimum Value</label>
				<wr:NumericEditCtrl id="ChartWizardAxisLowerBound" runat="server" Width="50px" AllowBlank="true" />
			</div>
			<div class="wrDialogFormSideBySideDiv">
				<label id="ChartWizardAxisUpperBoundLbl" runat="server">Maximum Value</label>
				<wr:NumericEditCtrl id="ChartWizardAxisUpperBound" runat="server" Width="50px" AllowBlank="true" />
			</div>
		</div>

		<div class="wrLineBreak1"></div>

		<div id="ChartWizardAlignDataLabelsContainer" runat="server" class="wrChartWizardAlignDataLabelsContainer">
			<input id="ChartWizardAlignDataLabelsCB" runat="server" type="checkbox" class="wrCheckbox" />
			<label id="ChartWizardAlignDataLabelsLbl" runat="server" for="ChartWizardAlignDataLabelsCB">Align Data Labels Across Series</label>
		</div>
	</fieldset>
</div>
