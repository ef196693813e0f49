/*
 * Exposes remote settings as an attribute item whose names are stored with a settings: prefix.
 * Every read goes through FetchSettings, which sends a GET request under syncRoot, or GETIFNEW
 * once a cached entry exists for the context's port id, and passes this store as the IRowWriter.
 * Handle stores a copy of the item it receives in the static cache under that port id. Writes send
 * SET or DELETE requests and then drop the port's cache entry, so the next read sends GET. The
 * cache and the lock are static, so all instances with the same port id share one entry.
 */
namespace SqlFunctions
{
    using System;

    internal sealed class SettingsStore : DefaultAttributeItem, IRowWriter
    {
        private RequestContext context = null;
        /// <summary>
        /// Guards the cache and serializes request sending; C# locks are reentrant, so SetAttr can
        /// call Invalidate while holding this lock.
        /// </summary>
        private static object syncRoot = new object();
        private static TypedHashtable<string, AttributeItem> cache = new TypedHashtable<string, AttributeItem>();

        public SettingsStore(RequestContext rssConnect)
        {
            this.context = rssConnect;
            base.ItemName = "_settings";
        }

        /// <summary>
        /// Ignores name and inherit and returns a new store on the same context, which reads the
        /// same cached settings.
        /// </summary>
        public override AttributeItem CloneSelected(string name, bool inherit)
        {
            SettingsStore store = new SettingsStore(this.context);
            return store;
        }

        /// <summary>
        /// A name may carry a # part: parts[0] from StringUtil.oU becomes the name, and parts[1] is
        /// turned into the index through StringUtil.sv. Any failure there keeps index 1, and the
        /// split is skipped when StringUtil.Xh(name) holds.
        /// </summary>
        public override string ReadAttr(string name, bool inherit)
        {
            int index = 1;
            if (!StringUtil.Xh(name))
            {
                string[] parts = StringUtil.oU(name, true, '#');
                name = parts[0];
                if (parts.Length > 1)
                {
                    try
                    {
                        index = StringUtil.sv(parts[1], 1);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return this.ReadAttrValueAt(name, inherit, index);
        }

        public override string ReadAttrValueAt(string name, bool inherit, int index)
        {
            return FetchSettings(this.context, this).GetAttrAt("settings:" + name, index);
        }

        /// <summary>
        /// A LogException from the fetch or the lookup returns null instead of propagating.
        /// </summary>
        public override ValueList FindValues(string name, bool inherit)
        {
            try
            {
                return FetchSettings(this.context, this).FindValues("settings:" + name, inherit);
            }
            catch (LogException)
            {
                return null;
            }
        }

        public override void SetAttr(string name, string value)
        {
            AttributeItem request = this.context.J();
            request.SetAttr("action", "SET");
            request.SetAttr("settings:" + name, value);
            // The request is sent and the cache entry removed under one lock, so no other locked
            // fetch runs between the two steps.
            lock (syncRoot)
            {
                SendRequest(this.context, request, this);
                Invalidate(GetPortId(this.context));
            }
        }

        public override ValueList MatchValues(string pattern, bool inherit)
        {
            ValueList result = new ValueList();
            // When StringUtil.Xh(pattern) holds, the pattern becomes *.
            if (StringUtil.Xh(pattern))
            {
                pattern = "*";
            }
            try
            {
                ValueList keys = FetchSettings(this.context, this).ResolveValues("settings:" + pattern);
                foreach (string key in keys)
                {
                    // Strips the settings: prefix; for example, settings:theme becomes theme.
                    result.Add(key.Substring("settings".Length + 1));
                }
            }
            catch (Exception exception)
            {
                ((IErrorLog) this.context.ek("log.service")).Ht(exception);
            }
            return result;
        }

        public override void ClearAttr(string name)
        {
            // Names containing a colon are rejected with a LogException before any request is
            // sent.
            if (name.IndexOf(':') > -1)
            {
                throw new LogException("clearAttr", "The Settings item only supports delete one attribute at one time.");
            }
            AttributeItem request = this.context.J();
            request.SetAttr("action", "DELETE");
            request.SetAttr("settings:" + name, "");
            lock (syncRoot)
            {
                SendRequest(this.context, request, this);
                Invalidate(GetPortId(this.context));
            }
        }

        public override void CopyFrom(AttributeItem source, bool inherit)
        {
            AttributeItem request = this.context.J();
            request.SetAttr("action", "SET");
            foreach (object entry in source.ResolveValues("*"))
            {
                string key = entry.ToString();
                // Every value of each source key is read by its 1-based position and set under the
                // settings: key followed by #, all within one SET request.
                for (int i = 0; i < source.GetValueCount(key); i++)
                {
                    string value = source.GetAttrAt(entry.ToString(), i + 1);
                    request.SetAttr("settings:" + key + "#", value);
                }
            }
            lock (syncRoot)
            {
                SendRequest(this.context, request, this);
                Invalidate(GetPortId(this.context));
            }
        }

        public override int CountValues(string name, bool inherit)
        {
            return FetchSettings(this.context, this).GetValueCount("settings:" + name);
        }

        public void Handle(RequestContext requestContext, AttributeItem item)
        {
            lock (syncRoot)
            {
                AttributeItem copy = this.context.J();
                copy.CopyFrom(item, false);
                cache.Put(GetPortId(requestContext), copy);
            }
        }

        private static AttributeItem FetchSettings(RequestContext requestContext, IRowWriter writer)
        {
            lock (syncRoot)
            {
                AttributeItem request = requestContext.J();
                // The first fetch for a port sends GET; later fetches send GETIFNEW while a cached
                // entry exists.
                request.SetAttr("action", (GetCached(GetPortId(requestContext)) == null) ? "GET" : "GETIFNEW");
                SendRequest(requestContext, request, writer);
            }
            // The cache entry is read after the lock is released and returned through
            // AttributeItem.CloneWithStorage.
            AttributeItem cached = GetCached(GetPortId(requestContext));
            return AttributeItem.CloneWithStorage(cached, false);
        }

        private static void SendRequest(RequestContext requestContext, AttributeItem request, IRowWriter writer)
        {
            // No request is sent when StringUtil.Xh(ConfigKeys.w) holds.
            if (!StringUtil.Xh(ConfigKeys.w))
            {
                requestContext.F(ConfigKeys.w, request, writer, requestContext.J(), null);
            }
        }

        private static string GetPortId(RequestContext requestContext)
        {
            // The port id comes from the context's connect:portid value, with ":GLOBAL:" passed to
            // StringUtil.sR as the second argument.
            string portId = StringUtil.sR(requestContext.M().I("connect:portid"), ":GLOBAL:");
            return portId;
        }

        private static void Invalidate(string portId)
        {
            lock (syncRoot)
            {
                cache.Remove(portId);
            }
        }

        private static AttributeItem GetCached(string portId)
        {
            return (cache.ContainsKey(portId) ? cache.GetItem(portId) : null);
        }
    }
}
