namespace WebReports.Api.Common
{
    /// <summary>Helpers that user code (server events) calls.</summary>
    public partial class Util
    {
        /// <summary>Date formats that parameter values arrive in.</summary>
        public static readonly string[] formats = { "yyyy-MM-dd", "MM/dd/yyyy", "dd/MM/yyyy", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-ddTHH:mm:ss", "MM/dd/yyyy HH:mm:ss" };

        /// <summary>Writes to the engine log in the session's name, as an error or as debug text.</summary>
        public static void WriteLog(SessionInfo sessionInfo, string message, bool isError)
        {
            Logger log = Log.GetLogger();
            string text = string.Format("[{0}] {1}", sessionInfo == null ? "" : sessionInfo.UserId, message);
            if (isError) log.Error(text); else log.Debug(text);
        }
    }
}
