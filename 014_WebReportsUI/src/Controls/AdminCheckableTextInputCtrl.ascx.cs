/*
 * Wraps a text input with a checkmark image and an optional toggle button, adding a
 * caller-supplied CSS class to the wrapper. Value reads and writes the inner input directly.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
    public class AdminCheckableTextInputCtrl : System.Web.UI.UserControl
    {
        private PageInfo pageInfo;
        private string cssClass;
        protected HtmlGenericControl AdminCheckableWrapper;
        protected HtmlButton toggleConnStrBtn;
        protected AdminWrappedInputCtrl WrappedInputCtrl;
        protected HtmlImage CheckmarkBtn;

        protected void Page_Load(object sender, EventArgs e)
        {
            System.Web.UI.AttributeCollection attr = this.AdminCheckableWrapper.Attributes;
            // Appends rather than replaces: a wrapper class "a" with CssClass "b" becomes "a b".
            attr["class"] = attr["class"] + " " + this.cssClass;

            // The toggle button renders only when ObscureInput is true. An auto-property bool
            // defaults to false.
            this.toggleConnStrBtn.Visible = this.ObscureInput;
        }

        public string Value
        {
            get { return WrappedInputCtrl.Value; }
            set { WrappedInputCtrl.Value = value; }
        }

        public bool ObscureInput
        {
            get;
            set;
        }

        public string CssClass
        {
            set { this.cssClass = value; }
        }

        public PageInfo PageInfo
        {
            get { return pageInfo; }
            set { pageInfo = value; }
        }

    }
}
