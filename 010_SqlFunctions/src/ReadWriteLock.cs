/*
 * Puts a reader-writer lock behind one set of acquire and release calls. Mode 1 uses
 * NamedReadWriteLock, built from named operating-system handles so that processes using the same
 * name share the lock. Any other mode uses an in-process ReaderWriterLockSlim, or ReaderWriterLock
 * when the slim lock cannot be created. Each acquire must be paired with the matching release on
 * the same instance.
 */
using System;
using System.Threading;

namespace SqlFunctions
{
    internal class ReadWriteLock
    {
        int mode;
        /// <summary>
        /// Outside mode 1 exactly one of legacyLock and slimLock is set, and every call checks
        /// slimLock for null to choose between them.
        /// </summary>
        NamedReadWriteLock namedLock;
        ReaderWriterLock legacyLock;
        ReaderWriterLockSlim slimLock;

        /// <summary>
        /// Lock/Release wrapper(Named object or Object)
        /// </summary>
        public ReadWriteLock() : this(0, null) { }

        /// <summary>
        /// Lock/Release wrapper(Named object or Object)
        /// </summary>
        /// <param name="mode">mutex mode(1=named object,other=object)</param>
        /// <param name="name">named object name</param>
        public ReadWriteLock(int mode, string name)
        {
            this.mode = mode;

            bool test = !(this.mode == 1);
            if (!test)
            {
                namedLock = new NamedReadWriteLock(name);
            }
            else
            {
                try
                {
                    this.CreateSlimLock();
                }
                catch
                {
                    // A null slimLock sends every later call to this older lock.
                    legacyLock = new ReaderWriterLock();
                }
            }
        }

        public void AcquireRead()
        {
            // Waits up to 1000 ms by default.
            this.AcquireReadWithTimeout( 1000 );
        }

        public void AcquireReadWithTimeout(int timeout)
        {
            bool test = !( mode == 1 );
            if (!test)
            {
                namedLock.EnterRead(timeout);
            }
            else
            {
                test = ( slimLock != null );
                if (test)
                {
                    // The slim lock is entered without the timeout, so this path waits until the
                    // lock is free; the named and legacy paths throw once the timeout passes.
                    slimLock.EnterReadLock();
                }
                else
                {
                    legacyLock.AcquireReaderLock(timeout);
                }
            }
        }

        public void ReleaseRead()
        {
            bool test = !( mode == 1 );

            if (!test)
            {
                namedLock.ExitRead();
            }
            else
            {
                test = (slimLock != null);
                if (test)
                {
                    slimLock.ExitReadLock();
                }
                else
                {
                    legacyLock.ReleaseReaderLock();
                }
            }
        }

        public void AcquireWrite()
        {
            this.AcquireWriteWithTimeout( 1000 );
        }

        public void AcquireWriteWithTimeout( int timeout )
        {
            bool test = !( mode == 1 );
            if (!test)
            {
                namedLock.EnterWrite(timeout);
            }
            else
            {
                test = ( slimLock != null );
                if (test)
                {
                    slimLock.EnterWriteLock();
                }
                else
                {
                    legacyLock.AcquireWriterLock( timeout );
                }
            }
        }

        public void ReleaseWrite()
        {
            bool test = !( mode == 1 );
            if (!test)
            {
                namedLock.ExitWrite();
            }
            else
            {
                test = (slimLock != null);
                if (test)
                {
                    slimLock.ExitWriteLock();
                }
                else
                {
                    legacyLock.ReleaseWriterLock();
                }
            }
        }

        private void CreateSlimLock()
        {
            // Recursion is allowed, so a thread that already holds the lock can acquire it again,
            // provided every acquire is released.
            slimLock = new ReaderWriterLockSlim( LockRecursionPolicy.SupportsRecursion );
        }
    }

    /// <summary>
    /// A cross-process lock built from four named handles: a writer mutex that readers pass through
    /// and writers hold, a mutex guarding the reader count, a semaphore whose missing slots count
    /// active readers, and a manual-reset event that is signaled while no reader is active.
    /// </summary>
    internal sealed class NamedReadWriteLock
    {
        Mutex writerMutex, readerCounterMutex;

        Semaphore readerCounter;

        EventWaitHandle readersDone;

        /// <summary>
        /// The semaphore starts full at int.MaxValue, and each active reader lowers it by one.
        /// </summary>
        private static int MaxReaders = 2147483647;

        string name;

        bool initialized;

        public NamedReadWriteLock(string name)
        {
            try
            {
                // Each handle name is StringUtil.ToObjectName(name) plus a fixed suffix, so
                // instances built with the same name open the same handles.
                string safeName = StringUtil.ToObjectName( name );

                writerMutex = new Mutex( false, safeName + ".writerlock" );
                readersDone = new EventWaitHandle( true, EventResetMode.ManualReset, safeName + ".waitreaders" );
                readerCounterMutex = new Mutex( false, safeName + ".readercounterlock" );
                readerCounter = new Semaphore( MaxReaders, MaxReaders, safeName + ".readercounter" );
                this.name = name;
                initialized = true;
            }
            catch
            {
                // If any handle cannot be opened, initialized stays false and every enter and exit
                // call does nothing, so no locking takes place.
                writerMutex = null;
                readersDone = null;
                readerCounterMutex = null;
                readerCounter = null;
                initialized = false;
            }
        }

        public void EnterRead(int timeout)
        {
            bool test = initialized;
            if (!test)
            {
            }
            else
            {
                // Passing through the writer mutex makes a reader wait while a writer holds it.
                // The reader releases it right after registering, so readers do not block one
                // another.
                WaitOrThrow(writerMutex, timeout);
                try
                {
                    // The count mutex is awaited without a timeout, so taking a slot and resetting
                    // the event happen as one step with respect to ExitRead.
                    WaitOrThrow(readerCounterMutex, -1);
                    try
                    {
                        WaitOrThrow(readerCounter, timeout);
                        // Resetting the event tells writers that a reader is active.
                        readersDone.Reset();
                    }
                    finally
                    {
                        readerCounterMutex.ReleaseMutex();
                    }
                }
                finally
                {
                    writerMutex.ReleaseMutex();
                }
            }
        }

        public void ExitRead()
        {
            int previousCount;
            bool test = initialized;
            if (!test)
            {
            }
            else
            {
                WaitOrThrow(readerCounterMutex, -1);
                try
                {
                    // Release returns the count from before the slot is given back, so MaxReaders
                    // - 1 means this was the last reader. With two readers the count is Max-2: the
                    // first exit sees Max-2, and the second sees Max-1 and signals writers. A
                    // release with no matching EnterRead would exceed the maximum, and Semaphore
                    // throws.
                    previousCount = readerCounter.Release();
                    test = (previousCount == (MaxReaders - 1));
                    if (test)
                    {
                        readersDone.Set();
                    }
                }
                finally
                {
                    readerCounterMutex.ReleaseMutex();
                }
            }
        }

        public void EnterWrite(int timeout)
        {
            bool test = initialized;
            if (!test)
            {
            }
            else
            {
                // The writer keeps the writer mutex until ExitWrite, which stops new readers, and
                // waits for active readers to leave; on timeout the mutex is released before the
                // exception propagates.
                WaitOrThrow(writerMutex, timeout);
                try
                {
                    WaitOrThrow(readersDone, timeout);
                }
                catch
                {
                    writerMutex.ReleaseMutex();
                    throw;
                }
            }
        }

        public void ExitWrite()
        {
            bool test = initialized;
            if (!test)
            {
            }
            else
            {
                // A Mutex can only be released by the thread that acquired it, so ExitWrite must
                // run on the thread that called EnterWrite.
                writerMutex.ReleaseMutex();
            }
        }

        private static void WaitOrThrow(WaitHandle handle, int timeout)
        {
            // A timeout of -1 waits indefinitely; any other expiry throws ApplicationException.
            bool signaled = handle.WaitOne(timeout);
            if (signaled)
            {
            }
            else
            {
                throw new System.ApplicationException("This operation returned because the timeout period expired.");
            }
        }
    }
}
