/*
 * Sets up the style tab for a report textbox. It registers the scripts for this control and its
 * font drop-down, fills the style-scope drop-down with localized comparison choices, and passes
 * PageInfo to the font-size and background-color children. PageInfo must be set before Page_Load,
 * which reads its language dictionary.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using WebReports.Api.Common;

namespace WebReports.UI.Controls
{
	/// <summary>
	/// The use control for the style (style.ascx).  It allows a user to design a 
	/// Style tab for a textbox within a report.
	/// </summary>
	public partial class StyleCtrl : System.Web.UI.UserControl
	{
		private const int FontSizeWidth = 45;
		private const int ControlFontSize = 8;
		protected HtmlGenericControl StyleExtraArea;
		
		protected HtmlSelect StyleScope;
		private bool isShowNewReport = true;

		protected HtmlImage HtmlViewerStyleFilterBtn;

		protected FontDropDownCtrl FontNameList;
		protected ModernColorChooser ForegroundColorCtrl;
		protected ModernColorChooser BackgroundColorCtrl;
		protected NumericEditCtrl FontSize;

		private PageInfo pageInfo;

		protected void Page_Load(object sender, EventArgs e)
		{
			UIUtilities.RegisterJavascriptResource(this, new string[] {"StyleCtrl", "FontDropDownCtrl"});

			// Items are added only while the list is empty, so items declared in markup, or from
			// an earlier pass, are never duplicated.
			if (StyleScope.Items.Count == 0)
			{
				StyleScope.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("HtmlViewerStyleScopeAll").Html, "all"));
				StyleScope.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("HtmlViewerStyleScopeEqual").Html, "equal"));
				StyleScope.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("HtmlViewerStyleScopeNotEqual").Html, "notequal"));
				StyleScope.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("HtmlViewerStyleScopeGreater").Html, "greaterthan"));
				StyleScope.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("HtmlViewerStyleScopeGreaterEqual").Html, "greaterthanequal"));
				StyleScope.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("HtmlViewerStyleScopeLess").Html, "lessthan"));
				StyleScope.Items.Add(new ListItem(pageInfo.LanguageDict.GetInfo("HtmlViewerStyleScopeLessEqual").Html, "lessthanequal"));
			}
		}

		/// <summary>
		/// Forwards the value to FontSize and BackgroundColorCtrl only; ForegroundColorCtrl and
		/// FontNameList are not given it here.
		/// </summary>
		public PageInfo PageInfo
		{
			set
			{
				pageInfo = value;
				FontSize.PageInfo = value;
				BackgroundColorCtrl.PageInfo = value;
			}
		}

		public bool IsShowNewReport
		{
			set
			{
				isShowNewReport = value;
			}
		}
	}
}
