using System.Configuration;

namespace WebReports.Api.Common
{
    public enum SameSiteCookiesMode
    {
        Default,
        None,
        Lax,
        Strict
    }

    /// <summary>Application-wide settings from the appSettings of the site's Web.config (key = property name).</summary>
    public static partial class SystemConfiguration
    {
        public static bool TempFileMgmtEnabled { get; private set; }
        public static string SecurityProtocol { get; private set; }
        public static SameSiteCookiesMode SameSiteCookiesMode { get; private set; }
        public static string CorsAllowedOrigins { get; private set; }
        public static string AccessControlAllowCredentials { get; private set; }
        /// <summary>Where configuration files are kept when not in the site's Config folder (a cloud storage path).</summary>
        public static string ConfigPath { get; private set; }

        public static void Initialize()
        {
            var settings = ConfigurationManager.AppSettings;
            bool enabled;
            TempFileMgmtEnabled = bool.TryParse(settings["TempFileMgmtEnabled"], out enabled) && enabled;
            SecurityProtocol = settings["SecurityProtocol"];
            SameSiteCookiesMode mode;
            SameSiteCookiesMode = System.Enum.TryParse(settings["SameSiteCookiesMode"], true, out mode) ? mode : SameSiteCookiesMode.Default;
            CorsAllowedOrigins = settings["CorsAllowedOrigins"];
            AccessControlAllowCredentials = settings["AccessControlAllowCredentials"];
            ConfigPath = settings["ConfigPath"];
        }
    }

    public static partial class TempFileMgmt
    {
        /// <summary>Whether temp files are tracked and cleaned up (SystemConfiguration.TempFileMgmtEnabled).</summary>
        public static bool IsEnabled { get; set; }
    }
}
