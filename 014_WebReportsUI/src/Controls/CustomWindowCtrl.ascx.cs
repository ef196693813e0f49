/*
 * Renders a full-size, borderless iframe whose URL is carried in a data-src attribute, after
 * registering the script named by ScriptName. Src and ScriptName are write-only and must be set
 * before Page_Load, which does both steps.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
	public class CustomWindowCtrl : System.Web.UI.UserControl
	{
		private string src;
		public string Src
		{
			set { src = value; }
		}

		private string scriptName;
		public string ScriptName
		{
			set { scriptName = value; }
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			UIUtilities.RegisterJavascriptResource(this, scriptName);
			RenderControl();
		}

		public void RenderControl()
		{
			// Clearing first means a second call to RenderControl replaces the iframe instead of
			// adding another one.
			this.Controls.Clear();

			HtmlGenericControl iframe = new HtmlGenericControl("iframe");
			iframe.ID = "wrCustomIframe";
			iframe.Style["height"] = "100%";
			iframe.Style["width"] = "100%";
			iframe.Style["border"] = "0";
			iframe.Style["overflow"] = "hidden";

			iframe.Attributes["frameborder"] = "0";
			iframe.Attributes["framespacing"] = "0";
			// data-src is not a loading attribute in HTML, so the frame does not load this URL
			// from the markup alone.
			iframe.Attributes["data-src"] = src;
			this.Controls.Add(iframe);
		}
	}
}
