<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="ColumnInfoDialog.ascx.cs" Inherits="WebReports.UI.Controls.ColumnInfoDialog" EnableViewState="false" %>
<%@ Register Src="ColumnSelectCtrl.ascx" TagName="ColumnSelectCtrl" TagPrefix="wr" %>
<div id="MainDiv" runat="server" class="wrDialogMainDiv">
	<div id="ColumnInfoMeasureContainer" class="wrDialogForm wrColumnInfoContainer">
		<asp:Label ID="ColumnInfoLabelLbl" runat="server" CssClass="wrColumnInfoLabelLbl" AssociatedControlID="LabelTB" />
        <br />
		<input id="LabelTB" runat="server" type="text" class="wrInputText wrColumnInfoLabelText" />
		<div class="wrLineBreak1"></div>
		<asp:Label ID="ColumnInfoSortLbl" runat="server" CssClass="wrColumnInfoSortLbl" AssociatedControlID="ColumnSelectContainer" />
        <br />
		<div id="ColumnSelectContainer" runat="server" class="wrColumnInfoSortSelect">
			<wr:ColumnSelectCtrl ID="ColumnSelectCtrl" runat="server" AllowNone="true" AllowFormulas="true" />
		</div>
	</div>
</div>
