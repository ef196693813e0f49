using log4net;

namespace WebReports.Api.Common
{
    public static partial class Log
    {
        /// <summary>Tags what this thread logs next with the session it works for.</summary>
        public static void UpdateSettingsFromSession(bool isAjax, string sessionNum)
        {
            ThreadContext.Properties["SessionNum"] = sessionNum;
        }
    }
}
