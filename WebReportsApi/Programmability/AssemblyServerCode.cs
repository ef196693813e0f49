using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using WebReports.Api.Common;
using WebReports.Api.Data;
using WebReports.AssemblyInterface;

namespace WebReports.Api.Programmability
{
    /// <summary>
    /// Runs server code held by a data source of type "assembly" (its connection string is the
    /// assembly's file) through the assembly interface worker. The worker lives in this AppDomain,
    /// so the SessionInfo the method gets is the live session and what it changes stays changed.
    /// </summary>
    public static class AssemblyServerCode
    {
        private static readonly Dictionary<string, AssemblyInterfaceWorker> workers = new Dictionary<string, AssemblyInterfaceWorker>();
        private static readonly Dictionary<string, Assembly> resolvedAssemblies = new Dictionary<string, Assembly>();

        /// <summary>
        /// Each worker's Initialize subscribes its own AssemblyResolve to this AppDomain, which reads the dependency from its
        /// assembly's folder only. This resolver, subscribed before any worker, answers first (the first assembly a handler
        /// gives ends the resolve) from every worker's folder, loading each file once as the workers do.
        /// </summary>
        static AssemblyServerCode()
        {
            AppDomain.CurrentDomain.AssemblyResolve += ResolveFromWorkerFolders;
        }

        private static Assembly ResolveFromWorkerFolders(object sender, ResolveEventArgs args)
        {
            string[] paths;
            lock (workers)
            {
                paths = workers.Keys.ToArray();
            }
            string file = paths.Select(p => Path.Combine(Path.GetDirectoryName(p), args.Name.Split(',')[0] + ".dll")).FirstOrDefault(File.Exists);
            if (file == null)
            {
                return null;
            }
            lock (resolvedAssemblies)
            {
                Assembly loaded;
                if (!resolvedAssemblies.TryGetValue(file, out loaded))
                {
                    loaded = Assembly.Load(File.ReadAllBytes(file));
                    resolvedAssemblies.Add(file, loaded);
                }
                return loaded;
            }
        }

        public static object Invoke(SessionInfo sessionInfo, ServerCode serverCode, object[] args)
        {
            DataSource source = sessionInfo.SetupData.DataSources.GetItem(serverCode.DataSourceId);
            if (source == null || source.DbType != "assembly")
            {
                throw new Exception(string.Format("Server code {0} has no assembly data source", serverCode.FunctionName));
            }
            int dot = serverCode.FunctionName.LastIndexOf('.');
            string className = serverCode.FunctionName.Substring(0, dot), methodName = serverCode.FunctionName.Substring(dot + 1);
            AssemblyInterfaceWorker worker = GetWorker(source.DataConnStr);
            // arguments the caller has not (an action called with fewer values than the method takes) go as null
            AssemblyInterfaceShared.Method method = worker.GetMethod(className, methodName);
            int count = method == null ? 0 : Math.Max(method.Parameters.Count - 1, args == null ? 0 : args.Length);
            object[] param = new object[] { sessionInfo }.Concat((args ?? new object[0]).Concat(new object[count]).Take(count)).ToArray();
            try
            {
                return worker.Invoke(className, methodName, param);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        public static AssemblyInterfaceWorker GetWorker(string assemblyFile)
        {
            string path = ResolvePath(assemblyFile);
            lock (workers)
            {
                AssemblyInterfaceWorker worker;
                if (!workers.TryGetValue(path, out worker))
                {
                    worker = new AssemblyInterfaceWorker();
                    worker.Initialize(path, false);
                    workers.Add(path, worker);
                }
                return worker;
            }
        }

        /// <summary>A relative assembly file is looked for in the bin folder, then the application folder.</summary>
        public static string ResolvePath(string assemblyFile)
        {
            if (Path.IsPathRooted(assemblyFile)) return assemblyFile;
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            foreach (string dir in new[] { Path.Combine(baseDir, AppDomain.CurrentDomain.RelativeSearchPath ?? ""), baseDir })
            {
                if (File.Exists(Path.Combine(dir, assemblyFile))) return Path.Combine(dir, assemblyFile);
            }
            return Path.GetFullPath(assemblyFile);
        }
    }
}
