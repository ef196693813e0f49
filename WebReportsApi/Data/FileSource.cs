using System;
using System.Data;
using System.IO;
using System.Linq;

namespace WebReports.Api.Data
{
    /// <summary>
    /// A data source of type "file": its connection string names an XML file holding a DataSet (relative to the
    /// engine folder), or is that XML itself (as DataSources.AddXmlType stores it); its tables are the data objects.
    /// </summary>
    public static class FileSource
    {
        public static DataSet Load(string appPath, string connectStr)
        {
            var ds = new DataSet();
            string text = (connectStr ?? "").Trim();
            if (text.StartsWith("<"))
                ds.ReadXml(new StringReader(text));
            else
                ds.ReadXml(Path.IsPathRooted(text) ? text : Path.Combine(appPath ?? "", text));
            return ds;
        }

        public static string[] GetTableNames(string appPath, string connectStr, bool sort)
        {
            var names = Load(appPath, connectStr).Tables.Cast<DataTable>().Select(t => t.TableName).ToList();
            if (sort)
                names.Sort(StringComparer.OrdinalIgnoreCase);
            return names.ToArray();
        }

        public static DataTable ReadTable(string appPath, string connectStr, string tableName)
        {
            DataTable table = Load(appPath, connectStr).Tables[tableName];
            if (table == null)
                throw new Exception("The file has no table " + tableName + ".");
            return table;
        }
    }
}
