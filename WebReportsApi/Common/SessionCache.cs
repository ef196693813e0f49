using System.Collections.Concurrent;

namespace WebReports.Api.Common
{
    /// <summary>Objects kept per UI session (e.g. data sets of a session's executions).</summary>
    public partial class SessionCache<T>
    {
        private static readonly ConcurrentDictionary<string, T> Items = new ConcurrentDictionary<string, T>();

        /// <summary>Drops what is kept for the session (on session end).</summary>
        public static void DeleteConfig(string sessionId)
        {
            T removed;
            Items.TryRemove(sessionId, out removed);
        }
    }
}
