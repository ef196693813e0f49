/*
 * Sets the process-wide TLS protocols from the SecurityProtocol app setting and starts logging
 * from ~/Config/log4net.config. When the LanvalinREST setting is true, it also registers MVC
 * areas, a global HandleErrorAttribute and the REST routes under RESTHelper.BaseUrl, then calls
 * WrRESTActionInvoker.ExtractAllActionInformation. All of this runs once in Application_Start, and
 * the other application and session events do nothing. Routes are tried in the order they are
 * added, so each specific path is registered before any broader pattern that would also match it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Configuration;
using System.Web.Mvc;
using System.Web.Routing;
using System.Security.AccessControl;
using WebReports.Api.Common;
using System.IO;
using System.Net;
using System.Configuration;
using WebReports.Rest;
using WebReports.Rest.Services;


namespace WebServiceApi
{
	public class Global : HttpApplication
	{
		protected void Application_Start(object sender, EventArgs e)
		{
            // Get SecurityProtocol from AppSettings
            if (ConfigurationManager.AppSettings["SecurityProtocol"] != null)
            {
                // Entries are comma-separated enum names, e.g. "Tls11, Tls12"; the loop below
                // trims the whitespace around each one.
                string[] securityProtocol = ConfigurationManager.AppSettings["SecurityProtocol"].Split(',');
                // The current value is replaced by SystemDefault (0) only when the first entry is
                // non-empty, so the ORs below build the set from scratch and "Tls11, Tls12" yields
                // Tls11 | Tls12. If the first entry is empty, the parsed values are ORed onto
                // whatever the process already had.
                if (securityProtocol.Length > 0 && !string.IsNullOrEmpty(securityProtocol[0]))
                {
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.SystemDefault;
                }

                foreach (string protocol in securityProtocol)
                {
                    string trimmedProtocol = protocol.Trim();
                    SecurityProtocolType type = SecurityProtocolType.SystemDefault;

                    // TryParse is case-sensitive here and also accepts numeric strings; entries
                    // that fail to parse are skipped without stopping startup.
                    if (Enum.TryParse<SecurityProtocolType>(trimmedProtocol, out type))
                    {
                        // Bitwise OR adds each valid entry to the set; because SystemDefault is 0,
                        // ORing it in changes nothing.
                        ServicePointManager.SecurityProtocol |= type;
                    }
                }
            }

            // WebReports Initializations
			Log.Initialize(new FileInfo(Server.MapPath("~/Config/log4net.config")));
		
            // Convert.ToBoolean accepts only "true" or "false" in any case, so any other non-null
            // value throws FormatException out of Application_Start. When the setting is missing
            // or false, no areas, filters or REST routes are registered.
            if ((ConfigurationManager.AppSettings["LanvalinREST"] != null) && Convert.ToBoolean(ConfigurationManager.AppSettings["LanvalinREST"]))
            {
                AreaRegistration.RegisterAllAreas();
                GlobalFilters.Filters.Add(new HandleErrorAttribute());

                // Routes are matched in registration order, and each name must be unique in
                // RouteTable.Routes or MapRoute throws. The defaults object supplies controller
                // and action because no URL segment carries them.
                RouteTable.Routes.MapRoute("Batch", RESTHelper.BaseUrl + "/Batch", new { controller = "Batch", action = "BatchHandler" });
                RouteTable.Routes.MapRoute("BulkEntities", RESTHelper.BaseUrl + "/Bulk/" + EntitiesController.ServiceName, new { controller = "Entities", action = "BulkHandler" });
                RouteTable.Routes.MapRoute("BulkJoins", RESTHelper.BaseUrl + "/Bulk/" + JoinsController.ServiceName, new { controller = "Joins", action = "BulkHandler" });
                RouteTable.Routes.MapRoute("BulkDataSources", RESTHelper.BaseUrl + "/Bulk/" + DataSourcesController.ServiceName, new { controller = "DataSources", action = "BulkHandler" });
                RouteTable.Routes.MapRoute("BulkParameters", RESTHelper.BaseUrl + "/Bulk/" + ParametersController.ServiceName, new { controller = "Parameters", action = "BulkHandler" });

                // The {sid} route needs exactly one extra segment, e.g. {ServiceName}/abc reaches
                // SessionHandlerID with sid = "abc"; the bare service URL falls through to the
                // next route.
                RouteTable.Routes.MapRoute("SessionsID", RESTHelper.BaseUrl + "/" + SessionsController.ServiceName + "/{sid}", new { controller = "Sessions", action = "SessionHandlerID" });
                RouteTable.Routes.MapRoute("Sessions", RESTHelper.BaseUrl + "/" + SessionsController.ServiceName, new { controller = "Sessions", action = "SessionHandler" });

                // The literal Rename route must precede the catch-all below, which would otherwise
                // take "Rename" as a folder path.
                RouteTable.Routes.MapRoute("FoldersRename", RESTHelper.BaseUrl + "/" + FoldersController.ServiceName + "/Rename", new { controller = "Folders", action = "FolderRenameHandler" });
                // {*pathFromRoot} captures the rest of the URL, slashes included, so a URL ending
                // in /A/B after the Folders segment arrives as pathFromRoot = "A/B".
                RouteTable.Routes.MapRoute("Folders", RESTHelper.BaseUrl + "/" + FoldersController.ServiceName + "/{*pathFromRoot}", new { controller = "Folders", action = "FolderHandler" });

                RouteTable.Routes.MapRoute("ReportsList", RESTHelper.BaseUrl + "/" + ReportsController.ServiceName + "/List", new { controller = "Reports", action = "ReportsListHandler" });
                RouteTable.Routes.MapRoute("ReportsExecute", RESTHelper.BaseUrl + "/" + ReportsController.ServiceName + "/Execute/{type}", new { controller = "Reports", action = "ReportsExecuteHandler" });

                // An {id} segment has no default, so it is required: the bare service URL does not
                // match the ID route and goes to the next, non-ID route.
                RouteTable.Routes.MapRoute("DataSourcesID", RESTHelper.BaseUrl + "/" + DataSourcesController.ServiceName + "/{id}", new { controller = "DataSources", action = "DSHandlerID" });
                RouteTable.Routes.MapRoute("DataSources", RESTHelper.BaseUrl + "/" + DataSourcesController.ServiceName, new { controller = "DataSources", action = "DSHandler" });
                RouteTable.Routes.MapRoute("JoinsID", RESTHelper.BaseUrl + "/" + JoinsController.ServiceName + "/{id}", new { controller = "Joins", action = "JoinsHandlerID" });
                RouteTable.Routes.MapRoute("Joins", RESTHelper.BaseUrl + "/" + JoinsController.ServiceName, new { controller = "Joins", action = "JoinsHandler" });
                // The Roles sub-resource routes have two segments after the service name, so they
                // cannot collide with RolesID; they are still listed ahead of it, keeping the
                // specific patterns first.
                RouteTable.Routes.MapRoute("RolesIDSettings", RESTHelper.BaseUrl + "/" + RolesController.ServiceName + "/{id}/Settings", new { controller = "Roles", action = "RolesHandlerIDSettings" });
                RouteTable.Routes.MapRoute("RolesIDEntities", RESTHelper.BaseUrl + "/" + RolesController.ServiceName + "/{id}/Entities", new { controller = "Roles", action = "RolesHandlerIDEntities" });
                RouteTable.Routes.MapRoute("RolesIDFolders", RESTHelper.BaseUrl + "/" + RolesController.ServiceName + "/{id}/Folders", new { controller = "Roles", action = "RolesHandlerIDFolders" });
                RouteTable.Routes.MapRoute("RolesIDDataObjectRows", RESTHelper.BaseUrl + "/" + RolesController.ServiceName + "/{id}/DataObjectRows", new { controller = "Roles", action = "RolesHandlerIDDataObjectRows" });
                RouteTable.Routes.MapRoute("RolesID", RESTHelper.BaseUrl + "/" + RolesController.ServiceName + "/{id}", new { controller = "Roles", action = "RolesHandlerID" });
                RouteTable.Routes.MapRoute("Roles", RESTHelper.BaseUrl + "/" + RolesController.ServiceName, new { controller = "Roles", action = "RolesHandler" });

                // Settings is registered before the catch-all SettingsProperty route so the bare
                // URL reaches SettingsHandler; any deeper path, slashes included, goes to
                // SettingsSpecificProperty as id.
                RouteTable.Routes.MapRoute("Settings", RESTHelper.BaseUrl + "/" + SettingsController.ServiceName, new { controller = "Settings", action = "SettingsHandler" });
                RouteTable.Routes.MapRoute("SettingsProperty", RESTHelper.BaseUrl + "/" + SettingsController.ServiceName + "/{*id}", new { controller = "Settings", action = "SettingsSpecificProperty" });

                RouteTable.Routes.MapRoute("ParamsID", RESTHelper.BaseUrl + "/" + ParametersController.ServiceName + "/{id}", new { controller = "Parameters", action = "ParamsHandlerID" });
                RouteTable.Routes.MapRoute("Params", RESTHelper.BaseUrl + "/" + ParametersController.ServiceName, new { controller = "Parameters", action = "ParamsHandler" });

                // The first entity segment is named cid when Fields follows and id otherwise, so
                // these handlers receive differently named route values.
                RouteTable.Routes.MapRoute("EntitiesIDFieldsFID", RESTHelper.BaseUrl + "/" + EntitiesController.ServiceName + "/{cid}/Fields/{fid}", new { controller = "Entities", action = "EntitiesHandlerIDFieldsFID" });
                RouteTable.Routes.MapRoute("EntitiesIDFields", RESTHelper.BaseUrl + "/" + EntitiesController.ServiceName + "/{cid}/Fields", new { controller = "Entities", action = "EntitiesHandlerIDFields" });
                RouteTable.Routes.MapRoute("EntitiesID", RESTHelper.BaseUrl + "/" + EntitiesController.ServiceName + "/{id}", new { controller = "Entities", action = "EntitiesHandlerID" });
                RouteTable.Routes.MapRoute("Entities", RESTHelper.BaseUrl + "/" + EntitiesController.ServiceName, new { controller = "Entities", action = "EntitiesHandler" });

                RouteTable.Routes.MapRoute("FunctionsID", RESTHelper.BaseUrl + "/" + FunctionsController.ServiceName + "/{id}", new { controller = "Functions", action = "FunctionsHandlerID" });
                RouteTable.Routes.MapRoute("Functions", RESTHelper.BaseUrl + "/" + FunctionsController.ServiceName, new { controller = "Functions", action = "FunctionsHandler" });

                RouteTable.Routes.MapRoute("ServerEventsID", RESTHelper.BaseUrl + "/" + ServerEventsController.ServiceName + "/{id}", new { controller = "ServerEvents", action = "ServerEventsHandlerID" });
                RouteTable.Routes.MapRoute("ServerEvents", RESTHelper.BaseUrl + "/" + ServerEventsController.ServiceName, new { controller = "ServerEvents", action = "ServerEventsHandler" });

                // Flush is a literal segment registered before {id}; if the order were reversed, a
                // Flush request would reach SchedulesHandlerID with id = "Flush".
                RouteTable.Routes.MapRoute("Schedules2Flush", RESTHelper.BaseUrl + "/" + SchedulesV2Controller.ServiceName + "/Flush", new { controller = "SchedulesV2", action = "SchedulesHandlerFlush" });
                RouteTable.Routes.MapRoute("Schedules2ID", RESTHelper.BaseUrl + "/" + SchedulesV2Controller.ServiceName + "/{id}", new { controller = "SchedulesV2", action = "SchedulesHandlerID" });
                RouteTable.Routes.MapRoute("Schedules2", RESTHelper.BaseUrl + "/" + SchedulesV2Controller.ServiceName, new { controller = "SchedulesV2", action = "SchedulesHandler" });

                // These V1 routes target the Schedules controller, while the routes above target
                // SchedulesV2. The two ServiceName values must differ, or the V2 routes, added
                // first, would catch the Flush, {id} and bare requests.
                RouteTable.Routes.MapRoute("SchedulesIDParameters", RESTHelper.BaseUrl + "/" + WebReports.Rest.Services.V1.SchedulesController.ServiceName + "/{id}/Parameters", new { controller = "Schedules", action = "SchedulesHandlerIDParameters" });
                RouteTable.Routes.MapRoute("SchedulesIDFilters", RESTHelper.BaseUrl + "/" + WebReports.Rest.Services.V1.SchedulesController.ServiceName + "/{id}/Filters", new { controller = "Schedules", action = "SchedulesHandlerIDFilters" });
                RouteTable.Routes.MapRoute("SchedulesFlush", RESTHelper.BaseUrl + "/" + WebReports.Rest.Services.V1.SchedulesController.ServiceName + "/Flush", new { controller = "Schedules", action = "SchedulesHandlerFlush" });
                RouteTable.Routes.MapRoute("SchedulesID", RESTHelper.BaseUrl + "/" + WebReports.Rest.Services.V1.SchedulesController.ServiceName + "/{id}", new { controller = "Schedules", action = "SchedulesHandlerID" });
                RouteTable.Routes.MapRoute("Schedules", RESTHelper.BaseUrl + "/" + WebReports.Rest.Services.V1.SchedulesController.ServiceName, new { controller = "Schedules", action = "SchedulesHandler" });
                RouteTable.Routes.MapRoute("WSDL", RESTHelper.BaseUrl + "/wsdl", new { controller = "wsdl", action = "printWSDL" });

                // Called only when the REST block is enabled, and only after every route is in
                // place.
                WrRESTActionInvoker.ExtractAllActionInformation();

            }
		}

		/// <summary>
		/// The remaining session, request, error and shutdown handlers are empty, so requests go
		/// straight to routing and MVC with no application-level hook.
		/// </summary>
		protected void Session_Start(object sender, EventArgs e)
		{
		}

		protected void Application_BeginRequest(object sender, EventArgs e)
		{

		}

		protected void Application_AuthenticateRequest(object sender, EventArgs e)
		{
		}

		protected void Application_Error(object sender, EventArgs e)
		{

		}

		protected void Session_End(object sender, EventArgs e)
		{

		}

		protected void Application_End(object sender, EventArgs e)
		{

		}
    }
}
