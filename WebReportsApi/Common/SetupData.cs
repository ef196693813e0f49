using System;
using System.IO;
using System.Xml.Serialization;
using WebReports.Api.Data;
using WebReports.Api.Programmability;
using WebReports.Api.Reports;
using WebReports.Api.Roles;

namespace WebReports.Api.Common
{
    /// <summary>Where a setup config came from: the engine folder and the config file name in its Config/.</summary>
    public partial class SetupRawData
    {
        public string appPath;
        public string configFn;
    }

    /// <summary>
    /// A setup config: general settings, data sources, data objects, joins, parameters, roles, server events and
    /// custom functions. Stored as XML under the engine folder's Config/ (Load/Save); an Api session keeps its own copy.
    /// </summary>
    [XmlRoot("WebReportsConfig")]
    public partial class SetupData
    {
        public const string DefaultConfigFn = "WebReports.xml";

        /// <summary>The general settings; while a role is active, each one it sets reads as the role's (General.RoleSettings).</summary>
        public General General { get { general.Setup = this; return general; } set { general = value; } }
        General general = new General();
        public DataSourceCollection DataSources { get { dataSources.Entities = Entities; return dataSources; } set { dataSources = value; } }
        DataSourceCollection dataSources = new DataSourceCollection();
        public EntityCollection Entities { get { entities.ForEach(e => e.Setup = this); return entities; } set { entities = value; } }
        EntityCollection entities = new EntityCollection();
        public JoinCollection Joins { get; set; } = new JoinCollection();
        public ParameterCollection Parameters { get; set; } = new ParameterCollection();
        /// <summary>The roles; outside the admin console the role General.ActiveRoleId names is active where no other is.</summary>
        public RoleCollection Roles { get { roles.GeneralActiveRoleId = IsAdmin ? null : General.ActiveRoleId; return roles; } set { roles = value; } }
        RoleCollection roles = new RoleCollection();
        public ServerEventCollection ServerEvents { get; set; } = new ServerEventCollection();
        public UdfFunctionCollection Functions { get; set; } = new UdfFunctionCollection();

        [XmlIgnore] public SetupRawData RawData { get; set; } = new SetupRawData();
        [XmlIgnore] public PageInfo PageInfo { get; set; }
        /// <summary>Id of the Api session that holds this copy; null for the config itself.</summary>
        [XmlIgnore] public string ApiId { get; set; }
        [XmlIgnore] public bool ShowErrorDetail { get; set; }
        [XmlIgnore] public string Page { get; set; }
        [XmlIgnore] public string ActiveReportId { get; set; }

        [XmlIgnore] public string AppPath { get { return RawData.appPath; } }
        /// <summary>The full path of the config file.</summary>
        [XmlIgnore] public string DerivedConfigFn { get { return ConfigPath(RawData.appPath, RawData.configFn); } }
        [XmlIgnore] public string TempPath { get { return tempPath ?? SubPath(General.TempPath, "Temp"); } set { tempPath = value; } }
        string tempPath;
        [XmlIgnore] public string ExportPath { get { return SubPath(null, "Temp"); } }
        [XmlIgnore] public string BinPath { get { return SubPath(null, "bin"); } }
        /// <summary>The report store's root: General.ReportPath, relative to the engine folder, "Reports" by default.</summary>
        [XmlIgnore] public string ReportPath { get { return SubPath(General.ReportPath, "Reports"); } }

        string SubPath(string setting, string dflt)
        {
            string p = string.IsNullOrWhiteSpace(setting) ? dflt : setting;
            return Path.IsPathRooted(p) || RawData.appPath == null ? p : Path.Combine(RawData.appPath, p);
        }

        /// <summary>A relative engine folder is taken from the web application's root (or the working folder).</summary>
        public static string ResolveAppPath(string appPath)
        {
            if (string.IsNullOrEmpty(appPath) || Path.IsPathRooted(appPath))
                return appPath;
            return Path.GetFullPath(Path.Combine(System.Web.HttpRuntime.AppDomainAppPath ?? Environment.CurrentDirectory, appPath));
        }

        public static string ConfigPath(string appPath, string configFn)
        {
            return Path.Combine(appPath ?? "", "Config", string.IsNullOrWhiteSpace(configFn) ? DefaultConfigFn : configFn);
        }

        static readonly XmlSerializer serializer = new XmlSerializer(typeof(SetupData));

        /// <summary>Reads the config file configFn (default WebReports.xml) under appPath/Config.</summary>
        public static SetupData Load(string appPath, string configFn)
        {
            appPath = ResolveAppPath(appPath);
            string fn = ConfigPath(appPath, configFn);
            if (!File.Exists(fn))
                throw new FileNotFoundException("Setup config not found: " + fn, fn);
            SetupData setupData;
            using (var stream = File.OpenRead(fn))
                setupData = (SetupData)serializer.Deserialize(stream);
            setupData.RawData = new SetupRawData { appPath = appPath, configFn = configFn };
            return setupData;
        }

        /// <summary>Writes this setup to its config file.</summary>
        public void Save()
        {
            string fn = DerivedConfigFn;
            Directory.CreateDirectory(Path.GetDirectoryName(fn));
            using (var stream = File.Create(fn))
                General.AsStored(() => serializer.Serialize(stream, this));
        }

        /// <summary>The file an Api session with this id is saved in.</summary>
        public string ApiFile(string apiId)
        {
            return Path.Combine(TempPath, "Api", apiId + ".xml");
        }

        /// <summary>Removes the saved Api session that holds this setup.</summary>
        public void DeleteApiFile()
        {
            if (ApiId != null && File.Exists(ApiFile(ApiId)))
                File.Delete(ApiFile(ApiId));
        }
    }
}
