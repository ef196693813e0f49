/*
 * Applies role and security changes to the reporting library's Api object for the session found
 * through WsApi.GetApiObject. Each changing method follows one pattern: fetch the Api object,
 * change the roles or the active role, call api.SaveData and return true. Any exception is handed
 * to WsApi.ThrowException, and false is returned only if that call comes back. The single-setting
 * methods all funnel into SetParameter, which uses RoleParam to choose which General property to
 * write and casts the boxed value to that property's type. Settings, folders and data objects
 * always go to the active role.
 */
using System;

namespace WebServiceApi
{
    public class WsRole
    {
        /// <summary>
        /// Selects the property SetParameter writes. The trailing notes give the value type, and
        /// SetParameter casts most values directly, so a boxed value of another type throws
        /// InvalidCastException inside the try.
        /// </summary>
        public enum RoleParam
        {
            ReportPath, // string		
            DateFormat, // string		
            CurrencySymbol, // string		
            SeparatorSymbol, // string		
            DecimalSymbol, // string		
            ServerTimeZoneOffset, // decimal?		
            ReadFilterValues, // bool		
            DbTimeout, // Int		
            ShowGrid, // bool		
            ShowScheduleReports, // bool		
            ShowScheduleReportsEmail, // bool		
            ShowScheduleReportsManager, // bool		
            ScheduleManagerViewLevel, // string		
            LanguageFile, // string		
        };

 
        public static bool Activate(string apiId, string roleId)
        {
            try
            {
                WebReports.Api.Api api = WsApi.GetApiObject(apiId);

                // A null or empty roleId deactivates the current role instead of failing.
                if (string.IsNullOrEmpty(roleId))
                    api.Roles.Deactivate();
                else
                {
                    WebReports.Api.Roles.Role role = api.Roles.GetRole(roleId);

                    // An unknown ID is turned into an exception so nothing is saved for a bad
                    // request.
                    if (role == null)
                        throw new Exception("WsRole.Acivate: roleId: " + roleId + " is invalid");

                    role.Activate();
                }

                // Saving happens after both branches, so a deactivation is persisted as well as an
                // activation.
                api.SaveData();

                return true;
            }
            catch (Exception ex)
            {
                WsApi.ThrowException(ex);
                // Reached only if ThrowException returns normally.
                return false;
            }
        }

        public static bool Add(string apiId, bool includeAllFolders, bool foldersReadOnly, bool allowFolderManagement, bool includeAllDataObjects)
        {
            try
            {
                WebReports.Api.Api api = WsApi.GetApiObject(apiId);
                // NewRole is called with null. A null result is turned into an exception before
                // any flags are set or anything is saved.
                WebReports.Api.Roles.Role role = api.Roles.NewRole(null);

                if (role == null)
                    throw new Exception("WsRole.Add: role is null");

                role.Security.Folders.IncludeAll = includeAllFolders;
                role.Security.Folders.ReadOnly = foldersReadOnly;
                role.Security.Folders.AllowManagement = allowFolderManagement;
                role.Security.DataObjects.IncludeAll = includeAllDataObjects;

                // The new role is activated before saving. Later setters and Add* calls work only
                // on api.Roles.ActiveRole.
                role.Activate();

                api.SaveData();
                return true;
            }
            catch (Exception ex)
            {
                WsApi.ThrowException(ex);
                return false;
            }
        }

        public static bool SetReportVirtualPath(string apiId, string reportPath)
        {
            return WsRole.SetParameter(apiId, RoleParam.ReportPath, reportPath);
        }

        public static bool SetDateFormat(string apiId, string dateFormat)
        {
            return WsRole.SetParameter(apiId, RoleParam.DateFormat, dateFormat);
        }

        public static bool SetCurrencySymbol(string apiId, string currencySymbol)
        {
            return WsRole.SetParameter(apiId, RoleParam.CurrencySymbol, currencySymbol);
        }

        public static bool SetSeparatorSymbol(string apiId, string separatorSymbol)
        {
            return WsRole.SetParameter(apiId, RoleParam.SeparatorSymbol, separatorSymbol);
        }

        public static bool SetDecimalSymbol(string apiId, string decimalSymbol)
        {
            return WsRole.SetParameter(apiId, RoleParam.DecimalSymbol, decimalSymbol);
        }

        public static bool SetServerTimeZoneOffset(string apiId, decimal? serverTimeZoneOffset)
        {
            return WsRole.SetParameter(apiId, RoleParam.ServerTimeZoneOffset, serverTimeZoneOffset);
        }

        public static bool SetReadFilterValues(string apiId, bool readFilterValues)
        {
            return WsRole.SetParameter(apiId, RoleParam.ReadFilterValues, readFilterValues);
        }

        public static bool SetDbTimeout(string apiId, int dbTimeout)
        {
            return WsRole.SetParameter(apiId, RoleParam.DbTimeout, dbTimeout);
        }

        public static bool SetShowGrid(string apiId, bool showGrid)
        {
            return WsRole.SetParameter(apiId, RoleParam.ShowGrid, showGrid);
        }

        public static bool SetShowScheduleReports(string apiId, bool showScheduleReports)
        {
            return WsRole.SetParameter(apiId, RoleParam.ShowScheduleReports, showScheduleReports);
        }

        public static bool SetShowScheduleReportsEmail(string apiId, bool showScheduleReportsEmail)
        {
            return WsRole.SetParameter(apiId, RoleParam.ShowScheduleReportsEmail, showScheduleReportsEmail);
        }

        public static bool SetShowScheduleReportsManager(string apiId, bool showScheduleReportsManager)
        {
            return WsRole.SetParameter(apiId, RoleParam.ShowScheduleReportsManager, showScheduleReportsManager);
        }

        public static bool SetScheduleManagerViewLevel(string apiId, int scheduleManagerViewLevel)
        {
            return WsRole.SetParameter(apiId, RoleParam.ScheduleManagerViewLevel, scheduleManagerViewLevel);
        }

        public static bool SetLanguageFile(string apiId, string languageFile)
        {
            return WsRole.SetParameter(apiId, RoleParam.LanguageFile, languageFile);
        }

        /// <summary>
        /// The wrappers above box values of matching types. For example, SetDbTimeout(id, 30) boxes
        /// int 30, the DbTimeout case unboxes it with (int) and the role is saved.
        /// </summary>
        public static bool SetParameter(string apiId, RoleParam param, object value)
        {
            try
            {
                WebReports.Api.Api api = WsApi.GetApiObject(apiId);
                // GetRole throws when no role is active, so nothing is changed or saved in that
                // case.
                WebReports.Api.Roles.Role role = WsRole.GetRole(api);

                switch (param)
                {
                    case RoleParam.ReportPath: role.General.ReportPath = (string)value; break;
                    case RoleParam.DateFormat: role.General.DateFormat = (string)value; break;
                    case RoleParam.CurrencySymbol: role.General.CurrencySymbol = (string)value; break;
                    case RoleParam.SeparatorSymbol: role.General.SeparatorSymbol = (string)value; break;
                    case RoleParam.DecimalSymbol: role.General.DecimalSymbol = (string)value; break;
                    // Casting to decimal? gives the boxed decimal's value, or null when value is
                    // null, so a missing offset is stored as null.
                    case RoleParam.ServerTimeZoneOffset: role.General.ServerTimeZoneOffset = (decimal?)value; break;
                    case RoleParam.ReadFilterValues: role.General.ReadFilterValues = (bool)value; break;
                    case RoleParam.DbTimeout: role.General.DbTimeout = (int)value; break;
                    case RoleParam.ShowGrid: role.General.ShowGrid = (bool)value; break;
                    case RoleParam.ShowScheduleReports: role.General.ShowScheduleReports = (bool)value; break;
                    case RoleParam.ShowScheduleReportsEmail: role.General.ShowScheduleReportsEmail = (bool)value; break;
                    case RoleParam.ShowScheduleReportsManager: role.General.ShowScheduleReportsManager = (bool)value; break;
                    // Parsed from the value's text with case ignored, so a member name or a number
                    // works. An int 1 becomes "1" and yields the member whose value is 1. A
                    // non-numeric unknown name throws ArgumentException.
                    case RoleParam.ScheduleManagerViewLevel: role.General.ScheduleManagerViewLevel = (WebReports.Api.wrScheduleManagerViewLevel)Enum.Parse(typeof(WebReports.Api.wrScheduleManagerViewLevel), value.ToString(), true); break;
                    case RoleParam.LanguageFile: role.General.LanguageFile = (string)value; break;
                }

                // The switch has no default, so a RoleParam value outside these cases changes
                // nothing yet is still saved and returns true.
                api.SaveData();
                return true;
            }
            catch (Exception ex)
            {
                WsApi.ThrowException(ex);
                return false;
            }
        }

        /// <summary>
        /// The folder entry is built by name and added to the active role with no existence or
        /// duplicate check in this method.
        /// </summary>
        public static bool AddFolder(string apiId, string folderName, bool readOnly, bool propagate)
        {
            try
            {
                WebReports.Api.Api api = WsApi.GetApiObject(apiId);
                WebReports.Api.Roles.Role role = WsRole.GetRole(api);

                WebReports.Api.Roles.Folder folder = new WebReports.Api.Roles.Folder();
                folder.Name = folderName;
                folder.ReadOnly = readOnly;
                folder.Propagate = propagate;

                role.Security.Folders.Add(folder);

                api.SaveData();
                return true;
            }
            catch (Exception ex)
            {
                WsApi.ThrowException(ex);
                return false;
            }
        }

        public static bool AddDataObject(string apiId, string objectName)
        {
            try
            {
                WebReports.Api.Api api = WsApi.GetApiObject(apiId);
                WebReports.Api.Roles.Role role = WsRole.GetRole(api);

                WebReports.Api.Roles.DataObject dataObject = new WebReports.Api.Roles.DataObject();
                dataObject.Name = objectName;

                role.Security.DataObjects.Add(dataObject);

                api.SaveData();
                return true;
            }
            catch (Exception ex)
            {
                WsApi.ThrowException(ex);
                return false;
            }
        }

        /// <summary>
        /// objectNameOrId is stored in ObjectName, so that one field holds whichever form the
        /// caller sent.
        /// </summary>
        public static bool AddDataObjectRow(string apiId, string objectNameOrId, string filterString)
        {
            try
            {
                WebReports.Api.Api api = WsApi.GetApiObject(apiId);
                WebReports.Api.Roles.Role role = WsRole.GetRole(api);

                WebReports.Api.Roles.DataObjectRow dataObjectRow = new WebReports.Api.Roles.DataObjectRow();
                dataObjectRow.ObjectName = objectNameOrId;
                dataObjectRow.FilterString = filterString;

                role.Security.DataObjectRows.Add(dataObjectRow);

                api.SaveData();
                return true;
            }
            catch (Exception ex)
            {
                WsApi.ThrowException(ex);
                return false;
            }
        }

        public static string GetRolesXML(string apiId)
        {
            // Reads roles from PageInfo.SetupData rather than api.Roles and has no try/catch, so
            // failures propagate directly instead of going through WsApi.ThrowException.
            return WsApi.GetApiObject(apiId).PageInfo.SetupData.Roles.GetXML();
        }

        /// <summary>
        /// Shared by SetParameter and the Add* methods. Throwing here sends control to each
        /// caller's catch before any change is made.
        /// </summary>
        private static WebReports.Api.Roles.Role GetRole(WebReports.Api.Api api)
        {
            WebReports.Api.Roles.Role role = api.Roles.ActiveRole;

            if (role == null)
                throw new Exception("WsRole.GetRole: active role is null");

            return role;
        }
    }
}
