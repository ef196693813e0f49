<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="CodeEditorCtrl.ascx.cs" Inherits="WebReports.UI.Controls.CodeEditorCtrl" %>

<div class="wrCodeEditorWrapper">
	<div class="wrCodeEditorLanguageWrapper" id="CodeEditorLanguageWrapper">
		<div class="wrCodeEditorLanguageLabelWrapper" id="CodeEditorLanguageLabelWrapper">
			<span id="CodeEditorLanguage" runat="server" class="wrLabel1">Language</span>
		</div>
		<div class="wrCodeEditorLanguageDDWrapper" id="CodeEditorLanguageDDWrapper">
			<select id="wrLanguageDD" runat="server" Class="wrSelect1"></select>
		</div>
	</div>
	<div class="wrCodeEditorReferencesWrapper" id="CodeEditorReferencesWrapper">
		<div class="wrCodeEditorReferencesLabelWrapper" id="CodeEditorReferencesLabelWrapper">
			<span id="CodeEditorReferences" runat="server" class="wrLabel1">References</span>
		</div>
		<div class="wrCodeEditorReferencesInputWrapper" id="CodeEditorReferencesInputWrapper">
			<div class="wrCodeEditorInputInnerWrapper">
				<input type="text" id="CodeEditorReferencesInput" runat="server" class="wrCodeEditorInput" />
			</div>
		</div>
	</div>
	<div class="wrCodeEditorNamespacesWrapper" id="CodeEditorNamespacesWrapper">
		<div class="wrCodeEditorReferencesLabelWrapper" id="CodeEditorNamespacesLabelWrapper">
			<span id="CodeEditorNamespaces" runat="server" class="wrLabel1">Namespaces</span>
		</div>
		<div class="wrCodeEditorReferencesInputWrapper" id="CodeEditorNamespacesInputWrapper">
			<div class="wrCodeEditorInputInnerWrapper">
				<input type="text" id="CodeEditorNamespacesInput" runat="server" class="wrCodeEditorInput" />
			</div>
		</div>
	</div>
	<div id="CodeEditorTestWrapper" runat="server" class="wrCodeEditorTestWrapper">
		<img src="Images/Checkmark.png" id="CheckmarkBtn" runat="server" alt="Test" data-languageid="AdminGeneralCheckmarkCustomCodeBtn" class="wrAdminCheckmark wrCodeEditorTestBtn" /> 
	</div>
	<div class="wrCodeEditorTextAreaWrapper">
		<textarea id="CodeArea" runat="server" rows="40" cols="120" class="wrAdminContentTextArea"></textarea>
	</div>
</div>
