/*
 * Turns one AJAX POST into a call to a public static method, then turns the result back into text.
 * The constructor reads and deserializes the JSON body, keeps any Settings argument in the request
 * items and checks the anti-forgery cookie when that check is enabled. It also resolves the class
 * and method from the request path's file name. The factory reads the method's attribute through
 * SessionStateRequirement and UseAsyncHttpHandler, and a handler then calls ProcessRequest to
 * convert the arguments, check admin access and invoke the method. GetAjaxArgumentJson needs
 * ProcessRequest to have run first, because methodArgs is assigned there.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Script.Serialization;
using System.Reflection;
using System.IO;
using System.Configuration;
using System.Collections.Generic;
using WebReports.Api.Common;
using WebReports.Api.Execute;
using WebReports.Api.Programmability;

namespace WebReports.Ajax
{
  internal class AjaxProcessor
  {
    /// <summary>
    /// Name and value of one converted argument, as GetAjaxArgumentJson reports it.
    /// </summary>
    class MethodArgument
    {
      public string Name { get; set; }
      public object Value { get; set; }
    }
    class JsonMethodArgs
    {
      public string methodName { get; set; }
      public MethodArgument[] arguments { get; set; }
    }

    #region "Variables"
    private HttpContext context;
    private string fullClassName;
    private AjaxRequest ajaxRequest;
    private Type type;
    private MethodInfo method;
    /// <summary>
    /// Filled by ProcessRequest with one slot per method parameter; a slot with no matching request
    /// argument stays null.
    /// </summary>
    private object[] methodArgs;
    private static readonly Logger logger = Log.GetLogger();

    private JavaScriptSerializer serializer = new JavaScriptSerializer();

    private const string UINamespace = "WebReports.UI";
    private const string ApiNamespace = "WebReports.Api";
    private const string AppCodePath = "WebReports";
    private const string ApiCodePath = "WebReportsApi";
    #endregion

    public AjaxProcessor(HttpContext context)
    {
      this.context = context;
      // Lifts the serializer's default size limit so that large argument payloads and results
      // still deserialize and serialize.
      serializer.MaxJsonLength = int.MaxValue;
      context.Request.ContentEncoding = System.Text.Encoding.UTF8;
      // The whole body is read with a single Read call into a buffer sized to the stream length; a
      // read that returns zero bytes, as with an empty body, fails the request before any parsing.
      byte[] requestData = new byte[context.Request.InputStream.Length];
      if (context.Request.InputStream.Read(requestData, 0, requestData.Length) == 0)
      {
        throw new Exception("Request stream length on ajax callback is zero");
      }
      string s = null;
      using (var sr = new StreamReader(new MemoryStream(requestData), System.Text.Encoding.UTF8))
      {
        s = sr.ReadToEnd();
      }
      // Script and iframe tags are stripped from the raw JSON text before deserializing, so every
      // argument value is filtered in one pass.
      s = RemoveScriptAttacks(s);
      ajaxRequest = serializer.Deserialize<AjaxRequest>(s);
      for (int i = 0; i < ajaxRequest.args.Count; i++)
      {
        AjaxRequestArg a = ajaxRequest.args[i];
        a.className = Utilities.RemoveScriptAttacks(a.className);
        //custom deserialize settings object because it can have dictionary as a property
        if (a.className == "Settings")
        {
          Dictionary<string, object> settings = serializer.Deserialize<Dictionary<string, object>>(a.value.ToString());
          // The dictionary is stored under the "settings" item key. Arguments after it keep their
          // raw values, including any "null" strings, because the loop stops here.
          this.context.Items["settings"] = settings;
          break; // now that we have settings, stop deserializing because of language is missing exception
        }
        else if (a.value != null && a.value.Equals("null"))
        {
          // A JSON string "null" becomes a real null, which sends the argument through
          // Convert.ChangeType in ProcessRequest instead of typed deserialization.
          a.value = null;
        }
      }

      // check antiForgery against cookie
      string antiForgeryStatus = ConfigurationManager.AppSettings["enableantiforgery"]?.ToLower();
      // Only an app setting of "true", in any case, turns the check on; a missing setting gives
      // null and skips it. When the check is on, the cookie must equal the AntiForgeryToken
      // setting exactly, or the request gets a 401 response.
      if (antiForgeryStatus == "true")
      {
        HttpCookie antiForgeryCookie = context.Request.Cookies["exagoantiforgerytoken"];
        string settingToken = Settings.GetValue("AntiForgeryToken") as string;
        if (antiForgeryCookie == null || antiForgeryCookie.Value != settingToken)
        {
          context.Response.StatusCode = (int)System.Net.HttpStatusCode.Unauthorized;
          throw new WrUnauthorizedException();
        }
      }

      // Example: a file name of Reports.GetList, with any extension, gives class "Reports" and
      // method "GetList". A name such as A.B.C gives class "A.B" and method "C". A name with no
      // dot makes Substring throw.
      fullClassName = Path.GetFileNameWithoutExtension(context.Request.Path);
      string strClass = fullClassName.Substring(0, fullClassName.LastIndexOf('.'));
      string strMethod = fullClassName.Substring(fullClassName.LastIndexOf('.') + 1);
      string typeStr = string.Format("{0}.{1},{2}", UINamespace, strClass, AppCodePath);
      // The class is looked up only in WebReports.UI of the WebReports assembly, and GetType
      // throws if it is missing. GetMethod matches a public method by name and throws if several
      // overloads share that name.
      type = Type.GetType(typeStr, true);
      method = type.GetMethod(strMethod);
      if (method == null)
      {
        throw new Exception(String.Format("Method not found: {0}", fullClassName));
      }
    }

    /*
     * Create a string to represent the arguments that will be passed to an AJAX method
     */

    public string GetAjaxArgumentJson()
    {
      ParameterInfo[] methodParms = method.GetParameters();
      JsonMethodArgs jsonMA = new JsonMethodArgs();
      // Only as many pairs as both lists hold are reported, each parameter name matched by
      // position to its converted value.
      int argCount = Math.Min(methodArgs.Length, methodParms.Length);

      jsonMA.methodName = method.Name;
      jsonMA.arguments = new MethodArgument[argCount];
      for(int i = 0; i < argCount; i++ )
      {
        jsonMA.arguments[i] = new MethodArgument()
        {
          Name = methodParms[i].Name,
          Value = methodArgs[i]
        };
      }
      return Json.Serialize(jsonMA);
    }

    #region "Server Calls"

    public string ProcessRequest()
    {
      ParameterInfo[] methodParms = method.GetParameters();
      methodArgs = new object[methodParms.Length];
      // i walks the request arguments and j walks the method parameters, and both advance together
      // with two exceptions. An HttpContext parameter takes the current context without using up
      // an argument, so i is held back. A Settings argument is skipped without filling a
      // parameter, so j is held back. Example: with parameters (HttpContext, string, int) and args
      // [Settings, string, int], slot 0 gets the context, Settings is skipped, and args 1 and 2
      // fill slots 1 and 2.
      for (int i = 0, j = 0; i < ajaxRequest.args.Count || j < methodParms.Length; i++, j++)
      {
        if (j < methodParms.Length && methodParms[j].ParameterType == typeof(HttpContext))
        {
          methodArgs[j] = context;
          i = i - 1;
        }
        else if (i < ajaxRequest.args.Count)
        {
          // Reached only while request arguments remain; once they run out, later parameters other
          // than HttpContext keep null.
          var reqArg = ajaxRequest.args[i];
          string cname = reqArg.className;
          Type t;
          if (cname == "Settings")
          {
            j--;
            continue;
          }
          else if (!string.IsNullOrEmpty(reqArg.className) && reqArg.value != null)
          {
            // The lower-cased name is used only for the three built-in names. Any other name is
            // looked up in its original case, first in WebReports.UI of WebReports and then in
            // WebReports.Api of WebReportsApi.
            cname = reqArg.className.ToLower();
            switch (cname)
            {
              case "string":
                t = typeof(string);
                break;
              case "int":
                t = typeof(int);
                break;
              case "double":
                t = typeof(double);
                break;
              default:
                t = Type.GetType(string.Format("{0}.{1},{2}", UINamespace, reqArg.className, AppCodePath));
                if (t == null)
                {
                  t = Type.GetType(string.Format("{0}.{1},{2}", ApiNamespace, reqArg.className, ApiCodePath));
                }
                if (t == null)
                {
                  throw new Exception(string.Format(@"Unknown type ""{0}.{2}"" or ""{1}.{2} specified in AJAX call", UINamespace, ApiNamespace, reqArg.className));
                }
                break;
            }
            // With isArray set, the argument becomes one List of the resolved type, deserialized
            // from a JSON array.
            if (reqArg.isArray)
            {
              t = typeof(List<>).MakeGenericType(t);
            }
            // Calls Deserialize<T>(string) through reflection for a type chosen at run time, so
            // the value must be JSON text; for example, className "int" with value "5" yields the
            // int 5.
            methodArgs[j] = serializer.GetType().GetMethod("Deserialize", new Type[] { typeof(string) }).MakeGenericMethod(t).Invoke(serializer, new object[] { reqArg.value });
          }
          else
          {
            try
            {
              // a JSON array comes as an ArrayList here (Mono's serializer): handed on as the parameter's array type
              var list = ajaxRequest.args[i].value as System.Collections.ArrayList;
              // For any other value, Convert.ChangeType gives null for a null value and a
              // reference-type parameter, but throws for a value-type parameter; that exception is
              // caught below.
              methodArgs[j] = list != null && methodParms[j].ParameterType.IsArray ? list.ToArray(methodParms[j].ParameterType.GetElementType()) : Convert.ChangeType(ajaxRequest.args[i].value, methodParms[j].ParameterType);
            }
            catch (Exception ex)
            {
              // Example message for request argument 1 going to parameter 2: "Ajax Conversion
              // Failure: a=1 m=2 String => Int32, Call=GetList".
              string errMsg = string.Format("Ajax Conversion Failure: a={0} m={1} {2} => {3}, Call={4}", i, j, ajaxRequest.args[i].value == null ? "null" : ajaxRequest.args[i].value.GetType().Name, methodParms[j].ParameterType.Name, method.Name);
              logger.Error(errMsg, ex);
              throw new Exception(errMsg);
            }
          }
        }
      }
      // Checked after conversion and before the call. Admin-only methods get at least read session
      // access from SessionStateRequirement, so the chosen handler can supply Session here.
      if (this.MethodAttribute.IsAdminOnly)
      {
        if (context.Session == null || !SessionVar.GetPageInfo().SetupData.IsAdmin)
        {
          context.Response.StatusCode = (int)System.Net.HttpStatusCode.Unauthorized;
          throw new WrUnauthorizedException();
        }
      }
      AjaxResponse response = new AjaxResponse();
      // Only a public static method is invoked, with no target object. An exception thrown inside
      // it arrives wrapped in TargetInvocationException, which is why WriteResponseError walks to
      // the innermost exception.
      response.value = type.InvokeMember(method.Name, BindingFlags.Static | BindingFlags.Public | BindingFlags.InvokeMethod, null, null, methodArgs);

      // If we are sending a response stating an exception occurred via ExecuteStatusData call
      // the user can do a server side event when Error occurs
      // If we are here, we are sending an .ExecuteStatusData object with the phase of 6 (Error)
      // so pre-validate that what we send back is the object we want and then register exception server event
      if (response.value is ExecuteStatusData && ((ExecuteStatusData)response.value).phase == ExecutionPhase.Error)
      {
        // The event gets an exception that carries only the returned message, along with the
        // logger and the argument JSON. A failure inside it is logged, and the normal response is
        // still returned.
        bool? isExceptionServerEvent = Settings.GetValue("IsExceptionServerEvent") as bool?;
        if (isExceptionServerEvent == true)
        {
          try
          {
            // create a "Server-Side" exception based on what it would be if it were caught in the server
            Exception e = new Exception(((ExecuteStatusData)response.value).msg);
            SessionVar.GetPageInfo().SetupData.ServerEvents.Execute(ServerEventType.Exception, false, new object[] { e, logger, this.GetAjaxArgumentJson() });
          }
          catch (Exception ex)
          {
            LogException("Error trying to execute Exception server event", ex);
          }
        }
      }

      // isError is not set anywhere here, so a successful reply carries the return value under
      // value with isError false.
      return serializer.Serialize(response);
    }

    #endregion

    #region "Misc"

    public AjaxSessionStateRequirement SessionStateRequirement
    {
      get
      {
        AjaxMethodAttribute attribute = this.MethodAttribute;
        // Example: AjaxMethod(None, isAdminOnly: true) is served by a read-only session handler.
        if (attribute.IsAdminOnly && attribute.SessionStateRequirement == AjaxSessionStateRequirement.None)
        {
          // admin-only methods need the session to verify admin access
          return AjaxSessionStateRequirement.Read;
        }
        return attribute.SessionStateRequirement;
      }
    }

    public bool UseAsyncHttpHandler
    {
      get
      {
        return this.MethodAttribute.UseAsyncHttpHandler;
      }
    }

    private AjaxMethodAttribute MethodAttribute
    {
      get
      {
        // Inherited attributes count too, and AllowMultiple is false, so there is at most one. A
        // method without the attribute fails here, and the factory reports that as error JSON.
        AjaxMethodAttribute[] ama = (AjaxMethodAttribute[])method.GetCustomAttributes(typeof(AjaxMethodAttribute), true);
        if (ama.Length == 0)
        {
          throw new Exception("Server method must be adorned with Ajax.AjaxMethod attribute");
        }
        return ama[0];
      }
    }

    /// <summary>
    /// Removes a whole script element, from its opening tag to the nearest closing tag, or a
    /// self-closing script tag; case and spaces inside the tags are ignored.
    /// </summary>
    private static System.Text.RegularExpressions.Regex ScriptRegex = new System.Text.RegularExpressions.Regex(@"(<\s*?script(>|\s[^/]*?>).*?</\s*?script>|<\s*?script\s.*?/>)", RegexOptions.IgnoreCase | RegexOptions.Compiled);
    /// <summary>
    /// Removes opening and closing iframe tags one by one; the text between them stays.
    /// </summary>
    private static System.Text.RegularExpressions.Regex IFrameRegex = new System.Text.RegularExpressions.Regex(@"<\s*?iframe.*?>|<\s*?/\s*?iframe.*?>", RegexOptions.IgnoreCase | RegexOptions.Compiled);

    public static void WriteResponseError(HttpContext context, Exception ex, string jsonArguments = null)
    {
      //find last exception innerexception
      StringBuilder s = new StringBuilder("");
      // Wrapper exceptions are peeled off so that the reply describes the innermost cause.
      Exception lastException = ex;
      while (lastException.InnerException != null)
      {
        lastException = lastException.InnerException;
      }

      // Only the exact WrUserMessage type, not a subclass, is shown as a user message or question.
      // A literal backslash followed by n in its text becomes <br /> before escaping.
      if (lastException.GetType() == typeof(WrUserMessage))
      {
        WrUserMessage message = lastException as WrUserMessage;
        s.Append(@"{""value"":""Error"",""isMessage"":true,""isQuestion"":");
        s.Append(message.IsQuestion.ToString().ToLower());
        s.AppendFormat(@",""messageText"":""{0}""", JsonifyText(lastException.Message.Replace("\\n", "<br />")));
      }
      else
      {
        s.Append(@"{""value"":""Error"",""isError"":true");
        bool showErrorOnScreen = false;
        try
        {
          // A failed lookup or cast leaves the details hidden.
          if ((bool)Settings.GetValue("ShowErrorDetail") == true)
          {
            showErrorOnScreen = true;
          }
        }
        catch
        {
          //session could be lost at this point...
        }

        string t;
        try
        {
          // The t query value is decrypted to refresh the logging settings from the session before
          // logging. Failures here are ignored so that the error reply is still written.
          t = SymmetricCryptography.DecryptData(context.Request.QueryString["t"]);
          Log.UpdateSettingsFromSession(true, t);
        }
        catch
        {
          //session could be lost at this point...
        }

        bool? isHandled = null;
        bool? isExceptionServerEvent = Settings.GetValue("IsExceptionServerEvent") as bool?;
        if (isExceptionServerEvent == true)
        {
          try
          {
            // A true result from the event marks the error as handled, and it is not logged; null
            // or false falls through to LogException.
            isHandled = SessionVar.GetPageInfo().SetupData.ServerEvents.Execute(ServerEventType.Exception, false, new object[] { lastException, logger, jsonArguments }) as bool?;
          }
          catch (Exception exServer)
          {
            LogException("Error trying to execute Exception server event", exServer);
          }
        }
        if (isHandled == null || isHandled == false)
        {
          // Logging can turn showErrorOnScreen to true only when the logger throws and no
          // ShowErrorDetail setting exists.
          showErrorOnScreen = LogException(null, lastException, showErrorOnScreen);
        }

        if (showErrorOnScreen)
        {


          // Without details the reply is just {"value":"Error","isError":true}. With details,
          // messageText holds the message and the stack trace in a pre block, joined by a JSON
          // newline escape.
          s.AppendFormat(@",""messageText"":""Error: {0}\n<br><pre>{1}</pre>""", JsonifyText(lastException.Message), JsonifyText(lastException.StackTrace));
        }
      }
      s.Append("}");
      WriteResponseData(context, s.ToString());
    }

    static bool LogException(string message, Exception exception, bool showErrorOnScreen = false)
    {
      try
      {
        logger.Error(message, exception);
      }
      catch
      {
        // If the logger cannot record the error and ShowErrorDetail is unset, the details are
        // shown on screen instead.
        if (Settings.GetValue("ShowErrorDetail") == null)
        {
          showErrorOnScreen = true;
        }
      }
      return showErrorOnScreen;
    }


    private static string JsonifyText(string msg)
    {
      if (string.IsNullOrEmpty(msg))
      {
        // The text null lands inside the quotes of the format string, so an empty message reads
        // "Error: null".
        return "null";
      }
      else
      {
        // Backslashes are doubled first so that the escapes added for newlines and quotes are not
        // doubled again, and carriage returns are dropped. Example: C:\a followed by a newline
        // becomes C:\\a\n.
        return (Utilities.RemoveScriptAttacks(msg.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "").Replace("\"", "\\\"")));
      }
    }

    public static void WriteResponseData(HttpContext context, string data)
    {
      // Content type and encoding are set before writing, so success and error replies alike go
      // out as UTF-8 plain text.
      context.Response.ContentType = "text/plain";
      context.Response.ContentEncoding = System.Text.Encoding.UTF8;
      context.Response.Write(data);
    }

    /*
     * This is an extra security measure. We should always use GetItem and properly
     * verify data from the client.
     */
    private static string RemoveScriptAttacks(string data)
    {
      // Null or empty input comes back unchanged; otherwise script elements are removed before
      // iframe tags.
      if (!string.IsNullOrEmpty(data))
      {
        //Remove script tags
        data = ScriptRegex.Replace(data, "");

        //Remove iframe tags
        data = IFrameRegex.Replace(data, "");

      }
      return data;
    }

    #endregion
  }

}
