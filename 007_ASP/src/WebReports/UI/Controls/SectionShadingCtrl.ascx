<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="SectionShadingCtrl.ascx.cs" Inherits="WebReports.UI.Controls.SectionShadingCtrl" EnableViewState="false" %>
<%@ Register Src="GridCtrl.ascx" TagName="GridCtrl" TagPrefix="wr" %>
<%@ Register Src="ImageBtn.ascx" TagName="ImageBtn" TagPrefix="wr" %>
<div id="MainDiv" runat="server">
	<div class="wrShadingContainer">
		<div style="position:absolute; top:0; bottom:22px; left:0; right:0;">
			<wr:GridCtrl ID="ShadingGrid" runat="server" DefaultRowHeight="18" />
		</div>
		<div style="position:absolute; bottom:0; left:0; right:0;">
			<wr:ImageBtn ID="GridAddRowBtn" runat="server" ImageName="Add2.png" />
		</div>
	</div>
</div>
