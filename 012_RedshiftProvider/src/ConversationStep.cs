/*
 * Drives a request/response conversation with a database backend and turns requests and batched
 * statements into length-prefixed wire messages. A ConversationStep subclass is started with a
 * request, yields a first ProtocolMessage, and ProcessMessages then repeats a cycle: collect
 * follow-up messages through ResolveMessage, write them in one socket write, read one
 * BackendMessage, let ShouldStop release the caller's gate, and ask HandleResponse for the next
 * message. A handler returning ProtocolMessage.Empty means "send nothing, read another response";
 * null ends the conversation. The batch classes gather parameter rows per statement and run them
 * through statement builders. PacketWriter and ProtocolMessage supply the big-endian framing used
 * by every concrete message.
 */
using System;
using System.Linq;
using EvdeFen.Sql;

namespace RedshiftProvider
{
	/// <summary>
	/// Base of every conversation step. Start must run first because it stores the request, writer
	/// and output flag that every other member reads; the step is then driven by ProcessMessages
	/// and the completion methods.
	/// </summary>
	internal abstract class ConversationStep<TRequest> : IResult where TRequest : ProtocolRequest {
		private TRequest request; 
		private BufferedPacketWriter writer;
		private bool sendOutput;

		/// <summary>
		/// Maps the response to the message just sent onto the next message: a real message is
		/// sent, Empty only triggers another read, and null ends ProcessMessages.
		/// </summary>
		protected internal abstract ProtocolMessage HandleResponse22222(TRequest request, ProtocolMessage sent, BackendMessage response);
		protected internal abstract ProtocolMessage CreateInitialMessage22222(TRequest request);
		
		#region "Public members"
		
		/// <summary>
		/// Returns the writer stored by Start, or null before Start; subclasses reach it here
		/// because the field is private.
		/// </summary>
		public BufferedPacketWriter GetSettings() {
			BufferedPacketWriter result = writer;
			return result;
		}
		
		#endregion "Public members"
		
		/// <summary>
		/// Each outer pass sends a chain of messages and reads exactly one response, except when
		/// the chain ends in a marker or cancel message. The loop ends when HandleNext returns
		/// null.
		/// </summary>
		internal void ProcessMessages (ProtocolMessage first, BufferedPacketWriter input, ProtocolHandler<TRequest>.CompletionGate gate) {
			ProtocolMessage current = first;
			
			while (current != null) {
				this.pending.Add(current);
				ProtocolMessage next;
				// Follow-up messages are resolved from the message just added, so A → B → C all go
				// into pending and leave in a single write.
				next = ResolveNext(current);
				
				while (next != null) {
					current = next;
					this.pending.Add(current);
					next = ResolveNext(current);
				}

				// Clearing right after the send keeps pending empty between passes; otherwise
				// earlier messages would be written again with the next chain.
				this.SendMessages(this.pending);
				this.pending.Clear();
				
				// Only the last message of the chain is tested. Marker and cancel messages get no
				// reply, so reading here would block on the socket.
				if ((current is MarkerCommand) || (current is CancelRequestMessage))
					break;

				BackendMessage response = ReadResponse(input);
				// The gate is checked before HandleNext, so a waiting caller can go on as soon as
				// a stopping response such as a command completion is seen, even though reading
				// continues.
				this.CheckStop(response, gate);
				current = this.HandleNext(current, response);
			}
		}
		
		private ProtocolMessage ResolveNext (ProtocolMessage message) {
			ProtocolMessage result = this.ResolveMessage (request, message);
			return result;
		}

		private ProtocolMessage HandleNext(ProtocolMessage sent, BackendMessage response)
		{
			ProtocolMessage result = HandleResponse22222(request, sent, response);
			return result;
		}

		private void CheckStop(BackendMessage response, ProtocolHandler<TRequest>.CompletionGate gate)
		{
			if (this.ShouldStop22222(request, response))
			{
				gate.Release();
			}
		}

		/// <summary>
		/// Concatenates the payloads of all messages into the reused buffer and writes them in one
		/// socket call; i is the running byte count.
		/// </summary>
		private void SendMessages(ItemList<ProtocolMessage> messages)
		{
			int i = 0;
			foreach (ProtocolMessage message in messages) 
			{
				// Messages coded Unknown, such as ProtocolMessage.Empty, are skipped before
				// Prepare and GetPayload, so their null payload is never copied. A chain of only
				// such messages results in a write of 0 bytes.
				if (message.GetTypeCode().IsSameAs(ColumnTypeCode.Unknown))
					continue;
				message.Prepare(null, this.request);
				byte[] tmp = message.GetPayload();
				int NewSize = i + tmp.Length;
				// The buffer doubles past the needed size: with 100 bytes held and 30 used, a
				// 90-byte payload needs 120, so a 240-byte buffer is made and the 30 existing
				// bytes are copied over.
				if (NewSize > buffer.Length) {
					byte[] NewBuffer = new byte[NewSize*2];
					SystemHelper.CopyArray (this.buffer, 0, NewBuffer, 0, i);
					this.buffer = NewBuffer;
				}
				SystemHelper.CopyArray (tmp, 0, this.buffer, i, tmp.Length);
				i = NewSize;
			}
			this.request.GetConnection().GetSocket().Write(this.buffer, 0, i);
		}
		
		private BackendMessage ReadResponse(BufferedPacketWriter input)
		{
			BackendMessage result = BackendMessage.ReadResponse(this.request, input);
			return result;
		}
		
		private void Initialize ()
		{
			this.OnInitialize22222 (this.request);
		}
		
		/// <summary>
		/// sendOutput is true only when both the argument and request.ShouldSendOutput() are true.
		/// OnInitialize runs before the first message is built, so a subclass can log or set up
		/// state first.
		/// </summary>
		internal ProtocolMessage Start(TRequest request, BufferedPacketWriter writer, bool sendOutput) {
			this.request = request;
			this.writer = writer;
			this.sendOutput = sendOutput && request.ShouldSendOutput();
			this.Initialize();
			ProtocolMessage result = this.CreateInitialMessage22222(request);
			return result;
		}
		
		internal bool IsFinished() {
			bool result = this.CheckFinished22222(this.request);
			return result;
		}
		
		/// <summary>
		/// Stores the subclass's completion message; for a false argument, or when output is off,
		/// the subclass is asked with finished set to false.
		/// </summary>
		internal void PrepareCompletion(bool finished) {
			this.pendingCompletion = this.CompleteResult22222(this.request, finished && this.sendOutput);
		}
		
		/// <summary>
		/// One-shot: the stored message passes through TransformResponse and the field is cleared
		/// in finally, so a second call hands null to TransformResponse.
		/// </summary>
		internal ProtocolMessage TakeCompletion() {
			try {
				return this.TransformResponse(this.request, this.pendingCompletion);
			} finally {
				this.pendingCompletion = null;
			}
		}
		
		internal bool HasCompletion() {
			bool result = this.pendingCompletion != null;
			return result;
		}
		
		#region "Protected members"
		protected internal virtual void OnInitialize22222 (TRequest request) {}
		protected internal virtual bool ShouldStop22222 (TRequest request, BackendMessage response) {
			bool result = false;
			return result;
		}
		/// <summary>
		/// Default: no follow-up message, so a chain holds only the message passed in.
		/// </summary>
		protected internal virtual ProtocolMessage ResolveMessage (TRequest request, ProtocolMessage sent) {
			ProtocolMessage result = null;
			return result;
		}
		protected internal virtual ProtocolMessage CompleteResult22222 (TRequest request, bool finished) {
			ProtocolMessage result = null;
			return result;
		}
		/// <summary>
		/// Default returns the pending completion unchanged; subclasses may rewrite it before it is
		/// handed out.
		/// </summary>
		protected internal virtual ProtocolMessage TransformResponse (TRequest request, ProtocolMessage message) {
			ProtocolMessage result = message;
			return result;
		}
		protected internal virtual bool CheckFinished22222 (TRequest request) {
			bool result = false;
			return result;
		}
		#endregion "Protected members"
		
		
		#region "Private variables"
		private ProtocolMessage pendingCompletion = null;
		/// <summary>
		/// Reused send buffer; it grows in SendMessages and is never shrunk, so it keeps the size
		/// of the largest chain sent.
		/// </summary>
		private byte[] buffer = new byte[100];
		/// <summary>
		/// Messages collected for the current write; emptied after every send.
		/// </summary>
		private ItemList<ProtocolMessage> pending = new ItemList<ProtocolMessage>();
		#endregion "Private variables"
	}

	/// <summary>
	/// Opens a session or, for a SizedQueryRequest, sends a cancel message instead. During startup
	/// it records backend key values and server parameters into the request's output list.
	/// </summary>
	internal sealed class StartupStep : ConversationStep<QueryRequest> {
		private int processId;
		private int secretKey;
		private ItemList<string[]> parameters;
		private bool isCancel;

		protected internal override ProtocolMessage CreateInitialMessage22222(QueryRequest request)
		{
			this.parameters = request.GetOutput();
			// A SizedQueryRequest switches the whole step into cancel mode; ProcessMessages stops
			// after sending the cancel message, so no response is read in that mode.
			this.isCancel = (request is SizedQueryRequest);
			ProtocolMessage message = (!(this.isCancel))
				? new StartupMessage()
				: (ProtocolMessage) new CancelRequestMessage(((SizedQueryRequest) request).GetFirstRow(), ((SizedQueryRequest) request).GetConnection());
			return message;
		}

		protected internal override ProtocolMessage HandleResponse22222(QueryRequest request, ProtocolMessage sent, BackendMessage response)
		{
			// A Range response is treated as authentication. When it reports success, no branch
			// returns and the code falls through to the final Empty, so reading continues.
			if (response.GetTypeCode().IsSameAs(TypeCategory.Range))
			{
				if (!((AuthenticationMessage)response).IsOk()) 
				{
					AuthenticationMessage auth = (AuthenticationMessage) response;
					if (auth.IsCleartextRequired ())
					{
						return new PasswordMessage();
					}
					else if (auth.IsMd5Required ())
					{
						// This branch replies with the payload the authentication message itself
						// carries, sent as a raw command.
						return new RawPayloadCommand (auth.GetPayload2());
					}
					else
					{
						throw new System.Exception ("Not supported authorization method");
					}
				}
			} else if (response.GetTypeCode().IsSameAs(TypeCategory.Key)) {
				// The two key values are kept in fields and also copied into the request through
				// SetParamCount and SetBatchSize.
				this.processId = ((BackendKeyDataMessage) response).GetProcessId();
				this.secretKey = ((BackendKeyDataMessage) response).GetSecretKey();
				request.SetParamCount (this.processId);
				request.SetBatchSize (this.secretKey);
			} else if (response.GetTypeCode().IsSameAs(TypeCategory.Simple)) {
				string param = ((ParameterStatusMessage) response).GetName ();
				string val = ((ParameterStatusMessage) response).GetValue();
				// Case-insensitive: a server "TimeZone" parameter is stored as "servertimezone";
				// every other name is kept as sent.
				if (StringHelper.EqualsIgnoreCase (param, "timezone")) {
					param = "servertimezone";
				}
				this.parameters.Add (new string[]{param, val});
			} else if (response.GetTypeCode().IsSameAs(TypeCategory.Zone))
			{
				// A Zone response ends the startup conversation.
				return null;
			}
			// Any other response keeps reading in normal mode; in cancel mode null ends the loop.
			ProtocolMessage next = this.isCancel ? null : ProtocolMessage.Empty;
			return next;
		}
	}

	/// <summary>
	/// Asks the server for a secure channel and switches the socket over when it agrees; the writer
	/// is marked finished before the request is built.
	/// </summary>
	internal sealed class AuthenticationStep : ConversationStep<QueryRequest>
	{
		protected internal override ProtocolMessage HandleResponse22222(QueryRequest request, ProtocolMessage sent, BackendMessage response)
		{
			ProtocolMessage next = null;
			// Either throws or starts SSL on the socket; every path returns null, so the
			// conversation ends after this single response.
			if (response is SslResponseMessage) {
				if (!((SslResponseMessage) response).AcceptsSsl ()) {
					throw new System.Exception("Server declined secure connection");
				}
				request.GetConnection().GetSocket().StartSsl();
				string tmp = request.GetConnection().GetSocket().GetSslStatus();
			}
			return next;
		}

		protected internal override ProtocolMessage CreateInitialMessage22222(QueryRequest request) 
		{
			this.GetSettings().MarkFinished();
			ProtocolMessage result = new SslRequestMessage();
			return result;
		}
	}

	/// <summary>
	/// Sends one MarkerCommand and nothing more: ProcessMessages breaks after a marker without
	/// reading, so HandleResponse and ResolveMessage return null in case they are reached.
	/// </summary>
	internal sealed class CompletionStep : ConversationStep<SimpleRequest> {
		protected internal override ProtocolMessage HandleResponse22222(SimpleRequest request, ProtocolMessage sent, BackendMessage response)
		{
				return null;
		}

		protected internal override ProtocolMessage ResolveMessage (SimpleRequest request, ProtocolMessage sent)
		{
			return null;
		}

		protected internal override ProtocolMessage CreateInitialMessage22222(SimpleRequest request) 
		{
			ProtocolMessage result = new MarkerCommand();
			return result;
		}
	}

	/// <summary>
	/// Runs a text command and consumes its result stream, adding rows, columns and completion data
	/// to the request's output and releasing the gate on completion, suspension or a clean ready
	/// state.
	/// </summary>
	internal class QueryStep<TRequest> : ConversationStep<TRequest> where TRequest : CommandRequest {
		/// <summary>
		/// Counts every data row received, including rows dropped by the rows-flag rule below; it
		/// drives the every-1000-rows completion.
		/// </summary>
		private int rowCount = 0;
		
		protected internal virtual ProtocolMessage CreateQueryMessage (TRequest request) {
			ProtocolMessage result = new TextCommand(request.Dispatch());
			return result;
		}
		
		protected internal override void OnInitialize22222 (TRequest request) {
			string val = request.Dispatch();
			request.GetConnection().LogMessage("Query to send: {0}", 3, new object[] { val });
		}
		
		protected internal override ProtocolMessage CreateInitialMessage22222(TRequest request) {
			// When a completion is pending from an earlier run, that message is resumed instead of
			// building the command again; Empty is skipped on send, so reading simply continues.
			ProtocolMessage message = this.HasCompletion() ? this.TakeCompletion() : this.CreateQueryMessage(request);
			return message;
		}
		
		protected internal override ProtocolMessage HandleResponse22222(TRequest request, ProtocolMessage sent, BackendMessage response) {
			ProtocolMessage result;
			// A pending completion ends the current ProcessMessages loop after the response that
			// created it.
			if (this.HasCompletion()) result = null;
			else {
				// These response kinds (row description, data row, notice, error and command
				// completion among them) keep the read loop going; any other kind ends it.
				result = ((response.GetTypeCode().IsSameAs(TypeCategory.Time))
					|| (response.GetTypeCode().IsSameAs(TypeCategory.Domain))
					|| (response.GetTypeCode().IsSameAs(TypeCategory.Numeric))
					|| (response.GetTypeCode().IsSameAs(TypeCategory.NotNull))
					|| (response.GetTypeCode().IsSameAs(TypeCategory.Enumerated))
					|| (response.GetTypeCode().IsSameAs(TypeCategory.ClassKind))
					|| (response.GetTypeCode().IsSameAs(TypeCategory.Input))) ?
					ProtocolMessage.Empty : null;
			}
			return result;
		}

		protected internal override bool ShouldStop22222(TRequest request, BackendMessage response)
		{
			if (response.GetTypeCode().IsSameAs(TypeCategory.ClassKind))
			{
				// Command completion passes the server's command tag to the output and releases
				// the gate.
				request.GetOutput().SetCompletion(((CommandCompleteMessage) response).GetCommandTag(), null);
				return true;
			} else if (response.GetTypeCode().IsSameAs(TypeCategory.Small))
			{
				request.GetOutput().SetCompletion("Suspended", null);
				return true;
			} else if (response.GetTypeCode().IsSameAs(TypeCategory.Enumerated))
			{
				// An error response records the text without releasing the gate; the flag makes
				// the later ready-state response report false too.
				string err_msg = ((ErrorResponseMessage) response).GetErrorText();
				request.GetOutput().SetCompletion(null, err_msg);
				if(request.GetMessages() == null)ProtocolRunner.LogLine(2, request.GetConnection(), err_msg);
				this.hasError = true;
				return false;
			} else if (response.GetTypeCode().IsSameAs(TypeCategory.Zone))
			{
				//ReadyForQuery
				ProtocolMode ti = ((ReadyForQueryMessage) response).GetTransactionStatus();
				request.GetConnection().SetProtocolMode(ti);
				// The connection's mode is updated from the ready state either way; the gate is
				// released here only when no error was seen in this step.
				return !this.hasError;
			} else if (response.GetTypeCode().IsSameAs(TypeCategory.Domain))
			{
				//DataRow
				if (request.IsMetaCommand()) return false;
				// The increment happens before the flag test, so every row is counted. With the
				// rows flag set only row 1 is stored: row 2 gives 2 > 1 and returns false.
				if ((++this.rowCount > 1) && request.HasRowsFlag()) return false;
				ItemList<object> newRow = ((DataRowMessage) response).ReadRows (request.GetEncoding());

				request.GetOutput().AddRow(newRow);
				// Row 1000, 2000 and so on ask for a finished completion; every other row passes
				// false, which clears any stored completion back to null.
				this.PrepareCompletion((this.rowCount % 1000) == 0);
				return true;
			} else if (response.GetTypeCode().IsSameAs(TypeCategory.NotNull))
			{
				string[] info = ((NoticeResponseMessage) response).GetNotice();
				// Formats the first two notice fields as "(code) text" for the log at level 4.
				SqlTextBuilder tmpVar = new SqlTextBuilder("(").Append(info[0]).Append(") ").Append(info[1]);
				ProtocolRunner.LogFormatted(4, request.GetConnection (), "Server notice {0}:", tmpVar.ToString());
			} else if (response.GetTypeCode().IsSameAs(TypeCategory.Time))
			{
				MetaInfo[] info = ((RowDescriptionMessage) response).GetColumns();
				request.GetOutput().SetColumns(info);
				return false;
			}
			return false;
		}

		/// <summary>
		/// The step counts as finished only while a completion message is stored.
		/// </summary>
		protected internal override bool CheckFinished22222 (TRequest request) {
			bool result = this.HasCompletion();
			return result;
		}

		/// <summary>
		/// With finished true the fetched row count is logged, the output is closed with Finish,
		/// and Empty is returned so HasCompletion becomes true.
		/// </summary>
		protected internal override ProtocolMessage CompleteResult22222 (TRequest request, bool finished) {
			ProtocolMessage result;
			if (!finished) {
				result = null;
			} else {
				ProtocolRunner.LogFormatted(4, request.GetConnection(), "Fetched {0} rows", this.rowCount);
				request.GetOutput().Finish();
				result = ProtocolMessage.Empty;
			}
			return result;
		}

		private bool hasError = false;
	}

	/// <summary>
	/// Sends a parameterized query and appends follow-up commands by the type of the message just
	/// queued, so several protocol messages leave in one write.
	/// </summary>
	internal class ExtendedQueryStep : QueryStep<CommandRequest> {
		
		protected internal override ProtocolMessage CreateQueryMessage (CommandRequest request) {
			ProtocolMessage result = new ParameterizedQueryCommand (request.Dispatch(), request.GetParameters(), request.GetHeader(), request.GetTag());
			return result;
		}
		
		protected internal override ProtocolMessage HandleResponse22222(CommandRequest request, ProtocolMessage sent, BackendMessage response) {
			ProtocolMessage result;
			// The two Ordinal responses keep reading; all others fall back to the QueryStep rules.
			bool accepted = (response.GetTypeCode().IsSameAs(TypeCategory.Ordinal1))
				|| (response.GetTypeCode().IsSameAs(TypeCategory.Ordinal2));
			if (accepted)
				result = ProtocolMessage.Empty;
			else
				result = base.HandleResponse22222(request, sent, response);
			return result;
		}

		/// <summary>
		/// Each chained message is chosen by the code of the one before: Pointer adds a
		/// stored-procedure command, Binary a flag-string command, Date a name command, Enumeration
		/// an empty command; anything else ends the chain.
		/// </summary>
		protected internal override ProtocolMessage ResolveMessage (CommandRequest request, ProtocolMessage sent) {
			ProtocolMessage result;
			bool isPointer = sent.GetTypeCode().IsSameAs(ColumnTypeCode.Pointer);
			if (isPointer) {
				result = new StoredProcedureCommand (request.GetHeader (), request.GetTag (), request.GetParameters ());
			} else {
				bool isBinary = sent.GetTypeCode().IsSameAs(ColumnTypeCode.Binary);
				if (isBinary) {
					result = new FlagStringCommand (true, request.GetHeader ());
				} else {
					bool isDate = sent.GetTypeCode().IsSameAs(ColumnTypeCode.Date);
					if(isDate) {
						result = new NameCommand(request.GetHeader());
					} else {
						bool isEnumeration = sent.GetTypeCode().IsSameAs(ColumnTypeCode.Enumeration);
						if(isEnumeration) {
							result = new EmptyCommand();
						} else {
							result = base.ResolveMessage (request, sent);
						}
					}
				}
			}
			return result;
		}
	}

	/// <summary>
	/// Sends a SecondaryFlagCommand with the request's tag, appends an EmptyCommand after a
	/// Composite-coded message, and keeps reading only while Ordinal3 responses arrive.
	/// </summary>
	internal sealed class SyncStep : ConversationStep<CommandRequest> {
		protected internal override ProtocolMessage CreateInitialMessage22222 (CommandRequest request)
		{
			ProtocolMessage result = new SecondaryFlagCommand (false, request.GetTag());
			return result;
		}
		
		protected internal override ProtocolMessage HandleResponse22222(CommandRequest request, ProtocolMessage sent, BackendMessage response)
		{
			ProtocolMessage result;
			// Ordinal3 continues the read loop; any other response ends the conversation.
			if (response.GetTypeCode().IsSameAs(TypeCategory.Ordinal3)) {
				
				result = ProtocolMessage.Empty;
			} else {
				result = null;
			}
			return result;
		}

		protected internal override ProtocolMessage ResolveMessage (CommandRequest request, ProtocolMessage sent)
		{
			ProtocolMessage result;
			if (sent.GetTypeCode().IsSameAs(ColumnTypeCode.Composite)) {
				result = new EmptyCommand();
			} else {
				result = base.ResolveMessage (request, sent);
			}
			return result;
		}
	}

	/// <summary>
	/// Builds a fresh parameterized command on every start instead of the QueryStep path that
	/// checks for a pending completion first, and adds only one follow-up (an EmptyCommand after a
	/// Pointer-coded message).
	/// </summary>
	internal sealed class SimpleQueryStep : QueryStep<CommandRequest> {
		protected internal override ProtocolMessage CreateInitialMessage22222 (CommandRequest request) {
			ProtocolMessage result = new ParameterizedQueryCommand (request.Dispatch(), request.GetParameters(), request.GetHeader(), request.GetTag());
			return result;
		}
		
		protected internal override ProtocolMessage HandleResponse22222(CommandRequest request, ProtocolMessage sent, BackendMessage response)
		{
			ProtocolMessage result;
			// Ordinal1 keeps reading; all other response kinds use the QueryStep rules.
			if (response.GetTypeCode().IsSameAs(TypeCategory.Ordinal1)) {
				result = ProtocolMessage.Empty;
			} else {
				result = base.HandleResponse22222 (request, sent, response);
			}
			return result;
		}

		protected internal override ProtocolMessage ResolveMessage (CommandRequest request, ProtocolMessage sent)
		{
			ProtocolMessage result;
			if (sent.GetTypeCode().IsSameAs(ColumnTypeCode.Pointer)) {
				result = new EmptyCommand();
			} else {
				result = base.ResolveMessage (request, sent);
			}
			return result;
		}
	}

	/// <summary>
	/// Same chaining and response handling as ExtendedQueryStep, but the first message is a
	/// stored-procedure command built from the header, tag and parameters.
	/// </summary>
	internal sealed class BatchQueryStep : ExtendedQueryStep {
		protected internal override ProtocolMessage CreateQueryMessage (CommandRequest request)
		{
			ProtocolMessage result = new StoredProcedureCommand(request.GetHeader(), request.GetTag(), request.GetParameters());
			return result;
		}
	}

	/// <summary>
	/// Streams the request's batches as formatted value lists, one StringListCommand per batch,
	/// followed by a single ResetCommand once GetBatch returns null.
	/// </summary>
	internal sealed class ValuesListStep : QueryStep<BulkInsertRequest> {
		/// <summary>
		/// Together with batchIndex this state is never reset, so an instance walks the batches
		/// once; after the ResetCommand every further call yields null.
		/// </summary>
		private bool finished = false;
		private int batchIndex;
		
		private ProtocolMessage NextBatchMessage(BulkInsertRequest request) 
		{
			if (finished) return null;
			// Batches are read by increasing index starting at 0; the first null marks the end.
			ItemList<object> fields = request.GetBatch (batchIndex);
			if (fields == null) {
				finished = true;
				return new ResetCommand();
			} else {
				++batchIndex;
				ItemList<string> StrData = new ItemList<string>();

				RedshiftConnection2 tmp = request.GetConnection();
				// Quote character, escape text and separator come from the connection, so
				// formatting follows that connection's settings.
				SqlTextBuilder sb = AppendFormattedValues (tmp, new SqlTextBuilder(), fields, tmp.GetIdentifierQuote(), tmp.GetEmptyQuotedString(), tmp.GetSeparator());

				StrData.Add(sb.ToString ());
				return new StringListCommand(StrData);
			}
		}
		
		/// <summary>
		/// Appends the values as a delimited list: a delimiter and a space go before every value
		/// except the first, null becomes the bare word null, and values of simple type are wrapped
		/// in the quote string. For three values a, null, c this gives "a, null, c" with a and c
		/// quoted when simple.
		/// </summary>
		public static SqlTextBuilder AppendFormattedValues(RedshiftConnection2 connection, SqlTextBuilder sb, ItemList<object> fields, string quote, string escape, char delimiter)
		{
			bool first = false;
			foreach (object val in fields)
			{
				if(first)
					sb.Append (delimiter).Append (' ');
				first = true;

				if(val == null)
				{
					sb.Append ("null");
					continue;
				}

				bool is_field_array_type = RedshiftConnection2.IsSimpleType(val);
				string txt = connection.FormatValue (val);
				
				// Each quote string inside the formatted text is replaced by the escape text
				// before wrapping, so embedded quotes don't close the literal early.
				txt = txt.Replace(quote, escape);
				
				if(is_field_array_type)
				{
					sb.Append (quote);
					sb.Append (txt);
					sb.Append (quote);
				}
				else
				{
					sb.Append (txt);
				}
			}
			return sb;
		}

		/// <summary>
		/// After any message not coded Quoted, the next batch is appended to the same write, so
		/// batches keep chaining until a Quoted-coded message or the end of the batches.
		/// </summary>
		protected internal override ProtocolMessage ResolveMessage (BulkInsertRequest request, ProtocolMessage sent)
		{
			ProtocolMessage result;
			if (sent.GetTypeCode().IsSameAs(ColumnTypeCode.Quoted)) {
				result = null;
			} else {
				result = this.NextBatchMessage(request);
			}
			return result;
		}

		protected internal override ProtocolMessage HandleResponse22222(BulkInsertRequest request, ProtocolMessage sent, BackendMessage response) {
			ProtocolMessage result;
			// A Group response pulls the next batch; other responses use the QueryStep rules,
			// which stop the loop once a completion is pending.
			if (response.GetTypeCode().IsSameAs(TypeCategory.Group)) {
				result = this.NextBatchMessage(request);
			} else {
				result = base.HandleResponse22222(request, sent, response);
			}
			return result;
		}
	}

	/// <summary>
	/// Collects parameter sets for one parsed statement and, after execution, a row count and
	/// exception per entry. rowCounts and errors are parallel lists that RecordError fills
	/// together.
	/// </summary>
	internal abstract class BatchResultBase {
		private EvdeFen.Sql.SqlParser parser;
		private ItemList<EvdeFen.Sql.QueryParameterCollection> parameterSets;
		private ItemList<int> rowCounts;
		private ItemList<System.Exception> errors;
		
		protected internal BatchResultBase (EvdeFen.Sql.SqlParser parser)
		{
			this.parser = parser;
			parameterSets = new ItemList<EvdeFen.Sql.QueryParameterCollection>();
			rowCounts = new ItemList<int>();
			errors = new ItemList<System.Exception>();
		}
		
		protected internal void RecordError(int rowCount, System.Exception error)
		{
			this.rowCounts.Add(rowCount);
			this.errors.Add(error);
		}
		
		/// <summary>
		/// BindParameters runs before the copy is stored. A null collection still adds a null
		/// entry, so GetBatchCount counts every call.
		/// </summary>
		public void CaptureParameters(EvdeFen.Sql.SqlStatement st, EvdeFen.Sql.QueryParameterCollection par)
		{
			this.BindParameters(st, par);
			EvdeFen.Sql.QueryParameterCollection qpc = null;
			if (par != null) 
			{
				qpc = new EvdeFen.Sql.QueryParameterCollection();
				
				foreach (EvdeFen.Sql.QueryParameter tmp in par) 
				{
					// Stores clones, not the caller's parameter objects.
					qpc.Add ((EvdeFen.Sql.QueryParameter)tmp.Clone());
				}
			}
			this.parameterSets.Add(qpc);
		}
		
		public bool Matches(EvdeFen.Sql.SqlParser p) 
		{
			bool result = this.MatchesStatement(p);
			return result;
		}
		
		public EvdeFen.Sql.QueryParameterCollection GetParameters(int i) {
			EvdeFen.Sql.QueryParameterCollection result = this.parameterSets.Get(i);
			return result;
		}
		
		public int GetBatchCount() {
			int result = this.parameterSets.Count();
			return result;
		}
		
		public EvdeFen.Sql.SqlParser GetParser() {
			EvdeFen.Sql.SqlParser result = this.parser;
			return result;
		}
		
		public int GetRowCount(int index) {
			int result = this.rowCounts.Get(index);
			return result;
		}
		
		public System.Exception GetError(int index) {
			System.Exception result = this.errors.Get(index);
			return result;
		}
		
		/// <summary>
		/// Delegates to the subclass's ExecuteBatch, which is expected to fill the results read by
		/// GetRowCount and GetError.
		/// </summary>
		public void Execute(RedshiftConnection2 cn) {
			this.ExecuteBatch(cn);
		}
		
		protected internal abstract bool MatchesStatement(EvdeFen.Sql.SqlParser p);
		protected internal abstract void BindParameters(EvdeFen.Sql.SqlStatement st, EvdeFen.Sql.QueryParameterCollection pars);
		protected internal abstract void ExecuteBatch(RedshiftConnection2 cn);
	}

	/// <summary>
	/// Batches rows for one table and column set: each call to BindParameters adds one row of
	/// values in column order, and ExecuteBatch hands the rows to statement builders made by
	/// CreateCommand.
	/// </summary>
	internal abstract class BatchCommandBase<TStatement> : BatchResultBase where TStatement : BatchStatementBase {
		private string tableName;
		private EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns;
		private AliasDictionary<string, object> columnNames = new AliasDictionary<string, object>();
		private ItemList<ItemList<object>> rows = new ItemList<ItemList<object>>();
		
		protected internal abstract TStatement CreateCommand(EvdeFen.Sql.SqlStatement st, ItemList<ItemList<object>> rows, RedshiftConnection2 cn);
		
		/// <summary>
		/// Table name and lower-cased column names come from the statement; MatchesStatement
		/// compares later statements against them.
		/// </summary>
		protected internal BatchCommandBase(EvdeFen.Sql.SqlParser p, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> fields) : base(p) {
			this.columns = fields;
			EvdeFen.Sql.SqlStatement s = p.GetStatement();
			tableName = s.GetTableName();
			foreach (EvdeFen.Sql.SqlColumn cur in fields) 
			{
				string l = cur.GetColumnName().ToLower();
				columnNames.Put(l, l);
			}
		}

		protected internal void AddRow (ItemList<object> row) {
			this.rows.Add(row);
		}

		/// <summary>
		/// Finds the value for a parameter expression: a leading "@" is removed, then the first
		/// parameter whose name matches case-insensitively supplies its original value. With no
		/// match the result is null.
		/// </summary>
		protected internal object ResolveValue(EvdeFen.Sql.SqlValueExpression ex, EvdeFen.Sql.QueryParameterCollection ps) {
			string pn = ex.GetParameterName();
			if (!(StringHelper.IsNullOrEmpty(pn) || !pn.StartsWith("@"))) {
				pn = StringUtil3.Substring(pn, 1);
			}
			object v = null;
			foreach (EvdeFen.Sql.QueryParameter cur in ps) {
				EvdeFen.Sql.QueryParameter qp = (EvdeFen.Sql.QueryParameter)cur;
				if (StringUtil3.EqualsIgnoreCase(pn, qp.GetName())) {
					v = qp.GetOriginalValue();
					// Date converter values get a mode chosen by the parameter's data type; for
					// other data types the converter's mode is left as it is.
					if (v is DateConverter)
					{
						if (qp.GetDataType () == 17) {
							((DateConverter)v).SetMode (2);
						} else if (qp.GetDataType () == 5) {
							((DateConverter)v).SetMode (1);
						}
					}
					break;
				}
			}
			return v;
		}

		/// <summary>
		/// Another statement matches when the table name is equal ignoring case and its columns are
		/// the same set of names as stored here.
		/// </summary>
		protected internal override bool MatchesStatement(EvdeFen.Sql.SqlParser p) {
			EvdeFen.Sql.SqlStatement s = p.GetStatement();
			if (!StringHelper.EqualsIgnoreCase(tableName, s.GetTableName())) {
				return false;
			}
			
			AliasDictionary<string, object> tmp = new AliasDictionary<string, object>();
			int num_ok = 0;
			foreach (EvdeFen.Sql.SqlColumn cur in s.GetColumns()) 
			{
				string fieldName = cur.GetColumnName().ToLower();
				// Each lower-cased column name is counted once. The match holds only when the
				// number of distinct names equals the number stored in the constructor and the
				// statement has as many columns as were stored.
				if (columnNames.Contains(fieldName) && !tmp.Contains(fieldName)) 
				{
					tmp.Put(fieldName, fieldName);
					num_ok++;
				}
			}
			return num_ok == columnNames.Count() && s.GetColumns().Size() == columns.Size();
		}

		/// <summary>
		/// One value per stored column: parameter columns are looked up in ps, non-null literal
		/// columns are evaluated, and null columns give null.
		/// </summary>
		protected internal override void BindParameters(EvdeFen.Sql.SqlStatement st, EvdeFen.Sql.QueryParameterCollection ps) {
			//extract only necessary values
			ItemList<object> entry = new ItemList<object>();
			foreach (EvdeFen.Sql.SqlColumn cur in columns) 
			{
				EvdeFen.Sql.SqlColumn cp = (EvdeFen.Sql.SqlColumn)cur;
				object val = null;
				if (cp.IsValueParameter()) {
					val = ResolveValue((EvdeFen.Sql.SqlValueExpression)cp.GetValueExpr (), ps);
				} else if (!cp.IsValueNull()) {
					EvdeFen.Sql.SqlValue tmp = cp.EvaluateValue();
					val = (tmp == null) ? null : tmp.GetOriginalValue();
				}
				entry.Add(val);
			}
			AddRow(entry);
		}

		/// <summary>
		/// Each builder runs in turn; the exception from one builder, or null on success, is
		/// recorded once for each row that builder holds, so entries stay aligned with rows.
		/// </summary>
		protected internal override void ExecuteBatch(RedshiftConnection2 cn) {
			ItemList<TStatement> query_set = CreateCommands(this.GetParser().GetStatement(), cn);
			foreach (TStatement cur in query_set) {
				System.Exception last = null;
				// The row count is read before Run, so the recorded count is the builder's size at
				// creation.
				int num_of_rows = cur.RowCount ();
				try {
					((ResultSetBase)cur).Run();
					((ResultSetBase)cur).Reopen(false, false);
				}
				catch (System.Exception e)
				{
					last = e;
				}

				for (int i = 0; i < num_of_rows; i++) {
					this.RecordError(cur.GetRowCount(i), last);
				}
			}
		}
		
		protected internal ItemList<TStatement> CreateCommands(EvdeFen.Sql.SqlStatement st, RedshiftConnection2 cn) {
			ItemList<TStatement> ret = new ItemList<TStatement>();
			// The do-while makes at least one builder even with no rows; another is made after
			// each call while rows still holds entries.
			do {
				ret.Add(CreateCommand(st, rows, cn));
			} while(rows.Count() > 0);
			
			return ret;
		}
	}

	/// <summary>
	/// Runs the collected rows through a CopyStatementBuilder.
	/// </summary>
	internal class RowBatch : BatchCommandBase<CopyStatementBuilder> {
		
		protected internal RowBatch (EvdeFen.Sql.SqlParser p) : base(p, p.GetStatement ().GetColumns()) {
			
		}
		
		protected internal override CopyStatementBuilder CreateCommand(EvdeFen.Sql.SqlStatement st, ItemList<ItemList<object>> ls, RedshiftConnection2 cn) {
			CopyStatementBuilder ret = new CopyStatementBuilder(st, ls, cn);
			return ret;
		}
	}

	/// <summary>
	/// Same batching as RowBatch, but each group of rows is run through an InsertStatementBuilder.
	/// </summary>
	internal sealed class TypedRowBatch : RowBatch {
		
		protected internal TypedRowBatch (EvdeFen.Sql.SqlParser p) : base(p) {
			
		}
		
		protected internal override CopyStatementBuilder CreateCommand (EvdeFen.Sql.SqlStatement st, ItemList<ItemList<object>> ls, RedshiftConnection2 cn) {
			CopyStatementBuilder ret = new InsertStatementBuilder(st, ls, cn);
			return ret;
		}

	}

	/// <summary>
	/// Uses the statement's value expressions rather than its column values to build each row, and
	/// runs the rows through a DeleteStatementBuilder that also gets the columns.
	/// </summary>
	internal sealed class ValueBatch : BatchCommandBase<BatchStatementBase> {
		private EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns;
		private EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlValueExpression> values;
		
		protected internal ValueBatch (EvdeFen.Sql.SqlParser p, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> fields, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlValueExpression> ss) : base(p, fields) {
			this.columns = fields;
			values = ss;
		}
		
		protected internal override BatchStatementBase CreateCommand(EvdeFen.Sql.SqlStatement st, ItemList<ItemList<object>> ls, RedshiftConnection2 cn) {
			BatchStatementBase ret = new DeleteStatementBuilder(st, this.columns, ls, cn);
			return ret;
		}
		
		/// <summary>
		/// One entry per value expression in order: parameters are resolved by name, other
		/// expressions are evaluated, and a null evaluation gives null.
		/// </summary>
		protected internal override void BindParameters(EvdeFen.Sql.SqlStatement st, EvdeFen.Sql.QueryParameterCollection pars) {
			//extract only necessary values
			ItemList<object> entry = new ItemList<object>();
			foreach (EvdeFen.Sql.SqlValueExpression cur in values) 
			{
				EvdeFen.Sql.SqlValueExpression cp = cur;
				object val = null;
				if (cp.IsParameter()) {
					val = ResolveValue(cp, pars);
				} else {
					EvdeFen.Sql.SqlValue tmp = cp.Evaluate();
					
					val = (tmp == null) ? null : tmp.GetOriginalValue();
				}
				entry.Add(val);
			}
			this.AddRow (entry);
		}
	}

	/// <summary>
	/// Base for outgoing messages. Prepare resolves the encoding name and builds the payload;
	/// GetPayload, GetEncoding and the text helpers depend on it having run.
	/// </summary>
	internal abstract class PacketWriter
	{
		private byte[] payload;
		private string encodingName;
		
		public abstract SingleByteCode GetTypeCode();
		protected internal abstract string GetEncodingName (ProtocolRequest request);
		protected internal abstract byte[] BuildPayload (byte[] data, ProtocolRequest request);
		
		private string ResolveEncodingName(ProtocolRequest request) {
			string result = GetEncodingName(request);
			return result;
		}
		
		public byte[] GetPayload () {
			byte[] result = this.payload;
			return result;
		}
		
		public string GetEncoding () {
			string result = this.encodingName;
			return result;
		}
		
		/// <summary>
		/// The encoding is set first because BuildPayload may encode strings with it.
		/// </summary>
		public void Prepare (byte[] data, ProtocolRequest request) {
			this.encodingName = this.ResolveEncodingName(request);
			this.payload = this.BuildPayload (data, request);
		}
		
		
		/// <summary>
		/// Reads four bytes big-endian: {0, 0, 1, 2} at i gives 258.
		/// </summary>
		internal static int ReadInt32(byte[] buf, int i) {
			int other = ((buf [i] & 0xff) <<  24) | ((buf [i+1] & 0xff) <<  16) | ((buf [i+2] & 0xff) <<  8) | ((buf [i+3] & 0xff) ); 
			int result = other;
			return result;
		}
		
		/// <summary>
		/// Appends a segment and returns its length so callers can keep a running byte total.
		/// </summary>
		protected internal static int AddSegment(ItemList<byte[]> arr, byte[] buf) 
		{
			arr.Add(buf);
			int result = buf.Length;
			return result;
		}
		
		/// <summary>
		/// Puts the segment at the front, used for values that precede the body already written,
		/// such as a length or version.
		/// </summary>
		protected internal static int InsertSegment(ItemList<byte[]> arr, byte[] buf)
		{
			arr.Insert(0, buf);
			int result = buf.Length;
			return result;
		}
		
		/// <summary>
		/// Reverses the first four bytes and swaps the next two pairs of the .NET byte layout,
		/// keeping the last eight, so the first three fields come out in big-endian order.
		/// </summary>
		protected internal static byte[] GuidToBytes(System.Guid uuid) {
			byte[] arr = uuid.ToByteArray();

			byte[] bytes = new byte[]
			{
				arr[3], arr[2], arr[1], arr[0], arr[5], arr[4], arr[7], arr[6], arr[8], arr[9]
				, arr[10], arr[11], arr[12], arr[13], arr[14], arr[15]
			};

			byte[] result = bytes;
			return result;
		}
		
		/// <summary>
		/// Big-endian order: 258 gives {0, 0, 1, 2}; negative values keep their two's-complement
		/// bits.
		/// </summary>
		protected internal static byte[] GetInt32Bytes (int n) {
			byte[] result;

			byte[] bytes = new byte[]{(byte)(n >> 24), (byte)(n >> 16), (byte)(n >> 8), (byte)n
			};

			result = bytes;
			return result;
		}
		
		
		protected internal static byte[] GetInt16Bytes (short n) {
			byte[] result;

			byte[] bytes = new byte[]{(byte)(n >> 8), (byte)n
			};

			result = bytes;
			return result;
		}
		
		/// <summary>
		/// Big-endian read; {0xFF, 0xFE} forms 0xFFFE, which the cast turns into -2.
		/// </summary>
		protected internal static short ReadInt16(byte[] buf, int i) {
			int other = (((buf [i]) & 0xff) <<  8) | ((buf [i+1]) & 0xff); 
			short result = (short)other;
			return result;
		}
		
		
		/// <summary>
		/// Uses the encoding resolved in Prepare; an unknown encoding name makes
		/// Encoding.GetEncoding throw.
		/// </summary>
		protected internal byte[] EncodeText (string s) 
		{
			
			try 
			{
				return System.Text.Encoding.GetEncoding(this.encodingName).GetBytes(s);
			} 
			catch (System.Exception e) 
			{
				throw e;
			}
		}
		
		protected internal byte[] EncodeTextCopy (string s) {
			
			try {
				return System.Text.Encoding.GetEncoding(this.encodingName).GetBytes(s);
			} catch (System.Exception e) {
				throw e;
			}
		}
		
		protected internal string DecodeString (byte[] arr, int start, int len) {
			string other = System.Text.Encoding.GetEncoding(this.encodingName).GetString(arr, start, len);
 
			string result = other;
			return result;
		}
		
		protected PacketWriter()
		{
		}

		#region "Protected variables"
		/// <summary>
		/// A single zero byte, used to terminate strings and parameter lists.
		/// </summary>
		protected internal static byte[] NullTerminator = new byte[1];
		#endregion "Protected variables"
	}

	/// <summary>
	/// Frames a message as an optional type byte, a four-byte big-endian length that counts itself,
	/// and the body written by WriteBody.
	/// </summary>
	internal abstract class ProtocolMessage : PacketWriter {
		protected internal abstract int WriteBody(ItemList<byte[]> segments, ProtocolRequest request);
		protected internal override byte[] BuildPayload(byte[] data, ProtocolRequest request)
		{
			byte[] result = this.BuildMessage(request);
			return result;
		}
		#region "Private members"
		/// <summary>
		/// A type code matching byte 0 means the message has no leading type byte.
		/// </summary>
		private bool HasTypeByte ()
		{
			bool result = !this.GetTypeCode().MatchesByte(0x0);
			return result;
		}
		
		/// <summary>
		/// Worked case: a 10-byte body gives length 14; with a type byte the result is 15 bytes
		/// (type, length, body), without it 14 bytes.
		/// </summary>
		private byte[] BuildMessage (ProtocolRequest request)
		{
			ItemList<byte[]> buf = new ItemList<byte[]>();
			int length = this.WriteBody (buf, request);
			length += 0x4;
			PacketWriter.InsertSegment(buf, PacketWriter.GetInt32Bytes (length));
			int start = 0;
			byte[] result;
			if(this.HasTypeByte ()) {
				result = new byte[length + 0x1];
				result [0x0] = (byte) this.GetTypeCode().GetByte();
				start = 0x1;
			} else {
				result = new byte[length];
			}
			
			foreach (byte[] cur in buf) {
				SystemHelper.CopyArray (cur, 0x0, result, start, cur.Length);
				start += cur.Length;
			}
			
			return result;
		}
		#endregion "Private members"
		
		#region "Protected members"
		
		/// <summary>
		/// Adds the string and a zero terminator and returns the number of bytes added.
		/// </summary>
		protected internal int AddCString (ItemList<byte[]> segments, string s) {
			int result = this.AddStringField(segments, s, true);
			return result;
		}
		
		protected internal int AddStringField (ItemList<byte[]> segments, string s, bool terminate) {
			int count = 0;
			// Null or empty strings add no text bytes; with terminate set only the zero byte is
			// written, so an empty string costs 1 byte.
			if (!StringHelper.IsNullOrEmpty(s)) {
				byte[] psql_s = (s == null) 
					? PacketWriter.NullTerminator
					: this.EncodeText(s);
				count += PacketWriter.AddSegment(segments, psql_s);
			}
			
			if (terminate) {
				count += PacketWriter.AddSegment(segments, PacketWriter.NullTerminator);
			}
			
			int result = count;

			return result;
		}
		
		protected internal override string GetEncodingName (ProtocolRequest request)
		{
			string result = request.GetEncodingName();
			return result;
		}
		#endregion "Protected members"
		
		protected ProtocolMessage()
		{
		}
		
		/// <summary>
		/// Shared instance that handlers return to request another read; its Unknown code makes
		/// SendMessages skip it.
		/// </summary>
		public static ProtocolMessage Empty = new EmptyMessage();
	}

	/// <summary>
	/// Placeholder message: Unknown type code, null payload and empty body.
	/// </summary>
	internal sealed class EmptyMessage : ProtocolMessage {
		
		#region "Protected members"
		protected internal EmptyMessage () {
		}
		
		public override SingleByteCode GetTypeCode()
		{
			SingleByteCode code = ColumnTypeCode.Unknown;
			return code;
		}

		protected internal override byte[] BuildPayload(byte[] data, ProtocolRequest request)
		{
			byte[] result = null;
			return result;
		}

		protected internal override int WriteBody(ItemList<byte[]> segments, ProtocolRequest request)
		{
			int result = 0;
			return result;
		}
		#endregion "Protected members"
	}

	/// <summary>
	/// Fixed request whose body is one four-byte code placed at the front of the segments.
	/// </summary>
	internal sealed class SslRequestMessage : ProtocolMessage {
		public SslRequestMessage() 
		{
		}
		public override SingleByteCode GetTypeCode() {
			SingleByteCode result = ColumnTypeCode.NullByte;
			return result;
		}
		protected internal override int WriteBody(ItemList<byte[]> segments, ProtocolRequest request)
		{
			int result = PacketWriter.InsertSegment(segments, PacketWriter.GetInt32Bytes (80877103));
			return result;
		}
	}

	/// <summary>
	/// Builds the session opening message from the connection's user, database and client encoding.
	/// </summary>
	internal sealed class StartupMessage : ProtocolMessage {
		private int protocolVersion;
		
		public StartupMessage ()
			: this(196608) 
		{
		}

		protected internal StartupMessage(int protocol_version)
		{
			this.protocolVersion = protocol_version;
		}
		
		public override SingleByteCode GetTypeCode()
		{
			SingleByteCode result = ColumnTypeCode.ZeroByte;
			return result;
		}
		
		/// <summary>
		/// Layout after the length: protocol version, then name/value C-string pairs, then a final
		/// zero byte. A user "u" adds "user\0u\0", 7 bytes.
		/// </summary>
		protected internal override int WriteBody(ItemList<byte[]> segments, ProtocolRequest request)
		{
			int number_of_bytes = 0;
			number_of_bytes += this.AddParameter("user", request.GetConnection().GetUserNameForAuth(), segments);
			number_of_bytes += this.AddParameter ("database", request.GetConnection().GetDatabaseName(), segments);
			number_of_bytes += this.AddParameter ("client_encoding", request.GetConnection().GetClientEncoding(), segments);
			number_of_bytes += PacketWriter.AddSegment (segments, PacketWriter.NullTerminator);
			// Inserted last but placed first, so the version comes before the parameter pairs.
			number_of_bytes += PacketWriter.InsertSegment (segments, PacketWriter.GetInt32Bytes (this.protocolVersion));
			return number_of_bytes;
		}
		
		/// <summary>
		/// An empty or null value leaves out the whole pair, name included, and adds 0 bytes.
		/// </summary>
		private int AddParameter (string param, string value, ItemList<byte[]> segments)
		{
			if(value == null || string.IsNullOrEmpty(value))
				return 0;

			int number_of_bytes = 0;
			number_of_bytes += this.AddCString(segments, param);
			number_of_bytes += this.AddCString(segments, value);
			
			return number_of_bytes;
		}
	}

	/// <summary>
	/// Body is three big-endian int32 values: a fixed code, then the two stored keys, 12 bytes in
	/// all, 16 with the length.
	/// </summary>
	internal sealed class CancelRequestMessage : ProtocolMessage {
		private int processId;
		private int secretKey;
		
		public CancelRequestMessage(int request_code, int key)
		{
			this.processId = request_code;
			this.secretKey = key;
		}
		
		public override SingleByteCode GetTypeCode() {
			SingleByteCode result = ColumnTypeCode.NoneByte;
			return result;
		}
		
		protected internal override int WriteBody(ItemList<byte[]> segments, ProtocolRequest request) {
			int count = 0;
			count += PacketWriter.AddSegment (segments, PacketWriter.GetInt32Bytes (80877102));
			count += PacketWriter.AddSegment (segments, PacketWriter.GetInt32Bytes (this.processId));
			count += PacketWriter.AddSegment (segments, PacketWriter.GetInt32Bytes (this.secretKey));
			int result = count;
			return result;
		}
	}

	/// <summary>
	/// Sends the connection's password, encoded with the request's encoding and zero-terminated.
	/// </summary>
	internal class PasswordMessage : ProtocolMessage {
		/// <summary>
		/// Virtual so a subclass can send different bytes with the same framing.
		/// </summary>
		protected internal virtual byte[] GetPasswordBytes(ProtocolRequest request)
		{
			byte[] result = EncodeText(request.GetConnection().GetPasswordForAuth());
			return result;
		}

		public override SingleByteCode GetTypeCode()
		{
			SingleByteCode result = ColumnTypeCode.Pseudo;
			return result;
		}

		protected internal override int WriteBody(ItemList<byte[]> segments, ProtocolRequest request)
		{
			byte[] response = this.GetPasswordBytes(request);
			int number_of_bytes = 0;
			number_of_bytes += PacketWriter.AddSegment (segments, response);
			number_of_bytes += PacketWriter.AddSegment (segments, PacketWriter.NullTerminator);
			int result = number_of_bytes;
			return result;
		}
	}

}
