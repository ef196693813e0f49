/*
 * Provides the Ajax callbacks fired when the user confirms the filters or parameters dialog. Each
 * static entry point gets the session's PageInfo, wraps it in a ServerEvents instance, and loads
 * the report from the client's data string. It creates an ExecuteReport with the submitted
 * parameter and filter values. ExecuteDialogEvent then fires the matching server event defined on
 * pageInfo.Report. The result carries the handler's message, turned into localized text, and the
 * report's client-side data after the handler ran.
 */
using WebReports.Api.Common;
using WebReports.Api.Execute;
using WebReports.Api.Programmability;
using WebReports.Api.Reports;
using WebReports.Ajax;
using WebReports.UI.Client;

namespace WebReports.UI.Callbacks
{
    #region ServerEvents main class

    public class ServerEvents
    {
        private PageInfo pageInfo;

        public ServerEvents(PageInfo pageInfo)
        {
            this.pageInfo = pageInfo;
        }

        /// <summary>
        /// Used to load a report from a data string.
        /// </summary>
        private void LoadReport(string reportData, string filterStr, ClientParameterValueList parameters)
        {
            // Takes the filters as one string, unlike the public overload below, which takes a
            // ClientFilterValueList. Parameter values are saved through pageInfo, or passed as
            // null when none are sent.
            Report report = pageInfo.ReportObjectFactory.LoadFromData(reportData);
            new ExecuteReport(pageInfo, report, report.ExportType
                , (parameters == null ? null : parameters.Save(pageInfo))
                , filterStr
            );
        }

        public void LoadReport(string reportData, ClientParameterValueList parameters, ClientFilterValueList filters)
        {
            // Loads the report from its data string and creates an ExecuteReport with the report's
            // own export type and the saved parameter and filter values.
            Report report = pageInfo.ReportObjectFactory.LoadFromData(reportData);
            new ExecuteReport(pageInfo, report, report.ExportType
                , (parameters == null ? null : parameters.Save(pageInfo))
                , (filters == null ? null : filters.Save(pageInfo))
            );
        }

        public ExecuteDialogEventReturnData ExecuteDialogEvent(ServerEventType eventType, params object[] param)
        {
            // Fire the event if defined
            ExecuteDialogEventReturnData returnData = new ExecuteDialogEventReturnData();

            // Nothing runs when the report defines no handler for this event; the caller then gets
            // both fields null.
            if (pageInfo.Report.ServerEvents.IsEventDefined(eventType))
            {
                returnData.UserMessage = pageInfo.Report.ServerEvents.Execute(eventType, null, param) as string;
                // Taken after the handler ran, so it reflects any changes the handler made to the
                // report.
                returnData.ReportData = pageInfo.Report.GetClientSideData();

                if (!string.IsNullOrWhiteSpace(returnData.UserMessage))
                {
                    pageInfo.LoadLanguageDict();
                    // A non-blank message is treated as a language dictionary key and replaced by
                    // that entry's Html, which is why the dictionary is loaded just before.
                    returnData.UserMessage = pageInfo.LanguageDict.GetInfo(returnData.UserMessage).Html;
                }
            }

            return returnData;
        }

        #region OnOkSimpleFiltersDialog()
        [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
        public static ExecuteDialogEventReturnData OnOkSimpleFiltersDialog(string reportData, WebReports.UI.Client.ClientFilterValueList filters, WebReports.UI.Client.ClientParameterValueList parameters)
        {
            // Initialize the page info and server events
            PageInfo pageInfo = SessionVar.GetPageInfo();
            ServerEvents serverEvents = new ServerEvents(pageInfo);
            // Uses the filter-list overload; the simple dialog still fires the same
            // OnOkFiltersDialog event as the filter-string dialog.
            serverEvents.LoadReport(reportData, parameters, filters);

            // Execute event handler
            return serverEvents.ExecuteDialogEvent(ServerEventType.OnOkFiltersDialog);
        }
        #endregion

        #region OnOkFiltersDialog()
        [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
        public static ExecuteDialogEventReturnData OnOkFiltersDialog(string reportData, string filterStr, WebReports.UI.Client.ClientParameterValueList parameters)
        {
            // Initialize the page info and server events
            PageInfo pageInfo = SessionVar.GetPageInfo();
            ServerEvents serverEvents = new ServerEvents(pageInfo);

            serverEvents.LoadReport(reportData, filterStr, parameters);

            // Execute event handler
            return serverEvents.ExecuteDialogEvent(ServerEventType.OnOkFiltersDialog);
        }
        #endregion

        #region OnOkParametersDialog()
        [AjaxMethod(AjaxSessionStateRequirement.ReadOnly)]
        public static ExecuteDialogEventReturnData OnOkParametersDialog(string reportData, ClientParameterValueList parameters)
        {
            // Initialize the page info and server events
            PageInfo pageInfo = SessionVar.GetPageInfo();
            ServerEvents serverEvents = new ServerEvents(pageInfo);

            // Passes null as the filter, so only parameter values are applied before the event
            // fires.
            serverEvents.LoadReport(reportData, null, parameters);

            // Execute event handler
            return serverEvents.ExecuteDialogEvent(ServerEventType.OnOkParametersDialog);
        }
        #endregion
    }
    #endregion

    #region ExecuteDialogEventReturnData

    /// <summary>
    /// UserMessage is null when no handler ran or the handler returned no string.
    /// </summary>
    public class ExecuteDialogEventReturnData
    {
        public string UserMessage;
        public string ReportData;
    }
    #endregion
}
