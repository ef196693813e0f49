/*
 * Declares the contracts that join the provider's parts without fixing their implementations. They
 * cover callback sinks for network, certificate and log events, and row, column and node
 * abstractions used by the SQL planner and its row sets. They also cover value tables and a script
 * context for running named operations, and layered byte-stream, buffer and storage interfaces.
 * Several contracts are built by inheritance: IRowComparable underlies IRowListItem, IRecordRow,
 * IColumnRef and IRowGrid, so one object can be both a value in a row and a node in a query tree.
 * Only interfaces and two delegates appear here, so state and call order belong to the
 * implementing classes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using EvdeFen.Sql;

namespace RedshiftProvider
{
	/// <summary>
	/// Callback surface made only of void notifications. OnOpen/OnClose, OnBegin/OnEnd and
	/// OnEntry/OnEntryEnd have matching parameter lists, so an implementation can correlate a start
	/// with its end by the same values.
	/// </summary>
	internal interface IMessageSink
	{
		void OnOpen(string value);
		void OnClose(string value);
		void OnEntry(string name, string value, string detail, bool flag);
		void OnInfo(string value);
		void OnStatus(int code, string message);
		void OnList(string name, string[] values);
		void OnBegin(string value);
		void OnEnd(string value);
		void OnText(string value);
		void OnPair(string name, string value);
		void OnEntryEnd(string name, string value, string detail, bool flag);
		void OnAttribute(string name, string value);
		void OnError(string value);
	}

	/// <summary>
	/// Data arrives through WriteChunk with an explicit length next to the array, so the valid byte
	/// count need not equal data.Length; OnError and Finish are the two notifications that carry no
	/// data.
	/// </summary>
	internal interface IChunkWriter
	{
		void WriteChunk(byte[] data, string name, int length);
		void OnError(int code, string message);
		void Finish();
	}

	/// <summary>
	/// Read and Write take a buffer window in the style of Stream: offset 4 with count 10 selects
	/// indices 4 through 13. WriteWithFlags adds an int flags argument to the same window. The
	/// remaining setters configure the connection-like object before or during use.
	/// </summary>
	internal interface IResultWriter
	{
		bool IsOpen();
		int Read(byte[] buffer, int offset, int count);
		void Write(byte[] buffer, int offset, int count);
		void WriteWithFlags(byte[] buffer, int offset, int count, int flags);
		object GetState();
		object GetOwner();
		void SetHandler(Jtp handler);
		void SetHost(string host);
		void SetName(string name);
		void SetSecure(bool secure);
		void SetCertificate(JHa certificate);
		void SetTag(object tag);
		void SetTimeout(int timeout);
		void SetProxy(Jwp proxy);
		void SetKeepAlive(bool keepAlive);
		void SetBlocking(bool blocking);
		void SetListener(p listener);
		void Close();
		void SetAsync(bool async);
	}

	/// <summary>
	/// Single-method contract that pairs a numeric code with a message, matching the (int code,
	/// string message) shape used by the OnError members of several sinks below.
	/// </summary>
	internal interface IErrorReporter
	{
		void ReportError(int code, string message);
	}

	/// <summary>
	/// Appends arbitrary slices and hands the accumulated bytes back as one array. GetLength
	/// returns long, so callers should not assume the total fits in an int even though each
	/// appended count does.
	/// </summary>
	internal interface IChunkReader
	{
		void Append(byte[] buffer, int offset, int count);
		byte[] ToArray();
		long GetLength();
	}

	/// <summary>
	/// Open and Initialize share the same ten leading parameters, and Open adds a trailing location
	/// string. ImportKey and AddCertificate are each overloaded to take their source either as raw
	/// bytes or as a string. Attach and GetHandle move a raw IntPtr in and out, so nothing in the
	/// type system tracks who owns or releases that handle.
	/// </summary>
	internal interface ICertificateStore
	{
		void Open(string storeName, int storeType, int flags, int options, JHa certificate, JtB key, JFZ settings, string password, int port, string subject, string location);
		void SetOwner(JYH owner);
		void SetStoreName(string storeName);
		JtB ImportKey(string name, byte[] data);
		JtB ImportKey(string name, string path);
		byte[] ExportKey(string name);
		JHa[] FindCertificates(string subject);
		IntPtr GetHandle();
		int GetCount();
		string GetProperty(string name, string key);
		bool Contains(string subject);
		string GetSubject(string name);
		JKF OpenEntry(string name, string key);
		string Sign(string algorithm, byte[] data);
		JKu CreateSigner(string algorithm, byte[] data);
		void AddCertificate(string storeName, string subject, string password, int flags);
		void AddCertificate(byte[] data, string subject, string password, int flags);
		void Initialize(string storeName, int storeType, int flags, int options, JHa certificate, JtB key, JFZ settings, string password, int port, string subject);
		void SetData(int kind, byte[] data, string name);
		void Close();
		void Attach(IntPtr handle);
		string Encode(byte[] data, long length, int offset, int flags, string format);
		Hashtable GetProperties();
	}

	internal interface INodeVisitor
	{
		void Visit(KX node);
	}

	internal interface IProgressListener
	{
		void OnStateChanged(int state);
	}

	/// <summary>
	/// Called with the request context and an entity reader; IThreadHandler extends it with
	/// response writing, error recording and operation resolution on the same context type.
	/// </summary>
	internal interface IStatementHandler
	{
		void HandleRow(RequestContext context, EntityReader reader);
	}

	internal interface IValueSetter
	{
		void SetValues(IValueTable values);
	}

	/// <summary>
	/// ReadValue addresses a column by int index, while ReadExpression reads from the result set as
	/// a whole. GetColumnInfo describes the column the mapper produces.
	/// </summary>
	internal interface IResultMapper
	{
		bool ReadsResultSet();
		object ReadValue(IResultSet resultSet, int index);
		string ReadExpression(IResultSet resultSet);
		ColumnInfo GetColumnInfo();
	}

	/// <summary>
	/// Writer for character arrays with a whole-array overload and a ranged overload, plus Flush
	/// and Close for buffered output.
	/// </summary>
	internal interface ICharSink
	{
		void Write(char[] buffer);
		void Write(char[] buffer, int offset, int count);
		void Flush();
		void Close();
	}

	internal interface IFlushable
	{
		void AddValue(string value);
		void EndGroup();
	}

	internal interface IExpressionComparer
	{
		bool AreEqual(SqlExpression left, SqlExpression right);
		SqlExpression Merge(SqlExpression left, SqlExpression right);
	}

	internal interface IStatementBinder
	{
		void Bind(SqlStatement statement, IDataMetadata metadata);
	}

	/// <summary>
	/// Tables, join columns and Prepare each take an explicit int level next to the planner's own
	/// GetLevel, so callers must pass the level they mean. SetRange takes offset and limit, while
	/// start index and page size have separate getter/setter pairs. SetPrepared and IsPrepared
	/// expose a prepared flag that other members can check.
	/// </summary>
	internal interface ISqlPlanner
	{
		bool IsPrepared();
		ObjectList2<SqlTable> GetTables(int level);
		ObjectList2<IRecordNode> GetSelectNodes();
		ObjectList2<IRecordNode> GetWhereNodes();
		ObjectList2<IRecordNode> GetOrderNodes();
		int GetLevel();
		IQueryContext GetQueryContext();
		ObjectList2<IColumnRef> GetColumns(string tableAlias);
		void SetRange(int offset, int limit);
		OutputMap<IColumnRef, deu> GetJoinColumns(SqlTable table, int level);
		SqlParser CreateParser(bool includeJoins, SqlTable table, bool pushdown, IDataConnection connection);
		QueryParameterCollection GetParameters(SqlTable table);
		void SetTables(int level, ObjectList2<SqlTable> tables);
		void SetPrepared(bool prepared);
		void Initialize(IQueryContext context, IFilterSet filters);
		void SetColumnSets(OutputMap<string, IColumnSet> columnSets, bool replace);
		void Prepare(bool distinct, bool grouped, ObjectList2<SqlTable> tables, AliasDictionary<string, ObjectList2<ColumnInfo>> columnsByAlias, ColumnInfo[] columns, int level);
		void SetStartIndex(int index);
		int GetStartIndex();
		void SetPageSize(int pageSize);
		int GetPageSize();
		bool ContainsTable(SqlTable table);
		IFilterSet GetFilters();
	}

	/// <summary>
	/// A row set is opened against a planner, a level and a column array, and can be linked to
	/// another row set through SetChild. CloseChain takes a force flag. AsSource exposes the same
	/// object through IRowSource, whose only member returns the row buffer. TryPrefetch and
	/// CanPrefetch form a check-then-act pair for reading ahead.
	/// </summary>
	internal interface IRowSet
	{
		void Configure(int offset, int limit, int pageSize, int flags);
		IRowSource AsSource();
		int GetBufferCount();
		void Open(ISqlPlanner planner, int level, ColumnInfo[] columns);
		void CloseChain(bool force);
		void SetChild(IRowSet child);
		bool HasRows(bool fetch);
		ObjectList2<IRowList> JoinBatch(ObjectList2<IRowList> rows);
		ObjectList2<IRowList> BuildRowSet();
		int GetColumnCount();
		ColumnInfo[] GetAllColumns();
		bool TryPrefetch(bool wait);
		bool CanPrefetch();
		void AddPageWatcher(INextPageWatcher watcher);
		IRowList PadRow(IRowList row);
	}

	/// <summary>
	/// Extends IList&lt;IRowComparable&gt;, so implementers supply the standard indexer, Add,
	/// Remove and Count as well as GetItem, AddItem and RemoveItem. GetStart, GetEnd and GetWidth
	/// describe a span, and CloneList and CopyFrom give copy in both directions.
	/// </summary>
	internal interface IRowList : IList<IRowComparable>
	{
		int GetStart();
		int GetEnd();
		int GetWidth();
		IRowComparable GetItem(int index);
		void AddItem(IRowComparable item);
		void RemoveItem(IRowComparable item);
		IRowList CloneList();
		int GetKey();
		void CopyFrom(IRowList source);
	}

	/// <summary>
	/// Is both a list of comparables and a comparable itself, so one item can be stored as an
	/// element of another row list and nested structures compare like single values.
	/// </summary>
	internal interface IRowListItem : IList<IRowComparable>, IRowComparable
	{
		int GetStart();
		IRowComparable GetItem(int index);
		void AddItem(IRowComparable item);
		int CompareItems(IRowListItem other);
	}

	internal interface IRowSource
	{
		ObjectList2<IRowList> GetRowBuffer();
	}

	/// <summary>
	/// A row list item with a grouping flag; Split takes a copy flag that decides whether the
	/// result shares or duplicates the items.
	/// </summary>
	internal interface IRowGroup : IRowListItem
	{
		bool IsGrouped();
		IRowGroup Split(bool copy);
	}

	internal interface IStringJoiner
	{
		string Translate(string value, string context);
	}

	/// <summary>
	/// Get returns a single TValue per key, and keys and values are exposed as separate
	/// collections.
	/// </summary>
	internal interface IMultiMap<TKey, TValue>
	{
		void Put(TKey key, TValue value);
		TValue Get(TKey key);
		ICollection<TValue> GetValues();
		ICollection<TKey> GetKeys();
		void Clear();
	}

	/// <summary>
	/// Redeclaring GetHashCode here is met by the public GetHashCode every class inherits from
	/// object, so an implementation needs no extra member unless the hash should depend on the
	/// rows.
	/// </summary>
	internal interface ISortedRowList : IRowList
	{
		void Sort();
		IRowList GetSorted();
		void Merge(IRowList rows);
		int GetHashCode();
	}

	/// <summary>
	/// Registrations are keyed by table and column with an outer-join flag, and GetJoins returns
	/// the same map type as ISqlPlanner.GetJoinColumns for a table and level.
	/// </summary>
	internal interface IJoinRegistry
	{
		void Register(SqlTable table, IColumnRef column, deu join, bool outer);
		OutputMap<IColumnRef, deu> GetJoins(SqlTable table, int level);
		void Clear();
	}

	/// <summary>
	/// A comparable value that can hold children by index, so values form a tree; GetDepth and
	/// IsLeaf describe a node's place in it.
	/// </summary>
	internal interface IRowValue : IRowComparable
	{
		IRowValue GetChild(int index);
		int GetDepth();
		bool IsLeaf();
	}

	/// <summary>
	/// IRowList is not IRowComparable, so this CompareTo(IRowTree) stands on its own rather than
	/// overriding a comparison. The parent link is settable, so trees can be rewired after
	/// creation.
	/// </summary>
	internal interface IRowTree : IRowList
	{
		int CompareTo(IRowTree other);
		IRowTree GetParent();
		void SetParent(IRowTree parent);
	}

	internal interface IColumnSet
	{
		int GetIndex();
		void SetIndex(int index);
		void AddColumn(IColumnRef column);
		ObjectList2<IColumnRef> GetColumns();
	}

	/// <summary>
	/// Keys are row groups and values are sorted row lists. Implementers provide Add and Find as
	/// well as the inherited Put and Get over the same types.
	/// </summary>
	internal interface IRowMap : IMultiMap<IRowGroup, IRowSortedList>
	{
		void Add(IRowGroup group, IRowSortedList rows);
		IRowSortedList Find(IRowGroup group);
		bool IsEmpty();
		void AddGroups(ObjectList2<IRowGroup> groups);
	}

	internal interface IQueryContext
	{
		QueryParameterCollection GetParameters();
		PushdownAnalysis GetAnalysis();
		int GetLevel();
		QueryParameter GetParameter(string name);
		SqlTable GetTable();
	}

	/// <summary>
	/// GetGroup links a sorted list back to the IRowGroup that keys it in an IRowMap.
	/// </summary>
	internal interface IRowSortedList : IRowList
	{
		bool IsSorted();
		void Sort();
		IRowGroup GetGroup();
	}

	/// <summary>
	/// Can be consumed by foreach through IEnumerable&lt;IValueTable&gt; or stepped by hand with
	/// HasMore, GetNext, MoveTo, GetCurrent and Reset. Count, offset and limit each have a getter
	/// and setter for paging. SetError records a DataConnectionException on the sequence itself.
	/// </summary>
	internal interface IExpressionEnumerable : IEnumerable<IValueTable>
	{
		bool HasMore();
		bool MoveTo(int index);
		IValueTable GetCurrent();
		IValueTable GetNext();
		void SetContext(IScriptContext context);
		void Reset();
		void SetError(DataConnectionException error);
		IValueTable GetFirst();
		bool IsEmpty();
		int GetCount();
		void SetCount(int count);
		int GetOffset();
		void SetOffset(int offset);
		int GetLimit();
		void SetLimit(int limit);
	}

	internal interface IDirectoryIndex
	{
		void Add(string directory, string name, string value);
		dvM Find(string name, int flags);
	}

	/// <summary>
	/// Values are addressed either by string name or by int index, and a name can hold more than
	/// one value: GetCount, GetValues and GetValue(name, index) read them. The AddValue overloads
	/// with a trailing int place a value at a given position. SetReadOnly and IsReadOnly expose a
	/// read-only flag. Attributes and rows travel as untyped Hashtable and ArrayList.
	/// </summary>
	internal interface IValueTable
	{
		string GetValue(string name);
		void SetValue(string name, string value);
		string GetRawValue(string name);
		string GetValue(string name, int index);
		int GetCount(string name);
		string[] GetNames();
		string[] GetValues(string name);
		void AddValue(string name, string value);
		void AddValue(string name, string value, int index);
		void AddValue(int index, string value);
		void AddValue(int index, string value, int position);
		void Remove(string name);
		void CopyFrom(IValueTable source);
		void SetReadOnly(bool readOnly);
		bool IsReadOnly();
		Hashtable GetAttributes();
		void SetAttributes(Hashtable attributes);
		ArrayList GetRows();
		void SetRows(ArrayList rows);
		int IndexOf(string name);
		void SetAttribute(string name, string value);
		void SetValues(string name, ArrayList values);
		string GetRawValue(int index);
		string GetValue(int index, int position);
		int GetCount(int index);
	}

	internal interface ITypeInfoProvider : IPathProvider
	{
		dtI GetTypeInfo();
	}

	/// <summary>
	/// GetChild returns another IPathProvider, so a path is walked one name at a time; Find has the
	/// same signature as IDirectoryIndex.Find.
	/// </summary>
	internal interface IPathProvider
	{
		IPathProvider GetChild(string name);
		dvM Find(string name, int flags);
	}

	/// <summary>
	/// Accumulate receives the source as IVisitable&lt;TItem&gt;, so an accumulator can reach the
	/// collection it is walking as well as the current item.
	/// </summary>
	internal interface IAccumulator<TResult, TItem>
	{
		TResult Accumulate(IVisitable<TItem> source, TItem item);
	}

	internal interface ILogWriter
	{
		void OnValue(string value);
		void ProcessDelimiter(string delimiter);
		void OnColumnIndex(int index, string name);
		void OnName(string name);
		void OnString(string value);
		void ProcessToken(string token);
	}

	/// <summary>
	/// OnBinaryData carries a final flag for the last piece. OnRowWithNulls passes a bool array
	/// alongside the data, one flag per value to mark nulls.
	/// </summary>
	internal interface IStreamWriter
	{
		void OnNotice(int code, string message);
		void OnProgress(string name, int percent, string message);
		void OnBinaryData(byte[] data, bool final);
		void OnDisconnected(int code, string message);
		void OnWarning(int code, string message);
		void OnReady();
		void OnRowWithNulls(byte[] data, string name, string type, string value, bool[] nulls);
		void OnMessage(string message);
	}

	/// <summary>
	/// Supplies a key in place of a string name to the IKeyProvider overloads of
	/// IScriptContext.Execute, Query and Enumerate, and receives that context through SetContext.
	/// </summary>
	internal interface IKeyProvider
	{
		string GetKey();
		void SetContext(IScriptContext context);
	}

	/// <summary>
	/// Bundles a named configuration with access to request properties, an output writer and a
	/// file-name resolver. HasSetting and GetSetting give keyed lookup.
	/// </summary>
	internal interface IConfigReader
	{
		string GetName();
		IPropertyAccessor GetProperties();
		ITextWriter GetWriter();
		IFileNameResolver GetResolver();
		string GetVersion();
		bool IsEnabled();
		bool HasSetting(string name);
		string GetSetting(string name);
	}

	internal interface IContextProvider
	{
		OperationResult GetTemplate();
		void Render(RequestContext context);
	}

	/// <summary>
	/// Mixes header and status setters with body writes in text and byte form. IsCommitted and
	/// GetStatus let a caller inspect what has already been set or sent.
	/// </summary>
	internal interface ITextWriter
	{
		void WriteHeader(string name, string value);
		void AppendHeader(string name, string value);
		void Flush();
		void SetStatus(int code, string description);
		bool IsCommitted();
		void SetContentLength(int length);
		int GetStatus();
		void Write(string text);
		void WriteLine(string text);
		void SetContentType(string contentType);
		void Write(byte[] buffer, int offset, int count);
		void SetBuffered(bool buffered);
		string GetContentType();
	}

	/// <summary>
	/// Read-only view of request data apart from SetEncoding. Parameters, headers, cookies and form
	/// fields each expose a list of names and a single-value getter, and parameters and headers
	/// also return every value for one name.
	/// </summary>
	internal interface IPropertyAccessor
	{
		bool IsSecure();
		bool HasParameter(string name);
		string GetMethod();
		string[] GetParameterNames();
		string GetParameter(string name);
		string GetPath();
		string[] GetHeaderNames();
		string GetHeader(string name);
		string GetQueryString();
		string GetContentType();
		string GetHost();
		string GetCookie(string name);
		string[] GetCookieNames();
		int GetPort();
		string GetScheme();
		string GetUrl();
		string GetRemoteAddress();
		string[] GetParameterValues(string name);
		string GetUser();
		ContentStream GetContent();
		string GetFormValue(string name);
		string[] GetFormNames();
		string[] GetHeaderValues(string name);
		string GetServerVariable(string name);
		string MapPath(string path);
		string[] GetFileNames();
		string[] GetAcceptTypes();
		string GetBody();
		string GetEncoding();
		void SetEncoding(string encoding);
	}

	internal interface IFileNameResolver
	{
		string[] GetNames();
		string Resolve(string name);
		void Register(string name, string path);
	}

	/// <summary>
	/// Begin, End and Fail take the same context and writer, and Fail adds the
	/// DataConnectionException being reported.
	/// </summary>
	internal interface IMessageRouter
	{
		void Begin(RequestContext context, IDocumentWriter writer);
		void End(RequestContext context, IDocumentWriter writer);
		void Fail(RequestContext context, IDocumentWriter writer, DataConnectionException error);
	}

	/// <summary>
	/// Public, unlike the surrounding internal contracts, so it is visible outside the assembly.
	/// HasNext and Next form an iterator pair returning untyped objects.
	/// </summary>
	public interface IBoxedValue
	{
		object Next();
		bool HasNext();
	}

	/// <summary>
	/// Takes names and values as two separate arrays rather than a map, and GetTemplate returns the
	/// template text being filled.
	/// </summary>
	internal interface ITemplateRenderer
	{
		string Render(string[] names, string[] values);
		string GetTemplate();
	}

	/// <summary>
	/// Matches IStreamEmitter apart from two members: this one has LogKerberos where the other has
	/// OnAuthenticate with the same parameters, and OnDataChunk here carries a long position and a
	/// length before the data.
	/// </summary>
	internal interface IBinaryEmitter
	{
		void OnStatusChanged(int code, string description);
		void OnHeaderReceived(string name, int index, string value);
		void OnResponseComplete(int code, string description);
		void OnProgress(int percent);
		void OnError(int code, string message);
		void OnRequestLine(string method, string url);
		void LogKerberos(int level, string message, string detail);
		void OnCheckAuth(string scheme, bool[] accept);
		void OnCookieSet(string name, string value, string domain, string path, string expires, bool secure);
		void OnRequestSent(byte[] data, string name, string type, string value, bool[] cancel);
		void OnText(string text);
		void OnStatusCode(int code);
		void OnRedirect(string location, int code, string description);
		void OnDataChunk(int index, long position, int length, byte[] data);
	}

	/// <summary>
	/// Each request verb has a parameterless form and a form taking a URL. The remaining members
	/// are getter/setter pairs for request settings and readers for the response as text, bytes or
	/// a Stream. Reset clears the bag between requests.
	/// </summary>
	internal interface IPropertyBag
	{
		void SetCallback(ConnectionOptions options);
		void AddFormField(string name, string value);
		void AddField(string name, string value);
		void AddHeader(string name, string value);
		string Get();
		string Get(string url);
		string Post();
		string Post(string url);
		string Put();
		string Put(string url);
		string Delete();
		string Delete(string url);
		string Head();
		string Head(string url);
		string Upload(string url);
		void Reset();
		string GetRedirectUrl();
		int GetStatusCode();
		string GetRawHeaders();
		string GetResponseCharset();
		string ReadResponseText();
		byte[] ReadResponseBytes();
		Stream ReadResponseStream();
		ObjectDictionary GetFiles();
		ObjectDictionary GetCookies();
		string GetBoundary();
		string GetPostData();
		string GetProtocolVersion();
		void SetProtocolVersion(string version);
		string GetUrl();
		void SetUrl(string url);
		ObjectDictionary GetHeaders();
		void SetHeaders(ObjectDictionary headers);
		string GetContentType();
		void SetContentType(string contentType);
		string GetAccept();
		void SetAccept(string accept);
		string GetUserAgent();
		void SetUserAgent(string userAgent);
		string GetReferer();
		void SetReferer(string referer);
		int GetRetries();
		void SetRetries(int retries);
		string GetHost();
		void SetHost(string host);
		string GetAuthorization();
		void SetAuthorization(string authorization);
		string GetLanguage();
		void SetLanguage(string language);
		string GetCacheControl();
		void SetCacheControl(string cacheControl);
		void SetAcceptEncoding(string acceptEncoding);
		string GetAcceptEncoding();
		string GetConnection();
		void SetConnection(string connection);
		int GetMaxRedirects();
		void SetMaxRedirects(int maxRedirects);
		void SetProxy(string proxy);
		string GetProxy();
		void SetExpect(string expect);
		string GetExpect();
		string GetIfNoneMatch();
		void SetIfNoneMatch(string value);
		ObjectDictionary GetQueryParameters();
		void SetQueryParameters(ObjectDictionary parameters);
		void AddQueryParameter(string name, string value);
		int GetTimeout();
		void SetTimeout(int timeout);
		string GetRequestBody();
		void SetFile(string file);
		string GetFilePath();
		void SetFilePath(string path);
		string BuildPayload();
		void SetData(string data);
		string GetData();
		bool GetFollowRedirects();
		void SetFollowRedirects(bool follow);
		string GetAuthority();
		void SetAuthority(string authority);
	}

	internal interface IRangeSet
	{
		void Add(IRowList rows);
		void Remove(IRowList rows);
		IRowList GetFirst();
		int GetCount();
		void Clear();
	}

	/// <summary>
	/// File operations take a directory and a name separately, while directory operations take one
	/// path. OpenRead has a create flag and OpenWrite an append flag.
	/// </summary>
	internal interface IStorageProvider
	{
		Stream OpenRead(string directory, string name, bool create);
		Stream OpenWrite(string directory, string name, bool append);
		void Delete(string directory, string name);
		void CreateDirectory(string path);
		void DeleteDirectory(string path);
		string GetFullPath(string path);
		long GetLength(string path);
	}

	internal interface IErrorSink
	{
		void ReportError(Exception error);
		void ReportError(string message);
		void ReportWarning(string message, string detail);
	}

	internal interface IThreadHandler : IStatementHandler
	{
		void WriteResponse(RequestContext context);
		void SetError(RequestContext context, DataConnectionException error);
		void ResolveOperation(RequestContext context);
	}

	/// <summary>
	/// Extends IStorageProvider with copy, move, create and touch, keeping the same split of
	/// directory and name.
	/// </summary>
	internal interface IFileStorage : IStorageProvider
	{
		void CopyFile(string directory, string source, string target);
		void CreateFile(string directory, string name);
		void TouchFile(string directory, string name);
		dXl[] ListEntries(string directory, string pattern, string filter);
		bool FileExists(string directory, string name);
		string GetFilePath(string directory, string name);
		string GetParent(string path);
		void MoveFile(string directory, string source, string target);
	}

	internal interface IOptionMatcher
	{
		bool Matches(FileSystemEntry entry, string pattern);
	}

	internal interface IResolver
	{
		string Resolve(IValueTable values, string[] names);
		string GetName();
	}

	internal interface IExpressionFormatter
	{
		string Format(IValueTable values, string[] names);
		string FormatValues(IValueTable values);
		string GetPrefix();
		string GetSuffix();
	}

	/// <summary>
	/// Evaluate is overloaded by how inputs arrive: parallel name and value arrays, an IValueTable
	/// with names, or a single input string with names.
	/// </summary>
	internal interface IScriptRegistry
	{
		void Load(string name);
		void Register(string name, string kind, string body);
		string Evaluate(string name, string[] names, string[] values);
		string Evaluate(string name, IValueTable values, string[] names);
		string Evaluate(string name, string input, string[] names);
		IValueTable GetTable(string name);
		void SetTable(string name, IValueTable values);
	}

	/// <summary>
	/// Implementers supply the full ICryptoTransform block-transform surface plus explicit getting
	/// and setting of the IV.
	/// </summary>
	internal interface ICryptoBlockTransform : ICryptoTransform, IDisposable
	{
		byte[] GetIV();
		void SetIV(byte[] iv);
	}

	/// <summary>
	/// Tree node for query records, with a parent and child array. Evaluate and EvaluateGroup
	/// compute a comparable from a row list, and SetResult and GetResult store a computed
	/// comparable on the node. Index and ordinal are set separately, and GetColumnInfo takes a
	/// level and an index like the planner members do. It inherits IFieldInspector, so every record
	/// node can also inspect and test values.
	/// </summary>
	internal interface IRecordNode : IFieldInspector
	{
		string GetName();
		IRecordNode GetParent();
		void Link(IRecordRow left, IRecordRow right);
		ObjectList2<IRecordRow> GetRows();
		bool IsAggregate();
		bool IsTerminal();
		bool ShouldDefer();
		bool HasTableAlias();
		bool IsConstant();
		bool IsNullable();
		bool IsHidden();
		bool IsResolved();
		void SetRowMap(IRowMap rowMap);
		string GetAlias();
		string GetTableAlias();
		int GetIndex();
		void SetIndex(int index);
		int GetOrdinal();
		void SetOrdinal(int ordinal);
		ColumnInfo GetColumnInfo(int level, int index);
		void ApplyFilter(ISqlPlanner planner);
		IRowComparable Evaluate(IRowList row);
		IRowComparable EvaluateGroup(IRowList row);
		IRecordNode[] GetChildren();
		bool Matches(IRecordNode other);
		void SetResult(IRowComparable result);
		IRowComparable GetResult();
	}

	internal interface IFieldInspector
	{
		void Inspect(object value);
		bool Contains(object value);
		bool Contains(ObjectList2<object> values);
	}

	/// <summary>
	/// Combines IRecordNode and IRowComparable, so a row can sit in the record tree and also be
	/// compared or stored as a row value.
	/// </summary>
	internal interface IRecordRow : IRecordNode, IRowComparable
	{
		bool IsNew();
		bool IsDeleted();
	}

	/// <summary>
	/// Base value contract for rows: an untyped object with set and append, a null test, ordering
	/// through an int CompareTo, and size and type id accessors.
	/// </summary>
	internal interface IRowComparable
	{
		object GetObject();
		void SetObject(object value);
		void AppendObject(object value);
		bool IsNull();
		int CompareTo(IRowComparable other);
		int GetTypeId();
		int GetSize();
	}

	/// <summary>
	/// A record row that loads from a row list at an index with an append flag. IsLoaded and
	/// IsComplete report progress, and GetCurrentRow returns the row list being held.
	/// </summary>
	internal interface IRowGrid : IRecordRow
	{
		void Load(IRowList row, int index, bool append);
		bool IsLoaded();
		bool IsComplete();
		IRowList GetCurrentRow();
	}

	/// <summary>
	/// Takes the error first and the context second; the bool result lets a caller branch on a
	/// DataConnectionException for a request.
	/// </summary>
	internal delegate bool ItemPredicate(DataConnectionException error, RequestContext context);

	/// <summary>
	/// Execute and Call form overload ladders in which each form adds one more argument: input
	/// table, value setter, output table, parameter table. Query returns an array of value tables,
	/// and Enumerate returns a sequence. Most of these overloads also accept an IKeyProvider in
	/// place of the name. Strings are read and written by name, with an optional index for
	/// multi-valued names.
	/// </summary>
	internal interface IScriptContext
	{
		IValueTable GetInput();
		IValueTable GetOutput();
		IValueTable GetParameters();
		int GetInt(string name);
		string GetString(string name);
		string GetString(string name, int index);
		void SetString(string name, string value);
		void SetString(string name, string value, int index);
		void Remove(string name);
		IValueTable GetVariables();
		void Clear();
		void AppendString(string name, string value);
		string Expand(string text);
		void Execute(string name);
		void Execute(string name, IValueTable input);
		void Execute(string name, IValueTable input, IValueSetter setter);
		void Execute(string name, IValueTable input, IValueSetter setter, IValueTable output);
		void Execute(string name, IValueTable input, IValueSetter setter, IValueTable output, IValueTable parameters);
		void Call(string name);
		void Call(string name, IValueTable input);
		void Call(string name, IValueTable input, IValueSetter setter);
		void Call(string name, IValueTable input, IValueSetter setter, IValueTable output);
		void Call(string name, IValueTable input, IValueSetter setter, IValueTable output, IValueTable parameters);
		IValueTable[] Query(string name, IValueTable input);
		IValueTable[] Query(string name, IValueTable input, IValueTable output);
		object Evaluate(string expression);
		void Execute(IKeyProvider provider);
		void Execute(IKeyProvider provider, IValueTable input);
		void Execute(IKeyProvider provider, IValueTable input, IValueSetter setter);
		void Execute(IKeyProvider provider, IValueTable input, IValueSetter setter, IValueTable output);
		IValueTable[] Query(IKeyProvider provider, IValueTable input);
		IValueTable[] Query(IKeyProvider provider, IValueTable input, IValueTable output);
		object GetObject(string name);
		void SetObject(string name, object value);
		IExpressionEnumerable Enumerate(IKeyProvider provider, IValueTable input);
		IExpressionEnumerable Enumerate(string name, IValueTable input);
	}

	internal delegate void ItemAction(RequestContext context);

	/// <summary>
	/// Extends IDataAccess. GetWrappedAccess hands back an IDataAccess, so a data source can sit in
	/// front of another access object.
	/// </summary>
	internal interface IDataSource : IDataAccess
	{
		IRowSet CreateNode(SqlStatement statement, SqlTable table, JoinType joinType);
		IResultSet ExecuteSelect(SqlQueryStatement statement, QueryParameterCollection parameters, int level, IFilterSet filters, SqlTable table);
		IDataConnection GetConnection();
		IDataAccess GetWrappedAccess();
		void LogQuery(string query);
	}

	/// <summary>
	/// A record row bound to a table and column. GetExpression and GetSourceExpression give two
	/// possibly different expressions, and Resolve returns the reference matched at a level for a
	/// match kind. AppendTo writes the column into a SQL text builder and returns the builder.
	/// </summary>
	internal interface IColumnRef : IRecordRow
	{
		SqlTable GetTable();
		void SetTable(SqlTable table);
		string GetColumnName();
		SqlExpression GetExpression();
		SqlExpression GetSourceExpression();
		bool IsComputed();
		void SetPosition(int position);
		int GetPosition();
		void SetColumnInfo(int index, ColumnInfo column);
		void SetSource(IRecordNode source);
		void SetReference(IColumnRef reference);
		IColumnRef Resolve(int level, TableNames.Qz.QC kind);
		int GetLevel();
		TableNames.Qz.QC GetMatchKind();
		SqlTextBuilder AppendTo(SqlTextBuilder builder);
	}

	internal interface IVisitable<T>
	{
		void Accept<TResult>(IAccumulator<TResult, T> accumulator);
		IVisitable<T> Copy();
	}

	/// <summary>
	/// OnDataChunk here passes the array with an offset and length, so only that window of data is
	/// the chunk.
	/// </summary>
	internal interface IStreamEmitter
	{
		void OnStatusChanged(int code, string description);
		void OnHeaderReceived(string name, int index, string value);
		void OnResponseComplete(int code, string description);
		void OnError(int code, string message);
		void OnRequestLine(string method, string url);
		void OnAuthenticate(int level, string message, string detail);
		void OnCheckAuth(string scheme, bool[] accept);
		void OnCookieSet(string name, string value, string domain, string path, string expires, bool secure);
		void OnRequestSent(byte[] data, string name, string type, string value, bool[] cancel);
		void OnText(string text);
		void OnStatusCode(int code);
		void OnProgress(int percent);
		void OnRedirect(string location, int code, string description);
		void OnDataChunk(int index, byte[] data, int offset, int length);
	}

	internal interface IStatementVisitor
	{
		void Visit(ScriptNode node);
	}

	internal interface IRequestHandler
	{
		void SetSuffix(string suffix);
		void LoadCachedFeed(RequestContext context, bool refresh);
		OperationInfo GetInfo(RequestContext context);
	}

	internal interface IDocumentWriter
	{
		void Execute(RequestContext context);
		void Emit(Emitter emitter);
		string GetKeyword();
	}

	/// <summary>
	/// Cursor with MoveNext and MovePrevious; Reset takes a full flag choosing how much to reset.
	/// </summary>
	internal interface ISelectOptions
	{
		void Reset(bool full);
		bool MoveNext();
		bool MovePrevious();
		string GetString(string name);
		SqlColumnDefinition GetColumnDefinition(SqlColumn column);
		bool IsCrossApply(SqlCrossApply crossApply);
	}

	internal interface IColumnDescriptor
	{
		string GetName();
		SettingsParser.EH GetKind();
		ColumnInfo GetColumnInfo();
		ObjectList2<string> GetAliases();
		void SetName(string name);
		void SetKind(SettingsParser.EH kind);
		void SetColumnInfo(ColumnInfo column);
		void SetAliases(ObjectList2<string> aliases);
	}

	internal interface ILineWriter
	{
		void WriteError(int code, string message);
		void WriteLine(string text);
		void WriteWarning(string text);
		void WriteInfo(string text);
		void WriteDebug(string text);
		void WriteTrace(string text);
	}

	internal interface ITableJoinMatcher
	{
		bool Matches(SqlTable left, SqlTable right);
	}

	internal interface IColumnMatcher
	{
		bool Matches(SqlColumn left, SqlColumn right);
	}

	internal interface IColumnExpressionProvider
	{
		SqlExpression GetExpression(SqlColumn column);
		bool HasExpression(SqlColumn column);
	}

	internal interface IDataWriter
	{
		void Write(byte[] data, string name, string type, string value, int offset, int length);
		void Write(byte[] data, string name, string type, string value, bool final);
		void Write(string name, int code, string value, int flags);
		void Write(int code, string message);
		void Write(string message);
	}

	/// <summary>
	/// Writes primitive values and raw byte windows. FlushPendingThenWrite names its own order:
	/// pending output goes first, then the header. CloseSegment and FinishWrapped end output at two
	/// different levels.
	/// </summary>
	internal interface IEncoderSink
	{
		void WriteShort(int value);
		void SetFlushEnabled(bool enabled);
		void FlushPendingThenWrite(EntryHeader header);
		void ResetStream();
		void SetLeaveOpen(bool leaveOpen);
		void WriteBytes(byte[] buffer, int offset, int count);
		void WriteInt(int value);
		void CloseSegment();
		void FinishWrapped();
		void WriteString(string value);
		void WriteLong(long value);
	}

	/// <summary>
	/// Composes the byte-source and stream-provider contracts with another interface, so
	/// implementers expose the same data both as a byte array and as a reader.
	/// </summary>
	internal interface IReadableStream : nHw, IByteSource, IStreamProvider
	{
		nHr GetReader();
	}

	internal interface IByteStream : ISeekableStream, nHt, IByteSource, IStreamProvider
	{
		nHr GetFirst();
		nHr GetLast();
		nHr GetCurrent();
		nHr GetPrevious();
		nHr GetNext();
		nHr GetRoot();
	}

	/// <summary>
	/// TryWriteString returns a bool next to the void WriteString, so callers that cannot tolerate
	/// a failure can test it instead. IsClosed reports whether Close has taken effect.
	/// </summary>
	internal interface IBufferWriter
	{
		void SetAutoFlush(bool autoFlush);
		void Write(byte[] buffer, int offset, int count);
		void WriteByte(int value);
		void Flush();
		void Close();
		void WriteString(string value);
		bool TryWriteString(string value);
		void Reset();
		bool IsClosed();
	}

	internal interface IByteSource
	{
		byte[] GetBytes();
	}

	internal interface ISeekableStream : nHt, IByteSource, IStreamProvider
	{
		nHr GetSeeker();
	}

	internal interface IStreamProvider
	{
		nHr GetStream();
	}

	internal interface IScriptHost
	{
		void Attach(IScriptContext context);
		void Load(ObjectList2<IValueTable> tables);
	}

	/// <summary>
	/// Getter/setter pairs for output formatting. IsStrict and IsOpen have no setter here, so they
	/// report state that other members set.
	/// </summary>
	internal interface IWriterOptions
	{
		void SetEncoding(string encoding);
		string GetEncoding();
		void SetIndent(int indent);
		int GetIndent();
		void SetLineLength(int length);
		int GetLineLength();
		void SetDepth(int depth);
		int GetDepth();
		void SetPretty(bool pretty);
		bool IsPretty();
		bool IsStrict();
		bool IsOpen();
		void SetFormat(nJK format);
		nJK GetFormat();
	}

	internal interface IFileWriter
	{
		void WriteText(string text);
		void WriteData(byte[] data, string name, string type, string value, bool[] cancel);
	}

	internal interface IContextListener
	{
		void OnEnter(IScriptContext context);
		void OnLeave(IScriptContext context);
	}

	/// <summary>
	/// Inherits WriteText and WriteData from IFileWriter; WriteData's bool array lets the handler
	/// set an element that the caller then sees.
	/// </summary>
	internal interface IEmitter : IFileWriter
	{
		void OnStatus(int code, string description);
		void OnHeader(string name, int index, string value);
		void OnComplete(int code, string description);
		void OnProgress(int percent);
		void OnError(int code, string message);
		void OnRequest(string method, string url);
		void OnAuthenticate(int level, string message, string detail);
		void OnCheckAuth(string scheme, bool[] accept);
		void OnCookie(string name, string value, string domain, string path, string expires, bool secure);
		void OnRedirect(string location, int code, string description);
		void OnStatusCode(int code);
		void OnDataChunk(int index, long position, int length, byte[] data);
	}

	/// <summary>
	/// A byte sink that holds a reference to the next sink, so sinks can be chained and bytes
	/// passed along.
	/// </summary>
	internal interface IChainedNav : IByteSink
	{
		void SetNext(IByteSink next);
	}

	internal interface IBytesWriter
	{
		void Write(byte[] buffer, int offset, int count);
	}

	/// <summary>
	/// Same notifications as IStreamWriter without OnRowWithNulls and OnMessage, plus WriteText and
	/// WriteData inherited from IFileWriter.
	/// </summary>
	internal interface IWriterStream : IFileWriter
	{
		void OnNotice(int code, string message);
		void OnProgress(string name, int percent, string message);
		void OnBinaryData(byte[] data, bool final);
		void OnDisconnected(int code, string message);
		void OnWarning(int code, string message);
		void OnReady();
	}

	internal interface IStringWriter : wG
	{
		void Write(int code, string[] values);
	}

	internal interface IBlockReader
	{
		bool TryWrite(byte[] buffer, int offset, int count);
	}

	internal interface IDataHandler
	{
		void Initialize(IScriptContext context);
		void Handle(ObjectList2<IValueTable> tables);
	}

	/// <summary>
	/// Decode returns an int result for a buffer window. Encode takes a separate output offset and
	/// flags. SetFinal marks the last block before Finish, and SetKey and Reset manage codec state.
	/// </summary>
	internal interface IStreamCodec
	{
		int Decode(byte[] buffer, int offset, int count);
		void Encode(byte[] buffer, int offset, int count, int outputOffset, int flags);
		void SetKey(byte[] key);
		void SetError(ArchiveException error);
		void Reset();
		void SetFinal(bool final);
		void Finish();
	}

	/// <summary>
	/// Connection settings as getter/setter pairs, action methods such as Connect, Send and
	/// Shutdown, and On* callbacks, all on one contract. Send has three overloads adding offset,
	/// count and flags in turn.
	/// </summary>
	internal interface IFlagsAccessor
	{
		object GetTag();
		void SetTag(object tag);
		string GetName();
		void SetName(string name);
		int GetPort();
		void SetPort(int port);
		string GetHost();
		void SetHost(string host);
		int GetTimeout();
		void SetTimeout(int timeout);
		bool IsConnected();
		bool GetKeepAlive();
		void SetKeepAlive(bool keepAlive);
		bool GetLinger();
		void SetLinger(bool linger);
		long GetBytesSent();
		void SetBytesSent(long bytesSent);
		bool GetNoDelay();
		void SetNoDelay(bool noDelay);
		bool GetReuseAddress();
		void SetReuseAddress(bool reuseAddress);
		bool GetBlocking();
		void SetBlocking(bool blocking);
		int GetSendBufferSize();
		void SetSendBufferSize(int size);
		bool GetSecure();
		void SetSecure(bool secure);
		int GetReceiveBufferSize();
		void SetReceiveBufferSize(int size);
		bool GetAcceptData();
		void SetAcceptData(bool acceptData);
		bool GetIPv6();
		void SetIPv6(bool ipv6);
		int GetLocalPort();
		void SetLocalPort(int port);
		bool GetDelayed();
		void SetDelayed(bool delayed);
		bool GetFirewall();
		void SetFirewall(bool firewall);
		bool GetAutoClose();
		void SetAutoClose(bool autoClose);
		int GetMaxLineLength();
		void SetMaxLineLength(int length);
		int GetKeepAliveTime();
		void SetKeepAliveTime(int time);
		int GetKeepAliveInterval();
		void SetKeepAliveInterval(int interval);
		int GetTtl();
		void SetTtl(int ttl);
		byte[] GetEol();
		void SetEol(byte[] eol);
		int GetLineMode();
		void SetLineMode(int mode);
		bool GetReadyToSend();
		void SetReadyToSend(bool ready);
		bool GetAbort();
		void SetAbort(bool abort);
		bool GetUseProxy();
		void SetUseProxy(bool useProxy);
		bool GetConnecting();
		void SetConnecting(bool connecting);
		bool GetClosed();
		void SetClosed(bool closed);
		void Connect();
		void Disconnect(bool force);
		void Shutdown(bool send, bool receive);
		void Send(byte[] data);
		void Send(byte[] buffer, int offset, int count);
		void Send(byte[] buffer, int offset, int count, int flags);
		int GetBytesPending();
		void Receive(byte[] buffer);
		void Interrupt();
		void SetFirewallSettings(nou settings);
		nou GetFirewallSettings();
		void DoEvents();
		void OnError(ArchiveException error);
		void OnDisconnected(ArchiveException error);
		void OnDataIn(byte[] data, bool final);
		void OnConnected(ArchiveException error);
		void OnReadyToSend();
		void OnBinaryData(int kind, byte[] data);
	}

	internal interface IByteSink
	{
		void WriteBytes(byte[] buffer, int offset, int count);
	}

	internal interface IOutputWriter
	{
		void OnCertificateData(byte[] data, string subject, string issuer, string serial, int offset, int length);
		void AddCertificate(byte[] data, string subject, string issuer, string serial, bool accept);
		void OnTrace(int level, string message);
		void OnCertificateStatus(string subject, int code, string description, int flags);
		void OnMessageText(string text);
	}

	internal interface IByteReader
	{
		void Append(byte[] buffer, int offset, int count);
		byte[] ToArray();
		long GetLength();
	}

	internal interface IHasNode
	{
		nee GetNode();
	}

	internal interface ITreeReader : nHt, IByteSource, IHasNode
	{
		nHr GetTree();
	}

	internal interface INodeReader : IHasChildren, nHt, IByteSource
	{
		nHr GetNodeReader();
	}

	internal interface IHasChildren
	{
		INodeFactory GetFactory();
	}

	internal interface INodeSource : IHasChildren, nHw, IByteSource
	{
		nHr GetSource();
	}

	internal interface INodeFactory
	{
		nHr CreateElement();
		nHr CreateText();
		nHr CreateComment();
	}

	internal interface ISizeProvider
	{
		int GetSize();
	}

	internal interface IChunkNodeReader : nHw, IByteSource, IHasNode
	{
		neH GetChunk();
	}

	/// <summary>
	/// Execute maps one IResult to another with a final flag. GetRequest returns the cursor state
	/// the transformer serves, and WaitForGate and Stop control a running transform.
	/// </summary>
	internal interface ITransformer
	{
		IResult Execute(IResult input, bool final);
		string GetError();
		ICursorState GetRequest();
		void WaitForGate();
		void Stop();
	}

	/// <summary>
	/// Bind attaches an ICursorState before RunSynchronous. GetHandler returns the ITransformer
	/// whose own GetRequest returns the same state type, so cursor and handler reach each other.
	/// </summary>
	internal interface IChainCursor
	{
		void Bind(ICursorState state);
		void RunSynchronous();
		ITransformer GetHandler();
	}

	internal interface ICursorState
	{
		DataReaderOptions GetKind();
		bool IsAsync();
		bool ShouldSendOutput();
	}

	internal interface ICipher
	{
		byte[] Encrypt(string algorithm, string key, byte[] data, string iv);
	}

	internal interface IStateHandler
	{
		void Write(SqlTextBuilder builder);
		void Write(SqlTextBuilder builder, string prefix);
	}

	internal interface IDirectoryListing
	{
		string[] GetEntries();
		bool IsComplete();
	}

	internal interface ILengthProvider
	{
		long GetLength();
	}

	/// <summary>
	/// Same severity levels as ILineWriter without the plain WriteLine; only the error level
	/// carries a numeric code.
	/// </summary>
	internal interface IMessageWriter
	{
		void WriteInfo(string message);
		void WriteWarning(string message);
		void WriteError(int code, string message);
		void WriteDebug(string message);
		void WriteTrace(string message);
	}
}
