<%@ Control Language="C#" AutoEventWireup="true" Inherits="WebReports.UI.Controls.CompositeReportParameterPromptEditCtrl" %>
