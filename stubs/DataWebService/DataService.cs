// Stand-in for an outside SOAP web service that a "websvc" data source names (its connection string is the service's
// URL, e.g. http://127.0.0.1:<port>/DataService.asmx). Served as an ASP.NET web service (site/, under Xsp4Host or
// xsp4), it answers from a DataSet XML file (appSetting DataFile, relative to the site; with its schema, so columns
// keep their types): GetTable gives a table of it, FindRows the rows of a table whose column has a value.
using System;
using System.Configuration;
using System.Data;
using System.Web.Services;

namespace Stubs
{
    [WebService(Namespace = "urn:stubs:datawebservice")]
    public class DataService : WebService
    {
        private DataTable Load(string tableName)
        {
            var data = new DataSet();
            data.ReadXml(Server.MapPath(ConfigurationManager.AppSettings["DataFile"] ?? "data.xml"));
            DataTable table = data.Tables[tableName ?? ""];
            if (table == null)
                throw new ArgumentException("No table " + tableName + " in the data file.");
            return table;
        }

        private static DataSet Answer(DataTable table)
        {
            var answer = new DataSet("Answer");
            answer.Tables.Add(table);
            return answer;
        }

        [WebMethod]
        public DataSet GetTable(string tableName)
        {
            DataTable table = Load(tableName);
            return Answer(table.Copy());
        }

        [WebMethod]
        public DataSet FindRows(string tableName, string columnName, string value)
        {
            DataTable table = Load(tableName);
            if (!table.Columns.Contains(columnName ?? ""))
                throw new ArgumentException("No column " + columnName + " in table " + tableName + ".");
            DataTable found = table.Clone();
            foreach (DataRow row in table.Rows)
                if (Convert.ToString(row[columnName], System.Globalization.CultureInfo.InvariantCulture) == value)
                    found.ImportRow(row);
            return Answer(found);
        }
    }
}
