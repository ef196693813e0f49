/*
 * Resolves type names to TypeBinding objects. SingleLibraryResolver asks an optional type resolver
 * first and then one library. ImportResolver keeps the libraries and prefixed namespaces
 * registered through RegisterImport. It searches prefixed imports, then every registered library,
 * then a fallback resolver. TypeBinding finds a public method by name and argument count and
 * caches each hit.
 */
using System;
using System.Reflection;

namespace SqlFunctions
{
	// Resolves types through a type resolver before falling back to a library

    internal sealed class SingleLibraryResolver : IResolver
    {
        private Library library;
        private ITypeResolver typeResolver;
        
        public SingleLibraryResolver (Library library, ITypeResolver typeResolver)
        {
            this.library = library;
            this.typeResolver = typeResolver;
        }
        
        public void RegisterImport (String N, String ln, String pf)
        {
        }
        
        public TypeBinding FindTarget(String t, Int32 m)
        {
            if (typeResolver != null) {
                // The name is upper-cased with the invariant culture for the type resolver. The
                // library receives the unchanged name only when that lookup returns null.
                Type t1 = typeResolver.GetType (Utilities.ToUpperInvariantCulture (t));
                if (t1 != null) {
                    TypeBinding ret = new TypeBinding();
                    ret.TargetType = t1;
                    return ret;
                }
            }
            return library.TT (t, m);
        }
    }

    internal sealed class ImportResolver : IResolver
    {
        public ImportResolver (IResolver h, Library U)
        {
            imports = new ObjectList();
            libraries = new ObjectList();
            fallback = h;
            library = U;
        }

        public void RegisterImport (String N, String ln, String pf)
        {
            Library L = library.uR(N);
            if (L == null) {
                throw new DetailedException ("mirorel:import", "Could not find the library '" + N +
                              "'.");
            }

            // Every imported library is searched by full name. A prefix entry is added only for a
            // non-empty namespace, and a null prefix is stored as empty.
            libraries.Add (L);

            if (pf == null) pf = "";

            if (!(MelmeTroUtils.IsEmpty (ln))) {
                imports.Add (new ImportResolver.ImportEntry (pf, ln, L));
            }
        }

        private TypeBinding FindInLibraries (String t, Int32 m)
        {
            for (Int32 i = 0; i < libraries.GetCount(); i++) {
                Library ns = (Library)libraries.GetItem (i);
                TypeBinding o = ns.TT (t, m);
                if (o != null) {
                    return o;
                }
            }
            return null;
        }

        public TypeBinding FindTarget(String t, Int32 m)
        {
            TypeBinding o = null;

            String cl = "";
            String rN = t;
            Int32 j = t.IndexOf ('.');

            // The test j > 0 means a name that starts with a dot is never split.
            if (j > 0) {
                cl = MWW.g (t, 0, j);
                rN = MWW.c (t, j + 1);
            }

            // cl is never null, so imports are always tried. For an unsplit name cl is empty, and
            // only imports with an empty prefix can match.
            if (cl != null) {
                o = this.FindImported (cl, rN, m);
            }

            if (o == null) {
                o = FindInLibraries (t, m);
            }

            // The fallback resolver is asked only after imports and libraries all return null.
            if (o == null) {
                o = fallback.FindTarget (t, m);
            }

            return o;
        }

        private TypeBinding FindImported (String cl, String rN, Int32 m)
        {
            // Imports are scanned newest first, so a later import with the same prefix shadows
            // earlier ones.
            for (Int32 i = imports.GetCount() - 1; i >= 0; i--) {
                ImportResolver.ImportEntry im = (ImportResolver.ImportEntry)imports.GetItem (i);
                if (im.Prefix.Equals (cl)) {
                    String ctl = im.Namespace + "." + rN;
                    TypeBinding o = im.Library.TT (ctl, m);
                    if (o != null) {
                        return o;
                    }
                }
            }
            return null;
        }

        private ObjectList libraries;
        private Library library;
        private IResolver fallback;
        private ObjectList imports;

        // An import

        internal sealed class ImportEntry
        {
            public Library Library;
            public String Namespace;
            public String Prefix;
            public ImportEntry(String pf, String ln, Library L)
            {
                Prefix = pf;
                Namespace = ln;
                Library = L;
            }
        }
    }

    internal sealed class TypeBinding
    {
        public Type TargetType;
        public String Label;
        public String Qualifier;
        
        public MethodInfo FindMethod (String N, String[] oa)
        {
            if (methodCache == null)
                methodCache = new PropertyMap();

            if (TargetType == null)
                return null;

            // The cache key joins the name and argument count, so Run with two arguments is cached
            // under "Run:2".
            String cacheKey = N + ":" + oa.Length;
            if (methodCache.ContainsKey (cacheKey)) {
                return (MethodInfo) methodCache.GetValue (cacheKey);
            }

            MethodInfo[] mms = TargetType.GetMethods();

            for (Int32 i = 0; i < mms.Length; i++) {
                MethodInfo M = mms [i];
                if (M.Name.Equals (N)) {
                    ParameterInfo[] ra = M.GetParameters();
                    Int32 nParam = ra.Length;

                    // A first parameter of exactly ISchemaEditor is not counted.
                    // Run(ISchemaEditor, String, String) therefore matches an oa holding two
                    // items.
                    if (ra.Length >= 1 && ra [0].ParameterType == typeof(ISchemaEditor))
                        nParam--;

                    // The first fitting method in GetMethods order wins, and that order is not
                    // guaranteed. Only hits are cached, so a miss scans the methods again.
                    if (nParam == oa.Length) {
                        methodCache.ReplaceValue (cacheKey, M);
                        return M;
                    }
                }
            }
            return null;
        }
        private PropertyMap methodCache = null;
    }
}
