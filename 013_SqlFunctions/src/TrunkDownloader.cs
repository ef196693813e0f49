/*
 * Downloads one chunk and passes each row, together with the schema, to the connection's input
 * item. Build reads the chunk URL from session properties and requires trunk info in the state
 * store. It then calls ExecuteWithHeaders with itself as callback, so rows arrive through the
 * explicit ExecuteCallback.AddRow and go on to PushRows. The elapsed milliseconds are printed to
 * standard output.
 */
using System;

namespace SqlFunctions {

  internal class TrunkDownloader
   :
    RestRequestHandler,
    IQueryBuilder,
    ExecuteCallback
  {

    private PropertyMap schema;

    public TrunkDownloader() {
    }

    public string GetName() {
      string recStmt = null;

      return (recStmt);
    }

    public void Build(ISchemaEditor eb) {
      this.Initialize(eb);

      string chunkURL =
          this.sessionProperties.GetValueByName("chunkurl");

      ConnectionRegistry stateStore =
          (ConnectionRegistry)
              connectionConfig.GetContextObject(
                  "statestore");

      bool missing =
          stateStore.GetSession(
                  "trunkinfo") ==
                  null;

      // Missing trunk info throws before the download starts.
      if (missing) {
        throw
            new DetailedException("CoreException",
                   "The trunk page info is missing."
                   );
      }

      QueryContext trunkInfo =
          (QueryContext)
                  stateStore.GetSession(
                            "trunkinfo");

      schema =
              trunkInfo.GetSession();

      // FilterRule exceptions are rethrown unchanged; any other exception is wrapped in a
      // DetailedException with its message.
      try {

        long startTime =
            SystemUtil.GetUnixTimeMilliseconds();

        ExecuteWithHeaders(
            chunkURL,
            trunkInfo,
            this);

        long endTime =
            SystemUtil.GetUnixTimeMilliseconds();

        System.IO.TextWriter textWriter =
            System.Console.Out;

        textWriter.WriteLine(
            "[" + chunkURL +
            "], Time = " +
            (endTime - startTime));

      } catch (FilterRule exception) {
        throw
            exception;

      } catch (System.Exception exception) {
        throw
            new DetailedException("CoreException",
                   Utilities.GetExceptionMessage(exception)
                   );
      }
    }

    /// <summary>
    /// The input item is given rows.Clone() rather than rows, because rows is cleared at the end
    /// and its producer refills it for the next row.
    /// </summary>
    public void PushRows(ObjectList rows) {
      ResultRow contextBSMPdlm =
          connectionConfig.GetInputItem();

      contextBSMPdlm.SetOptionFlag(true);

      ObjectList currArrLst =
          (ObjectList) rows.Clone();

      contextBSMPdlm.SetArrayList(currArrLst);

      contextBSMPdlm.SetHashtable(
              schema);

      // Runs once per row here, whereas PagedDownloader calls CountRows once per pushed page.
      connectionConfig.CountRows();

      rows.Clear();
    }

    void ExecuteCallback.AddRow(ObjectList rows) {
      this.PushRows(rows);
    }
  }
}
