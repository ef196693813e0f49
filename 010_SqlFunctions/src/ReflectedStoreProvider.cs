/*
 * Adapts an object that has a public GetStore(string) method, found by reflection in the
 * constructor, which throws if no such method exists. GetStore2 invokes it with the config string
 * and wraps the returned object in a ReflectedTokenStore.
 */
using System;
using System.Reflection;

namespace SqlFunctions {
    internal class ReflectedStoreProvider {
        private Object factory; // CustomStoreFactory instance
        private MethodInfo getStoreMethod; // GetStore

        public ReflectedStoreProvider(Object factory) {
            this.factory = factory;

            this.getStoreMethod = factory.GetType().GetMethod("GetStore", new Type[] { typeof(string) });

            if ((object) this.getStoreMethod == null) {
                throw new Exception(ErrorFactory.W("Cannot bind method with signature GetStore(string)", new Object[] {
                }));
            }
        }

        public IKeyValueStore GetStore2(string config) {
            return new ReflectedTokenStore(this.getStoreMethod.Invoke(this.factory, new Object[] {
                    config
                }));
        }
    }
}
