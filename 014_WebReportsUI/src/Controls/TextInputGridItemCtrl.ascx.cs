using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
    /// <summary>
    /// Text input cell for an editable grid.
    /// </summary>
    public class TextInputGridItemCtrl : CustomUserControl
    {
        private HtmlInputText textField = new HtmlInputText();
        private string idPrefix;

        /// <summary>
        /// Builds the control tree when the control is initialized.
        /// </summary>
        /// <param name="e">ASP.Net event parameter.</param>
        protected override void OnInit(EventArgs e)
        {
            // Called without children, so the input is built during init, early enough to take
            // part in postback loading.
            RenderControl(false);
            base.OnInit(e);
        }

        /// <summary>
        /// Text of the input field.
        /// </summary>
        public override string Value
        {
            get { return textField.Value; }
            set { textField.Value = value; }
        }

        public string IdPrefix
        {
            get { return idPrefix; }
            set { idPrefix = value; }
        }

        /// <summary>
        /// Rebuilds the control tree, using the id prefix to name the input field.
        /// </summary>
        public void RenderControl()
        {
            RenderControl(true);
        }

        protected override void RenderControl(bool renderChildren)
        {
            // Clearing first keeps repeated calls from stacking wrappers. The same textField
            // instance is reattached each time, so its value survives.
            Controls.Clear();

            HtmlGenericControl editableWrapper = new HtmlGenericControl("div");
            this.Controls.Add(editableWrapper);

            editableWrapper.ID = "EditableWrapper";
            editableWrapper.Attributes["class"] = "wrTextInputGridItemContainer";
            editableWrapper.Attributes["runat"] = "server";

            editableWrapper.Controls.Add(textField);
            // With a null or empty IdPrefix the ID becomes "_TextField". Changing the prefix needs
            // a rebuild through RenderControl() to take effect.
            textField.ID = String.Format("{0}_TextField", idPrefix);
            textField.Attributes["class"] = "wrTextInputGridItem";
            textField.Attributes["runat"] = "server";
        }
    }
}
