/*
 * Keeps named flushable sessions in a string-keyed table. Setting a key replaces any earlier entry
 * under it. Reset flushes every stored entry and then empties the table.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class ConnectionRegistry : ISession
    {
        private TypedHashtable<string, IFlushable> sessions;
        private ILogger logger;
        public ConnectionRegistry(ILogger log)
        {
            sessions = new TypedHashtable<string, IFlushable>();
            logger = log;
        }
        public void SetSession(string key, IFlushable value)
        {
            sessions.SetItem(key, value);
        }
        public IFlushable GetSession(string key)
        {
            // An absent key returns null instead of failing.
            if (sessions.ContainsKey(key))
            {
                return sessions.GetItem(key);
            }

            return null;
        }
        public void RemoveSession(string key)
        {
            sessions.RemoveItem(key);
        }
        public void Reset()
        {
            IObjectHolder keys = sessions.GetKeyList();
            // A flush failure is logged (when a logger exists) and does not stop the remaining
            // entries from being flushed or the table from being cleared.
            while (keys.IsDirty())
            {
                IFlushable nk = sessions.GetItem((string)keys.GetObject());
                try
                {
                    nk.Flush();
                }
                catch (Exception ex)
                {
                    if (logger != null)
                    {
                        logger.Log(4, "", ExceptionFormatter.L(ex));
                    }
                }
            }

            sessions.Clear();
        }
    }
}
