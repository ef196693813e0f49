using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using WebReports.Api.Common;
using WebReports.Api.Data;
using WebReports.Ajax;
using Newtonsoft.Json.Linq;

namespace WebReports.UI.Controls {
    /// <summary>
    /// This control handles the UI for a header, above the cell grid.
    /// </summary>
    public partial class SimpleLayoutAdvancedPageHeaderItemCtrl : UserControl {
        /// <summary>
        /// Must be set before Page_Load, which reads LanguageDict from it.
        /// </summary>
        private PageInfo pageInfo;

        /// <summary>
        /// Called from .aspx.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e) {

            UIUtilities.RegisterJavascriptResource(this, new string[] { "SimpleLayoutAdvancedPageHeaderItemCtrl" }, false);

            //page header checkbox bindings
            PageHeaderCBLbl.Attributes["data-menu"] = PageHeaderDetailPopup.ClientID;

            //page header title data bindings
            SimpleLayoutPageHeaderTitleLbl.Attributes["for"] = PageHeaderTitleCB.ClientID;

            //page header image data bindings
            SimpleLayoutPageHeaderImageLbl.Attributes["for"] = PageHeaderImageCB.ClientID;

            //populate position select dropdown
            PageHeaderTitlePosition.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("SimpleLayoutPositionLeftLbl", false).Html, "left"));
            // Option values "left" and "right" are fixed keys read on the client; only the
            // displayed text is localised.
            PageHeaderTitlePosition.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("SimpleLayoutPositionRightLbl", false).Html, "right"));

            //populate position select dropdown
            PageHeaderImagePosition.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("SimpleLayoutPositionLeftLbl", false).Html, "left"));
            PageHeaderImagePosition.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("SimpleLayoutPositionRightLbl", false).Html, "right"));

        }


        /// <summary>
        /// Public setter for pageInfo.
        /// </summary>
        public PageInfo PageInfo {
            // Forwards the same PageInfo to the child controls, so this setter has to run before
            // they render.
            set {
                pageInfo = value;
                PageHeaderImageCellSpan.PageInfo = value;
                PageHeaderTitleCellSpan.PageInfo = value;

                // The upload control receives the page info along with the span editors.
                UploadCtrl.PageInfo = value;
            }
        }

    }
}
