namespace WebReports.Api.Common
{
    public static partial class Utilities
    {
        /// <summary>Would register the key of a paid component library; that library is not used here, so no licence is set.</summary>
        public static void InitializeSyncfusionLicense() { }
    }
}
