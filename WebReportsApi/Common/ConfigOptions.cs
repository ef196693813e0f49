using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace WebReports.Api.Common
{
    /// <summary>How a config is used: a dynamic one per session, a static one shared (and usable as a parent).</summary>
    public enum ConfigType { DYNAMIC = 0, STATIC = 1, Dynamic = DYNAMIC, Static = STATIC }

    /// <summary>The config's own options: its type, how long a loaded copy lives (minutes), its parent config.</summary>
    public partial class ConfigOptions
    {
        public ConfigType ConfigurationType { get; set; }
        public int LifeSpan { get; set; }
        /// <summary>The parent config's name (a file in Config/ without .xml); empty for none.</summary>
        public string Parent { get; set; }
    }

    public partial class SetupData
    {
        public ConfigOptions ConfigOptions { get; set; } = new ConfigOptions();

        /// <summary>The folder the engine writes debug extracts to.</summary>
        [XmlIgnore] public string DebugPath { get { return SubPath(null, "Debug"); } }
    }

    /// <summary>Static (shared) configs.</summary>
    public static partial class StaticConfig
    {
        /// <summary>The parent config the page info's setup names, read from Config/; null when it names none.</summary>
        public static SetupData GetConfig(PageInfo pageInfo)
        {
            string parent = pageInfo.SetupData.ConfigOptions.Parent;
            return string.IsNullOrEmpty(parent) ? null : SetupData.Load(pageInfo.SetupData.AppPath, parent + ".xml");
        }
    }

    public partial class PageInfo
    {
        /// <summary>The config files in the setup's Config/ folder whose type is the one asked for.</summary>
        public static string[] GetConfigList(PageInfo pageInfo, ConfigType type)
        {
            string folder = Path.GetDirectoryName(pageInfo.SetupData.DerivedConfigFn);
            return Directory.GetFiles(folder, "*.xml").Where(fn =>
            {
                try { return SetupData.Load(pageInfo.SetupData.AppPath, Path.GetFileName(fn)).ConfigOptions.ConfigurationType == type; }
                catch (InvalidOperationException) { return false; }
            }).OrderBy(fn => fn, StringComparer.OrdinalIgnoreCase).ToArray();
        }
    }

    /// <summary>A host that runs methods remotely for the engine (the remote execution setting); it answers as a scheduler host does.</summary>
    public partial class MethodObject
    {
        Scheduler.ReportScheduler host;

        public static MethodObject GetMethod(PageInfo pageInfo, string host)
        {
            return new MethodObject { host = new Scheduler.ReportScheduler(pageInfo, host) };
        }

        /// <summary>Reaches the host; a failure throws.</summary>
        public void TestConnection(bool unused = false)
        {
            host.TestConnection();
        }
    }
}
