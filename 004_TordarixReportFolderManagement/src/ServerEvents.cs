/*
 * Hooks report-engine events to adjust a report before it runs. Before execution, filters bound to
 * the DocumentId parameter and list filters receive the split document IDs, and filters left with
 * no value are dropped. Once the SQL is built, the first entity whose name holds "TV_" is looked
 * up in cached metadata. On a match, a date range is validated against the financial year list, a
 * configured Oracle function or procedure returns a request ID, and the SQL is wrapped so only
 * rows with that REQUESTID come back. Metadata and filter-config rows are read once into static
 * lists shared by every call.
 */
using Oracle.DataAccess.Client;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using WebReports.Api;
using WebReports.Api.Common;
using WebReports.Api.Data;
using WebReports.Api.Reports;
using Newtonsoft.Json;

namespace Tordarix.ReportFolderManagement
{
    /// <summary>
    /// This class defines event handler for Application
    /// </summary>
    public class ServerEvents
    {
        /// <summary>
        /// Filter-config rows from EX_MDREPORTFILTERCONFIG, shared by all calls because the field
        /// is static. SetReportParam fills it when it is found empty, and it is not reloaded while
        /// it holds rows.
        /// </summary>
        private static List<ReportParamConfig> reportParamList = new List<ReportParamConfig>();
        /// <summary>
        /// Rows from EX_MDREPORTDATA, matched by ShortCode against entity names. GetReporMetaData
        /// fills it on first use, and the rows are kept while the list is non-empty.
        /// </summary>
        private static List<ReportMetaData> reportMetaDataList = new List<ReportMetaData>();

        public ServerEvents()
        {
        }
        /// <summary>
        /// This event will be thrown before the report execution call back for the report.
        /// </summary>
        /// <param name="sessionInfo">Session Object</param>
        /// <returns>String value indicating any error message</returns>
        public static string OnReportExecuteStart(SessionInfo sessionInfo)
        {
            // Only the first parameter with Id exactly "DocumentId" is used. When it is absent or
            // empty, docIds stays null and the loop below only prunes empty filters.
            Parameter docId = sessionInfo.SetupData.Parameters.Where(obj => obj.Id == "DocumentId").FirstOrDefault();
            string[] docIds = null;
            if (docId != null && !string.IsNullOrEmpty(docId.Value))
            {
                string seperator = "|~|";
                // StringSplitOptions.None keeps empty pieces, so "A|~||~|B" yields "A", "", "B",
                // and the empty ID is added as a filter value too.
                docIds = docId.Value.Split(new string[] { seperator }, StringSplitOptions.None);
            }
            ReportFilterCollection execFilters = sessionInfo.Report.ExecFilters;
            for (int i = 0; i < execFilters.Count; ++i)
            {
                Filter reportFilter = execFilters[i];
                // Matches a filter whose value is the placeholder "@DocumentId@", or any
                // InList/NotInList filter. So when document IDs exist, every list filter gets
                // them, not only the one bound to the placeholder.
                if ((docId != null && reportFilter.Value == string.Format("@{0}@", docId.Id)) || reportFilter.Operator == wrFilterOperator.InList || reportFilter.Operator == wrFilterOperator.NotInList)
                {
                    if (docIds != null)
                    {
                        // Clearing first makes the document IDs replace, not extend, the values
                        // the filter held.
                        reportFilter.DataValues.Clear();
                        foreach (string id in docIds)
                        {
                            reportFilter.AddValue(id);
                        }
                    }
                    else
                    {
                        if (reportFilter.Value.Length == 0)
                        {
                            // Removing shifts the next filter into slot i, and the decrement makes
                            // the loop revisit that slot. Example: filters [x, empty, y], removing
                            // index 1 moves y to 1; i drops to 0, and ++i lands on y.
                            execFilters.RemoveAt(i);
                            i--;
                        }
                    }
                }
                else
                {
                    if (reportFilter.Value.Length == 0)
                    {
                        execFilters.RemoveAt(i);
                        i--;
                    }
                }
            }
            return null; //Return NULL so that the Report can be executed. 
        }

        /// <summary>
        /// This event will be thrown before the report execution call back 
        /// for the report. And the SQL statement has been constructed.
        /// This event can be used to modify the SQL statement or bind parameter variables.
        /// </summary>
        /// <param name="sessionInfo">Session Object</param>
        /// <param name="exectuionSql">Report Excecution SQL string</param>
        /// <param name="sqlObject">SQL Object</param>
        /// <returns>Updated Report Excecution SQL string</returns>
        public static string OnExecuteSqlStatementConstructed(SessionInfo sessionInfo, string exectuionSql, SqlObject sqlObject)
        {
            // Rebuilds a plain Oracle connection string from three parts of the report's own
            // connection, so the lookups and the request-ID call below reach the same data source
            // and user as the report query.
            string curDataSourceName = sqlObject.DbConnect.GetConnectionStringParam("DATA SOURCE");
            string curUserId = sqlObject.DbConnect.GetConnectionStringParam("USER ID");
            string curPassword = sqlObject.DbConnect.GetConnectionStringParam("PASSWORD");
            string curConStr = string.Format("DATA SOURCE={0};USER ID={1};PASSWORD={2}", curDataSourceName, curUserId, curPassword);

            // Lazy load of the shared metadata cache. A table with no rows leaves the list empty,
            // so the query runs again on every call.
            if (reportMetaDataList == null || (reportMetaDataList != null && reportMetaDataList.Count == 0))
            {
                GetReporMetaData(curConStr);
            }
            bool isversionTable = false;
            string metaName = "";
            var dbName = "";
            ReportMetaData reportMetaData = null;


            foreach (Entity entity in sessionInfo.Report.Entities)
            {
                // Contains is case-sensitive. The loop stops at the first entity holding "TV_"
                // whether or not a metadata row matches it, so later entities are never tried. An
                // unmatched first hit leaves the SQL unchanged.
                if (entity.DbName.Contains("TV_"))
                {
                    dbName = entity.DbName;
                    // ShortCode is compared with the full entity DbName, ignoring case, so the
                    // metadata row must carry the exact table name.
                    reportMetaData = reportMetaDataList.Where(obj => obj.ShortCode.ToLower() == dbName.ToLower()).FirstOrDefault();
                    if (reportMetaData != null)
                    {
                        metaName = reportMetaData.SourceName;
                        isversionTable = true;
                    }
                    break;

                }
            }


            if (isversionTable)
            {
                // Defaults before parameters are applied: April 1 of the current calendar year up
                // to today, with user 0.
                DateTime dateFrom = new DateTime(DateTime.Now.Year, 04, 1);
                DateTime dateTo = DateTime.Now.Date;
                int userId = 0;

                Parameter dateFromE = sessionInfo.SetupData.Parameters.Where(obj => obj.Id == "DTFR").FirstOrDefault();
                Parameter dateToE = sessionInfo.SetupData.Parameters.Where(obj => obj.Id == "DTTO").FirstOrDefault();
                Parameter userIdE = sessionInfo.SetupData.Parameters.Where(obj => obj.Id == "userId").FirstOrDefault();

                if (dateFromE != null && !string.IsNullOrEmpty(dateFromE.Value))
                {
                    // Only the first ten characters are parsed against Util.formats, so a trailing
                    // time part is ignored. A value shorter than ten characters throws, and one
                    // matching none of the formats throws FormatException.
                    dateFrom = DateTime.ParseExact(dateFromE.Value.Substring(0, 10), Util.formats, CultureInfo.InvariantCulture, DateTimeStyles.None).Date;
                }
                if (dateToE != null && !string.IsNullOrEmpty(dateToE.Value))
                {
                    dateTo = DateTime.ParseExact(dateToE.Value.Substring(0, 10), Util.formats, CultureInfo.InvariantCulture, DateTimeStyles.None).Date;
                }
                if (userIdE != null && !string.IsNullOrEmpty(userIdE.Value))
                {
                    // On a non-numeric value TryParse sets userId to 0, the same as no parameter.
                    int.TryParse(userIdE.Value, out userId);
                }

                Parameter yearSer = sessionInfo.SetupData.Parameters.Where(obj => obj.Id == "yearList").FirstOrDefault();
                FinancialYear finYear = null;

                if (yearSer != null)
                {
                    Parameter dtworkdate = sessionInfo.SetupData.Parameters.Where(obj => obj.Id == "CurrentWorkDate").FirstOrDefault();
                    string workDate = "";

                    if (dtworkdate != null && !string.IsNullOrEmpty(dtworkdate.Value))
                    {
                        workDate = dtworkdate.Value;
                    }

                    if (!string.IsNullOrEmpty(workDate))
                    {
                        // yearList carries a JSON array of FinancialYear objects. The work date,
                        // unlike DTFR and DTTO, is parsed whole, so it must match one of
                        // Util.formats without trimming.
                        List<FinancialYear> listFinYear = JsonConvert.DeserializeObject<List<FinancialYear>>(yearSer.Value);
                        DateTime dateValue = DateTime.ParseExact(workDate, Util.formats, CultureInfo.InvariantCulture, DateTimeStyles.None);


                        // Picks the first year whose bounds contain the work date, with both ends
                        // inclusive and compared on date only.
                        finYear = listFinYear.Where(obj => obj.DtFrom.Date <= dateValue.Date && obj.DtTo.Date >= dateValue.Date).Select(obj => obj).FirstOrDefault();
                        if (finYear != null)
                        {
                            // Explicit DTFR/DTTO win over the year bounds. With neither given, the
                            // range becomes the matched year's DtFrom..DtTo; with only DTFR given,
                            // its value stays and only the end comes from the year.
                            if (dateFromE == null || string.IsNullOrEmpty(dateFromE.Value))
                            {
                                dateFrom = finYear.DtFrom.Date;
                            }
                            if (dateToE == null || string.IsNullOrEmpty(dateToE.Value))
                            {
                                dateTo = finYear.DtTo.Date;
                            }
                        }
                    }
                }

                // ThowError throws, so each failed check here stops the SQL rewrite and the report
                // run.
                if (dateFrom > dateTo)
                {
                    ThowError("From date can't be less than To date.");
                }

                // Without a yearList parameter, a work date, or a year containing that date,
                // finYear stays null and the run is rejected, so version-table reports need all
                // three. A range reaching outside the matched year on either side is also
                // rejected.
                if (finYear != null)
                {
                    if (!(finYear.DtFrom.Date <= dateFrom && finYear.DtTo.Date >= dateTo))
                    {
                        ThowError("Work date must be within Accouting year.");
                    }
                }
                else
                {
                    ThowError("No Financial does not exists.");
                }

                // Same lazy load as the metadata cache, done only once a version table has been
                // found.
                if (reportParamList == null || (reportParamList != null && reportParamList.Count == 0))
                {
                    SetReportParam(curConStr);
                }

                // DisplayOrder fixes the order of the extra arguments. ODP.NET binds by position
                // unless BindByName is set, so this order, after the three fixed parameters, must
                // match the routine's signature.
                List<ReportParamConfig> reportConfig = reportParamList.Where(obj => obj.ShortCode.ToLower() == dbName.ToLower()).Select(obj => obj).OrderBy(o => o.DisplayOrder).ToList();

                List<OracleParameter> reportParams = new List<OracleParameter>();
                string argumentList = "";

                if (reportConfig.Count() > 0)
                {
                    foreach (var repFilter in reportConfig)
                    {
                        string filterValue = null;
                        if (sessionInfo.Report.ExecFilters.Count > 0)
                        {
                            // A filter counts when its DbName equals the column name alone or
                            // prefixed by the entity name, ignoring case. Its ValueStr is
                            // preferred, and Value is used only when ValueStr is empty.
                            filterValue = sessionInfo.Report.ExecFilters.Where(obj => obj.DbName.ToLower() == repFilter.ColumnName.ToLower() || obj.DbName.ToLower() == (dbName + "." + repFilter.ColumnName).ToLower()).Select(obj => string.IsNullOrEmpty(obj.ValueStr) ? obj.Value : obj.ValueStr).FirstOrDefault();
                        }
                        if (string.IsNullOrEmpty(filterValue))
                        {
                            // Fallback to a report parameter named like the column. Its value is
                            // split on "|#|" and the last non-empty piece is kept: "A|#|B" gives
                            // "B".
                            filterValue = sessionInfo.Report.ExecParameters.Where(o => o.Id.ToLower() == repFilter.ColumnName.ToLower()).Select(obj => obj.Value).FirstOrDefault();
                            if (!string.IsNullOrEmpty(filterValue))
                            {
                                string[] values = filterValue.Trim().Split(new string[] { "|#|" }, StringSplitOptions.RemoveEmptyEntries);
                                filterValue = values[values.Length - 1];
                            }

                        }
                        OracleParameter param = new OracleParameter();
                        param.ParameterName = repFilter.ParamName;
                        OracleDbType type = GetDbType(repFilter.DataType);
                        // GetDbType returns Object only for LIST columns. Here that value is a
                        // marker, and such parameters are sent as Varchar2 associative arrays.
                        param.OracleDbType = type == OracleDbType.Object ? OracleDbType.Varchar2 : type;
                        if (string.IsNullOrEmpty(filterValue))
                        {
                            // An empty scalar is sent as NULL, while an empty list is sent as the
                            // one-element array ["0"] built by ColumnValuesToArray.
                            if (type != OracleDbType.Object)
                            {
                                param.Value = DBNull.Value;
                            }
                            else
                            {
                                param.Value = ColumnValuesToArray("");
                                param.CollectionType = OracleCollectionType.PLSQLAssociativeArray;
                            }
                        }
                        else
                        {
                            if (type == OracleDbType.Object)
                            {
                                // List values arrive "|~|"-separated and are split by
                                // ColumnValuesToArray.
                                param.Value = ColumnValuesToArray(filterValue);
                                param.CollectionType = OracleCollectionType.PLSQLAssociativeArray;
                            }
                            else
                            {
                                param.Value = filterValue;
                            }
                        }
                        // Builds the bind list for the function form. Example: configs with
                        // ParamName P1 then P2 give ",:P1,:P2", appended after
                        // ":pdtfr,:pdtto,:pconusr".
                        argumentList = argumentList + ",:" + param.ParameterName;
                        reportParams.Add(param);
                    }
                }

                using (OracleConnection connection = InitConnection(curConStr))
                {
                    OracleCommand cmd = new OracleCommand();
                    cmd.Connection = connection;
                    cmd.InitialLONGFetchSize = 1000;
                    // The three fixed inputs are added first, matching the leading placeholders of
                    // the function call and the first three positions of the procedure.
                    cmd.Parameters.Add("pdtfr", OracleDbType.Date).Value = dateFrom;
                    cmd.Parameters.Add("pdtto", OracleDbType.Date).Value = dateTo;
                    cmd.Parameters.Add("pconusr", OracleDbType.Int64).Value = userId;
                    if (reportParams.Count > 0) cmd.Parameters.AddRange(reportParams.ToArray());

                    // Logs each bound name and value before the command runs.
                    string exeParam = GetExeParamValue(cmd.Parameters);
                    Util.WriteLog(sessionInfo, "Input value :" + exeParam, false);
                    Util.WriteLog(sessionInfo, "SQL  :" + cmd.CommandText, false);
                    string requestId = "";

                    // SourceType "F" calls SourceName as a function through DUAL and takes its
                    // scalar result as the request ID. Any other value calls it as a stored
                    // procedure whose output PRETURNID, added last and sized 50, carries the ID.
                    if (reportMetaData.SourceType == "F")
                    {
                        cmd.CommandText = "SELECT " + metaName + "(:pdtfr,:pdtto,:pconusr" + argumentList + ") FROM DUAL";
                        cmd.CommandType = CommandType.Text;
                        requestId = cmd.ExecuteScalar().ToString();
                    }
                    else
                    {
                        cmd.CommandText = metaName;
                        cmd.CommandType = CommandType.StoredProcedure;
                        OracleParameter outPara = cmd.Parameters.Add("PRETURNID", OracleDbType.NVarchar2, 50);
                        outPara.Direction = ParameterDirection.Output;
                        cmd.ExecuteNonQuery();
                        requestId = outPara.Value.ToString();
                    }

                    // Column reference that uses the connection's user ID as the schema and
                    // double-quotes the entity name, so its case is kept as stored in DbName.
                    string requestIdSql = curUserId + ".\"" + dbName + "\".REQUESTID";
                    // Splices the REQUESTID column in before the first FROM keyword outside
                    // quotes, found case-insensitively. If the select list itself contains a
                    // subquery, the column lands in the wrong place; if no FROM exists,
                    // index is -1 and Substring throws.
                    int index = -1;
                    // Quoted identifiers and string literals are matched as whole tokens, so a
                    // FROM inside them is consumed with the token and never becomes a match of its
                    // own.
                    foreach (Match m in Regex.Matches(exectuionSql, "\"[^\"]*\"|'[^']*'|\\bFROM\\b", RegexOptions.IgnoreCase))
                    {
                        if (m.Value.ToUpper() == "FROM")
                        {
                            index = m.Index;
                            break;
                        }
                    }
                    // Example: "SELECT T.A FROM X" becomes "SELECT T.A , USR."TV_X".REQUESTID as
                    // REQUESTID FROM X", which is then wrapped as SELECT * FROM ( ... ) A WHERE
                    // A.REQUESTID = 'id'.
                    string selectPart = exectuionSql.Substring(0, index);
                    selectPart = selectPart + " , " + requestIdSql + " as REQUESTID ";
                    exectuionSql = selectPart + exectuionSql.Substring(index);
                    // Doubling single quotes keeps a quote inside the request ID from ending the
                    // string literal.
                    exectuionSql = "SELECT * FROM ( " + exectuionSql + ") A WHERE A.REQUESTID = '" + requestId.Replace("'", "''") + "'";
                }
            }
            // Reached for every report. SQL without a version table passes through unchanged but
            // is still logged and copied.
            Util.WriteLog(sessionInfo, "Final SQL " + exectuionSql, false);
            // The ExecutingSQL parameter, when the report defines one, receives the final
            // statement.
            if (sessionInfo.GetParameter("ExecutingSQL") != null)
            {
                sessionInfo.GetParameter("ExecutingSQL").Value = exectuionSql;
            }
            return exectuionSql;
        }

        /// <summary>
        /// This event is typically useful for modifying the where clause of a Sql Statement.
        /// </summary>
        /// <param name="sessionInfo">Session Object</param>
        /// <param name="exectuionSql">Report Excecution SQL string</param>
        /// <param name="sqlObject">SQL Object</param>
        /// <returns>Updated reference to the Report Excecution SQL string</returns>
        public static string OnFilterSqlStatmentConstructed(SessionInfo sessionInfo, string exectuionSql, SqlObject sqlObject)
        {
            // Entity names are restored only when none of them appears in the lowercased SQL.
            bool containsEntityName = false;
            foreach (Entity entity in sessionInfo.Report.Entities)
            {
                if (exectuionSql.ToLower().Contains(entity.DbName))
                {
                    containsEntityName = true;
                }
            }

            if (!containsEntityName)
            {
                foreach (Entity entity in sessionInfo.Report.Entities)
                {
                    string orgName = entity.DbName;
                    string replaceName = orgName.Replace("$", "_");
                    // Puts the original name back wherever the SQL carries its "$"-to-"_" form.
                    // Example: entity "A$B" is restored from "A_B". A name without "$" is replaced
                    // by itself.
                    exectuionSql = exectuionSql.Replace(replaceName, orgName);
                }
            }

            return exectuionSql;
        }

        /// <summary>
        /// This event will be thrown when values from parameter dialog is submitted by 
        /// the user and before page is returned to the user for processing
        /// </summary>
        /// <param name="sessionInfo">Session Object</param>
        /// <returns>String value indicating any error message</returns>
        public static string OnOkParametersDialog(SessionInfo sessionInfo)
        {
            // Returning null reports no error, so submitted values are accepted as given.
            return null;
        }



        /// <summary>
        /// This function is used to store the report to a database.
        /// </summary>
        /// <param name="sessionInfo">SessionInfo object</param>
        /// <param name="actionType">Action Type ie show or 
        /// save</param>
        /// <param name="jsonData">Other Parameters serialized into JSON</param>
        /// <returns>Javascript to be returned to browser</returns>
        public static object SaveReport(SessionInfo sessionInfo, string actionType, string jsonData)
        {
            // The client calls this in steps. Null sends script that calls back with "show";
            // "show" opens the parent page's save window with the report's ID, encoded name and
            // description; "save" receives that window's JSON.
            switch (actionType)
            {
                case null:
                    //Called when the page is initially ran; calls back with a parameter of "show"
                    sessionInfo.JavascriptAction.SetJsCode("clientInfo.refreshDataOnReturn = false; "
                        + "clientInfo.ServerCallback(\"SaveReport\", \"show\");");
                    break;
                case "show":
                    // Name and description pass through EncodeString before being placed inside
                    // double-quoted script arguments.
                    sessionInfo.JavascriptAction.SetJsCode(string.Format("parent.ShowSaveReportWindow(clientInfo,\"{0}\",\"{1}\",\"{2}\");", sessionInfo.Report.Id, sessionInfo.JavascriptAction.EncodeString(sessionInfo.Report.Name), sessionInfo.JavascriptAction.EncodeString(sessionInfo.Report.Description)));
                    break;
                case "save":
                    //We deserialize the JSON data called from ServerCallback method here
                    SaveReportData storeReport = Json.Deserialize(jsonData, typeof(SaveReportData), false) as SaveReportData;
                    // Serialize report object 
                    string reportXml = sessionInfo.ReportObject.GetXml();

                    sessionInfo.JavascriptAction.SetJsCode("clientInfo.Alert(\"Report has been saved\");");
                    break;
                // Any other action string throws, naming the value.
                default:
                    throw new Exception(string.Format("Invalid actionType: {0}", actionType));
            }
            // The returned object is the session's JavascriptAction holding the script set above.
            return sessionInfo.JavascriptAction;
        }


        /// <summary>
        /// Appends an HTML line break to the message and throws a plain Exception, so callers never
        /// continue past it.
        /// </summary>
        private static void ThowError(string errorMsg)
        {
            throw new Exception(errorMsg + "<br/>");
        }

        /// <summary>
        /// Concatenates every parameter into one log line, such as " Name :pconusr ## Value :0". A
        /// null value prints "null".
        /// </summary>
        private static string GetExeParamValue(OracleParameterCollection reportParams)
        {
            string paramValue = "";
            for (int i = 0; i < reportParams.Count; i++)
            {
                OracleParameter param = reportParams[i];
                paramValue = paramValue + " Name :" + param.ParameterName + " ## Value :" + (param.Value != null ? param.Value.ToString() : "null");
            }
            return paramValue;
        }

        /// <summary>
        /// Returns the connection string of the first setup data source with exactly this name, or
        /// null when none matches.
        /// </summary>
        private static string GetConnectionStr(SessionInfo sessionInfo, string dataSourceName)
        {
            return sessionInfo.SetupData.DataSources.Where(obj => obj.Name == dataSourceName).Select(obj => obj.DataConnStr).FirstOrDefault();
        }

        /// <summary>
        /// Returns an opened connection. The caller owns it and disposes it, as each caller here
        /// does with using.
        /// </summary>
        private static OracleConnection InitConnection(string connectionStr)
        {
            OracleConnection connection = new OracleConnection(connectionStr);
            connection.Open();
            return connection;
        }

        /// <summary>
        /// Replaces the shared filter-config cache with every row of EX_MDREPORTFILTERCONFIG. The
        /// reader is closed in finally whether or not reading fails, and the connection is closed
        /// by its using block.
        /// </summary>
        private static void SetReportParam(string conStr)
        {
            OracleDataReader dataReader = null;
            try
            {
                using (OracleConnection connection = InitConnection(conStr))
                {
                    Console.Write("Connection open.");

                    OracleCommand cmd = new OracleCommand();
                    cmd.Connection = connection;
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "SELECT * FROM EX_MDREPORTFILTERCONFIG ";
                    dataReader = cmd.ExecuteReader();
                    reportParamList = new List<ReportParamConfig>();
                    while (dataReader.Read())
                    {
                        // Convert.ToString turns a NULL column into an empty string, but
                        // Convert.ToInt32 throws on a NULL DISPLAY_ORDER.
                        reportParamList.Add(new ReportParamConfig()
                        {
                            ColumnName = Convert.ToString(dataReader["COLUMNNAME"]),
                            DataType = Convert.ToString(dataReader["DATATYPE"]),
                            ShortCode = Convert.ToString(dataReader["SHORTCODE"]),
                            ParamName = Convert.ToString(dataReader["PARAMNAME"]),
                            DisplayOrder = Convert.ToInt32(dataReader["DISPLAY_ORDER"]),
                        });

                    }
                }
            }
            finally
            {
                if (dataReader != null) dataReader.Close();
                Console.Write("Connection close.");
            }
        }

        /// <summary>
        /// Same pattern as SetReportParam, for EX_MDREPORTDATA. SourceType chooses function or
        /// procedure, and SourceName is the routine called.
        /// </summary>
        private static void GetReporMetaData(string conStr)
        {
            OracleDataReader dataReader = null;
            try
            {
                using (OracleConnection connection = InitConnection(conStr))
                {
                    Console.Write("Connection open.");

                    OracleCommand cmd = new OracleCommand();
                    cmd.Connection = connection;
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "SELECT * FROM EX_MDREPORTDATA ";
                    dataReader = cmd.ExecuteReader();
                    reportMetaDataList = new List<ReportMetaData>();
                    while (dataReader.Read())
                    {
                        reportMetaDataList.Add(new ReportMetaData()
                        {
                            ReportName = Convert.ToString(dataReader["REPORTNAME"]),
                            ShortCode = Convert.ToString(dataReader["SHORTCODE"]),
                            SourceName = Convert.ToString(dataReader["SOURCENAME"]),
                            SourceType = Convert.ToString(dataReader["SOURCETYPE"]),
                            IsCsutom = Convert.ToBoolean(dataReader["ISCUSTOM"])
                        });

                    }
                }
            }
            finally
            {
                if (dataReader != null) dataReader.Close();
                Console.Write("Connection close.");
            }
        }

        /// <summary>
        /// Case-insensitive map from config DataType to an Oracle type. Unknown names fall back to
        /// NVarchar2, and LIST maps to the Object marker that callers treat as an array.
        /// </summary>
        private static OracleDbType GetDbType(string dbType)
        {
            dbType = dbType.ToUpper();
            switch (dbType)
            {
                case "NUMBER":
                    return OracleDbType.Decimal;
                case "DATE":
                    return OracleDbType.Date;
                case "CHAR":
                    return OracleDbType.Char;
                case "VARCHAR":
                    return OracleDbType.NVarchar2;
                case "LIST":
                    return OracleDbType.Object;
                default:
                    return OracleDbType.NVarchar2;
            }
        }

        /// <summary>
        /// Turns a "|~|"-separated list into the array bound to a PL/SQL associative array.
        /// Example: "10|~|20" gives ["10","20"], while "" or only separators gives ["0"], so the
        /// array is never empty.
        /// </summary>
        private static string[] ColumnValuesToArray(string filterValue)
        {
            string[] values = null;
            string seperator = "|~|";

            string[] arrValues = filterValue.Trim().Split(new string[] { seperator }, StringSplitOptions.RemoveEmptyEntries);

            if (arrValues == null || arrValues.Length == 0)
            {
                values = new string[1];
                values[0] = null;
                values[0] = string.IsNullOrEmpty(values[0]) ? "0" : values[0];
            }
            else
            {
                values = arrValues;
                if (values.Length == 1)
                {
                    values[0] = string.IsNullOrEmpty(values[0]) ? "0" : values[0];
                }
            }
            return values;
        }
    }
}
