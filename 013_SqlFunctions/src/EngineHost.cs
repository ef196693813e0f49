/*
 * Keeps one process-wide GatewayClient and gives each host its own default request context from
 * it. The first host constructed creates the gateway with its own location and options, and later
 * hosts reuse it. Every context comes from gateway.CreateRequest, which gets a new FeedWriter plus
 * the host's resolver and mode.
 */
using System;
using System.Runtime.CompilerServices;
using System.Drawing.Design;
using System.Security.Permissions;
using SqlFunctions;
using evdefen.phdbrdgcore;
using Microsoft.Win32;
using System.Runtime.Versioning;
using System.Threading;
using corebl = evdefen.core.Publics;

namespace SqlFunctions
{
    internal abstract class EngineHost : System.IDisposable
    {
        internal ISchemaEditor defaultContext = null;
        private ITypeResolver resolver = null;
        /// <summary>
        /// Mode 8 is what the parameterless constructor passes to CreateRequest.
        /// </summary>
        private int mode = 8;
        //<properties>
        private static GatewayClient gateway = null;
        public static bool traceEnabled = false;
        public static bool strictMode = false;
        public static readonly string NullCharString = new string(new char[1]);
        //</properties>
        //<methods>
        private void EnsureGateway(string location, string options)
        {
            if ((gateway == null))
            {
                bool lockTaken = false;
                object syncRoot = "v2";
                try
                {
                    Monitor.Enter(syncRoot, ref lockTaken);
                    if ((gateway == null))
                    {
                        gateway = new GatewayClient(location, options);
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(syncRoot);
                    }
                }
            }
        }

#region MBM methods
        /// <summary>
        /// Uses location "." with no options, and leaves resolver null and mode at 8.
        /// </summary>
        public EngineHost()
        {
            string location = ".";
            string options = null;
            EnsureGateway(location, options);
            defaultContext = gateway.CreateRequest(new FeedWriter(null), null, null, resolver, mode);
        }

        public EngineHost(string location, string options, ITypeResolver typeResolver, int requestMode)
        {
            // mode is set before CreateRequest so the default context uses the given mode.
            mode = requestMode;
            EnsureGateway(location, options);
            resolver = typeResolver;
            defaultContext = gateway.CreateRequest(new FeedWriter(null), null, null, typeResolver, mode);
        }

        public ISchemaEditor CreateContext()
        {
            ISchemaEditor context = gateway.CreateRequest(new FeedWriter(null), null, null, resolver, mode);
            return context;
        }

        public ISchemaEditor GetContext()
        {
            return defaultContext;
        }

        public static string GetVersion()
        {
            // Returns "" until some host has created the gateway.
            string version = ((gateway == null) ? "" : gateway.GetConfigText());
            return version;
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// For each resolver, its default value is added to context.bol.J and used as the key for
        /// an ItemAdapter in context.items.
        /// </summary>
        internal static void RegisterTypes(RequestContext context, IStringResolver[] resolvers)
        {
            for (int index = 0; (index < resolvers.Length); index++)
            {
                IStringResolver stringResolver = resolvers[index];
                context.bol.J.Add(stringResolver.GetDefault());
                context.items[stringResolver.GetDefault()] = new ItemAdapter(stringResolver);
            }
        }
#endregion
//</methods>
    }
}
