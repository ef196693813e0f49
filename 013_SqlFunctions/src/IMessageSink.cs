/*
 * Declares sinks that receive an ISchemaEditor or an ItemList of ResultRow values, a writer for
 * named SQL query parts, and small contracts for buffered I/O, counting, error reporting,
 * BigInteger stream sets and name lists.
 */
namespace SqlFunctions
{
    internal interface IMessageSink
    {
        void Deliver(ISchemaEditor editor);
    }

    internal interface RowCompletionHandler
    {
        void Receive(ISchemaEditor editor);

        void Accept(ISchemaEditor editor);
    }

    /// <summary>
    /// NodeSink and IMessageRouter have the same shape, one ISchemaEditor call and one
    /// ItemList&lt;ResultRow&gt; call, but they are unrelated types, so an object must implement
    /// each one to be passed as it.
    /// </summary>
    internal interface NodeSink
    {
        void Notify(ISchemaEditor editor);

        void Publish(ItemList<ResultRow> rows);
    }

    internal interface IMessageRouter
    {
        void Route(ISchemaEditor editor);

        void RouteAll(ItemList<ResultRow> rows);
    }

    internal interface IXmlStreamSink
    {
        void WriteQuery(string query);

        void WriteStatement(string statement);

        void WriteParam(string name, string value, string type, bool output);

        void WriteCommand(string command);

        void WriteOption(int option, string value);

        void WriteArgs(string name, string[] args);

        void WriteNote(string note);

        void WriteComment(string comment);

        void WriteMarker(string marker);

        void WriteAlias(string name, string alias);

        void WriteColumn(string name, string value, string type, bool key);

        void WriteTable(string name, string alias);
    }

    internal interface ICounter2
    {
        int GetCount();
    }

    internal interface ExecuteCallback
    {
        void ReportError(ObjectList errors);
    }

    /// <summary>
    /// ReadBlock returns an int, while WriteBlock returns nothing and takes extra type and flags
    /// arguments; WriteBytes takes a whole array with no range.
    /// </summary>
    internal interface IBufferSink
    {
        int ReadBlock(byte[] buffer, int offset, int count);

        void WriteBlock(byte[] buffer, int offset, int count, int type, int flags);

        void WriteBytes(byte[] buffer);

        void SetHandler(ExceptionFormatter handler);

        void Flush();

        void SetBlocking(bool blocking);

        void Reset();
    }

    /// <summary>
    /// IStreamProvider.GetStreams hands out this set of three separate BigInteger values.
    /// </summary>
    internal interface IStreamSet
    {
        BigInteger GetPrimary();

        BigInteger GetSecondary();

        BigInteger GetTertiary();
    }

    /// <summary>
    /// HasNames lets callers check before calling GetNames; the contract leaves open what GetNames
    /// returns when HasNames is false.
    /// </summary>
    internal interface IListSource
    {
        string[] GetNames();

        bool HasNames();
    }
}
