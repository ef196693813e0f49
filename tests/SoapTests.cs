using System.Linq;
using System.Net;
using System.Xml.Linq;
using Xunit;

namespace WebReports.Tests
{
    /// <summary>The SOAP web methods of Api.asmx, called with SOAP 1.1 envelopes; a SOAP session is also a REST session (same id).</summary>
    [Collection("WebService")]
    public class SoapTests
    {
        private const string Ns = "http://www.reportservice.example/";
        private readonly WebServiceSite site;
        public SoapTests(WebServiceSite site) { this.site = site; }

        /// <summary>Calls a web method with (name, value) pairs; the result text, or the fault string when expectFault.</summary>
        private string Call(string method, bool expectFault, params object[] args)
        {
            var body = new XElement(XName.Get(method, Ns));
            for (int i = 0; i < args.Length; i += 2)
            {
                var values = args[i + 1] as string[];
                body.Add(new XElement(XName.Get((string)args[i], Ns), values == null ? (object)(args[i + 1] is bool b ? (b ? "true" : "false") : args[i + 1])
                    : values.Select(v => new XElement(XName.Get("string", Ns), v))));
            }
            XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
            string envelope = new XElement(soap + "Envelope", new XElement(soap + "Body", body)).ToString();
            string text = site.Host.Send("POST", "Api.asmx", envelope, out HttpStatusCode status, "text/xml; charset=utf-8", "SOAPAction: \"" + Ns + method + "\"");
            Assert.True((status == HttpStatusCode.OK) != expectFault, status + ": " + text);
            var result = XElement.Parse(text).Element(soap + "Body").Elements().First();
            return expectFault ? (string)result.Element("faultstring") : (string)result.Element(XName.Get(method + "Result", Ns));
        }

        private string Init() { return Call("InitializeApi", false); }

        [Fact]
        public void SessionsAndGeneralProperties()
        {
            string api = Init();
            Assert.Equal("true", Call("SetGeneralProperty", false, "apiId", api, "propertyName", "dateformat", "propertyValue", "dd/MM/yyyy"));
            Call("SetGeneralProperties", false, "apiId", api, "propertyNames", new[] { "dbtimeout", "showgrid" }, "propertyValues", new[] { "60", "true" });
            Call("SetAction2", false, "apiId", api, "action", 1, "defaultFolderName", "Sales", "showTabs", true);
            string key = Call("GetApiKey", false, "apiId", api);
            Assert.Equal("api=" + api + "&apikey=" + key, Call("GetUrlParamString", false, "apiId", api));
            Assert.StartsWith("Home.aspx?api=" + api, Call("GetUrlParamString2", false, "apiId", api, "webPageName", "Home.aspx", "showErrorDetail", true));
            // The REST view of the same session shows what the SOAP calls set.
            var settings = site.Rest("GET", "Settings?sid=" + api, null, HttpStatusCode.OK);
            Assert.Equal("dd/MM/yyyy", (string)settings["General"]["DateFormat"]);
            Assert.Equal(60, (int)settings["General"]["DbTimeout"]);
            Assert.Equal("Sales", (string)settings["DefaultFolderName"]);
            Assert.Equal("NewReport", (string)site.Rest("GET", "Sessions/" + api, null, HttpStatusCode.OK)["ApiAction"]);
            Assert.Contains("does not exist", Call("GetApiKey", true, "apiId", "nosuch"));
            Assert.Contains("format", Call("SetGeneralProperty", true, "apiId", api, "propertyName", "dbtimeout", "propertyValue", "soon"));
        }

        [Fact]
        public void Roles()
        {
            string api = Init();
            Call("Role_Add", false, "apiId", api, "includeAllFolders", false, "foldersReadOnly", true, "allowFolderManagement", false, "includeAllDataObjects", false);
            Call("Role_SetDateFormat", false, "apiId", api, "dateFormat", "yyyy");
            Call("Role_SetDbTimeout", false, "apiId", api, "dbTimeout", 90);
            Call("Role_AddFolder", false, "apiId", api, "folderName", "Sales", "readOnly", true);
            Call("Role_AddDataObject", false, "apiId", api, "objectName", "orders");
            Call("Role_AddDataObjectRow", false, "apiId", api, "objectName", "orders", "filterString", "amount > 5");
            var role = XElement.Parse(Call("Role_GetRoles", false, "apiId", api)).Element("Role");
            Assert.Equal("yyyy", (string)role.Element("General").Element("DateFormat"));
            Assert.Equal("90", (string)role.Element("General").Element("DbTimeoutStr"));
            Assert.Equal("Sales", (string)role.Element("Security").Element("Folders").Element("Folder").Attribute("Name"));
            Assert.Equal("amount > 5", (string)role.Element("Security").Element("DataObjectRows").Element("DataObjectRow").Element("FilterString"));
            Assert.Equal("false", (string)role.Element("Security").Element("FoldersIncludeAll"));
            Call("Role_Activate", false, "apiId", api, "roleId", "");
            Assert.False((bool)site.Rest("GET", "Roles/Role1?sid=" + api, null, HttpStatusCode.OK)["IsActive"]);
            Assert.Contains("is invalid", Call("Role_Activate", true, "apiId", api, "roleId", "nope"));
        }

        [Fact]
        public void DataSourcesDataObjectsJoinsParameters()
        {
            string api = Init();
            Call("DataSource_Modify", false, "apiId", api, "dataSourceName", "Sales", "dataConnStr", "Host=127.0.0.1;Database=wrtest;Username=wrtest;Password=wrtest");
            Assert.Contains("Error retrieving dataSourceName", Call("DataSource_Modify", true, "apiId", api, "dataSourceName", "Nope", "dataConnStr", "x"));
            Call("DataSource_AddXmlType", false, "apiId", api, "xml", "<Shop><item><a>1</a></item></Shop>", "categoryNames", "Xml");
            Call("Parameter_Add", false, "apiId", api, "parameterId", "region", "parameterValue", "North", "dataType", 0, "isHidden", false, "promptText", "Region");
            Call("DataObject_Add2", false, "apiId", api, "dataSourceName", "Sales", "objectType", 0, "objectName", "customers", "objectId", "clients", "mnemonicName", "Clients",
                "keyName", "id", "categoryName", "Sales", "sqlStmt", "", "parameterIds", "region", "tenants", "");
            Call("DataObject_SetColumnAlias", false, "apiId", api, "objectName", "Clients", "columnName", "name", "alias", "Client name");
            Call("Join_Add", false, "apiId", api, "dataObjectFromName", "Orders", "columnFromName", "customer_id", "dataObjectToName", "Clients", "columnToName", "id",
                "joinType", 1, "relationType", 1, "weight", 2);
            Call("Parameter_ModifyMultiple", false, "apiId", api, "parameterIds", new[] { "region" }, "parameterValues", new[] { "West" });
            Assert.Contains("Parameter ID already exists", Call("Parameter_Add", true, "apiId", api, "parameterId", "region", "parameterValue", "x", "dataType", 0, "isHidden", false, "promptText", ""));

            string q = "?sid=" + api;
            Assert.Equal("Host=127.0.0.1;Database=wrtest;Username=wrtest;Password=wrtest", (string)site.Rest("GET", "DataSources/1" + q, null, HttpStatusCode.OK)["Connection"]);
            Assert.Equal("File", (string)site.Rest("GET", "DataSources/2" + q, null, HttpStatusCode.OK)["DbType"]);
            Assert.Equal("Xml", (string)site.Rest("GET", "Entities/item" + q, null, HttpStatusCode.OK)["CategoryName"]);
            Assert.Equal("Client name", (string)site.Rest("GET", "Entities/clients/Fields/name" + q, null, HttpStatusCode.OK)["Name"]);
            var join = site.Rest("GET", "Joins/Orders.Clients" + q, null, HttpStatusCode.OK);
            Assert.Equal("LeftOuter", (string)join["JoinType"]);
            Assert.Equal(2, (int)join["Weight"]);
            Assert.Equal("West", (string)site.Rest("GET", "Parameters/region" + q, null, HttpStatusCode.OK)["Value"]);
            Assert.Equal("region", (string)site.Rest("GET", "Entities/clients" + q, null, HttpStatusCode.OK)["Parameters"][0]);
        }

        [Fact]
        public void FoldersAndReports()
        {
            string api = Init();
            Call("Folder_Add", false, "apiId", api, "parentName", "", "name", "Soap");
            Assert.Equal("true", Call("Folder_Exist", false, "apiId", api, "folderName", "Soap"));
            Call("Folder_Rename", false, "apiId", api, "oldName", "Soap", "newName", "Soap2");
            Assert.Equal("false", Call("Folder_Exist", false, "apiId", api, "folderName", "Soap"));
            Assert.Contains("<name>Soap2</name>", Call("Report_GetReportListXml", false, "apiId", api));
            Call("Folder_Delete", false, "apiId", api, "folderName", "Soap2");
            Assert.Equal("false", Call("Folder_Exist", false, "apiId", api, "folderName", "Soap2"));

            Assert.Contains("report is null", Call("Report_GetReportXml", true, "apiId", api));
            Call("ReportObject_Activate", false, "apiId", api, "reportName", "Sales/Orders");
            Assert.Equal("r1", (string)XElement.Parse(Call("Report_GetReportXml", false, "apiId", api)).Attribute("Id"));
            Call("ReportObject_Duplicate", false, "apiId", api, "srcReportName", "Sales/Orders", "destReportName", "Sales/Copy");
            Assert.Contains("<name>Copy</name>", Call("Report_GetReportListXml", false, "apiId", api));
            Call("ReportObject_Activate", false, "apiId", api, "reportName", "Sales/Copy");
            Assert.NotEqual("r1", (string)XElement.Parse(Call("Report_GetReportXml", false, "apiId", api)).Attribute("Id"));
            Call("ReportObject_Delete", false, "apiId", api, "reportName", "Sales/Copy");
            Assert.DoesNotContain("<name>Copy</name>", Call("Report_GetReportListXml", false, "apiId", api));
            Assert.Contains("does not exist", Call("ReportObject_Delete", true, "apiId", api, "reportName", "Sales/Copy"));
        }

        [Fact]
        public void BatchCallJson()
        {
            string json = "[[\"InitializeApi\"],[\"SetGeneralProperty\",\"\",\"dateformat\",\"yyyy\"],[\"Folder_Exist\",\"\",\"Sales\"]]";
            var results = Newtonsoft.Json.Linq.JArray.Parse(Call("BatchCallJson", false, "functionJsonStr", json));
            Assert.Equal(true, (bool)results[2]);
            Assert.Equal("yyyy", (string)site.Rest("GET", "Settings/General/DateFormat?sid=" + (string)results[0], null, HttpStatusCode.OK)["Value"]);
            Assert.Contains("NoSuchMethod", Call("BatchCallJson", true, "functionJsonStr", "[[\"InitializeApi\"],[\"NoSuchMethod\",\"\"]]"));
            // integer arguments
            json = "[[\"InitializeApi\"],[\"Role_SetDbTimeout\",\"\",77]]";
            results = Newtonsoft.Json.Linq.JArray.Parse(Call("BatchCallJson", false, "functionJsonStr", json));
            Assert.True((bool)results[1]);
        }
    }
}
