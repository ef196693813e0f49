/*
 * Renders a fixed dialog as one block of markup and script. The script defines the OK and Cancel
 * handlers, then on load reads the parent's filter data and data objects and asks for the window
 * to be shown. OK sends back an array holding one one-of filter on a first-name column with two
 * fixed values.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports;

namespace ASP
{
	/// <summary>
	/// Sample dialog whose whole output is one literal block of markup and script, sending back a
	/// fixed filter on OK. The compiled form of 014's CustomFilterWindow.
	/// </summary>
	public class customfilterwindow_ascx : WebReports.UI.Controls.CustomFilterWindow
	{
		protected override void FrameworkInitialize()
		{
			base.FrameworkInitialize();
			EnableViewState = false;

			// The script's top-level statements run as the browser parses the block, after the
			// handlers are assigned, so the buttons' onclick targets already exist when the window
			// is shown.
			Controls.Add(new LiteralControl(
				"\r\n<span>Hello Custom Filter Dialog</span>\r\n" +
				"<input type=\"button\" value=\"Ok\" onclick=\"OnOk();\" />\r\n" +
				"<input type=\"button\" value=\"Cancel\" onclick=\"OnCancel();\" />\r\n" +
				"<script type=\"text/javascript\">\r\n" +
				"\tOnOk = function()\r\n" +
				"\t{\r\n" +
				"\t\t// create array of wrReportFilter objects to send back to parent\r\n" +
				"\t\tvar filters = new Array();\r\n" +
				"\t\tvar filter = new wrReportFilter();\r\n" +
				"\t\tfilter.Name = \"Employee.First Name\";\r\n" +
				"\t\tfilter.Operator = wrFilterOperator.OneOf;\r\n" +
				"\t\tfilter.Values.push(\"Anna\");\r\n" +
				"\t\tfilter.Values.push(\"Mark\");\r\n" +
				"\t\tfilters.push(filter);\r\n" +
				"\t\twrSetFilterWindowData(filters);  // also continues execution\r\n" +
				"\t}\r\n" +
				"\tOnCancel = function()\r\n" +
				"\t{\r\n" +
				"\t\twrCancelFilterWindow();\r\n" +
				"\t}\r\n" +
				"\t// initialize custom window with values from the parent\r\n" +
				"\tvar filters = wrGetFilterWindowData();\r\n" +
				"\tvar dataObjects = wrGetFilterWindowDataObjects();\r\n" +
				"\twrShowFilterWindow();\r\n" +
				"</script> \r\n"));
		}
	}

}
