/*
 * Static entry points that let a web service read and change settings of report-engine Api
 * objects, each named by a string id. Every public operation goes through GetApiObject, which on
 * its first call reads the application path and the logging and error flags from WebReportsApi.xml
 * in the site's Config folder, then builds a new Api, returns one cached in ApiDict, or loads one
 * by id. Setters change the object and persist it with SaveData(false) before returning. Failures
 * go to ThrowException, which logs through WriteLog and rethrows only when configured to;
 * otherwise the method returns null or false. BatchCall runs a list of reflective calls against
 * one Api that is kept in ApiDict for the length of the batch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WebReports.Api.Common;
using WebReports.Api;
using System.Reflection;

namespace WebServiceApi
{
    public class WsApi
    {
        /// <summary>
        /// Creates a fresh Api from the given configuration file path and saves it at once; the
        /// string returned by SaveData is passed back unchanged. The error flags are only known
        /// after WebReportsApi.xml has been read, so with the default field values a failure while
        /// reading that file is neither logged nor rethrown, and the result is null.
        /// </summary>
        public static string Initialize(string configFn)
        {
            try
            {
                WebReports.Api.Api api = GetApiObject(configFn, null, true);
                return api.SaveData(false);
            }
            catch (Exception ex)
            {
                ThrowException(ex); // throws an exception if set to (mis-use of the "if")
            }
            // Reached only when ThrowException logged the error without throwing.
            return null;
        }

        /// <summary>
        /// Loads the Api by id, sets its action from the integer code, its default folder and its
        /// tab visibility, then saves. The integer is cast straight to wrApiAction, so a number
        /// with no named member is stored as it is rather than rejected. Returns true after the
        /// save, or false when an error was logged and not rethrown.
        /// </summary>
        public static bool SetAction(string apiId, int action, string defaultFolderName, bool showTabs)
        {
            try
            {
                global::WebReports.Api.Api api = GetApiObject(apiId);
                api.Action = (wrApiAction)action;
                api.DefaultFolderName = defaultFolderName;
                api.ShowTabs = showTabs;
                api.SaveData(false);
                return true;
            }
            catch (Exception ex)
            {
                ThrowException(ex); // throws an exception if set to (mis-use of the "if")
                return false;
            }
        }


        /// <summary>
        /// Same load, set and save sequence as SetAction, applied to DefaultReportName only.
        /// </summary>
        public static bool SetDefaultReportName(string apiId, string defaultReportName)
        {
            try
            {
                global::WebReports.Api.Api api = GetApiObject(apiId);
                api.DefaultReportName = defaultReportName;
                api.SaveData(false);
                return true;
            }
            catch (Exception ex)
            {
                ThrowException(ex); // throws an exception if set to (mis-use of the "if")
                return false;
            }
        }


        /// <summary>
        /// Read-only: asks the Api for its URL parameter string for the optional page name, with
        /// error detail when requested, and saves nothing. Returns null when an error was logged
        /// but not rethrown.
        /// </summary>
        public static string GetUrlParamString(string apiId, string webPageName = null, bool showErrorDetail = false)
        {
            try
            {
                global::WebReports.Api.Api api = GetApiObject(apiId);
                return api.GetUrlParamString(webPageName, showErrorDetail);
            }
            catch (Exception ex)
            {
                ThrowException(ex); // throws an exception if set to (mis-use of the "if")
            }
            return null;
        }


        // Retrieves the API key
        public static string GetApiKey(string apiId)
        {
            try
            {
                global::WebReports.Api.Api api = GetApiObject(apiId);
                // Read-only like GetUrlParamString; the key comes from the Api object and nothing
                // is saved.
                return api.GetApiKey();
            }
            catch (Exception ex)
            {
                ThrowException(ex); // throws an exception if set to (mis-use of the "if")
            }
            return null;
        }






        /// <summary>
        /// Shorthand for the usual lookup by id with no configuration file and no initialization,
        /// so the result comes from ApiDict or is loaded by id.
        /// </summary>
        public static global::WebReports.Api.Api GetApiObject( string apiId )
        {
            return GetApiObject(null, apiId, false);
        }

        /// <summary>
        /// Resolves an Api in three ways, checked in this order. When isInitialize is true, a new
        /// one is built from AppPath and configFn and apiId is ignored. Otherwise an entry already
        /// in ApiDict is returned as the same instance, which is how calls inside one BatchCall
        /// share one in-memory object. Otherwise a new Api is loaded from AppPath using apiId.
        /// Every path first makes sure the shared settings have been read.
        /// </summary>
        public static global::WebReports.Api.Api GetApiObject(string configFn, string apiId, bool isInitialize)
        {
            // AppPath doubles as the loaded-once marker: while it is null the settings file is
            // read, and later calls reuse the static values. This needs a live HTTP request,
            // because the Config folder is located through HttpContext.Current.Server.MapPath.
            if (AppPath == null)
            { // if first time user, get initial values from config file
                string apiConfigFile = Path.Combine(System.Web.HttpContext.Current.Server.MapPath("~/Config"), "WebReportsApi.xml");
                System.Data.DataSet ds = new System.Data.DataSet();
                ds.ReadXml(apiConfigFile);
                // Only the first row of the webreportsapi table is used, and it must supply
                // apppath, writelog and throwexceptiononerror. Convert.ToBoolean accepts the text
                // true or false in any letter case; any other text throws FormatException.
                System.Data.DataRow dr = ds.Tables["webreportsapi"].Rows[0];
                AppPath = dr["apppath"].ToString();
                IsWriteLog = Convert.ToBoolean(dr["writelog"]);
                IsThrowExceptionOnError = Convert.ToBoolean(dr["throwexceptiononerror"]);
            }

            global::WebReports.Api.Api api = null;
            // Initialization bypasses the cache, and the new object is not added to ApiDict here;
            // BatchCall registers it itself.
            if (isInitialize)
            {
                api = new global::WebReports.Api.Api(AppPath, configFn, null, true);
            }
            else if (ApiDict.ContainsKey(apiId))
            {
                // Entries exist only while a BatchCall is running, and returning the same instance
                // means every call in that batch changes one object.
                api = ApiDict[apiId];
            }
            else
            {
                // An empty id that is not in the cache is rejected here with its own message
                // instead of being passed to the loader.
                if (string.IsNullOrEmpty(apiId))
                {
                    throw new Exception("apiId is null or empty");
                }
                // A blank Api is created and then filled by LoadFromWebServiceApi from AppPath and
                // the id.
                api = new global::WebReports.Api.Api();
                api.LoadFromWebServiceApi(AppPath, apiId);
            }
            // Final guard, so callers can use the result without checking it for null.
            if (api == null)
            {
                throw new Exception("WsApi.GetApiObject: api is null");
            }

            return api;
        }



        // General
        public static bool SetGeneralProperties(string apiId, string[] propertyNames, string[] propertyValues)
        {
            // The two arrays are paired by index, so their lengths must match. This check runs
            // outside any try block, so a mismatch always reaches the caller whatever
            // IsThrowExceptionOnError says, and nothing has been changed when it does.
            if (propertyNames.Length != propertyValues.Length)
            {
                throw new Exception("SetGeneralProperties: number of properties doesn't match number of values");
            }


            // Each pair goes through SetGeneralProperty, which loads and saves the Api once per
            // property: names [dbtimeout, showgrid] with values [30, true] mean two loads and two
            // saves. The per-pair results are discarded, so true comes back even when a pair
            // failed and was only logged. With rethrowing on, a failing pair stops the loop, and
            // the pairs before it stay saved.
            for (int i = 0; i < propertyNames.Length; i++)
            {
                SetGeneralProperty(apiId, propertyNames[i], propertyValues[i]);
            }

            return true;

        }


        /// <summary>
        /// Changes one setting chosen by an exact, case-sensitive key, then saves the Api. Values
        /// arrive as text and are converted per setting: Boolean.Parse takes true or false in any
        /// letter case, Int32.Parse and decimal.Parse follow the current culture, and Enum.Parse
        /// matches member names case-sensitively or accepts a number. A value that fails to convert
        /// throws inside the try and goes to ThrowException, and the save is skipped.
        /// </summary>
        public static bool SetGeneralProperty(string apiId, string propertyName, string propertyValue)
        {
            try
            {
                global::WebReports.Api.Api api = GetApiObject(apiId);
                // Most cases write through this reference. The writelog and logginglevel cases
                // read api.General again, and webreportsbaseurl sets a property on api itself.
                General gen = api.General;
                // A key that matches no case leaves every setting as it was, yet the Api is still
                // saved and true is returned, so a misspelled key is not reported.
                switch (propertyName)
                {

                    case "datefunctionsloaded":
                        gen.AreDateFunctionsLoaded = Boolean.Parse(propertyValue);
                        break;
                    case "formulafunctionsloaded":
                        gen.AreFormulaFunctionsLoaded = Boolean.Parse(propertyValue);
                        break;
                    case "versionnumber":
                        gen.VersionNumber = propertyValue;
                        break;
                    case "userid":
                        gen.UserId = propertyValue;
                        break;
                    case "password":
                        gen.Password = propertyValue;
                        break;
                    case "reportpath":
                        gen.ReportPath = propertyValue;
                        break;
                    case "allowhomedirect":
                        gen.AllowHomeDirect = Boolean.Parse(propertyValue);
                        break;
                    case "allowhtmloutput":
                        gen.AllowHtmlOutput = Boolean.Parse(propertyValue);
                        break;
                    case "allowexceloutput":
                        gen.AllowExcelOutput = Boolean.Parse(propertyValue);
                        break;
                    case "allowpdfoutput":
                        gen.AllowPdfOutput = Boolean.Parse(propertyValue);
                        break;
                    case "allowrtfoutput":
                        gen.AllowRtfOutput = Boolean.Parse(propertyValue);
                        break;
                    case "allowcsvoutput":
                        gen.AllowCsvOutput = Boolean.Parse(propertyValue);
                        break;
                    case "writebomtocsv":
                        gen.WriteBOMtoCsv = Boolean.Parse(propertyValue);
                        break;
                    case "defaultoutputtype":
                        gen.DefaultOutputType = (wrExportType)Enum.Parse(typeof(wrExportType), propertyValue);
                        break;
                    case "writelog":
                        api.General.IsWriteLog = Boolean.Parse(propertyValue);
                        break;
                    case "logginglevel":
                        api.General.LoggingLevel = propertyValue;
                        break;
                    case "customcode":
                        gen.CustomCode = propertyValue;
                        break;
                    case "dateformat":
                        gen.DateFormat = propertyValue;
                        break;
                    case "timeformat":
                        gen.TimeFormat = propertyValue;
                        break;
                    case "datetimeformat":
                        gen.DateTimeFormat = propertyValue;
                        break;
                    case "datetimetreatedas":
                        gen.DateTimeTreatedAs = (wrDateTimeTreatedAs)Enum.Parse(typeof(wrDateTimeTreatedAs), propertyValue);
                        break;
                    case "readfiltervalues":
                        gen.IsReadFilterValues = Boolean.Parse(propertyValue);
                        break;
                    case "dbtimeout":
                        // dbtimeout, dbrowlimit and visualizationdbrowlimit take whole numbers:
                        // 30.5 fails with FormatException, and 3000000000 fails with
                        // OverflowException because it exceeds the Int32 range.
                        gen.DbTimeout = Int32.Parse(propertyValue);
                        break;
                    case "dbrowlimit":
                        gen.DbRowLimit = Int32.Parse(propertyValue);
                        break;
                    case "visualizationdbrowlimit":
                        gen.VisualizationDbRowLimit = Int32.Parse(propertyValue);
                        break;

                    // Each database provider block has the same five keys: provider, table schema,
                    // view schema, function schema and procedure schema. The function and
                    // procedure keys end in chema, and clients must send them spelled exactly that
                    // way to match.
                    case "mssqlprovider":
                        gen.MsSql.Provider = propertyValue;
                        break;
                    case "mssqlprovidertableschema":
                        gen.MsSql.TableSchema = propertyValue;
                        break;
                    case "mssqlproviderviewschema":
                        gen.MsSql.ViewSchema = propertyValue;
                        break;
                    case "mssqlproviderfunctionchema":
                        gen.MsSql.FunctionSchema = propertyValue;
                        break;
                    case "mssqlproviderprocedurechema":
                        gen.MsSql.ProcedureSchema = propertyValue;
                        break;
                    case "mysqlprovider":
                        gen.MySql.Provider = propertyValue;
                        break;
                    case "mysqlprovidertableschema":
                        gen.MySql.TableSchema = propertyValue;
                        break;
                    case "mysqlproviderviewschema":
                        gen.MySql.ViewSchema = propertyValue;
                        break;
                    case "mysqlproviderfunctionchema":
                        gen.MySql.FunctionSchema = propertyValue;
                        break;
                    case "mysqlproviderprocedurechema":
                        gen.MySql.ProcedureSchema = propertyValue;
                        break;
                    case "odbcprovider":
                        gen.ODBC.Provider = propertyValue;
                        break;
                    case "odbcprovidertableschema":
                        gen.ODBC.TableSchema = propertyValue;
                        break;
                    case "odbcproviderviewschema":
                        gen.ODBC.ViewSchema = propertyValue;
                        break;
                    case "odbcproviderfunctionchema":
                        gen.ODBC.FunctionSchema = propertyValue;
                        break;
                    case "odbcproviderprocedurechema":
                        gen.ODBC.ProcedureSchema = propertyValue;
                        break;
                    case "oracleprovider":
                        gen.Oracle.Provider = propertyValue;
                        break;
                    case "oracleprovidertableschema":
                        gen.Oracle.TableSchema = propertyValue;
                        break;
                    case "oracleproviderviewschema":
                        gen.Oracle.ViewSchema = propertyValue;
                        break;
                    case "oracleproviderfunctionchema":
                        gen.Oracle.FunctionSchema = propertyValue;
                        break;
                    case "oracleproviderprocedurechema":
                        gen.Oracle.ProcedureSchema = propertyValue;
                        break;
                    case "postgresprovider":
                        gen.Postgres.Provider = propertyValue;
                        break;
                    case "postgresprovidertableschema":
                        gen.Postgres.TableSchema = propertyValue;
                        break;
                    case "postgresproviderviewschema":
                        gen.Postgres.ViewSchema = propertyValue;
                        break;
                    case "postgresproviderfunctionchema":
                        gen.Postgres.FunctionSchema = propertyValue;
                        break;
                    case "postgresproviderprocedurechema":
                        gen.Postgres.ProcedureSchema = propertyValue;
                        break;

                    case "db2provider":
                        gen.DB2.Provider = propertyValue;
                        break;
                    case "db2providertableschema":
                        gen.DB2.TableSchema = propertyValue;
                        break;
                    case "db2providerviewschema":
                        gen.DB2.ViewSchema = propertyValue;
                        break;
                    case "db2providerfunctionchema":
                        gen.DB2.FunctionSchema = propertyValue;
                        break;
                    case "db2providerprocedurechema":
                        gen.DB2.ProcedureSchema = propertyValue;
                        break;
                    case "informixprovider":
                        gen.Informix.Provider = propertyValue;
                        break;
                    case "informixprovidertableschema":
                        gen.Informix.TableSchema = propertyValue;
                        break;
                    case "informixproviderviewschema":
                        gen.Informix.ViewSchema = propertyValue;
                        break;
                    case "informixproviderfunctionchema":
                        gen.Informix.FunctionSchema = propertyValue;
                        break;
                    case "informixproviderprocedurechema":
                        gen.Informix.ProcedureSchema = propertyValue;
                        break;

                    // These keys set the names of request parameters and are stored as given, with
                    // no checking here.
                    case "calltypeparamname":
                        gen.CallTypeParamName = propertyValue;
                        break;
                    case "columnparamname":
                        gen.ColumnParamName = propertyValue;
                        break;
                    case "filterparamname":
                        gen.FilterParamName = propertyValue;
                        break;
                    case "fullfilterparamname":
                        gen.FullFilterParamName = propertyValue;
                        break;
                    case "sortparamname":
                        gen.SortParamName = propertyValue;
                        break;
                    case "datacategoryparamname":
                        gen.DataCategoryParamName = propertyValue;
                        break;
                    case "objectidparamname":
                        gen.ObjectIdParamName = propertyValue;
                        break;

                    case "dbrowlimitparamname":
                        gen.DbRowLimitParamName = propertyValue;
                        break;
                    case "dbrowrangestartparamname":
                        gen.DbRowRangeStartParamName = propertyValue;
                        break;
                    case "dbrowrangeendparamname":
                        gen.DbRowRangeEndParamName = propertyValue;
                        break;

                    case "showgrid":
                        gen.IsShowGrid = Boolean.Parse(propertyValue);
                        break;                    
                    case "debugging":
                        gen.IsDebugging = Boolean.Parse(propertyValue);
                        break;
                    case "debugextractionpassword":
                        gen.DebugExtractionPassword = propertyValue;
                        break;

                    case "restkey":
                        gen.RESTKey = propertyValue;
                        break;

                    case "showpdftemplate":
                        gen.IsShowPdfTemplate = Boolean.Parse(propertyValue);
                        break;
                    case "dashboardpromptatexecution":
                        gen.IsDashboardPromptAtExecution = Boolean.Parse(propertyValue);
                        break;
                    case "dashboardshowurlitembutton":
                        gen.IsDashboardShowUrlItemButton = Boolean.Parse(propertyValue);
                        break;
                    case "visualizationshowkeyword":
                        gen.IsVisualizationShowKeyword = Boolean.Parse(propertyValue);
                        break;
                    case "showchartwizard":
                        gen.IsShowChartWizard = Boolean.Parse(propertyValue);
                        break;
                    case "showmapwizard":
                        gen.IsShowMapWizard = Boolean.Parse(propertyValue);
                        break;
                    case "showgooglemapwizard":
                        gen.IsShowGoogleMapWizard = Boolean.Parse(propertyValue);
                        break;
                    case "showgaugewizard":
                        gen.IsShowGaugeWizard = Boolean.Parse(propertyValue);
                        break;

                    case "maptermssignature":
                        gen.MapTermsSignature = propertyValue;
                        break;

                    case "showlinkreport":
                        gen.IsShowLinkReport = Boolean.Parse(propertyValue);
                        break;
                    case "showlinkreportfields":
                        gen.IsShowLinkReportFields = Boolean.Parse(propertyValue);
                        break;
                    case "showlinkreportformula":
                        gen.IsShowLinkReportFormula = Boolean.Parse(propertyValue);
                        break;
                    case "showactionevents":
                        // The showactionevents key drives the IsShowLinkAction property, so the
                        // key and the property name differ.
                        gen.IsShowLinkAction = Boolean.Parse(propertyValue);
                        break;
                    case "showinsertimage":
                        gen.IsShowInsertImage = Boolean.Parse(propertyValue);
                        break;
                    case "expirationdate":
                        // The expiration date is kept as raw text in ExpirationDateStr; no date
                        // parsing happens here.
                        gen.ExpirationDateStr = propertyValue;
                        break;
                    case "htmlpaging":
                        gen.IsHtmlPaging = Boolean.Parse(propertyValue);
                        break;
                    case "windowheight":
                        gen.WindowHeight = Int32.Parse(propertyValue);
                        break;
                    case "windowwidth":
                        gen.WindowWidth = Int32.Parse(propertyValue);
                        break;
                    case "separatorsymbol":
                        gen.SeparatorSymbol = propertyValue;
                        break;
                    case "currencysymbol":
                        gen.CurrencySymbol = propertyValue;
                        break;
                    case "decimalsymbol":
                        gen.DecimalSymbol = propertyValue;
                        break;
                    case "datamapping":
                        gen.IsDataMapping = Boolean.Parse(propertyValue);
                        break;
                    case "showjoinfields":
                        gen.IsShowJoinFields = Boolean.Parse(propertyValue);
                        break;
                    case "detectjoinedobjects":
                        gen.IsDetectJoinedObjects = Boolean.Parse(propertyValue);
                        break;
                    case "temppath":
                        gen.TempPath = propertyValue;
                        break;
                    case "tempcloudservice":
                        gen.TempCloudService = propertyValue;
                        break;
                    case "showschedulereports":
                        gen.IsShowScheduleReports = Boolean.Parse(propertyValue);
                        break;
                    case "showschedulereportsmanager":
                        gen.IsShowScheduleReportsManager = Boolean.Parse(propertyValue);
                        break;
                    case "schedulemanagerviewlevel":
                        gen.ScheduleManagerViewLevel = (wrScheduleManagerViewLevel)Enum.Parse(typeof(wrScheduleManagerViewLevel), propertyValue);
                        break;
                    case "showschedulereportsemail":
                        gen.IsShowScheduleReportsEmail = Boolean.Parse(propertyValue);
                        break;
                    case "scheduleremotinghost":
                        gen.ScheduleRemotingHost = propertyValue;
                        break;
                    case "synchronousremotinghost":
                        gen.SynchronousRemotingHost = propertyValue;
                        break;
                    case "schedulerqueueservice":
                        gen.SchedulerQueueService = propertyValue;
                        break;
                    case "reportscheduleemailsubject":
                        gen.ReportScheduleEmailSubject = propertyValue;
                        break;
                    case "reportscheduleemailbody":
                        gen.ReportScheduleEmailBody = propertyValue;
                        break;
                    case "renewsession":
                        gen.IsRenewSession = Boolean.Parse(propertyValue);
                        break;
                    case "passwordrequirement":
                        gen.PasswordRequirement = propertyValue;
                        break;
                    case "executeremotely":
                        gen.IsExecuteRemotely = Boolean.Parse(propertyValue);
                        break;
                    case "maxtempfileage":
                        gen.MaxTempFileAge = Int32.Parse(propertyValue);
                        break;
                    case "allowexecutenewfilters":
                        gen.AllowExecuteNewFilters = Boolean.Parse(propertyValue);
                        break;
                    case "externalinterface":
                        gen.ExternalInterface =  propertyValue;
                        break;
                    case "decimalplaces":
                        gen.DecimalPlaces = Int32.Parse(propertyValue);
                        break;
                    case "chartcolors":
                        gen.ChartColors =propertyValue;
                        break;
                    case "geochartmapkey":
                        gen.GeochartMapKey = propertyValue;
                        break;
                    case "mapcolors":
                        gen.MapColors =propertyValue;
                        break;
                    case "googlemapcolors":
                        gen.GoogleMapColors = propertyValue;
                        break;
                    case "googlemapjsapikey":
                        gen.GoogleMapJSAPIKey = propertyValue;
                        break;
                    case "googlemapgeocodeapikey":
                        gen.GoogleMapGeocodeAPIKey = propertyValue;
                        break;
                    case "gaugecolors":
                        gen.GaugeColors = propertyValue;
                        break;

                    case "showgroupfilters":
                        gen.IsShowGroupFilters = Boolean.Parse(propertyValue);
                        break;
                    case "showtopn":
                        gen.IsShowTopN = Boolean.Parse(propertyValue);
                        break;
                    case "showjoinswindow":
                        gen.IsShowJoinsWindow = Boolean.Parse(propertyValue);
                        break;
                    case "showadvancedjoins":
                        gen.IsShowAdvancedJoins = Boolean.Parse(propertyValue);
                        break;

                    case "showcomplexjoins":
                        gen.IsShowComplexJoins = Boolean.Parse(propertyValue);
                        break;

                    case "showcategoryalias":
                        gen.IsShowCategoryAlias = Boolean.Parse(propertyValue);
                        break;
                    case "showeventswindow":
                        gen.IsShowEventsWindow = Boolean.Parse(propertyValue);
                        break;
                    case "showsqlwindow":
                        gen.IsShowSQLWindow = Boolean.Parse(propertyValue);
                        break;
                    case "showreportparameterswindow":
                        gen.IsShowReportParametersWindow = Boolean.Parse(propertyValue);
                        break;
                    case "showcrosstabreports":
                        gen.IsShowCrosstabReports = Boolean.Parse(propertyValue);
                        break;
                    case "showcrosstabwizard":
                        gen.IsShowCrosstabWizard = Boolean.Parse(propertyValue);
                        break;
                    case "showdashboardreports":
                        gen.IsShowDashboardReports = Boolean.Parse(propertyValue);
                        break;
                    case "showchainedreports":
                        gen.IsShowChainedReports = Boolean.Parse(propertyValue);
                        break;

                    case "showexpressviews":
                        gen.IsShowExpressViews = Boolean.Parse(propertyValue);
                        break;
                    case "showtutorialexpressview":
                        gen.IsShowTutorialExpressView = (wrTutorialAvailability)Enum.Parse(typeof(wrTutorialAvailability), propertyValue);
                        break;
                    case "showtipsexpressview":
                        gen.IsShowTipsExpressView = (wrTutorialAvailability)Enum.Parse(typeof(wrTutorialAvailability), propertyValue);
                        break;
                    case "allowexpressviewliveedit":
                        gen.IsAllowExpressViewLiveEdit = Boolean.Parse(propertyValue);
                        break;
                    case "expressviewdatafieldsdisplay":
                        gen.ExpressViewDataFieldsDisplay = (DataFieldsDisplay)Enum.Parse(typeof(DataFieldsDisplay), propertyValue);
                        break;
                    case "expressviewjoinalgorithm":
                        gen.ExpressviewJoinAlgorithm = (wrExpressViewJoinAlgorithm)Enum.Parse(typeof(wrExpressViewJoinAlgorithm), propertyValue);
                        break;
                    
                    case "showdashboardexistingvisualizationreportbutton":
                        gen.IsShowDashboardExistingVisualizationReportButton = Boolean.Parse(propertyValue);
                        break;
                    // Three keys share one setter, and each sets DataFieldsSearchMode from a
                    // wrDataFieldsSearchMode name, so whichever of them is sent last wins.
                    case "showdashboarddatafieldssearch":
                    case "showexpressviewdatafieldssearch":
                    case "datafieldssearchmode":
                        gen.DataFieldsSearchMode = (wrDataFieldsSearchMode)Enum.Parse(typeof(wrDataFieldsSearchMode), propertyValue);
                        break;
                    case "usesampledatafordashboardvisualizationdesign":
                        gen.IsUseSampleDataForDashboardVisualizationDesign = Boolean.Parse(propertyValue);
                        break;
                    case "dashboardpromptkeywordbydefault":
                        gen.IsDashboardPromptKeywordByDefault = Boolean.Parse(propertyValue);
                        break;

                    case "showexpressreports":
                        gen.IsShowExpressReports = Boolean.Parse(propertyValue);
                        break;
                    case "showexpressreportsgrouping":
                        gen.IsShowExpressReportsGrouping = Boolean.Parse(propertyValue);
                        break;
                    case "showexpressreportsformulabutton":
                        gen.IsShowExpressReportsFormulaButton = Boolean.Parse(propertyValue);
                        break;
                    case "showexpressreportsstylingtoolbar":
                        gen.IsShowExpressReportsStylingToolbar = Boolean.Parse(propertyValue);
                        break;
                    case "showexpressreportsthemes":
                        gen.IsShowExpressReportsThemes = Boolean.Parse(propertyValue);
                        break;
                    // showadvancedreports and showstandardreports both set IsShowAdvancedReports.
                    case "showadvancedreports":
                    case "showstandardreports":
                        gen.IsShowAdvancedReports = Boolean.Parse(propertyValue);
                        break;
                    case "showgroupheadersformulabutton":
                        gen.IsShowGroupHeadersFormulaButton = Boolean.Parse(propertyValue);
                        break;
                    case "allowreportcustomsqlobjects":
                        gen.IsAllowReportCustomSQLObjects = Boolean.Parse(propertyValue);
                        break;
                    case "excludedatasourcesreportcustomsql":
                        gen.ExcludeDataSourcesReportCustomSQL = propertyValue;
                        break;

                    case "silentdashboardrefresh":
                        gen.IsSilentDashboardRefresh = Boolean.Parse(propertyValue);
                        break;
                    case "mintilewidth":
                        gen.MinTileWidth = Int32.Parse(propertyValue);
                        break;
                    case "mindesktopwidth":
                        gen.MinDesktopWidth = Int32.Parse(propertyValue);
                        break;
                    case "onecategorylimit":
                        gen.IsOneCategoryLimit = Boolean.Parse(propertyValue);
                        break;
                    case "isaggregaterecordlevel":
                        gen.IsAggregateRecordLevel = Boolean.Parse(propertyValue);
                        break;
                    case "cacheservices":
                        gen.IsCacheServices = Boolean.Parse(propertyValue);
                        break;
                    case "schedulerrecipientwindow":
                        gen.SchedulerRecipientWindow = propertyValue;
                        break;
                    case "schedulershowreplyto":
                        gen.IsSchedulerShowReplyTo = Boolean.Parse(propertyValue);
                        break;
                    case "filterexecutionwindow":
                        gen.FilterExecutionWindow = propertyValue;
                        break;
                    case "showiedownloadbutton":
                        gen.IsShowIeDownloadButton = Boolean.Parse(propertyValue);
                        break;
                    case "deleteschedulesuponreportdeletion":
                        gen.IsDeleteSchedulesUponReportDeletion = Boolean.Parse(propertyValue);
                        break;
                    case "allowmultiplesessions":
                        gen.AllowMultipleSessions = Boolean.Parse(propertyValue);
                        break;
                    case "showschedulenoenddate":
                        gen.IsShowScheduleNoEndDate = Boolean.Parse(propertyValue);
                        break;
                    case "showscheduleintradayrecurrence":
                        gen.IsShowScheduleIntradayRecurrence = Boolean.Parse(propertyValue);
                        break;
                    case "tempurl":
                        gen.TempUrl = propertyValue;
                        break;
                    case "userprefstorage":
                        gen.UserPreferenceStorage = (wrUserPreferenceStorage)Enum.Parse(typeof(wrUserPreferenceStorage), propertyValue);
                        break;
                    case "userstartupreportoverwritegettingstarted":
                        gen.UserStartupReportOverwriteGettingStarted = Boolean.Parse(propertyValue);
                        break;
                    case "userstartupreportmaxnum":
                        gen.UserStartupReportMaxNum = Int32.Parse(propertyValue);
                        break;
                    case "excelexporttarget":
                        gen.ExcelExportTarget = (wrExcelExportTarget)Enum.Parse(typeof(wrExcelExportTarget), propertyValue);
                        break;
                    case "allowdependantfilters":
                        gen.AllowDependantFilters = Boolean.Parse(propertyValue);
                        break;
                    case "linkedreportdisplay":
                        gen.LinkedReportDisplay = (wrLinkedReportDisplay)Enum.Parse(typeof(wrLinkedReportDisplay), propertyValue);
                        break;
                    case "loadimageprefix":
                        gen.LoadImageFuncParamPrefix = propertyValue;
                        break;
                    case "languagefile":
                        gen.LanguageFile = propertyValue;
                        break;
                    case "showhelp":
                        gen.IsShowHelp = Boolean.Parse(propertyValue);
                        break;
                    case "customhelpsource":
                        gen.CustomHelpSource = propertyValue;
                        break;

                    case "emailscheduledreports":
                        gen.IsEmailScheduledReports = Boolean.Parse(propertyValue);
                        break;
                    case "enablebatchreports":
                        gen.IsEnableBatchReports = Boolean.Parse(propertyValue);
                        break;
                    case "showscheduledeliverytypeoptions":
                        gen.IsShowScheduleDeliveryTypeOptions = Boolean.Parse(propertyValue);
                        break;
                    case "usesecureremotingchannel":
                        gen.IsUseSecureRemotingChannel = Boolean.Parse(propertyValue);
                        break;
                    case "showtemplateuploadbutton":
                        gen.IsShowTemplateUploadButton = Boolean.Parse(propertyValue);
                        break;

                    case "crosstabmaximumfields":
                        gen.CrossTabMaximumFields = Int32.Parse(propertyValue);
                        break;

                    case "showexportsintab":
                        gen.IsShowExportsInTab = Boolean.Parse(propertyValue);
                        break;

                    case "showhtmltoolbar":
                        gen.IsShowHtmlToolbar = (wrUiManagedShowType)Enum.Parse(typeof(wrUiManagedShowType), propertyValue);
                        break;

                    case "enablescheduling":
                        gen.IsEnableScheduling = Boolean.Parse(propertyValue);
                        break;

                    case "showfilterdescription":
                        gen.IsShowFilterDescription = Boolean.Parse(propertyValue);
                        break;

                    // Unlike the other keys, this one and changeableFilterExecutionWindow contain
                    // capitals, and because the switch compares exactly, an all-lowercase form of
                    // either is not matched.
                    case "defaultFilterExecutionWindow":
                        gen.DefaultFilterExecutionWindow = (wrFilterExecutionWindow)Enum.Parse(typeof(wrFilterExecutionWindow), propertyValue);
                        break;

                    case "changeableFilterExecutionWindow":
                        gen.IsChangeableFilterExecutionWindow = Boolean.Parse(propertyValue);
                        break;

                    case "ignoreinaccessiblereportfolders":
                        gen.IgnoreInaccessibleReportFolders = Boolean.Parse(propertyValue);
                        break;
                    case "schemaaccesstype":
                        gen.SchemaAccessType = (wrSchemaAccessType)Enum.Parse(typeof(wrSchemaAccessType), propertyValue);
                        break;

                    case "servertimezoneoffset":
                        // A decimal is used, so fractional values such as 5.5 are accepted; the
                        // decimal separator follows the current culture.
                        gen.ServerTimeZoneOffset = decimal.Parse(propertyValue);
                        break;

                    case "enhancedtooltips":
                        gen.IsShowEnhancedTooltips = Boolean.Parse(propertyValue);
                        break;
                    
                    case "saveonexecute":
                        gen.IsSaveOnExecute = Boolean.Parse(propertyValue);
                        break;

                    case "webreportsbaseurl":
                        // The only case that writes to the Api itself rather than to its General
                        // settings.
                        api.WebReportsBaseUrl = propertyValue;
                        break;
                    case "clienttimezonename":
                        gen.ClientTimeZoneName = propertyValue;
                        break;
                    case "showreportuploaddownloadoptions":
                        gen.IsShowReportUploadDownloadOptions = Boolean.Parse(propertyValue);
                        break;

                    
                }

                // One save per call, after the switch, so every single key costs a full SaveData.
                api.SaveData(false);
                return true;
            }
            catch (Exception ex)
            {
                ThrowException(ex); // throws an exception if set to (mis-use of the "if")
                return false;
            }
        }


        /// <summary>
        /// Runs a sequence of calls against one Api and returns the results in row order. Each row
        /// is a method name followed by its arguments. The Api stays in ApiDict for the whole
        /// batch, so any GetApiObject lookup by its id gets the same instance, and the finally
        /// block drops it again. Exceptions do not go through ThrowException: they reach the caller
        /// directly, those thrown inside an invoked method arrive wrapped in
        /// TargetInvocationException, and results collected so far are lost.
        /// </summary>
        public static object[] BatchCall(object[][] methods)
        {
            string apiId = null;
            try
            {
                List<object> res = new List<object>();
                Type api = null;
                object apiObj = null;
                foreach (object[] row in methods)
                {
                    // row[0] is the method name and the rest is copied into parameters, so a row
                    // of length 1 yields an empty argument array.
                    string methodName = row[0] as string;
                    object[] parameters = new object[row.Length - 1];
                    Array.Copy(row, 1, parameters, 0, parameters.Length);

                    // Any name beginning with InitializeApi creates a new Api, optionally from a
                    // configuration file path given as its first argument. The new Api's UrlData
                    // becomes the batch id, is registered in ApiDict and is returned as that row's
                    // result. No reflective call is made for these rows, and Add throws
                    // ArgumentException if that id is already cached.
                    if (methodName.StartsWith("InitializeApi"))
                    {
                        global::WebReports.Api.Api newApi = GetApiObject(parameters.Length > 0 ? parameters[0] as string : null, null, true);
                        apiId = newApi.UrlData;
                        ApiDict.Add(apiId, newApi);
                        res.Add(apiId);
                    }
                    else
                    {
                        // When no initialize row came first, the first ordinary row supplies the
                        // id in its first argument, and that Api is loaded and cached for the rest
                        // of the batch. A row with no arguments throws IndexOutOfRangeException
                        // here.
                        if (apiId == null)
                        {
                            apiId = parameters[0] as string;
                            global::WebReports.Api.Api existingApi = GetApiObject(apiId);
                            ApiDict.Add(apiId, existingApi);
                        }
                        else
                        {
                            // Later rows have their first argument replaced with the batch id, so
                            // every invoked method must take the id first, and whatever the client
                            // put there is ignored. Example: after InitializeApi returns id A, the
                            // row [M, x, 5] is invoked as M(A, 5). A row with no arguments throws
                            // here as well.
                            parameters[0] = apiId;
                        }
                        if (api == null)
                        {
                            // The target type is found by its full name WebServiceApi.Api, which
                            // throws if it cannot be found. One instance, made through its
                            // parameterless constructor, serves every row of the batch.
                            api = Type.GetType("WebServiceApi.Api", true);
                            apiObj = Activator.CreateInstance(api);
                        }
                        // InvokeMember finds the method by name and picks an overload that fits
                        // the argument values. The return value, null for a void method, becomes
                        // the row's result.
                        object result = api.InvokeMember(methodName, System.Reflection.BindingFlags.InvokeMethod, null, apiObj, parameters);
                        res.Add(result);
                    }
                }
                return res.ToArray();
            }
            finally
            {
                // Clears the batch's cache entry whether the batch finished or threw, so later
                // calls with that id load a fresh Api. The ContainsKey check covers an id that was
                // set but never added because loading failed.
                if (apiId != null && ApiDict.ContainsKey(apiId))
                {
                    ApiDict.Remove(apiId);
                }
            }
        }

        /// <summary>
        /// JSON wrapper around BatchCall: the text must describe an array of arrays, each inner
        /// array starting with a method name, for example [["InitializeApi"],["M","ignored",5]].
        /// The result array is serialized back to JSON. If Deserialize returns anything other than
        /// object[][], the as cast gives null and BatchCall's loop throws NullReferenceException.
        /// </summary>
        public static string BatchCallJson(string methodJsonStr)
        {
            return Json.Serialize(BatchCall(Json.Deserialize(methodJsonStr, typeof(object[][]), false) as object[][]));
        }


        /// <summary>
        /// Shared error handler for the public methods. The message and stack trace, plus one level
        /// of inner exception, are joined with newlines and logged, then rethrown as a new
        /// Exception only when IsThrowExceptionOnError is true. The new exception carries the text
        /// but not the original exception, so its type is lost to the caller. When the flag is
        /// false, this returns normally and the caller falls through to its null or false result.
        /// </summary>
        public static void ThrowException( Exception ex )
        {
            string msg = string.Format("{0}\n{1}", ex.Message, ex.StackTrace);
            if (ex.InnerException != null)
            {
                // Only the direct inner exception is included; deeper ones are not walked.
                msg += string.Format("\n{0}\n{1}", ex.InnerException.Message, ex.InnerException.StackTrace);
            }
            WriteLog(msg);
            if (IsThrowExceptionOnError)
            {
                throw new Exception("eWebReports WebServiceApi error: " + msg);
            }
        }

        /// <summary>
        /// When IsWriteLog is true, appends one line per message to WebReportsApiLog.txt in the
        /// Config folder, prefixed with DateTime.Now in the current culture's format. Newlines
        /// become semicolons, so a multi-line message such as a stack trace from ThrowException
        /// stays on one line.
        /// </summary>
        public static void WriteLog(string msg)
        {
            if (IsWriteLog)
            {
                try
                {
                    string logFn = Path.Combine(System.Web.HttpContext.Current.Server.MapPath("~/Config"), "WebReportsApiLog.txt");
                    // The true argument opens the file for appending and creates it if it is
                    // missing.
                    StreamWriter sw = new StreamWriter(logFn, true);
                    sw.WriteLine(DateTime.Now.ToString() + ":  " + (msg.Replace("\n", "; ")));
                    sw.Flush();
                    sw.Close();
                }
                catch
                {
                    // Sometimes writing to log file gives errors ---- just proceed...
                }
            }
        }



        // Class member variables

        public static string AppPath = null;

        /// <summary>
        /// Set from the writelog entry on the first GetApiObject call, and false until then, so
        /// nothing is logged before the settings file has been read. The writelog key of
        /// SetGeneralProperty changes api.General.IsWriteLog, not this field.
        /// </summary>
        public static bool IsWriteLog = false;

        /// <summary>
        /// Read from throwexceptiononerror together with IsWriteLog; it decides whether
        /// ThrowException rethrows or lets the caller return null or false.
        /// </summary>
        public static bool IsThrowExceptionOnError = false;

        /// <summary>
        /// Static, so every request in the process shares it. Entries are added only by BatchCall
        /// and removed in its finally block, and GetApiObject checks it before loading by id.
        /// </summary>
        public static Dictionary<string, global::WebReports.Api.Api> ApiDict = new Dictionary<string, global::WebReports.Api.Api>();


       

    }
}
