/*
 * Shows a value as text inside a div placed next to an edit button, and tags both elements with
 * the same target id and key for client-side script. The control tree is built in OnInit, before
 * the base init runs. RenderControl clears and rebuilds the tree each time it is called. Value
 * reads and writes the text of the content div, which is a field, so its text survives those
 * rebuilds.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace WebReports.UI.Controls
{
    public class AdminEditableMenuItemCtrl : WebReports.Api.Common.CustomUserControl
    {
        HtmlGenericControl ContentWrapper = new HtmlGenericControl("div");
        private string keyString;
        private string inputField;

        private HtmlButton EditBtn;

        protected override void OnInit(EventArgs e)
        {
            RenderControl(false);
            base.OnInit(e);
        }

        public void SetWrapperAttribute(string name, string value) {      
            this.ContentWrapper.Attributes[name] = value;
        }

        public string KeyString {
            set {
                this.keyString = value;
            }
        }

        public override string Value {
            get {
                return this.ContentWrapper.InnerText;
            }
            set {
                this.ContentWrapper.InnerText = value;
            }
        }

        public string InputField
        {
            set
            {
                this.inputField = value;
            }
        }

        /// <summary>
        /// The renderChildren argument is not used; the method only rebuilds the child tree.
        /// </summary>
        protected override void RenderControl(bool renderChildren)
        {
            this.Controls.Clear();

            //Create wrapping Div
            HtmlGenericControl WrappingDiv = new HtmlGenericControl("div");
            this.Controls.Add(WrappingDiv);
            WrappingDiv.ID = "AdminEditableWrapper";
            WrappingDiv.Attributes["class"] = "wrInputWrapperDiv wrEditableMenuItem";
            WrappingDiv.Attributes["runat"] = "server";

            this.EditBtn = new HtmlButton();
            WrappingDiv.Controls.Add(this.EditBtn);
            this.EditBtn.ID = "EditBtn";
            this.EditBtn.Attributes["class"] = "wrImageOnlyButton wrEditMark wrInputDropDown";
            this.EditBtn.Attributes["runat"] = "server";
            this.EditBtn.Attributes["type"] = "button";

            //Create Content Wrapper
            WrappingDiv.Controls.Add(ContentWrapper);
            ContentWrapper.ID = "ContentWrapper";
            ContentWrapper.Attributes["class"] = "wrEditableMenuItemContentWrapper";
            ContentWrapper.Attributes["runat"] = "server";

            // Both elements carry the content div's ClientID and the key, so script starting from
            // either the button or the content can find the same wrapper. A KeyString set after
            // this runs is not reflected until RenderControl runs again.
            this.EditBtn.Attributes["data-targetwrapper"] = ContentWrapper.ClientID;
            this.EditBtn.Attributes["data-key"] = this.keyString;

            ContentWrapper.Attributes["data-targetwrapper"] = ContentWrapper.ClientID;
            ContentWrapper.Attributes["data-key"] = this.keyString;
        }
    }
}
