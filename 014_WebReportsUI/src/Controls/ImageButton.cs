/*
 * Wraps an HtmlImage together with an integer width and exposes both read-only; building one also
 * clears the alt text and adds a runat attribute to the image passed in, changing that image
 * object.
 */
#region Use directives

using System.Web.UI;
using System.Web.UI.HtmlControls;

#endregion

namespace WebReports.UI.Controls
{
    public class ImageButton
    {
        #region Private vars

        private HtmlImage htmlImage;
        private int width;

        #endregion

        #region Public methods

        public ImageButton(HtmlImage htmlImage, int width)
        {
            this.htmlImage = htmlImage;
            this.width = width;

            htmlImage.Alt = "";
            htmlImage.Attributes["runat"] = "server";
        }

        #endregion

        #region Public properties

        public HtmlImage HtmlImage
        {
            get { return htmlImage; }
        }

        public int Width
        {
            get { return width; }
        }

        #endregion
    }
}
