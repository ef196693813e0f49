using System;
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
        /// them in): its public classes the worker can make (not abstract or open generic, with a public parameterless
        /// constructor), each one's methods as the worker lists them.
        /// </summary>
        static string[] GetAssemblyMethodNames(string assemblyFile, bool sort)
        {
            var worker = AssemblyServerCode.GetWorker(assemblyFile);
            var names = Assembly.ReflectionOnlyLoad(File.ReadAllBytes(AssemblyServerCode.ResolvePath(assemblyFile))).GetExportedTypes()
                .Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && t.GetConstructor(Type.EmptyTypes) != null).SelectMany(t => worker.GetMethods(t.FullName).Select(m => t.FullName + "." + m.Name)).Distinct().ToList();
            if (sort)
                names.Sort(StringComparer.OrdinalIgnoreCase);
            return names.ToArray();
        }
    }
}
