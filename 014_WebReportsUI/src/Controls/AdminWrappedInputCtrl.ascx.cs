/*
 * Wraps a text input in two divs and, on load, applies the offset, classes and no-trim flag chosen
 * by the page.
 */
using WebReports.Api.Common;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace WebReports.UI.Controls {
    public class AdminWrappedInputCtrl : System.Web.UI.UserControl {
        private string cssClass;
        /// <summary>
        /// Becomes the inner div's CSS right offset in Page_Load unless CssRight is set.
        /// </summary>
        private string cssRight = "5px";
        private bool noTrimWhitespace = false;
        protected HtmlGenericControl WrappedOuterDiv;
        protected HtmlGenericControl WrappedInnerDiv;
        protected HtmlInputText WrappedInput;

        protected void Page_Load(object sender, EventArgs e) {
            WrappedInnerDiv.Style["right"] = cssRight;
            // Classes are appended after any from the markup, separated by a space.
            WrappedOuterDiv.Attributes["class"] = WrappedOuterDiv.Attributes["class"] + " " + cssClass;
            WrappedInput.Attributes["class"] = WrappedInput.Attributes["class"] + " " + InputCssClass;
            if (noTrimWhitespace) {
                WrappedInput.Attributes["data-notrim"] = "1";
            }
        }

        public string CssClass { set { this.cssClass = value; } }
        public string InputCssClass;
        public string CssRight { set { this.cssRight = value; } }

        public string Value {
            get { return WrappedInput.Value; }
            set { WrappedInput.Value = value; }
        }

        public string Placeholder {
            get { return WrappedInput.Attributes["placeholder"]; }
            set { WrappedInput.Attributes["placeholder"] = value; }
        }

        /// <summary>
        /// Any assigned value, even false, turns no-trim on; the value itself is ignored.
        /// </summary>
        public string NoTrim {
            set { noTrimWhitespace = true; }
        }
        #region Render
        #endregion
    }

}
