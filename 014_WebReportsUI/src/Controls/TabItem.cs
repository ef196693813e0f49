/*
 * A div standing for one tab, which holds the tab's name, lookup key, image, selection flag and
 * tab class as plain properties and keeps the content class in the element's own class attribute.
 */
#region Use directives

using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

#endregion

namespace WebReports.UI.Controls
{
    public class TabItem : HtmlGenericControl
    {
        #region Private vars

        private string name = "";
        /// <summary>
        /// Name and Key start as empty strings rather than null, so a key lookup on an untouched
        /// tab compares against an empty string.
        /// </summary>
        private string key = "";

        private string imageName;
        private string tabCssClass;

        private bool selected = false;

        #endregion

        #region Public Methodss

        /// <summary>
        /// The tag argument is ignored; the element is always a div.
        /// </summary>
        public TabItem(string tag)
            : base("div")
        {
        }

        #endregion

        #region Public properties

        public string Name
        {
            set { name = value; }
            get { return name; }
        }

        public string Key
        {
            set { key = value; }
            get { return key; }
        }

        public string ImageName
        {
            set { imageName = value; }
            get { return imageName; }
        }

        public bool Selected
        {
            set { selected = value; }
            get { return selected; }
        }

        public string TabCssClass
        {
            set { tabCssClass = value; }
            get { return tabCssClass; }
        }

        public string ContentCssClass
        {
            // Replaces the whole class attribute, unlike SplitterPane's CssClass, which appends.
            set { Attributes["class"] = value; }
            get { return Attributes["class"]; }
        }

        #endregion
    }
}
