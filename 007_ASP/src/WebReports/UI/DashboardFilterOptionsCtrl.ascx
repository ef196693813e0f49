<%@ Control Language="C#" AutoEventWireup="true" Inherits="WebReports.UI.Controls.DashboardFilterOptionsCtrl" EnableViewState="false" %><%@ Register TagPrefix="wr" TagName="CategoriesSelectCtrl" Src="~/CategoriesSelectCtrl.ascx" %><%@ Register TagPrefix="wr" TagName="BreakSelectCtrl" Src="~/BreakSelectCtrl.ascx" %><div id="MainDiv" runat="server">
	<div>
		<div class="wrDialogFormSideBySideDiv">
			<div id="DashboardFilterOptionsFilterTextLbl" runat="server" class="wrLabel1">Filter Value</div>
			<div runat="server" class="wrDashboardFilterOptionsEditFieldLongInput">
				<wr:CategoriesSelectCtrl ID="CategoriesSelectCtrl" runat="server" />
			</div>
		</div>
		<div id="CalculateValueEveryContainer" class="wrDialogFormSideBySideDiv">
			<div id="DynamicFiltersBreakLbl" runat="server" class="wrLabel1">Calculate Value Every (Aggregation)</div>
			<div runat="server" class="wrDashboardFilterOptionsEditFieldLongInput">
				<wr:BreakSelectCtrl ID="BreakSelectCtrl" runat="server" AllowFormulas="true" />
			</div>
		</div>
	</div>

	<div class="wrLineBreak"></div>

	<div>
		<div class="wrDialogFormSideBySideDiv">
			<div id="DynamicFiltersTypeLbl" runat="server" class="wrLabel1 wrDashboardFilterOptionsEditFieldLabel">Type</div>
			<select id="TypeDD" runat="server" class="wrSelect1 wrDashboardFilterOptionsDD"></select>
		</div>
		<div class="wrDialogFormSideBySideDiv">
			<div id="DynamicFiltersStyleLbl" runat="server" class="wrLabel1 wrDashboardFilterOptionsEditFieldLabel">Style</div>
			<select id="FilterStyleDD" runat="server" class="wrSelect1 wrDashboardFilterOptionsDD"></select>
		</div>
	</div>

	<div class="wrLineBreak"></div>

    <div class="wrDialogFormSideBySideDiv">
	    <div id="DynamicFiltersSortDirectionLbl" runat="server" class="wrLabel1 wrDashboardFilterOptionsEditFieldLabel">Value Sort Direction</div>
	    <select id="SortDirectionDD" runat="server" class="wrSelect1 wrDashboardFilterOptionsDD"></select>
    </div>

	<div class="wrLineBreak"></div>

    <div id="DataFormatButtonContainer" class="wrFormatButtonContainer">
	    <div id="DataFormatButton" runat="server" class="wrFormatButton"></div>
	    <span class="wrLabel1" id="DynamicFiltersFormatLbl" runat="server">Filter Value Format</span>
    </div>
</div>
