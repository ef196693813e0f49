<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="ChartDataFormatCtrl.ascx.cs" Inherits="WebReports.UI.Controls.ChartDataFormatCtrl" EnableViewState="false" %>

<div id="ChartDataFormatCtrlContainer" class="wrDialogForm wrChartDataFormatCtrlContainer">
	<div id="ChartDataFormatButtonContainer" class="wrChartDataFormatButtonContainer wrChartDataFormatButtonContainerSmall">
		<figure class="wrChartDataFormatButtonFigure">
			<button id="ChartDataFormatButtonPointsInCells" type="button" class="wrChartDataFormatButton wrChartDataFormatButtonPointsInCells"></button>
			<figcaption class="wrChartDataFormatButtonCaption">
				<p id="ChartDataFormatFirstDataLayoutCaption" runat="server">Layout One</p>

			</figcaption>
		</figure>
		<figure class="wrChartDataFormatButtonFigure">
			<button id="ChartDataFormatButtonSeriesInColumns" type="button" class="wrChartDataFormatButton wrChartDataFormatButtonSeriesInColumns"></button>
			<figcaption class="wrChartDataFormatButtonCaption">
				<p id="ChartDataFormatSecondDataLayoutCaption" runat="server">Layout Two</p>
			</figcaption>
		</figure>
		<figure class="wrChartDataFormatButtonFigure">
			<button id="ChartDataFormatButtonLegacy" type="button" class="wrChartDataFormatButton wrChartDataFormatButtonLegacy"></button>
			<figcaption class="wrChartDataFormatButtonCaption">
				<p id="ChartDataFormatThirdDataLayoutCaption" runat="server">Layout Three</p>
			</figcaption>
		</figure>
	</div>
	<div id="ChartDataFormatDescription" class="wrChartDataFormatDescription"></div>
</div>
