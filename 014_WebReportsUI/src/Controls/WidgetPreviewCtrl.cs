/*
 * Preview container whose script is registered on load and which can take one extra CSS class.
 */
using System;
using System.Web.UI.HtmlControls;

namespace WebReports.UI.Controls
{
	public class WidgetPreviewCtrl : System.Web.UI.UserControl
	{
        public String CssClass;

        protected HtmlGenericControl WidgetPreviewContainer;

        protected void Page_Load(object sender, EventArgs e)
        {
            UIUtilities.RegisterJavascriptResource(this, "WidgetPreviewCtrl");
            // The class is appended after a space, so an existing "a" and CssClass "b" give "a b".
            if (CssClass != null)
            {
                var attr = WidgetPreviewContainer.Attributes;
                attr["class"] = attr["class"] + " " + CssClass;
            }
        }
	}
}
