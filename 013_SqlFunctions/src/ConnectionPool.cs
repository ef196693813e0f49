/*
 * Pools open data-source connections and reads and writes connection strings. ConnectionPool keeps
 * idle connections in a FIFO queue guarded by a counting semaphore. It creates new connections up
 * to MaxSize, and every connection after the first takes the property map that the first
 * connection's TestConnection returned. Every Enqueue plus semaphore Release in ReleaseConnection
 * must stay paired with one permit plus Dequeue in WaitForIdle. ConnectionStringWriter quotes
 * key/value pairs, and ConnectionStringParser reads them back one pair per ParseNext call with a
 * character state machine. DataAccessBase generates schema files on connect or on column lookup
 * when the GenerateSchemaFiles property asks for it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;

namespace SqlFunctions
{
	/// <summary>
	/// totalCount counts connections created and not yet destroyed, and idleCount counts those
	/// sitting in the idle queue. Both change through Interlocked under a lock but are read without
	/// one, so unlocked checks are only hints that the locked paths recheck.
	/// </summary>
	internal class ConnectionPool
	{
		private string providerName;

		private string alternateLocation;

		private string defaultLocation;

		private PoolSettings settings;

		/// <summary>
		/// Starts with zero permits and allows at most MaxSize. Each permit stands for one queued
		/// connection. A Release past MaxSize permits throws SemaphoreFullException, so queued
		/// connections must never outnumber MaxSize.
		/// </summary>
		private Semaphore available;

		private int idleCount;

		private int totalCount;

		private bool shutdown;

		private IRecordSource connectionSource;

		internal System.Data.Common.DbConnectionStringBuilder connectionStringBuilder;

		/// <summary>
		/// Holds a copy of the caller's map at first. Whenever a connection is created while
		/// totalCount is zero, this field is replaced by that connection's TestConnection result.
		/// </summary>
		private PropertyMap properties = new PropertyMap();

		private TypedList<PooledConnection> connections = new TypedList<PooledConnection>();

		/// <summary>
		/// FIFO order, so the connection that has been idle longest is handed out first and
		/// requeued ones go to the back.
		/// </summary>
		private Queue<PooledConnection> idle = new Queue<PooledConnection>();

		public ConnectionPool(string providerName, string defaultLocation, string alternateLocation, PropertyMap properties, PoolSettings settings, IRecordSource connectionSource)
		{
			this.settings = settings;
			this.connectionSource = connectionSource;
			// A null or empty provider name falls back to the fixed default name.
			if (Utilities.IsNullOrEmpty(providerName))
				this.providerName = "Data Provider";
			else
				this.providerName = providerName;
			this.alternateLocation = alternateLocation;
			this.defaultLocation = defaultLocation;
			// Walks the key holder while IsDirty reports another key, copying each value into the
			// pool's own map under the same key.
			IObjectHolder keys = properties.GetKeys();
			while (keys.IsDirty())
			{
				string key = (string)keys.GetObject();
				this.properties.ReplaceValue(key, properties.GetValue((object)key));
			}
			idleCount = 0;
			totalCount = 0;
			// No permits exist until ReleaseConnection queues something. The connections that
			// Prefill releases become the first permits.
			available = new Semaphore(0, settings.MaxSize);
			shutdown = false;
			// Runs inside the constructor, so building a pool opens up to MinSize connections and
			// throws if any of them fails to open.
			Prefill();
		}

		/// <summary>
		/// Returns null once the pool is shut down and throws when no connection arrives in time.
		/// Otherwise the connection comes back marked open with a fresh expiry time.
		/// </summary>
		public PooledConnection GetConnection()
		{
			if (shutdown)
				return null;
			PooledConnection connection = null;
			// A new connection is tried only when nothing is idle and the cap looks free.
			// CreateConnection rechecks the cap under its lock and returns null if another thread
			// filled the pool, which falls through to waiting.
			if (idleCount == 0 && totalCount < settings.MaxSize)
				connection = CreateConnection();
			if (connection == null)
				connection = WaitForIdle(settings.AcquireTimeout);
			// Shutdown can be set while waiting. A connection obtained then is closed instead of
			// handed out.
			if (shutdown)
			{
				if (connection != null)
					DestroyConnection(connection);
				return null;
			}
			// A connection still marked busy is swapped for a newly opened one, and the old one is
			// destroyed.
			if (connection != null && connection.GetState() == PooledConnection.StateBusy)
				connection = ReplaceConnection(connection);
			if (connection == null)
				throw new DetailedException(
					"EvdeFenPooledConnection",
					"Timeout exceeded when opening pooled connection.");
			connection.SetState(PooledConnection.StateOpen);
			// LastActivity stores an expiry instant rather than the last use: with a
			// ConnectionLifetime of 60000 and a current time of T, it becomes T+60000.
			connection.SetLastActivity(settings.ConnectionLifetime + SystemUtil.GetUnixTimeMilliseconds());
			return connection;
		}

		/// <summary>
		/// Closes the connection instead of queueing it when the pool is shut down, pooling is off,
		/// its state is idle, or its idle timeout has run out. Otherwise it refreshes the expiry,
		/// marks the connection new, resets its data access, queues it and adds one permit.
		/// </summary>
		public void ReleaseConnection(PooledConnection connection)
		{
			if (shutdown)
			{
				DestroyConnection(connection);
				return;
			}
			if (!settings.PoolingEnabled)
			{
				DestroyConnection(connection);
				return;
			}
			if (connection.GetState() == PooledConnection.StateIdle)
			{
				DestroyConnection(connection);
				return;
			}
			// The CommitWork value is compared as a millisecond time: with an IdleTimeout of 30000
			// and a CommitWork value of T, the connection is closed once now passes T+30000. An
			// IdleTimeout of zero or less skips this test.
			if (settings.IdleTimeout > 0 && connection.CommitWork() + settings.IdleTimeout < SystemUtil.GetUnixTimeMilliseconds())
			{
				DestroyConnection(connection);
				return;
			}
			connection.SetLastActivity(settings.ConnectionLifetime + SystemUtil.GetUnixTimeMilliseconds());
			connection.SetState(PooledConnection.StateNew);
			connection.GetDataAccess().Reset();
			// The queue and idleCount change under the same lock that WaitForIdle and ClearIdle
			// take. The permit is released only after the enqueue, so a woken waiter finds the
			// connection present.
			lock (idle)
			{
				idle.Enqueue(connection);
				Interlocked.Increment(ref idleCount);
			}
			available.Release();
		}

		public bool IsShutdown()
		{
			return shutdown;
		}

		/// <summary>
		/// Only sets the flag. Connections are closed later as they are released or fetched, or by
		/// ClearIdle.
		/// </summary>
		public void Shutdown()
		{
			shutdown = true;
		}

		public void ClearIdle()
		{
			lock (idle)
			{
				foreach (PooledConnection connection in idle)
				{
					// WaitOne(0) removes one permit without blocking, which keeps the permit count
					// in step with the queue being emptied.
					available.WaitOne(0);
					// Any exception from destroying one connection is ignored so the remaining
					// idle connections are still cleared.
					try
					{
						DestroyConnection(connection);
					}
					catch (Exception)
					{
					}
				}
				idle.Clear();
				// One semaphore permit is taken for each queued connection, so the permits match
				// the empty queue after this call.
				Interlocked.Exchange(ref idleCount, 0);
			}
		}

		/// <summary>
		/// Does nothing when ConnectionLifetime is zero or less, pooling is off, or nothing is
		/// idle. Otherwise it dequeues as many connections as were idle at the start. Each one
		/// whose ListCatalogs() value is not yet in the past goes back through ReleaseConnection,
		/// and the others are destroyed. Because requeued connections go to the back of the FIFO,
		/// each connection is visited about once.
		/// </summary>
		public void PruneExpired()
		{
			if (settings.ConnectionLifetime <= 0)
				return;
			int count = idleCount;
			if (!(settings != null && settings.PoolingEnabled && count != 0))
				return;
			for (int i = 0; i < count; i++)
			{
				// Once other threads have emptied the queue, the remaining iterations do nothing.
				if (idleCount <= 0)
					continue;
				try
				{
					// A 1 ms wait, so an empty queue ends the attempt almost at once with null.
					PooledConnection connection = WaitForIdle(1);
					if (connection != null)
					{
						// ReleaseConnection can still close a kept connection by its own rules,
						// and it resets the SetLastActivity value.
						if (connection.ListCatalogs() >= SystemUtil.GetUnixTimeMilliseconds())
							ReleaseConnection(connection);
						else
							DestroyConnection(connection);
					}
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// With a positive timeout, waits until a permit arrives, the deadline passes, or shutdown
		/// is set. Interrupted waits are retried. Returns null on shutdown, on timeout, or when the
		/// queue is empty despite a permit. Example: with a timeout of 5000, one WaitOne(5000) call
		/// runs; if it fails, the deadline check ends the loop.
		/// </summary>
		private PooledConnection WaitForIdle(int timeout)
		{
			bool signaled = false;
			PooledConnection connection = null;
			long deadline = timeout + SystemUtil.GetUnixTimeMilliseconds();
			while (timeout <= 0 || (timeout > 0 && deadline > SystemUtil.GetUnixTimeMilliseconds() && !shutdown))
			{
				try
				{
					if (timeout > 0)
						signaled = available.WaitOne(timeout);
					else
						signaled = available.WaitOne(20);
					if (signaled)
						break;
				}
				catch (ThreadInterruptedException)
				{
				}
			}
			if (shutdown)
				return null;
			if (signaled)
			{
				lock (idle)
				{
					// A permit from the semaphore pairs with one Enqueue in ReleaseConnection; the
					// queue is still checked, as ClearIdle can empty it after a permit was taken.
					if (idle.Count > 0)
					{
						Interlocked.Decrement(ref idleCount);
						connection = idle.Dequeue();
					}
				}
			}
			return connection;
		}

		/// <summary>
		/// Reserves a slot under the connections lock, so this path never lifts totalCount past
		/// MaxSize, and returns null when the pool is full. Configuration and Open run outside the
		/// lock. On any failure, the connection is destroyed to free its slot, and the exception is
		/// rethrown.
		/// </summary>
		private PooledConnection CreateConnection()
		{
			bool first = false;
			PooledConnection connection;
			lock (connections)
			{
				if (totalCount >= settings.MaxSize)
					return null;
				// The count rising from 0 to 1 marks a "first" connection. This happens again
				// after every connection has been destroyed, which refreshes the shared property
				// map.
				if (Interlocked.Increment(ref totalCount) == 1)
					first = true;
				if (connectionSource == null)
					connection = new PooledConnection(providerName);
				else
					connection = connectionSource.ReadRecord();
				connections.Add(connection);
			}
			try
			{
				connection.SetDefaultLocation(defaultLocation);
				connection.SetLastActivity(settings.ConnectionLifetime + SystemUtil.GetUnixTimeMilliseconds());
				connection.SetPool(this);
				connection.SetAlternateLocation(alternateLocation);
				if (first)
				{
					// The first connection gets each stored property set one by one. Its
					// TestConnection result then becomes the map that later connections receive
					// whole.
					ApplyProperties(connection);
					properties = connection.TestConnection();
				}
				else
					connection.SetProperties(properties);
				connection.Open();
			}
			catch (Exception)
			{
				DestroyConnection(connection);
				throw;
			}
			return connection;
		}

		/// <summary>
		/// Close errors are ignored so the connection is always removed from the list and its slot
		/// in totalCount is freed.
		/// </summary>
		private void DestroyConnection(PooledConnection connection)
		{
			try
			{
				connection.Close();
			}
			catch (Exception)
			{
			}
			lock (connections)
			{
				connections.Remove(connection);
				Interlocked.Decrement(ref totalCount);
			}
		}

		/// <summary>
		/// Opens the replacement before touching the old connection, so if Open throws, the
		/// previous connection is left counted and undestroyed. DestroyConnection retakes the
		/// connections lock, which the same thread may do. Its decrement and the increment below
		/// leave totalCount unchanged.
		/// </summary>
		private PooledConnection ReplaceConnection(PooledConnection previous)
		{
			PooledConnection connection;
			if (connectionSource == null)
				connection = new PooledConnection(providerName);
			else
				connection = connectionSource.ReadRecord();
			connection.SetDefaultLocation(defaultLocation);
			connection.SetLastActivity(settings.ConnectionLifetime + SystemUtil.GetUnixTimeMilliseconds());
			connection.SetPool(this);
			connection.SetAlternateLocation(alternateLocation);
			connection.SetProperties(properties);
			connection.Open();
			lock (connections)
			{
				DestroyConnection(previous);
				connections.Add(connection);
				Interlocked.Increment(ref totalCount);
			}
			return connection;
		}

		/// <summary>
		/// Each created connection is queued at once and adds a permit. Creation stops yielding
		/// connections at MaxSize. With pooling disabled, ReleaseConnection destroys every
		/// connection, so nothing stays idle.
		/// </summary>
		private void Prefill()
		{
			for (int i = 0; i < settings.MinSize; i++)
			{
				PooledConnection connection = CreateConnection();
				if (connection != null)
					ReleaseConnection(connection);
			}
		}

		private void ApplyProperties(PooledConnection connection)
		{
			IObjectHolder keys = properties.GetKeys();
			while (keys.IsDirty())
			{
				string key = (string)keys.GetObject();
				connection.SetConnectionPropertyValue(key, properties.GetValue((object)key));
			}
		}

		/// <summary>
		/// Only the first builder passed is kept, and later calls are ignored.
		/// </summary>
		internal void InitializeBuilder(System.Data.Common.DbConnectionStringBuilder builder)
		{
			if (connectionStringBuilder == null)
				connectionStringBuilder = builder;
		}
	}

	/// <summary>
	/// ConnectionLifetime, IdleTimeout and AcquireTimeout are milliseconds, since the pool adds
	/// them to GetUnixTimeMilliseconds. MaxSize also becomes the semaphore maximum, and the
	/// Semaphore constructor throws if it is below 1.
	/// </summary>
	internal class PoolSettings
	{
		public int MinSize;

		public int MaxSize;

		public int ConnectionLifetime;

		public int IdleTimeout;

		public int AcquireTimeout;

		public bool PoolingEnabled;

		public PoolSettings(int minSize, int maxSize, int connectionLifetime, int idleTimeout, int acquireTimeout, bool poolingEnabled)
		{
			MinSize = minSize;
			MaxSize = maxSize;
			ConnectionLifetime = connectionLifetime;
			IdleTimeout = idleTimeout;
			AcquireTimeout = acquireTimeout;
			PoolingEnabled = poolingEnabled;
		}
	}

	internal class ConnectionStringWriter
	{
		public void Append(string key, string value)
		{
			AppendPair(builder, key, value);
		}

		public string Build()
		{
			return builder.ToString();
		}

		/// <summary>
		/// A null key adds nothing. A ';' is added only between pairs, and '=' in a key is doubled
		/// so the parser can tell it from the separator: key "a=b" with value "x" gives "a==b=x". A
		/// null value leaves just "key=".
		/// </summary>
		private static void AppendPair(TextBuilder text, string key, string value)
		{
			if (key == null)
				return;
			if (text.GetLength() > 0 && text.CharAt(text.GetLength() - 1) != ';')
				text.Append(";");
			text.Append(key.Replace("=", "=="));
			text.Append("=");
			if (value == null)
				return;
			// Simple values go in bare, and the empty string is written as ''. A value with double
			// quotes but no single quotes is wrapped in single quotes, so say "hi" becomes 'say
			// "hi"'. Any other value is wrapped in double quotes with inner double quotes doubled,
			// so it's becomes "it's".
			if (SimpleValuePattern.IsMatch(value))
			{
				text.Append(value.Equals("") ? "''" : value);
			}
			else if (value.IndexOf('"') > -1 && value.IndexOf('\'') == -1)
			{
				text.Append('\'');
				text.Append(value);
				text.Append('\'');
			}
			else
			{
				text.Append('"');
				text.Append(value.Replace("\"", "\"\""));
				text.Append('"');
			}
		}

		private TextBuilder builder = new TextBuilder();

		public ConnectionStringWriter()
		{
		}

		/// <summary>
		/// Matches values with no quote, '=', ';', whitespace or control character. The empty
		/// string matches as well.
		/// </summary>
		private static Regex SimpleValuePattern = new Regex(
				"^[^\"'=;\\s\\p{Cc}]*$",
				RegexOptions.Compiled);
	}

	/// <summary>
	/// ParseNext returns one pair per call and keeps position between calls, so repeated calls walk
	/// the string. Primary is the key with trailing whitespace trimmed, and Secondary is its
	/// invariant lower-case form. Tertiary is the value, which stays unset when the key has no
	/// value and is null for a key-only pair.
	/// </summary>
	internal class ConnectionStringParser
	{
		private const int StateStart = 1;

		private const int StateKey = 2;

		private const int StateKeyEquals = 3;

		private const int StateValueStart = 4;

		private const int StateValue = 5;

		private const int StateDoubleQuoted = 6;

		private const int StateDoubleQuoteEnd = 7;

		private const int StateSingleQuoted = 8;

		private const int StateSingleQuoteEnd = 9;

		private const int StateQuotedValueEnd = 10;

		private const int StateTrailing = 11;

		private const int StateKeyOnly = 12;

		private string connectionString;

		private int position;

		private TextBuilder buffer;

		private bool allowMissingValue = false;

		private char pairSeparator = ';';

		public ConnectionStringParser(string connectionString)
		{
			if (connectionString == null)
				throw ErrorFactory.Create(
					"ConnectionStringException",
					"The connection string is invalid.",
					new object[0]);
			this.connectionString = connectionString;
			position = 0;
			buffer = new TextBuilder();
		}

		public void SetAllowMissingValue(bool allow)
		{
			allowMissingValue = allow;
		}

		public void SetPairSeparator(char separator)
		{
			pairSeparator = separator;
		}

		public ColumnNames ParseNext()
		{
			// Returns null once the whole string has been consumed, which ends a caller's loop.
			if (position >= connectionString.Length)
				return null;
			ColumnNames pair = new ColumnNames();
			buffer.SetLength(0);
			int state = StateStart;
			int length = connectionString.Length;
			char current = '\0';
			for (; position < length; position++)
			{
				current = connectionString[position];
				switch (state)
				{
					// Leading separators and whitespace are skipped. A NUL switches to trailing
					// mode, where only whitespace or NUL may follow. A leading '=' gives an empty
					// key, which is rejected.
					case StateStart:
						if (!(pairSeparator == current || char.IsWhiteSpace(current)))
						{
							if (current == '\0')
								state = StateTrailing;
							else if ('=' == current)
								state = StateKeyEquals;
							else
							{
								state = StateKey;
								buffer.Append(current);
							}
						}
						break;
					case StateKey:
						if ('=' == current)
							state = StateKeyEquals;
						else if (allowMissingValue && pairSeparator == current)
						{
							state = StateKeyOnly;
							pair.Primary = TrimTrailing(buffer);
							pair.Secondary = Utilities.ToLowerInvariantCulture(pair.Primary);
						}
						else
							buffer.Append(current);
						break;
					case StateKeyEquals:
						// A doubled '=' is a literal '=' in the key: "a==b=c" gives key "a=b" with
						// value "c".
						if ('=' == current)
						{
							state = StateKey;
							buffer.Append('=');
						}
						else
						{
							// The character after '=' has not been consumed yet. The switch moves
							// to StateValueStart, and the block after the switch handles that same
							// character as the first character of the value.
							pair.Primary = TrimTrailing(buffer);
							pair.Secondary = Utilities.ToLowerInvariantCulture(pair.Primary);
							if (!(pair.Secondary != null && pair.Secondary.Length != 0))
								throw ErrorFactory.Create(
									"ConnectionStringException",
									"Invalid connection string syntax at index [{0}]",
									new object[1] { position });
							if (!IsValidKey(pair.Secondary, pairSeparator))
								throw ErrorFactory.Create(
									"ConnectionStringException",
									"Invalid connection string key name [{0}]",
									new object[1] { pair.Secondary });
							buffer.SetLength(0);
							state = StateValueStart;
						}
						break;
					// StateValueStart and StateValue do their work in the block after the switch,
					// so a state change within this iteration still sees the current character.
					case StateValueStart:
						break;
					case StateValue:
						break;
					case StateDoubleQuoted:
						if ('"' == current)
							state = StateDoubleQuoteEnd;
						else
						{
							if ('\0' == current)
								throw ErrorFactory.Create(
									"ConnectionStringException",
									"Invalid connection string syntax at index [{0}]",
									new object[1] { position });
							buffer.Append(current);
						}
						break;
					// A doubled quote inside quotes is one literal quote, so "x""y" parses to x"y.
					// Any other character ends the value, and the same character is then checked
					// by the StateQuotedValueEnd block below.
					case StateDoubleQuoteEnd:
						if ('"' == current)
						{
							state = StateDoubleQuoted;
							buffer.Append(current);
						}
						else
						{
							pair.Tertiary = GetValue(buffer, false);
							state = StateQuotedValueEnd;
						}
						break;
					case StateSingleQuoted:
						if ('\'' == current)
							state = StateSingleQuoteEnd;
						else
						{
							if ('\0' == current)
								throw ErrorFactory.Create(
									"ConnectionStringException",
									"Invalid connection string syntax at index [{0}]",
									new object[1] { position });
							buffer.Append(current);
						}
						break;
					case StateSingleQuoteEnd:
						if ('\'' == current)
						{
							state = StateSingleQuoted;
							buffer.Append(current);
						}
						else
						{
							pair.Tertiary = GetValue(buffer, false);
							state = StateQuotedValueEnd;
						}
						break;
					case StateQuotedValueEnd:
						break;
					case StateTrailing:
						if (!(current == 0 || char.IsWhiteSpace(current)))
							throw ErrorFactory.Create(
								"ConnectionStringException",
								"Invalid connection string syntax at index [{0}]",
								new object[1] { position });
						break;
					default:
						throw ErrorFactory.Create(
							"ConnectionStringException",
							"Invalid connection string syntax at index [{0}]",
							new object[1] { position });
				}
				// The break statements in these blocks leave the for loop with position on the
				// separator.
				if (state == StateValue)
				{
					if (pairSeparator == current)
						break;
					buffer.Append(current);
				}
				else if (state == StateValueStart)
				{
					// A quote counts only directly after '='. With "key= 'x'", the space starts an
					// unquoted value, and the value's trailing quote is rejected after the loop.
					if ('\'' == current)
						state = StateSingleQuoted;
					else if ('"' == current)
						state = StateDoubleQuoted;
					else if (pairSeparator != current && current != 0)
					{
						state = StateValue;
						buffer.Append(current);
					}
					else
						break;
				}
				else if (state == StateQuotedValueEnd || state == StateKeyOnly)
				{
					// After a quoted value or a key-only pair, only whitespace, the separator, or
					// NUL followed by trailing whitespace may come next.
					if (char.IsWhiteSpace(current))
						continue;
					if (pairSeparator == current)
						break;
					if (current == '\0')
						state = StateTrailing;
					else
						throw ErrorFactory.Create(
							"ConnectionStringException",
							"Invalid connection string syntax at index [{0}]",
							new object[1] { position });
				}
			}
			switch (state)
			{
				// Reaching the end in these states sets no further fields. A string holding only
				// separators or whitespace yields a pair whose fields were never set.
				case StateStart:
				case StateValueStart:
				case StateTrailing:
					break;
				// A bare key at the end is accepted only with allowMissingValue and gets a null
				// value. Otherwise it is a syntax error.
				case StateKey:
					if (allowMissingValue)
					{
						pair.Primary = TrimTrailing(buffer);
						pair.Secondary = Utilities.ToLowerInvariantCulture(pair.Primary);
						pair.Tertiary = null;
					}
					else
						throw ErrorFactory.Create(
							"ConnectionStringException",
							"Invalid connection string syntax at index [{0}]",
							new object[1] { position });
					break;
				case StateDoubleQuoted:
				case StateSingleQuoted:
					throw ErrorFactory.Create(
						"ConnectionStringException",
						"Invalid connection string syntax at index [{0}]",
						new object[1] { position });
				case StateKeyEquals:
					pair.Primary = TrimTrailing(buffer);
					pair.Secondary = Utilities.ToLowerInvariantCulture(pair.Primary);
					if (!(pair.Secondary != null && pair.Secondary.Length > 0))
						throw ErrorFactory.Create(
							"ConnectionStringException",
							"Invalid connection string syntax at index [{0}]",
							new object[1] { position });
					break;
				case StateValue:
					// Unquoted values are trimmed at both ends. A value ending in a quote, such as
					// a=x', is rejected. This also catches a quoted value that follows spaces.
					pair.Tertiary = GetValue(buffer, true);
					if (pair.Tertiary.Length > 0)
					{
						char last = pair.Tertiary[pair.Tertiary.Length - 1];
						if ('\'' == last || '"' == last)
							throw ErrorFactory.Create(
								"ConnectionStringException",
								"Invalid connection string syntax at index [{0}]",
								new object[1] { position });
					}
					break;
				case StateDoubleQuoteEnd:
				case StateSingleQuoteEnd:
				case StateQuotedValueEnd:
					pair.Tertiary = GetValue(buffer, false);
					break;
				case StateKeyOnly:
					pair.Tertiary = null;
					break;
				default:
					throw ErrorFactory.Create(
						"ConnectionStringException",
						"Invalid connection string syntax at index [{0}]",
						new object[1] { position });
			}
			// Moves past the separator that ended the pair so the next call starts on the
			// following pair. When the loop ran to the end, position already equals the length.
			if (current == pairSeparator && position < connectionString.Length)
				position++;
			return pair;
		}

		private static string TrimTrailing(TextBuilder text)
		{
			int end = text.GetLength();
			while (0 < end && char.IsWhiteSpace(text.CharAt(end - 1)))
				end--;
			return StringSlicer.Slice(text, 0, end);
		}

		/// <summary>
		/// With trim true, whitespace is cut from both ends. Quoted values pass false and keep
		/// their inner spacing.
		/// </summary>
		private static string GetValue(TextBuilder text, bool trim)
		{
			int end = text.GetLength();
			int start = 0;
			if (trim)
			{
				while (start < end && char.IsWhiteSpace(text.CharAt(start)))
					start++;
				while (start < end && char.IsWhiteSpace(text.CharAt(end - 1)))
					end--;
			}
			return StringSlicer.Slice(text, start, end);
		}

		/// <summary>
		/// Receives the lower-cased key. Leading whitespace and separators are already skipped in
		/// StateStart, so the NUL test is the one usually reached.
		/// </summary>
		private static bool IsValidKey(string key, char separator)
		{
			bool valid =
				key != null && 0 < key.Length && separator != key[0] &&
				!char.IsWhiteSpace(key[0]) && -1 == key.IndexOf('\0');
			return valid;
		}
	}

	internal class ConnectionOptionsDefaults
	{
		public ConnectionOptionsDefaults()
		{ }
	}

	/// <summary>
	/// Rows are laid out as a flat, row-major array matching the names. Values beyond a whole row
	/// are dropped: 10 names and 25 values give 2 rows and ignore the last 5.
	/// </summary>
	internal class PropertyDescriptorCollection2 : ItemCollection<ResultRow>
	{
		public PropertyDescriptorCollection2(string[] values) : this(values, DefaultPropertyNames)
		{ }

		protected internal PropertyDescriptorCollection2(string[] values, string[] names)
			: base(new ResultRow[0])
		{
			// The base receives an empty array, and Items is then replaced with a new list that
			// BuildRows fills.
			Items = new ItemList<ResultRow>();
			BuildRows(values, names);
		}

		public void BuildRows(string[] values, string[] names)
		{
			if (!(names != null && values != null && names.Length != 0 && values.Length != 0))
				return;
			int rowCount = values.Length / names.Length;
			for (int row = 0; row < rowCount; row++)
			{
				MirorelItem item = new MirorelItem();
				RssItem rssItem = new RssItem(item);
				rssItem.SetWritable(true);
				ResultRow result = rssItem;
				for (int column = 0; column < names.Length; column++)
				{
					try
					{
						// A DetailedException from one field leaves only that field unset, and the
						// row is still added.
						result.SetField(names[column], values[(row * names.Length) + column]);
					}
					catch (DetailedException)
					{ }
				}
				Items.Add(result);
			}
		}

		/// <summary>
		/// Orders by Category, then Name, with culture-aware string comparison. A null row compares
		/// as equal. If a DetailedException occurs, the comparison made so far is returned, which
		/// is 0 if it happened on Category.
		/// </summary>
		public override int Compare(ResultRow x, ResultRow y)
		{
			if (x == null || y == null)
				return 0;
			string[] keys = new string[2] { "Category", "Name" };
			int result = 0;
			try
			{
				for (int i = 0; i < keys.Length; i++)
				{
					string left = x.GetValueByName(keys[i]);
					string right = y.GetValueByName(keys[i]);
					result = left.CompareTo(right);
					if (result != 0)
						break;
				}
			}
			catch (DetailedException)
			{ }
			return result;
		}

		protected internal override string GetKey(ResultRow row)
		{
			try
			{
				// Rows are looked up by Name, and a row without one gets the empty key.
				return row.GetValueByName("Name");
			}
			catch (DetailedException)
			{
				return "";
			}
		}

		protected internal override void ThrowIndexOutOfRange(int index)
		{
			throw new DetailedException(
				"SqlException",
				ErrorFactory.Format(
					"Invalid porperty index [{0}].",
					new object[1] { index }));
		}

		protected internal override void ThrowKeyNotFound(string name)
		{
			throw new DetailedException(
				"SqlException",
				ErrorFactory.Format(
					"Invalid property name '{0}'.",
					new object[1] { name }));
		}

		/// <summary>
		/// The column order for the one-argument constructor. Values must be supplied ten per row
		/// in this order.
		/// </summary>
		public static string[] DefaultPropertyNames = new string[10] {
			"Name", "ShortDescription", "Type", "Values", "Default", "Category",
			"Required", "Value", "IsSessionProperty", "PropertyName"
		};
	}

	/// <summary>
	/// Subclasses supply the metadata queries. This base adds schema-file generation and
	/// transaction members that do nothing. The generating flag makes a GetColumns or Connect call
	/// made while generation runs skip generating, and finally always clears the flag.
	/// </summary>
	internal abstract class DataAccessBase : EvdeFen.Sql.IDataAccess
	{
		private bool generating;

		private ObjectCache objectCache;

		private ConnectionBase connection;

		public abstract string[] GetCatalogs();

		public abstract EvdeFen.Sql.SchemaInfo[] GetSchemas(string p0);

		public abstract EvdeFen.Sql.TableInfo[] GetTables(
				string p0,
				string p1,
				string p2);

		public abstract EvdeFen.Sql.TableInfo[] GetViews(
				string p0,
				string p1,
				string p2);

		public abstract EvdeFen.Sql.SpInfo[] GetProcedures(
				string p0,
				string p1,
				string p2);

		public abstract EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(
				string p0,
				string p1,
				string p2);

		public abstract EvdeFen.Sql.IResultSet PrepareQuery(EvdeFen.Sql.SQLQuery p0);

		public abstract EvdeFen.Sql.IResultSet ExecuteQuery(
				EvdeFen.Sql.SQLQuery p0,
				EvdeFen.Sql.QueryParameterCollection p1,
				int p2);

		public abstract void TestConnection();

		public abstract void Disconnect();

		public abstract EvdeFen.Sql.IDataAccess GetNext();

		public virtual void SetConnection(EvdeFen.Sql.IDataConnection dataConnection)
		{
			if (dataConnection is ConnectionBase)
				connection = (ConnectionBase)dataConnection;
		}

		/// <summary>
		/// Always returns an empty array here. The only work is generating a schema file for the
		/// table when GenerateSchemaFiles is "OnUse" and the ignore flag is not set.
		/// </summary>
		public virtual EvdeFen.Sql.ColumnInfo[] GetColumns(
				string catalog,
				string schema,
				string table)
		{
			if (!generating)
			{
				try
				{
					generating = true;
					string mode = connection.GetConnectionProperty("GenerateSchemaFiles");
					bool ignore = connection.GetFlag("_ignore_generateschemafiles", false);
					if (Utilities.EqualsInvariant("OnUse", mode) && !ignore)
						GenerateSchemaFile(catalog, schema, table);
				}
				finally
				{
					generating = false;
				}
			}
			return new EvdeFen.Sql.ColumnInfo[0];
		}

		public virtual EvdeFen.Sql.IndexInfo[] GetIndexes(
				string a,
				string b,
				string c)
		{
			EvdeFen.Sql.IndexInfo[] d = new EvdeFen.Sql.IndexInfo[0];
			return d;
		}

		/// <summary>
		/// When GenerateSchemaFiles is "OnStart", generates files for every table. With multiple
		/// schemas it covers each schema in the connection's catalog, and otherwise only the
		/// connection's own catalog and schema. The ignore property is parsed strictly and defaults
		/// to false.
		/// </summary>
		public virtual void Connect()
		{
			if (generating)
				return;
			try
			{
				generating = true;
				string mode = connection.GetConnectionProperty("GenerateSchemaFiles");
				string ignoreValue = connection.GetConnectionProperty("_ignore_generateschemafiles");
				bool ignore = Utilities.ParseBoolStrict(ignoreValue, false);
				if (Utilities.EqualsInvariant("OnStart", mode) && !ignore)
				{
					if (connection.GetOptionFlag(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false))
					{
						EvdeFen.Sql.SchemaInfo[] schemas = GetSchemas(connection.GetCatalogName());
						foreach (EvdeFen.Sql.SchemaInfo schema in schemas)
							GenerateSchemaFiles(schema.GetCatalogName(), schema.GetSchemaName());
					}
					else
					{
						GenerateSchemaFiles(connection.GetCatalogName(), connection.GetSchemaName());
					}
				}
			}
			finally
			{
				generating = false;
			}
		}

		public bool GetAutoCommit()
		{
			bool a = false;
			return a;
		}

		public EvdeFen.Sql.DbOption GetDbOption()
		{
			EvdeFen.Sql.DbOption a = null;
			return a;
		}

		public void SetAutoCommit(bool a)
		{ }

		public void BeginTransaction()
		{ }

		public void CommitTransaction()
		{ }

		public void RollbackTransaction()
		{ }

		public int GetIsolationLevel()
		{
			int a = 0;
			return a;
		}

		public void SetIsolationLevel(int a)
		{ }

		public void Reset()
		{ }

		/// <summary>
		/// Creates the object cache the first time it is needed. Skips the table when its metadata
		/// already loads from a schema file. A lookup error is logged, and generation still goes
		/// ahead.
		/// </summary>
		private void GenerateSchemaFile(string catalog, string schema, string table)
		{
			if (objectCache == null)
				objectCache = new ObjectCache(connection, this);
			string fileName = table + ".rsd";
			try
			{
				LoadResult result = SqlMetadataHelper.GetColumnMetadataSource(connection.GetResolvedLocation(), objectCache.GetSchema(), table);
				if (result == LoadResult.LoadedFromSchemaFile)
					return;
			}
			catch (Exception ex)
			{
				connection.LogMessage(Utilities.GetExceptionMessage(ex), 0);
			}
			PropertyMap inputs = new PropertyMap();
			// The output is a file named after the table with the .rsd extension, placed under the
			// resolved location. Catalog, schema and table inputs are set only when they are not
			// null.
			inputs.ReplaceValue("FileName", Utilities.CombinePath(connection.GetResolvedLocation(), fileName));
			if (catalog != null)
				inputs.ReplaceValue("CatalogName", catalog);
			if (schema != null)
				inputs.ReplaceValue("SchemaName", schema);
			if (table != null)
				inputs.ReplaceValue("TableName", table);
			try
			{
				try
				{
					// Enter and Exit bracket the script run, and Exit sits in finally so a failing
					// script still exits. Script errors are logged rather than thrown.
					DataAccessBase2.GenerateSchemaFilesSetting.Enter();
					RunSchemaScript(CreateSchemaScript + ".mirorel", inputs);
				}
				catch (Exception ex)
				{
					connection.LogMessage(Utilities.GetExceptionMessage(ex), 0);
				}
			}
			finally
			{
				DataAccessBase2.GenerateSchemaFilesSetting.Exit();
			}
		}

		/// <summary>
		/// A GetTables failure is logged and generates nothing. Only entries typed "TABLE" get
		/// files, so other types such as views are skipped.
		/// </summary>
		private void GenerateSchemaFiles(string catalog, string schema)
		{
			EvdeFen.Sql.TableInfo[] tables = null;
			try
			{
				tables = GetTables(catalog, schema, null);
			}
			catch (Exception ex)
			{
				connection.LogMessage(Utilities.GetExceptionMessage(ex), 0);
			}
			if (tables == null)
				return;
			foreach (EvdeFen.Sql.TableInfo table in tables)
			{
				if (Utilities.EqualsInvariant("TABLE", table.GetTableType()))
					GenerateSchemaFile(table.GetCatalogName(), table.GetSchemaName(), table.GetTableName());
			}
		}

		/// <summary>
		/// Returns the statements the batch collected. The result is an empty list when no script
		/// text is found, and may be partial when a DetailedException stops parsing.
		/// </summary>
		private ItemList<ResultRow> RunSchemaScript(string scriptName, PropertyMap inputs)
		{
			QueryRequest request = new QueryRequest(null, null, 0, scriptName, 1, AccessMode.None, inputs);
			StatementBatch batch = new StatementBatch();
			ISchemaEditor editor = objectCache.CreateRequest(request, batch);
			try
			{
				string location = Utilities.ResolvePath(connection.GetResolvedLocation(), false);
				string scriptPath = Utilities.GetLastPathSegment(editor, scriptName);
				string objectName = Utilities.GetBaseNameFromService(editor, scriptName);
				string script = objectCache.GetSchema().FindScript(scriptPath);
				// A missing script is logged as an invalid object name, qualified with the
				// profile's schema when it has one.
				if (Utilities.IsNullOrEmpty(script))
				{
					string qualifiedName = objectName;
					string schemaName = connection.GetSchemaFromProfile();
					if (schemaName != null && schemaName.Length > 0)
						qualifiedName = schemaName + "." + qualifiedName;
					connection.LogMessage(MessageCatalog.Format("Invalid object name '{0}'.", new object[1] { qualifiedName }),
							2);
					return new ItemList<ResultRow>();
				}
				RequestContext context = ((OperationCall)editor).GetContext();
				ScriptParser parser = new ScriptParser((string)null);
				// The binder is switched to schema-generation mode before parsing, so the attached
				// script writes schema output to the connection's location.
				context.GetBinder().GenerateSchema = true;
				context.GetBinder().SchemaLocation = connection.GetLocationPath();
				parser.ParseScript(location, scriptPath, script, null, null);
				parser.Attach(context);
			}
			catch (DetailedException)
			{ }
			return batch.GetStatements();
		}

		/// <summary>
		/// Base name of the schema-creation script. The .mirorel extension is added where the
		/// script is run.
		/// </summary>
		private static readonly string CreateSchemaScript = "CreateSchema";
	}
}
