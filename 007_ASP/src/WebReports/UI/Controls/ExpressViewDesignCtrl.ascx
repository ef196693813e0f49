<%@ Control Language="C#" AutoEventWireup="false" Inherits="WebReports.UI.Controls.ExpressViewDesignCtrl" %>
<%@ Register TagPrefix="expressview" Namespace="WebReports.UI.Controls" Assembly="WebReports" %>
<%@ Register TagPrefix="wr" TagName="NumericEditCtrl" Src="NumericEditCtrl.ascx" %>
<%@ Register TagPrefix="wr" TagName="CustomCheckBoxCtrl" Src="CustomCheckBoxCtrl.ascx" %>
<%@ Register TagPrefix="wr" TagName="DropDownCtrl" Src="DropDownCtrl.ascx" %>
<%@ Register TagPrefix="wr" TagName="ModernColorChooser" Src="ModernColorChooser.ascx" %>
<expressview:TabItem runat="server" ID="ExpressViewChartAppearanceTab" Key="expressViewChartAppearance" Name="ChartAppearance" data-tabtitle="ExpressViewChartAppearanceTab" ContentCssClass="wrExpressViewVizAppearanceTabContent">
				<div id="ExpressViewChartAppearanceTabContentContainer" class="wrExpressViewContentContainer"></div>
				<div class="wrExpressViewVizAppearanceAccordionContainer"></div>
				<div class="wrExpressViewRightPaneAccordianItemContainer wrExpressViewVizAppearanceTitlesContainer" style="display:none">
					<fieldset class="wrExpressViewRightPaneFieldSet">
						<span runat="server" id="ExpressViewVizAppearanceChartTitleLbl" data-languageid="ChartTitle" class="wrExpressViewRightPaneFieldSetLegend wrExpressViewRightPaneFieldSetLegendLoading"></span>
						<div class="wrExpressViewRightPaneFieldSetContent">
							<input type="text" id="ChartTitleInput" class="wrExpressViewRightPaneAccordianItemContainerBlockInput" />
						</div>
					</fieldset>
					<fieldset class="wrExpressViewRightPaneFieldSet">
						<span runat="server" data-languageid="Subtitle" class="wrExpressViewRightPaneFieldSetLegend wrExpressViewRightPaneFieldSetLegendLoading"></span>
						<div class="wrExpressViewRightPaneFieldSetContent">
							<input type="text" id="SubtitleInput" class="wrExpressViewRightPaneAccordianItemContainerBlockInput" />
						</div>
					</fieldset>
					<fieldset id="XAxisTitleContainer" class="wrExpressViewRightPaneFieldSet">
						<span runat="server" id="ExpressViewVizAppearanceXAxisTitleLbl" data-languageid="XAxisTitle" class="wrExpressViewRightPaneFieldSetLegend wrExpressViewRightPaneFieldSetLegendLoading"></span>
						<div class="wrExpressViewRightPaneFieldSetContent">
							<input type="text" id="XAxisTitleInput" class="wrExpressViewRightPaneAccordianItemContainerBlockInput" />
						</div>
					</fieldset>
					<fieldset id="YAxisTitleContainer" class="wrExpressViewRightPaneFieldSet">
						<span runat="server" id="ExpressViewVizAppearanceYAxisTitleLbl" data-languageid="YAxisTitle" class="wrExpressViewRightPaneFieldSetLegend wrExpressViewRightPaneFieldSetLegendLoading"></span>
						<div class="wrExpressViewRightPaneFieldSetContent">
							<input type="text" id="YAxisTitleInput" class="wrExpressViewRightPaneAccordianItemContainerBlockInput" />
						</div>
					</fieldset>
				</div>
				<div class="wrExpressViewRightPaneAccordianItemContainer wrExpressViewVizAppearanceDataContainer" style="display:none">
					<fieldset id="ValueAxisLimitsContainer" class="wrExpressViewRightPaneFieldSet">
						<span runat="server" id="ExpressViewAppearanceValueAxisLimitsLbl" data-languageid="ValueAxisLimits" class="wrExpressViewRightPaneFieldSetLegend wrExpressViewRightPaneFieldSetLegendLoading"></span>
						<div class="wrExpressViewRightPaneFieldSetContent wrExpressViewRightPanelHalfWidthParentContainer">
							<div class="wrExpressViewRightPanelFloatingInputGroup wrExpressViewRightPanelHalfWidthContainer">
								<span runat="server" id="ExpressViewAppearanceAxisMinLbl" data-languageid="Min" class="wrExpressViewRightPanelFloatingLbl"></span>
								<wr:NumericEditCtrl runat="server" id="ExpressViewVizValueAxisMin" title-languageid="Min" type="number" />
							</div>
							<div class="wrExpressViewRightPanelFloatingInputGroup wrExpressViewRightPanelHalfWidthContainer">
								<span runat="server" id="ExpressViewAppearanceAxisMaxLbl" data-languageid="Max" class="wrExpressViewRightPanelFloatingLbl"></span>
								<wr:NumericEditCtrl runat="server" id="ExpressViewVizValueAxisMax" title-languageid="Max" type="number" />
							</div>
						</div>
					</fieldset>
					<fieldset id="ExcludeValuesContainer" class="wrExpressViewRightPaneFieldSet">
						<span runat="server" id="ExpressViewAppearanceExcludeValuesLbl" data-languageid="ExcludeValues" class="wrExpressViewRightPaneFieldSetLegend wrExpressViewRightPaneFieldSetLegendLoading"></span>
						<div class="wrExpressViewRightPaneFieldSetContent wrExpressViewRightPanelHalfWidthParentContainer">
							<div class="wrExpressViewRightPanelFloatingInputGroup wrExpressViewRightPanelHalfWidthContainer">
								<span runat="server" id="ExpressViewAppearanceLessThanLbl" data-languageid="LessThan" class="wrExpressViewRightPanelFloatingLbl"></span><wr:NumericEditCtrl runat="server" id="ExpressViewVizExcludeLessThan" title-languageid="LessThan" type="number" />
							</div>
							<div class="wrExpressViewRightPanelFloatingInputGroup wrExpressViewRightPanelHalfWidthContainer">
								<span runat="server" id="ExpressViewAppearanceGreaterThanLbl" data-languageid="GreaterThan" class="wrExpressViewRightPanelFloatingLbl"></span><wr:NumericEditCtrl runat="server" id="ExpressViewVizExcludeGreaterThan" title-languageid="GreaterThan" type="number" />
							</div>
						</div>
					</fieldset>
					<fieldset id="SortDataByContainer" class="wrExpressViewRightPaneFieldSet">
						<span runat="server" id="ExpressViewAppearanceSortDataByLbl" data-languageid="SortDataBy" class="wrExpressViewRightPaneFieldSetLegend wrExpressViewRightPaneFieldSetLegendLoading"></span>
						<div class="wrExpressViewRightPaneFieldSetContent wrExpressViewRightPanelHalfWidthParentContainer">
							<div class="wrExpressViewRightPanelFloatingInputGroup wrExpressViewRightPanelHalfWidthContainer">
								<select runat="server" id="SortDataBySelect">
									<option value="none" data-languageid="None">None</option>
									<option value="value" data-languageid="Value">Value</option>
									<option value="description" data-languageid="Description">Description</option>
								</select>
							</div>
							<div class="wrExpressViewRightPanelFloatingInputGroup wrExpressViewRightPanelHalfWidthContainer">
								<select runat="server" id="SortDataByDirectionSelect">
									<option value="ascending" data-languageid="Ascending">Ascending</option>
									<option value="descending" data-languageid="Descending">Descending</option>
								</select>
							</div>
						</div>
					</fieldset>
					<fieldset id="PointLabelsContentContainer" class="wrExpressViewRightPaneFieldSet">
						<span runat="server" id="ExpressViewPointLabelsContentLbl" data-languageid="DisplayValuesFor" class="wrExpressViewRightPaneFieldSetLegend wrExpressViewRightPaneFieldSetLegendLoading"></span>
						<div class="wrExpressViewRightPaneFieldSetContent">
							<select id="PointLabelsContent">
								<option value="None" data-languageid="ChartWizardPointLabelsNone">None</option>
								<option value="DataValues" data-languageid="ChartWizardPointLabelsDataValues">Data Values</option>
								<option value="Percent" data-languageid="ChartWizardPointLabelsPercent">Percent of Data Values</option>
								<option value="DataLabels" data-languageid="ChartWizardPointLabelsDataLabels">Data Labels</option>
								<option value="DataLabelsAndDataValues" data-languageid="ChartWizardPointLabelsDataLabelsAndValues">Data Labels and Data Values</option>
							</select>
						</div>
					</fieldset>
					<fieldset id="LegendDisplayContainer" class="wrExpressViewRightPaneFieldSet">
						<span runat="server" id="ExpressViewLegendDisplayLbl" data-languageid="LegendDisplay" class="wrExpressViewRightPaneFieldSetLegend wrExpressViewRightPaneFieldSetLegendLoading"></span>
						<div class="wrExpressViewRightPaneFieldSetContent">
							<wr:CustomCheckBoxCtrl runat="server" id="LegendDisplayNone">
								<property name="Title">
									<literal languageid="None"></literal>
								</property>
							</wr:CustomCheckBoxCtrl>
							<wr:CustomCheckBoxCtrl runat="server" id="LegendDisplayRight">
								<property name="Title">
									<literal languageid="Right"></literal>
								</property>
							</wr:CustomCheckBoxCtrl>
							<wr:CustomCheckBoxCtrl runat="server" id="LegendDisplayBottom">
								<property name="Title">
									<literal languageid="Bottom"></literal>
								</property>
							</wr:CustomCheckBoxCtrl>
						</div>
					</fieldset>
					<fieldset id="LabelDisplayContainer" class="wrExpressViewRightPaneFieldSet">
						<span runat="server" id="ExpressViewLabelDisplayLbl" data-languageid="LabelDisplay" class="wrExpressViewRightPaneFieldSetLegend wrExpressViewRightPaneFieldSetLegendLoading"></span>
						<div class="wrExpressViewRightPaneFieldSetContent">
							<select id="LabelDisplay">
								<option runat="server" value="None" data-languageid="PieChartLabelDisplayOptionNone" class="wrExpressViewRightPanelFloatingLbl"></option>
								<option runat="server" value="Value" data-languageid="PieChartLabelDisplayOptionValue" class="wrExpressViewRightPanelFloatingLbl"></option>
								<option runat="server" value="Percent" data-languageid="PieChartLabelDisplayOptionPercent" class="wrExpressViewRightPanelFloatingLbl"></option>
								<option runat="server" value="Category" data-languageid="PieChartLabelDisplayOptionCategory" class="wrExpressViewRightPanelFloatingLbl"></option>
								<option runat="server" value="ValueCategory" data-languageid="PieChartLabelDisplayOptionValueCategory" class="wrExpressViewRightPanelFloatingLbl"></option>
								<option runat="server" value="PercentCategory" data-languageid="PieChartLabelDisplayOptionPercentCategory" class="wrExpressViewRightPanelFloatingLbl"></option>
							</select>
						</div>
					</fieldset>
					<div id="KPIValueDisplayContainer" class="wrExpressViewRightPaneBlockInputDiv">
						<span runat="server" id="ExpressViewKPIFormatLbl" data-languageid="Format" class="wrExpressViewRightPaneFieldSetLegend wrExpressViewRightPaneFieldSetLegendLoading"></span>
						<select id="KPIValueDisplay">
							<option runat="server" value="value" data-languageid="IndicatorValue">Indicator Value</option>
							<option runat="server" value="label" data-languageid="Label">Label</option>
							<option runat="server" value="labelValue" data-languageid="LabelAndValue">Label and Value</option>
						</select>
					</div>
					<fieldset class="wrExpressViewRightPaneFieldSet">
						<span runat="server" id="ExpressViewNumberFormatLbl" data-languageid="NumberFormat" class="wrExpressViewRightPaneFieldSetLegend wrExpressViewRightPaneFieldSetLegendLoading"></span>
						<div class="wrExpressViewRightPaneFieldSetContent wrExpressViewNumberFormatContainer">
							<div class="wrExpressViewRightPanelNumberFormatLeft">
								<div class="wrExpressViewNumberFormatColumnItem">
									<span runat="server" id="ExpressViewDecPlacesLbl" data-languageid="DecPlace" class="wrExpressViewRightPanelFloatingLbl"></span>								
								</div>
								<div class="wrExpressViewNumberFormatColumnItem">
									<wr:NumericEditCtrl runat="server" id="ExpressViewVizDecimalPlaces" title-languageid="DecPlace" type="number" />
								</div>
								<div class="wrExpressViewNumberFormatColumnItem">
									<wr:CustomCheckBoxCtrl runat="server" id="ExpressViewVizUseThousandsSeparator">
										<property name="Title">
											<languageliteral languageid="UseThousandSeparator" />
										</property>
									</wr:CustomCheckBoxCtrl>
								</div>
								<div class="wrExpressViewNumberFormatColumnItem">
									<wr:CustomCheckBoxCtrl runat="server" id="ExpressViewVizUseCurrencySymbol">
										<property name="Title">
											<languageliteral languageid="UseCurrencySymbol" />
										</property>
									</wr:CustomCheckBoxCtrl>
								</div>
								<div class="wrExpressViewNumberFormatColumnItem">
									<wr:CustomCheckBoxCtrl runat="server" id="ExpressViewVizUsePercentSign">
										<property name="Title">
											<languageliteral languageid="UsePercentSign" />
										</property>
									</wr:CustomCheckBoxCtrl>
								</div>
							</div>
							<div class="wrExpressViewRightPanelNumberFormatRight">
								<div class="wrExpressViewNumberFormatColumnItem">
									<span runat="server" id="ExpressViewChartSymbolLbl" data-languageid="Symbol" class="wrExpressViewRightPanelFloatingLbl"></span>
								</div>
								<div class="wrExpressViewNumberFormatColumnItem">
									<input type="text" id="ExpressViewVizDecimalPlacesSymbol" class="wrExpressViewRightPaneAccordianItemContainerBlockInput" />
								</div>
								<div class="wrExpressViewNumberFormatColumnItem">
									<input type="text" id="ExpressViewVizThousandsSeparatorSymbol" class="wrExpressViewRightPaneAccordianItemContainerBlockInput" />
								</div>
								<div class="wrExpressViewNumberFormatColumnItem">
									<input type="text" id="ExpressViewVizPercentSignSymbol" class="wrExpressViewRightPaneAccordianItemContainerBlockInput" />
								</div>
							</div>
						</div>
					</fieldset>
				</div>
				<div class="wrExpressViewRightPaneAccordianItemContainer wrExpressViewVizAppearanceStylingContainer" style="display:none">
					<fieldset id="StylingTitleContainer" class="wrExpressViewRightPaneFieldSet">
						<span runat="server" id="ExpressViewAppearanceStylingTitleLbl" data-languageid="Title" class="wrExpressViewRightPaneFieldSetLegend wrExpressViewRightPaneFieldSetLegendLoading"></span>
						<div class="wrExpressViewRightPaneFieldSetContent wrExpressViewFontStylingContainer">
							<div class="wrExpressViewRightPaneBlockInputDiv">
								<div class="wrExpressViewAppearanceFontFamilyContainer">
									<span runat="server" data-languageid="FontFamily" class="wrExpressViewRightPanelFloatingLbl"></span>
									<wr:DropDownCtrl runat="server" id="ExpressViewVizTitleFontFamily" title-languageid="FontFamily">
										<property name="Items">
											<items>
												<item value="Arial">Arial</item>
												<item value="Sans-Serif">Sans-Serif</item>
												<item value="Times New Roman">Times</item>
											</items>
										</property>
									</wr:DropDownCtrl>
								</div>
								<div class="wrExpressViewAppearanceFontSizeContainer">
									<span runat="server" data-languageid="FontSize" class="wrExpressViewRightPanelFloatingLbl"></span>
									<wr:NumericEditCtrl runat="server" id="ExpressViewVizTitleFontSize" title-languageid="FontSize" type="number" />
								</div>
							</div>
							<div class="wrExpressViewRightPaneBlockInputDiv">
								<div class="wrExpressViewVizTitleColorContainer">
									<span runat="server" data-languageid="Color" class="wrExpressViewRightPanelFloatingLbl"></span>
									<wr:ModernColorChooser runat="server" id="ExpressViewVizTitleFontColor" title-languageid="Color" />
								</div>
								<div class="wrExpressViewVizTitlePositionContainer">
									<span runat="server" id="ExpressViewAppearancePositionLbl" data-languageid="Position" class="wrExpressViewRightPanelFloatingLbl"></span>
									<select id="ExpressViewVizTitlePosition" class="wrExpressViewVizTitlePositionSelect">
										<option runat="server" value="topLeft" data-languageid="PositionTopLeft" class="wrExpressViewRightPanelFloatingLbl"></option>
										<option runat="server" value="topCenter" data-languageid="PositionTopCenter" class="wrExpressViewRightPanelFloatingLbl"></option>
										<option runat="server" value="topRight" data-languageid="PositionTopRight" class="wrExpressViewRightPanelFloatingLbl"></option>
										<option runat="server" value="bottomLeft" data-languageid="PositionBottomLeft" class="wrExpressViewRightPanelFloatingLbl"></option>
										<option runat="server" value="bottomCenter" data-languageid="PositionBottomCenter" class="wrExpressViewRightPanelFloatingLbl"></option>
										<option runat="server" value="bottomRight" data-languageid="PositionBottomRight" class="wrExpressViewRightPanelFloatingLbl"></option>
									</select>
								</div>
							</div>
						</div>
					</fieldset>
					<fieldset id="StylingSubtitleContainer" class="wrExpressViewRightPaneFieldSet">
						<span runat="server" data-languageid="Subtitle" class="wrExpressViewRightPaneFieldSetLegend wrExpressViewRightPaneFieldSetLegendLoading"></span>
						<div class="wrExpressViewRightPaneFieldSetContent wrExpressViewFontStylingContainer">
							<div class="wrExpressViewRightPaneBlockInputDiv">
								<div class="wrExpressViewAppearanceFontFamilyContainer">
									<span runat="server" data-languageid="FontFamily" class="wrExpressViewRightPanelFloatingLbl"></span>
									<wr:DropDownCtrl runat="server" id="ExpressViewVizSubtitleFontFamily" title-languageid="FontFamily">
										<property name="Items">
											<items>
												<item value="Arial">Arial</item>
												<item value="Sans-Serif">Sans-Serif</item>
												<item value="Times New Roman">Times</item>
											</items>
										</property>
									</wr:DropDownCtrl>
								</div>
								<div class="wrExpressViewAppearanceFontSizeContainer">
									<span runat="server" data-languageid="FontSize" class="wrExpressViewRightPanelFloatingLbl"></span>
									<wr:NumericEditCtrl runat="server" id="ExpressViewVizSubtitleFontSize" title-languageid="FontSize" type="number" />
								</div>
							</div>
							<div class="wrExpressViewRightPaneBlockInputDiv">
								<span runat="server" data-languageid="Color" class="wrExpressViewRightPanelFloatingLbl"></span>
								<wr:ModernColorChooser runat="server" id="ExpressViewVizSubtitleFontColor" title-languageid="Color" />
							</div>
						</div>
					</fieldset>
					<fieldset id="StylingLabelsContainer" class="wrExpressViewRightPaneFieldSet">
						<span runat="server" data-languageid="DataLabels" class="wrExpressViewRightPaneFieldSetLegend wrExpressViewRightPaneFieldSetLegendLoading"></span>
						<div class="wrExpressViewRightPaneFieldSetContent wrExpressViewFontStylingContainer">
							<div class="wrExpressViewRightPaneBlockInputDiv">
								<div class="wrExpressViewAppearanceFontFamilyContainer">
									<span runat="server" data-languageid="FontFamily" class="wrExpressViewRightPanelFloatingLbl"></span>
									<wr:DropDownCtrl runat="server" id="ExpressViewVizLabelsFontFamily" title-languageid="FontFamily">
										<property name="Items">
											<items>
												<item value="Arial">Arial</item>
												<item value="Sans-Serif">Sans-Serif</item>
												<item value="Times New Roman">Times</item>
											</items>
										</property>
									</wr:DropDownCtrl>
								</div>
								<div class="wrExpressViewAppearanceFontSizeContainer">
									<span runat="server" data-languageid="FontSize" class="wrExpressViewRightPanelFloatingLbl"></span>
									<wr:NumericEditCtrl runat="server" id="ExpressViewVizLabelsFontSize" title-languageid="FontSize" type="number" />
								</div>
							</div>
							<div class="wrExpressViewRightPaneBlockInputDiv">
								<span runat="server" data-languageid="Color" class="wrExpressViewRightPanelFloatingLbl"></span>
								<wr:ModernColorChooser runat="server" id="ExpressViewVizLabelsFontColor" title-languageid="Color" />
							</div>
						</div>
					</fieldset>
					<fieldset id="StylingDataColorsContainer" class="wrExpressViewRightPaneFieldSet">
						<span runat="server" id="ExpressViewAppearanceStylingDataColorsLbl" data-languageid="DataAndLimitColors" class="wrExpressViewRightPaneFieldSetLegend wrExpressViewRightPaneFieldSetLegendLoading"></span>
						<div class="wrExpressViewRightPaneFieldSetContent">
							<div class="wrExpressViewRightPaneBlockInputDiv">
								<div class="wrExpressViewCheckboxContainer">
									<wr:CustomCheckBoxCtrl runat="server" id="ExpressViewChartAppearanceThemeCheckbox">
										<property name="Title">
											<languageliteral languageid="Theme" />
										</property>
									</wr:CustomCheckBoxCtrl>
									<wr:CustomCheckBoxCtrl runat="server" id="ExpressViewChartAppearanceLinearRangeCheckbox">
										<property name="Title">
											<languageliteral languageid="LinearRange" />
										</property>
									</wr:CustomCheckBoxCtrl>
									<wr:CustomCheckBoxCtrl runat="server" id="ExpressViewChartAppearanceCustomColorsCheckbox">
										<property name="Title">
											<languageliteral languageid="CustomColors" />
										</property>
									</wr:CustomCheckBoxCtrl>
								</div>
							</div>
							<select runat="server" id="ColorThemeSelect"></select>							
							<div id="LinearRangeContainer">
								<div class="wrExpressViewRightPanelFloatingInputGroup">
									<span runat="server" id="BeginColorLbl" data-languageid="StartColor" class="wrExpressViewRightPanelFloatingLbl"></span>
									<wr:ModernColorChooser runat="server" id="BeginColorChooser" title-languageid="StartColor" />
								</div>
								<div class="wrExpressViewRightPanelFloatingInputGroup">
									<span runat="server" id="EndColorLbl" data-languageid="EndColor" class="wrExpressViewRightPanelFloatingLbl"></span>
									<wr:ModernColorChooser runat="server" id="EndColorChooser" title-languageid="EndColor" />
								</div>
							</div>
							<div id="CustomColorsContainer" class="wrExpressViewAppearanceCustomColorsContainer">
								<div id="CustomColorsList" class="wrExpressViewAppearanceCustomColorsList"></div>
								<button type="button" id="ExpressViewCustomColorAddBtn" class="wrExpressViewChartSearchDDAddBtn wrExpressViewVizColorAddBtn wrRippleButton"></button>
							</div>
						</div>
					</fieldset>
				</div>
			</expressview:TabItem>
