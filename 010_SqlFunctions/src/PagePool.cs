/*
 * A bounded producer-consumer pool of fixed-size pages of string cells. A producer takes an empty
 * PageBuffer with TakeBuffer, fills its rows and hands it over with ReturnBuffer, which blocks
 * while maxPages filled pages are waiting. A consumer pulls filled pages with WaitForBuffer and
 * gives them back through RecycleBuffer or PageBuffer.ReturnToPool for reuse. Separate locks guard
 * the free and filled queues, and waiting is done by 20 ms timed waits in a loop. Configure must
 * run before any buffer is taken, since it creates the queues and sets the page shape.
 */
using System;
using System.Collections;
using System.Threading;

namespace SqlFunctions {
    internal class PagePool
    : IConnectionSet {
        private Queue freeBuffers;

        private Queue filledBuffers;

        private readonly int maxPages;

        private readonly DataConnection connection;

        private readonly object freeLock = new Object();

        private readonly object filledLock = new Object();

        private int rowsPerPage;

        private string[] columnNames;

        public PagePool(int maxPages, DataConnection connection) {
            // A zero or negative maxPages falls back to 500.
            this.maxPages = ((maxPages > 0) ? maxPages : 500);
            this.connection = connection;
        }

        /// <summary>
        /// rowsPerPage is the integer share of bufferSize per column. For example, bufferSize 1000
        /// with 3 columns gives 333 rows per page. With no columns it is 0, so every AddRow throws.
        /// Calling Configure again replaces both queues, which drops their contents.
        /// </summary>
        public void Configure(int bufferSize, string[] columnNames) {
            freeBuffers = new Queue();
            this.columnNames = columnNames;
            if (columnNames.Length > 0) {
                rowsPerPage = (bufferSize / columnNames.Length);
            } else {
                rowsPerPage = 0;
            }
            filledBuffers = new Queue(maxPages);
        }

        /// <summary>
        /// A new page is created whenever the free queue is empty, so pages in use are not capped
        /// here; only ReturnBuffer limits the filled backlog.
        /// </summary>
        public IMutableRowSet TakeBuffer() {
            object lockObject;
            Monitor.Enter(lockObject = freeLock);
            try {
                IMutableRowSet buffer;
                if (freeBuffers.Count == 0) {
                    buffer = new PageBuffer(this, columnNames, rowsPerPage);
                } else {
                    buffer = (IMutableRowSet) freeBuffers.Dequeue();
                    buffer.Reset();
                }
                return buffer;
            } finally {
                Monitor.Exit(lockObject);
            }
        }

        /// <summary>
        /// Waits for room before taking filledLock. Enqueue is then called with that lock held.
        /// </summary>
        public void ReturnBuffer(IMutableRowSet buffer) {
            WaitForCapacity();
            object lockObject;
            Monitor.Enter(lockObject = filledLock);
            try {
                Enqueue(buffer);
            } finally {
                Monitor.Exit(lockObject);
            }
        }

        /// <summary>
        /// With timeout 0 the queue is checked once and null is returned if it is empty. A negative
        /// timeout waits until a page arrives. A positive timeout retries until Clock.x() passes
        /// the start time plus timeout, then returns null.
        /// </summary>
        public IRowSet WaitForBuffer(int timeout) {
            long deadline = Clock.x() + (long) timeout;
            while (true) {
                IRowSet rowSet = Dequeue();
                if (rowSet != null) {
                    return rowSet;
                }
                if (timeout == 0) {
                    return null;
                }
                if ((timeout > 0) && (Clock.x() > deadline)) {
                    return null;
                }
                object lockObject;
                Monitor.Enter(lockObject = filledLock);
                try {
                    Wait(filledLock, 20);
                } finally {
                    Monitor.Exit(lockObject);
                }
            }
        }

        /// <summary>
        /// The page is cleared before it is queued as free.
        /// </summary>
        public void RecycleBuffer(IMutableRowSet buffer) {
            buffer.Reset();
            object lockObject;
            Monitor.Enter(lockObject = freeLock);
            try {
                freeBuffers.Enqueue(buffer);
            } finally {
                Monitor.Exit(lockObject);
            }
        }

        /// <summary>
        /// Each queue is cleared under its own lock, one after the other. The null checks allow
        /// calling this before Configure.
        /// </summary>
        public void ClearPools() {
            object lockObject;
            Monitor.Enter(lockObject = freeLock);
            try {
                if (freeBuffers != null) {
                    freeBuffers.Clear();
                }
            } finally {
                Monitor.Exit(lockObject);
            }
            Monitor.Enter(lockObject = filledLock);
            try {
                if (filledBuffers != null) {
                    filledBuffers.Clear();
                }
            } finally {
                Monitor.Exit(lockObject);
            }
        }

        /// <summary>
        /// Returns null at once when nothing is queued; waiting is left to WaitForBuffer.
        /// </summary>
        private IRowSet Dequeue() {
            object lockObject;
            Monitor.Enter(lockObject = filledLock);
            try {
                IRowSet rowSet;
                if (filledBuffers.Count == 0) {
                    rowSet = null;
                } else {
                    rowSet = (IRowSet) filledBuffers.Dequeue();
                }
                return rowSet;
            } finally {
                Monitor.Exit(lockObject);
            }
        }

        /// <summary>
        /// The caller must hold filledLock.
        /// </summary>
        private void Enqueue(IMutableRowSet buffer) {
            filledBuffers.Enqueue(buffer);
        }

        /// <summary>
        /// Loops while maxPages or more filled pages are queued, waiting 20 ms per pass. A suspend
        /// message with the current count and maxPages goes to the connection once, on the first
        /// pass. A matching resume message is sent after the backlog drops below the limit.
        /// </summary>
        private void WaitForCapacity() {
            bool suspended = false;
            SqlTextBuilder message = new SqlTextBuilder();
            while (filledBuffers.Count >= maxPages) {
                object lockObject;
                Monitor.Enter(lockObject = filledLock);
                try {
                    Wait(filledLock, 20);
                } finally {
                    Monitor.Exit(lockObject);
                }
                if (!suspended) {
                    message.C(0);
                    message.Ym("[Download suspend] ").Ym(filledBuffers.Count).Ym("/").Ym(maxPages).Ym("(pages)");
                    connection.SetIntProperty(message.ToString(), 5);
                }
                suspended = true;
            }
            if (suspended) {
                message.C(0);
                message.Ym("[Download resume] ").Ym(filledBuffers.Count).Ym("/").Ym(maxPages).Ym("(pages)");
                connection.SetIntProperty(message.ToString(), 5);
            }
        }

        /// <summary>
        /// Monitor.Wait releases obj while waiting and reacquires it before returning. The caller
        /// must already hold obj, which every caller here does.
        /// </summary>
        private void Wait(object obj, int timeout) {
            Monitor.Wait(obj, timeout);
        }
    }

    /// <summary>
    /// Rows are stored in one flat row-major array, with cell (row, column) at row * columnCount +
    /// column. With 3 columns, row 2 column 1 is index 7. AddRow appends a row, and SetValue writes
    /// only into the most recently added row.
    /// </summary>
    internal sealed class PageBuffer
    : IMutableRowSet,
    IRowSet {
        public PageBuffer(IConnectionSet pool, string[] columnNames, int capacity) {
            this.pool = pool;
            this.columnNames = columnNames;
            this.capacity = capacity;
            this.values = new string[capacity * GetColumnCount()];
        }

        /// <summary>
        /// Throws once capacity rows exist, and always throws when capacity is 0.
        /// </summary>
        public void AddRow() {
            if (rowCount >= capacity) {
                throw ErrorFactory.o("QueryPageBuffer", "Too many rows added to the page.");
            }
            rowCount++;
        }

        public void SetValue(int column, string value) {
            if ((column < 0) || (column >= GetColumnCount())) {
                throw ErrorFactory.o("QueryPageBuffer", "Invalid column index");
            }
            // SetValue before the first AddRow throws.
            if (rowCount <= 0) {
                throw ErrorFactory.o("QueryPageBuffer", "Invalid row.");
            }
            int row;
            row = (rowCount - 1);
            this.values[(row * GetColumnCount()) + column] = value;
        }

        public bool IsFull() {
            bool result = rowCount == capacity;
            return result;
        }

        /// <summary>
        /// Empties the page and sets every cell back to null, keeping the array.
        /// </summary>
        public void Reset() {
            rowCount = 0;
            Array.Clear(this.values, 0, this.values.Length);
        }

        public string[] GetColumns() {
            string[] array = columnNames;
            return array;
        }

        public int GetColumnCount() {
            int result = columnNames.Length;
            return result;
        }

        public int GetRowCount() {
            int result = rowCount;
            return result;
        }

        public string GetValue(int row, int column) {
            if ((row < 0) || (row >= rowCount)) {
                throw ErrorFactory.o("QueryPageBuffer", "Invalid row index");
            }
            if ((column < 0) || (column >= GetColumnCount())) {
                throw ErrorFactory.o("QueryPageBuffer", "Invalid column index");
            }
            string result;
            result = this.values[(row * GetColumnCount()) + column];
            return result;
        }

        public void ReturnToPool() {
            pool.RecycleBuffer(this);
        }

        private IConnectionSet pool;

        private string[] values;

        private string[] columnNames;

        private int capacity;

        private int rowCount;
    }
}
