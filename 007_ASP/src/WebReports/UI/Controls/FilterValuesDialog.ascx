<%@ Control Language="C#" Inherits="WebReports.UI.Controls.FilterValuesDialog" EnableViewState="false" %>
<%@ Register TagPrefix="wr" TagName="FilterValuesCtrl" Src="~/FilterValuesCtrl.ascx" %>
<%@ Register TagPrefix="wr" TagName="EditCtrl" Src="~/EditCtrl.ascx" %>
<div id="MainDiv" runat="server" class="wrDialogMainDiv wrFilterValuesDialogMainDiv">
	<wr:FilterValuesCtrl ID="FilterValuesCtrl" runat="server" />
	<wr:EditCtrl ID="DummyEditCtrl" runat="server" />
</div>
