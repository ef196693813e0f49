using System;
using System.Web;

namespace WebReports.Api.Common
{
    /// <summary>The session's PageInfo as read once per request (kept in the request's items).</summary>
    public static partial class PageInfoCache
    {
        private const string Key = "PageInfoCache";

        public static PageInfo GetPageInfo(bool allowSessionEnd)
        {
            var context = HttpContext.Current;
            var pageInfo = context?.Items[Key] as PageInfo;
            if (pageInfo == null)
            {
                pageInfo = SessionVar.GetPageInfo(allowSessionEnd);
                if (context != null && pageInfo != null)
                    context.Items[Key] = pageInfo;
            }
            return pageInfo;
        }

        public static void Clear()
        {
            HttpContext.Current?.Items.Remove(Key);
        }
    }
}
