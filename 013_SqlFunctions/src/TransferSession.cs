/*
 * Carries a line-oriented text exchange over the SecureSocketClient connection and moves data
 * between the connection and a local file or stream. Outgoing text is encoded and either written
 * to a caller-supplied stream or handed to U for sending. Incoming bytes build up in receiveBuffer
 * until the separator returned by GetOutboundData appears. FindLine then cuts the text before it
 * into responseText, which the waiting methods poll for. Received payload goes to
 * destinationStream or to a fileWriter opened by OpenDestination, and GetRecordFile releases both.
 */
using System;

namespace SqlFunctions
{
	internal class TransferSession : SecureSocketClient
	{
		
		protected internal int Mode;
		
		/// <summary>
		/// Chains to the main constructor with a null socket.
		/// </summary>
		internal TransferSession(object owner, object context):this(owner, null, context)
		{
		}
		
		protected internal ByteBuffer2 receiveBuffer = new ByteBuffer2();
		
		protected internal System.String responseText = null;
		
		protected internal StreamWrapper2 sourceStream = null;
		
		protected internal System.String sourcePath = "";
		protected internal System.String destinationPath = "";
		protected internal int errorMode = 0;
		protected internal StreamWrapper2 destinationStream = null;
		
		private FileWriter fileWriter = null;
		
		internal long bytesReceived = 0;
		protected internal TransferChunk[] chunks = new TransferChunk[]{new TransferChunk(), new TransferChunk()};

		internal int idleCode = 0;

		internal TransferSession(object owner, System.Net.Sockets.Socket socket, object context):base(owner, socket, context)
		{
			SetMaxCount(60);
			this.h(true);
		}
		
		internal override void  RefreshStatus()
		{
			// When the SSL mode is 0, dkh falls back to 2 if the remote port equals idleCode and
			// to 1 otherwise.
			dkh = GetSslMode();
			if (dkh == 0)
			{
				dkh = GetRemotePort() == idleCode?2:1;
			}
		}
		
		public virtual void  SetMode(int mode)
		{
			Mode = mode;
		}
		
		/// <summary>
		/// Only returns destinationPath; no state changes.
		/// </summary>
		public System.String ResetTimeout()
		{
			System.String path;
			path = destinationPath;
			return path;
		}
		
		/// <summary>
		/// A non-empty normalized path clears destinationStream so the file path takes over; an
		/// empty path leaves any stream in place.
		/// </summary>
		public void  SetDestinationPath(System.String path)
		{
			destinationPath = StringUtil.U(path);
			if (destinationPath.Length != 0)
			{
				destinationStream = null;
			}
		}
		
		/// <summary>
		/// Same rule as SetDestinationPath: a non-empty source path discards sourceStream.
		/// </summary>
		public void  SetSourcePath(System.String path)
		{
			sourcePath = StringUtil.U(path);
			if (sourcePath.Length != 0)
			{
				sourceStream = null;
			}
		}
		
		public void  SetSourceStream(StreamWrapper2 stream)
		{
			sourceStream = stream;
		}
		
		internal void  GetMaxCount()
		{
			ResetConnectionState();
			dkf = 1;
		}
		
		internal void  SendEncodedText(System.String text, int mode)
		{
			SendBytes(State.e(text), mode);
		}
		
		internal void  GetLength(System.String text)
		{
			SendTextTo(text, null);
		}
		
		internal void  SendTextTo(System.String text, StreamWrapper2 target)
		{
			SendBytesTo(State.e(text), 1, target);
		}
		
		internal void  SendBytes(byte[] data)
		{
			SendBytes(data, 1);
		}
		
		private void  SendBytes(byte[] data, int mode)
		{
			DispatchBytes(data, 0, data.Length, mode, null);
		}
		
		internal void  SendBytesTo(byte[] data, int mode, StreamWrapper2 target)
		{
			DispatchBytes(data, 0, data.Length, mode, target);
		}
		
		/// <summary>
		/// With a target, bytes go straight into that stream and FireDataOutHook reports them
		/// unless mode is 1; an IOException becomes TlsException 304. Without a target, U sends
		/// them.
		/// </summary>
		internal void  DispatchBytes(byte[] data, int offset, int count, int mode, StreamWrapper2 target)
		{
			if (target != null)
			{
				try
				{
					target.WriteChunk(data, offset, count);
					if (mode != 1)
					{
						FireDataOutHook(count, data);
					}
				}
				catch (System.IO.IOException ex)
				{
					throw new TlsException(304, ex.Message);
				}
			}
			else
			{
				U(data, offset, count, mode);
			}
		}
		
		/// <summary>
		/// Under SyncRoot, stops reading and clears buffered input before DoConnect, so stale bytes
		/// cannot become a response later.
		/// </summary>
		internal void  GetForceDisconnect()
		{
			lock (SyncRoot)
			{
				if (IsConnected())
				{
					SetReadEnabled(false);
					receiveBuffer.U();
					DoConnect(true, true);
				}
			}
		}
		
		/// <summary>
		/// The padding guarantees IndexOf finds a blank line, so end is never -1; a trailing lone
		/// "\r" gets "\n\r\n" to complete it. For "A\r\nB\r\n\r\nbody", end is 4 and the span 0..6
		/// gives "A\r\nB\r\n".
		/// </summary>
		protected internal static System.String ExtractHeader(System.String text)
		{
			System.String padded;
			int end;
			if ((System.Object) text == null || text.Length == 0)
			{
				return "";
			}
			if (text.EndsWith("\r"))
			{
				padded = text + "\n\r\n";
			}
			else
			{
				padded = text + "\r\n\r\n";
			}
			end = padded.IndexOf("\r\n\r\n");
			return StringUtil.iL(padded, 0, end + 2);
		}
		
		/// <summary>
		/// True when either destination form is set.
		/// </summary>
		protected internal bool GetCharset()
		{
			return destinationStream != null || destinationPath.Length != 0;
		}
		
		/// <summary>
		/// For a stream, the remaining length is Length minus Position, with RemainingLength as a
		/// fallback on IOException and 0 on any other failure. A missing source file raises 303.
		/// With no source at all, the result is 0.
		/// </summary>
		protected internal long GetCharsetMode()
		{
			System.IO.Stream stream;
			PathHelper file;
			long length;
			if (sourceStream != null)
			{
				try
				{
					try
					{
						stream = sourceStream.BaseStream;
						length = stream.Length - stream.Position;
					}
					catch (System.IO.IOException)
					{
						length = sourceStream.RemainingLength();
					}
				}
				catch (System.Exception)
				{
					length = 0;
				}
			}
			else if (sourcePath != null && sourcePath.Length > 0)
			{
				file = new PathHelper(sourcePath);
				if (!file.c())
				{
					throw new TlsException(303, "Specified file does not exist.");
				}
				length = file.N();
			}
			else
			{
				length = 0;
			}

			return length;
		}
		
		protected internal virtual void  OpenDestination(long offset)
		{
			PathHelper file;
			TlsException error;
			try
			{
				// Offset 0 means a fresh transfer, so an existing file is passed to B before the
				// writer opens; a positive offset resumes at that position.
				if (offset == 0)
				{
					file = new PathHelper(destinationPath);
					if (file.c())
					{
						file.B();
					}
				}
				fileWriter = new FileWriter(destinationPath, "w");
				fileWriter.h(offset);
				if (offset > 0)
				{
					fileWriter.r(offset);
				}
			}
			catch (System.IO.IOException )
			{
				error = new TlsException(304, "Cannot open/write file \"" + destinationPath + "\".");
				// errorMode 0 rethrows, 1 reports through ReportError, and any other value ignores
				// the failure.
				switch (errorMode)
				{
					
					case 0: 
						throw error;
					
					case 1: 
						ReportError(error);
						break;
					}
			}
		}
		
		/// <summary>
		/// destinationStream wins over fileWriter. trailer must be non-null because its Length is
		/// read. On a write failure, both destinations are closed before TlsException 304 is
		/// thrown.
		/// </summary>
		protected internal void  WriteData(byte[] data, int offset, int count, byte[] trailer)
		{
			if (destinationStream != null)
			{
				try
				{
					destinationStream.WriteChunk(data, offset, count);
					if (trailer.Length > 0)
					{
						destinationStream.WriteBytes(trailer);
					}
				}
				catch (System.IO.IOException)
				{
					GetRecordFile();
					throw new TlsException(304, "Cannot write to local stream.");
				}
			}
			else if (fileWriter != null)
			{
				try
				{
					fileWriter.J(data, offset, count);
					if (trailer.Length > 0)
					{
						fileWriter.L(trailer);
					}
				}
				catch (System.IO.IOException)
				{
					GetRecordFile();
					throw new TlsException(304, "Cannot write file \"" + destinationPath + "\".");
				}
			}
		}
		
		protected internal void  GetRecordFile()
		{
			// destinationStream is closed only when UsesCustomEventQueue is true, while fileWriter
			// is always closed. Close errors are ignored, and the finally blocks null the fields
			// either way.
			if (destinationStream != null && UsesCustomEventQueue())
			{
				try
				{
					destinationStream.CloseStream();
				}
				catch (System.IO.IOException)
				{
				}
				finally
				{
					destinationStream = null;
				}
			}
			if (fileWriter != null)
			{
				try
				{
					fileWriter.c();
				}
				catch (System.IO.IOException)
				{
				}
				finally
				{
					fileWriter = null;
				}
			}
		}
		
		internal bool GetSingleLineMode()
		{
			bool found;
			found = FindLine(true);
			return found;
		}
		
		internal bool FindLine(bool consume)
		{
			int position;
			int separatorLength;
			byte[] separator;
			byte[] buffered;
			bool found;
			position = - 1;
			separatorLength = 0;
			separator = GetOutboundData();
			// An empty separator means no line can ever be found.
			if (separator.Length > 0)
			{
				position = receiveBuffer.Ao(separator);
				separatorLength = separator.Length;
			}
			// With consume set, the bytes before the separator become responseText, and the line
			// plus separator is removed. For buffer "OK\r\nX" and separator "\r\n", position is 2,
			// responseText is "OK" and "X" remains.
			if (position != - 1 && consume)
			{
				buffered = receiveBuffer.I();
				responseText = DecodeText(buffered, 0, position);
				receiveBuffer.f(0, position + separatorLength);
			}
			found = position != - 1;
			return found;
		}
		
		internal virtual void  GetFirewallListener()
		{
			GetOaepParams();
			responseText = null;
			// A complete line already in the buffer answers immediately, without reading from the
			// socket.
			if (receiveBuffer.h() > 0 && GetSingleLineMode())
			{
				return ;
			}
			SetReadEnabled(true);
			WaitIdle(0);
			
			// Loops on yF until FireDataIn or FindLine sets responseText. A lost connection throws
			// PendingError, or error 32000 when there is none.
			while (responseText == null)
			{
				if (!IsConnected())
				{
					if (PendingError == null)
					{
						throw new TlsException(32000, "Connection closed.");
					}
					throw PendingError;
				}
				yF();
			}
		}
		
		internal virtual void  GetSynchronizeEvents()
		{
			lock (SyncRoot)
			{
				GetOaepParams();
				responseText = null;
				// Unlike GetFirewallListener, this runs a single yF pass under SyncRoot and can
				// return with responseText still null.
				if (receiveBuffer.h() > 0)
				{
					if (GetSingleLineMode())
					{
						return ;
					}
				}
				SetReadEnabled(true);
				yF();
				SetReadEnabled(false);
			}
		}
		
		protected internal virtual System.String DecodeText(byte[] data, int offset, int count)
		{
			System.String text;
			text = StringUtil.ia(data, offset, count);
			return text;
		}
		
		public override void  FireDataIn(byte[] data, bool lineComplete)
		{
			// A complete chunk arriving with an empty buffer is decoded whole, skipping the
			// buffer.
			if (receiveBuffer.h() == 0 && lineComplete)
			{
				responseText = DecodeText(data, 0, data.Length);
			}
			else
			{
				receiveBuffer.y(data);
				if (lineComplete)
				{
					// A completed chunk gets the value derived from the separator appended, so
					// FindLine can split it.
					receiveBuffer.D(StringUtil.fn(GetOutboundData()));
				}
				if (!GetSingleLineMode())
				{
					return ;
				}
			}
			// Reading is turned off only once a response line is available.
			SetReadEnabled(false);
		}
		
		public override void  FireDataOutHook(int count, byte[] data)
		{
			// The running total grows only while no error is pending, and that total is passed to
			// OnPacket as the position.
			if (PendingError == null)
			{
				bytesReceived += count;
				OnPacket(0, bytesReceived, data);
			}
		}
		
		/// <summary>
		/// Empty hooks like this one and those below let subclasses react to messages, progress,
		/// packets and closing.
		/// </summary>
		public override void  Report(int code, System.String message)
		{
		}
		
		public virtual void  OnMessage(int code, System.String message)
		{
		}
		
		public virtual void  OnProgress(int percent)
		{
		}
		
		/// <summary>
		/// Copies the slice through StringUtil.L so OnPacket receives an array holding just those
		/// bytes.
		/// </summary>
		public virtual void  HandlePacket(int type, long position, byte[] data, int offset, int count)
		{
			OnPacket(type, position, StringUtil.L(data, offset, count));
		}
		
		public virtual void  OnPacket(int type, long position, byte[] data)
		{
		}
		
		public virtual void  OnClosed(int code)
		{
		}

		protected internal static byte[] SpaceBytes = StringUtil.fR(" ");
        protected internal static byte[] HyphenBytes = StringUtil.fR("-");
		}
}
