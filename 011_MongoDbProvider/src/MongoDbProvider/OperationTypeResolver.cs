/*
 * Maps operation names to Types through one shared resolver instance. On first use ResolveType
 * builds a fixed table of built-in operations. It then tries the name with a prefix added, unless
 * the name already passes the prefix check, before trying the name as given. Each attempt looks in
 * ConfigAccess.D first, then the built-in table, then TypeLocator.D.
 */
using System;

namespace MongoDbProvider {
    internal sealed class OperationTypeResolver : ITypeResolver {
        private static ITypeResolver instance;
        private static TypedHashtable<string, Type> operations;

        private OperationTypeResolver() {
        }

        public static ITypeResolver GetInstance() {
            if (instance == null) {
                instance = new OperationTypeResolver();
            }
            return instance;
        }

        public Type ResolveType(string name) {
            if (operations == null) {
                // The second check inside the lock builds the table once, and operations is
                // assigned only after every entry is in place.
                lock (instance) {
                    if (operations == null) {
                        TypedHashtable<string, Type> table = new TypedHashtable<string, Type>();
                        table.Replace("MELMETRO.COREOPS.PSEUDOTABLESELECT", typeof(SelectOperation));
                        table.Replace("MELMETRO.COREOPS.PSEUDOTABLEINSERT", typeof(InsertOperation));
                        table.Replace("MELMETRO.COREOPS.PSEUDOTABLEUPDATE", typeof(UpdateOperation));
                        table.Replace("MELMETRO.COREOPS.PSEUDOTABLEDELETE", typeof(DeleteOperation));
                        table.Replace("MELMETRO.COREOPS.EXECOPERATION", typeof(PagedQueryExecutor));
                        table.Replace("MELMETRO.COREOPS.INSTALLLICENSE", typeof(InstallLicenseOperation));
                        table.Replace("MELMETRO.COREOPS.CLEARMETADATACACHE", typeof(ClearCacheOperation));
                        table.Replace("MELMETRO.COREOPS.LISTINDEXES", typeof(ListIndexesOperation));
                        operations = table;
                    }
                }
            }
            Type type = null;
            // The prefixed form is tried first, so a prefixed match wins over a plain one with the
            // same remaining name.
            if (!StringUtil.f(name, "MELMETRO.", true)) {
                type = Find("MELMETRO." + name);
            }
            if (type == null) {
                type = Find(name);
            }
            return type;
        }

        private static Type Find(string name) {
            if (ConfigAccess.D.ContainsKey(name)) {
                return ConfigAccess.D.Get(name);
            }
            if (operations.ContainsKey(name)) {
                return operations.Get(name);
            }
            return TypeLocator.D(name);
        }

        /// <summary>
        /// Always returns null; this resolver only looks up types.
        /// </summary>
        public object CreateInstance(string name) {
            return null;
        }
    }
}
