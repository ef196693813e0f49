/*
 * Renders a clickable, keyboard-focusable image button. RenderControl clears the child controls
 * and rebuilds them on each Page_Load from the properties set beforehand. It builds a container
 * div with static IDs and an inner span for the label, plus an optional image placed before or
 * after the label.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using WebReports.Api.Common;
using System.Web.UI.HtmlControls;
using WebReports.Ajax;

namespace WebReports.UI.Controls
{
    public class ImageBtn : System.Web.UI.UserControl
    {
        private String imageName;
        private String cssClass;
        private Boolean disabled;
        private Boolean imageOnRight;
        private String onClientClick;

        protected void Page_Load(object sender, EventArgs e)
        {
            RenderControl();
        }

        public String ImageName
        {
            get { return imageName; }
            set { imageName = value; }
        }

        public String CssClass
        {
            get { return cssClass; }
            set { cssClass = value; }
        }

        public Boolean Disabled
        {
            get { return disabled; }
            set { disabled = value; }
        }

        public Boolean ImageOnRight
        {
            get { return imageOnRight; }
            set { imageOnRight = value; }
        }

        public String OnClientClick
        {
            get { return onClientClick; }
            set { onClientClick = value; }
        }

        public void RenderControl()
        {
            // Clearing first keeps a repeated call from producing duplicate containers.
            Controls.Clear();

            this.ClientIDMode = ClientIDMode.Static;

            HtmlGenericControl btnCon = new HtmlGenericControl("div");
            btnCon.ID = String.Format("BtnContainer_{0}", ID);
            btnCon.Attributes["class"] = String.Format("wrImageButton wrInlineContainer {0}", cssClass).Trim();
            btnCon.Attributes["data-imagebutton"] = "1";
            btnCon.Attributes["onkeyup"] = "Utilities.ImageButtonCtrl._OnKeyUp(event);";

            // A disabled button gets no tabIndex, so it cannot receive keyboard focus, and carries
            // a data-disabled marker instead.
            if (!Disabled)
            {
                btnCon.Attributes["tabIndex"] = "0";
            }
            else
            {
                btnCon.Attributes["data-disabled"] = "";
            }

            // The guard checks data-disabled when the click happens, so client script that adds or
            // removes the attribute enables or disables the button without a new render.
            btnCon.Attributes["onclick"] = "if(this.getAttribute('data-disabled') != null)return;" + onClientClick;

            Controls.Add(btnCon);

            if (!imageOnRight)
            {
                AddImage(btnCon);
            }

            HtmlGenericControl htmlGenericControl = new HtmlGenericControl("span");
            // A data-languageid attribute on the control, when present, supplies the span's ID;
            // otherwise the span reuses the control's ID.
            if(Attributes["data-languageid"] != null)
            {
                htmlGenericControl.ID = Attributes["data-languageid"];
            }
            else
            {
                htmlGenericControl.ID = ID;
            }
            // Trim drops the trailing space when the image is not on the right; with the image on
            // the right, the label gets the wrImageButtonInputLeft class.
            htmlGenericControl.Attributes["class"] = String.Format("wrImageButtonInput {0}", imageOnRight ? "wrImageButtonInputLeft" : "").Trim();
            htmlGenericControl.Attributes["runat"] = "server";
            htmlGenericControl.ClientIDMode = ClientIDMode.Static;

            btnCon.Controls.Add(htmlGenericControl);

            if (imageOnRight)
            {
                AddImage(btnCon);
            }
        }

        /// <summary>
        /// Adds nothing when ImageName is null or empty.
        /// </summary>
        private void AddImage(HtmlGenericControl btn)
        {
            if (String.IsNullOrEmpty(imageName))
            {
                return;
            }

            HtmlImage htmlImage = new HtmlImage();
            // A name without a dot gets ".png", so "Save" becomes "Images/Save.png" while
            // "Save.gif" is kept as given.
            htmlImage.Src = String.Format("Images/{0}", (imageName.Contains(".") ? imageName : imageName + ".png"));
            htmlImage.Alt = ".";
            htmlImage.ID = String.Format("BtnImage_{0}", ID);
            btn.Controls.Add(htmlImage);
        }
    }
}
