<%@ Control Language="C#" Inherits="WebReports.UI.Controls.ReportOptionsHtmlDialog" EnableViewState="false" %>
<%@ Register TagPrefix="wr" TagName="ListContentCtrl" Src="~/ListContentCtrl.ascx" %>
<%@ Register TagPrefix="wr" TagName="ReportDynamicFiltersCtrl" Src="~/ReportDynamicFiltersCtrl.ascx" %>
<%@ Register TagPrefix="wr" TagName="ReportDynamicSortsCtrl" Src="~/ReportDynamicSortsCtrl.ascx" %>
<div id="MainDiv" runat="server" class="wrDialogMainDiv">
	<wr:ListContentCtrl ID="ListContentCtrl" runat="server">
		<ContentItem Name="GeneralContent" Selected="true" Key="general" HelpKey="listItemReportHtmlOptionsGeneral">
            <fieldset>
				<legend id="ReportOptionsHtmlDisplayLbl" runat="server" class="wrLegend1">Display</legend>
				<input type="checkbox" id="ShowGridCB" runat="server" class="wrInlineCheckbox" />
                <asp:Label ID="ShowGridLbl" runat="server" CssClass="wrLabel1" AssociatedControlID="ShowGridCB" />
				<input type="checkbox" id="SimulatePdfCB" runat="server" class="wrInlineCheckbox wrOptionsLeftMargin" />
                <asp:Label ID="SimulatePDFLbl" runat="server" CssClass="wrLabel1" AssociatedControlID="SimulatePdfCB" />
				<div class="wrLineBreak1"></div>
				<input type="checkbox" id="AllowColumnHideCB" runat="server" class="wrInlineCheckbox" />
				<asp:Label ID="AllowColumnHideLbl" runat="server" CssClass="wrLabel1" AssociatedControlID="AllowColumnHideCB" />
				<div class="wrLineBreak1"></div>
				<asp:Label ID="ShowHtmlToolbarLbl" runat="server" CssClass="wrLabel1" AssociatedControlID="ShowHtmlToolbarDD" />
				<select id="ShowHtmlToolbarDD" runat="server" class="wrCheckbox"></select>
			</fieldset>
		</ContentItem>
		<ContentItem Name="FiltersTab" Key="exporthtmlfilters" HelpKey="listItemReportHtmlOptionsFilters">
			<wr:ReportDynamicFiltersCtrl ID="DynamicFiltersCtrl" runat="server" />
		</ContentItem>
		<ContentItem Name="SortsTab" Key="exporthtmlsorts" HelpKey="listItemReportHtmlOptionsSorts">
			<wr:ReportDynamicSortsCtrl ID="DynamicSortsCtrl" runat="server" />
		</ContentItem>
	</wr:ListContentCtrl>
</div>
