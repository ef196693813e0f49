<%@ Control Language="C#" AutoEventWireup="true" Inherits="WebReports.UI.Controls.AdminRoleMainCtrl" %><%@ Register TagPrefix="wr" TagName="AdminWrappedInputCtrl" Src="~/AdminWrappedInputCtrl.ascx" %><img alt="" src="Images/CloseButtonSmall.png" id="CloseBtn" runat="server" class="wrAdminItemCloseBtn" />
<table class="wrAdminItemTable">
	<tr class="wrAdminHeaderRow">
		<td class="wrAdminHeaderCell" colspan="6"><span id="AdminRoleMain" runat="server">Main</span></td>
	</tr>
	<tr class="wrAdminTableRow">
		<td class="wrAdminTableCell wrAdminRoleMainLeftCell"><span id="AdminRoleID" runat="server">ID</span></td>
		<td class="wrAdminTableCell wrAdminRoleCell"><span id="AdminRoleActiveLbl" runat="server">Active</span></td>
		<td class="wrAdminTableCell wrAdminRoleCell"><span id="AdminRoleIncludeAllFoldersLbl" runat="server">Include All Folders</span></td>
		<td class="wrAdminTableCell wrAdminRoleCell"><span id="AdminRoleFoldersReadOnlyLbl" runat="server">Folders All Read Only</span></td>
		<td class="wrAdminTableCell wrAdminRoleCell"><span id="AdminRoleFolderMgmtLbl" runat="server">Allow Folder Mgmt</span></td>
		<td class="wrAdminTableCell wrAdminRoleCell"><span id="AdminRoleIncludeAllObjectsLbl" runat="server">Include All Data Objects</span></td>
	</tr>
	<tr>
		<td class="wrAdminTableCell wrAdminRoleMainLeftCell">
			<wr:AdminWrappedInputCtrl ID="IdString" runat="server" />
		</td>
		<td class="wrAdminTableCell wrAdminRoleCell">
			<input type="checkbox" id="ActiveCB" runat="server" class="wrCheckbox" />
		</td>
		<td class="wrAdminTableCell wrAdminRoleCell">
			<input type="checkbox" id="AllFoldersCB" runat="server" class="wrCheckbox" />
		</td>
		<td class="wrAdminTableCell wrAdminRoleCell">
			<input type="checkbox" id="FoldersReadOnlyCB" runat="server" class="wrCheckbox" />
		</td>
		<td class="wrAdminTableCell wrAdminRoleCell">
			<input type="checkbox" id="FolderMgmtCB" runat="server" class="wrCheckbox" />
		</td>
		<td class="wrAdminTableCell wrAdminRoleCell">
			<input type="checkbox" id="AllObjectsCB" runat="server" class="wrCheckbox" />
		</td>
	</tr>
</table>
