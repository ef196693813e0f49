/*
 * Creates report parameters and changes their values for web-service calls. Each public method
 * resolves the Api object from apiId, changes parameter objects and calls api.SaveData once at the
 * end. ModifyProcess and GetParameter are the shared path that finds a parameter by id and throws
 * when it is missing.
 */
using System;
using WebReports.Api;
using wrApi = WebReports.Api.Api;

namespace WebServiceApi
{
    /// <summary>
    /// Wrapper methods for WebService API
    /// Adds parameters
    /// </summary>
    public class WsParameter
    {
        #region Add parameter methods

        /// <summary>
        /// parameterIds and parameterValues are parallel arrays read by index. The loop is bounded
        /// by parameterIds, so parameterValues needs at least as many entries. SaveData runs once
        /// after every value is set, so a failure on any id skips it.
        /// </summary>
        public static bool ModifyMultiple(string apiId, string[] parameterIds, string[] parameterValues)
        {
            try
            {
                wrApi api = WsApi.GetApiObject(apiId);
                for (int ix=0; ix<parameterIds.Length; ix++)
                    ModifyProcess(api, parameterIds[ix], parameterValues[ix]);
                api.SaveData(false);
            }
            catch (Exception ex)
            {
                WsApi.ThrowException(ex);
                return false;
            }
            return true;
        }

        public static bool Modify(string apiId, string parameterId, string parameterValue)
        {
            try
            {
                wrApi api = WsApi.GetApiObject(apiId);
                ModifyProcess(api, parameterId, parameterValue);
                api.SaveData(false);
            }
            catch (Exception ex)
            {
                WsApi.ThrowException(ex);
                return false;
            }
            return true;
        }

        private static bool ModifyProcess(wrApi api, string parameterId, string parameterValue)
        {
            // GetParameter throws by default, so an unknown id aborts the whole Modify or
            // ModifyMultiple call.
            WebReports.Api.Common.Parameter parameter = GetParameter(api, parameterId);
            parameter.Value = parameterValue;
            return true;
        }

        public static bool Add(string apiId, string parameterId, string parameterValue,
                                int dataType, bool isHidden, string promptText)
        {
            try
            {
                wrApi api = WsApi.GetApiObject(apiId);
                // Add refuses duplicates: an id that already exists throws before NewParameter is
                // called.
                WebReports.Api.Common.Parameter parameter = api.Parameters.GetParameter(parameterId, true);
                if (parameter != null)
                    throw new Exception(string.Format("Parameter ID already exists: {0}", parameterId));


                WebReports.Api.Common.ParameterObjectManager parameterManager = api.Parameters;

                WebReports.Api.Common.Parameter oParameter = parameterManager.NewParameter(parameterId);
                oParameter.Value = parameterValue;
                // dataType is the integer value of a DataType member.
                oParameter.DataType = (DataType)dataType;
                oParameter.IsHidden = isHidden;
                oParameter.PromptText = promptText;

                // save the parameter
                api.SaveData(false);
                return true;
            }
            catch (Exception ex)
            {
                WsApi.ThrowException(ex);
                return false;
            }
        }

        private static WebReports.Api.Common.Parameter GetParameter(wrApi api, string parameterId,
                                                                    bool throwException = true)
        {
            WebReports.Api.Common.Parameter parameter = api.Parameters.GetParameter(parameterId, true);
            // With throwException set to false, the caller receives null for an unknown id instead
            // of an exception.
            if (parameter == null && throwException)
                throw new Exception("WsParameter.GetParameter: unable to retrieve parameterId: " + parameterId);
            return parameter;
        }
        #endregion
    }
}
