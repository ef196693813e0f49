/*
 * Opens a named row store backed by a data file and a companion ".lock" file, guarded by a
 * read/write lock built on that lock file. Callers bracket access with AcquireLock and ReleaseLock
 * for reading, or ExtendLock and ReleaseStorage for writing. Each pair opens the data file after
 * taking the lock and closes it before releasing, so Get and Put work only inside one of these
 * pairs.
 */
using System.IO;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class SharedStorageSession
    {
        private int lockMode;
        private HybridRwLock rwLock;
        private IRowStore storage;
        private SharedStorageSession()
        {
        }

        public static SharedStorageSession Open(string Name, string Location, int Timeout)
        {
            SharedStorageSession session = new SharedStorageSession();
            session.Initialize(Name, Location, Timeout);
            return session;
        }

        public void AcquireLock()
        {
            rwLock.EnterReadWithTimeout(60000);
            storage.Open();
        }

        public void ReleaseLock()
        {
            storage.Close();
            rwLock.ExitRead();
        }

        public void ExtendLock()
        {
            rwLock.EnterWriteWithTimeout(60000);
            storage.Open();
        }

        public void ReleaseStorage()
        {
            storage.Close();
            rwLock.ExitWrite();
        }

        public ResultRow Get(string key)
        {
            return storage.GetRow(key);
        }

        public void Put(string key, ResultRow map)
        {
            storage.PutRow(key, map);
        }

        private void Initialize(string fileName, string location, int timeout)
        {
            lockMode = 1;
            // An empty location falls back to the system temp directory.
            location = (Utilities.IsNullOrEmpty(location) ? GetDefaultLocation() : location);
            string path = fileName + ".lock";
            string path2 = fileName;
            if (!Utilities.IsNullOrEmpty(location))
            {
                path = Utilities.CombinePath(location, path);
                path2 = Utilities.CombinePath(location, path2);
            }

            // With a positive timeout, an existing lock file is deleted when timeout * 1000 plus
            // the value GetPathSize returns is below the current Unix time in milliseconds. For
            // example, timeout 30 and a value of 1000 give a cutoff of 31000.
            if (Utilities.FileExists(path) && timeout > 0)
            {
                try
                {
                    long num = Utilities.GetPathSize(path);
                    if (timeout * 1000L + num < SystemUtil.GetUnixTimeMilliseconds())
                    {
                        Utilities.DeleteFile(path);
                    }
                }
                catch (IOException exception)
                {
                    throw new DetailedException("SharedStorage", Utilities.GetExceptionMessage(exception), exception);
                }
            }

            rwLock = new HybridRwLock(lockMode, path);
            // Lock construction reports failure through GetError instead of throwing, so the error
            // is rethrown here before any storage is set up.
            DetailedException error = rwLock.GetError();
            if (error != null)
            {
                throw error;
            }

            storage = new FileStorage(path2);
        }

        private static string GetDefaultLocation()
        {
            return Path.GetTempPath();
        }
    }
}
