/*
 * Runs a feed source and keeps its items, and can compare them with a cache file or write them to
 * it. Execute drives the source with this object as callback, so each replayed item arrives
 * through HandleChange into items, with the header item at index 0. LoadFromCache fills items the
 * same way from the file, using FileFeedReader. The mode field picks the path: ModeNormal runs
 * live, ModeCached runs live and falls back to the file when nothing comes back, ModeReplay reads
 * only the file, and ModeNone keeps only the live items whose identifiers are not yet in the file.
 */
namespace SqlFunctions {
    using System;
    using System.IO;
    using System.Xml.Schema;
    using System.Web;

    internal sealed class FeedCache : IEventListener {
        /// <summary>
        /// Writes b to file c through the file service, with b's first item as the feed header. A
        /// null or empty list returns without touching the file, while a null name with items
        /// throws. The header is stamped with mirorel:cached_date in the "r" (RFC 1123) pattern,
        /// and each later item goes to the writer's HandleChange. A DetailedException is handed to
        /// the writer's OnData and is not rethrown. An IOException is rethrown as a
        /// DetailedException.
        /// </summary>
        public static void SaveFeedToCache(RequestContext a,ObjectList b,string c) {
            MirorelItem f;
            string l;
            IFileSystem m;
            StreamWrapper n;
            RssResponseWriter o;
            int t;
            bool y= b!=null && b.GetCount()!=0;
            if (!y) {
                return;
            }
            y=c!=null;
            if (!y) {
                throw new DetailedException("mirorel:cache","A file name should be specified to use feed caching.");
            }
            f=(MirorelItem)b.GetAt(0);
            l= System.DateTime.Now.ToString("r");
            m=(IFileSystem)a.CreateService("file.service");
            n=null;
            o=null;
            try {
                f.SetAttr("mirorel:cached_date",l ?? "");
                n=(StreamWrapper)m.OpenRead(c,"wf",true);
                o=new RssResponseWriter();
                o.Document=f;
                o.response=n;
                for (t=1; t<b.GetCount(); t++) {
                    o.HandleChange(null,(MirorelItem)b.GetAt(t));
                }
            }
            catch (IOException u) {
                throw new DetailedException("mirorel:cache","Failed to cache the feed due to the following error. "+ExceptionFormatter.L(u));
            }
            catch (DetailedException v) {
                y=o==null;
                if (!y) {
                    o.OnData(null,v);
                }
            }
            finally {
                // OnStart runs after either the items or an error have been written. The stream is
                // then closed, and any error from closing it is ignored.
                y=o==null;
                if (!y) {
                    o.OnStart(null);
                }
                y=n==null;
                if (!y) {
                    try {
                        n.Close();
                    }
                    catch (Exception) {
                    }
                }
            }
        }
        /// <summary>
        /// Holds CacheDefault (0) or CacheToFile (1). Only CacheToFile lets LoadFromCache read the
        /// file.
        /// </summary>
        public int cacheMode=CacheDefault;
        public MirorelItem currentEntry=null;
        public string lastModified=null;
        public string fileName=null;
        public bool matchByLink=false;
        /// <summary>
        /// Holds ModeNone 0, ModeNormal 1, ModeReplay 2 or ModeCached 3, and selects the branches
        /// taken in Execute.
        /// </summary>
        public int mode=ModeNormal;
        public static int CacheToFile=1;
        public static int ModeNormal=1;
        public static int ModeReplay=2;
        public static int ModeCached=3;
        public static int ModeNone=0;
        public static int CacheDefault=0;
        private ObjectList items=new ObjectList();
        /// <summary>
        /// Holds the live items while Execute compares them with the cache in ModeNone.
        /// </summary>
        private ObjectList previousItems=new ObjectList();
        private IColumnMapper source=null;
        public int itemIndex=0;
        private string requestUrl="";
        public bool suppressOutput=false;
        public FeedCache(string a, string b) {
            requestUrl=b;
            this.source=MelmeTroUtils.CreateResource(a,b);
        }
        public FeedCache(RequestContext a, string b, string c) {
            requestUrl=c;
            this.source=MelmeTroUtils.ResolveUrlResource(a,b,c);
        }
        public FeedCache(RequestContext a, string b, IQueryBuilder c) {
            this.source=new ExecutableOperation(c);
        }
        /// <summary>
        /// Two items match when both have rss:guid and the guids are equal. Only when either guid
        /// is missing and c is true are the two rss:link values compared. Any missing identifier
        /// gives false, so two items with equal links but c false never match.
        /// </summary>
        private bool IsSameItem(MirorelItem a, MirorelItem b, bool c) {
            string f=a.TryGetAttr("rss:guid",false);
            string l=b.TryGetAttr("rss:guid",false);
            string m=a.TryGetAttr("rss:link",false);
            string n=b.TryGetAttr("rss:link",false);
            bool o;
            bool t=f==null || l==null;
            if (!t) {
                o=f.Equals(l);
            }
            else {
                t=m==null || n==null || !c;
                if (!t) {
                    o=m.Equals(n);
                }
                else {
                    o=false;
                }
            }
            return o;
        }
        /// <summary>
        /// Callback target during replays. Each item passes through MirorelItem.Duplicate before it
        /// is added to items.
        /// </summary>
        public void HandleChange(RequestContext a, MirorelItem b) {
            MirorelItem c=MirorelItem.Duplicate(b,false);
            items.AddItem(c);
        }
        public ObjectList GetItems() {
            ObjectList a=items;
            return a;
        }
        public void ExecuteAll(RequestContext a) {
            this.Execute(a,new MirorelItem());
        }
        /// <summary>
        /// b is set as meta for the live run and is placed at index 0 of items afterwards.
        /// </summary>
        public void Execute(RequestContext a, MirorelItem b) {
            MirorelItem c;
            ObjectList f;
            MirorelItem l;
            int m;
            MirorelItem n;
            bool o;
            int t;
            MirorelItem u;
            bool v;
            // ModeNone, ModeNormal and ModeCached run the live source. ModeReplay only reads the
            // file, and any other value does neither.
            bool w= !(this.mode==FeedCache.ModeNone || this.mode==FeedCache.ModeNormal || this.mode==FeedCache.ModeCached);
            if (!w) {
                c=new MirorelItem();
                a.SetOutput(c);
                a.SetMeta(b);
                try {
                    // The request item is pushed only when output is not suppressed. The finally
                    // block pops it under the same test, so pushes and pops stay paired.
                    w= !this.suppressOutput;
                    if (w) {
                        a.SetInput(new MirorelItem());
                    }
                    a.SetCallback(this);
                    this.source.Replay(a,false);
                    // ModeCached falls back to the file only when the live run produced no items.
                    // LoadFromCache then inserts its own header at index 0, so b is not inserted.
                    w= !(this.mode==FeedCache.ModeCached && items.GetCount()<=0);
                    if (!w) {
                        this.LoadFromCache(a);
                    }
                    else {
                        items.InsertItem(b,0);
                    }
                }
                finally {
                    a.PopCallback();
                    a.PopHeaderItem();
                    a.PopOutputItem();
                    w= !this.suppressOutput;
                    if (w) {
                        a.PopRequestItem();
                    }
                }
            }
            else {
                w= !(this.mode==FeedCache.ModeReplay);
                if (!w) {
                    this.LoadFromCache(a);
                }
            }
            f=null;
            // In ModeNone, previousItems keeps the live list and f receives a fresh load of the
            // cache. items is rebuilt from the live header plus only those live entries that are
            // not found in f.
            w= !(this.mode==FeedCache.ModeNone);
            if (!w) {
                this.previousItems=this.items;
                this.items=new ObjectList();
                this.LoadFromCache(a);
                f=this.items;
                this.items=new ObjectList();
                this.items.InsertItem(this.previousItems.GetAt(0),0);
                l=new MirorelItem();
                // l becomes the header at index 0 of f, and f is the list written back to the
                // file.
                l.SetAttr("rss:treatas","");
                w= !(f.GetCount()>0);
                if (!w) {
                    f.Remove((object)0);
                }
                f.InsertItem(l,0);
                // Each live entry at index m is searched for in f from index m forward, then from
                // m-1 back to 1, so matches near the same position are found first. Example: live
                // [h, A, B] against cache [l, A'] where A' shares A's guid. A matches at index 1
                // and B matches nothing, so items ends as [h, B] and a stub for B is appended to
                // f.
                for (m=1; m<this.previousItems.GetCount(); m++) {
                    n=(MirorelItem)this.previousItems.GetAt(m);
                    o=false;
                    for (t=m; t<f.GetCount(); t++) {
                        w= !this.IsSameItem(n,(MirorelItem)f.GetAt(t),this.matchByLink);
                        if (!w) {
                            o=true;
                            break;
                        }
                    }
                    w= o;
                    if (!w) {
                        for (t=m-1; t>=1 && t<f.GetCount(); t--) {
                            w= !this.IsSameItem(n,(MirorelItem)f.GetAt(t),this.matchByLink);
                            if (!w) {
                                o=true;
                                break;
                            }
                        }
                    }
                    w= o;
                    if (!w) {
                        this.items.Add((object)n);
                        // The stub keeps only rss:guid and, when matchByLink is set, rss:link. An
                        // entry with neither is not added to f, so it counts as new on every run.
                        u=new MirorelItem();
                        v=false;
                        w= !(n.GetAttribute("rss:guid")!=null);
                        if (!w) {
                            u.SetAttribute("rss:guid",n.GetAttribute("rss:guid"));
                            v=true;
                        }
                        w= !(n.GetAttribute("rss:link")!=null && this.matchByLink);
                        if (!w) {
                            u.SetAttribute("rss:link",n.GetAttribute("rss:link"));
                            v=true;
                        }
                        w= !v;
                        if (!w) {
                            f.Add((object)u);
                        }
                    }
                }
            }
            // Nothing is saved without fileName. Normal and Cached save the whole live list,
            // ModeNone saves the updated identifier list f, and ModeReplay saves nothing.
            w= !(this.fileName!=null);
            if (!w) {
                w= !(this.mode==FeedCache.ModeNormal || this.mode==FeedCache.ModeCached);
                if (!w) {
                    FeedCache.SaveFeedToCache(a,this.items,this.fileName);
                }
                else {
                    w= !(this.mode==FeedCache.ModeNone);
                    if (!w) {
                        FeedCache.SaveFeedToCache(a,f,this.fileName);
                    }
                }
            }
        }
        /// <summary>
        /// Appends "?" and the query built from b only when that query is non-empty; otherwise a is
        /// returned unchanged.
        /// </summary>
        private string AppendQuery(string a, MirorelItem b) {
            string c=a;
            string f=MelmeTroUtils.BuildQueryString(b);
            string l;
            bool m=f.Equals("");
            if (!m) {
                c=c+"?"+f;
            }
            l=c;
            return l;
        }
        /// <summary>
        /// Any exception from GetAt yields null instead of propagating.
        /// </summary>
        public MirorelItem GetItem(int a) {
            try {
                return (MirorelItem)items.GetAt(a);
            }
            catch (Exception) {
            }
            return null;
        }
        public int GetCount() {
            int a=items.GetCount();
            return a;
        }
        /// <summary>
        /// Loads cached items only when cacheMode is CacheToFile. A null fileName then throws, and
        /// a missing file leaves items and lastModified unchanged.
        /// </summary>
        private void LoadFromCache(RequestContext a) {
            FileHandle b;
            MirorelItem c;
            MirorelItem f;
            string l;
            FileFeedReader m;
            bool n= !this.suppressOutput;
            if (!n) {
                MelmeTroUtils.EncodeIfNotEmpty(this.AppendQuery(this.requestUrl,a.GetRequestItem()));
            }
            else {
                MelmeTroUtils.EncodeIfNotEmpty(this.requestUrl);
            }
            n= !(this.cacheMode==FeedCache.CacheToFile);
            if (!n) {
                n=this.fileName!=null;
                if (!n) {
                    throw new DetailedException("mirorel:cache","A file name should be specified to use feed caching.");
                }
                b=new FileHandle(this.fileName);
                n= !b.IsPresent();
                if (!n) {
                    // Records the file's last write time in the "r" pattern.
                    this.lastModified= new System.DateTime(EpochTime.FromUtcMillis(b.GetLastWriteTimeMillis())).ToString("r");
                    try {
                        c=a.CreateItem();
                        f=new MirorelItem();
                        a.SetMeta(f);
                        a.SetOutput(c);
                        // With this object as callback, the file's items arrive through
                        // HandleChange into items. The meta item f is inserted at index 0 once the
                        // replay finishes.
                        a.SetCallback(this);
                        l=this.fileName;
                        n= !(l.IndexOf("://")==-1);
                        if (!n) {
                            l="file://"+l;
                        }
                        m=new FileFeedReader(l,true);
                        m.Replay(a,false);
                        this.items.InsertAt(0,(object)f);
                    }
                    finally {
                        a.PopOutputItem();
                        a.PopHeaderItem();
                        a.PopCallback();
                    }
                }
            }
        }
    }
}
