/*
 * Downloads one result chunk and hands its rows, converted and grouped into pages, to a row
 * loader. Build reads the chunk URL, counters and page size from connection metadata. It takes the
 * schema, column converters and output buffer from the state store, then calls ExecuteWithHeaders
 * with itself as callback, so every row comes back through AddRow. AddRow fills blockBuffer and
 * loads it into outBuffer each time it reaches pageLen; Build loads the remainder and logs timing.
 */
namespace SqlFunctions
{
    internal class ChunkDownloader
      : RestRequestHandler,
        IQueryBuilder,
        ExecuteCallback
    {
       private int rowCount;

       private int pageCount;

       private int chunkSize;

       private int chunkIndex;

       private int pageIndex;

       private int pageLen;

       private PropertyMap currSchema;

       private IRowLoader outBuffer;

       private ItemList<ResultRow> blockBuffer;

       private long extraTime = 0L;

       private TypedHashtable<int, ColumnEntry> columnMap = null;

       public ChunkDownloader() {
       }

       public string GetName() {
         string recStmt = null;

         return (recStmt);
       }

       public void Build(ISchemaEditor eb) {
         this.Initialize(eb);

         string chunkURL =
             connectionConfig.GetMetadataValue("chunkurl");

         rowCount =
             Utilities.ParseIntOrDefault(connectionConfig.GetMetadataValue("rowcount"), 0);

         chunkSize =
             Utilities.ParseIntOrDefault(connectionConfig.GetMetadataValue("chunksize"), 0);

         chunkIndex =
             Utilities.ParseIntOrDefault(connectionConfig.GetMetadataValue("chunkindex"), 0);

         pageIndex =
             Utilities.ParseIntOrDefault(connectionConfig.GetMetadataValue("pageindex"), 0);

         // Falls back to 5000 rows per page when PageSize is absent or not a number.
         pageLen =
             Utilities.ParseIntOrDefault(connectionConfig.GetMetadataValue("PageSize"), 5000);

         ConnectionBase connection =
             (ConnectionBase) connectionConfig.GetContextObject("connection");

         TextBuilder tracingMsg = new TextBuilder();
         tracingMsg
             .Append("[Download Begin] #")
             .Append(chunkIndex)
             .Append(" ")
             .Append(" Total Rows [")
             .Append(rowCount)
             .Append("], start page index [")
             .Append(pageIndex)
             .Append("].");

         ConnectionLogger.WriteConnectionLog(connection, 2, tracingMsg.ToString());

         ConnectionRegistry stateStore =
             (ConnectionRegistry) connectionConfig.GetContextObject("statestore");

         QueryContext trunkInfo =
             (QueryContext) stateStore.GetSession("trunkinfo");

         // Without trunk info, currSchema and columnMap stay null, so rows carry no schema and
         // ConvertColumns does nothing.
         if (trunkInfo != null) {
           currSchema = trunkInfo.GetSession();
           columnMap = trunkInfo.GetIntCache();
         }

         outBuffer =
             (IRowLoader) stateStore.GetSession("chunkbuffer");

         blockBuffer = new ItemList<ResultRow>(pageLen);

         long startTime =
             SystemUtil.GetUnixTimeMilliseconds();

         ExecuteWithHeaders(chunkURL, trunkInfo, this);

         long endTime =
             SystemUtil.GetUnixTimeMilliseconds();

         // Loads the last buffer, which may be partial or empty. Example: pageIndex 3, pageLen
         // 5000, 12000 rows: AddRow loads pages 3 and 4 with 5000 rows each, and this call loads
         // page 5 with 2000.
         outBuffer.LoadRows(pageIndex + pageCount, blockBuffer);

         tracingMsg = new TextBuilder();

         double seconds = (endTime - startTime) / 1000d;

         // chunkSize / 1024 is integer division done before dividing by the seconds. Example:
         // 2,097,152 bytes in 2.0 s gives 2048 / 2.0 = 1024.00 KB/S.
         tracingMsg
             .Append("[Download End] #")
             .Append(chunkIndex)
             .Append(" ")
             .Append((chunkSize / 1024 / seconds).ToString("#.00"))
             .Append("(KB/S)")
             .Append(" extra: ")
             .Append(extraTime)
             .Append("(ms)");

         ConnectionLogger.WriteConnectionLog(connection, 2, tracingMsg.ToString());
       }

       /// <summary>
       /// The size check runs before adding, so a full buffer is loaded only when the next row
       /// arrives. pageRow is copied and then cleared because a producer such as JsonRowParser
       /// reuses one list for every row.
       /// </summary>
       public void AddRow(ObjectList pageRow) {
         if (blockBuffer.CountItems() >= pageLen) {
           outBuffer.LoadRows(pageIndex + pageCount, blockBuffer);

           blockBuffer = new ItemList<ResultRow>();

           pageCount++;
         }

         long startTime =
             SystemUtil.GetUnixTimeMilliseconds();

         ObjectList row =
             new ObjectList(pageRow.GetCount());

         for (int i = 0; i < pageRow.GetCount(); i++) {
           row.Add(pageRow.GetItem(i));
         }

         pageRow.Clear();

         ConvertColumns(row);

         IndexedAttributes attributes =
             new IndexedAttributes(false, currSchema, row, (ObjectList) null);

         MirorelItem item =
             new MirorelItem((string) null, attributes);

         blockBuffer.Add(new RssItem(item));

         // extraTime sums only the time spent copying and converting rows, apart from network
         // time.
         extraTime += SystemUtil.GetUnixTimeMilliseconds() - startTime;
       }

       /// <summary>
       /// For each mapped column index that lies inside the row, replaces the value with the
       /// column's converted value; indexes past the row's end are skipped. The cast requires
       /// values at mapped indexes to be strings or null.
       /// </summary>
       private void ConvertColumns(ObjectList row) {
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
