/*
 * A div-based splitter pane that always carries the wrSplitterPane class and can be collapsed
 * through its inline visibility style.
 */
#region Use directives

using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

#endregion

namespace WebReports.UI.Controls
{
    public class SplitterPane : HtmlGenericControl
    {
        #region Private vars

        private bool visible = true;

        #endregion

        #region Public methods

        /// <summary>
        /// The tag argument is ignored; the element is always a div.
        /// </summary>
        public SplitterPane(string tag)
            : base("div")
        {
            this.Attributes["class"] = "wrSplitterPane";
            this.Attributes["runat"] = "server";
        }

        #endregion

        #region Public properties

        public string CssClass
        {
            set
            {
                // Appends instead of replacing: setting "left" gives "wrSplitterPane left", and
                // each further set adds another class.
                this.Attributes["class"] += " " + value;
            }
            get
            {
                return this.Attributes["class"];
            }
        }

        public bool Collapsed
        {
            set
            {
                // Hidden visibility keeps the pane's layout space, and false sets the style value
                // to an empty string.
                Style["visibility"] = value ? "hidden":"";
            }
            get
            {
                return Style["visibility"] == "hidden";
            }
        }

        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }

        #endregion
    }
}
