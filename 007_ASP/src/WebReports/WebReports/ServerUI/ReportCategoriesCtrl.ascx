<%@ Control Language="C#" AutoEventWireup="true" EnableViewState="false" Inherits="WebReports.UI.Controls.ReportCategoriesCtrl" %>
<%@ Register Src="imagebtn.ascx" TagName="imagebtn" TagPrefix="uc1" %>
<%@ Register Src="SplitterCtrl.ascx" TagName="SplitterCtrl" TagPrefix="uc1" %>
<%@ Register Src="ReportCategoriesTreeCtrl.ascx" TagName="ReportCategoriesTreeCtrl" TagPrefix="uc1" %>
<%@ Register Src="ReportCategoriesGridCtrl.ascx" TagName="ReportCategoriesGridCtrl" TagPrefix="uc1" %>
<div id="MainDiv" runat="server">
    <div class="wrLabel1 wrFullWidth" id="SelectCategoriesLbl" runat="server">Select data categories to include on report</div>
    <div class="wrDialogSplitter">
        <uc1:SplitterCtrl id="ReportCategoriesSplitter" runat="server">
		    <SplitterPaneContent CssClass="wrCategoriesLeftPane">
			    <div class="wrFullWidth wrDialogTreeContainer">
				    <uc1:ReportCategoriesTreeCtrl id="CategoriesTreeCtrl" runat="server" />
			    </div>
				<uc1:ImageBtn id="AddBtn" runat="server" CssClass="wrDialogAddButton" ImageName="Add2.png"/>
				<img id="CategoryInfoBtn" runat="server" src="Images/Information.png" alt="" class="wrCategoryInfoBtn" />
            </SplitterPaneContent>
		    <SplitterPaneContent>
			    <uc1:ReportCategoriesGridCtrl id="CategoriesGridCtrl" runat="server" />
            </SplitterPaneContent>
        </uc1:SplitterCtrl>
    </div>
</div>
