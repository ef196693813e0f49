using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using WebReports.Api.Programmability;

namespace WebReports.Api.Data
{
    public partial class DataObjectBase
    {
        /// <summary>
        /// The methods an assembly data source offers, as "Class.Method" (the form server and action events name
        /// them in): its public classes, each one's methods as the assembly interface worker lists them (the classes it
        /// cannot make are skipped). The classes are read from the file loaded as the worker loads it (a reflection-only
        /// copy fails under Mono once the worker has loaded what a class's fields need).
        /// </summary>
        static string[] GetAssemblyMethodNames(string assemblyFile, bool sort)
        {
            var worker = AssemblyServerCode.GetWorker(assemblyFile);
            var names = Assembly.Load(File.ReadAllBytes(AssemblyServerCode.ResolvePath(assemblyFile))).GetExportedTypes()
                .Where(t => t.IsClass).SelectMany(t => GetWorkerMethodNames(worker, t.FullName)).Distinct().ToList();
            if (sort)
                names.Sort(StringComparer.OrdinalIgnoreCase);
            return names.ToArray();
        }

        /// <summary>The class's methods as "Class.Method"; none when the worker cannot make the class (open generic, abstract, no parameterless constructor).</summary>
        static IEnumerable<string> GetWorkerMethodNames(AssemblyInterface.AssemblyInterfaceWorker worker, string className)
        {
            try
            {
                return worker.GetMethods(className).Select(m => className + "." + m.Name).ToList();
            }
            catch (Exception)
            {
                return new string[0];
            }
        }
    }
}
