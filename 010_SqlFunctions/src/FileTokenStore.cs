/*
 * Implements IKeyValueStore on one file fixed at construction, with a lock path formed by
 * appending ".lock" to it. No resourcePath argument changes the file or lock path used. SetValue
 * and SetNumber call EnsureDirectory first, and HasSetting returns true for any path.
 */
using System;

namespace SqlFunctions {
    internal sealed class FileTokenStore : IKeyValueStore {
        private string file;

        internal FileTokenStore(string file) {
            this.file = file;
        }

        /// <summary>
        /// The argument is ignored, so Delete and SetNumber always reach the same lock path.
        /// </summary>
        private string GetLockFilePath(string resourcePath) {
            return this.file + ".lock";
        }

        private void EnsureDirectory(string resourcePath) {
            string dir = (new LockFile(this.file)).v();

            LockFile dirobj = new LockFile(dir);

            if (!dirobj.d()) {
                dirobj.p();
            }
        }

        public bool HasSetting(string resourcePath) {
            bool tmp0032 = true;

            return tmp0032;
        }

        public string GetValue(string resourcePath) {
            bool tmp0080 = !StringUtil.b(this.file);

            if (tmp0080) {
                return null;
            }
            return StringUtil.S(this.file);
        }

        public void SetNumber(string resourcePath, int timeoutInMS) {
            this.EnsureDirectory(resourcePath);

            string lockFile = this.GetLockFilePath(this.file);

            string token = StringUtil.I((string) null, this.file);

            // now and cutoff open a window of timeoutInMS. When StringUtil.n gives a value for the
            // lock path below now minus the timeout, StringUtil.y is called on that path before
            // the loop.
            long now = Clock.x();
            long cutoff = Clock.x() + timeoutInMS;

            if (StringUtil.n(lockFile) < now - timeoutInMS) {
                StringUtil.y(lockFile);
            }

            // Each pass calls StringUtil.o on lockObject with 50. It then restarts the window if
            // StringUtil.n gives a value above now, calls StringUtil.y and restarts the window
            // once cutoff has passed, or else reads the token again. Only a non-empty token ends
            // the loop.
            while (token.Equals("")) {
                // sleep
                StringUtil.o(lockObject, 50, true);

                long check = Clock.x();

                if (StringUtil.n(lockFile) > now) {
                    now = check;
                    cutoff = Clock.x() + timeoutInMS;
                } else {
                    if (check > cutoff) {
                        StringUtil.y(lockFile);

                        now = check;
                        cutoff = Clock.x() + timeoutInMS;
                    } else {
                        token = StringUtil.I((string) null, this.file);
                    }
                }
            }
        }

        public void SetValue(string resourcePath, string token) {
            this.EnsureDirectory(this.file);

            if (StringUtil.b(this.file)) {
                StringUtil.z(this.file);
            }

            StringUtil.x(token, this.file);
        }

        public void Delete(string resourcePath) {
            string lockFile = this.GetLockFilePath(resourcePath);

            StringUtil.y(lockFile);
        }

        private static Object lockObject = new Object(); // Object used for locking;
    }
}
