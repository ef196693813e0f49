/*
 * Supplies pieces of a paged SQL result pipeline: a statement that runs a list of sub-statements
 * one at a time, a 128-bit string hash fed through a UTF-8 encoder, string ciphers chosen by name,
 * a slot ring that hands row pages from writer threads to a reader, and an abstract page provider.
 * PageProviderBase.ReadPage pulls raw rows through the subclass's FetchPage and TryFillBuffer,
 * splits schema rows from data rows and trims each page by flags packed into pageSize.
 * RowPageCache keeps pages in order across threads by pairing each slot with a round number that
 * the reader advances and writers wait for. CipherProvider.Create maps a cipher name to a concrete
 * provider, and unknown names yield null.
 */
namespace SqlFunctions
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Threading;
  using EvdeFen.Sql;

/// <summary>
/// Runs a fixed array of statements one by one. The constructor points at the first statement, and
/// ExecuteQuery2 runs the current one and wraps its result. Advance moves on and copies the next
/// statement's parser, fetch size and mode into the base fields.
/// </summary>
internal class CompositeStatement : DataQueryBase
{
	private DataQueryBase[] statements;

	private MultipleResultSetWrapper2 currentResult;

	/// <summary>
	/// Position in statements: 0 after construction, -1 after Reset, and -2 once Advance has run
	/// past the end.
	/// </summary>
	private int index = -1;

	public CompositeStatement(DataConnection connection, DataQueryBase[] statements)
	{
		base.context = connection;
		this.statements = statements;
		currentResult = null;
		index = 0;
	}

	public bool Advance()
	{
		// Incrementing before the range check means the first Advance selects statements[1], since
		// statements[0] is the one run before any Advance. With three statements, Advance returns
		// true twice, then returns false and parks index at -2.
		index++;
		DataQueryBase statement;
		bool advanced;
		if (index > -1 && index < statements.Length)
		{
			statement = GetParameters2();
			base.parser = statement.GetParser();
			fetchSize = statement.GetFetchSize();
			mode = statement.GetMode();
			advanced = true;
		}
		else
		{
			// Clearing the parser marks that no statement is current.
			base.parser = null;
			index = -2;
			advanced = false;
		}
		return advanced;
	}

	/// <summary>
	/// Returns the statement at index, or null when the array is absent or index lies outside
	/// 0..Length-1. That range excludes the -1 and -2 markers.
	/// </summary>
	public DataQueryBase GetParameters2()
	{
		DataQueryBase statement;
		if (statements == null)
		{
			statement = null;
		}
		else if (index >= statements.Length || index < 0)
		{
			statement = null;
		}
		else
		{
			statement = statements[index];
		}
		return statement;
	}

	public override IResultSet ExecuteQuery2(QueryParameterCollection queryParameters)
	{
		parameters = queryParameters;
		DataQueryBase statement = GetParameters2();
		if (statement == null)
		{
			throw new LogException("CDataStatement", ErrorFactory.W("No statement to execute.", new object[0]));
		}
		IResultSet result;
		result = statement.ExecuteQuery2(parameters);
		// The wrapper receives this composite as well as the raw result. It is both kept in
		// currentResult and returned to the caller.
		currentResult = new MultipleResultSetWrapper2(this, result);
		IResultSet wrapped;
		wrapped = currentResult;
		return wrapped;
	}

	public override int GetMaxRetries()
	{
		// Combines retry values by bitwise OR, not by sum or maximum. Statements reporting 1 and 2
		// give 3, and 2 and 2 give 2. The result is 0 when the array is null.
		int flags = 0;
		if (statements != null)
		{
			foreach (DataQueryBase statement in statements)
			{
				flags |= statement.GetMaxRetries();
			}
		}
		int result;
		result = flags;
		return result;
	}

	public override void Reset()
	{
		// Every statement is reset even if an earlier one throws. Only the first exception is kept
		// and rethrown after the state is cleared, so later failures are dropped.
		Exception error = null;
		if (statements != null)
		{
			foreach (DataQueryBase statement in statements)
			{
				try
				{
					statement.Reset();
				}
				catch (Exception ex)
				{
					if (error == null)
					{
						error = ex;
					}
				}
			}
			// With statements cleared, GetParameters2 returns null afterwards and ExecuteQuery2
			// throws.
			index = -1;
			statements = null;
			base.parser = null;
		}
		if (error != null)
		{
			throw error;
		}
	}

	/// <summary>
	/// Results come only through ExecuteQuery2; this override always returns null.
	/// </summary>
	protected internal override IResultSet ReadResult()
	{
		IResultSet result;
		result = null;
		return result;
	}
}

	/// <summary>
	/// Builds a 128-bit hash of UTF-8 text. Strings go through the encoder, which hands bytes back
	/// through Write. ComputeHashString then folds in the byte count, finishes both halves and
	/// returns them as decimal text.
	/// </summary>
	internal class Hash128Builder : IBufferSink
	{
		private ulong h1;
		private ulong h2;
		private int totalLength;
		private ChunkEncoder encoder;
		private byte[] buffer = new byte[8];
		/// <summary>
		/// Only the low 32 bits of Seed seed each half.
		/// </summary>
		private static ulong Seed = 3782874213u;

		public Hash128Builder()
		{
			// The encoder writes into this object, so AddString ends up in ProcessBytes via Write.
			encoder = new ChunkEncoder("utf-8", (IBufferSink) this);
			h1 = Seed & 4294967295u;
			h2 = Seed & 4294967295u;
		}

		public void AddString(string text)
		{
			encoder.WriteString(text);
		}

		public void ProcessBytes(byte[] data, int offset, int count)
		{
			ulong c1 = 9782798678568883157u;
			ulong c2 = 5545529020109919103u;
			ulong k1 = 0u;
			ulong k2 = 0u;
			// count & -16 rounds the length down to a multiple of 16. For count 37, blockEnd is
			// offset + 32 and tail is 5.
			int blockEnd = offset + (int)((long)count & -16L);
			int position = offset;
			// Each 16-byte block is read as two 64-bit words: k1 from the first 8 bytes and k2
			// from the next 8. Each word is multiplied, rotated and multiplied again before being
			// xored into its half. Each half then rotates, adds the other half and is scaled by 5
			// plus a constant, so the two halves depend on each other.
			while (position < blockEnd)
			{
				k1 = ReadUInt64At(data, position);
				k2 = ReadUInt64At(data, position + 8);
				k1 *= c1;
				k1 = (k1 << 31) | (k1 >> 33);
				k1 *= c2;
				h1 ^= k1;
				h1 = (h1 << 27) | (h1 >> 37);
				h1 += h2;
				h1 = h1 * 5 + 1390208809;
				k2 *= c2;
				k2 = (k2 << 33) | (k2 >> 31);
				k2 *= c1;
				h2 ^= k2;
				h2 = (h2 << 31) | (h2 >> 33);
				h2 += h1;
				h2 = h2 * 5 + 944331445;
				position += 16;
			}

			// The 1 to 15 leftover bytes are packed by hand, with tail byte i shifted by 8 times
			// (i mod 8). Bytes 8..14 go into k2 and bytes 0..7 into k1. For tail 11, k2 takes
			// bytes 8..10 and k1 takes bytes 0..7.
			k2 = 0u;
			k1 = 0u;
			int tail = count & 15;
			if (tail > 8)
			{
				if (tail >= 15)
				{
					k2 |= (ulong)data[blockEnd + 14] << 48;
				}
				if (tail >= 14)
				{
					k2 |= (ulong)data[blockEnd + 13] << 40;
				}
				if (tail >= 13)
				{
					k2 |= (ulong)data[blockEnd + 12] << 32;
				}
				if (tail >= 12)
				{
					k2 |= (ulong)data[blockEnd + 11] << 24;
				}
				if (tail >= 11)
				{
					k2 |= (ulong)data[blockEnd + 10] << 16;
				}
				if (tail >= 10)
				{
					k2 |= (ulong)data[blockEnd + 9] << 8;
				}
				k2 |= (ulong)data[blockEnd + 8];
				k2 *= c2;
				k2 = (k2 << 33) | (k2 >> 31);
				k2 *= c1;
				h2 ^= k2;
			}
			// A tail of 1 to 8 bytes reaches only this block; a tail above 8 runs both blocks.
			if (tail > 0)
			{
				if (tail >= 8)
				{
					k1 |= (ulong)data[blockEnd + 7] << 56;
				}
				if (tail >= 7)
				{
					k1 |= (ulong)data[blockEnd + 6] << 48;
				}
				if (tail >= 6)
				{
					k1 |= (ulong)data[blockEnd + 5] << 40;
				}
				if (tail >= 5)
				{
					k1 |= (ulong)data[blockEnd + 4] << 32;
				}
				if (tail >= 4)
				{
					k1 |= (ulong)data[blockEnd + 3] << 24;
				}
				if (tail >= 3)
				{
					k1 |= (ulong)data[blockEnd + 2] << 16;
				}
				if (tail >= 2)
				{
					k1 |= (ulong)data[blockEnd + 1] << 8;
				}
				k1 |= (ulong)data[blockEnd];
				k1 *= c1;
				k1 = (k1 << 31) | (k1 >> 33);
				k1 *= c2;
				h1 ^= k1;
			}
			// Tail bytes are mixed at the end of every call rather than carried over. The same
			// bytes split differently across Write calls can therefore give a different hash,
			// while totalLength still counts them all.
			totalLength += count;
		}

		public string ComputeHashString()
		{
			// Flushing first pushes any bytes the encoder still holds through ProcessBytes, so
			// they reach both the state and totalLength.
			encoder.Flush();
			// Both halves take the total byte count, are cross-added, mixed and cross-added again,
			// so every output bit depends on both halves.
			h1 ^= (ulong)totalLength;
			h2 ^= (ulong)totalLength;
			h1 += h2;
			h2 += h1;
			h1 = Mix(h1);
			h2 = Mix(h2);
			h1 += h2;
			h2 += h1;
			// string.Concat of two ulongs writes both in decimal with no separator, so h1 = 12 and
			// h2 = 345 give "12345". The length of the result therefore varies.
			string hash = string.Concat(h1, h2);
			return hash;
		}

		/// <summary>
		/// Spreads the bits of a 64-bit value by alternating an xor with its own value shifted
		/// right by 33 and two multiplications that wrap on overflow.
		/// </summary>
		private static ulong Mix(ulong value)
		{
			value ^= (value >> 33);
			value *= 18397679294719823053u;
			value ^= (value >> 33);
			value *= 14181476777654086739u;
			value ^= (value >> 33);
			ulong result = value;
			return result;
		}

		public static ulong ReadUInt64At(byte[] data, int offset)
		{
			// BitConverter reads 8 bytes at offset in the machine's byte order and throws if fewer
			// than 8 remain.
			ulong value = BitConverter.ToUInt64(data, offset);
			return value;
		}

		/// <summary>
		/// IBufferSink entry used by the encoder; it forwards each chunk unchanged.
		/// </summary>
		public void Write(byte[] data, int offset, int count)
		{
			this.ProcessBytes(data, offset, count);
		}
	}

	internal class CDataProviderException : LogException
	{

		public CDataProviderException(string message)
			: base(string.Empty, message)
		{
		}
	}

	/// <summary>
	/// Base for string ciphers selected by name. Create builds the matching subclass, and DeriveKey
	/// turns a password into fixed-length key material.
	/// </summary>
	internal abstract class CipherProvider
	{
		public static byte[] SaltBytes = new byte[8] { 0, 0, 0, 0, 0, 0, 0, 0 };

		public abstract string GetCipherName();

		public abstract string Encrypt(string text);

		public abstract string Decrypt(string text);

		public abstract void Release();

		protected CipherProvider()
		{
		}

		/// <summary>
		/// Matching uses string.Equals, so it is case-sensitive and cipherName must not be null.
		/// Unknown names return null rather than throwing. "AES256PKNEW" can yield a provider that
		/// reports "AES256PK" (see PublicKeyCipher.CreateNew).
		/// </summary>
		public static CipherProvider Create(string cipherName, string password)
		{
			CipherProvider provider;
			if (cipherName.Equals("AES256"))
			{
				provider = Aes256Cipher.CreateFromPassword(password);
			}
			else if (cipherName.Equals("AES256PK"))
			{
				provider = PublicKeyCipher.CreateLegacy(password);
			}
			else if (cipherName.Equals("AES256PKNEW"))
			{
				provider = PublicKeyCipher.CreateNew(password);
			}
			else if (cipherName.Equals("PASSWORD"))
			{
				provider = PasswordCipher.CreateWithPassword(password);
			}
			else
			{
				provider = null;
			}
			return provider;
		}

		public static byte[] DeriveKey(string password, int length)
		{
			byte[] source = StringUtil.qn(password);
			// key starts as length zero bytes. copyLength is the smaller of the array from
			// StringUtil.qn and length: a 10-byte array with length 48 gives 10, and a 60-byte
			// array gives 48.
			byte[] key = new byte[length];
			int copyLength = (source.Length <= length) ? source.Length : length;
			Clock.X(source, 0, key, 0, copyLength);
			byte[] result = key;
			return result;
		}
	}

	/// <summary>
	/// Holds a key, an iv and a single SecureChannel that is reused for every Encrypt and Decrypt
	/// call on the instance.
	/// </summary>
	internal sealed class Aes256Cipher : CipherProvider
	{
		private readonly byte[] key;

		private readonly byte[] iv;

		private readonly SecureChannel channel;

		private Aes256Cipher(byte[] key, byte[] iv)
		{
			channel = new SecureChannel();
			channel.SetLimit(1);
			channel.SetFlags(3);
			this.key = key;
			this.iv = iv;
		}

		public static Aes256Cipher CreateFromPassword(string password)
		{
			// The 48 bytes requested match the 32-byte key plus the 16-byte iv sized below.
			byte[] material = CipherProvider.DeriveKey(password, 48);
			byte[] key = new byte[32];
			byte[] iv = new byte[16];
			Clock.X(material, 0, key, 0, 32);
			Clock.X(material, 32, iv, 0, 16);
			Aes256Cipher cipher = new Aes256Cipher(key, iv);
			return cipher;
		}

		public override string GetCipherName()
		{
			string name = "AES256";
			return name;
		}

		/// <summary>
		/// The channel belongs to the instance and keeps state, so key, iv and data are set again
		/// on each call. Concurrent calls on one instance share that channel.
		/// </summary>
		public override string Encrypt(string text)
		{
			byte[] data = StringUtil.Ka(text, "utf-8");
			channel.SetTertiaryData(key);
			channel.SetSecondaryData(this.iv);
			channel.SetPrimaryData(data);
			byte[] encrypted = channel.ReadData();
			string result = StringUtil.nS(encrypted);
			return result;
		}

		public override string Decrypt(string text)
		{
			byte[] data = StringUtil.nL(text);
			channel.SetTertiaryData(key);
			channel.SetSecondaryData(this.iv);
			channel.SetPrimaryData(data);
			channel.Finish();
			byte[] decrypted = channel.ReadData();
			string result = StringUtil.Kg(decrypted, "utf-8");
			return result;
		}

		public override void Release()
		{
		}
	}

	/// <summary>
	/// Holds a 32-byte key and passes it with the data to a KeyStore. isNew only changes the name
	/// this instance reports.
	/// </summary>
	internal sealed class PublicKeyCipher : CipherProvider
	{
		private readonly byte[] key;

		private readonly KeyStore keyStore;

		private readonly bool isNew;

		private PublicKeyCipher(byte[] key, bool isNew)
		{
			keyStore = new KeyStore();
			this.key = key;
			this.isNew = isNew;
		}

		public static PublicKeyCipher CreateLegacy(string password)
		{
			byte[] material = CipherProvider.DeriveKey(password, 48);
			byte[] key = new byte[32];
			Clock.X(material, 0, key, 0, 32);
			PublicKeyCipher cipher = new PublicKeyCipher(key, false);
			return cipher;
		}

		/// <summary>
		/// When the bytes StringUtil.nL returns for password number at least 32, the first 32
		/// become the key. Fewer bytes, null, or any exception fall back to CreateLegacy, which
		/// yields an instance reporting "AES256PK".
		/// </summary>
		public static PublicKeyCipher CreateNew(string password)
		{
			try
			{
				byte[] material = StringUtil.nL(password);
				if (material != null && material.Length >= 32)
				{
					byte[] key = new byte[32];
					Clock.X(material, 0, key, 0, 32);
					return new PublicKeyCipher(key, true);
				}
			}
			catch (Exception)
			{
			}
			return CreateLegacy(password);
		}

		public override string GetCipherName()
		{
			// Reports which factory path produced the key, not necessarily the name that was
			// passed to Create.
			string name = isNew ? "AES256PKNEW" : "AES256PK";
			return name;
		}

		public override string Encrypt(string text)
		{
			byte[] data = StringUtil.Ka(text, "utf-8");
			byte[] encrypted = keyStore.T(key, data);
			string result = StringUtil.nS(encrypted);
			return result;
		}

		public override string Decrypt(string text)
		{
			byte[] data = StringUtil.nL(text);
			byte[] decrypted = keyStore.I(key, data);
			string result = StringUtil.Kg(decrypted, "utf-8");
			return result;
		}

		public override void Release()
		{
		}
	}

	/// <summary>
	/// Keeps the password as given and passes it, together with each text, to CryptoHelper.
	/// </summary>
	internal sealed class PasswordCipher : CipherProvider
	{
		private readonly string password;

		public PasswordCipher(string password)
		{
			this.password = password;
		}

		public static PasswordCipher CreateWithPassword(string password)
		{
			PasswordCipher cipher = new PasswordCipher(password);
			return cipher;
		}

		public override string GetCipherName()
		{
			string name = "PASSWORD";
			return name;
		}

		public override string Encrypt(string text)
		{
			string result = CryptoHelper.Encrypt(password, StringUtil.qX(text));
			return result;
		}

		public override string Decrypt(string text)
		{
			string result = StringUtil.qq(CryptoHelper.Decrypt(password, text));
			return result;
		}

		public override void Release()
		{
		}
	}

	/// <summary>
	/// Ring of slotCount slots that moves row pages from writers calling DownloadPage to a reader
	/// calling GetPage, in page order. Page p uses slot p % slotCount in round p / slotCount. A
	/// slot's version is the round it accepts next; its counter is 1 while it holds an unread page
	/// and 0 while it is empty.
	/// </summary>
	internal class RowPageCache : ICleanable, IGroupSink
	{
		private int mode;

		private AtomicCounter readCounter;

		private AtomicCounter writeCounter;

		private int slotCount;

		private PageSlot[] slots;

		private DataConnection connection;

		internal static byte[] buffer;

		public RowPageCache(int slotCount, int mode, DataConnection connection)
		{
			this.mode = mode;
			this.slotCount = slotCount;
			this.connection = connection;
			readCounter = new AtomicCounter(0);
			writeCounter = new AtomicCounter(0);
			slots = new PageSlot[this.slotCount];
			for (int index = 0; index < this.slotCount; index++)
			{
				slots[index] = new PageSlot(0);
			}
		}

		public void DownloadPage(int page, RecordList<IValueNode> rows)
		{
			// In mode 2 the caller's page number is replaced by the next writeCounter value, so
			// pages are numbered 0, 1, 2 in the order writers arrive. Other modes use the caller's
			// number as given.
			if (mode == 2)
			{
				page = writeCounter.NextValue();
			}
			PushPage(page, rows);
		}

		/// <summary>
		/// Does not block: it returns null when the next page has not been pushed yet, so callers
		/// must poll.
		/// </summary>
		public RecordList<IValueNode> GetPage(long startTicks)
		{
			RecordList<IValueNode> rows = ReadNextPage(startTicks);
			return rows;
		}

		/// <summary>
		/// After Release, slots is null and any further push or read throws.
		/// </summary>
		public void Release()
		{
			slots = null;
		}

		/// <summary>
		/// Peeks at the number of the next page to be read without consuming it.
		/// </summary>
		public int NextPageIndex()
		{
			int page = readCounter.GetValue();
			return page;
		}

		private RecordList<IValueNode> ReadNextPage(long startTicks)
		{
			RecordList<IValueNode> rows = null;
			int page = readCounter.GetValue();
			// With slotCount 4, page 6 maps to slot 2, round 1.
			int slotIndex = page % slotCount;
			int round = page / slotCount;
			PageSlot slot = slots[slotIndex];
			lock (slot)
			{
				// Only a full slot whose version equals the expected round can be read. If slot 2
				// still holds unread page 2 (version 0) when page 6 is asked for, the call returns
				// null.
				if (slot.counter.GetValue() != 1 || slot.version != round)
				{
					return null;
				}
				rows = slot.rows;
				// Advancing version to round + 1 lets the writer of this slot's next page proceed
				// (page 10 after page 6, with 4 slots). PulseAll wakes the writers waiting on this
				// slot.
				slot.version = round + 1;
				readCounter.NextValue();
				slot.counter.SetValue(0);
				PulseAll(slot);
			}
			if (rows != null)
			{
				long now = Clock.x();
				SqlTextBuilder message = new SqlTextBuilder();
				message.Ym("[Read] ").Ym("page [").Ym(page).Ym(" ").Ym(slotIndex).Ym("/")
					.Ym(round)
					.Ym("], rows[")
					.Ym(slot.rows.CountItems())
					.Ym("], time [")
					.Ym(now - startTicks)
					.Ym("].");
				if (connection != null)
				{
					connection.WriteLog(message.ToString(), 2, "EXEC", "Page  ");
				}
			}
			return rows;
		}

		/// <summary>
		/// Blocks until the reader has emptied this slot and advanced it to this page's round. With
		/// 4 slots, page 6 waits until page 2 has been read.
		/// </summary>
		private void PushPage(int page, RecordList<IValueNode> rows)
		{
			int slotIndex = page % slotCount;
			int round = page / slotCount;
			SqlTextBuilder message = new SqlTextBuilder();
			message.Ym("[Download ] prepare push page [").Ym(page).Ym(", ")
				.Ym(slotIndex)
				.Ym("/")
				.Ym(round)
				.Ym("], rows [")
				.Ym(rows.CountItems())
				.Ym("].");
			if (connection != null)
			{
				connection.WriteLog(message.ToString(), 2, "EXEC", "Page  ");
			}
			PageSlot slot = slots[slotIndex];
			long start = Clock.x();
			lock (slot)
			{
				while (round != slot.version || slot.counter.GetValue() != 0)
				{
					// Each wait releases the lock and returns after at most 20 ms, so a missed
					// pulse only delays the writer, and the condition is checked again.
					WaitOn(slot, 20);
				}
				slot.rows = rows;
				slot.counter.SetValue(1);
			}
			long end = Clock.x();
			message = new SqlTextBuilder();
			message.Ym("[Download ] push page [").Ym(page).Ym(", ")
				.Ym(slotIndex)
				.Ym("/")
				.Ym(round)
				.Ym("] rows [")
				.Ym(rows.CountItems())
				.Ym("] time [")
				.Ym(end - start)
				.Ym("].");
			if (connection != null)
			{
				connection.WriteLog(message.ToString(), 2, "EXEC", "Page  ");
			}
		}

		/// <summary>
		/// An interrupt during the wait is swallowed; the caller's loop checks its condition again.
		/// </summary>
		private void WaitOn(object monitor, int timeout)
		{
			try
			{
				Monitor.Wait(monitor, timeout);
			}
			catch (ThreadInterruptedException)
			{
			}
		}

		private void PulseAll(object monitor)
		{
			Monitor.PulseAll(monitor);
		}
	}

	/// <summary>
	/// One cell of the ring. version starts at 0, so only round-0 pages fit first.
	/// </summary>
	internal sealed class PageSlot
	{
		public int version;

		public AtomicCounter counter;

		public RecordList<IValueNode> rows;

		public PageSlot(int initialValue)
		{
			version = 0;
			counter = new AtomicCounter(initialValue);
		}
	}

	/// <summary>
	/// Integer counter whose increment and set use Interlocked; GetValue is a plain read.
	/// </summary>
	internal sealed class AtomicCounter
	{
		private int value;

		public AtomicCounter(int value)
		{
			this.value = value;
		}

		public AtomicCounter()
			: this(0)
		{
		}

		public int GetValue()
		{
			int current = value;
			return current;
		}

		/// <summary>
		/// Returns the value before the increment: starting from 0, it returns 0 and leaves 1.
		/// </summary>
		public int NextValue()
		{
			int previous = Interlocked.Increment(ref value) - 1;
			return previous;
		}

		public void SetValue(int newValue)
		{
			Interlocked.Exchange(ref value, newValue);
		}
	}

	/// <summary>
	/// Base for paged result sets. Subclasses supply FetchPage for raw rows and TryFillBuffer to
	/// ask for more. ReadPage turns these into the current page and the separate schema rows, and
	/// builds column info for pass-through queries.
	/// </summary>
	internal abstract class PageProviderBase : IResultSet2, IKeyedAction
	{
		protected internal DataAccessBase3 owner;

		protected internal DataConnection context;

		protected internal ColumnCollection pageSource;

		protected internal IScriptContext registry;

		protected internal object key;

		protected internal IDataStatement statement;

		protected internal SQLQuery query;

		protected internal int pageSize;

		protected internal int pageIndex;

		protected internal long startTicks;

		protected internal long startTime;

		protected internal Exception lastError;

		protected internal bool isDone;

		protected internal RecordList<IValueNode> currentPage;

		protected internal RecordList<IValueNode> schemaPage;

		protected internal ColumnInfoCollection columnInfo;

		protected internal Queue<string> pendingStates;

		public abstract bool TryFillBuffer();

		public abstract string GetCurrentToken();

		protected internal abstract RecordList<IValueNode> FetchPage();

		public abstract void ApplyState(string state);

		protected internal PageProviderBase(DataAccessBase3 owner, DataConnection context, IScriptContext registry, ColumnCollection pageSource, IDataStatement statement, SQLQuery query, object key, int pageSize)
		{
			this.owner = owner;
			this.context = context;
			this.pageSource = pageSource;
			this.statement = statement;
			this.query = query;
			this.pageSize = pageSize;
			this.registry = registry;
			this.key = key;
			isDone = false;
			startTime = Clock.x();
			pendingStates = new Queue<string>();
			// registry must be non-null; the provider registers itself under "pageprovider" as
			// soon as it is built.
			this.registry.SetContextValue("pageprovider", this);
		}

		/// <summary>
		/// Returns the schema rows split off by ReadPage. It is null until a page containing schema
		/// rows has been read.
		/// </summary>
		public RecordList<IValueNode> ReadPageRows()
		{
			RecordList<IValueNode> rows = schemaPage;
			return rows;
		}

		public ColumnInfoCollection GetState()
		{
			ColumnInfoCollection columns = columnInfo;
			return columns;
		}

		/// <summary>
		/// Computes the page once; later calls return the cached currentPage until it is cleared.
		/// </summary>
		public RecordList<IValueNode> ReadPage()
		{
			if (currentPage == null)
			{
				RecordList<IValueNode> rows = null;
				try
				{
					rows = FetchPage();
				}
				catch (LogException ex)
				{
					// An exception that passes the InternalError check becomes an empty page and
					// is kept in lastError for GetError. This happens only while the connection's
					// ThrowsKeyNotFound property is false. Any other LogException propagates.
					bool isInternal = StringUtil.OJ(ex, typeof(InternalError));
					if (isInternal && !context.GetBoolProperty("ThrowsKeyNotFound", false))
					{
						rows = new RecordList<IValueNode>();
						lastError = ex;
					}
					else
					{
						throw;
					}
				}
				if (!isDone)
				{
					// Loops until a fetch returns rows or TryFillBuffer reports nothing more. Each
					// pass reshapes currentPage from the latest rows, so an empty first fetch
					// followed by a full one ends with the full one.
					while (!isDone)
					{
						bool passThrough = DataConnectionHelper.IsPassThroughQuery(query, context);
						if (passThrough)
						{
							SqlTable table = null;
							// The table comes from the parsed statement, else from the third token
							// of the original SQL text, else it is "DUMMY".
							if (query.GetQuery().GetStatement() == null)
							{
								SqlTokenizer tokenizer = new SqlTokenizer(query.GetQuery().GetOriginal());
								string[] tokens = SqlTokenizerHelper.T(tokenizer);
								if (tokens.Length >= 3)
								{
									table = new SqlTable(tokens[2]);
								}
							}
							else
							{
								table = query.GetQuery().GetStatement().GetTable();
							}
							if (table == null)
							{
								table = new SqlTable("DUMMY");
							}
							// Column info is generated only when no row carries @isschema;
							// otherwise it is cleared.
							if (!HasSchemaRow(rows))
							{
								columnInfo = BuildSchemaColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), rows);
							}
							else
							{
								columnInfo = null;
							}
							// pageSize also carries flags. Flag two gives an empty page, flag
							// eight keeps only the first row, and otherwise all rows are kept.
							// With flag eight and no rows, currentPage is left as it was.
							if (ConnectionModeFlags.HasFlagTwo(pageSize))
							{
								currentPage = new RecordList<IValueNode>();
							}
							else if (ConnectionModeFlags.HasFlagEight(pageSize))
							{
								if (rows != null && rows.CountItems() > 0)
								{
									RecordList<IValueNode> firstRow = new RecordList<IValueNode>();
									firstRow.Add(rows.GetAt(0));
									currentPage = firstRow;
								}
							}
							else
							{
								currentPage = rows;
							}
						}
						else if (HasSchemaRow(rows))
						{
							// Schema rows are split off only from the leading run. [data, schema,
							// data] yields schema [schema] and data [data, data], because no
							// schema row had been seen before the first data row. [schema, data,
							// schema] puts the last schema row among the data.
							bool inSchema = true;
							schemaPage = new RecordList<IValueNode>();
							RecordList<IValueNode> dataRows = new RecordList<IValueNode>();
							for (int index = 0; index < rows.CountItems(); index++)
							{
								IValueNode row = rows.GetAt(index);
								if (inSchema && row.GetValue("@isschema") != null)
								{
									schemaPage.Add(row);
								}
								else
								{
									if (schemaPage.CountItems() > 0)
									{
										inSchema = false;
									}
									dataRows.Add(row);
								}
							}
							if (ConnectionModeFlags.HasFlagTwo(pageSize))
							{
								currentPage = new RecordList<IValueNode>();
							}
							else if (ConnectionModeFlags.HasFlagEight(pageSize))
							{
								if (dataRows != null && dataRows.CountItems() > 0)
								{
									RecordList<IValueNode> firstRow = new RecordList<IValueNode>();
									firstRow.Add(dataRows.GetAt(0));
									currentPage = firstRow;
								}
							}
							else
							{
								currentPage = dataRows;
							}
						}
						else if (ConnectionModeFlags.HasFlagTwo(pageSize))
						{
							currentPage = new RecordList<IValueNode>();
						}
						else if (ConnectionModeFlags.HasFlagEight(pageSize))
						{
							if (rows != null && rows.CountItems() > 0)
							{
								RecordList<IValueNode> firstRow = new RecordList<IValueNode>();
								firstRow.Add(rows.GetAt(0));
								currentPage = firstRow;
							}
						}
						else
						{
							currentPage = rows;
						}
						if (rows != null && rows.CountItems() > 0)
						{
							isDone = true;
						}
						else if (TryFillBuffer())
						{
							rows = FetchPage();
						}
						else
						{
							isDone = true;
						}
					}
				}
				else
				{
					// When isDone is already set, keeps fetching until rows are non-empty or the
					// buffer cannot be refilled. The rows are then used as they are, with no
					// schema split or pageSize flags.
					while (rows == null || rows.CountItems() == 0)
					{
						if (!TryFillBuffer())
						{
							break;
						}
						rows = FetchPage();
					}
					currentPage = rows;
				}
			}
			return currentPage;
		}

		/// <summary>
		/// Runs the handler with retries and throws the first collected error.
		/// </summary>
		protected internal static void ValidateStatement(DataConnection connection, IRowProvider provider)
		{
			RetryingRequestHandler handler = new RetryingRequestHandler(connection, provider);
			handler.ExecuteWithRetry();
			RecordList<FilterCondition2> errors = handler.GetErrors();
			if (errors.CountItems() > 0)
			{
				throw errors.GetAt(0);
			}
		}

		/// <summary>
		/// Same check as ValidateStatement, but returns the fetched rows when no error was
		/// collected.
		/// </summary>
		protected internal RecordList<IValueNode> RunValidation(RetryingRequestHandler handler)
		{
			RecordList<IValueNode> rows = handler.FetchWithRetry();
			RecordList<FilterCondition2> errors = handler.GetErrors();
			RecordList<IValueNode> result;
			if (errors.CountItems() > 0)
			{
				throw errors.GetAt(0);
			}
			result = rows;
			return result;
		}

		/// <summary>
		/// A null source gives an empty collection, so callers always get a new, non-null
		/// collection.
		/// </summary>
		protected internal static ColumnCollection CloneParameters(ColumnCollection source)
		{
			ColumnCollection copy;
			if (source == null)
			{
				copy = new ColumnCollection();
			}
			else
			{
				copy = new ColumnCollection();
				IValueSource keys = source.G();
				while (keys.YO())
				{
					object name = keys.Yi();
					copy.o(name, source.W(name));
				}
			}
			return copy;
		}

		/// <summary>
		/// Dropping the cached page makes the next ReadPage fetch again. If a "statestore" object
		/// is registered, it is cast to IScopeRegistry and StartAll is called.
		/// </summary>
		public virtual void Close()
		{
			if (currentPage != null)
			{
				currentPage = null;
			}
			IScopeRegistry stateStore = (IScopeRegistry)registry.GetContextObject("statestore");
			if (stateStore != null)
			{
				stateStore.StartAll();
			}
		}

		public Exception GetError()
		{
			Exception error = lastError;
			return error;
		}

		protected internal bool HasSchemaRow(RecordList<IValueNode> rows)
		{
			if (rows != null && rows.CountItems() > 0)
			{
				for (int index = 0; index < rows.CountItems(); index++)
				{
					IValueNode row = rows.GetAt(index);
					try
					{
						if (row.GetValue("@isschema") != null)
						{
							return true;
						}
					}
					catch (LogException)
					{
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Builds column info for a pass-through result. Entries of type 6 in the procedure
		/// parameter rows come first, with their own ordinals. Names from the data follow, with
		/// positions counted from 0, and names already added are skipped.
		/// </summary>
		private ColumnInfoCollection BuildSchemaColumns(string catalog, string schema, string table, RecordList<IValueNode> rows)
		{
			SpParameterInfoList parameterRows = context.GetProcedureParamRows(catalog, schema, table);
			RecordList<ColumnInfo> columns = new RecordList<ColumnInfo>();
			RecordList<string> names = new RecordList<string>();
			for (int index = 0; index < parameterRows.T(); index++)
			{
				if (parameterRows.GetParamTypeAt(index) == 6)
				{
					string paramCatalog = parameterRows.GetCatalogNameAt(index);
					string paramSchema = parameterRows.GetSchemaNameAt(index);
					string procedure = parameterRows.GetProcedureNameAt(index);
					string parameterName = parameterRows.GetParameterNameAt(index);
					int size = parameterRows.GetAt(index);
					int ordinal = parameterRows.GetOrdinalAt(index);
					string typeName = SqlSchemaHelper.GetDataTypeName(parameterRows.GetDataTypeAt(index));
					columns.Add(SqlSchemaHelper.CreateColumnInfo(paramCatalog, paramSchema, procedure, parameterName, size + "", ordinal, typeName, false, true, null, "", "", "", false, null, false));
					names.Add(parameterName);
				}
			}
			// A null catalog or schema falls back to the connection's defaults; this applies only
			// to the generated columns.
			catalog = catalog ?? context.GetCatalogName();
			schema = schema ?? context.GetSchemaName();
			int position = 0;
			Hashtable values = null;
			// The first row is cast to RssItem. If it has record data, only that row's hashtable
			// keys become columns.
			if (rows != null && rows.CountItems() > 0 && ((RssItem)rows.GetAt(0)).HasRecordData())
			{
				values = ((RssItem)rows.GetAt(0)).GetHashtable();
			}
			if (values != null)
			{
				HashtableKeyList keys = new HashtableKeyList(values);
				keys.I();
				for (int index = 0; index < keys.T(); index++)
				{
					string keyName = keys.J(index);
					if (!ContainsName(names, keyName))
					{
						columns.Add(SqlSchemaHelper.CreateColumnInfo(catalog, schema, table, keys.J(index), "2000", position++, "string", false, true, null, "", "", "", false, null, false));
						names.Add(keyName);
					}
				}
			}
			else
			{
				ItemEnumerator<IValueNode> enumerator = rows.CreateEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						IValueNode row = enumerator.Current;
						string[] rowNames = row.GetNames();
						foreach (string rowName in rowNames)
						{
							// values is always null in this branch, so the count always comes from
							// the row. When IsForceReconnect is true, the count is clamped to 0 or
							// 1.
							int valueCount = (values == null) ? row.GetValueCount(rowName) : 1;
							if (context.IsForceReconnect())
							{
								valueCount = ((valueCount > 0) ? 1 : 0);
							}
							// For a name with 3 values, "name#" is added once, followed by three
							// columns named "name#" plus StringUtil.Xv of 1, 2 and 3.
							if (valueCount > 1)
							{
								string arrayName = rowName + "#";
								if (!ContainsName(names, arrayName))
								{
									columns.Add(SqlSchemaHelper.CreateColumnInfo(catalog, schema, table, arrayName, "2000", position++, "string", false, true, null, "", "", "", false, null, false));
									names.Add(arrayName);
								}
							}
							for (int item = 0; item < valueCount; item++)
							{
								string columnName;
								if (valueCount > 1)
								{
									columnName = rowName + "#" + StringUtil.Xv(item + 1);
								}
								else
								{
									columnName = rowName;
								}
								// A name for which StringUtil.sx matches "rows@next" never becomes
								// a column.
								if (!StringUtil.sx(columnName, "rows@next") && !ContainsName(names, columnName))
								{
									columns.Add(SqlSchemaHelper.CreateColumnInfo(catalog, schema, table, columnName, "2000", position++, "string", false, true, null, "", "", "", false, null, false));
									names.Add(columnName);
								}
							}
						}
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
			}
			return new ColumnInfoCollection(columns.ToTypedArray(typeof(ColumnInfo)));
		}

		/// <summary>
		/// Linear scan that compares with StringUtil.sx, so adding n columns costs on the order of
		/// n² comparisons.
		/// </summary>
		private bool ContainsName(RecordList<string> names, string name)
		{
			ItemEnumerator<string> enumerator = names.CreateEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					string current = enumerator.Current;
					if (StringUtil.sx(current, name))
					{
						return true;
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return false;
		}
	}
}
