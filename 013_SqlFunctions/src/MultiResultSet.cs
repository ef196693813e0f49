/*
 * Runs a batch of data statements as one multi-result command, hashes streamed text, encrypts
 * strings with AES variants, hands result pages from a producer to a consumer through a ring of
 * slots, and turns fetched rows into cached pages and column metadata. StatementBatch2.Execute
 * runs the first statement and wraps its result in a MultiResultSet. Each NextResult then calls
 * PreEvaluate to advance the batch index, runs the next statement and swaps in its result, so both
 * classes depend on the batch's index and statement array. PageBuffer pairs PushPage with ReadPage
 * through per-slot version numbers and a gate flag held in PageSlot and AtomicCounter.
 * PageProviderBase pulls pages from its subclass's FetchPage and splits schema rows from data rows
 * before caching them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using EvdeFen.Sql;

namespace SqlFunctions {
    /// <summary>
    /// Presents the batch's results one at a time as a single result set. Row and metadata calls go
    /// to the current inner result, and failures are rewrapped in DetailedException with the
    /// category "MultipleResultSet".
    /// </summary>
    internal class MultiResultSet: IResultSet, IMultipleResultSet {
        private StatementBatch2 batch;
        /// <summary>
        /// Result of the statement the batch currently points at. It is null once NextResult has
        /// run out of statements, has failed, or has received a null result.
        /// </summary>
        private IResultSet current;
        public MultiResultSet(StatementBatch2 batch, IResultSet current) { this.batch = batch; this.current = current; }
        /// <summary>
        /// Clears the current result first, so that if advancing fails or the batch is exhausted,
        /// later Next, Absolute and GetMetadata calls return false or null instead of reading the
        /// old result. PreEvaluate moves the batch index forward, and a false return means no
        /// statements remain. A statement that returns a null result also ends the sequence with
        /// false.
        /// </summary>
        public bool NextResult() {
            try {
                current = null;
                if (!batch.PreEvaluate()) { return false; }
                DataStatementBase statement = batch.CurrentStatement();
                // Raised when PreEvaluate reported success but no statement is found at the
                // current index.
                if (statement == null) {throw new DetailedException("EvdeFenStatement", ErrorFactory.Q("No statement to execute."));}
                IResultSet result = statement.Execute(batch.GetCommandParameters());
                if (result == null) {return false;}
                current = result; return true;
            } catch (Exception ex) {
                throw new DetailedException("MultipleResultSet", ExceptionFormatter.L(ex));
            }
        }
        /// <summary>
        /// Previous, Next and Absolute return false without touching the batch when no result is
        /// current. Errors from the inner result keep the original exception as the inner cause.
        /// </summary>
        public bool Previous() {
            try { if (current != null) {return current.Previous();}} catch (Exception ex) {
                throw new DetailedException("MultipleResultSet", ExceptionFormatter.L(ex), ex);
            }
            return false;
        }
        public bool Next() {
            try { if (current != null) { return current.Next(); } }
            catch (Exception ex) {
                throw new DetailedException("MultipleResultSet", ExceptionFormatter.L(ex), ex);
            }
            return false;
        }
        public bool Absolute(int row) {
            try { if (current != null) { return current.Absolute(row); } } catch (Exception ex) {
                throw new DetailedException("MultipleResultSet", ExceptionFormatter.L(ex), ex);
            }
            return false;
        }
        /// <summary>
        /// Closes the current result and then every statement in the batch. Both steps share one
        /// try, so a failure in the first step skips the batch cleanup.
        /// </summary>
        public void Close() { try { if (current != null) { current.Close(); }
            if (batch != null) {batch.CloseResources();}
        } catch (Exception ex) { throw new DetailedException("MultipleResultSet", ExceptionFormatter.L(ex), ex); } }
        public EvdeFen.Sql.ColumnInfo[] GetMetadata() { try { if (current != null) {return current.GetMetadata();}} catch (Exception ex) { throw new DetailedException(
            "MultipleResultSet", ExceptionFormatter.L(ex), ex); } return null; }
        /// <summary>
        /// Unlike the cursor methods, GetValue has no null check, so calling it with no current
        /// result fails, and that failure is wrapped like any other.
        /// </summary>
        public object GetValue(int column) { try {return current.GetValue(column);} catch (Exception ex) { throw new DetailedException("MultipleResultSet", ExceptionFormatter.L(ex), ex); } }
        public object GetValue(int column, int kind) { try { return current.GetValue(column,kind); } catch (Exception ex) { throw new DetailedException(
            "MultipleResultSet", ExceptionFormatter.L(ex), ex); } }
        /// <summary>
        /// GetColumnCount and GetRowsAffected report 0 and -1 when no result is current, and pass
        /// errors through without wrapping.
        /// </summary>
        public int GetColumnCount() { if (current != null) { return current.GetColumnCount(); } return 0; }
        public int GetRowsAffected() { if (current != null) { return current.GetRowsAffected(); } return -1; }
        public void AddNextPageWatcher(INextPageWatcher watcher) { current.AddNextPageWatcher(watcher); }
        public IResultSet GetInnerResultSet() { IResultSet result = current; return result; }
    }
    /// <summary>
    /// Batch of statements executed in order. The query, commandType and behavior fields inherited
    /// from DataStatementBase are rewritten to mirror the statement at the current index.
    /// </summary>
    internal class StatementBatch2: DataStatementBase {
        private DataStatementBase[] statements;
        private MultiResultSet multiResult;
        /// <summary>
        /// Position in statements. The constructor sets it to 0 so that Execute runs the first
        /// statement; -2 marks an exhausted batch and -1 a closed one.
        /// </summary>
        private int index = -1;
        public StatementBatch2(ConnectionBase conn, DataStatementBase[] statements) { connection = conn; this.statements = statements; multiResult = null; index = 0; }
        /// <summary>
        /// Advances to the next statement and copies its query, command type and behavior onto the
        /// batch. Trace with three statements: Execute runs index 0; the next two calls move to 1
        /// and 2 and return true; the call after that makes it 3, sets -2 and returns false. From
        /// -2, a further call reaches -1, fails the range check and resets to -2, so the batch
        /// stays exhausted.
        /// </summary>
        public bool PreEvaluate() {
            index++;
            if (index > -1 && index < statements.Length) { DataStatementBase statement = CurrentStatement(); query = statement.GetQuery(); commandType = statement.GetCommandType(); behavior = statement.GetBehavior(); return true;
            } else { query = null; index = -2; return false; }
        }
        /// <summary>
        /// Returns null for a cleared statement array or for any index outside the array, including
        /// the -1 and -2 markers.
        /// </summary>
        public DataStatementBase CurrentStatement() { if (statements == null) {return null;} if (index < statements.Length && index >= 0) {return statements[index];} return null; }
        /// <summary>
        /// Runs only the statement at the current index and wraps its result, so the caller steps
        /// through the remaining statements with NextResult. The given parameters are stored in the
        /// inherited parameters field.
        /// </summary>
        public override IResultSet Execute(QueryParameterCollection commandParameters) {
            parameters = commandParameters; DataStatementBase statement = CurrentStatement(); if (statement == null) {throw new DetailedException("EvdeFenStatement", ErrorFactory.Q("No statement to execute."));}
            IResultSet result = statement.Execute(parameters); multiResult = new MultiResultSet(this, result); IResultSet resultSet = multiResult; return resultSet;
        }
        /// <summary>
        /// Combines the statements' fetch sizes with bitwise OR: sizes 64 and 32 give 96, while 100
        /// and 100 give 100. An empty or cleared batch gives 0.
        /// </summary>
        public override int GetFetchSize() { int size = 0; if (statements != null) { foreach (DataStatementBase statement in statements) { size |= statement.GetFetchSize(); } } int total = size; return total; }
        /// <summary>
        /// Closes every statement even if some fail. It keeps only the first exception and rethrows
        /// it after the index, array and query have been reset. A second call finds statements null
        /// and does nothing.
        /// </summary>
        public override void CloseResources() {
            Exception error = null;
            if (statements != null) {
                foreach (DataStatementBase statement in statements) { try { statement.CloseResources(); } catch (Exception ex) {if (error == null) { error = ex; }} }
                index = -1; statements = null; query = null;
            }
            if (error != null) {throw error;}
        }
        /// <summary>
        /// The batch builds no result set of its own; results come from its statements through
        /// Execute.
        /// </summary>
        protected internal override IResultSet CreateResultSet() { IResultSet result = null; return result; }
    }
    /// <summary>
    /// Hashes text written through it. WriteString hands text to a TextEncoderWriter built with
    /// UTF-8 over this object, WriteBytes hashes whatever bytes arrive, and Finish returns the
    /// digest.
    /// </summary>
    internal class StreamHasher: IStreamWriter2 {
        /// <summary>
        /// Both 64-bit lanes start from the low 32 bits of this seed.
        /// </summary>
        private static ulong seed = 3782874213UL;
        /// <summary>
        /// Two running 64-bit lanes. Each block updates one lane and then adds in the other, so the
        /// lanes depend on each other.
        /// </summary>
        private ulong hash1, hash2;
        /// <summary>
        /// Total number of bytes hashed across all calls; Finish mixes it into both lanes.
        /// </summary>
        private int length;
        private TextEncoderWriter writer;
        public StreamHasher() { writer = new TextEncoderWriter("utf-8", this); hash1 = seed & 0xFFFFFFFFL; hash2 = seed & 0xFFFFFFFFL;}
        public void WriteString(string text) { writer.Write(text); }
        /// <summary>
        /// Consumes data in 16-byte blocks, each read as two 64-bit words. The 0 to 15 leftover
        /// bytes are packed into k1 (bytes 0 to 7) and k2 (bytes 8 to 14) and then mixed. Each call
        /// handles its own tail, so the result depends on how the input is split across calls as
        /// well as on the bytes.
        /// </summary>
        public void HashBlocks(byte[] data, int offset, int count) {
            ulong c1 = 9782798678568883157UL;
            ulong c2 = 5545529020109919103UL;
            ulong k1 = 0L; ulong k2 = 0L;
            // count & -16 rounds count down to a multiple of 16. For example, a count of 37 gives
            // 32 bytes of blocks ending at offset+32, leaving a tail of 5.
            int end = offset+(count&(-16));
            for (int pos = offset; pos<end; pos+=16) {
                k1=ReadUInt64(data, pos); k2=ReadUInt64(data, pos+8);
                k1*=c1; k1=(k1<<31)|(k1>>33);k1*=c2; hash1^=k1;
                hash1 = (hash1 << 27) | (hash1 >> 37); hash1 += hash2; hash1 = hash1 * 5 + 0x52DCE729L;
                k2*=c2; k2=(k2<<33)|(k2>>31);k2*=c1; hash2^=k2;
                hash2 = (hash2 << 31) | (hash2 >> 33); hash2 += hash1; hash2 = hash2 * 5 + 0x38495AB5L;
            }
            k1=0; k2=0;
            // The tail is 0 to 15 bytes long. The cascade of checks below falls through like a
            // switch, so a tail of 5 packs bytes 4 down to 0 into k1 and leaves k2 untouched.
            int tail = count&15;
            if (tail >= 15) { k2 ^= ((ulong)data[end+14])<<48; }
            if (tail >= 14) { k2 ^= ((ulong)data[end+13])<<40; }
            if (tail >= 13) { k2 ^= ((ulong)data[end+12])<<32; }
            if (tail >= 12) { k2 ^= ((ulong)data[end+11])<<24; }
            if (tail >= 11) { k2 ^= ((ulong)data[end+10])<<16; }
            if (tail >= 10) { k2 ^= ((ulong)data[end+9])<<8; }
            // k2 is mixed into hash2 only when the tail has at least 9 bytes, after tail bytes 8
            // to 14 have been packed into it.
            if (tail >= 9) { k2 ^= ((ulong)(data[end+8]));k2 *= c2; k2=(k2<<33)|(k2>>31); k2 *= c1; hash2 ^= k2; }
            if (tail >= 8) { k1 ^= ((ulong)data[end+7])<<56; }
            if (tail >= 7) { k1 ^= ((ulong)data[end+6])<<48; }
            if (tail >= 6) { k1 ^= ((ulong)data[end+5])<<40; }
            if (tail >= 5) { k1 ^= ((ulong)data[end+4])<<32; }
            if (tail >= 4) { k1 ^= ((ulong)data[end+3])<<24; }
            if (tail >= 3) { k1 ^= ((ulong)data[end+2])<<16; }
            if (tail >= 2) { k1 ^= ((ulong)data[end+1])<<8; }
            // k1 is mixed into hash1 for any non-empty tail.
            if (tail >= 1) { k1 ^= ((ulong)data[end+0]);
                k1*= c1; k1=(k1<<31)|(k1>>33); k1*= c2; hash1^=k1; }
            length+=count;
        }
        /// <summary>
        /// Finishes the encoder before the length is mixed in, then cross-adds the lanes around a
        /// mixing step. The digest is the two 64-bit lanes written as decimal numbers and
        /// concatenated with no separator, so it varies in length up to 40 digits.
        /// </summary>
        public string Finish() {writer.Finish();hash1 ^= (ulong)length; hash2 ^= (ulong)length; hash1 += hash2; hash2 += hash1; hash1 = Mix(hash1); hash2 = Mix(hash2);hash1 += hash2; hash2 += hash1;
            string digest = "" + hash1 + hash2; return digest;
        }
        /// <summary>
        /// Mixing step that alternates xor-shifts by 33 with two multiplications.
        /// </summary>
        private static ulong Mix(ulong value) {value ^= value >> 33; value *= 0xFF51AFD7ED558CCDL; value ^= value >> 33; value *= 0xC4CEB9FE1A85EC53L; value
            ^=value >> 33; ulong result = value; return result; }
        /// <summary>
        /// Reads eight bytes in the platform's byte order through BitConverter, so digests can
        /// differ between little-endian and big-endian machines.
        /// </summary>
        public static ulong ReadUInt64(byte[] data, int offset) { ulong value = BitConverter.ToUInt64(data, offset); return value; }
        public void WriteBytes(byte[] data, int offset, int count) { HashBlocks(data,offset,count); }
    }
    /// <summary>
    /// DetailedException with an empty category and the given message.
    /// </summary>
    internal class StatementException: DetailedException {
        public StatementException(string message): base("", message) { }
    }
    internal abstract class CipherBase {
        /// <summary>
        /// Chooses the cipher by an exact, case-sensitive match on the name. Any other name,
        /// including a lowercase spelling, yields null, which callers must handle.
        /// </summary>
        public static CipherBase Create(string name, string secret) {
            CipherBase cipher;
            if (name.Equals("AES256")) { cipher = Aes256CfbCipher.FromKeyString(secret); }
            else if (name.Equals("AES256PK")) { cipher = Aes256PkCipher.FromSecret(secret); }
            else if (name.Equals("AES256PKNEW")) { cipher = Aes256PkCipher.FromPublicKey(secret); } else {cipher = null;}
            return cipher;
        }
        /// <summary>
        /// Turns the secret into a fixed-size key from its ASCII bytes, truncated or zero-padded to
        /// size. For example, "abc" with size 48 gives three bytes followed by 45 zero bytes, and
        /// characters past position size are ignored.
        /// </summary>
        public static byte[] DeriveKey(string secret, int size) {
            byte[] bytes = Utilities.GetAsciiBytes(secret); byte[] key = new byte[size];
            int count = bytes.Length>size?size:bytes.Length; SystemUtil.CopyArray(bytes, 0, key, 0, count);
            byte[] result = key; return result; }
        public abstract string GetName();
        public abstract string Encrypt(string text);
        public abstract string Decrypt(string text);
        public abstract void Release();
    }
    internal sealed class Aes256CfbCipher: CipherBase {
        private readonly byte[] key, iv;
        private readonly System.Security.Cryptography.SymmetricAlgorithm algorithm;
        private System.Security.Cryptography.ICryptoTransform encryptor, decryptor;
        /// <summary>
        /// Uses CFB mode with zero padding. The algorithm object comes from CryptoHelper.W, and the
        /// transforms are created later from the stored key and IV.
        /// </summary>
        private Aes256CfbCipher(byte[] key, byte[] iv) { algorithm = CryptoHelper.W("aes");algorithm.Padding = System.Security.Cryptography.PaddingMode.Zeros;
            algorithm.Mode = System.Security.Cryptography.CipherMode.CFB; this.key = key; this.iv = iv; }
        /// <summary>
        /// Splits the 48 derived bytes: bytes 0 to 31 become the 256-bit key and bytes 32 to 47 the
        /// IV.
        /// </summary>
        public static Aes256CfbCipher FromKeyString(string secret) {byte[] material = CipherBase.DeriveKey(secret, 48);byte[] keyBytes = new byte[32]; byte[] ivBytes = new byte[16];
            SystemUtil.CopyArray(material, 0, keyBytes, 0, 32); SystemUtil.CopyArray(material, 32, ivBytes, 0, 16);
            Aes256CfbCipher cipher = new Aes256CfbCipher(keyBytes, ivBytes); return cipher; }
        public override string GetName() { string name = "AES256"; return name; }
        /// <summary>
        /// Encrypt and Decrypt each create their transform on first use and keep it for later calls
        /// until Release disposes it.
        /// </summary>
        public override string Encrypt(string text) { byte[] input = Utilities.GetBytesWithEncoding(text, "utf-8"); byte[] output;
            if (encryptor == null) { encryptor = algorithm.CreateEncryptor(key, iv); } output = Transform(input, encryptor); string result = Utilities.EncodeBase64Bytes(output); return result; }
        public override string Decrypt(string text) { byte[] input = Utilities.DecodeBase64ToBytes(text); byte[] output;
            if (decryptor == null) { decryptor = algorithm.CreateDecryptor(key, iv); }output = Transform(input, decryptor); string result = Utilities.GetEncodedString(output, "utf-8"); return result; }
        public override void Release() { if (decryptor != null) {decryptor.Dispose(); decryptor = null; } if (encryptor != null) { encryptor.Dispose(); encryptor = null; } }
        /// <summary>
        /// Feeds the input to the transform in 32-byte chunks while more than 32 bytes remain, then
        /// finishes with the rest: a 70-byte input goes through as 32, 32 and a final 6. Only as
        /// many bytes of the final block as were input are copied back, so the output has the
        /// input's length and any padding the final block adds is dropped.
        /// </summary>
        private byte[] Transform(byte[] input, System.Security.Cryptography.ICryptoTransform transform) {byte[] output = new byte[input.Length];
            int remaining = input.Length; int inputOffset = 0; int outputOffset = 0;
            while (remaining > 32) { int written = transform.TransformBlock(input, inputOffset, 32, output, outputOffset); remaining -= 32; inputOffset += 32; outputOffset += written; }
            byte[] last = transform.TransformFinalBlock(input, inputOffset, remaining); SystemUtil.CopyArray(last, 0, output, outputOffset, remaining); byte[] result = output; return result; }
    }
    internal sealed class Aes256PkCipher: CipherBase {
        private readonly byte[] key;
        private readonly AesCipher cipher;
        private readonly bool isNewFormat;
        private Aes256PkCipher(byte[] key, bool isNewFormat) { cipher = new AesCipher(); this.key = key; this.isNewFormat = isNewFormat; }
        /// <summary>
        /// Uses only the first 32 of the 48 derived bytes. No IV is kept, because AesCipher
        /// receives only the key.
        /// </summary>
        public static Aes256PkCipher FromSecret(string secret) {byte[] material = CipherBase.DeriveKey(secret, 48); byte[] keyBytes = new byte[32];
            SystemUtil.CopyArray(material, 0, keyBytes, 0, 32); Aes256PkCipher result = new Aes256PkCipher(keyBytes, false); return result; }
        /// <summary>
        /// Accepts a Base64 key that decodes to at least 32 bytes and uses its first 32. A shorter
        /// value or a decode failure falls back to FromSecret, which treats the same string as
        /// ASCII key text and reports the name AES256PK rather than AES256PKNEW.
        /// </summary>
        public static Aes256PkCipher FromPublicKey(string secret) {
            try { byte[] material = Utilities.DecodeBase64ToBytes(secret);
                if (material != null && material.Length >= 32) {
                    byte[] keyBytes = new byte[32]; SystemUtil.CopyArray(material, 0, keyBytes, 0, 32);
                    Aes256PkCipher result = new Aes256PkCipher(keyBytes, true); return result;
                }
            } catch (Exception) {} return FromSecret(secret); }
        public override string GetName() { string name = isNewFormat?"AES256PKNEW":"AES256PK"; return name; }
        public override string Encrypt(string text) { byte[] input = Utilities.GetBytesWithEncoding(text, "utf-8"); byte[] output = cipher.Encrypt(key, input); string result = Utilities.EncodeBase64Bytes(output); return result; }
        public override string Decrypt(string text) { byte[] input = Utilities.DecodeBase64ToBytes(text); byte[] output = cipher.Decrypt(key, input); string result = Utilities.GetEncodedString(output, "utf-8"); return result; }
        /// <summary>
        /// Holds no disposable transforms, so there is nothing to release.
        /// </summary>
        public override void Release() {}
    }
    /// <summary>
    /// Ring of slotCount slots through which a producer hands pages of rows to a consumer in page
    /// order. Page n uses slot n % slotCount with version n / slotCount. With 4 slots, page 6 goes
    /// to slot 2 as version 1 and can only be stored after page 2 (version 0) has been read from
    /// that slot.
    /// </summary>
    internal class PageBuffer: IFlushable, IRowLoader {
        /// <summary>
        /// Mode 2 numbers incoming pages in arrival order from writeCounter, ignoring the page
        /// number passed to LoadRows.
        /// </summary>
        private int mode;
        private AtomicCounter readCounter, writeCounter;
        private int slotCount;
        private PageSlot[] slots;
        private ConnectionBase connection;
        public PageBuffer(int slotCount, int mode, ConnectionBase connection) {this.mode = mode; this.slotCount = slotCount; this.connection = connection; readCounter = new AtomicCounter(0); writeCounter = new AtomicCounter(0); slots = new PageSlot[this.slotCount];
            for (int index = 0; index < this.slotCount; index++) {slots[index] = new PageSlot(0); } }
        /// <summary>
        /// In mode 2, pages get the numbers 0, 1, 2 and so on, because IncrementAndGet returns the
        /// value from before the increment. The call blocks until the target slot is free.
        /// </summary>
        public void LoadRows(int page, ItemList<ResultRow> rows) {if (mode == 2) {page = writeCounter.IncrementAndGet();} PushPage(page, rows);}
        /// <summary>
        /// Does not block: returns null when the next page in sequence has not been pushed yet.
        /// startTime is used only for the log message.
        /// </summary>
        public ItemList<ResultRow> GetPage(long startTime) {ItemList<ResultRow> rows = ReadPage(startTime); return rows; }
        /// <summary>
        /// Drops the slot array, so no slot can be pushed or read afterwards.
        /// </summary>
        public void Flush() {slots = null; }
        public int GetReadCounter() {int count = readCounter.ReadValue(); return count; }
        /// <summary>
        /// Holds the slot's monitor while it checks that the gate is 1 and the version matches,
        /// then takes the rows. It advances the slot version so the page slotCount later may use
        /// the slot, moves the read counter on, empties the gate and wakes waiting writers. The log
        /// message is written outside the lock.
        /// </summary>
        private ItemList<ResultRow> ReadPage(long startTime) {
            object lockObject = null;
            ItemList<ResultRow> rows = null;
            int page = readCounter.ReadValue(), slotIndex = page%slotCount, version = page/slotCount; PageSlot slot = slots[slotIndex];
            try { System.Threading.Monitor.Enter(lockObject = slot);
                if (slot.gate.ReadValue() != 1 || slot.pageVersion != version) {return null;}
                rows = slot.rows;
                slot.pageVersion = version+1; readCounter.IncrementAndGet(); slot.gate.Exchange(0); NotifyAll(slot);
            } finally { if (lockObject != null){ System.Threading.Monitor.Exit(lockObject); } }
            if (rows != null) {long now = SystemUtil.GetUnixTimeMilliseconds(); TextBuilder message = new TextBuilder(); message.uS("[Read] ").uS("page [").uS(page).uS(" ").uS(slotIndex).uS("/").uS(version).uS("], rows["
                ).uS(slot.rows.CountItems()).uS("], time [").uS(now-startTime).uS("].");if (connection != null){connection.LogMessage(message.ToString(), 2);}}
            ItemList<ResultRow> result = rows; return result; }
        /// <summary>
        /// Waits under the slot's monitor until the slot's gate is 0 and its version equals this
        /// page's version, which means every earlier page using the slot has been read. It then
        /// stores the rows and sets the gate to 1 so ReadPage can take them.
        /// </summary>
        private void PushPage(int page, ItemList<ResultRow> rows) {object lockObject = null;
            int slotIndex = page%slotCount, version = page/slotCount; TextBuilder message = new TextBuilder(); message.uS("[Download ] prepare push page [").uS(page).uS(", ")
                .uS(slotIndex).uS("/").uS(version).uS("], rows [").uS(rows.CountItems()).uS("].");
            if (connection != null){connection.LogMessage(message.ToString(), 2);}
            PageSlot slot = slots[slotIndex]; long start = SystemUtil.GetUnixTimeMilliseconds();
            // Monitor.Wait releases the lock while waiting and returns on a PulseAll from ReadPage
            // or after 20 ms. The loop rechecks the condition in either case.
            try { System.Threading.Monitor.Enter(lockObject = slot); while (version != slot.pageVersion || slot.gate.ReadValue() != 0) { WaitOn(slot, 20); }
                slot.rows = rows; slot.gate.Exchange(1);
            } finally {if (lockObject != null){ System.Threading.Monitor.Exit(lockObject); } }
            long end = SystemUtil.GetUnixTimeMilliseconds();
            message = new TextBuilder(); message.uS("[Download ] push page [").uS(page).uS(", ").uS(slotIndex).uS("/").uS(version).uS("] rows [").uS(rows.CountItems()).uS("] time [")
                .uS(end-start).uS("].");if (connection != null) { connection.LogMessage(message.ToString(), 2);}}
        /// <summary>
        /// An interrupt only ends the wait early; the caller's loop checks the slot again.
        /// </summary>
        private void WaitOn(object target, int timeout) {try { System.Threading.Monitor.Wait(target, timeout); } catch (System.Threading.ThreadInterruptedException) {}}
        private void NotifyAll(object target) { System.Threading.Monitor.PulseAll(target); }
    }
    /// <summary>
    /// Per-slot state shared by PushPage and ReadPage under the slot's own monitor. A gate of 0
    /// means empty and 1 means filled, and pageVersion counts how many times the slot has been
    /// read.
    /// </summary>
    internal sealed class PageSlot {public int pageVersion; public AtomicCounter gate; public ItemList<ResultRow> rows;
        public PageSlot(int initial) { pageVersion = 0; gate = new AtomicCounter(initial);}
    }
    internal sealed class AtomicCounter {
        private int value;
        public AtomicCounter(int initial) {value = initial;}
        public AtomicCounter() : this(0) {}
        public int ReadValue() {int current = value; return current;}
        /// <summary>
        /// Returns the value from before the increment: starting at 0, the first call returns 0 and
        /// leaves 1 stored.
        /// </summary>
        public int IncrementAndGet() {int previous = System.Threading.Interlocked.Increment(ref value)-1; return previous;}
        public void Exchange(int newValue) { System.Threading.Interlocked.Exchange(ref value, newValue); }
    }
    /// <summary>
    /// Base for providers that fetch rows page by page through the subclass's FetchPage and
    /// IsActive. It caches the current page, keeps schema-marked rows apart, and builds column
    /// metadata for schema-only queries.
    /// </summary>
    internal abstract class PageProviderBase : ITransaction, IResetable {
        protected internal DataAccessBase2 connection;
        protected internal ConnectionBase database;
        protected internal PropertyMap parameters;
        protected internal ISchemaEditor registry;
        protected internal object context;
        protected internal SQLQuery query;
        protected internal int options, batchCount;
        protected internal long createdAt, lastAccess;
        protected internal bool initialized;
        protected internal ItemList<ResultRow> pages, headerPages;
        protected internal ColumnInfoCollection tableInfo;
        protected internal Queue<string> pending;
        protected internal PageProviderBase(DataAccessBase2 dataAccess, ConnectionBase database, ISchemaEditor registry, PropertyMap parameters, SQLQuery query, object context, int options) {
            // Registers itself in the registry's context under "pageprovider". lastAccess starts
            // at construction time.
            connection = dataAccess; this.database = database; this.parameters = parameters; this.query = query; this.options = options; this.registry = registry; this.context = context; initialized = false; lastAccess = SystemUtil.GetUnixTimeMilliseconds(); pending = new Queue<string>();
            this.registry.SetContextValue("pageprovider", this);}
        /// <summary>
        /// Returns the schema-marked header rows that GetInserted set aside, or null before any
        /// were found.
        /// </summary>
        public ItemList<ResultRow> GetDeleted() {ItemList<ResultRow> result = headerPages;return result;}
        /// <summary>
        /// Returns the column metadata built for schema-only queries, or null if none has been
        /// built.
        /// </summary>
        public ColumnInfoCollection GetIsolation() {ColumnInfoCollection result = tableInfo;return result;}
        /// <summary>
        /// Returns the cached page if one exists and otherwise fetches. On the first pass it keeps
        /// fetching while the fetched page is empty and the provider is active, rebuilding pages
        /// from each fetch. It stops once a non-empty page arrives or the provider is no longer
        /// active. After initialization, a cleared cache is refilled by fetching until a page is
        /// non-empty or the provider is inactive, so pages may then be null or empty.
        /// </summary>
        public ItemList<ResultRow> GetInserted() {
            if (pages != null) { return pages; }
            ItemList<ResultRow> rows = FetchPage();
            if (!initialized) {
                while (!initialized) {
                    bool schemaOnly = DataHelper.RequiresSchemaOnly(query, database);
                    // Rows for which uT("@isschema") is non-null go to headerPages until a row
                    // without it follows at least one header row; from then on every row counts as
                    // data. Trace: [S, D, S] gives header [S] and data [D, S]. [D, S] gives header
                    // [S] and data [D], because no header row existed yet when D was seen.
                    if (ContainsDataRows(rows)) {bool inHeader = true; headerPages = new ItemList<ResultRow>(); ItemList<ResultRow> dataRows = new ItemList<ResultRow>();
                        for (int index = 0; index < rows.CountItems(); index++) {ResultRow row = rows.GetItem(index);
                            if (inHeader && row.uT("@isschema") != null) {headerPages.Add(row);
                            } else {if (headerPages.CountItems() > 0) { inHeader = false; } dataRows.Add(row); } }
                        // Three option cases. HasBitTwo caches an empty page; HasBitEight keeps
                        // only the first data row and leaves pages unchanged when there is none;
                        // otherwise all data rows are cached.
                        if (CacheModeFlags.HasBitTwo(options)) {pages = new ItemList<ResultRow>();
                        } else if (CacheModeFlags.HasBitEight(options)) { if (dataRows != null && dataRows.CountItems() > 0) {ItemList<ResultRow> first = new ItemList<ResultRow>(); first.Add(dataRows.GetItem(0)); pages = first; }
                        } else {pages = dataRows;}
                    } else if (schemaOnly) {
                        SqlTable table = null;
                        // Without a parsed statement, the table name is the third token that
                        // TokenSkipper.Q yields from the original SQL text. Fewer than three
                        // tokens, or no table from the statement, falls back to a table named
                        // DUMMY.
                        if (query.GetQuery().GetStatement() == null) {
                            SqlTokenizer tokenizer = new SqlTokenizer(query.GetQuery().GetOriginal());
                            string[] tokens = TokenSkipper.Q(tokenizer);
                            if (tokens.Length >= 3) { table = new SqlTable(tokens[2]); }
                        } else { table = query.GetQuery().GetStatement().GetTable(); }
                        if (table == null) { table = new SqlTable("DUMMY"); }

                        tableInfo = BuildTableInfo(table.GetCatalog(), table.GetSchema(), table.GetName(), rows);
                        if (CacheModeFlags.HasBitTwo(options)) { pages = new ItemList<ResultRow>();
                        } else if (CacheModeFlags.HasBitEight(options)) {
                            if (rows != null && rows.CountItems() > 0) { ItemList<ResultRow> first = new ItemList<ResultRow>(); first.Add(rows.GetItem(0)); pages = first; }
                        } else { pages = rows; }
                    } else {
                        if (CacheModeFlags.HasBitTwo(options)) { pages = new ItemList<ResultRow>();
                        } else if (CacheModeFlags.HasBitEight(options)) {
                            if (rows != null && rows.CountItems() > 0) { ItemList<ResultRow> first = new ItemList<ResultRow>(); first.Add(rows.GetItem(0)); pages = first; }
                        } else { pages = rows; }
                    } if (rows != null && rows.CountItems() > 0) { initialized = true; } else { if (IsActive()) { rows = FetchPage(); } else {initialized = true; }}
                }
            } else { while (rows == null || rows.CountItems() == 0) { if (IsActive()) { rows = FetchPage(); } else { break; } } pages = rows; }
            return pages; }
        /// <summary>
        /// Drops the cached page so the next GetInserted fetches again, and resets the session
        /// stored in the registry under "statestore" if there is one.
        /// </summary>
        public virtual void Begin() {if (pages != null) {pages = null; } ISession session = (ISession)registry.GetContextObject("statestore");if (session != null){session.Reset(); }}
        public abstract bool IsActive();
        public abstract string GetId();
        public abstract void WriteLine(string line);
        protected internal abstract ItemList<ResultRow> FetchPage();
        /// <summary>
        /// Builds an executor, resets it, and throws the first item of the list returned by s()
        /// when that list is non-empty.
        /// </summary>
        protected internal static void ThrowOnErrors(ConnectionBase conn, IQueryRunner runner) {RetryingRequestExecutor executor = new RetryingRequestExecutor(conn, runner); executor.Reset(); ItemList<FilterRule> errors = executor.s();
            if (errors.CountItems() > 0) { throw errors.GetItem(0); } }
        /// <summary>
        /// Collects the executor's results but throws the first item from s() if there is one, so
        /// no rows are returned in that case.
        /// </summary>
        protected internal ItemList<ResultRow> RunAndCollect(RetryingRequestExecutor executor) {ItemList<ResultRow> rows = executor.GetResults(); ItemList<FilterRule> errors = executor.s();
            if (errors.CountItems() > 0) { throw errors.GetItem(0); } ItemList<ResultRow> result = rows; return result; }
        /// <summary>
        /// Returns a new map holding every key of source with its value. A null source yields an
        /// empty map, so callers can add or replace keys without affecting source.
        /// </summary>
        protected internal static PropertyMap CopyParameters(PropertyMap source) {
            PropertyMap result;
            if (source == null) { result = new PropertyMap(); } else {PropertyMap copy = new PropertyMap(); IObjectHolder keys = source.GetKeys(); while (keys.IsDirty()) { object key = keys.GetObject();
                copy.ReplaceValue(key, source.GetValue(key)); } result = copy; } return result; }
        protected internal bool ContainsDataRows(ItemList<ResultRow> rows) {
            if (rows != null && rows.CountItems() > 0) { for (int index = 0; index < rows.CountItems(); index++) {ResultRow row = rows.GetItem(index);
                try { if (row.uT("@isschema") != null) {return true;} } catch (DetailedException) {}}} return false; }
        /// <summary>
        /// Builds column metadata in two steps. First come the parameter set entries of type 6,
        /// which keep their declared size, ordinal and mapped type name. Then string columns of
        /// size 2000 are added for fields seen in the rows. Names are compared ignoring case, so a
        /// name already present in any case is not added twice.
        /// </summary>
        private ColumnInfoCollection BuildTableInfo(string catalog, string schema, string tableName, ItemList<ResultRow> rows) {
            ParameterInfoList paramInfo = database.GetParameterSet(catalog, schema, tableName); ItemList<EvdeFen.Sql.ColumnInfo> columns = new ItemList<EvdeFen.Sql.ColumnInfo>(); ItemList<string> names =
                new ItemList<string>(); for (int index = 0; index < paramInfo.y(); index++) {if (paramInfo.GetParamTypeAt(index) == 6) {string paramCatalog = paramInfo.GetCatalogNameAt(index), paramSchema =
                    paramInfo.GetSchemaNameAt(index), paramTable = paramInfo.Append(index), paramName = paramInfo.GetParameterNameAt(index); int size = paramInfo.GetItem(index), ordinal = paramInfo.GetOrdinalAt(index); string typeName = SqlMetadataHelper.MapCodeToTypeName(paramInfo.GetDataTypeAt(index)); columns.Add(SqlMetadataHelper.CreateColumnInfo(paramCatalog, paramSchema,
                    paramTable , paramName , size+"", ordinal, typeName, false, true, null, "", "", "", false, null, false)); names.Add(paramName); }}
            // When the table has no catalog or schema, the row-derived columns use the
            // connection's own catalog and schema names.
            string catalogName = catalog;if (catalogName == null){catalogName = database.GetCatalogName();}
            string schemaName = schema;if (schemaName == null){schemaName = database.GetSchemaName();}
            // When the first row is a hash-based RssItem, columns come from its hashtable keys
            // alone, in the order OrderedKeyCollection gives after D(). Other rows are not
            // inspected.
            int ordinalIndex = 0; Hashtable fields = null; if (rows != null && rows.CountItems() > 0 && ((RssItem)(object)rows.GetItem(0)).IsHashBased()) { fields = ((RssItem)(object)rows.GetItem(0)).GetHashtable();}
            if (fields != null) { OrderedKeyCollection keys = new OrderedKeyCollection(fields); keys.D();
                for (int index = 0; index < keys.y(); index++) {string key = keys.m(index);
                    if (!ContainsName(names, key)) { columns.Add(SqlMetadataHelper.CreateColumnInfo(catalogName, schemaName, tableName, keys.m(index), "2000", ordinalIndex++, "string", false, true, null, "", "",
                        "", false, null, false)); names.Add(key); }
                }
            } else if (rows != null) {
                // Otherwise the field names of every row are scanned, so a field that appears only
                // in later rows still gets a column. ordinalIndex counts only the row-derived
                // columns and starts at 0.
                SourceEnumerator<ResultRow> enumerator = rows.GetTypedEnumerator();
                try {
                    while (enumerator.MoveNext()) {
                        ResultRow row = enumerator.Current;
                        string[] fieldNames = row.dl();
                        for (int fieldIndex = 0; fieldIndex < fieldNames.Length; fieldIndex++) { string fieldName = fieldNames[fieldIndex];
                            // fields is always null in this branch, so the count always comes from
                            // uF. With deferred open, the count is clamped to 0 or 1.
                            int occurrences = (fields == null ? row.uF(fieldName) : 1);
                            if (database.GetDeferredOpen()) { occurrences = occurrences > 0 ? 1 : 0; }
                            // A repeated field gets a marker column ending in "#" plus one column
                            // per occurrence. A field "tag" counted 3 times gives "tag#", "tag#1",
                            // "tag#2" and "tag#3".
                            if (occurrences > 1) {
                                string countName = fieldName +"#";
                                if (!ContainsName(names, countName)) {columns.Add(SqlMetadataHelper.CreateColumnInfo(catalogName, schemaName, tableName, countName, "2000", ordinalIndex++, "string", false, true, null, "",
                                    "", "", false, null, false));names.Add(countName); }
                            }
                            for (int occurrence = 0; occurrence < occurrences; occurrence++) { string columnName;
                                if (occurrences > 1) { columnName = fieldName +"#"+Utilities.IntToString(occurrence+1); } else {columnName = fieldName;}
                                // A column named rows@next, in any case, is never added.
                                if (!Utilities.EqualsIgnoreCase(columnName, "rows@next")) { if (!ContainsName(names, columnName)) { columns.Add(SqlMetadataHelper.CreateColumnInfo(catalogName, schemaName, tableName, columnName, "2000", ordinalIndex++,
                                    "string", false, true, null, "", "", "", false, null, false));names.Add(columnName);}}
                            }
                        }
                    }
                } finally { if (enumerator != null) { ((IDisposable)enumerator).Dispose(); } }
            }
            ColumnInfoCollection result = new ColumnInfoCollection(columns.ToArrayOf(typeof(EvdeFen.Sql.ColumnInfo))); return result; }
        /// <summary>
        /// Linear search ignoring case, so the time spent checking names while building metadata
        /// grows with the square of the column count.
        /// </summary>
        private bool ContainsName(ItemList<string> names, string name) {
            SourceEnumerator<string> enumerator = names.GetTypedEnumerator();
            try {
                while (enumerator.MoveNext()) { string current = enumerator.Current;
                    if (Utilities.EqualsIgnoreCase(current, name)) { return true; } }
            } finally { if (enumerator != null) { ((IDisposable)enumerator).Dispose(); } }
            return false; }
    }
}
