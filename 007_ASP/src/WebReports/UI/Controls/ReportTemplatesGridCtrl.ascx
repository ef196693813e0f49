<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="ReportTemplatesGridCtrl.ascx.cs" Inherits="WebReports.UI.Controls.ReportTemplatesGridCtrl" EnableViewState="false" %>
<%@ Register Src="GridCtrl.ascx" TagName="GridCtrl" TagPrefix="wr" %>
<wr:GridCtrl ID="TemplatesGrid" runat="server" DefaultRowHeight="17" CanResizeColumns="true" />
