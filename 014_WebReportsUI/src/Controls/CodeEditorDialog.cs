/*
 * Builds the server-code editor dialog for an AJAX request. LoadCallback loads the control, gives
 * it the session's page info, caller id and caller type, and renders it. While it renders,
 * Page_Load registers the editor scripts and loads the stored code of the matching server event or
 * action event into the editor. PageInfo must be set before Page_Load runs, because Page_Load
 * reads the setup data from it.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using NodaTime;
using Newtonsoft.Json;

using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Theme;

namespace WebReports.UI.Controls
{
	/// <summary>
	/// Renders a dialog for editing the server code of server events and action events.
	/// </summary>
	public class CodeEditorDialog : UserControl
	{
		protected HtmlGenericControl MainDiv;
		protected CodeEditorCtrl CodeEditor;

		private PageInfo pageInfo;
		private int callerId;
		private CallingCtrlType callerType;
		
		protected void Page_Load(object sender, EventArgs e)
		{
			UIUtilities.RegisterJavascriptResource(this, new string[]{"CodeEditorCtrl", "CodeEditorDialog"});

			if (callerType == CallingCtrlType.ServerEvent)
			{
				// A negative id leaves the editor's code unset, and the same holds in the
				// action-event branch below.
				if (callerId >= 0)
				{
					CodeEditor.ServerCode = pageInfo.SetupData.ServerEvents.GetItem(callerId).ServerCode;
				}
			}
			else if (callerType == CallingCtrlType.ActionEvent)
			{
				if (callerId >= 0)
				{
					CodeEditor.ServerCode = pageInfo.SetupData.ActionEvents.GetItem(callerId).ServerCode;
				}
			}
		}
		
		public PageInfo PageInfo
		{
			set 
			{ 
				pageInfo = value;
				CodeEditor.Initialize(value);
			}
		}

		public int CallerId
		{
			set { callerId = value; }
		}

		public CallingCtrlType CallerType
		{
			set { callerType = value; }
		}

		[Ajax.AjaxMethod(Ajax.AjaxSessionStateRequirement.ReadWrite)]
		public static ResponseContent LoadCallback(int id, string callerTypeStr)
		{
			PageInfo info = SessionVar.GetPageInfo();
			
			ControlLoader ctrl = new ControlLoader(info);
			ctrl.LoadControl("CodeEditorDialog");

			CodeEditorDialog codeEditorDialog = (CodeEditorDialog)ctrl.UserControl;

			codeEditorDialog.PageInfo = info;
			codeEditorDialog.CallerId = id;
			// Enum.Parse throws when the string names no CallingCtrlType member. It also accepts a
			// numeric string.
			codeEditorDialog.CallerType = (CallingCtrlType)Enum.Parse(typeof(CallingCtrlType), callerTypeStr);

			return ctrl.Render("CodeEditorDialog");
		}
	}
}
