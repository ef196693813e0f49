/*
 * Loads one assembly and its sibling dependencies from raw bytes and lets callers list or invoke
 * public methods of its classes by class and method name, through a proxy that never expires.
 * Initialize must run first: it stores the assembly path and debug flag that GetService and the
 * resolve handler rely on. GetService turns a class name into a cached Type, which GetMethod,
 * GetMethods and Invoke build on. Dependencies requested at run time go through AssemblyResolve,
 * which looks only in the main assembly's directory.
 */
using WebReports.AssemblyInterfaceShared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.Remoting;
using System.Runtime.Serialization.Formatters;

namespace WebReports.AssemblyInterface
{
    [Serializable]
    public class AssemblyInterfaceWorker : MarshalByRefObject, IAssemblyInterfaceWorker
    {
        string assemblyFullName;
        bool isDebugging;
        Assembly assembly;

        /// <summary>
        /// Keyed by the class name exactly as callers pass it; guarded by lockObj.
        /// </summary>
        Dictionary<string, Type> services = new Dictionary<string, Type>();
        Dictionary<string, Assembly> resolvedAssemblies = new Dictionary<string, Assembly>();
        private object lockObj = new object();

        public override object InitializeLifetimeService()
        {
            // A null lease means the remoting proxy to this object never times out.
            return null;
        }

        public void Initialize(string assemblyFullName, bool isDebugging)
        {
            this.assemblyFullName = assemblyFullName;
            this.isDebugging = isDebugging;

            AppDomain.CurrentDomain.AssemblyResolve += AssemblyResolve;

            // Symbols are loaded only when debugging is requested and a .pdb with the same base
            // name sits next to the assembly.
            if(isDebugging && File.Exists(PdbName))
            {
                assembly = Assembly.Load(File.ReadAllBytes(this.assemblyFullName), File.ReadAllBytes(PdbName));
            } else {
                assembly = Assembly.Load(File.ReadAllBytes(this.assemblyFullName));
            }
        }

        public Method GetMethod(string className, string methodName)
        {
            // GetService throws for an unknown class, so null here means only that no public
            // method has that name; an overloaded name makes Type.GetMethod throw instead.
            var mi = GetService(className).GetMethod(methodName);
            return mi == null ? null : new Method(mi);
        }

        public Method[] GetMethods(string className)
        {
            var ret = new List<Method>();

            // DeclaredOnly leaves out inherited members such as ToString.
            foreach (var m in GetService(className).GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly))
            {
               ret.Add(new Method(m));
            }

            return ret.ToArray();
        }

        public object Invoke(string className, string methodName, object[] param)
        {
            var type = GetService(className);
            if (type == null)
            {
                throw new Exception(string.Format("Assembly class does not exist: {0}", className));
            }

            var mi = type.GetMethod(methodName);

            if (mi == null)
            {
                throw new Exception(string.Format("Assembly method does not exist: {0}.{1}", className, methodName));
            }

            // A fresh instance is created on every call, so the class needs a public parameterless
            // constructor and keeps no state between invocations.
            var instanceObject = System.Activator.CreateInstance(type);

            if (instanceObject == null)
            {
                throw new Exception(string.Format("Unable to create assembly method instance: {0}.{1}", className, methodName));
            }

            return mi.Invoke(instanceObject, param);
        }

        private Type GetService(string className)
        {
            if(string.IsNullOrEmpty(className))
            {
                throw new Exception("Class cannot be empty");
            }

            lock (lockObj)
            {
                if(services.ContainsKey(className))
                {
                    return services[className];
                }

                // The type is found by constructing an instance, so the constructor runs once on
                // first lookup and a class without a public parameterless constructor cannot be
                // resolved.
                var tester = assembly.CreateInstance(className);

                if (tester == null)
                {
                    throw new Exception("Class not found: " + className);
                }

                var type = tester.GetType();
                services.Add(className, type);

                return type;
            }
        }

        Assembly AssemblyResolve(object sender, ResolveEventArgs args)
        {
            var name = args.Name.Split(',')[0];
            var dllFile = Path.Combine(AssemblyPathName, name + ".dll");
            var pdbFile = Path.ChangeExtension(dllFile, "pdb");

            if (!File.Exists(dllFile))
            {
                // Returning null lets the runtime report its normal load failure.
                return null;
            }

            lock (resolvedAssemblies)
            {
                Assembly loaded;
                // Cached by file path so each dependency is loaded from bytes only once.
                if (resolvedAssemblies.TryGetValue(dllFile, out loaded))
                {
                    return loaded;
                }

                if (isDebugging && File.Exists(pdbFile))
                {
                    loaded = Assembly.Load(File.ReadAllBytes(dllFile), File.ReadAllBytes(pdbFile));
                }
                else
                {
                    loaded = Assembly.Load(File.ReadAllBytes(dllFile));
                }

                resolvedAssemblies[dllFile] = loaded;
                return loaded;
            }
        }

        private string AssemblyPathName
        {
            get
            {
                return Path.GetDirectoryName(assemblyFullName);
            }
        }

        private string PdbName
        {
            get
            {
                return Path.ChangeExtension(assemblyFullName, "pdb");
            }
        }

        public string Test(string input)
        {
            // Returns its argument unchanged.
            return input;
        }
    }
}
