using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Reflection;
using WebReports.Api.Programmability;
using WebReports.AssemblyInterfaceShared;

namespace WebReports.Api.Data
{
    /// <summary>
    /// A data object of an assembly data source: a method "Class.Method" of the assembly (its connection string),
    /// called through the assembly interface worker with the data object's parameter values (in its order, converted
    /// to the method's parameter types); it returns the rows as a DataTable, a DataSet (its first table) or a list of
    /// objects (their public properties are the columns).
    /// </summary>
    public static class AssemblySource
    {
        public static DataTable ReadTable(string assemblyFile, string methodName, string[] args)
        {
            int dot = methodName.LastIndexOf('.');
            if (dot <= 0)
                throw new Exception("The assembly data object " + methodName + " is not named as Class.Method.");
            string className = methodName.Substring(0, dot), name = methodName.Substring(dot + 1);
            var worker = AssemblyServerCode.GetWorker(assemblyFile);
            Method method = worker.GetMethod(className, name);
            if (method == null)
                throw new Exception(string.Format("Assembly method does not exist: {0}.{1}", className, name));
            object[] values = method.Parameters.Select((p, i) => i < args.Length && args[i] != null
                ? Convert.ChangeType(args[i], Nullable.GetUnderlyingType(p.Type) ?? p.Type, System.Globalization.CultureInfo.InvariantCulture) : null).ToArray();
            object result;
            try
            {
                result = worker.Invoke(className, name, values);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
            return ToTable(result);
        }

        static DataTable ToTable(object result)
        {
            if (result is DataTable)
                return (DataTable)result;
            if (result is DataSet && ((DataSet)result).Tables.Count > 0)
                return ((DataSet)result).Tables[0];
            var table = new DataTable();
            if (!(result is IEnumerable) || result is string)
                throw new Exception("The assembly method gives no rows.");
            var items = ((IEnumerable)result).Cast<object>().ToList();
            // the columns: the public properties of the list's item type (so that an empty list has them too), else of its first item
            Type itemType = result.GetType().GetInterfaces()
                .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(System.Collections.Generic.IEnumerable<>))
                .Select(i => i.GetGenericArguments()[0]).FirstOrDefault(t => t != typeof(object)) ?? items.Select(i => i.GetType()).FirstOrDefault();
            PropertyInfo[] properties = itemType == null ? new PropertyInfo[0] : itemType.GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (PropertyInfo p in properties)
                table.Columns.Add(p.Name, Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType);
            foreach (object item in items)
                table.Rows.Add(properties.Select(p => p.GetValue(item) ?? DBNull.Value).ToArray());
            return table;
        }
    }
}
