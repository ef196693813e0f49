<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="ReportFiltersTopnTabCtrl.ascx.cs" Inherits="WebReports.UI.Controls.ReportFiltersTopnTabCtrl" EnableViewState="false" %>
<%@ Register TagPrefix="wr" TagName="DataDropdownCtrl" Src="~/DataDropdownCtrl.ascx" %>
<%@ Register TagPrefix="wr" TagName="SearchableDropdownCtrl" Src="~/SearchableDropdownCtrl.ascx" %>
<div id="MainDivTopNTab" runat="server" class="wrReportFiltersTopNMainDiv">
	<div class="wrReportFiltersTopNFilterDescription wrReportFiltersTopNFilterBody" id="ReportFiltersTopNDescription" runat="server">
		<input type="checkbox" id="ReportFiltersUseTopN" runat="server" class="wrCheckbox" />
		<div id="ReportFiltersDescriptionLabel" runat="server" data-languageid="ReportFiltersTopNFilterDescription">Limit the report to the top or bottom values of a defined dataset</div>

	</div>
	<div id="wrReportFiltersTopNFilterBody" class="wrReportFiltersTopNFilterBody">
		<div class="wrReportFiltersTopNBodyForItem">
			<label id="ReportFiltersTopNTopBottomLabel" runat="server" class="wrReportFiltersTopNInput" data-languageid="ReportFiltersTopnTabLbl">Top/Bottom</label>
			<select id="ReportFiltersTopnTopBottomDD" runat="server" class="wrReportFiltersTopnInput wrReportFiltersTopNText"></select>
		</div>
		<div class="wrReportFiltersTopNBodyItem">
			<label id="ReportFiltersTopnNLabel" runat="server" class="wrReportFiltersTopNInput">#</label>
			<input type="text" id="ReportFiltersTopnNInput" runat="server" class="wrReportFiltersTopNText wrReportFilterNInput wrReportFiltersTopNInput" value="10" onkeypress="return event.charCode >= 48 && event.charCode <= 57" />
		</div>
		<div class="wrReportFiltersTopNBodyValueItem" id ="ReportFiltersTopNCellDDDiv">
			<label id="ReportFiltersTopNValueLabel" runat="server" class="wrReportFiltersTopNInput" data-languageid="ReportFiltersValueLabel">Value</label>
			<wr:DataDropdownCtrl runat="server" ID="ReportFiltersTopNCellDD" CssClass="wrChartDataDropdownSelect wrReportFiltersTopNText" />
		</div>
	</div>
	<div id="ReportFiltersForeachDiv" runat="server" class="wrReportFiltersTopNFilterForeachDiv wrReportFiltersTopNFilterBody" data-foreach="" data-reportgroups="">
		<div id="TopNForEachGroupContainer"></div>
		<div data-seriestemplate="1" style="display:none" id="TopNForEachGroupTemplate" class="wrReportFiltersTopNFilterBody">
			<label id="ReportFiltersTopNForeachLabel" runat="server" class="wrReportFiltersTopNLabel wrExpressViewTopNForEachLabel" data-languageid="ReportFiltersForeachLabel">For Each</label>
			<wr:SearchableDropdownCtrl runat="server" ID="ReportFiltersTopNGroupDD" CssClass="wrReportFiltersTopNForeachGroupDD" />
		</div>
	</div>

</div>
