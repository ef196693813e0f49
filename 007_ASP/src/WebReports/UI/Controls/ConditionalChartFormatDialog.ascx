<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="ConditionalChartFormatDialog.ascx.cs" Inherits="WebReports.UI.Controls.ConditionalChartFormatDialog" %>
<%@ Register Src="GridCtrl.ascx" TagName="GridCtrl" TagPrefix="wr" %>
<%@ Register Src="ImageBtn.ascx" TagName="ImageBtn" TagPrefix="wr" %>
<var id="dialog" runat="server" style="display:none">dialog</var>
<div id="Main" runat="server" class="wrDialogMainDiv wrDialogForm wrTabContentWizard">
    <div class="wrLineBreak1"></div>
	<div id="ConditionalChartFormatConditionalContainer" class="wrFillContainer">
		<div class="wrFullWidth wrDialogTreeContainer">
			<wr:GridCtrl ID="ConditionalGrid" runat="server" DefaultRowHeight="16" />
		</div>
		<wr:ImageBtn ID="AddBtn" runat="server" CssClass="wrDialogAddButton" ImageName="Add2.png" />
	</div>
</div>
