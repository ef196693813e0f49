<%@ Control Language="C#" AutoEventWireup="True" EnableViewState="false" Inherits="WebReports.UI.Controls.ChainedReportsCtrl" %>
<%@ Register Src="imagebtn.ascx" TagName="imagebtn" TagPrefix="uc1" %>
<%@ Register Src="SplitterCtrl.ascx" TagName="SplitterCtrl" TagPrefix="uc1" %>
<%@ Register Src="ReportsCtrl.ascx" TagName="ReportsCtrl" TagPrefix="uc1" %>
<%@ Register Src="GridCtrl.ascx" TagName="GridCtrl" TagPrefix="uc1" %>
<div id="MainDiv" runat="server">
	<div id="ChainedReportsInstructions" runat="server" class="wrLabel1 wrFullWidth">Select reports to include in the output.</div>
	<div class="wrChainedReportsSplitterContainer">
		<uc1:SplitterCtrl id="StartupReportsSplitter" runat="server">
			<SplitterPaneContent CssClass="wrStartupReportsLeftPane">
				<div class="wrFullWidth wrDialogTreeContainer">
					<uc1:ReportsCtrl id="ReportsCtrl" runat="server" ReportFoldersDisabled="true"/>
				</div>
				<uc1:ImageBtn id="AddBtn" runat="server" CssClass="wrDialogAddButton" ImageName="Add2.png"/>
			</SplitterPaneContent>
			<SplitterPaneContent>
				<uc1:GridCtrl id="ReportsGrid" runat="server" DefaultRowHeight="17"/>
			</SplitterPaneContent>
		</uc1:SplitterCtrl>
	</div>
</div>
