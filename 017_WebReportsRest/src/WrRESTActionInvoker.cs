/*
 * Dispatches REST calls through reflection. At startup, ExtractAllActionInformation scans the
 * assembly for types with a ServiceName field and indexes each method that has an
 * ActionNameAttribute under a SERVICE_Action_VERB key. ExecuteAction matches a URL against the
 * registered routes to get the action and route values, and merges the api object, query values,
 * route values and the payload into one parameter dictionary. It then builds the key, constructs
 * the controller and invokes the method with arguments from GetArgsArray. The index is static, so
 * the scan must run before any dispatch.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WebReports.Rest
{
    using System;
    using System.Linq;
    using System.Reflection;
    using System.Collections.Generic;
    using System.Web;
    using System.Web.Mvc;
    using System.IO;
    using System.Xml.Serialization;
    using Newtonsoft.Json;
    using System.Web.Routing;
    using System.Text.RegularExpressions;
    using WebReports.Api.Common;

    [RESTErrorHandler()]
    public static class WrRESTActionInvoker
    {
        private static readonly WebReports.Api.Common.Logger logger = Log.GetLogger("Lanvalin Logger");
        /// <summary>
        /// Cached reflection data for one action: the declaring type, its parameterless
        /// constructor, the method and its parameters. After registration, ActionName holds the
        /// full lookup key.
        /// </summary>
        private class ActionInfo
        {
            public string ActionName { get; set; }
            public string HttpVerb { get; set; }
            public Type ActionClass { get; set; }
            public ConstructorInfo ActionConstructor { get; set; }
            public MethodInfo ActionMethod { get; set; }
            public ParameterInfo[] ActionParameters { get; set; }

            /// <summary>
            /// Places one argument per parameter by its Position, in three tiers. A named value
            /// with the parameter's name wins. Otherwise, if a payload entry exists, the parameter
            /// is built from the payload, or default-constructed when the payload is empty.
            /// Otherwise it is default-constructed, or left null when the type has no public
            /// parameterless constructor.
            /// </summary>
            public object[] GetArgsArray(Dictionary<string, object> namedParameters, string action)
            {
                object[] argumentsArray = new object[ActionParameters.Length];
                foreach (ParameterInfo param in ActionParameters)
                {
                    // check if the named parameter exists, if it does use it
                    if (namedParameters.ContainsKey(param.Name))
                    {
                        // Values are passed through without conversion. Route and query values are
                        // strings, so a parameter of another type with the same name makes the
                        // later Invoke fail.
                        argumentsArray[param.Position] = namedParameters[param.Name];
                    }
                    // if the named parameter doesn't exist, but the payload does - it's probably a json payload
                    // this is special case handling - if there happens to be only one place to put the entire payload
                    // just create that object
                    else if (namedParameters.ContainsKey("payload"))
                    {
                        object constructedParameter;
                        // Each parameter not matched by name gets its own object deserialized from
                        // the same payload dictionary.
                        if (namedParameters["payload"] != null && ((Dictionary<string, object>)namedParameters["payload"]).Count > 0)
                        {
                            constructedParameter = DictionaryToObject(param.ParameterType, (Dictionary<string, object>)namedParameters["payload"]);
                        }
                        else
                        {
                            constructedParameter = param.ParameterType.GetConstructor(Type.EmptyTypes).Invoke(null);
                        }
                        // Id comes from the route or query value named id and overwrites any Id
                        // read from the payload. The stored value is set as is, so the property
                        // type must accept it.
                        PropertyInfo IdField = param.ParameterType.GetProperty("Id");
                        if (namedParameters.ContainsKey("id") && IdField != null)
                        {
                            IdField.SetValue(constructedParameter, namedParameters["id"]);
                        }
                        argumentsArray[param.Position] = constructedParameter;
                    }
                    // if we haven't determined the object at this point, construct it using the constructor
                    else
                    {
                        ConstructorInfo constructor = param.ParameterType.GetConstructor(new Type[] { });
                        object constructedParameter = constructor != null ? constructor.Invoke(null) : null;
                        PropertyInfo IdField = param.ParameterType.GetProperty("Id");
                        if (namedParameters.ContainsKey("id") && IdField != null)
                        {
                            IdField.SetValue(constructedParameter, namedParameters["id"]);
                        }
                        argumentsArray[param.Position] = constructedParameter;
                    }
                }
                return argumentsArray;
            }
        }

        /// <summary>
        /// Maps keys such as REPORTS_Run_GET to action data. It is filled by
        /// ExtractAllActionInformation and only read by ExecuteAction.
        /// </summary>
        private static Dictionary<string, ActionInfo> actionNameDictionary = new Dictionary<string, ActionInfo>();

        /// <summary>
        /// Iterate over the entire assembly to extract all the information needed to invoke an action method
        /// </summary>
        public static void ExtractAllActionInformation()
        {
            try
            {
                // Only types with a field named ServiceName take part. The field is read with a
                // null target, so it must be static.
                foreach (Type wrRESTAction in Assembly.GetExecutingAssembly().GetTypes())
                {
                    FieldInfo serviceNameField = wrRESTAction.GetField("ServiceName");
                    if (serviceNameField != null)
                    {
                        // The service name is upper-cased here because ExecuteAction also
                        // upper-cases it when building keys.
                        string serviceName = serviceNameField.GetValue(null).ToString().ToUpper();

                        foreach (MethodInfo method in wrRESTAction.GetMethods())
                    {
                        string requestMethod = null;
                        ActionInfo actionInfo = null;
                        // The action attribute and the verb attribute are collected separately and
                        // combined after the loop. If a method has several verb attributes, the
                        // last one seen wins.
                        foreach (object attribute in method.GetCustomAttributes(false))
                        {
                            if (attribute is ActionNameAttribute)
                            {
                                ActionNameAttribute actionNameAttribute = attribute as ActionNameAttribute;
                                // ExecuteAction invokes this constructor, so each action type
                                // needs a public parameterless constructor.
                                ConstructorInfo constructor = wrRESTAction.GetConstructor(Type.EmptyTypes);
                                actionInfo = new ActionInfo()
                                {
                                    ActionClass = wrRESTAction,
                                    ActionConstructor = constructor,
                                    ActionMethod = method,
                                    ActionName = actionNameAttribute.Name,
                                    ActionParameters = method.GetParameters()
                                };
                            }
                            else if (attribute is HttpPostAttribute)
                            {
                                requestMethod = "POST";
                            }
                            else if (attribute is HttpGetAttribute)
                            {
                                requestMethod = "GET";
                            }
                            else if (attribute is HttpPutAttribute)
                            {
                                requestMethod = "PUT";
                            }
                            else if (attribute is HttpDeleteAttribute)
                            {
                                requestMethod = "DELETE";
                            }
                            else if (attribute is AcceptVerbsAttribute)
                            {
                                // Any AcceptVerbsAttribute is registered as PATCH, whatever verbs
                                // it lists.
                                requestMethod = "PATCH";
                            }
                        }
                        if (!string.IsNullOrEmpty(requestMethod) && actionInfo != null)
                        {
                            // For example ServiceName reports, ActionName Run_Batch and HttpGet
                            // give REPORTS_Run_Batch_GET. Batch callers find this key because
                            // ExecuteAction appends _Batch to the route's action. A method with no
                            // verb attribute stays under its bare action name.
                            actionInfo.ActionName = string.Format("{0}_{1}_{2}", serviceName, actionInfo.ActionName, requestMethod);
                        }
                        if (actionInfo != null)
                        {
                            try
                            {
                                logger.Debug("Loading " + actionInfo.ActionName + " from " + wrRESTAction.Name);
                                // Dictionary.Add throws on a duplicate key, so two actions with
                                // the same service, name and verb stop the scan once the key is
                                // logged. Running the scan a second time fails the same way.
                                actionNameDictionary.Add(actionInfo.ActionName, actionInfo);
                                }
                                catch (Exception)
                                {
                                    logger.Error("Exception adding " + actionInfo.ActionName);
                                throw;
                            }
                        }
                    }
                }
                }
            }
            catch (ReflectionTypeLoadException typeLoad)
            {
                // Each loader exception's message and stack trace are joined into the new
                // exception's message, which does not carry typeLoad as its inner exception.
                string loaderExceptionsString = "";
                foreach (var exception in typeLoad.LoaderExceptions)
                {
                    loaderExceptionsString += string.Format("{0}\n{1}", exception.Message, exception.StackTrace);
                }
                throw new Exception("Error loading REST service actions from assembly; details below:\n" + loaderExceptionsString);
            }
        }


        /// <summary>
        /// Execute an action given the controller (serviceName), the URL, the http verb (post/get/put/delete),
        /// the json payload, and whether or not to use the Batch versions of the service functions.
        /// 
        /// NOTE: the character '/' seems to be a reserved character in the MVC routing stack, and should NOT
        /// be passed into the URL parameter.  Encode it first if you wish to pass this character.  '\' works fine.
        /// </summary>
        /// <param name="serviceName"></param>
        /// <param name="url"></param>
        /// <param name="httpVerb"></param>
        /// <param name="payload"></param>
        /// <param name="callFromBatch"></param>
        /// <returns></returns>
        public static object ExecuteAction(string serviceName, string url, string httpVerb, Dictionary<string, object> payload, bool callFromBatch = true, WebReports.Api.Api api = null)
        {
            // Names are added in this order: api, query values, route values, payload.
            // Dictionary.Add throws on a repeated name, so a query key that repeats a route
            // placeholder or api makes the call throw.
            Dictionary<string, object> namedParameters = new Dictionary<string, object>();
            // add api object if instantiated
            if (api != null)
            {
                namedParameters.Add("api", api);
            }

            if (HttpContext.Current != null)
            {
                foreach (string key in HttpContext.Current.Request.QueryString)
                {
                    // Only the first value of a repeated query key is kept; for example ?id=3&id=4
                    // yields id=3.
                    string[] values = HttpContext.Current.Request.QueryString.GetValues(key);
                    if (values.Length > 0)
                    {
                        namedParameters.Add(key, values[0]);
                    }
                }
            }
            // The url is matched against whole route templates, so it gets this prefix first; for
            // example reports/5 becomes rest/reports/5.
            url = "rest/" + url;

            string actionName;
            if (ExtractRouteInformation(serviceName, url, out actionName, namedParameters))
            {
                // note - if the payload is a json that is an array [ ], then the named parameter will be
                // payload (which is assigned within the ExtractRouteInformation function) and the array
                // will be contained within the payload of the namedParameters collection
                if (payload != null && payload.Count > 0)
                {
                    namedParameters.Add("payload", payload);
                }

                // For example service reports, route action Run, callFromBatch true and verb get
                // give REPORTS_Run_Batch_GET. Because callFromBatch defaults to true, non-batch
                // callers must pass false. The action part is not upper-cased, so it must match
                // the attribute name's case exactly.
                string selectKey = string.Format("{0}_{1}{2}_{3}", serviceName.ToUpper(), actionName, callFromBatch ? "_Batch" : null, httpVerb.ToUpper());

                if (actionNameDictionary.ContainsKey(selectKey))
                {
                    ActionInfo actionInfo = actionNameDictionary[selectKey];
                    object controller = actionInfo.ActionConstructor.Invoke(new object[] { });

                    object retval = null;
                    try
                    {
                        object[] argsArray = actionInfo.GetArgsArray(namedParameters, selectKey);
                        retval = actionInfo.ActionMethod.Invoke(controller, argsArray);
                    }
                    catch (TargetInvocationException tie)
                    {
                        // Reflection wraps exceptions thrown inside the action or a parameter
                        // constructor. The inner message and status (500 unless it is a
                        // LanvalinRestException) are repackaged and returned as a normal value,
                        // and constructing that response also sets the current HTTP status. Other
                        // exceptions, such as deserialization errors, propagate.
                        int statusCode = 500;
                        if (tie.InnerException is LanvalinRestException)
                        {
                            statusCode = ((LanvalinRestException)tie.InnerException).StatusCode;
                        }
                        retval = new LanvalinRestExceptionResponse(new LanvalinRestException(tie.InnerException.Message, statusCode));
                    }

                    return retval;
                }
                else
                {
                    throw new Exception(string.Format("Action '{0}' not found!", selectKey));
                }
            }
            else
            {
                throw new Exception(string.Format("url '{0}' could not be matched to a known route.", url));
            }
        }

        /// <summary>
        /// Converts the dictionary to the target type by serializing it to JSON text and
        /// deserializing that text with Json.NET; for example {"Name":"x"} fills a Name property.
        /// </summary>
        private static object DictionaryToObject(Type T, Dictionary<string, object> dict)
        {
            JsonSerializer serializer = new JsonSerializer();
            TextWriter tw = new StringWriter();
            serializer.Serialize(tw, dict);
            TextReader tr = new StringReader(tw.ToString());
            return serializer.Deserialize(tr, T);
        }

        /// <summary>
        /// Walks the registered routes in table order and stops at the first one whose controller
        /// default equals serviceName, compared case-sensitively, and whose template, turned into a
        /// regex, matches the url. The text captured for its placeholders goes into parameters, and
        /// its action default becomes actionName. Returns false with an empty actionName when no
        /// route matches.
        /// </summary>
        public static bool ExtractRouteInformation(string serviceName, string url, out string actionName, Dictionary<string, object> parameters)
        {
            actionName = "";
            foreach (Route route in RouteTable.Routes)
            {
		
                if (route.Defaults["controller"].ToString() == serviceName)
                {
                    int lastSlashLocation = route.Url.LastIndexOf('/');
                    string regexSearchString;
                    // A trailing slash in the template becomes [/]*, which makes that slash
                    // optional in the url.
                    if (lastSlashLocation == route.Url.Length - 1)
                    {
                        regexSearchString = route.Url.Remove(lastSlashLocation, 1).Insert(lastSlashLocation, "[/]*");
                    }
                    else
                    {
                        regexSearchString = route.Url;
                    }
                    string action = route.Defaults["action"].ToString();
                    // Matches placeholders such as {id} or {*path} and captures the bare name.
                    // Each placeholder is replaced by (.+); for example rest/reports/{id} becomes
                    // rest/reports/(.+)$.
                    Regex regMatch = new Regex("{[\\*]*?(\\w*)}");
                    Regex regLocate = new Regex(regMatch.Replace(regexSearchString, "(.+)") + "$");
                    if (regLocate.IsMatch(url))
                    {
                        // Placeholder names and capture groups pair up by position; for example
                        // template rest/reports/{id}/{part} and url rest/reports/5/x give id=5 and
                        // part=x.
                        MatchCollection namedParametersPosition = regMatch.Matches(regexSearchString);
                        MatchCollection parametersFound = regLocate.Matches(url);
                        for (int i = 0; i < namedParametersPosition.Count; i++)
                        {
                            parameters.Add(namedParametersPosition[i].Groups[1].Value, parametersFound[0].Groups[i + 1].Value);
                        }
                        actionName = action;
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
