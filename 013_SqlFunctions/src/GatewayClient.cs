/*
 * Creates the request objects for one query. The constructor keeps the customer path and query
 * string, builds the EventDispatcher, ErrorLogger and AWA chain in that order, and applies two
 * switches read first from Mir and then from DataProvider. CreateRequest builds a RequestContext,
 * records the HTTP method and user agent on its output item when a document model is available,
 * copies proxy and SSL settings from Mir into context.bol and wraps the context in an
 * OperationCall. Static helpers fill the "_input" item of a context, and the static fields and
 * lists are shared by all instances.
 */
using System;
using System.Collections;

namespace SqlFunctions
{
    internal sealed class GatewayClient
    {
        private string _endpoint_xml_path_ = null;
        private string _querystring_ = null;
        private ErrorLogger _query_executer_ = null;
        private EventDispatcher _queryDataManager = null;
        private string _serialNumber_ = "INVALID_UNDEFINED_SNO";
        private Library _query_parser_ = null;

        /// <summary>
        /// A null customer name becomes an empty path; the same path is handed to Mir here and
        /// again in CreateRequest.
        /// </summary>
        public GatewayClient(string customerName, string querystring)
        {
            string customerPath = customerName;

            if (customerName == null)
                customerPath = "";

            _endpoint_xml_path_ = customerPath;
            _querystring_ = querystring;

            Mir auth = new Mir(_endpoint_xml_path_);

            // Each object is given the previous one, so the dispatcher must exist before the
            // logger and the logger before the parser.
            _queryDataManager = new EventDispatcher(this);
            _query_executer_ = new ErrorLogger(_queryDataManager);
            _query_parser_ = new AWA(_querystring_, _query_executer_);

            // FirstNonEmpty prefers the Mir value over the DataProvider one. The parsed flag is
            // passed negated, so a value parsing as true calls SetPlatformSecurityApi(false); an
            // empty result leaves the current setting alone.
            string redirect = Utilities.FirstNonEmpty(auth.c("use_managed_security_api"), DataProvider.ResolvePath("use_managed_security_api"));

            if (!Utilities.IsNullOrEmpty(redirect))
                SessionBase.SetPlatformSecurityApi(!Utilities.ParseBoolOrDefault(redirect, false));

            // This writes the static ParseQueryStringForPost, so the most recently constructed
            // client decides it for every instance; true is the default handed to
            // ParseBoolOrDefault.
            string p = Utilities.FirstNonEmpty(auth.c("parse_querystring_for_post_request"), DataProvider.ResolvePath("parse_querystring_for_post_request"));

            if (!Utilities.IsNullOrEmpty(p))
                ParseQueryStringForPost = Utilities.ParseBoolOrDefault(p, true);
        }

        public Library GetHttpClient()
        {
            Library ret = _query_parser_;
            return ret;
        }

        public string GetConfigText()
        {
            string ret = _endpoint_xml_path_;
            return ret;
        }

        public ErrorLogger GetChannel()
        {
            var ret = _query_executer_;
            return ret;
        }

        public EventDispatcher GetEventSink()
        {
            var ret = _queryDataManager;
            return ret;
        }

        /// <summary>
        /// Builds a context for the given streams and query_mode. The method and user-agent step
        /// runs only when NullProviderFactory yields a model with a config and query_mode is not 8.
        /// The remaining steps always run: the query string, each Mir proxy key that is present,
        /// the parsed SSL protocol list, the customer path and the serial number are written into
        /// context.bol before the OperationCall is created.
        /// </summary>
        public ISchemaEditor CreateRequest(FeedWriter feedWriter, StreamWrapper inputStream, StreamWrapper outputStream, ITypeResolver typeResolver, int query_mode)
        {
            RequestContext context = null;

            context = new RequestContext(this, feedWriter, inputStream, outputStream, typeResolver, query_mode);

            IDocumentModel sc;

            sc = NullProviderFactory.Create();

            if (sc != null && sc.GetConfig() != null && query_mode != 8)
            {
                add_server_info_to_context(context);

                string method = sc.GetConfig().j().ToLower();

                string method_override = sc.GetConfig().a("X-HTTP-Method");

                // When StringSlicer.t accepts the method against "post" and a value exists for
                // "X-HTTP-Method", that value, lowercased, is recorded as the method instead.
                if (StringSlicer.t(method, "post") && method_override != null)
                {
                    context.GetOutputItem().SetAttribute("data:httpmethod", method_override.ToLower());
                }
                else
                {
                    context.GetOutputItem().SetAttribute("data:httpmethod", method.ToLower());
                }

                string useragent = sc.GetConfig().a("User-Agent");

                if (useragent != null)
                {
                    context.GetOutputItem().SetAttribute("data:useragent", useragent.ToLower());
                }
            }

            context.bol.O = _querystring_;

            Mir auth = new Mir(_endpoint_xml_path_);

            // Each proxy key is copied only when Mir returns non-null, so absent keys leave
            // context.bol's existing values in place.
            string proxy_server = auth.c("proxy_server");

            if (proxy_server != null)
            {
                context.bol.F = proxy_server;
            }

            proxy_server = auth.c("proxy_port");

            if (proxy_server != null)
            {
                context.bol.s = proxy_server;
            }

            proxy_server = auth.c("proxy_user");

            if (proxy_server != null)
            {
                context.bol.bio = proxy_server;
            }

            proxy_server = auth.c("proxy_password");

            if (proxy_server != null)
            {
                context.bol.d = proxy_server;
            }

            proxy_server = auth.c("proxy_ssl");

            if (proxy_server != null)
            {
                context.bol.biq = proxy_server;
            }

            proxy_server = auth.c("proxy_domain");

            if (proxy_server != null)
            {
                context.bol.bip = proxy_server;
            }

            proxy_server = auth.c("proxy_auto");

            if (proxy_server != null)
            {
                context.bol.a = proxy_server;
            }

            proxy_server = auth.c("ssl_enabled_protocols");

            if (proxy_server != null)
            {
                context.bol.S = MelmeTroUtils.ParseSslProtocols(proxy_server);
            }

            context.bol.bir = _endpoint_xml_path_;
            context.bol.R = _serialNumber_;

            ISchemaEditor queryData = new OperationCall(context);

            return queryData;
        }

        private static void add_server_info_to_context(RequestContext context)
        {
            string encode_server_name;
            MirorelItem connections;
            MirorelItem serverInfo;

            connections = context.GetRequestItem();
            encode_server_name = MelmeTroUtils.BuildQueryString(connections);
            serverInfo = context.GetOrAddItem("_meta");
            serverInfo.SetAttribute("rss:link", MelmeTroUtils.GetCurrentRequestUrl() + "?@html");
            context.bol.Y = encode_server_name;
        }

        /// <summary>
        /// Replaces all attributes of the context's "_input" item with the dictionary's entries.
        /// Keys that ParseItemName rejects are first converted with Utilities.ToKeyName. String
        /// values are set directly, each element of an IList value is set under the key followed by
        /// "#", and other value types are skipped. Format directives and server info are applied
        /// afterwards on every call, even for a null dictionary.
        /// </summary>
        public static void ApplyInputDictionary(RequestContext context, IDictionary hashMap)
        {
            MirorelItem input_multimap = context.GetOrAddItem("_input");
            input_multimap.ClearAttr("*");
            if (hashMap != null)
            {
                for (IEnumerator itr = ThreadUtil.K(hashMap); itr.MoveNext(); )
                {
                    string val = (string)(itr.Current);
                    object val_wrapper = ThreadUtil.r(hashMap, val);

                    if (MelmeTroUtils.ParseItemName(val) == null)
                    {
                        val = Utilities.ToKeyName(val);
                    }

                    if (val_wrapper is string)
                    {
                        input_multimap.SetAttr(val, (string)(val_wrapper));
                    }
                    else if (val_wrapper is IList)
                    {
                        IList v = (IList)(val_wrapper);
                        foreach (object x in v)
                        {
                            input_multimap.SetAttr(val + "#", (string)(x));
                        }
                    }
                }
            }
            context.ApplyFormatDirectives();
            add_server_info_to_context(context);
        }

        /// <summary>
        /// Stops the dispatcher if one is present and drops the dispatcher and logger; a second
        /// call finds no dispatcher and does nothing more. Afterwards GetChannel and GetEventSink
        /// return null.
        /// </summary>
        public void ReleaseResources()
        {
            if (GetEventSink() != null)
                GetEventSink().Stop();

            this._queryDataManager = null;
            _query_executer_ = null;
        }

        /// <summary>
        /// Runs ReleaseResources and swallows any exception, because an exception escaping a
        /// finalizer would end the process.
        /// </summary>
        ~GatewayClient()
        {
            try
            {
                ReleaseResources();
            }
            catch
            {
            }
        }

        public static PropertyMap GetDefaultAttributes()
        {
            PropertyMap ret = _dataArrayList_Storage_;
            return ret;
        }

        /// <summary>
        /// Returns the index of the last stored builder whose runtime type equals obj's type, or
        /// -1; the loop does not stop at the first match.
        /// </summary>
        public static int IndexOfTypeMatch(IQueryBuilder obj)
        {
            int ret = -1;
            for (int i = 0; i < _transportArrayList_Storage_.GetCount(); ++i)
            {
                IQueryBuilder tmp = (IQueryBuilder)_transportArrayList_Storage_.GetItem(i);
                if (obj.GetType() == tmp.GetType())
                {
                    ret = i;
                }
            }
            return ret;
        }

        /// <summary>
        /// An index of -1 gives null; a stored null slot gives an empty array.
        /// </summary>
        public static ResultRow[] LoadItemArray(int i)
        {
            ResultRow[] ret = null;
            if (i != -1)
            {
                ret = (ResultRow[])_rowArrayList_Storage_.GetItem(i);
                if (ret == null)
                {
                    ret = new ResultRow[0];
                }
            }

            return ret;
        }

        public static void StoreItemAt(ResultRow t, int i)
        {
            _paramListItemArrayList_Storage_.SetAt(i, t);
        }

        /// <summary>
        /// Static settings shared by every GatewayClient in the process; changing one affects all
        /// instances.
        /// </summary>
        public static bool IsDebugMode = false;

        public static string DefaultRealm = "";

        public static string DefaultScheme = "";

        public static string DefaultHost = "";

        public static string DefaultPath = "";

        public static string DefaultQuery = "";

        public static string DefaultFragment = "";

        public static string DefaultUserInfo = "";

        public static string DefaultToken = "";

        public static string DefaultRegion = "";

        public static bool ParseQueryStringForPost = true;

        public static string PlatformName = ".NET";

        /// <summary>
        /// Process-wide storage read and written by the static helpers above; the lists start empty
        /// and are shared by every instance.
        /// </summary>
        private static PropertyMap _dataArrayList_Storage_ = new PropertyMap();

        private static ObjectList _transportArrayList_Storage_ = new ObjectList();

        private static ObjectList _rowArrayList_Storage_ = new ObjectList();

        private static ObjectList _paramListItemArrayList_Storage_ = new ObjectList();
    }
}
