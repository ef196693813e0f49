/*
 * Singleton that reads JSON settings files stored beside the executing assembly and holds a shared
 * in-memory cache. GetJSONSetting parses ReportSetting.json once and keeps the result in a static
 * field. GetDigitalSignatureSetting rereads DigitalSignSettings.json on every call. When a file is
 * missing, either method returns a new empty object without storing it, so a later call checks the
 * file again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using WebReports.Api.Common;

namespace Tordarix.ReportFolderManagement
{
    public sealed class CacheObject
    {
        /// <summary>
        /// Lazy&lt;T&gt; with its default thread-safe mode runs the private constructor once, on
        /// the first read of Instance.
        /// </summary>
        private static readonly Lazy<CacheObject> lazy = new Lazy<CacheObject>(() => new CacheObject());

        public static CacheObject Instance
        {
            get
            {
                return lazy.Value;
            }
        }

        private static SettingJSON SettingJSON = null;

        private static List<CertificateSettings> DigitalSignSettings = null;
        private CacheObject() { }

        public SettingJSON GetJSONSetting()
        {
            // The cached value is kept only after the file was found and parsed, so a missing file
            // is looked for again on each call.
            if (SettingJSON == null)
            {
                String myDLLPath = Assembly.GetExecutingAssembly().Location;

                // The file is resolved against the folder holding this DLL, not the process
                // working directory.
                var dir = System.IO.Directory.GetParent(myDLLPath);
                var path = Path.Combine(dir.FullName, "ReportSetting.json");

                Logger.Instance("Lanvalin Logger").Info($"Digital signature setup file path : {path}");

                if (System.IO.File.Exists(path))
                {
                    using (StreamReader r = new StreamReader(path))
                    {
                        string json = r.ReadToEnd();
                        SettingJSON = Newtonsoft.Json.JsonConvert.DeserializeObject<SettingJSON>(json);
                    }
                }
                else
                    return new SettingJSON();
            }

            return SettingJSON;
        }

        public List<CertificateSettings> GetDigitalSignatureSetting()
        {
            // There is no null check here, so each call reads the file and overwrites the static
            // field.
            String myDLLPath = Assembly.GetExecutingAssembly().Location;

            var dir = System.IO.Directory.GetParent(myDLLPath);
            var path = Path.Combine(dir.FullName, "DigitalSignSettings.json");

            Logger.Instance("Lanvalin Logger").Info($"Digital signature setup file path : {path}");

            if (System.IO.File.Exists(path))
            {
                using (StreamReader r = new StreamReader(path))
                {
                    string json = r.ReadToEnd();
                    DigitalSignSettings = Newtonsoft.Json.JsonConvert.DeserializeObject<List<CertificateSettings>>(json);
                }
            }
            else
                return new List<CertificateSettings>();

            return DigitalSignSettings;
        }
        private static TordarixMemoryCache _cache = null;

        /// <summary>
        /// Local in-memory cache in this object.
        /// </summary> 
        public TordarixMemoryCache Cache
        {
            get
            {
                // The cache is created on first access and then shared through the static field.
                if (_cache == null)
                {
                    _cache = new TordarixMemoryCache("Dorvilia.Report.Cache");
                }
                return _cache;
            }
        }
    }
}
