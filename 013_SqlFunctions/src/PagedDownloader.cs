/*
 * Downloads every chunk of a result in order and stores its rows in fixed-size pages of a shared
 * row buffer. Build takes the chunk URLs from connection metadata, and the schema, column
 * converters, row buffer and chunk descriptors from the state store. For each chunk it calls
 * DownloadWithRetry, which streams rows back through AddRow. AddRow converts each row and adds it
 * to currentPage; PushPage hands a full page to the row buffer and allocates the next one at the
 * running row index. Each chunk ends with its partial page pushed, so a page never spans two
 * chunks.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class PagedDownloader
        : RestRequestHandler,
          IQueryBuilder,
          ExecuteCallback
    {
      private PropertyMap currSchema;

      private string[] chunkURLArr;

      private RowBuffer pageBlock;

      private PageAllocator pageAllocator;

      private IRowSource currentPage;

      /// <summary>
      /// Counts rows added across all chunks; each new page starts at this index.
      /// </summary>
      private int rowIndex;

      private int pageLen;

      private IDataConnection conn;

      private int chunkIndex = 0;

      private TypedHashtable<int, ColumnEntry> columnMap = null;

      private int pageCount = 0;

      private int pageIndex = 0;

      private long extraTime = 0L;

      public PagedDownloader() {
      }

      public string GetName() {
        string recStmt = null;

        return (recStmt);
      }

      public void Build(ISchemaEditor toBeExecBSM) {
        this.Initialize(toBeExecBSM);

        conn =
            (IDataConnection)
            toBeExecBSM.GetContextObject(
                "connection");

        pageLen =
            Utilities.ParseIntOrDefault(
                toBeExecBSM.GetMetadataValue("PageSize"),
                5000);

        ConnectionRegistry stateStore =
            (ConnectionRegistry)
                connectionConfig.GetContextObject(
                "statestore");

        // Missing trunk info throws before anything is downloaded.
        bool missing = stateStore.GetSession("trunkinfo") == null;

        if (missing) {
          throw
            new DetailedException("CoreException",
                   "The trunk page info is missing."
                   );
        }

        // Read as the number of chunk URLs, each then fetched by position. A count of zero or less
        // returns without creating any page.
        int resultChunkCount =
          connectionConfig.GetMetadataInt(
              "chunkurl"
              );

        if (resultChunkCount <= 0) {
          return;
        }

        this.chunkURLArr = new string[resultChunkCount];

        for (int i = 0; i < resultChunkCount; i++) {
          chunkURLArr[i] =
              connectionConfig.GetMetadataValueAt(
            "chunkurl",
            i);
        }

        pageBlock =
            (RowBuffer)
            stateStore.GetSession(
            "rowbuffer");

        pageAllocator =
            pageBlock.GetAllocator();

        rowIndex = 0;

        currentPage =
            pageAllocator.CreatePage(
                0,
                pageLen);

        QueryContext trunkInfo =
          (QueryContext)
              stateStore.GetSession(
                 "trunkinfo");

        currSchema =
                trunkInfo.GetSession();

        columnMap =
            trunkInfo.GetIntCache();

        // The URL list is logged only when a log file is configured.
        if (!Utilities.IsNullOrEmpty(logFile)) {
          TextBuilder tokenList =
              new TextBuilder();

          foreach (string token in chunkURLArr) {
            if (tokenList.GetLength() > 0) {
              tokenList.Append(", ");
            }
            tokenList.Append(token);
          }

          Logger.Find(logFile).Log(2, "Token List: [" + tokenList.ToString() + "]");
        }

        ConnectionBase connection =
            (ConnectionBase) connectionConfig.GetContextObject("connection");

        ChunkCollection resultChunk =
            (ChunkCollection)
            stateStore.GetSession(
                "chunknodes");

        while (chunkIndex < chunkURLArr.Length) {

          long startTime =
              SystemUtil.GetUnixTimeMilliseconds();

          string chunkURL =
              chunkURLArr[chunkIndex];

          // The descriptor at the same index as the URL supplies the row count (Size) and the byte
          // figure (Count) used in the log lines.
          ChunkInfo pagingInfo =
              resultChunk.GetChunks().GetElement(chunkIndex);

          extraTime = 0L;

          pageIndex = 0;

          // Used only in log messages. Example: 12000 rows with pageLen 5000 gives 12000 / 5000 +
          // 1 = 3, and 10000 rows also gives 3.
          pageCount =
                pagingInfo.Size / this.pageLen +
                1;

          double memBytesDbl = pagingInfo.Count / 1024;

          TextBuilder tracingMsg = new TextBuilder();
          tracingMsg
              .Append("[Download Begin] #")
              .Append(chunkIndex)
              .Append(" ")
              .Append(memBytesDbl.ToString("#.00"))
              .Append("(KB) ")
              .Append(pageCount)
              .Append("(pages) ")
              .Append(pagingInfo.Size)
              .Append("(rows)");

          ConnectionLogger.WriteConnectionLog(
              connection,
              5,
              tracingMsg.ToString());

          DownloadWithRetry(
              chunkURL,
              trunkInfo,
              this);

          // Pushing the chunk's last partial page here keeps rows of two chunks out of the same
          // page.
          if (currentPage.GetRowCount() > 0) {
            PushPage();
          }

          tracingMsg.SetLength(0);

          long endTime =
              SystemUtil.GetUnixTimeMilliseconds();

          double seconds = (endTime - startTime) / 1000d;

          double speed = pagingInfo.Count / 1024 / seconds;

          tracingMsg
              .Append("[Download End] #")
              .Append(chunkIndex)
              .Append(" ")
              .Append(speed.ToString("#.00"))
              .Append("(KB/S)")
              .Append(" extra: ")
              .Append(extraTime)
              .Append("(ms)");

          ConnectionLogger.WriteConnectionLog(
              connection,
              5,
              tracingMsg.ToString());

          chunkIndex++;
        }

        if (currentPage.GetRowCount() > 0) {
          PushPage();
        }
      }

      /// <summary>
      /// Retries only on FilterRule; any other exception propagates at once. It makes up to
      /// maxRetries + 1 calls: with maxRetries 2, failures on attempts 1 and 2 sleep and retry, and
      /// a failure on attempt 3 is rethrown.
      /// </summary>
      private void DownloadWithRetry(
          string trunkFileName,
          QueryContext trunkInfo,
          ExecuteCallback defaultResultStreamProvider)
      {
        int attempt = 0;
        int maxRetries = RetryingRequestExecutor.GetMaxRetries(this.conn);
        int waitTime = RetryingRequestExecutor.GetRetryWaitTime(this.conn);

        while (true) {
          try
          {
            attempt++;

            ExecuteWithHeaders(trunkFileName, trunkInfo, this);

            return;
          }
          catch (FilterRule genE)
          {
            if (attempt > maxRetries)
            {
              throw genE;
            }

            // A positive bound from the exception replaces the wait for this retry and for the
            // later retries of the same call. Thread.Sleep takes milliseconds.
            if (genE.GetUpperBound() > 0)
            {
              waitTime = genE.GetUpperBound();
            }

            if (!Utilities.IsNullOrEmpty(logFile)) {

              Logger logMsg =
                Logger.Find(logFile);

              int logLvl =
                1;

              string logStr =
                MessageCatalog.Format(
                "Retrying the request attempt " +
                "number [{0}] " +
                "after finding error: {1}",
                new object[2] {
                  attempt,
                  Utilities.GetExceptionMessage(genE)
                });

              logMsg.Log(
                  logLvl,
                  logStr);
            }

            System.Threading.Thread.Sleep(waitTime);
          }
        }
      }

      public void AddRow(ObjectList pageRow)
      {
        long startTime =
            SystemUtil.GetUnixTimeMilliseconds();

        // The full page is pushed before the new row is added, so a page holds at most pageLen
        // rows. Example: with pageLen 5000, the 5001st row pushes rows 0–4999 and goes into a page
        // starting at 5000.
        if (currentPage.GetRowCount() >= pageLen) {
          PushPage();
        }

        // The row is copied and then cleared because a producer such as JsonRowParser reuses its
        // list for every row.
        ObjectList row =
            new ObjectList(pageRow.GetCount());

        for (int i = 0; i < pageRow.GetCount(); i++) {
          row.Add(pageRow.GetItem(i));
        }

        pageRow.Clear();

        ConvertColumns(row);

        currentPage.AddRow(row);

        rowIndex++;

        extraTime += SystemUtil.GetUnixTimeMilliseconds() - startTime;
      }

      /// <summary>
      /// The next page starts at rowIndex. connectionConfig.CountRows runs once per pushed page,
      /// and pageIndex feeds only the log line.
      /// </summary>
      private void PushPage()
      {
        pageBlock.PushPage(currentPage);

        currentPage =
            pageAllocator.CreatePage(
                rowIndex,
                pageLen);

        connectionConfig.CountRows();

        pageIndex++;

        TextBuilder tracingMsg = new TextBuilder();
        tracingMsg
            .Append("[Download push] #")
            .Append(chunkIndex)
            .Append(" ")
            .Append(pageIndex)
            .Append("/")
            .Append(pageCount)
            .Append("(pages)");

        ConnectionLogger.WriteConnectionLog(
            (ConnectionBase) conn,
            5,
            tracingMsg.ToString());
      }

      /// <summary>
      /// Replaces each mapped column's value with its converted value, skipping indexes past the
      /// row's end; does nothing without a column map.
      /// </summary>
      private void ConvertColumns(ObjectList row)
      {
        if (columnMap == null) {
          return;
        }

        System.Collections.IDictionaryEnumerator enumerator =
            columnMap.GetEnumerator();

        while (enumerator.MoveNext()) {
          int columnIndex = (int) enumerator.Key;
          ColumnEntry column = (ColumnEntry) enumerator.Value;

          if (columnIndex < row.GetCount()) {
            row.SetAt(
                columnIndex,
                column.Schema.ConvertValue((string) row.GetItem(columnIndex), column));
          }
        }
      }
    }
}
