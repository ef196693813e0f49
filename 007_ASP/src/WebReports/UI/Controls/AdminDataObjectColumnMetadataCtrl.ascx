<%@ Control Language="C#" AutoEventWireup="true" Inherits="WebReports.UI.Controls.AdminDataObjectColumnMetadataCtrl" EnableViewState="false" %>
<%@ Register TagPrefix="wr" TagName="TreeCtrl" Src="~/TreeCtrl.ascx" %>
<%@ Register TagPrefix="wr" TagName="ImageBtn" Src="~/ImageBtn.ascx" %>
<%@ Register TagPrefix="wr" TagName="GridCtrl" Src="~/GridCtrl.ascx" %>
<%@ Register TagPrefix="wr" TagName="SplitterCtrl" Src="~/SplitterCtrl.ascx" %>
<div id="MainDiv" runat="server" class="wrDialogMainDiv">
    <div id="AdminColumnMetadataSelectColumnsLbl" runat="server" class="wrLabel1 wrFullWidth">Select columns to mask</div>
    <div class="wrDialogSplitter">
		<wr:SplitterCtrl ID="AdminColumnMetadataSplitter" runat="server">
			<SplitterPaneContent CssClass="wrSplitterDataFieldsLeftPane">
				<div id="ColumnsTreeDiv" runat="server" class="wrColumnMetadataTreeDiv">
					<wr:TreeCtrl ID="ColumnsTree" runat="server" />   
				</div>
				<wr:ImageBtn ID="AddNewBtn" runat="server" CssClass="wrColumnMetadataAddNewBtn" ImageName="Add2.png" />
				<wr:ImageBtn ID="AddBtn" runat="server" CssClass="wrDialogAddButton" ImageName="Add2.png" />
				
				<wr:ImageBtn ID="ReadSchemaBtn" runat="server" CssClass="wrColumnMetadataReadSchemaBtn" ImageName="ReadSchema.png" />
				<img id="FilterHelpBtn" runat="server" class="wrFiltersHelpBtn" src="Images/Help.png" alt="" visible="false" />
			</SplitterPaneContent>
			<SplitterPaneContent CssClass="wrDialogRightPane">
					<div id="GridDiv">
						<wr:GridCtrl ID="MetadataGrid" runat="server" DefaultRowHeight="17" RowSelectable="true" />       		
					</div>
					<div id="ColumnMetadataEditArea" runat="server" class="wrColumnMetadataEditArea">
						<div id="MetadataLeftColumn" class="wrDialogContentLeftColumn">
							<label id="AdminColumnMetadataTypeLbl" runat="server" class="wrLabel1 wrColumnMetadataEditLabel"></label>
							<select id="TypeDD" runat="server" class="wrInputText wrColumnMetadataSelect" size="1"></select>
							<div style="position:relative;" id="FilterableCBWrapper">
								<label id="AdminColumnMetadataFilterableLbl" runat="server" class="wrLabel1 wrColumnMetadataEditLabel"></label>
								<select id="FilterableDD" runat="server" class="wrInputText wrColumnMetadataSelect" size="1"></select>
		                    </div>
							<div style="position:relative;" id="SortableCBWrapper">
								<label id="AdminColumnMetadataSortableLbl" runat="server" class="wrLabel1 wrColumnMetadataEditLabel"></label>
								<select id="SortableDD" runat="server" class="wrInputText wrColumnMetadataSelect" size="1"></select>
		                    </div>
							<div style="position:relative;" id="VisibleCBWrapper">
								<label id="AdminColumnMetadataVisibleLbl" runat="server" class="wrLabel1 wrColumnMetadataEditLabel"></label>
								<select id="VisibleDD" runat="server" class="wrInputText wrColumnMetadataSelect" size="1"></select>
		                    </div>
						</div>
						<div id="MetadataRightColumn" class="wrDialogContentRightColumn wrColumnMetadataEditRightColumn">
							<div class="wrDialogContentRightTopColumn">
								<div class="wrColumnMetadataAliasContainer">
									<label id="AdminColumnMetadataColumnAlias" runat="server" class="wrLabel1 wrColumnMetadataEditLabel"></label>
									<input id="ColumnNameInput" runat="server" type="text" class="wrInput wrLabel1 wrColumnMetadataInput" style="position:relative;" />
								</div>
								<div>
									<label id="AdminColumnMetadataDescription" runat="server" class="wrLabel1 wrColumnMetadataEditLabel"></label>
									<div class="wrColumnMetadataDescriptionInputContainer">
										<input id="ColumnDescriptionInput" runat="server" type="text" class="wrInput wrLabel1 wrColumnMetadataInput" style="position:relative;" />
									</div>
								</div>
							</div>
							<div id="MetadataRightLowerContainer" runat="server">
								<div id="MetadataCustomContainer" class="wrColumnMetadataCustomContainer" style="display:none">
									
									
									<label id="AdminColumnMetadataColumnValue" runat="server" class="wrLabel1 wrColumnMetadataEditLabel"></label>
									<div class="wrColumnMetadataFormulaInputContainer">
										<input id="ColumnValueTB" runat="server" type="text" class="wrInput wrLabel1 wrColumnMetadataInput" style="position:relative;" />
										<button id="AdminColumnMetaDataColumnValueFormulaButton" type="button" class="wrImageOnlyButton wrColumnMetadataFormulaButton"></button>
									</div>
								</div>
								<div class="wrColumnMetadataSortAndGroupByValueContainer">
									<label id="AdminColumnMetadataColumnSortAndGroupByValue" runat="server" class="wrLabel1 wrColumnMetadataEditLabel"></label>
									<div class="wrColumnMetadataFormulaInputContainer">
										<input id="SortAndGroupByTB" runat="server" type="text" class="wrInput wrLabel1 wrColumnMetadataInput" style="position:relative;" />
										<button id="AdminColumnMetaDataSortAndGroupByFormulaButton" type="button" class="wrImageOnlyButton wrColumnMetadataFormulaButton"></button>
									</div>
								</div>
							</div>
						</div>
					</div>
			</SplitterPaneContent>
		</wr:SplitterCtrl>
	</div>
	<div id="NewColumnDialog" runat="server" class="wrDialogContentContainer" style="display:none">
		<div class="wrDialogMainDiv">
			<div id="ColumnMeasureContainer" runat="server">
				<label id="AdminColumnMetadataNewColumnId" runat="server" class="wrLabel2"></label>
				<input id="NewColumnTB" runat="server" type="text" class="wrInput wrLabel2 wrMetadataNewColumn" />
			</div>
		</div>
	</div>
</div>
