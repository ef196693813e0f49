<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="SimpleLayoutAdvancedPageHeaderItemCtrl.ascx.cs" Inherits="WebReports.UI.Controls.SimpleLayoutAdvancedPageHeaderItemCtrl" EnableViewState="false" %>
<%@ Register Src="NumericEditCtrl.ascx" TagName="NumericEditCtrl" TagPrefix="wr" %>
<%@ Register Src="ImageBtn.ascx" TagName="ImageBtn" TagPrefix="wr" %>
<%@ Register Src="FileUploadCtrl.ascx" TagName="FileUploadCtrl" TagPrefix="wr" %>
<div id="MainDiv" runat="server" class="wrStandardLayoutGroupItemContainer">
	<input id="PageHeaderCB" runat="server" type="checkbox" class="wrCheckbox2 wrStandardLayoutGroupCheckbox" />
	<label id="PageHeaderCBLbl" runat="server" class="wrFlowLabel1 wrStandardLayoutGroupItemLabel">Page Header</label>

	<div id="PageHeaderDetailPopup" runat="server" class="wrPopupMenu wrSimpleLayoutPopup" data-popup="1" data-noitem="1" style="display:none;">
		<div class="wrStandardLayoutGroupItemDetail">
			<fieldset>
				<legend id="SimpleLayoutPageHeaderTitleLegend" runat="server" class="wrLegend1">Title</legend>
				<div class="wrStandardLayoutGroupItemContainer">
					<input id="PageHeaderTitleCB" runat="server" type="checkbox" class="wrCheckbox2 wrStandardLayoutGroupCheckbox" />
					<label id="SimpleLayoutPageHeaderTitleLbl" runat="server" class="wrFlowLabel1">Include title at the top of every page</label>
				</div>
				<div class="wrLineBreak1"></div>
				<div class="wrSimpleLayoutOptionFirstBox">
					<div id="SimpleLayoutPageHeaderTitlePositionLbl" runat="server" class="wrLabel1">Position:</div>
					<select id="PageHeaderTitlePosition" runat="server"></select>
				</div>
				<div class="wrSimpleLayoutOptionOtherBox">
					<div id="SimpleLayoutPageHeaderTitleCellSpanLbl" runat="server" class="wrLabel1">Number of Columns to span:</div>
					<wr:NumericEditCtrl ID="PageHeaderTitleCellSpan" runat="server" CssClass="wrSimpleLayoutOptionColSpan" MinValue="1" MaxValue="999" />
				</div>
			</fieldset>
			<div class="wrLineBreak1"></div>
			<fieldset>
				<legend id="SimpleLayoutPageHeaderImageLegend" runat="server" class="wrLegend1">Image</legend>
				<div class="wrSimpleLayoutOptionFirstBox">
					<div class="wrStandardLayoutGroupItemContainer">
						<input id="PageHeaderImageCB" runat="server" type="checkbox" class="wrCheckbox2 wrStandardLayoutGroupCheckbox" />
						<label id="SimpleLayoutPageHeaderImageLbl" runat="server" class="wrFlowLabel1">Include image at the top of every page</label>
					</div>
					<div class="wrLineBreak1"></div>
					<div class="wrSimpleLayoutOptionFirstBox">
						<div id="SimpleLayoutPageHeaderImagePositionLbl" runat="server" class="wrLabel1">Position:</div>
						<select id="PageHeaderImagePosition" runat="server"></select>
					</div>
					<div class="wrSimpleLayoutOptionOtherBox">
						<div id="SimpleLayoutPageHeaderImageCellSpanLbl" runat="server" class="wrLabel1">Number of Columns to span:</div>
						<wr:NumericEditCtrl ID="PageHeaderImageCellSpan" runat="server" CssClass="wrSimpleLayoutOptionColSpan" MinValue="1" MaxValue="999" />
					</div>
					<div class="wrLineBreak1"></div>
					<div class="wrStandardLayoutUploadContainer">
						<wr:ImageBtn ID="UploadImageBtn" runat="server" CssClass="wrStandardLayoutUploadBtn" ImageName="InsertPicture.png" />
						<wr:FileUploadCtrl ID="UploadCtrl" runat="server" CssClass="wrStandardLayoutUploadCtrl" UploadType="Image" />
					</div>
				</div>
				<div id="UploadPreviewContainer" class="wrSimpleLayoutOptionOtherBox wrStandardLayoutUploadPreviewContainer">
					<img id="UploadPreview" runat="server" src="Images/NoPreview.png" alt="" class="wrStandardLayoutUploadPreview" />
				</div>
			</fieldset>
		</div>
	</div>
</div>
