/*
 * Adapts any object exposing ReadToken(string), WriteToken(string, string), AcquireLock(string,
 * int) and ReleaseLock(string) to IKeyValueStore by reflection. All four methods are bound in the
 * constructor, so an incomplete object fails at construction rather than at first use. GetValue,
 * SetValue, SetNumber and Delete forward their arguments unchanged to ReadToken, WriteToken,
 * AcquireLock and ReleaseLock respectively. HasSetting answers true for every path.
 */
using System;
using System.Reflection;

namespace SqlFunctions {
    internal class ReflectedTokenStore : IKeyValueStore {
        private object store; // The custom token store
        private MethodInfo readTokenMethod; // Read token
        private MethodInfo writeTokenMethod; // Write token
        private MethodInfo acquireLockMethod; // acquire lock
        private MethodInfo releaseLockMethod; // release lock

        public ReflectedTokenStore(Object store) {
            // A null store is rejected with ArgumentNullException before any reflection, so a
            // GetStore call that returns null surfaces here.
            if (store == null) {
                throw new ArgumentNullException(ErrorFactory.W("ITokenStore implementation cannot return null token store", new Object[] {
                }));
            }
            this.store = store;

            // Lookup uses exact parameter types, so an AcquireLock taking a long instead of an int
            // is not bound and construction throws.
            this.readTokenMethod = store.GetType().GetMethod("ReadToken", new Type[] { typeof(string) });
            this.writeTokenMethod = store.GetType().GetMethod("WriteToken", new Type[] { typeof(string), typeof(string) });
            this.acquireLockMethod = store.GetType().GetMethod("AcquireLock", new Type[] { typeof(string), typeof(Int32) });
            this.releaseLockMethod = store.GetType().GetMethod("ReleaseLock", new Type[] { typeof(string) });

            if ((object) this.readTokenMethod == null) {
                throw new Exception(ErrorFactory.W("Cannot bind method with signature ReadToken(string)", new Object[] {
                }));
            }

            if ((object) this.writeTokenMethod == null) {
                throw new Exception(ErrorFactory.W("Cannot bind method with signature WriteToken(string, string)", new Object[] {
                }));
            }

            if ((object) this.acquireLockMethod == null) {
                throw new Exception(ErrorFactory.W("Cannot bind method with signature AcquireLock(string, int)", new Object[] {
                }));
            }

            if ((object) this.releaseLockMethod == null) {
                throw new Exception(ErrorFactory.W("Cannot bind method with signature ReleaseLock(string)", new Object[] {
                }));
            }
        }

        public bool HasSetting(string resourcePath) {
            bool tmp0031 = true;

            return tmp0031;
        }

        public string GetValue(string resourcePath) {
            // Exceptions thrown inside the store reach the caller wrapped in
            // TargetInvocationException, and a non-string result makes the cast throw.
            return (string) this.readTokenMethod.Invoke(this.store, new Object[] {
                    resourcePath
                });
        }

        public void SetValue(string resourcePath, string token) {
            this.writeTokenMethod.Invoke(this.store, new Object[] {
                    resourcePath,
                    token
                });
        }

        public void SetNumber(string resourcePath, int timeoutInMS) {
            // timeoutInMS is boxed as an Int32 to match the bound AcquireLock(string, int)
            // signature.
            this.acquireLockMethod.Invoke(this.store, new Object[] {
                    resourcePath,
                    timeoutInMS
                });
        }

        public void Delete(string resourcePath) {
            this.releaseLockMethod.Invoke(this.store, new Object[] {
                    resourcePath
                });
        }
    }
}
