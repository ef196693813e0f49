/*
 * Wraps a password input that is always marked no-trim and can be filled, retyped or given a
 * masked placeholder.
 */
using WebReports.Api.Common;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace WebReports.UI.Controls {
    public class AdminWrappedPasswordCtrl : System.Web.UI.UserControl {
        protected HtmlGenericControl WrappedInnerDiv;
        protected HtmlInputPassword WrappedInput;

        protected void Page_Load(object sender, EventArgs e) {
            WrappedInput.Attributes["data-notrim"] = "1";
        }

        /// <summary>
        /// The setter switches the input to text, assigns the value, then switches back to
        /// password, so afterwards the type is password whatever Type set earlier.
        /// </summary>
        public string Value { get { return WrappedInput.Value; } set { WrappedInput.Attributes["type"] = "text"; WrappedInput.Value = value; WrappedInput.Attributes["type"] = "password"; } }

        public string Type {
            set { WrappedInput.Attributes["type"] = value; }
        }

        public void SetPlaceholder() {
            WrappedInput.Attributes["placeholder"] = "******";
        }
        #region Render
        #endregion
    }

}
