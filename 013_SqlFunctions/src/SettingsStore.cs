/*
 * Presents shared settings as an item whose attribute names map onto "settings:"-prefixed
 * attributes of a cached item. Reads go through GetSettings, which sends a GET or GETIFNEW request
 * under a static lock and returns a shallow clone of the cached entry. Writes send SET or DELETE
 * requests and then remove the cache entry, so the next read starts with GET. HandleChange, the
 * listener callback passed with each request, stores a copy of the received item in the cache
 * under the port id or a global key. The cache and the lock are static, so every instance shares
 * them.
 */
using System;
using System.Security.Cryptography;

namespace SqlFunctions
{
    internal sealed class SettingsStore : SpecialItem, IEventListener
    {
        private RequestContext context = null;
        public SettingsStore(RequestContext requestContext)
        {
            context = requestContext;
            ItemKind = "_settings";
        }

        /// <summary>
        /// Ignores both arguments and returns a new store with the same request context.
        /// </summary>
        public override MirorelItem CreateView(string name, bool resolve)
        {
            SettingsStore view = new SettingsStore(context);
            return view;
        }

        /// <summary>
        /// Accepts "name#n": "color#2" reads the second value of color, while a missing or
        /// unparsable index falls back to 1.
        /// </summary>
        public override string ResolveAttr(string name, bool resolve)
        {
            int index = 1;
            if (!Utilities.IsNullOrEmpty(name))
            {
                string[] parts = Utilities.SplitByCharOptions(name, true, '#');
                name = parts[0];
                if (parts.Length > 1)
                {
                    try
                    {
                        index = Utilities.ParseIntOrDefault(parts[1], 1);
                    }
                    catch (Exception) { }
                }
            }

            string value = GetIndexedAttr(name, resolve, index);
            return value;
        }

        public override string GetIndexedAttr(string name, bool resolve, int index)
        {
            string value = GetSettings(context, this).GetAttrIndexed("settings:" + name, index);
            return value;
        }

        /// <summary>
        /// A DetailedException while loading settings is turned into a null result.
        /// </summary>
        public override ObjectList FindValues(string name, bool resolve)
        {
            try
            {
                return GetSettings(context, this).FindValues("settings:" + name, resolve);
            }
            catch (DetailedException)
            {
                return null;
            }
        }

        public override void SetAttr(string name, string value)
        {
            MirorelItem request = context.CreateItem();
            request.SetAttr("action", "SET");
            request.SetAttr("settings:" + name, value);
            lock (SyncRoot)
            {
                Send(context, request, this);
                Invalidate(GetCacheKey(context));
            }
        }

        /// <summary>
        /// An empty pattern becomes "*". Returned keys lose the "settings:" prefix (the length of
        /// settings plus one for the colon), and errors are logged, returning whatever names were
        /// collected before the failure.
        /// </summary>
        public override ObjectList ResolveAllValues(string pattern, bool resolve)
        {
            ObjectList names = new ObjectList();
            try
            {
                if (Utilities.IsNullOrEmpty(pattern))
                {
                    pattern = "*";
                }

                var keys = GetSettings(context, this).ResolveValues("settings:" + pattern);
                foreach (var key in keys)
                {
                    names.Add(((string)key).Substring("settings".Length + 1));
                }
            }
            catch (Exception ex)
            {
                IErrorLog log = (IErrorLog)context.CreateService("log.service");
                log.Log(ex);
            }

            ObjectList result = names;
            return result;
        }

        /// <summary>
        /// Names containing a colon are rejected, so that only one unprefixed attribute is deleted
        /// per request.
        /// </summary>
        public override void ClearAttr(string name)
        {
            if (name.IndexOf(':') > -1)
            {
                throw new DetailedException("clearAttr", "The Settings item only supports delete one attribute at one time.");
            }

            MirorelItem request = context.CreateItem();
            request.SetAttr("action", "DELETE");
            request.SetAttr("settings:" + name, "");
            lock (SyncRoot)
            {
                Send(context, request, this);
                Invalidate(GetCacheKey(context));
            }
        }

        /// <summary>
        /// Every value of each source attribute is added under "settings:name#", reading values by
        /// 1-based index, and all of them go out in one SET request.
        /// </summary>
        public override void CopyFrom(MirorelItem source, bool resolve)
        {
            MirorelItem request = context.CreateItem();
            request.SetAttr("action", "SET");
            foreach (var key in source.ResolveValues("*"))
            {
                string name = key.ToString();
                for (int  index = 0; index < source.CountAttr(name); index++)
                {
                    string value = source.GetAttrIndexed(key.ToString(), index + 1);
                    request.SetAttr("settings:" + name + "#", value);
                }
            }

            lock (SyncRoot)
            {
                Send(context, request, this);
                Invalidate(GetCacheKey(context));
            }
        }

        public override int CountValues(string name, bool resolve)
        {
            int count = GetSettings(context, this).CountAttr("settings:" + name);
            return count;
        }

        public void HandleChange(RequestContext changedContext, MirorelItem item)
        {
            lock (SyncRoot)
            {
                MirorelItem copy = context.CreateItem();
                copy.CopyFrom(item, false);
                cache.SetItem(GetCacheKey(changedContext), copy);
            }
        }

        /// <summary>
        /// Sends GETIFNEW when a cache entry exists and GET otherwise. After the lock is released
        /// it clones the cached entry, so callers never modify the shared cached item.
        /// </summary>
        static private MirorelItem GetSettings(RequestContext requestContext, IEventListener listener)
        {
            MirorelItem request = null;
            lock (SyncRoot)
            {
                request = requestContext.CreateItem();
                request.SetAttr("action", GetCached(GetCacheKey(requestContext)) == null ? "GET" : "GETIFNEW");
                Send(requestContext, request, listener);
            }

            MirorelItem cached = GetCached(GetCacheKey(requestContext));
            MirorelItem copy = MirorelItem.CloneShallow(cached, false);
            return copy;
        }

        /// <summary>
        /// Nothing is sent when no default region is set.
        /// </summary>
        static private void Send(RequestContext requestContext, MirorelItem request, IEventListener listener)
        {
            if (!Utilities.IsNullOrEmpty(GatewayClient.DefaultRegion))
            {
                requestContext.BindNamed(GatewayClient.DefaultRegion, request, listener, requestContext.CreateItem(), null);
            }
        }

        static private string GetCacheKey(RequestContext requestContext)
        {
            // The port id from the output item keys the cache; without one, every context shares
            // the ":GLOBAL:" entry.
            string key = Utilities.FirstNonEmpty(requestContext.GetOutputItem().GetAttribute("connect:portid"), ":GLOBAL:");
            return key;
        }

        static private void Invalidate(string key)
        {
            lock (SyncRoot)
            {
                cache.RemoveItem(key);
            }
        }

        static private MirorelItem GetCached(string key)
        {
            MirorelItem item = cache.ContainsKey(key) ? cache.GetItem(key) : null;
            return item;
        }

        static private object SyncRoot = new object();
        static private TypedHashtable<string, MirorelItem> cache = new TypedHashtable<string, MirorelItem>();
    }
}
