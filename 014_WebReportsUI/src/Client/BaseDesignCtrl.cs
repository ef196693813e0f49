/*
 * Loads a saved report for the designer and returns the rendered designer control together with
 * the data the client needs to start editing it. LoadCallback fetches the report from the API or
 * from the repository. It rejects the report when edit or read-only rules forbid access, writes an
 * audit entry, then picks a designer control by report type. Each branch initializes the control,
 * renders it through a ControlLoader and attaches a DesignLoadCallbackData built by the
 * constructor that matches that report type. When the report has validation errors,
 * AddValidationErrorsToCallbackData renders a separate errors control and stores its markup and
 * title on the same callback data.
 */
using System.Collections.Generic;
using System.Web.UI;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Composite.Chained;
using WebReports.Api.Composite.Dashboard;
using WebReports.Api.ExpressView;
using WebReports.Api.Reports;
using WebReports.Api.Widgets;
using WebReports.UI.Controls;
using Parameter = WebReports.Api.Common.Parameter;

namespace WebReports.UI.Client
{
public abstract class BaseDesignCtrl: BaseCtrl
{
	/// <summary>
	/// Payload sent to the client alongside the designer markup. Which fields are filled depends on
	/// the constructor: only the first fills widgetParcels, SystemParameters and
	/// ReportLevelParameters, while the other three leave those null and set reportData to null.
	/// The two reportErrors fields stay null unless AddValidationErrorsToCallbackData fills them.
	/// </summary>
	public class DesignLoadCallbackData
	{
		public string reportData;
		public string reportType;
		public string reportErrorsCtrlHtml;
		public string reportErrorsTitle;
		public ClientReportInfo reportInfo;
		public object report;
		public WidgetParcel[] widgetParcels;
		public string udfData;
		public List<ClientReportLevelParameter> SystemParameters;
		public List<ClientReportLevelParameter> ReportLevelParameters;

		/// <summary>
		/// Used for advanced and express reports. Everything is read from pageInfo.Report rather
		/// than from a passed report object, so the data reflects whichever report pageInfo
		/// currently holds.
		/// </summary>
		public DesignLoadCallbackData(PageInfo pageInfo, string udfData)
		{
			// Get the report level envrionment variables
			reportData = pageInfo.Report.GetClientSideData();
			// Only express reports get a client-side report object here; for other types the
			// report field stays null.
			if (pageInfo.Report.ReportType == wrReportType.ExpressReport)
			{
				report = ClientExpressReport.Load(pageInfo);
			}
					
			reportInfo = ClientReportInfo.Load(pageInfo, pageInfo.Report);
			reportType = ClientHelper.ReportTypeToString(pageInfo.Report.ReportType);
			// Sized to the widget count up front and filled index by index below, so parcel i
			// always matches widget i.
			widgetParcels = new WidgetParcel[pageInfo.Report.Widgets.Count];

			// System variables
			SystemParameters = new List<ClientReportLevelParameter>();
			// System parameters come from the setup data and carry their current Value, whereas
			// the report-level ones below carry SaveValue.
			foreach (Parameter parameter in pageInfo.SetupData.Parameters)
			{
				// The pageNumber parameter is kept out of the list sent to the designer.
				if (parameter.Id != "pageNumber")
				{
					SystemParameters.Add(new ClientReportLevelParameter(parameter.Id, (int)parameter.DataType, parameter.Value, parameter.Prompt, parameter.PromptText, parameter.IsHidden));
				}
			}

			// Report variables
			ReportLevelParameters = new List<ClientReportLevelParameter>();
			foreach (Parameter para in pageInfo.Report.Parameters)
			{
				ReportLevelParameters.Add(new ClientReportLevelParameter(para.Id, (int)para.DataType, para.SaveValue, para.Prompt, para.PromptText, para.IsHidden));
			}

			// Get the widgets
			for (int i = 0; i < pageInfo.Report.Widgets.Count; i++)
			{
				widgetParcels[i] = pageInfo.Report.Widgets[i].GetWidgetParcel(true, null, false);
			}

			// Save the udfData on the page (if any)
			this.udfData = udfData;
		}

        /// <summary>
        /// Dashboard variant: no parameter or widget lists, just the client dashboard object and
        /// the report info, with reportType set to a fixed string the client checks.
        /// </summary>
        public DesignLoadCallbackData(PageInfo pageInfo, DashboardReport report, string udfData)
		{
			// No report level environment variables
			reportData = null;

			// Get the dashboard report object
			this.report = new ClientDashboardReport(pageInfo, report);

            // Get the report data
            reportInfo = ClientReportInfo.Load(pageInfo, report);
            reportType = "dashboard";

			// Save the udfData on the page (if any)
			this.udfData = udfData;
		}

        /// <summary>
        /// Chained report variant, built the same way as the dashboard one but with a chained
        /// client object.
        /// </summary>
        public DesignLoadCallbackData(PageInfo pageInfo, ChainedReport report, string udfData)
		{
			// No report level environment variables
			reportData = null;

			// Get the chained report object
			this.report = new ClientChainedReport(pageInfo, report);

            // Get the report data
            reportInfo = ClientReportInfo.Load(pageInfo, report);
            reportType = "chained";

			// Save the udfData on the page (if any)
			this.udfData = udfData;
		}

        /// <summary>
        /// ExpressView variant; unlike the dashboard and chained ones, it builds its client object
        /// through a static Load.
        /// </summary>
        public DesignLoadCallbackData(PageInfo pageInfo, ExpressView report, string udfData)
		{
			// No report level environment variables
			reportData = null;

			// Get the ExpressView object
			this.report = ClientExpressView.Load(pageInfo, report);

			// Get the report data
			reportInfo = ClientReportInfo.Load(pageInfo, report);

			reportType = "expressview";

			// Save the udfData on the page (if any)
			this.udfData = udfData;
		}
	}

	/// <summary>
	/// Set by LoadCallback only on the advanced and simple designer path; the dashboard, chained
	/// and ExpressView branches leave it unset.
	/// </summary>
	public ReportObject ReportObj { get; set; }

    public bool IsApi { get; set; }

	/// <summary>
	/// Ajax entry point that opens a report in the designer, with read-only session access. It
	/// throws WrUserMessage when the report is missing or access rules fail, so nothing is rendered
	/// in those cases.
	/// </summary>
	[WebReports.Ajax.AjaxMethod(WebReports.Ajax.AjaxSessionStateRequirement.Read, false, false)]
	public static ResponseContent LoadCallback(string reportName, bool isApi, string udfData, bool designerReadOnlyMode)
	{
		// allowSessionEnd is passed as true. The returned PageInfo is shared by the loader, the
		// control and every callback data constructor below.
		PageInfo pageInfo = SessionVar.GetPageInfo(allowSessionEnd: true);
		using (PerfLog perfLog = new PerfLog("BaseDesignCtrl.LoadCallback", pageInfo, PerfLog.Level.Medium))
		{
			ControlLoader controlLoader = new ControlLoader(pageInfo);
			BaseDesignCtrl control;
			ResponseContent response;
			DesignLoadCallbackData callbackData;

			ReportObject reportObj;

            if (isApi)
            {
                reportObj = pageInfo.ReportObjectFactory.LoadFromApi(reportName);
            }
            else
            {
                reportObj = pageInfo.ReportObjectFactory.LoadFromRepository(reportName, false, udfData);
            }

			// Either loader can yield null; the requested name is put into the message.
			if (reportObj == null)
			{
				throw new WrUserMessage("ReportNotFoundMsg", reportName);
			}

			// A report that may not be edited is still allowed when the designer is opened in
			// read-only mode.
			if (!reportObj.IsEditAllowed && !designerReadOnlyMode)
			{
				throw new WrUserMessage("ReportAccessDeniedMsg");
			}

			// A read-only report passes only when it is an ExpressView and read-only mode was
			// requested. For example, a read-only dashboard is rejected even with
			// designerReadOnlyMode true, while a read-only ExpressView with the flag true goes on.
			if (reportObj.IsReadOnly && (!(reportObj is ExpressView) || !designerReadOnlyMode))
			{
				throw new WrUserMessage("ReportReadOnlyMsg");
			}

			// The audit entry is written only after every access check has passed.
			Utilities.SystemAuditMgr(pageInfo, AuditTransactionType.DesignReport, null);

			// Choose the correct designer control
			if (reportObj.ReportType == wrReportType.Dashboard)
			{
				DashboardReport dashReport = reportObj as DashboardReport;
				// Initialize runs before Render so the control has its PageInfo when the markup is
				// produced; the callback data is built only after rendering.
				control = (BaseDesignCtrl)controlLoader.LoadControl("DashboardDesignCtrl");
				control.Initialize(pageInfo);
				control.IsApi  = isApi;
				response = controlLoader.Render();
				callbackData = new DesignLoadCallbackData(pageInfo, dashReport, udfData);
				response.Data = callbackData;
				response.LanguageData.Html = UIUtilities.ConvertTextToHtml(reportObj.BaseName);
				response.LanguageData.Tooltip = reportObj.Name;
				response.ImageName = "TabDashboardSelected.png";

				// callbackData is already attached to response.Data as a reference, so the error
				// fields set here still reach the response.
				if (reportObj.ValidationErrors.Count > 0)
				{
					AddValidationErrorsToCallbackData(pageInfo, callbackData);
				}

				return response;
			}

			if (reportObj.ReportType == wrReportType.Chained)
			{
				ChainedReport chainReport = reportObj as ChainedReport;
				control = (BaseDesignCtrl)controlLoader.LoadControl("ChainedDesignCtrl");
				control.Initialize(pageInfo);
				control.IsApi = isApi;
				response = controlLoader.Render();
				callbackData = new DesignLoadCallbackData(pageInfo, chainReport, udfData);
				response.Data = callbackData;
				response.LanguageData.Html = UIUtilities.ConvertTextToHtml(reportObj.BaseName);
				response.LanguageData.Tooltip = reportObj.Name;
				response.ImageName = "TabChainedReportSelected.png";

				if (reportObj.ValidationErrors.Count > 0)
				{
					AddValidationErrorsToCallbackData(pageInfo, callbackData);
				}

				return response;
			}

			if (reportObj.ReportType == wrReportType.ExpressView)
			{
				ExpressView expView = reportObj as ExpressView;
				control = (BaseDesignCtrl)controlLoader.LoadControl("ExpressViewDesignCtrl");
                ((ExpressViewDesignCtrl)control).ReadOnlyMode = designerReadOnlyMode;
				control.Initialize(pageInfo);
				control.IsApi = isApi;
				response = controlLoader.Render();
				callbackData = new DesignLoadCallbackData(pageInfo, expView, udfData);
				response.Data = callbackData;
				response.LanguageData.Html = UIUtilities.ConvertTextToHtml(reportObj.BaseName);
				response.LanguageData.Tooltip = reportObj.Name;
				response.ImageName = "TabExpressViewSelected.png";

				if (reportObj.ValidationErrors.Count > 0)
				{
					AddValidationErrorsToCallbackData(pageInfo, callbackData);
				}

				return response;
			}
							   
            // AdvancedReport uses the full designer; every other type that reaches this point uses
            // SimpleDesignCtrl.
            if (reportObj.ReportType == wrReportType.AdvancedReport)
			{
				control = (BaseDesignCtrl)controlLoader.LoadControl("DesignCtrl");

				// This prevents a program error if the section breaks of the report are misaligned
				// because section level groups were changed. Although the design tab still won't load because
                // of the error, at least the user has the option of fixing it by mpdifying the report itself.
				((Report)reportObj).Sections.ValidateSectionBreaks();
			}
			else
			{
				control = (BaseDesignCtrl)controlLoader.LoadControl("SimpleDesignCtrl");
			}

			control.Initialize(pageInfo);
			control.ReportObj = reportObj;
			control.IsApi = isApi;
			response = controlLoader.Render();
			// This constructor reads from pageInfo.Report, not from reportObj.
			callbackData = new DesignLoadCallbackData(pageInfo, udfData);

			if (reportObj.ValidationErrors.Count > 0)
			{
				AddValidationErrorsToCallbackData(pageInfo, callbackData);
			}

			response.Data = callbackData;
			response.LanguageData.Html = UIUtilities.ConvertTextToHtml(reportObj.BaseName);
			response.LanguageData.Tooltip = reportObj.Name;
			// The tab icon follows the same split as the control choice above.
			if (reportObj.ReportType == wrReportType.AdvancedReport)
			{
				response.ImageName = "TabAdvancedReportSelected.png";
			}
			else
			{
				response.ImageName = "TabExpressReportSelected.png";
			}

			return response;
		}
	}

	/// <summary>
	/// Renders ReportErrorsCtrl with its own ControlLoader so its markup stays apart from the
	/// designer's, then stores that HTML and the localized title label on the callback data. The
	/// control is given only pageInfo, not the errors themselves.
	/// </summary>
	public static void AddValidationErrorsToCallbackData(PageInfo pageInfo, DesignLoadCallbackData callbackData)
	{
		ControlLoader errorsLoader = new ControlLoader(pageInfo);
		BaseCtrl errorsCtrl = (BaseCtrl)errorsLoader.LoadControl("ReportErrorsCtrl");
		errorsCtrl.Initialize(pageInfo);
		ResponseContent errorResponse = errorsLoader.Render();
		callbackData.reportErrorsCtrlHtml = errorResponse.Html;
		callbackData.reportErrorsTitle = errorsLoader.GetLanguageInfo("ReportErrorsTitleLbl").Html;
	}
}
}
