<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="ExpressViewVizMenuCtrl.ascx.cs" Inherits="WebReports.UI.Controls.ExpressViewVizMenuCtrl" %>
<%@ Register TagPrefix="wr" TagName="PopupMenuCtrl" Src="~/PopupMenuCtrl.ascx" %>
<%@ Register TagPrefix="wr" TagName="SearchableDropDownCtrl" Src="~/SearchableDropDownCtrl.ascx" %>
<%@ Register TagPrefix="wr" TagName="ImageBtn" Src="~/ImageBtn.ascx" %>
<%@ Register TagPrefix="wr" TagName="FontDropDownCtrl" Src="~/FontDropDownCtrl.ascx" %>
<%@ Register TagPrefix="wr" TagName="ModernColorChooser" Src="~/ModernColorChooser.ascx" %>
<%@ Register TagPrefix="wr" TagName="NumericEditCtrl" Src="~/NumericEditCtrl.ascx" %>
<%@ Register TagPrefix="wr" TagName="CustomCheckboxCtrl" Src="~/CustomCheckboxCtrl.ascx" %>
<wr:PopupMenuCtrl ID="EVChartEditPopupMenu" runat="server" MenuType="Default" KeepOpen="true" />
<wr:PopupMenuCtrl ID="EVTabularStructureEditPopupMenu" runat="server" MenuType="Default" KeepOpen="true" />

<div class="wrExpressViewChartMenu" style="display:none;">
	<!--<h1 class="wrExpressViewToolbarMenuTitle" data-languageid="ExpressViewChartMenuTitle" runat="server">Visualizations</h1> -->
	<div id="ExpressViewChartTypeTabContentContainer" class="wrExpressViewContentContainer">
		<div id="ChartTypeColumnandBarDescription" runat="server" class="wrChartTypeDescription wrChartTypeTopDescription">Bar and Column</div>
		<div class="wrExpressViewVizTypeButtonRow">
			<button id="Bar" class="wrImageOnlyButton wrExpressViewChartTypeButton wrExpressViewChartTypeBar" type="button"></button>
			<button id="StackBar" class="wrImageOnlyButton wrExpressViewChartTypeButton wrExpressViewChartTypeStackBar" type="button"></button>
			<button id="StackBar100" class="wrImageOnlyButton wrExpressViewChartTypeButton wrExpressViewChartTypeStackBar100" type="button"></button>
			<button id="Pareto" class="wrImageOnlyButton wrExpressViewChartTypeButton wrExpressViewChartTypePareto" type="button"></button>					
		</div>
		<div class="wrExpressViewVizTypeButtonRow">
			<button id="Column" class="wrImageOnlyButton wrExpressViewChartTypeButton wrExpressViewChartTypeColumn" type="button"></button>
			<button id="StackColumn" class="wrImageOnlyButton wrExpressViewChartTypeButton wrExpressViewChartTypeStackColumn" type="button"></button>
			<button id="StackColumn100" class="wrImageOnlyButton wrExpressViewChartTypeButton wrExpressViewChartTypeStackColumn100" type="button"></button>
			<div class="wrExpressViewChartTypeEmpty"></div>			
		</div>
		<div id="ChartTypePieandSingleSeriesDescription" runat="server" class="wrChartTypeDescription">Pie and Other Single-Series</div>
		<div class="wrExpressViewVizTypeButtonRow">
			<button id="Pie" class="wrImageOnlyButton wrExpressViewChartTypeButton wrExpressViewChartTypePie" type="button"></button>
			<button id="Donut" class="wrImageOnlyButton wrExpressViewChartTypeButton wrExpressViewChartTypeDonut" type="button"></button>
			<button id="Pyramid" class="wrImageOnlyButton wrExpressViewChartTypeButton wrExpressViewChartTypePyramid" type="button"></button>
			<button id="Funnel" class="wrImageOnlyButton wrExpressViewChartTypeButton wrExpressViewChartTypeFunnel" type="button"></button>					
		</div>
		<div id="ChartTypeLineAreaDescription" runat="server" class="wrChartTypeDescription">Line, Area and Scatter</div>
		<div class="wrExpressViewVizTypeButtonRow">
			<button id="Line" class="wrImageOnlyButton wrExpressViewChartTypeButton wrExpressViewChartTypeLine" type="button"></button>
			<button id="Spline" class="wrImageOnlyButton wrExpressViewChartTypeButton wrExpressViewChartTypeSpline" type="button"></button>
			<button id="Area" class="wrImageOnlyButton wrExpressViewChartTypeButton wrExpressViewChartTypeArea" type="button"></button>
			<button id="SplineArea" class="wrImageOnlyButton wrExpressViewChartTypeButton wrExpressViewChartTypeSplineArea" type="button"></button>					
		</div>
		<div class="wrExpressViewVizTypeButtonRow">
			<button id="ZoomLine" class="wrImageOnlyButton wrExpressViewChartTypeButton wrExpressViewChartTypeZoomLine" type="button"></button>
			<div class="wrExpressViewChartTypeEmpty"></div>			
			<div class="wrExpressViewChartTypeEmpty"></div>			
			<div class="wrExpressViewChartTypeEmpty"></div>			
		</div>
		<div id="ChartTypeMiscDescription" runat="server" class="wrChartTypeDescription">Miscellaneous</div>
		<div class="wrExpressViewVizTypeButtonRow">
			<button id="Scatter" class="wrImageOnlyButton wrExpressViewChartTypeButton wrExpressViewChartTypeScatter" type="button"></button>
			<button id="ZoomScatter" class="wrImageOnlyButton wrExpressViewChartTypeButton wrExpressViewChartTypeZoomScatter" type="button"></button>
			<button id="KPI" class="wrImageOnlyButton wrExpressViewChartTypeButton wrExpressViewChartTypeKPI" type="button"></button>
			<div class="wrExpressViewChartTypeEmpty"></div>						
		</div>
	</div>
	<div id="ExpressViewVizDataTab">
		<div id="ExpressViewChartDataTabContentContainer" class="wrExpressViewContentContainer">
			<div id="ExpressViewChartDataTabInstructions" runat="server" class="wrExpressViewChartDataTabInstructions" data-languageid="ExpressViewChartDataTabInstructions">
				Drag items from your report into the ‘Labels’ and ‘Values’ fields below
			</div>
			<div id="ExpressViewChartDataLabelsContainer" class="wrExpressViewChartDataLabelsContainer">
				<div data-languageid="ExpressViewChartDataLabelsLbl" class="wrExpressViewChartDataLbl" runat="server">Labels</div>
				<div id="ExpressViewChartLabelsDropDownDropDownContainer"></div>
				<div id="ExpressViewChartDataLabelsSearchDDContainer" class="wrExpressViewChartDataLabelsSearchDDContainer">
					<wr:SearchableDropDownCtrl Removeable="true" ID="ExpressViewChartDataLabelsSearchDD" runat="server" CssClass="wrExpressViewChartLabelsSearchDD" />
				</div>
				<div id="ExpressViewChartSeriesLabelsSearchDDContainer" class="wrExpressViewChartSeriesLabelsSearchDDContainer" style="display:none">
					<wr:SearchableDropDownCtrl Removeable="true" ID="ExpressViewChartSeriesLabelsSearchDD" runat="server" CssClass="wrExpressViewChartLabelsSearchDD" />
				</div>
				<div id="ExpressViewChartLabelsSearchDDAddBtnContainer" class ="wrExpressViewChartSearchDDAddBtnContainer">
					<wr:ImageBtn ID="ExpressViewChartLabelsSearchDDAddBtn" runat="server" data-languageid="ExpressViewChartLabelsDropZoneText" CssClass="wrImageButton wrRippleButton wrExpressViewVizAddBtn" ImageName="DesignerAddHover.png" />
					<div id="ExpressViewLabelDropZoneError" runat="server" class="wrExpressViewChartMsg" style="display:none"></div>
					<div id="ExpressViewChartLabelsDropZone" runat="server" class="wrExpressViewChartDropZone" style="display:none" data-languageid="ExpressViewChartDropZoneText">Drag field here…</div>
				</div>
			</div>
			<div id="ExpressViewChartDataValuesContainer" class="wrExpressViewChartDataValuesContainer">
				<div id="ExpressViewChartDataValuesLbl" runat="server" class="wrExpressViewChartDataLbl">Values</div>	
				<div id="ExpressViewChartValuesDropDownDropDownContainer"></div>				
				<div id="ExpressViewChartValuesListContainer" class="wrExpressViewChartValuesListContainer"></div>
				<div data-seriestemplate="1" style="display:none" id="ExpressViewChartDataValuesTemplate">
					<wr:SearchableDropDownCtrl Removeable="true" ID="ExpressViewChartDataValuesSearchDD" runat="server" ShowUpperInput="true" CssClass="wrExpressViewChartValuesSearchDD" />
				</div>
				<div id="ExpressViewChartValuesSearchDDAddBtnContainer" class ="wrExpressViewChartSearchDDAddBtnContainer">
					<wr:ImageBtn ID="ExpressViewChartValuesSearchDDAddBtn" runat="server" data-languageid="ExpressViewChartValuesDropZoneText" CssClass="wrImageButton wrRippleButton wrExpressViewVizAddBtn" ImageName="DesignerAddHover.png" />

					<div id="ExpressViewValueDropZoneError" runat="server" class="wrExpressViewChartMsg" style="display:none"></div>
					<div id="ExpressViewChartValuesDropZone" runat="server" class="wrExpressViewChartDropZone" style="display:none" data-languageid="ExpressViewChartDropZoneText">Drag field here…</div>
				</div>
			</div>
		</div>
		<div id="ExpressViewChartDataTabScatterContentContainer" class="wrExpressViewContentContainer" style="display:none">
			<div id="ExpressViewChartDataTabScatterInstructions" runat="server" class="wrExpressViewChartDataTabInstructions" data-languageid="ExpressViewChartDataTabScatterInstructions">
				Drag items from your report into the ‘X’, 'Y', and ‘Series’ fields below
			</div>
			<div id="ExpressViewChartScatterValuesDropDownDropDownContainer" style="top: 40px; position: absolute"></div>				
			<div id="ExpressViewChartScatterSeriesListContainer" class="wrExpressViewChartScatterSeriesListContainer"></div>
			<div data-seriestemplate="1" style="display:none" id="ExpressViewChartDataScatterSeriesTemplate">
				<div id="ExpressViewChartDataScatterSeriesSeriesSearchDDContainer" class="wrExpressViewChartDataScatterSeriesSeriesSearchDDContainer">
					<label id="ExpressViewChartDataScatterSeriesSeriesLbl" runat="server" class="wrExpressViewChartDataScatterSeriesLbl">Series</label>
					<wr:SearchableDropDownCtrl ID="ExpressViewChartDataScatterSeriesSeriesSearchDD" runat="server" CssClass="wrExpressViewChartScatterSeriesSearchDD" />
					<input id="ExpressViewChartDataScatterSeriesSeriesInput" class="wrExpressViewChartDataScatterSeriesSeriesInput" type="text" style="display:none"/>
					<input type="text" class="wrExpressViewScatterDropZone" style="display:none"/>
				</div>
				<div id="ExpressViewChartDataScatterSeriesXSearchDDContainer" class="wrExpressViewChartDataScatterSeriesXSearchDDContainer">
					<label id="ExpressViewChartDataScatterSeriesXLbl" runat="server" class="wrExpressViewChartDataScatterSeriesLbl">X</label>
					<wr:SearchableDropDownCtrl ID="ExpressViewChartDataScatterSeriesXSearchDD" runat="server" CssClass="wrExpressViewChartScatterSeriesSearchDD" />
					<input type="text" class="wrExpressViewScatterDropZone" style="display:none"/>
				</div>
				<div id="ExpressViewChartDataScatterSeriesYSearchDDContainer" class="wrExpressViewChartDataScatterSeriesYSearchDDContainer">
					<label id="ExpressViewChartDataScatterSeriesYLbl" runat="server" class="wrExpressViewChartDataScatterSeriesLbl">Y</label>
					<wr:SearchableDropDownCtrl ID="ExpressViewChartDataScatterSeriesYSearchDD" runat="server" CssClass="wrExpressViewChartScatterSeriesSearchDD" />
					<input type="text" class="wrExpressViewScatterDropZone" style="display:none"/>
				</div>
				<div id="ExpressViewChartScatterSeriesRemoveBtnContainer" class ="wrExpressViewChartScatterSeriesRemoveBtnContainer">
					<wr:ImageBtn ID="AddSeriesBtn" runat="server" data-languageid="AddSeriesBtn" CssClass="wrImageButton wrRippleButton wrExpressViewVizAddBtn" ImageName="AddBtn.png" />	
					<div id="BtnDivider" class="wrExpressViewScatterSeriesBtnDivider"></div>
					<wr:ImageBtn ID="RemoveSeriesBtn" runat="server" data-languageid="RemoveSeriesBtn" CssClass="wrImageButton wrRippleButton wrExpressViewVizAddBtn" ImageName="Delete.png" />

					<div id="ExpressViewScatterAutoInputMsg" class="wrExpressViewScatterAutoInputMsg">Input Y has been filled automatically</div>
					<div class="wrExpressViewScatterDropZoneMsg" style="display:none"></div>
				</div>
			</div>
		</div>
	</div>
	<div id="ExpressViewVizAppearanceTab">
		<div id="ExpressViewChartAppearanceTabContentContainer" class="wrExpressViewContentContainer"></div>
		<div class="wrExpressViewVizAppearanceAccordionContainer"></div>
		<div class="wrExpressViewRightPaneAccordianItemContainer wrExpressViewVizAppearanceTitlesContainer" style="display:none">
			<div class="wrExpressViewVizAppearanceHideIfKPI">
				<div data-languageid="ExpressViewVizAppearanceChartTitleLbl" class="wrExpressViewChartDataLbl" runat="server">Main Chart Title</div>
				<div class="wrInputWithAdjacentLabelContainer">
					<div data-languageid="ExpressViewAppearanceStylingTitleLbl" class="wrAdjacentLabelContainer" runat="server">Title</div>
					<input type="text" id="ChartTitleInput" class="wrInputWithAdjacentLabel" />
				</div>
				<div class="wrInputWithAdjacentLabelContainer">
					<div data-languageid="ExpressViewAppearancePositionLbl" class="wrAdjacentLabelContainer" runat="server">Position</div>
					<select id="ExpressViewVizTitlePosition" class="wrExpressViewVizTitlePositionSelect wrInputWithAdjacentLabel">
						<option value="0" data-languageid="ExpressViewVizTitlePositionTopCenter" runat="server">Top Center</option>
						<option value="1" data-languageid="ExpressViewVizTitlePositionTopLeft" runat="server">Top Left</option>
						<option value="2" data-languageid="ExpressViewVizTitlePositionTopRight" runat="server">Top Right</option>
						<option value="3" data-languageid="ExpressViewVizTitlePositionBottomCenter" runat="server">Bottom Center</option>
						<option value="4" data-languageid="ExpressViewVizTitlePositionBottomLeft" runat="server">Bottom Left</option>
						<option value="5" data-languageid="ExpressViewVizTitlePositionBottomRight" runat="server">Bottom Right</option>
					</select>
				</div>
				<div class="wrExpressViewTextFontColorSizeContainer">
					<wr:FontDropDownCtrl runat="server" Id="ExpressViewVizTitleFontFamily" CssClass="wrExpressViewVizFontDD wrExpressViewVizTitleFontFamily" DropDownWidth="280px" DropDownHeight="300px" Format="Small" DropDownFontSize="10pt" />
					<wr:ModernColorChooser ID="ExpressViewVizTitleFontColor" runat="server" IsTextColorPicker="true" />
					<wr:NumericEditCtrl ID="ExpressViewVizTitleFontSize" runat="server" CssClass="wrSelect1" BlankWhenZero="false" MinValue="0" />	
				</div>
				<wr:ImageBtn ID="ExpressViewVizAppearanceAddSubtitleBtn" runat="server" data-languageid="ExpressViewVizAppearanceAddSubtitleBtnLbl" CssClass="wrImageButton wrRippleButton wrExpressViewVizAddBtn" ImageName="DesignerAddHover.png" />
				<div class="wrExpressViewVizAppearanceSubtitleContainer" style="display:none">
					<div data-languageid="ExpressViewVizAppearanceSubtitleLbl" class="wrExpressViewChartDataLbl" runat="server">Chart Subtitle</div>
					<div class="wrInputWithAdjacentLabelContainer">
						<div data-languageid="ExpressViewAppearanceStylingSubTitleLbl" class="wrAdjacentLabelContainer" runat="server">Subtitle</div>
						<input type="text" id="SubtitleInput" class="wrInputWithAdjacentLabel" />
					</div>
					<div class="wrExpressViewTextFontColorSizeContainer">
						<wr:FontDropDownCtrl runat="server" Id="ExpressViewVizSubtitleFontFamily" CssClass="wrExpressViewVizFontDD wrExpressViewVizSubtitleFontFamily" DropDownWidth="280px" DropDownHeight="300px" Format="Small" DropDownFontSize="10pt" />
						<wr:ModernColorChooser ID="ExpressViewVizSubtitleFontColor" runat="server" IsTextColorPicker="true" />
						<wr:NumericEditCtrl ID="ExpressViewVizSubtitleFontSize" runat="server" CssClass="wrSelect1" BlankWhenZero="false" MinValue="0" />	
					</div>
				</div>
			</div>
			<div class="wrExpressViewVizAppearanceAxisLabelsContainer">
				<div data-languageid="ExpressViewVizAppearanceAxisLabelsLbl" class="wrExpressViewChartDataLbl" runat="server">Labels</div>
				<div class="wrInputWithAdjacentLabelContainer wrExpressViewVizAppearanceHideIfKPI">
					<div data-languageid="ExpressViewVizAppearanceXAxisTitleLbl" class="wrAdjacentLabelContainer wrExpressViewChartXAxisTitleLabel" runat="server">X-Axis Title</div>
					<input type="text" id="XAxisTitleInput" class="wrInputWithAdjacentLabel" />
				</div>
				<div class="wrInputWithAdjacentLabelContainer wrExpressViewVizAppearanceHideIfKPI">
					<div data-languageid="ExpressViewVizAppearanceYAxisTitleLbl" class="wrAdjacentLabelContainer wrExpressViewChartYAxisTitleLabel" runat="server">Y-Axis Title</div>
					<input type="text" id="YAxisTitleInput" class="wrInputWithAdjacentLabel" />
				</div>
				<div class="wrExpressViewTextFontColorSizeContainer">
					<wr:FontDropDownCtrl runat="server" Id="ExpressViewVizLabelsFontFamily" CssClass="wrExpressViewVizFontDD wrExpressViewVizLabelsFontFamily" DropDownWidth="280px" DropDownHeight="300px" Format="Small" DropDownFontSize="10pt" />
					<wr:ModernColorChooser ID="ExpressViewVizLabelsFontColor" runat="server" IsTextColorPicker="true" />
					<wr:NumericEditCtrl ID="ExpressViewVizLabelsFontSize" runat="server" CssClass="wrSelect1 wrExpressViewVizAppearanceHideIfKPI" BlankWhenZero="false" MinValue="0" />	
				</div>
			</div>
		</div>
		<div class="wrExpressViewRightPaneAccordianItemContainer wrExpressViewVizAppearanceDataContainer" style="display:none">
			<div id="ValueAxisLimitsContainer">
				<div data-languageid="ExpressViewAppearanceValueAxisLimitsLbl" class="wrExpressViewChartDataLbl" runat="server">Data Axis</div>
				<div class="wrContainerSpaceBetween2Elements">
					<div class="wrInputWithAdjacentLabelContainer">
						<div data-languageid="ExpressViewAppearanceAxisMinLbl" class="wrAdjacentLabelContainer" runat="server">Min Value</div>
						<wr:NumericEditCtrl ID="ExpressViewVizValueAxisMin" runat="server" CssClass="wrSelect1 wrInputWithAdjacentLabel" BlankWhenZero="true" AllowBlank="true" AllowDecimals="true" />
					</div>
					<div class="wrInputWithAdjacentLabelContainer">
						<div data-languageid="ExpressViewAppearanceAxisMaxLbl" class="wrAdjacentLabelContainer" runat="server">Max Value</div>
						<wr:NumericEditCtrl ID="ExpressViewVizValueAxisMax" runat="server" CssClass="wrSelect1 wrInputWithAdjacentLabel" BlankWhenZero="true" AllowBlank="true" AllowDecimals="true" />
					</div>
				</div>
			</div>
			<div id="ExcludeValuesContainer" class="wrExpressViewVizAppearanceSpaceAboveContainer">
				<div data-languageid="ExpressViewAppearanceExcludeValuesLbl" class="wrExpressViewChartDataLbl" runat="server">Exclude Values</div>
				<div class="wrContainerSpaceBetween2Elements">
					<div class="wrInputWithAdjacentLabelContainer">
						<div data-languageid="ExpressViewAppearanceLessThanLbl" class="wrAdjacentLabelContainer" runat="server">Less Than</div>
						<wr:NumericEditCtrl ID="ExpressViewVizExcludeLessThan" runat="server" CssClass="wrSelect1 wrInputWithAdjacentLabel" BlankWhenZero="true" AllowBlank="true" AllowDecimals="true" />
					</div>
					<div class="wrInputWithAdjacentLabelContainer">
						<div data-languageid="ExpressViewAppearanceGreaterThanLbl" class="wrAdjacentLabelContainer" runat="server">Greater Than</div>
						<wr:NumericEditCtrl ID="ExpressViewVizExcludeGreaterThan" runat="server" CssClass="wrSelect1 wrInputWithAdjacentLabel" BlankWhenZero="true" AllowBlank="true" AllowDecimals="true" />
					</div>
				</div>
			</div>
			<div id="SortDataByContainer" class="wrExpressViewVizAppearanceSpaceAboveContainer">
				<div data-languageid="ExpressViewAppearanceSortDataByLbl" class="wrExpressViewChartDataLbl" runat="server">Sort Data By&hellip;</div>
				<div class="wrContainerSpaceBetween2Elements">
					<select id="SortDataBySelect" runat="server"></select>
					<select id="SortDataByDirectionSelect" runat="server"></select>
				</div>
			</div>
			<div id="PointLabelsContentContainer" class="wrExpressViewVizAppearanceSpaceAboveContainer">
				<div data-languageid="ExpressViewPointLabelsContentLbl" class="wrExpressViewChartDataLbl" runat="server">Point Labels</div>
				<select id="PointLabelsContent">
					<option value="None" data-languageid="ChartWizardPointLabelsNone">None</option>
					<option value="DataValues" data-languageid="ChartWizardPointLabelsDataValues">Data Values</option>
					<option value="Percent" data-languageid="ChartWizardPointLabelsPercent">Percent of Data Values</option>
					<option value="DataLabels" data-languageid="ChartWizardPointLabelsDataLabels">Data Labels</option>
					<option value="DataLabelsAndDataValues" data-languageid="ChartWizardPointLabelsDataLabelsAndValues">Data Labels and Data Values</option>
				</select>
			</div>
			<div id="LegendDisplayContainer" class="wrExpressViewVizAppearanceSpaceAboveContainer">
				<div data-languageid="ExpressViewLegendDisplayLbl" class="wrExpressViewChartDataLbl" runat="server">Legend Position</div>
				<div class="wrExpressViewCheckboxContainer">
					<wr:CustomCheckboxCtrl ID="LegendDisplayNone" runat="server" LabelLanguageId="ExpressViewLegendPositionNone" />
					<wr:CustomCheckboxCtrl ID="LegendDisplayRight" runat="server" LabelLanguageId="ExpressViewLegendPositionRight" />
					<wr:CustomCheckboxCtrl ID="LegendDisplayBottom" runat="server" LabelLanguageId="ExpressViewLegendPositionBottom" />
				</div>
			</div>
			<div id="LabelDisplayContainer" class="wrExpressViewVizAppearanceSpaceAboveContainer">
				<div data-languageid="ExpressViewLabelDisplayLbl" class="wrExpressViewChartDataLbl" runat="server">Label Display</div>
				<select id="LabelDisplay">
					<option value="auto" data-languageid="ChartAttributeLabelDisplayAuto" runat="server"></option>
					<option value="slant" data-languageid="ChartAttributeLabelDisplaySlant" runat="server"></option>
					<option value="wrap" data-languageid="ChartAttributeLabelDisplayWrap" runat="server"></option>
					<option value="stagger" data-languageid="ChartAttributeLabelDisplayStagger" runat="server"></option>
					<option value="rotate" data-languageid="ChartAttributeLabelDisplayRotate" runat="server"></option>
					<option value="none" data-languageid="ChartAttributeLabelDisplayNone" runat="server"></option>
				</select>
			</div>
			<div id="KPIValueDisplayContainer" class="wrKPIValueDisplayContainer wrExpressViewVizAppearanceSpaceAboveContainer">
				<div id="ExpressViewKPIFormatLbl" runat="server" class="wrExpressViewChartDataLbl">KPI Value Formatting</div>
				<select id="KPIValueDisplay">
					<option value="shortScale" data-languageid="ExpressViewKPIValueFormattingShortScale" runat="server"></option>
					<option value="scientificNot" data-languageid="ExpressViewKPIValueFormattingScientific" runat="server"></option>
					<option value="expanded" data-languageid="ExpressViewKPIValueFormattingExpanded" runat="server"></option>
				</select>
			</div>
			<div class="wrExpressViewVizAppearanceSpaceAboveContainer wrExpressViewNumberFormatContainer">
				<div data-languageid="ExpressViewNumberFormatLbl" class="wrExpressViewChartDataLbl" runat="server">Number Format</div>
				<div class="wrExpressViewRightPanelNumberFormatLeft">
					<div class="wrInputWithAdjacentLabelContainer">
						<div data-languageid="ExpressViewDecPlacesLbl" class="wrAdjacentLabelContainer" runat="server">Decimal Places</div>
						<wr:NumericEditCtrl ID="ExpressViewVizDecimalPlaces" runat="server" CssClass="wrSelect1 wrInputWithAdjacentLabel" BlankWhenZero="false" AllowBlank="true" MinValue="0" />
					</div>
					<div class="wrExpressViewNumberFormatColumnItem wrExpressViewVizUseThousandsSepLabelContainer">
						<wr:CustomCheckboxCtrl ID="ExpressViewVizUseThousandsSeparator" runat="server" LabelLanguageId="DataFormatSeparatorLbl" />
					</div>
					<div class="wrExpressViewNumberFormatColumnItem wrExpressViewVizUseCurrencySymbolContainer">
						<wr:CustomCheckboxCtrl ID="ExpressViewVizUseCurrencySymbol" runat="server" LabelLanguageId="DataFormatCurrencySymbolLbl" />
					</div>
					<div class="wrExpressViewNumberFormatColumnItem">
						<wr:CustomCheckboxCtrl ID="ExpressViewVizUsePercentSign" runat="server" LabelLanguageId="DataFormatPercentLbl" />
					</div>
				</div>
				<div class="wrExpressViewRightPanelNumberFormatRight">
					<input type="text" class="wrExpressViewNumberFormatColumnItem wrExpressViewVizDecimalPlacesSymbol" id="ExpressViewVizDecimalPlacesSymbol"/>
					<input type="text" class="wrExpressViewNumberFormatColumnItem wrExpressViewVizThousandsSeparatorSymbol" id="ExpressViewVizThousandsSeparatorSymbol" />
					<input type="text" class="wrExpressViewNumberFormatColumnItem" id="ExpressViewVizPercentSignSymbol"/>
				</div>
			</div>
			<div id="ExpressViewVizScrollDisplayContainer" class="wrExpressViewVizAppearanceSpaceAboveContainer wrExpressViewVizScrollDisplayContainer">
				<div data-languageid="ExpressViewAppearanceScrollOptionsLbl" class="wrExpressViewChartDataLbl" runat="server">Scrollbar</div>
				<wr:CustomCheckboxCtrl ID="ExpressViewVizScrollCheckbox" runat="server" LabelLanguageId="ChartUseScroll" />
			</div>
		</div>
		<div class="wrExpressViewRightPaneAccordianItemContainer wrExpressViewVizAppearanceStylingContainer" style="display:none">
			<fieldset id="StylingDataColorsContainer" class="wrExpressViewRightPaneFieldSet">
				<div class="wrExpressViewCheckboxContainer">
					<wr:CustomCheckboxCtrl ID="ExpressViewChartAppearanceThemeCheckbox" runat="server" LabelLanguageId="ExpressViewChartAppearanceTheme" />
					<wr:CustomCheckboxCtrl ID="ExpressViewChartAppearanceLinearRangeCheckbox" runat="server" LabelLanguageId="ExpressViewChartAppearanceLinearRange" />
					<wr:CustomCheckboxCtrl ID="ExpressViewChartAppearanceCustomColorsCheckbox" runat="server" LabelLanguageId="ExpressViewChartAppearanceCustomColors" />
				</div>
				<div id="ThemeContainer">
					<select id="ColorThemeSelect" runat="server"></select>
					<div class="wrVizDataColorPalette"></div>
				</div>
				<div id="LinearRangeContainer" class="wrContainerSpaceBetween2Elements">
					<div>
						<label id="BeginColorLbl" runat="server" class="wrExpressViewRightPaneAccordianItemInputLabel">Begin</label>
						<wr:ModernColorChooser ID="BeginColorChooser" runat="server" CssClass="wrExpressViewLinearRangeBeginChooser" />
					</div>
					<div>
						<label id="EndColorLbl" runat="server" class="wrExpressViewRightPaneAccordianItemInputLabel">End</label>
						<wr:ModernColorChooser ID="EndColorChooser" runat="server" CssClass="wrExpressViewLinearRangeEndChooser" />
					</div>
				</div>
				<div id="CustomColorsContainer" class="wrExpressViewAppearanceCustomColorsContainer">
					<div id="CustomColorsList" class="wrExpressViewAppearanceCustomColorsList"></div>
				</div>
				<div class="wrExpressViewCheckboxContainer wrExpressView3DCheckboxContainer">
					<wr:CustomCheckboxCtrl ID="ExpressViewChartAppearance3DCheckbox" runat="server" LabelLanguageId="ChartWizardIs3DLbl" />
				</div>
			</fieldset>
		</div>
	</div>
</div>
