/*
 * Builds a color chooser drop-down on the server: a div carrying data attributes, an image button
 * and an inline script that asks the client Utilities object to set it up. The setters only store
 * values. Page_Load registers the DropDownCtrl script resource and then calls RenderControl, which
 * clears the child controls and rebuilds the tree from those stored fields, so they need to be
 * assigned before Page_Load to appear in that tree.
 */
using System;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
    public class ColorChooserCtrl : CustomUserControl
    {
        private string onClientLoad;
        private string cssClass;
        private string value = "";
        private string imgSrc = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, "DropDownCtrl");
            RenderControl(false);
        }

        public string OnClientLoad
        {
            set
            {
                onClientLoad = value;
            }
        }

        public override string Value
        {
            get
            {
                return value;
            }
            set
            {
                this.value = value;
            }
        }

        public string CssClass
        {
            set
            {
                cssClass = value;
            }
        }

        public string ImgSrc
        {
            set
            {
                imgSrc = value;
            }
        }

        /// <summary>
        /// CssClass has to be assigned before this runs, because Trim is called on it directly.
        /// </summary>
        protected override void RenderControl(bool renderChildren)
        {
            // Clearing first means a repeated call rebuilds the tree instead of adding a second
            // container.
            Controls.Clear();

            var dropDownContainerDiv = new HtmlGenericControl("div");
            // The container is added to the tree before its ID is set and compared, so its
            // ClientID is worked out inside this control's naming hierarchy.
            Controls.Add(dropDownContainerDiv);
            dropDownContainerDiv.ID = "DropDownContainer";

            // When ClientID equals the bare ID, no naming container prefixed it, so two choosers
            // on one page would share a DOM id. In that case "DropDownContainer" becomes
            // "<prefix>_DropDownContainer", using the prefix from GetUniqueIdPrefix.
            if (dropDownContainerDiv.ID == dropDownContainerDiv.ClientID)
                dropDownContainerDiv.ID = String.Format("{0}_DropDownContainer", UIUtilities.GetUniqueIdPrefix());

            dropDownContainerDiv.Attributes["class"] = cssClass.Trim();
            dropDownContainerDiv.Attributes["data-dd"] = "1";
            dropDownContainerDiv.Attributes["data-dropid"] = "wrColorChooserDD";
            dropDownContainerDiv.Attributes["runat"] = "server";
            if (!String.IsNullOrEmpty(onClientLoad))
            {
                dropDownContainerDiv.Attributes["data-onload"] = onClientLoad;
            }

            var dropDownImage = new HtmlImage();
            dropDownContainerDiv.Controls.Add(dropDownImage);
            dropDownImage.ID = "DropDownImage";
            dropDownImage.Src = imgSrc;
            dropDownImage.Attributes["class"] = "wrDDButton";

            // data-value is written only for a non-empty value, so an unset color leaves the
            // attribute off.
            if (!String.IsNullOrEmpty(this.value))
            {
                dropDownContainerDiv.Attributes["data-value"] = this.value;
            }

            var clientScriptCode = new HtmlGenericControl("script");
            clientScriptCode.Attributes["type"] = "text/javascript";

            var scriptCode = new Literal();
            // The script receives the container's final ClientID, after any renaming above. It is
            // placed inside the container after the image.
            scriptCode.Text = String.Format("Utilities.OnLoadColorChooserCtrl('{0}', true);",
                                            dropDownContainerDiv.ClientID);

            clientScriptCode.Controls.Add(scriptCode);
            dropDownContainerDiv.Controls.Add(clientScriptCode);
        }
    }
}
