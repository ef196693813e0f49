using System;
using System.Web;

namespace WebReports.Api.Common
{
    /// <summary>
    /// The PageInfo of a UI session, kept in the ASP.NET session under its session number; the client names
    /// it by the "SessionNum" setting of an AJAX call or the "sn" request parameter.
    /// </summary>
    public static partial class SessionVar
    {
        private const string SessionDataSuffix = ":SessionData";

        public static PageInfo GetPageInfo(bool allowSessionEnd = false)
        {
            HttpContext context = HttpContext.Current;
            string sessionNum = Settings.GetValue("SessionNum") as string ?? context?.Request.Params["sn"];
            PageInfo pageInfo = context?.Session != null && sessionNum != null ? context.Session[sessionNum] as PageInfo : null;
            if (pageInfo == null && !allowSessionEnd)
                throw new Exception("Session expired or not found: " + sessionNum);
            if (pageInfo != null)
                PageInfo.Active = pageInfo;   // the running request's
            return pageInfo;
        }

        public static void SetPageInfo(PageInfo pageInfo, SessionData sessionData = null)
        {
            HttpContext.Current.Session[pageInfo.SessionNum] = pageInfo;
            HttpContext.Current.Session[pageInfo.SessionNum + SessionDataSuffix] = sessionData ?? new SessionData();
            PageInfo.Active = pageInfo;   // the running request's, as GetPageInfo makes it
        }

        public static SessionData GetSessionData(string sessionNum)
        {
            return HttpContext.Current?.Session?[sessionNum + SessionDataSuffix] as SessionData;
        }

        public static void DeletePageInfo(string sessionNum)
        {
            HttpContext.Current?.Session?.Remove(sessionNum);
            HttpContext.Current?.Session?.Remove(sessionNum + SessionDataSuffix);
        }
    }
}
