using System;
using System.IO;
using System.Web;

namespace WebReports.Api.Common
{
    /// <summary>The script dialect a browser gets: ES5 for Internet Explorer, else ES6.</summary>
    public enum SupportedECMAScriptVersion
    {
        ES5,
        ES6
    }

    public static partial class Utilities
    {
        private static readonly Logger auditLogger = Log.GetLogger("Lanvalin Logger");

        public static string GetGuid()
        {
            return Guid.NewGuid().ToString();
        }

        /// <summary>Joins path parts, taking '\' and '/' alike.</summary>
        public static string CombinePath(params string[] paths)
        {
            return Path.Combine(Array.ConvertAll(paths, p => (p ?? "").Replace('\\', Path.DirectorySeparatorChar))).Replace('/', Path.DirectorySeparatorChar);
        }

        /// <summary>The web app's root folder (the exe's folder outside a web app), with subPath.</summary>
        public static string GetApplicationDir(string subPath)
        {
            return Path.Combine(HttpRuntime.AppDomainAppPath ?? AppDomain.CurrentDomain.BaseDirectory, subPath);
        }

        /// <summary>
        /// A client script embedded in WebReports.ClientScripts (its ES5/ES6 copy first), else the
        /// file of that name under the application's Scripts folder.
        /// </summary>
        public static string GetClientScript(string fileName, SupportedECMAScriptVersion version)
        {
            Type marker = Type.GetType("WebReports.ClientScripts.AssemblyResource, WebReports.ClientScripts");
            if (marker != null)
            {
                string[] names = marker.Assembly.GetManifestResourceNames();
                string name = Array.Find(names, n => n.EndsWith("." + version + "." + fileName, StringComparison.OrdinalIgnoreCase))
                    ?? Array.Find(names, n => n.EndsWith("." + fileName, StringComparison.OrdinalIgnoreCase));
                if (name != null)
                {
                    using (var reader = new StreamReader(marker.Assembly.GetManifestResourceStream(name)))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
            return File.ReadAllText(Path.Combine(GetApplicationDir("Scripts"), Path.GetFileName(fileName)));
        }

        /// <summary>Records a user's action in the web app's monitoring database.</summary>
        public static void SystemAuditMgr(PageInfo pageInfo, AuditTransactionType transactionType, string reportId = null, int reportType = -1)
        {
            try
            {
                new SystemAudit(SystemAudit.GetDbFile()).Write(transactionType.ToString(), pageInfo.SetupData.UserId, pageInfo.SetupData.CompanyId, reportId, reportType);
            }
            catch (Exception ex)
            {
                auditLogger.ErrorFormat("Error writing the system audit: {0}", ex.Message);
            }
        }
    }
}
