/*
 * Recycles PageBuffer pages between a producer and a consumer through two queues, each guarded by
 * its own lock: free pages wait for reuse and ready pages wait to be read. Initialize must run
 * first, since it creates both queues and fixes the page shape. A producer takes a page from
 * AcquirePage, fills it and passes it to PublishPage, which stalls while the ready queue is at its
 * limit. A consumer takes pages from WaitForPage, and a page's Publish returns it to the free
 * queue through RecyclePage.
 */
using System;
using System.Threading;
using System.Collections;

namespace MongoDbProvider
{
	class PagePool : IRowSet
	{
		public PagePool(int pageFullWait, MongoDbConnection2 logger)
		{
            // A value of zero or less falls back to a limit of 500 ready pages.
            maxReadyPages = (pageFullWait > 0) ? pageFullWait : 500;
			log = logger;
		}
		public void  Initialize(int totalRows, string[] cols)
		{
            freePages = new Queue();
			columns = cols;
            if (cols.Length > 0)
            {
                // totalRows is split across the columns, and any remainder is dropped: 1000 for 3
                // columns gives 333 rows per page.
                rowsPerPage = totalRows / cols.Length;
            }
            else
            {
                rowsPerPage = 0;
            }
            // The argument only sets the queue's initial capacity. WaitForCapacity applies the
            // limit.
            readyPages = new Queue(maxReadyPages);
		}

        public IStatementRow AcquirePage()
        {
            lock (freeLock)
            {
                if (freePages.Count == 0)
                {
                    // A new page is allocated only when no recycled page is waiting.
                    return new PageBuffer(this, columns, rowsPerPage);
                }
                else
                {
                    IStatementRow page = (IStatementRow)freePages.Dequeue();
                    page.Clear();
                    return page;
                }
            }
        }

        public void  PublishPage(IStatementRow page)
		{
            WaitForCapacity();
            lock (readyLock)
            {
                EnqueueReady(page);
            }
		}

        public IRowAccessor WaitForPage(int millis)
        {
            // millis of 0 checks the queue once. A positive value gives up once Clock.H() passes
            // the deadline. A negative value keeps waiting until a page arrives.
            long deadline = Clock.H() + millis;
            while (true)
            {
                IRowAccessor page;
                lock (readyLock)
                {
                    page = DequeueReady();
                }
                if (page != null)
                {
                    return page;
                }
                if (millis == 0)
                {
                    return null;
                }
                if ((millis > 0) && (Clock.H() > deadline))
                {
                    return null;
                }
                lock (readyLock)
                {
                    // Monitor.Wait must be called while holding readyLock. The 20 ms timeout makes
                    // the loop recheck the queue even if nothing pulses the lock.
                    Wait(readyLock, 20);
                }
            }
        }
		
		public void  RecyclePage(IStatementRow page)
		{
			page.Clear();
			lock(freeLock)
			{
				freePages.Enqueue(page);
			}
		}

        public void  Reset()
        {
            lock (freeLock)
            {
                if (freePages != null)
                {
                    freePages.Clear();
                }
            }
            lock (readyLock)
            {
                if (readyPages != null)
                {
                    readyPages.Clear();
                }
            }
        }

        private IRowAccessor DequeueReady()
        {
            lock (readyLock)
            {
                if (readyPages.Count == 0)
                {
                    return null;
                }
                else
                {
                    return (IRowAccessor)readyPages.Dequeue();
                }
            }
        }
		
		private void  EnqueueReady(IStatementRow page)
		{
            readyPages.Enqueue(page);
		}
		
		private void  WaitForCapacity()
		{
            // alreadyReported logs the suspend message once per stall, and logs the resume message
            // only when a stall was already reported.
            bool alreadyReported = false;

			TextBuffer msg = new TextBuffer();
			
			while (true)
            {
                if (readyPages.Count < maxReadyPages)
                {
                    if (alreadyReported)
                    {
                        msg.F(0);
                        msg.lz("[Download resume] ").lz((object)readyPages.Count).lz("/").lz((object)maxReadyPages).lz("(pages)");
                        log.WriteLogMessage(msg.ToString(), 5);
                    }
                    break;
                }
				lock(readyLock)
				{
					// The wait happens before the suspend message, so a queue that drains within
					// one 20 ms wait still logs a suspend on that pass.
					Wait(readyLock, 20);
				}
                if (!alreadyReported)
                {
                    msg.F(0);
                    msg.lz("[Download suspend] ").lz((object)readyPages.Count).lz("/").lz((object)maxReadyPages).lz("(pages)");
                    log.WriteLogMessage(msg.ToString(), 5);
                }

                alreadyReported = true;
            }
		}
		
		private void  Wait(System.Object obj, int timeout)
		{
			Monitor.Wait(obj, timeout);
		}
		
		private readonly System.Object freeLock = new System.Object();
		private readonly System.Object readyLock = new System.Object();
		//thread lock objects

		private System.Collections.Queue freePages;
		private System.Collections.Queue readyPages;
        private readonly int maxReadyPages;
        private readonly MongoDbConnection2 log;
        private int rowsPerPage; //Rows Per Page
        private string[] columns;
	}
}
