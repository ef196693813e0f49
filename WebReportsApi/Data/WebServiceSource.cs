using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace WebReports.Api.Data
{
    /// <summary>
    /// A data source of type "websvc": its connection string is the URL of a SOAP web service; the operations its WSDL
    /// describes are the data objects. A data object's rows are the answer of its operation (SOAP 1.1, document/literal),
    /// called with the data object's parameter values as the operation's input elements in order: a DataSet (its
    /// first table) or a list of elements (each child element a column).
    /// </summary>
    public static class WebServiceSource
    {
        static readonly XNamespace Wsdl = "http://schemas.xmlsoap.org/wsdl/";
        static readonly XNamespace Soap = "http://schemas.xmlsoap.org/wsdl/soap/";
        static readonly XNamespace Xs = "http://www.w3.org/2001/XMLSchema";
        static readonly XNamespace Envelope = "http://schemas.xmlsoap.org/soap/envelope/";

        static string ServiceUrl(string connectStr)
        {
            string url = (connectStr ?? "").Trim();
            return url.Contains("?") ? url.Substring(0, url.IndexOf('?')) : url;
        }

        static XDocument GetWsdl(string connectStr)
        {
            using (var client = new WebClient())
                return XDocument.Parse(client.DownloadString(ServiceUrl(connectStr) + "?WSDL"));
        }

        public static string[] GetMethodNames(string connectStr, bool sort)
        {
            var names = GetWsdl(connectStr).Root.Elements(Wsdl + "portType").Elements(Wsdl + "operation")
                .Select(o => (string)o.Attribute("name")).Distinct().ToList();
            if (sort)
                names.Sort(StringComparer.OrdinalIgnoreCase);
            return names.ToArray();
        }

        public static DataTable ReadTable(string connectStr, string method, string[] args)
        {
            XDocument wsdl = GetWsdl(connectStr);
            XNamespace ns = (string)wsdl.Root.Attribute("targetNamespace") ?? "";
            XElement operation = wsdl.Root.Elements(Wsdl + "binding").Where(b => b.Element(Soap + "binding") != null)
                .Elements(Wsdl + "operation").FirstOrDefault(o => (string)o.Attribute("name") == method);
            if (operation == null)
                throw new Exception("The web service has no operation " + method + ".");
            string action = (string)operation.Elements(Soap + "operation").Attributes("soapAction").FirstOrDefault() ?? ns.NamespaceName + method;
            XElement input = wsdl.Descendants(Xs + "schema").Elements(Xs + "element").FirstOrDefault(e => (string)e.Attribute("name") == method);
            string[] inputs = input == null ? new string[0] : input.Descendants(Xs + "element").Select(e => (string)e.Attribute("name")).ToArray();
            var call = new XElement(ns + method, inputs.Select((name, i) => new XElement(ns + name, i < args.Length ? args[i] : null)));
            string body = new XElement(Envelope + "Envelope", new XElement(Envelope + "Body", call)).ToString();
            string answer;
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
                client.Headers["SOAPAction"] = "\"" + action + "\"";
                client.Encoding = Encoding.UTF8;
                try
                {
                    answer = client.UploadString(ServiceUrl(connectStr), body);
                }
                catch (WebException e) when (e.Response != null)
                {
                    string fault = new StreamReader(e.Response.GetResponseStream()).ReadToEnd();
                    string reason = XDocument.Parse(fault).Descendants("faultstring").Select(f => f.Value).FirstOrDefault();
                    throw new Exception("The web service answered: " + (reason ?? e.Message));
                }
            }
            XElement result = XDocument.Parse(answer).Root.Element(Envelope + "Body").Elements().First().Elements().FirstOrDefault();
            return result == null ? new DataTable() : ToTable(result);
        }

        static DataTable ToTable(XElement result)
        {
            if (result.Element(Xs + "schema") != null)
            {
                var ds = new DataSet();
                ds.ReadXml(result.CreateReader(), XmlReadMode.Auto);
                return ds.Tables.Count > 0 ? ds.Tables[0] : new DataTable();
            }
            var table = new DataTable();
            foreach (XElement row in result.Elements())
            {
                foreach (XElement cell in row.Elements().Where(c => !table.Columns.Contains(c.Name.LocalName)))
                    table.Columns.Add(cell.Name.LocalName);
                DataRow r = table.NewRow();
                foreach (XElement cell in row.Elements())
                    r[cell.Name.LocalName] = cell.Value;
                table.Rows.Add(r);
            }
            return table;
        }
    }
}
