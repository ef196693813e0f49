<%@ Control Language="C#" AutoEventWireup="true" Inherits="WebReports.UI.Controls.ReportJoinsCtrl" EnableViewState="false" %>
<%@ Register TagPrefix="wr" TagName="ReportJoinsGridCtrl" Src="~/ReportJoinsGridCtrl.ascx" %>
<%@ Register TagPrefix="wr" TagName="ImageBtn" Src="~/ImageBtn.ascx" %>
<div id="MainDiv" runat="server" class="wrDialogMainDiv">
    <div class="wrLabel1 wrFullWidth" id="ReportJoinsLbl" runat="server">Select data options below</div>
    <div id="JoinsGridContainer" runat="server" class="wrDialogSplitter wrJoinsGridAdvancedWithCartesian">
		<wr:ReportJoinsGridCtrl ID="ReportJoinsGridCtrl" runat="server" />
	</div>
	<div id="JoinsAdvancedContainer" runat="server" class="wrFillContainer wrJoinsAdvancedContainer">
		<wr:ImageBtn ID="AddBtn" runat="server" ImageName="Add2.png" />
		<wr:ImageBtn ID="ReportJoinsRecreateBtn" runat="server" ImageName="Refresh.png" />
        <div id="JoinsCartesianContainer" runat="server" class="wrJoinsCartesianContainer">
            <div class="wrLine wrJoinsGridAdvancedLine" ></div>
		    <label id="ReportJoinsEnableCartesianLbl" runat="server" class="wrLabel1 wrJoinsCartesianLbl">Enable Special Cartesian Processing</label>
		    <select id="ReportJoinsEnableCartesianDD" runat="server" class="wrSelect1 wrInputText"></select>
        </div>
	</div>
</div>
