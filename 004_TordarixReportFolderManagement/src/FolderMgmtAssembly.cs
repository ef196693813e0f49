/*
 * Forwards report folder, report, template and theme operations to a remote HTTP API whose base
 * address is read from TordarixAppConfig.xml at the site root and kept in static fields. Each
 * public operation builds a ReportInDto and hands it to ExecuteMethod (JSON) or ExecuteMethodBSON
 * (BSON, for byte payloads). Those methods stamp the numeric user id from the session and POST to
 * a "ReportManagement/..." route. The public method then turns the AjaxResponse into a plain
 * value, mostly null for success or an error message string. Theme lookups share a static cache
 * filled from GetAllTheme when empty, fall back to per-theme API calls when the cache has no
 * match, and SaveTheme empties that cache. Every request blocks the calling thread on the async
 * result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using WebReports.Api.Common;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Formatting;
using Newtonsoft.Json;
using System.Web.Hosting;
using Newtonsoft.Json.Linq;
using System.Configuration;

namespace Tordarix.ReportFolderManagement
{
    /// <summary>
    /// All operations are static; creating an instance only triggers the configuration load early,
    /// and GetURI repeats that load when needed.
    /// </summary>
    public class FolderMgmtAssembly
    {
        /// <summary>
        /// Shared across all users and requests; filled from GetAllTheme and emptied after each
        /// successful SaveTheme, so the next lookup fills it again.
        /// </summary>
        private static List<ReportTheme> themeList = new List<ReportTheme>();
        /// <summary>
        /// Generic text returned when the HTTP status is not a success, and by SaveTemplate for any
        /// failure.
        /// </summary>
        private static string errorMsg = "Some error has occured during API execution";
        /// <summary>
        /// Both addresses start empty; while either is still empty, each constructor run and each
        /// GetURI call reads the config file again.
        /// </summary>
        static string AppApiURI = "";
        static string AppURI = "";

        public FolderMgmtAssembly()
        {
            try
            {
                // Once both values are set, later instances skip the disk access entirely.
                if (String.IsNullOrEmpty(AppApiURI) || String.IsNullOrEmpty(AppURI))
                {
                    string XmlPath = HostingEnvironment.MapPath("~");
                    XmlPath = Path.Combine(XmlPath, "TordarixAppConfig.xml");
                    // If the file is absent the fields stay empty and nothing is raised here; the
                    // problem appears later when new Uri is given an empty string.
                    if (File.Exists(XmlPath))
                    {
                        ExeConfigurationFileMap map = new ExeConfigurationFileMap();
                        map.ExeConfigFilename = XmlPath;
                        System.Configuration.Configuration configuration = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
                        // A missing key makes the Settings indexer return null, so .Value throws
                        // and the catch below rewraps it.
                        AppApiURI = configuration.AppSettings.Settings["AppApiURI"].Value;
                        AppURI = configuration.AppSettings.Settings["AppURI"].Value;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error in read TordarixAppConfig.xml file. Error : " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Same lazy load as the constructor, so requests work even if no instance was ever
        /// created; returns the API base address used by both ExecuteMethod variants.
        /// </summary>
        private static string GetURI()
        {
            try
            {
                if (String.IsNullOrEmpty(AppApiURI) || String.IsNullOrEmpty(AppURI))
                {
                    string XmlPath = HostingEnvironment.MapPath("~");
                    XmlPath = Path.Combine(XmlPath, "TordarixAppConfig.xml");
                    if (File.Exists(XmlPath))
                    {
                        ExeConfigurationFileMap map = new ExeConfigurationFileMap();
                        map.ExeConfigFilename = XmlPath;
                        System.Configuration.Configuration configuration = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
                        AppApiURI = configuration.AppSettings.Settings["AppApiURI"].Value;
                        AppURI = configuration.AppSettings.Settings["AppURI"].Value;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error in read TordarixAppConfig.xml file. Error : " + ex.StackTrace);
            }
            return AppApiURI;
        }
        /// <summary>
        /// TryParse fails without throwing on null or non-numeric text, leaving 0, e.g. "42" gives
        /// 42 and "abc" gives 0; a null sessionInfo throws inside the try and is swallowed, also
        /// giving 0.
        /// </summary>
        private static int GetUserId(SessionInfo sessionInfo)
        {
            int userId = 0;
            try
            {
                int.TryParse(sessionInfo.UserId, out userId);
            }
            catch (Exception)
            {
            }

            return userId;
        }

        /// <summary>
        /// Untyped shortcut for routes whose Result is read as a string or a JArray.
        /// </summary>
        private static AjaxResponse<object> ExecuteMethod(SessionInfo sessionInfo, ReportInDto postData, string methodName)
        {
            return ExecuteMethod<object>(sessionInfo, postData, methodName);
        }



        /// <summary>
        /// Sends postData as JSON to methodName relative to the base address and blocks on .Result.
        /// A success status is deserialized as the envelope, so API-level failures arrive with
        /// Success false in the body; any other status yields a local envelope carrying errorMsg.
        /// Network errors are not caught and surface as an AggregateException from .Result.
        /// </summary>
        private static AjaxResponse<ResultType> ExecuteMethod<ResultType>(SessionInfo sessionInfo, ReportInDto postData, string methodName)
        {
            // Overwrites whatever UserId the caller set, so the request always carries the session
            // user; the caller's DTO object is changed in place.
            postData.UserId = GetUserId(sessionInfo);
            AjaxResponse<ResultType> retObj = null;
            using (var httpClient = new HttpClient())
            {
                httpClient.BaseAddress = new Uri(GetURI());
                // clear and add new headers
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json")); //ACCEPT header
                // ServicePointManager settings are process-wide, so this also applies to later
                // requests made by any code in the application domain.
                System.Net.ServicePointManager.Expect100Continue = false; //to avoid error 417

                // execute POST and capture response message
                var response = httpClient.PostAsJsonAsync(methodName, postData).Result;
                // check status code
                if (response.IsSuccessStatusCode)
                {
                    // read content into string
                    string returnValue = response.Content.ReadAsStringAsync().Result;
                    // convert into object
                    retObj = JsonConvert.DeserializeObject<AjaxResponse<ResultType>>(returnValue);
                }
                else
                {
                    // Only Message is set; Code stays 0 and Details and Result keep their
                    // defaults.
                    retObj = new AjaxResponse<ResultType>
                    {
                        Success = false,
                        Error = new ErrorInfo { Message = errorMsg }
                    };
                }
            }
            // Can be null when a success response has an empty body, since JsonConvert returns
            // null for empty text.
            return retObj;
        }

        /// <summary>
        /// BSON variant for routes that carry byte arrays, written and read with
        /// BsonMediaTypeFormatter. Unlike ExecuteMethod it builds no error envelope, so a
        /// non-success status returns null, which is why its callers test for null.
        /// </summary>
        private static AjaxResponse<ResultType> ExecuteMethodBSON<ResultType>(SessionInfo sessionInfo, ReportInDto postData, string methodName)
        {
            AjaxResponse<ResultType> objRetobj = null;
            postData.UserId = GetUserId(sessionInfo);
            using (var httpClient = new HttpClient())
            {
                httpClient.BaseAddress = new Uri(GetURI());
                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/bson"));
                var formatter = new BsonMediaTypeFormatter();
                var response = httpClient.PostAsync(methodName, postData, formatter).Result;
                if (response.IsSuccessStatusCode)
                {
                    objRetobj = response.Content.ReadAsAsync<AjaxResponse<ResultType>>(new[] { new BsonMediaTypeFormatter() }).Result;
                }
            }
            return objRetobj;
        }

        /// <summary>
        /// Returns null on success and the API's error message otherwise; the other folder
        /// operations follow the same null-or-message convention.
        /// </summary>
        public static string AddFolder(SessionInfo sessionInfo, string folderName)
        {
            var postData = new ReportInDto();
            postData.Name = folderName;
            AjaxResponse<object> retobj = ExecuteMethod(sessionInfo, postData, "ReportManagement/AddFolder");
            if (retobj.Success)
            {
                return null;
            }
            else
            {
                return retobj.Error.Message;
            }
        }

        public static string DeleteFolder(SessionInfo sessionInfo, string folderName)
        {
            var postData = new ReportInDto();
            postData.Name = folderName;
            AjaxResponse<object> retobj = ExecuteMethod(sessionInfo, postData, "ReportManagement/DeleteFolder");
            if (retobj.Success)
            {
                return null;
            }
            else
            {
                return retobj.Error.Message;
            }
        }

        /// <summary>
        /// Name carries the new name and OldName the current one; MoveFolder sends the same two
        /// fields to its own route.
        /// </summary>
        public static string RenameFolder(SessionInfo sessionInfo, string oldName, string newName)
        {
            var postData = new ReportInDto();
            postData.Name = newName;
            postData.OldName = oldName;
            AjaxResponse<object> retobj = ExecuteMethod(sessionInfo, postData, "ReportManagement/RenameFolder");
            if (retobj.Success)
            {
                return null;
            }
            else
            {
                return retobj.Error.Message;
            }
        }

        public static string MoveFolder(SessionInfo sessionInfo, string oldName, string newName)
        {
            var postData = new ReportInDto();
            postData.Name = newName;
            postData.OldName = oldName;
            AjaxResponse<object> retobj = ExecuteMethod(sessionInfo, postData, "ReportManagement/MoveFolder");
            if (retobj.Success)
            {
                return null;
            }
            else
            {
                return retobj.Error.Message;
            }
        }

        /// <summary>
        /// Existence is taken from Success alone, so any failure, including a non-success HTTP
        /// status, reads as the folder not existing.
        /// </summary>
        public static Boolean ExistFolder(SessionInfo sessionInfo, string folderName)
        {
            var postData = new ReportInDto();
            postData.Name = folderName;
            AjaxResponse<object> retobj = ExecuteMethod(sessionInfo, postData, "ReportManagement/ExistFolder");
            if (retobj.Success)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Picks the route from the ExecuteFromApp parameter in the session's setup data: absent or
        /// "0" uses GetReportListXml, any other value uses GetReportListXmlForExecuteReport. Both
        /// branches fall back to an empty entity element when the call fails or returns no Result.
        /// </summary>
        public static string GetReportListXml(SessionInfo sessionInfo)
        {
            Parameter param = sessionInfo.SetupData.Parameters.Where(obj => obj.Id == "ExecuteFromApp").FirstOrDefault();

            // Only an exact "0" counts as off; e.g. "1", "true" or an empty string all take the
            // else branch.
            if (param == null || (param != null && param.Value == "0"))
            {
                var postData = new ReportInDto();
                AjaxResponse<object> retobj = ExecuteMethod(sessionInfo, postData, "ReportManagement/GetReportListXml");

                if (retobj.Success && retobj.Result != null)
                {
                    // A Result that is not a string becomes null through the as cast instead of
                    // raising an exception.
                    return retobj.Result as string;
                }
                else
                {
                    return "<entity></entity>";
                }
            }
            else
            {
                var postData = new ReportInDto();
                AjaxResponse<object> retobj = ExecuteMethod(sessionInfo, postData, "ReportManagement/GetReportListXmlForExecuteReport");

                if (retobj.Success && retobj.Result != null)
                {
                    return retobj.Result as string;
                }
                else
                {
                    return "<entity></entity>";
                }
            }

        }

        /// <summary>
        /// On success the report XML is returned, otherwise the error message, so the caller
        /// receives text in both cases and has to tell them apart itself.
        /// </summary>
        public static string GetReportXml(SessionInfo sessionInfo, string reportName)
        {
            var postData = new ReportInDto();
            postData.Name = reportName;
            AjaxResponse<object> retobj = ExecuteMethod(sessionInfo, postData, "ReportManagement/GetReportXml");

            if (retobj.Success && retobj.Result != null)
            {
                return retobj.Result as string;
            }
            else
            {
                return retobj.Error.Message;
            }
        }

        /// <summary>
        /// Passes the open report's BaseName as OldName; with no report open in the session OldName
        /// is empty and the call matches DuplicateReport.
        /// </summary>
        public static string SaveReport(SessionInfo sessionInfo, string reportName, string reportXml)
        {
            return SaveReportAs(sessionInfo, reportName, reportXml, sessionInfo.Report != null ? sessionInfo.Report.BaseName : "");
        }

        /// <summary>
        /// Three outcomes: success with a string Result passes that string back, success with no
        /// Result gives null, and failure gives the error message.
        /// </summary>
        private static string SaveReportAs(SessionInfo sessionInfo, string reportName, string reportXml, string oldName)
        {
            var postData = new ReportInDto();
            postData.Name = reportName;
            postData.Content = reportXml;
            postData.OldName = oldName;
            AjaxResponse<object> retobj = ExecuteMethod(sessionInfo, postData, "ReportManagement/SaveReport");

            if (retobj.Success && retobj.Result != null)
            {
                return retobj.Result as string;
            }
            else if (retobj.Success && retobj.Result == null)
            {
                return null;
            }
            else
            {
                return retobj.Error.Message;
            }
        }

        /// <summary>
        /// Duplicating is a plain save under the new name; OldName is left empty so the API
        /// creates a new report instead of renaming the open one.
        /// </summary>
        public static string DuplicateReport(SessionInfo sessionInfo, string reportName, string reportXml)
        {
            return SaveReportAs(sessionInfo, reportName, reportXml, "");
        }

        /// <summary>
        /// Same three-way result as SaveReportAs: Result text, null, or the error message.
        /// </summary>
        public static string DeleteReport(SessionInfo sessionInfo, string reportName)
        {
            var postData = new ReportInDto();
            postData.Name = reportName;
            AjaxResponse<object> retobj = ExecuteMethod(sessionInfo, postData, "ReportManagement/DeleteReport");

            if (retobj.Success && retobj.Result != null)
            {
                return retobj.Result as string;
            }
            else if (retobj.Success && retobj.Result == null)
            {
                return null;
            }
            else
            {
                return retobj.Error.Message;
            }
        }

        /// <summary>
        /// Name carries the new report name and OldName the current one; the result follows the
        /// same three-way rule as SaveReportAs.
        /// </summary>
        public static string RenameReport(SessionInfo sessionInfo, string oldReportName, string newReportName)
        {
            var postData = new ReportInDto();
            postData.Name = newReportName;
            postData.OldName = oldReportName;
            AjaxResponse<object> retobj = ExecuteMethod(sessionInfo, postData, "ReportManagement/RenameReport");


            if (retobj.Success && retobj.Result != null)
            {
                return retobj.Result as string;
            }
            else if (retobj.Success && retobj.Result == null)
            {
                return null;
            }
            else
            {
                return retobj.Error.Message;
            }
        }

        /// <summary>
        /// Result arrives as a JArray because the envelope is typed object; each element's ToString
        /// becomes one name. A Result that is not an array gives an empty list, while a failed call
        /// gives null.
        /// </summary>
        public static List<string> GetTemplateList(SessionInfo sessionInfo)
        {
            var postData = new ReportInDto();
            AjaxResponse<object> retobj = ExecuteMethod(sessionInfo, postData, "ReportManagement/GetTemplateList");

            if (retobj.Success && retobj.Result != null)
            {
                JArray templateList = retobj.Result as JArray;

                List<string> templateNameList = new List<string>();

                if (templateList != null)
                {
                    foreach (var item in templateList)
                    {
                        templateNameList.Add(item.ToString());
                    }
                }

                return templateNameList;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// BSON keeps the template as binary; a null reply, Success false, or a Result that is not
        /// a byte array all give null.
        /// </summary>
        public static byte[] GetTemplate(SessionInfo sessionInfo, string templateName)
        {
            var postData = new ReportInDto();
            postData.Name = templateName;
            var objRetobj = ExecuteMethodBSON<object>(sessionInfo, postData, "ReportManagement/GetTemplate");

            if (objRetobj != null && objRetobj.Success && objRetobj.Result is Byte[])
            {
                return (objRetobj.Result as byte[]);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Any failure, whether a null reply or Success false, returns the generic errorMsg instead
        /// of the API's own message.
        /// </summary>
        public static string SaveTemplate(SessionInfo sessionInfo, string templateName, byte[] templateData)
        {
            var postData = new ReportInDto();
            postData.Name = templateName;
            postData.ByteContent = templateData;
            var objRetobj = ExecuteMethodBSON<object>(sessionInfo, postData, "ReportManagement/SaveTemplate");

            if (objRetobj != null && objRetobj.Success)
            {
                return null;
            }
            else
            {
                return errorMsg;
            }
        }

        /// <summary>
        /// Fills the static cache from GetAllTheme when it is empty, then filters it by theme type
        /// ignoring case, e.g. themeType "Chart" matches cached type "chart". Only when nothing
        /// matches does it ask the GetThemeList route for that type; those names are returned
        /// without being added to the cache.
        /// </summary>
        public static List<string> GetThemeList(SessionInfo sessionInfo, string themeType)
        {
            var postData = new ReportInDto();

            // A fill that returns an empty list leaves the cache empty, so GetAllTheme is
            // requested again on every call.
            if (themeList == null || (themeList != null && themeList.Count == 0))
            {
                var retobj = ExecuteMethod<List<ReportTheme>>(sessionInfo, postData, "ReportManagement/GetAllTheme");
                // Result is null when the call failed or the body had no Result, which the next
                // check turns into an exception.
                themeList = retobj.Result;
            }
            if (themeList == null)
            {
                throw new Exception("Themes are not fetched from DB");
            }
            // Cached entries with an empty type are skipped, and an empty themeType matches
            // nothing, which sends the call on to the API fallback.
            List<string> themeNameList = themeList.Where(obj => !string.IsNullOrEmpty(obj.ThemeType) && !string.IsNullOrEmpty(themeType) && (obj.ThemeType.ToLower() == themeType.ToLower())).Select(obj => obj.ThemeName).ToList();

            if (themeNameList == null || (themeNameList != null && themeNameList.Count == 0))
            {
                AjaxResponse<object> retobj = new AjaxResponse<object>();

                // The fallback request carries only ThemeType; Name stays null.
                postData.ThemeType = themeType;
                retobj = ExecuteMethod(sessionInfo, postData, "ReportManagement/GetThemeList");

                if (retobj.Success && retobj.Result != null)
                {
                    JArray themes = retobj.Result as JArray;

                    List<string> themeNames = new List<string>();

                    if (themes != null)
                    {
                        foreach (var item in themes)
                        {
                            themeNames.Add(item.ToString());
                        }
                    }

                    return themeNames;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return themeNameList;
            }
        }


        /// <summary>
        /// Looks for a cached entry matching both name and type, ignoring case; a hit answers true
        /// without a request, and only a miss asks the API, whose Success is taken as the answer.
        /// </summary>
        public static Boolean ExistTheme(SessionInfo sessionInfo, string themeType, string themeName)
        {
            var postData = new ReportInDto();
            if (themeList == null || (themeList != null && themeList.Count == 0))
            {
                var retObject = ExecuteMethod<List<ReportTheme>>(sessionInfo, postData, "ReportManagement/GetAllTheme");
                themeList = retObject.Result;
            }

            var result = themeList.Where(obj =>
                !string.IsNullOrEmpty(obj.ThemeName) && !string.IsNullOrEmpty(themeName) &&
                !string.IsNullOrEmpty(obj.ThemeType) && !string.IsNullOrEmpty(themeType) &&
                (obj.ThemeName.ToLower() == themeName.ToLower()
                && obj.ThemeType.ToLower() == themeType.ToLower())).FirstOrDefault();

            if(result == null)
            {
                var postObject = new ReportInDto()
                {
                    ThemeType = themeType,
                    Name = themeName
                };
                AjaxResponse<object> retobj = ExecuteMethod(sessionInfo, postObject, "ReportManagement/ExistTheme");

                if (retobj.Success)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns ThemeContent from a cached match, otherwise the API's Result as a string; a
        /// failed API call gives null rather than an error message.
        /// </summary>
        public static string GetThemeXml(SessionInfo sessionInfo, string themeType, string themeName)
        {
            var postData = new ReportInDto();
            if (themeList == null || (themeList != null && themeList.Count == 0))
            {
                var retObject = ExecuteMethod<List<ReportTheme>>(sessionInfo, postData, "ReportManagement/GetAllTheme");
                themeList = retObject.Result;
            }

            var result = themeList.Where(obj =>
                !string.IsNullOrEmpty(obj.ThemeName) && !string.IsNullOrEmpty(themeName) &&
                !string.IsNullOrEmpty(obj.ThemeType) && !string.IsNullOrEmpty(themeType) &&
                (obj.ThemeName.ToLower() == themeName.ToLower()
                && obj.ThemeType.ToLower() == themeType.ToLower())).FirstOrDefault();

            if(result == null)
            {
                var postObject = new ReportInDto()
                {
                    ThemeType = themeType,
                    Name = themeName
                };
                AjaxResponse<object> retobj = ExecuteMethod(sessionInfo, postObject, "ReportManagement/GetThemeXml");

                if (retobj.Success && retobj.Result != null)
                {
                    return retobj.Result as string;
                }
                else
                {
                    return null;
                }
            }

            // Content from the cache is returned as it was at the last fill.
            return result.ThemeContent;
        }

        /// <summary>
        /// A successful save empties the cache, so the next theme lookup fills it again from the
        /// API.
        /// </summary>
        public static string SaveTheme(SessionInfo sessionInfo, string themeType, string themeName, string themeXml)
        {
            var postData = new ReportInDto();
            postData.ThemeType = themeType;
            postData.Name = themeName;
            postData.Content = themeXml;
            var objRetobj = ExecuteMethod(sessionInfo, postData, "ReportManagement/SaveTheme");

            if (objRetobj.Success)
            {
                // Assigning a new list instead of clearing the old one leaves any reader already
                // enumerating the previous list unaffected.
                themeList = new List<ReportTheme>();
                return null;
            }
            else
            {
                return objRetobj.Error.Message;
            }
        }
    }
}
