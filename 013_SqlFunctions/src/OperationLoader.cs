/*
 * Loads plugin objects by name through the request's record finder. Each Load method asks
 * FindInstance or Instantiate for a given kind number, and those numbers match GetKind: 1 is a
 * query builder, 2 a template resolver, 3 an item formatter, 4 a feed formatter and 5 a compiled
 * script. A null result becomes a DetailedException naming the item. LoadFunction instead resolves
 * a MethodInfo on a kind-1 type and caches it in a static table shared by every loader instance.
 */
namespace SqlFunctions
{
    using SqlFunctions;
    
    internal sealed class OperationLoader
    {
        public OperationLoader()
        {
            
        }
        /// <summary>
        /// Because FindInstance returns only objects whose GetKind equals the requested kind, the
        /// cast below cannot fail for a non-null result.
        /// </summary>
        public IQueryBuilder LoadOperation(string a, RequestContext b)
        {
            object d = FindInstance(a, 1, b);
            bool f = !(d == null);
            if (!f)
            {
                throw new DetailedException("mirorel:load_operation", "The operation \'"+a+"\' could not be found.");
            }
            IQueryBuilder e;
            e = (IQueryBuilder)(d);
            return e;
        }
        public ITemplateResolver LoadFormatter(string a, RequestContext b)
        {
            object d = FindInstance(a, 2, b);
            bool f = !(d == null);
            if (!f)
            {
                throw new DetailedException("mirorel:load_formatter", "The formatter \'"+a+"\' could not be found.");
            }
            ITemplateResolver e;
            e = (ITemplateResolver)(d);
            return e;
        }
        public IFormatter2 LoadItemFormatter(string a, RequestContext b)
        {
            object d = FindInstance(a, 3, b);
            bool f = !(d == null);
            if (!f)
            {
                throw new DetailedException("mirorel:load_formatter", "The formatter \'"+a+"\' could not be found.");
            }
            IFormatter2 e;
            e = (IFormatter2)(d);
            return e;
        }
        public IDisplayFormatter LoadFeedFormatter(string a, RequestContext b)
        {
            object d = FindInstance(a, 4, b);
            bool f = !(d == null);
            if (!f)
            {
                throw new DetailedException("mirorel:load_formatter", "The formatter \'"+a+"\' could not be found.");
            }
            IDisplayFormatter e;
            e = (IDisplayFormatter)(d);
            return e;
        }
        public IMetaProvider LoadCompiledScript(string a, RequestContext b)
        {
            // Compiled scripts are looked up by the exact name only, without the name variants
            // FindInstance tries.
            TypeBinding d = b.GetHandler().FindRecordAt(a, 5);
            bool f = d != null && !(d.TargetType == null);
            if (!f)
            {
                throw new DetailedException("mirorel:load_compiled_script", "The compiled script type \'"+a+"\' could not be found.");
            }
            IMetaProvider e;
            e = (IMetaProvider)(Instantiate(d, 5));
            return e;
        }
        public System.Reflection.MethodInfo LoadFunction(string a, string b, string[] d, RequestContext e)
        {
            // The cache key is the type name, the method name and the argument count. For example,
            // "Math", "Abs" and one argument give "Math.Abs:1", and a null d counts as 0.
            string f = a+"."+b+":"+(((d != null))?(d.Length):(0));
            // The lock covers only the lookup. Resolution runs outside it, so two threads that
            // both miss resolve the same key, and the last store wins.
            lock (syncRoot)
            {
                bool h = !functionCache.ContainsKey(f);
                if (!h)
                {
                    return (System.Reflection.MethodInfo)(functionCache[f]);
                }
            }
            // The function's type must resolve as kind 1, the same kind used for operations.
            TypeBinding l = e.GetHandler().FindRecordAt(a, 1);
            bool v = l != null && !(l.TargetType == null);
            if (!v)
            {
                throw new DetailedException("mirorel:load_function", "The function type \'"+a+"\' could not be found.");
            }
            // The MethodInfo found for these arguments is cached under a key that records only
            // their count, so later calls with the same count reuse it.
            System.Reflection.MethodInfo m = l.FindMethod(b, d);
            v = !(m == null);
            if (!v)
            {
                throw new DetailedException("mirorel:load_function", "The function \'"+b+"\' could not be found.");
            }
            lock (syncRoot)
            {
                functionCache[f] = (object)(m);
            }
            return m;
        }
        /// <summary>
        /// Tries name variants in a fixed order and returns the first one that yields an instance
        /// of kind b, or null. It starts with the mapped ops name (or a itself when there is no
        /// mapping), then adds the "MelmeTro." prefix. Formatter kinds 2 to 4 then try the
        /// Formatters namespace, and kinds 3 and 4 continue into ItemFormatters and FeedFormatters
        /// respectively.
        /// </summary>
        private object FindInstance(string a, int b, RequestContext d)
        {
            TypeBinding e = null;
            IRecordFinder f = d.GetHandler();
            string l = MelmeTroUtils.MapToOpsName(a);
            bool o = (l != null);
            if (!o)
            {
                l = a;
            }
            e = f.FindRecordAt(l, b);
            object m = Instantiate(e, b);
            o = !(m == null);
            if (!o)
            {
                e = f.FindRecordAt("MelmeTro."+l, b);
                m = Instantiate(e, b);
                o = !(m == null);
                if (!o)
                {
                    // This third try uses a exactly as given, which differs from the first try
                    // only when MapToOpsName returned a mapping.
                    e = f.FindRecordAt(a, b);
                    m = Instantiate(e, b);
                    // Search ends here unless the kind is a formatter (2, 3 or 4) and nothing has
                    // been found yet.
                    o = (m != null || (b != 2 && b != 3 && !(b == 4)));
                    if (!o)
                    {
                        // Each formatter namespace tries the mapped name, then its lower-case
                        // form, then a in lower case. For kind 3 and "Row" with no mapping, this
                        // is "MelmeTro.Formatters.Row", then "MelmeTro.Formatters.row" twice, and
                        // then the same three under ItemFormatters.
                        m = Instantiate(f.FindRecordAt("MelmeTro.Formatters."+l, b), b);
                        o = !(m == null);
                        if (!o)
                        {
                            m = Instantiate(f.FindRecordAt("MelmeTro.Formatters."+l.ToLowerInvariant(), b), b);
                        }
                        o = !(m == null);
                        if (!o)
                        {
                            m = Instantiate(f.FindRecordAt("MelmeTro.Formatters."+a.ToLowerInvariant(), b), b);
                        }
                        // Only kind 3 continues into ItemFormatters. The else branch lets only
                        // kind 4 continue into FeedFormatters.
                        o = (m != null || !(b == 3));
                        if (!o)
                        {
                            m = Instantiate(f.FindRecordAt("MelmeTro.ItemFormatters."+l, b), b);
                            o = !(m == null);
                            if (!o)
                            {
                                m = Instantiate(f.FindRecordAt("MelmeTro.ItemFormatters."+l.ToLowerInvariant(), b), b);
                            }
                            o = !(m == null);
                            if (!o)
                            {
                                m = Instantiate(f.FindRecordAt("MelmeTro.ItemFormatters."+a.ToLowerInvariant(), b), b);
                            }
                        }
                        else
                        {
                            o = (m != null || !(b == 4));
                            if (!o)
                            {
                                m = Instantiate(f.FindRecordAt("MelmeTro.FeedFormatters."+l, b), b);
                                o = !(m == null);
                                if (!o)
                                {
                                    m = Instantiate(f.FindRecordAt("MelmeTro.FeedFormatters."+l.ToLowerInvariant(), b), b);
                                }
                                o = !(m == null);
                                if (!o)
                                {
                                    m = Instantiate(f.FindRecordAt("MelmeTro.FeedFormatters."+a.ToLowerInvariant(), b), b);
                                }
                            }
                        }
                    }
                }
            }
            return m;
        }
        /// <summary>
        /// Every attempt creates a new instance through the parameterless constructor. The object
        /// is discarded, and null returned, when its kind differs from b.
        /// </summary>
        private object Instantiate(TypeBinding a, int b)
        {
            bool f = !(a == null);
            if (!f)
            {
                return null;
            }
            object d = null;
            f = !(a.TargetType != null);
            if (!f)
            {
                d = System.Activator.CreateInstance(a.TargetType);
            }
            f = (d == null || !(GetKind(d) == b));
            if (!f)
            {
                return (d);
            }
            return null;
        }
        /// <summary>
        /// The order decides ties. A type implementing both IDisplayFormatter and IFormatter2 is
        /// kind 4, so it never loads as kind 3.
        /// </summary>
        private int GetKind(object a)
        {
            bool d = !(a is IQueryBuilder);
            if (!d)
            {
                return 1;
            }
            d = !(a is ITemplateResolver);
            if (!d)
            {
                return 2;
            }
            d = !(a is IDisplayFormatter);
            if (!d)
            {
                return 4;
            }
            d = !(a is IFormatter2);
            if (!d)
            {
                return 3;
            }
            d = !(a is IMetaProvider);
            if (!d)
            {
                return 5;
            }
            return -1;
        }
        /// <summary>
        /// syncRoot guards functionCache. Both are static, so cached methods are shared across all
        /// loaders and requests.
        /// </summary>
        readonly static object syncRoot = new object();
        readonly static System.Collections.Hashtable functionCache = new System.Collections.Hashtable();
    }
}
