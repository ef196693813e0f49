<%@ Control Language="C#" AutoEventWireup="true" EnableViewState="false" Inherits="WebReports.UI.Controls.FormulaEditorCtrl" %>
<%@ Register Src="imagebtn.ascx" TagName="imagebtn" TagPrefix="uc1" %>
<%@ Register Src="SplitterCtrl.ascx" TagName="SplitterCtrl" TagPrefix="uc1" %>
<%@ Register Src="DataFieldsCtrl.ascx" TagName="DataFieldsCtrl" TagPrefix="uc1" %>
<%@ Register Src="TreeCtrl.ascx" TagName="TreeCtrl" TagPrefix="uc1" %>
<div id="MainDiv" runat="server">
	<div class="wrLabel1 wrFullWidth wrFormulaEditorInstructions" id="FormulaEditorInstructionsLbl" runat="server"></div>
	<div id="FormulaEditorSplitterOuterContainer" runat="server" class="wrFormulaEditorSplitter">
		<uc1:SplitterCtrl id="FormulaEditorSplitter" runat="server">
			<SplitterPaneContent CssClass="wrSplitterDataFieldsLeftPane">
				<div class="wrFullWidth wrDialogTreeContainer">
					<uc1:DataFieldsCtrl id="DataFieldsCtrl" runat="server"/>
				</div>
				<div>
					<uc1:ImageBtn id="FieldAddBtn" runat="server" CssClass="wrDialogAddButton wrDialogAddConditionalParameterButton" ImageName="Add2.png"/>
					<div id="ConditionalParameterTextArea" class="wrFormulaEditorInfoAreaDiv wrFormulaEditorInfoConditionalChartFormatAreaDiv" style ="visibility: hidden;">
						<textarea id="ConditionalParameterInfo" runat="server" class="wrFormulaEditorInfoArea" readonly="readonly" rows="2" cols="20"></textarea>
					</div>
				</div>
				<uc1:ImageBtn id="FormulaEditorCellValueBtn" runat="server" CssClass="wrDialogAddButton wrFormulaEditorCellValueBtn" ImageName="Add2.png"/>
			</SplitterPaneContent>
			<SplitterPaneContent CssClass="mainSplitterPane wrDialogGridDiv">
				<div id="FunctionsTreeDiv" runat="server" class="wrFormulaEditorFunctionTreeDiv">
					<uc1:TreeCtrl id="FunctionsTree" runat="server"/>   
				</div>
				<uc1:ImageBtn id="FnAddBtn" runat="server" CssClass="wrDialogAddButton wrFormulaEditorOpAddBtn" ImageName="Add2.png"/>
				<div id="FormulaOperatorInfoDiv" class="wrFormulaEditorInfoAreaDiv">
					<textarea id="FunctionInfoArea" runat="server" class="wrFormulaEditorInfoArea" readonly="readonly" rows="2" cols="20"></textarea>
                </div>
			</SplitterPaneContent>
		</uc1:SplitterCtrl>
	</div>
	<div id="FormulaSummaryLbl" runat="server" class="wrFormulaEditorSummaryLbl"></div>
	<div id="FormulaEditorEditArea" class="wrFormulaEditorArea">
		<textarea id="FormulaArea" runat="server" spellcheck="false" class="wrFormulaEditorEditModeTextArea wrInputText" style="border:none;" rows="20" cols="20"></textarea>
	</div>
</div>
