/*
 * Turns byte ranges into cached strings and signs a server connection in with one of several
 * mechanisms. ByteKeyCache is a chained hash table: it decodes a byte range once and hands back
 * the same string for later equal ranges. Authenticator.Create picks a subclass by mechanism name.
 * Each subclass's Authenticate sends command documents through a ReadRequest read by a
 * ChunkedReader, checks the reply's ok field, and appends failure text to the given TextBuffer
 * instead of letting exceptions escape. Multi-round mechanisms reuse one request object by
 * replacing its HeaderBytes before each new reader. Every subclass returns true without contacting
 * the server when no user name is set.
 */
using System;
using System.Data;
using System.Data.Common;
namespace MongoDbProvider {
/// <summary>
/// Maps a byte range to a decoded string, so equal ranges seen again return the cached string
/// instead of decoding again. Buckets are singly linked chains, and the bucket count is always a
/// power of two so that a bit mask can pick the bucket.
/// </summary>
internal class ByteKeyCache {
    /// <summary>
    /// Its length is always mask + 1, and it doubles on each rehash.
    /// </summary>
    private ByteKeyCache.CacheEntry[] buckets;
    /// <summary>
    /// Number of entries stored; it grows by one on each Add and is never reduced.
    /// </summary>
    private int count;
    /// <summary>
    /// Bucket count minus one, always of the form 2^n - 1 (31, 63, 127, ...), so hash &amp; mask is
    /// a valid index even for negative hashes.
    /// </summary>
    private int mask;
    /// <summary>
    /// Mixed into every hash, so instances built at different times spread the same keys over
    /// different buckets.
    /// </summary>
    private int seed;
    /// <summary>
    /// Starts with 32 buckets; the seed comes from the current clock in milliseconds.
    /// </summary>
    public ByteKeyCache() {
        this.mask = 31;
        this.buckets = new ByteKeyCache.CacheEntry[this.mask + 1];
        this.seed = (int)Clock.CurrentTimeMillis();
    }
    /// <summary>
    /// Hashes the range, walks the matching chain, and on a miss decodes the bytes and stores them,
    /// so each distinct byte sequence is decoded once per cache.
    /// </summary>
    public string Lookup(byte[] bytes, int offset, int length) {
        // A zero-length range returns an empty string at once and is never stored. This also keeps
        // bytes[start] below from being read past a range that has no bytes.
        if (length == 0) {
            return "";
        }
        int start = offset;
        int end = offset + length;
        // Folding the length into the start value makes ranges of different length that share a
        // prefix diverge early.
        int hash = this.seed + length;
        // Shift binds tighter than XOR, so each step adds (byte ^ (hash << 7)) to the running
        // hash. The first byte is handled the same way as the loop's bytes.
        hash += (int)bytes[start] ^ hash << 7;
        int i;
        for (i = start + 1; i < end; i++) {
            hash += (int)bytes[i] ^ hash << 7;
        }
        // Final shift-and-subtract rounds fold the high bits down into the low bits that the mask
        // keeps, since only those choose the bucket.
        hash -= hash >> 17;
        hash -= hash >> 11;
        hash -= hash >> 5;
        // Masking with a positive mask clears the sign bit, so a negative hash still gives an
        // index from 0 to mask.
        ByteKeyCache.CacheEntry entry = this.buckets[hash & this.mask];
        while (entry != null) {
            // The stored hash is compared first as a cheap filter, and the full byte compare runs
            // only when the hashes match.
            if (entry.Hash == hash && this.BytesEqual(entry.Key, bytes, offset, length)) {
                return entry.Value;
            }
            entry = entry.Next;
        }
        // Decoding happens only on a miss; Add stores the result under the same hash just
        // computed.
        string text = PacketReaderBase.GetString(bytes, offset, length, BsonTimeConverter.Utf8);
        return this.Add(text, bytes, offset, length, hash);
    }
    /// <summary>
    /// Inserts a new entry at the head of its chain and returns the value, so Lookup can return
    /// Add's result directly. Add is only reached after a failed search, so no duplicate keys are
    /// stored.
    /// </summary>
    private string Add(string value, byte[] bytes, int offset, int length, int hash) {
        // The key is copied out of the caller's buffer, so later reuse of that buffer cannot
        // change the stored key.
        byte[] key = new byte[length];
        Clock.ArrayCopy(bytes, offset, key, 0, length);
        int index = hash & this.mask;
        ByteKeyCache.CacheEntry entry = new ByteKeyCache.CacheEntry(value, key, hash, this.buckets[index]);
        this.buckets[index] = entry;
        int previous = this.count;
        this.count = previous + 1;
        // Rehash happens when the table reaches one entry per bucket. With 32 buckets, the 32nd
        // Add sees previous == 31 == mask and grows the table to 64 buckets with mask 63.
        if (previous == this.mask) {
            this.Rehash();
        }
        return value;
    }
    /// <summary>
    /// Doubles the bucket array and moves every existing entry into its new bucket, relinking the
    /// entries instead of copying them.
    /// </summary>
    private void Rehash() {
        int newMask = (this.mask << 1) + 1;
        ByteKeyCache.CacheEntry[] newBuckets = new ByteKeyCache.CacheEntry[newMask + 1];
        ByteKeyCache.CacheEntry[] oldBuckets = this.buckets;
        int i = 0;
        while (i < oldBuckets.Length) {
            ByteKeyCache.CacheEntry entry = oldBuckets[i];
            while (entry != null) {
                // Each entry keeps its full hash, so the new index needs no rehashing of the key
                // bytes. The one extra mask bit sends an entry either to its old index or to old
                // index + old size.
                int index = entry.Hash & newMask;
                // The next link is saved before the entry is pushed onto its new chain, because
                // pushing it overwrites entry.Next.
                ByteKeyCache.CacheEntry next = entry.Next;
                entry.Next = newBuckets[index];
                newBuckets[index] = entry;
                entry = next;
            }
            i++;
        }
        // The mask is updated only after all entries are moved, and both fields change together,
        // so index and array size stay consistent.
        this.buckets = newBuckets;
        this.mask = newMask;
    }
    /// <summary>
    /// Exact byte-by-byte comparison of a stored key with a range of the caller's buffer. A length
    /// mismatch returns false before any byte is read.
    /// </summary>
    private bool BytesEqual(byte[] key, byte[] bytes, int offset, int length) {
        if (length != key.Length) {
            return false;
        }
        int i = 0;
        while (i < length) {
            if (bytes[offset + i] != key[i]) {
                return false;
            }
            i++;
        }
        return true;
    }
    /// <summary>
    /// One chain node holding the decoded string, its own copy of the key bytes, the full hash, and
    /// the next node in the bucket.
    /// </summary>
    internal sealed class CacheEntry {
        public string Value;
        public byte[] Key;
        public int Hash;
        public ByteKeyCache.CacheEntry Next;
        public CacheEntry(string value, byte[] key, int hash, ByteKeyCache.CacheEntry next) {
            this.Value = value;
            this.Key = key;
            this.Hash = hash;
            this.Next = next;
        }
    }
}
}
namespace MongoDbProvider {
/// <summary>
/// Base for the authentication mechanisms. A subclass implements Authenticate against a database
/// and reports failures through the TextBuffer, and the static helpers build the SASL command
/// documents and read the ok flag shared by the mechanisms.
/// </summary>
internal abstract class Authenticator {
    /// <summary>
    /// User name and password are read from the connection settings once, at construction, so later
    /// changes to the settings do not reach an existing authenticator.
    /// </summary>
    protected internal readonly ServerConnection Connection;
    protected internal readonly string UserName;
    protected internal readonly string Password;
    public abstract bool Authenticate(string database, TextBuffer errors);
    protected internal Authenticator(ServerConnection connection) {
        this.Connection = connection;
        this.UserName = connection.GetSettings().User;
        this.Password = connection.GetSettings().Password;
    }
    /// <summary>
    /// Chooses the mechanism by case-insensitive name. PLAIN, SCRAM-SHA-1, SCRAM-SHA-256,
    /// MONGODB-CR and GSSAPI each have a branch, and any other name falls through to
    /// MongoCrAuthenticator.
    /// </summary>
    internal static Authenticator Create(ServerConnection connection, string mechanism) {
        Authenticator result = null;
        if (StringUtil.EqualsIgnoreCase("PLAIN", mechanism)) {
            result = new PlainAuthenticator(connection);
        } else {
            if (StringUtil.EqualsIgnoreCase("SCRAM-SHA-1", mechanism) || StringUtil.EqualsIgnoreCase("SCRAM-SHA-256", mechanism)) {
                // Both SCRAM names share one class; the exact name passed here is kept and later
                // decides which hash family is used.
                result = new ScramAuthenticator(connection, mechanism);
            } else {
                if (StringUtil.EqualsIgnoreCase("MONGODB-CR", mechanism)) {
                    result = new MongoCrAuthenticator(connection);
                } else {
                    if (StringUtil.EqualsIgnoreCase("GSSAPI", mechanism)) {
                        result = new GssapiAuthenticator(connection);
                    } else {
                        // Fallback for any unrecognised name, including mechanisms that have no
                        // class here.
                        result = new MongoCrAuthenticator(connection);
                    }
                }
            }
        }
        return result;
    }
    /// <summary>
    /// Treats the field at index as success only when it equals 1. The value may arrive as an int
    /// or as a double, so both int 1 and double 1.0 count as ok.
    /// </summary>
    internal static bool IsOkResponse(ChunkedReader reader, int index) {
        int num = 0;
        object obj = reader.GetFieldValue(index);
        if (obj is int) {
            num = (int)obj;
        } else {
            // Any value that is not a boxed int is unboxed as double. In C# a boxed value of
            // another type throws InvalidCastException here, and null throws
            // NullReferenceException.
            if ((double)obj == 1.0) {
                num = 1;
            }
        }
        return num == 1;
    }
    /// <summary>
    /// Builds the first SASL command as a BSON document with the fields saslStart, mechanism and
    /// payload, in that order, and returns its bytes for use as a request's HeaderBytes.
    /// </summary>
    protected internal static byte[] BuildSaslStart(string mechanism, string payload) {
        BsonWriter writer = new BsonWriter(null);
        writer.WriteStartDocument();
        writer.WriteStartElement("saslStart", 16);
        writer.SetValue("1");
        writer.CloseElement();
        writer.WriteStartElement("mechanism", 2);
        writer.SetValue(mechanism);
        writer.CloseElement();
        writer.WriteStartElement("payload", 5);
        writer.SetValue(payload);
        writer.CloseElement();
        writer.CloseCurrent();
        return writer.ToByteArray();
    }
    /// <summary>
    /// Builds a follow-up SASL command carrying the server's conversationId and the client's next
    /// payload, Base64-encoded. SCRAM passes an empty array to close the exchange, and GSSAPI
    /// passes each token the mechanism produces.
    /// </summary>
    protected internal static byte[] BuildSaslContinue(int conversationId, byte[] payload) {
        BsonWriter writer = new BsonWriter(null);
        writer.WriteStartDocument();
        writer.WriteStartElement("saslContinue", 16);
        writer.SetValue("1");
        writer.CloseElement();
        writer.WriteStartElement("conversationId", 16);
        writer.SetValue(Convert.ToString(conversationId));
        writer.CloseElement();
        writer.WriteStartElement("payload", 5);
        writer.SetValue(StringUtil.Base64Encode(payload));
        writer.CloseElement();
        writer.CloseCurrent();
        return writer.ToByteArray();
    }
    /// <summary>
    /// Field list read from simple command replies; GetIndex looks up the reader column for a named
    /// field.
    /// </summary>
    protected internal static PathNode ResponseFields = PathNode.ParseRecord("ok, code, errmsg", "ok, code, errmsg");
}
}
namespace MongoDbProvider {
/// <summary>
/// Sends a single SASL PLAIN saslStart whose payload carries the user name and password, and
/// succeeds if the reply's ok is 1.
/// </summary>
internal sealed class PlainAuthenticator : Authenticator {
    protected internal PlainAuthenticator(ServerConnection connection) : base(connection) {
    }
    public override bool Authenticate(string database, TextBuffer errors) {
        bool result = false;
        // A null user name means no credentials were set, so authentication is skipped and
        // reported as success.
        if (this.UserName != null) {
            // SASL PLAIN layout: an empty authorization identity, then NUL, user name, NUL,
            // password. For user "u" and password "p" the payload is "\0u\0p" before Base64
            // encoding.
            string payload = "\0" + this.UserName + "\0" + this.Password;
            ReadRequest request = new ReadRequest(database, MessageBuilder.CommandCollection, this.Connection.GetSettings().SlaveOk);
            request.MaxRows = -1;
            try {
                request.HeaderBytes = Authenticator.BuildSaslStart("PLAIN", StringUtil.Base64EncodeString(payload));
                ChunkedReader reader = new ChunkedReader(this.Connection, request, new SingleRootReaderFactory(this.Connection.GetSettings(), Authenticator.ResponseFields));
                // Advance reads the single reply document, and its fields are then read by index.
                reader.Advance();
                if (Authenticator.IsOkResponse(reader, Authenticator.ResponseFields.GetIndex("ok"))) {
                    result = true;
                } else {
                    errors.Append(MessageResources.Format("Authentication failed, {0}, {1}.", new object[]
                    {
                        reader.GetFieldValue(Authenticator.ResponseFields.GetIndex("code")),
                        reader.GetFieldValue(Authenticator.ResponseFields.GetIndex(""))
                    }));
                }
                // The reader is released only on the normal path; the catch below just records the
                // message.
                reader.ReleaseAll();
            } catch (Exception ex) {
                // Any failure while building, sending or reading becomes text in errors, and the
                // method returns false.
                errors.Append(StringUtil.GetErrorMessage(ex));
            }
        } else {
            result = true;
        }
        return result;
    }
}
}
namespace MongoDbProvider {
/// <summary>
/// Nonce-based challenge and response in two round trips. A getnonce command fetches a server
/// nonce, then an authenticate command sends the user, the nonce and a key made from both and the
/// password hash.
/// </summary>
internal sealed class MongoCrAuthenticator : Authenticator {
    /// <summary>
    /// Reply fields of getnonce: the common three plus nonce.
    /// </summary>
    private static PathNode NonceResponseFields = PathNode.ParseRecord("ok, code, errmsg, nonce", "ok, code, errmsg, nonce");
    private static string AuthenticateField = "authenticate";
    private static string UserField = "user";
    public static string NonceField = "nonce";
    private static string KeyField = "key";
    protected internal MongoCrAuthenticator(ServerConnection connection) : base(connection) {
    }
    /// <summary>
    /// The same ReadRequest serves both commands; only HeaderBytes changes between them. The first
    /// failing step appends a message and returns false.
    /// </summary>
    public override bool Authenticate(string database, TextBuffer errors) {
        bool result = false;
        if (this.UserName != null) {
            byte[] nonceCommand = MongoCrAuthenticator.BuildGetNonceCommand();
            ReadRequest request = new ReadRequest(database, MessageBuilder.CommandCollection, this.Connection.GetSettings().SlaveOk);
            request.MaxRows = -1;
            request.HeaderBytes = nonceCommand;
            try {
                ChunkedReader reader = new ChunkedReader(this.Connection, request, new SingleRootReaderFactory(this.Connection.GetSettings(), MongoCrAuthenticator.NonceResponseFields));
                string nonce = null;
                reader.Advance();
                if (Authenticator.IsOkResponse(reader, MongoCrAuthenticator.NonceResponseFields.GetIndex("ok"))) {
                    // The nonce is read as a string; a reply holding another type there throws and
                    // is caught below.
                    nonce = (string)reader.GetFieldValue(MongoCrAuthenticator.NonceResponseFields.GetIndex(MongoCrAuthenticator.NonceField));
                    reader.ReleaseAll();
                } else {
                    errors.Append(MessageResources.Format("The nonce is invalid key for user authentication, {0}, {1}.", new object[]
                    {
                        reader.GetFieldValue(MongoCrAuthenticator.NonceResponseFields.GetIndex("code")),
                        reader.GetFieldValue(MongoCrAuthenticator.NonceResponseFields.GetIndex(""))
                    }));
                    reader.ReleaseAll();
                    // Returns before the authenticate command is built, because the key cannot be
                    // made without a nonce.
                    return false;
                }
                byte[] authenticateCommand = MongoCrAuthenticator.BuildAuthenticateCommand(this.UserName, this.Password, nonce);
                request.HeaderBytes = authenticateCommand;
                ChunkedReader authReader = new ChunkedReader(this.Connection, request, new SingleRootReaderFactory(this.Connection.GetSettings(), Authenticator.ResponseFields));
                authReader.Advance();
                // Literal indices 0, 1 and 2 depend on ok, code and errmsg keeping that order in
                // ResponseFields.
                if (Authenticator.IsOkResponse(authReader, 0)) {
                    result = true;
                } else {
                    errors.Append(MessageResources.Format("Authentication failed, {0}, {1}.", new object[]
                    {
                        authReader.GetFieldValue(1),
                        authReader.GetFieldValue(2)
                    }));
                }
                authReader.ReleaseAll();
            } catch (Exception ex) {
                errors.Append(StringUtil.GetErrorMessage(ex));
            }
        } else {
            result = true;
        }
        return result;
    }
    /// <summary>
    /// Builds the authenticate document with the fields authenticate, user, nonce and key. The key
    /// is a lowercase MD5 hex of nonce + user + password digest, where the password digest is the
    /// MD5 hex of user + ":mongo:" + password.
    /// </summary>
    private static byte[] BuildAuthenticateCommand(string user, string password, string nonce) {
        BsonWriter writer = new BsonWriter(null);
        writer.WriteStartDocument();
        writer.WriteStartElement(MongoCrAuthenticator.AuthenticateField, 1);
        writer.SetValue("1");
        writer.CloseElement();
        writer.WriteStartElement(MongoCrAuthenticator.UserField, 2);
        writer.SetValue(user);
        writer.CloseElement();
        writer.WriteStartElement(MongoCrAuthenticator.NonceField, 2);
        writer.SetValue(nonce);
        writer.CloseElement();
        writer.WriteStartElement(MongoCrAuthenticator.KeyField, 2);
        // Worked order for nonce "n", user "u", password "p": first d = Md5Hex("u:mongo:p"), then
        // key = Md5Hex("n" + "u" + d). The nesting and the order of the joined parts must match
        // what the server computes.
        writer.SetValue(MongoCrAuthenticator.Md5Hex(nonce + user + MongoCrAuthenticator.Md5Hex(user + ":mongo:" + password)));
        writer.CloseElement();
        writer.CloseCurrent();
        return writer.ToByteArray();
    }
    /// <summary>
    /// Encodes the text as UTF-8, hashes it with MD5 and returns two hex digits per byte, so a
    /// 16-byte digest gives 32 characters.
    /// </summary>
    private static string Md5Hex(string text) {
        string result;
        try {
            byte[] bytes = CommandMessageWriter.EncodeUtf8(text);
            byte[] hash = MongoCrAuthenticator.ComputeMd5(bytes, 0, bytes.Length);
            TextBuffer buffer = new TextBuffer();
            for (int i = 0; i < hash.Length; i++) {
                // The x2 format always gives two lowercase digits, so a byte 0x0a becomes "0a" and
                // the result length stays fixed.
                string hex = string.Format("{0:x2}", hash[i]);
                buffer.Append(hex);
            }
            result = buffer.ToString().ToLower();
        } catch (Exception innerException) {
            // Every failure is wrapped in BsonFormatException. This includes a null array from
            // ComputeMd5, whose hash.Length access throws a NullReferenceException.
            throw new BsonFormatException(innerException);
        }
        return result;
    }
    /// <summary>
    /// Returns null instead of throwing when the array is null, too short for offset + length, or
    /// when creating the algorithm or hashing fails.
    /// </summary>
    private static byte[] ComputeMd5(byte[] bytes, int offset, int length) {
        byte[] result;
        if (bytes == null || bytes.Length < offset + length) {
            result = null;
        } else {
            try {
                System.Security.Cryptography.HashAlgorithm hashAlgorithm = System.Security.Cryptography.HashAlgorithm.Create("MD5");
                result = hashAlgorithm.ComputeHash(bytes, offset, length);
            } catch (Exception) {
                result = null;
            }
        }
        return result;
    }
    /// <summary>
    /// Single-field document asking the server for a one-time nonce.
    /// </summary>
    private static byte[] BuildGetNonceCommand() {
        BsonWriter writer = new BsonWriter(null);
        writer.WriteStartDocument();
        writer.WriteStartElement("getnonce", 1);
        writer.SetValue("1");
        writer.CloseElement();
        writer.CloseCurrent();
        return writer.ToByteArray();
    }
}
}
namespace MongoDbProvider {
/// <summary>
/// SCRAM client exchange in three round trips: saslStart with the client-first message,
/// saslContinue with the client proof, then an empty saslContinue after the server signature is
/// checked. The stored mechanism name picks the SHA-1 or SHA-256 branch in each helper.
/// </summary>
internal sealed class ScramAuthenticator : Authenticator {
    /// <summary>
    /// Reply fields of the SASL rounds; conversationId ties the rounds together, and done marks the
    /// final one.
    /// </summary>
    private static PathNode SaslFields = PathNode.ParseRecord("ok, code, errmsg, conversationId, done, payload", "ok, code, errmsg, conversationId, done, payload");
    private string mechanism = null;
    protected internal ScramAuthenticator(ServerConnection connection, string mechanism) : base(connection) {
        this.mechanism = mechanism;
    }
    /// <summary>
    /// Runs the whole conversation on one ReadRequest, replacing HeaderBytes before each round. The
    /// first failing step appends a message and returns false, and success needs the last reply to
    /// have ok 1 and done true.
    /// </summary>
    public override bool Authenticate(string database, TextBuffer errors) {
        bool result = false;
        if (this.UserName != null) {
            // GS2 header "n,," means no channel binding and no authorization identity.
            string gs2Header = "n,,";
            string clientNonce = ScramAuthenticator.CreateClientNonce();
            // For user "u" and nonce "abc" the client-first message is "n,,n=u,r=abc", built as
            // "n,," + "n=u," + "r=abc," with the trailing comma removed.
            string message = ScramAuthenticator.BuildMessage(gs2Header, this.UserName, null, clientNonce);
            ReadRequest request = new ReadRequest(database, MessageBuilder.CommandCollection, this.Connection.GetSettings().SlaveOk);
            request.MaxRows = -1;
            try {
                // This is an exact, case-sensitive comparison, unlike Create. Only the upper-case
                // "SCRAM-SHA-256" takes the SHA-256 path here and in the helpers; every other
                // spelling takes the SCRAM-SHA-1 branch.
                if (!StringUtil.IsEmpty(this.mechanism) && this.mechanism.Equals("SCRAM-SHA-256")) {
                    request.HeaderBytes = Authenticator.BuildSaslStart("SCRAM-SHA-256", StringUtil.Base64EncodeString(message));
                } else {
                    request.HeaderBytes = Authenticator.BuildSaslStart("SCRAM-SHA-1", StringUtil.Base64EncodeString(message));
                }
                ChunkedReader reader = new ChunkedReader(this.Connection, request, new SingleRootReaderFactory(this.Connection.GetSettings(), ScramAuthenticator.SaslFields));
                reader.Advance();
                int conversationId;
                if (Authenticator.IsOkResponse(reader, ScramAuthenticator.SaslFields.GetIndex("ok"))) {
                    // The payload holds the Base64 server-first message with the combined nonce
                    // (r), salt (s) and iteration count (i).
                    message = (string)reader.GetFieldValue(ScramAuthenticator.SaslFields.GetIndex("payload"));
                    // The conversation id must arrive as a boxed int, or the cast throws and the
                    // outer catch records the failure.
                    conversationId = (int)reader.GetFieldValue(ScramAuthenticator.SaslFields.GetIndex("conversationId"));
                    reader.ReleaseAll();
                } else {
                    errors.Append(MessageResources.Format("The sasl start is invalid for user authentication, {0}, {1}.", new object[]
                    {
                        reader.GetFieldValue(ScramAuthenticator.SaslFields.GetIndex("code")),
                        reader.GetFieldValue(ScramAuthenticator.SaslFields.GetIndex(""))
                    }));
                    reader.ReleaseAll();
                    return false;
                }
                ChunkedReader continueReader = null;
                // The inner try covers proof computation and the later rounds; parsing errors from
                // the helpers below land in its catch.
                try {
                    message = StringUtil.Base64DecodeString(message);
                    // SaltedPassword comes from the mechanism-specific password string, the
                    // Base64-decoded salt and the server's iteration count. For SHA-1 the password
                    // string is the MongoDB digest of user and password, and for SHA-256 it is the
                    // raw password.
                    byte[] saltedPassword = ScramAuthenticator.DeriveSaltedPassword(ScramAuthenticator.DigestPassword(this.UserName, this.Password, this.mechanism), StringUtil.Base64Decode(ScramAuthenticator.GetSalt(message)), ScramAuthenticator.GetIterationCount(message), this.mechanism);
                    string clientKeyName = "Client Key";
                    string serverKeyName = "Server Key";
                    string channelBinding = "n,,";
                    // ClientKey is the HMAC of SaltedPassword over "Client Key", and StoredKey is
                    // its hash. Only StoredKey enters the signature, while ClientKey is masked
                    // into the proof.
                    byte[] clientKey = ScramAuthenticator.Hmac(saltedPassword, clientKeyName, this.mechanism);
                    byte[] storedKey = ScramAuthenticator.ComputeHash(clientKey, this.mechanism);
                    // For server nonce "abcXYZ" this gives "c=biws,r=abcXYZ", since "biws" is the
                    // Base64 of the header "n,,". It uses the full nonce returned by the server,
                    // not the client's own part.
                    string finalWithoutProof = ScramAuthenticator.BuildMessage(null, null, channelBinding, ScramAuthenticator.GetNonce(message));
                    string clientFirstBare = ScramAuthenticator.BuildMessage(null, this.UserName, null, clientNonce);
                    // AuthMessage joins client-first-bare, server-first and
                    // client-final-without-proof with commas. Both sides sign this exact string,
                    // so any change in spacing or order breaks the proof.
                    string authMessage = StringUtil.FormatString("{0},{1},{2}", new string[]
                    {
                        clientFirstBare,
                        message,
                        finalWithoutProof
                    });
                    byte[] clientSignature = ScramAuthenticator.Hmac(storedKey, authMessage, this.mechanism);
                    // ClientProof = ClientKey XOR HMAC(StoredKey, AuthMessage); the server
                    // recovers ClientKey from it and checks that its hash matches the StoredKey it
                    // holds.
                    byte[] clientProof = ScramAuthenticator.Xor(clientKey, clientSignature);
                    // Client-final message as bytes: finalWithoutProof + ",p=" + Base64(proof).
                    byte[] finalMessage = ScramAuthenticator.Concat(StringUtil.GetBytes(StringUtil.FormatString("{0},p=", new string[]
                    {
                        finalWithoutProof
                    }), "UTF-8"), StringUtil.Base64EncodeToBytes(clientProof));
                    // ServerSignature is computed before sending, so the server's reply can be
                    // checked against it without keeping SaltedPassword in use later.
                    byte[] serverKey = ScramAuthenticator.Hmac(saltedPassword, serverKeyName, this.mechanism);
                    byte[] serverSignature = ScramAuthenticator.Hmac(serverKey, authMessage, this.mechanism);
                    byte[] continueCommand = Authenticator.BuildSaslContinue(conversationId, finalMessage);
                    request.HeaderBytes = continueCommand;
                    continueReader = new ChunkedReader(this.Connection, request, new SingleRootReaderFactory(this.Connection.GetSettings(), ScramAuthenticator.SaslFields));
                    continueReader.Advance();
                    byte[] finishCommand;
                    if (Authenticator.IsOkResponse(continueReader, ScramAuthenticator.SaslFields.GetIndex("ok"))) {
                        message = (string)continueReader.GetFieldValue(ScramAuthenticator.SaslFields.GetIndex("payload"));
                        conversationId = (int)continueReader.GetFieldValue(ScramAuthenticator.SaslFields.GetIndex("conversationId"));
                        // The empty-payload continue is prepared now but sent only after the
                        // server signature matches.
                        finishCommand = Authenticator.BuildSaslContinue(conversationId, new byte[0]);
                        continueReader.ReleaseAll();
                    } else {
                        errors.Append(MessageResources.Format("The sasl continue is invalid for user authentication, {0}, {1}.", new object[]
                        {
                            continueReader.GetFieldValue(ScramAuthenticator.SaslFields.GetIndex("code")),
                            continueReader.GetFieldValue(ScramAuthenticator.SaslFields.GetIndex(""))
                        }));
                        continueReader.ReleaseAll();
                        return false;
                    }
                    // The decoded server-final message is expected to carry
                    // v=Base64(ServerSignature); a missing v throws from GetVerifier.
                    message = StringUtil.Base64DecodeString(message);
                    byte[] verifier = StringUtil.GetBytes(ScramAuthenticator.GetVerifier(message), "UTF-8");
                    byte[] expectedVerifier = StringUtil.Base64EncodeToBytes(serverSignature);
                    // Both sides are compared as Base64 text bytes, so encoding the expected
                    // signature the same way is required for a match.
                    if (ScramAuthenticator.BytesEqual(verifier, expectedVerifier)) {
                        request.HeaderBytes = finishCommand;
                        ChunkedReader finishReader = new ChunkedReader(this.Connection, request, new SingleRootReaderFactory(this.Connection.GetSettings(), ScramAuthenticator.SaslFields));
                        finishReader.Advance();
                        // Success needs both ok 1 and done true in the last reply; done must be a
                        // boxed bool, or the cast throws.
                        if (Authenticator.IsOkResponse(finishReader, ScramAuthenticator.SaslFields.GetIndex("ok")) && (bool)finishReader.GetFieldValue(ScramAuthenticator.SaslFields.GetIndex("done"))) {
                            result = true;
                        } else {
                            errors.Append(MessageResources.Format("The sasl continue is invalid for user authentication, {0}, {1}.", new object[]
                            {
                                finishReader.GetFieldValue(ScramAuthenticator.SaslFields.GetIndex("code")),
                                finishReader.GetFieldValue(ScramAuthenticator.SaslFields.GetIndex(""))
                            }));
                        }
                        finishReader.ReleaseAll();
                    } else {
                        // Signature mismatch: no finish command is sent, and both values are
                        // recorded for diagnosis.
                        errors.Append(MessageResources.Format("The sasl server signature verification is failure, {0}, {1}.", new object[]
                        {
                            ScramAuthenticator.GetVerifier(message),
                            StringUtil.GetString(expectedVerifier, "UTF-8")
                        }));
                    }
                } catch (Exception ex) {
                    errors.Append(StringUtil.GetErrorMessage(ex));
                }
            } catch (Exception ex) {
                errors.Append(StringUtil.GetErrorMessage(ex));
            }
        } else {
            result = true;
        }
        return result;
    }
    /// <summary>
    /// Makes the client nonce by mapping each byte of a random string to a printable character. If
    /// creating the random string fails, the byte array stays empty and the nonce is an empty
    /// string.
    /// </summary>
    private static string CreateClientNonce() {
        TextBuffer buffer = new TextBuffer("");
        byte[] randomBytes = new byte[0];
        try {
            randomBytes = StringUtil.ToByteArray(ScramAuthenticator.CreateRandomString());
        } catch (Exception) {
        }
        for (int i = 0; i < randomBytes.Length; i++) {
            // Maps every byte into the range 33 to 125. For example, 97 % 93 + 33 = 37, which is
            // '%'.
            char c = (char)((int)(randomBytes[i] & 255) % 93 + 33);
            // A comma (44) is bumped to '-' (45), because commas separate SCRAM attributes and
            // must not appear inside the nonce.
            if (c == ',') {
                c += '\u0001';
            }
            buffer.Append(c);
        }
        return buffer.ToString();
    }
    /// <summary>
    /// Length check first, then an exact byte-by-byte comparison.
    /// </summary>
    private static bool BytesEqual(byte[] left, byte[] right) {
        if (right.Length != left.Length) {
            return false;
        }
        for (int i = 0; i < right.Length; i++) {
            if (right[i] != left[i]) {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Reads the v attribute of the server-final message and throws when it is absent or empty.
    /// </summary>
    private static string GetVerifier(string message) {
        string text = ScramAuthenticator.GetAttribute(message, 'v');
        if (StringUtil.IsEmpty(text)) {
            throw MessageResources.CreateException("parseMessage_GetVerifier", "The 'v'(verifier) is invalid key for user authentication.", new object[0]);
        }
        return text;
    }
    /// <summary>
    /// Fills 24 bytes from the platform random generator and returns them as 48 lowercase hex
    /// characters with the dashes removed.
    /// </summary>
    private static string CreateRandomString() {
        byte[] randomBytes = new byte[24];
        using (System.Security.Cryptography.RandomNumberGenerator generator = System.Security.Cryptography.RandomNumberGenerator.Create()) {
            generator.GetBytes(randomBytes);
        }
        string result = BitConverter.ToString(randomBytes).Replace("-", "").ToLower();
        return result;
    }
    /// <summary>
    /// Joins SCRAM attributes in a fixed order: a raw prefix, n=user, c=Base64(channelBinding),
    /// then r=nonce, each of the last three followed by a comma. Null or empty arguments are left
    /// out.
    /// </summary>
    private static string BuildMessage(string prefix, string user, string channelBinding, string nonce) {
        TextBuffer buffer = new TextBuffer("");
        if (prefix != null && prefix.Length != 0) {
            buffer.Append(StringUtil.FormatString("{0}", new string[]
            {
                prefix
            }));
        }
        if (user != null && user.Length != 0) {
            buffer.Append(StringUtil.FormatString("n={0},", new string[]
            {
                user
            }));
        }
        if (channelBinding != null && channelBinding.Length != 0) {
            string text = "";
            try {
                text = StringUtil.Base64EncodeString(channelBinding);
            } catch (Exception) {
            }
            buffer.Append(StringUtil.FormatString("c={0},", new string[]
            {
                text
            }));
        }
        if (nonce != null && nonce.Length != 0) {
            buffer.Append(StringUtil.FormatString("r={0},", new string[]
            {
                nonce
            }));
        }
        string built = buffer.ToString();
        string result;
        // Drops the last comma when any of user, channel binding or nonce is non-null. With only a
        // prefix, the result is the prefix as it stands.
        if (user != null || channelBinding != null || nonce != null) {
            result = ScramAuthenticator.Substring(built, 0, built.Length - 1);
        } else {
            result = built;
        }
        return result;
    }
    /// <summary>
    /// Returns the characters from start up to end, with end clamped to the text length. A negative
    /// start, or a start past end, gives an empty string.
    /// </summary>
    private static string Substring(string text, int start, int end) {
        TextBuffer buffer = new TextBuffer("");
        int limit = (end < text.Length) ? end : text.Length;
        string result;
        if (start < 0 || start > end) {
            result = "";
        } else {
            for (int i = start; i < limit; i++) {
                buffer.Append(text[i]);
            }
            result = buffer.ToString();
        }
        return result;
    }
    /// <summary>
    /// Finds the first part of a SCRAM message whose character just before its first '=' equals
    /// name, and returns everything after that '='. Returns an empty string when nothing matches or
    /// the message is empty.
    /// </summary>
    private static string GetAttribute(string message, char name) {
        if (!StringUtil.IsEmpty(message)) {
            string[] parts = NameEquality.g(message, ",");
            for (int i = 0; i < parts.Length; i++) {
                int index = parts[i].IndexOf("=");
                if (index > 0 && parts[i].ToCharArray()[index - 1] == name) {
                    // Only the first '=' splits a part, so for "s=QUJD==" the value keeps its
                    // Base64 padding and is "QUJD==".
                    return ScramAuthenticator.Substring(parts[i], index + 1, parts[i].Length);
                }
            }
        }
        return "";
    }
    /// <summary>
    /// A missing attribute gives an empty string, which int.Parse rejects with FormatException;
    /// that is turned into an authentication-specific exception.
    /// </summary>
    private static int GetIterationCount(string message) {
        int result;
        try {
            result = int.Parse(ScramAuthenticator.GetAttribute(message, 'i'));
        } catch (FormatException) {
            throw MessageResources.CreateException("parseMessage_GetICount", "The 'i'(iteration count) is invalid key for user authentication.", new object[0]);
        }
        return result;
    }
    /// <summary>
    /// Throws when the server-first message carries no salt, since no key can be derived without
    /// it.
    /// </summary>
    private static string GetSalt(string message) {
        string text = ScramAuthenticator.GetAttribute(message, 's');
        if (StringUtil.IsEmpty(text)) {
            throw MessageResources.CreateException("parseMessage_GetSalt", "The 's'(salt) is invalid key for user authentication.", new object[0]);
        }
        return text;
    }
    /// <summary>
    /// Reads the combined nonce the server returned; throws when it is absent or empty.
    /// </summary>
    private static string GetNonce(string message) {
        string text = ScramAuthenticator.GetAttribute(message, 'r');
        if (StringUtil.IsEmpty(text)) {
            throw MessageResources.CreateException("parseMessage_GetNonce2", "The nonce is invalid key for user authentication, {0}, {1}.", new object[0]);
        }
        return text;
    }
    /// <summary>
    /// Configures the key-derivation object for the mechanism's hash family, then derives a key
    /// from the password, salt and iteration count. The same inputs always give the same key.
    /// </summary>
    private static byte[] DeriveSaltedPassword(string password, byte[] salt, int iterations, string mechanism) {
        KeyDerivation2 derivation = new KeyDerivation2();
        if (mechanism == "SCRAM-SHA-256") {
            derivation.SetOption(2);
        } else {
            derivation.SetOption(0);
        }
        derivation.SetRounds(1);
        if (mechanism == "SCRAM-SHA-256") {
            derivation.SetBlockSize(256);
        } else {
            derivation.SetBlockSize(160);
        }
        derivation.SetPassword(password);
        derivation.SetSalt(salt);
        derivation.SetIterations(iterations);
        derivation.Derive();
        return derivation.GetDerivedKey();
    }
    /// <summary>
    /// Hashes data with the mechanism's digest by feeding it to CipherWrapper and finishing without
    /// padding.
    /// </summary>
    private static byte[] ComputeHash(byte[] data, string mechanism) {
        CipherWrapper cipher = new CipherWrapper();
        if (mechanism == "SCRAM-SHA-256") {
            cipher.SetMode(2);
        } else {
            cipher.SetMode(0);
        }
        cipher.Process(data);
        cipher.SetPadding(false);
        cipher.Finish();
        return cipher.GetOutput();
    }
    /// <summary>
    /// For SCRAM-SHA-256 the raw password is returned. Otherwise returns the lowercase MD5 hex of
    /// user + ":mongo:" + password as UTF-8; a null user drops the user and separator, and a null
    /// password drops the password.
    /// </summary>
    private static string DigestPassword(string user, string password, string mechanism) {
        if (mechanism == "SCRAM-SHA-256") {
            return password;
        }
        byte[] array = new byte[0];
        if (user != null) {
            array = ScramAuthenticator.Concat(StringUtil.GetBytes(user, "UTF-8"), StringUtil.GetBytes(":mongo:", "UTF-8"));
        }
        if (password != null) {
            array = ScramAuthenticator.Concat(array, StringUtil.GetBytes(password, "UTF-8"));
        }
        return ScramAuthenticator.Md5Hex(array).ToLower();
    }
    /// <summary>
    /// Returns a new array holding first followed by second; neither input is changed.
    /// </summary>
    private static byte[] Concat(byte[] first, byte[] second) {
        byte[] array = new byte[first.Length + second.Length];
        for (int i = 0; i < first.Length; i++) {
            array[i] = first[i];
        }
        for (int i = 0; i < second.Length; i++) {
            array[first.Length + i] = second[i];
        }
        return array;
    }
    /// <summary>
    /// Runs the data through a CipherWrapper mode and returns the output as a hex string;
    /// DigestPassword lowercases it afterwards.
    /// </summary>
    private static string Md5Hex(byte[] data) {
        CipherWrapper cipher = new CipherWrapper();
        cipher.SetMode(7);
        cipher.Process(data);
        cipher.SetPadding(true);
        cipher.Finish();
        return StringUtil.ToHexString(cipher.GetOutput());
    }
    /// <summary>
    /// HMAC of data under key, with the hash family chosen by the mechanism name; the string data
    /// goes in through ProcessString.
    /// </summary>
    private static byte[] Hmac(byte[] key, string data, string mechanism) {
        CipherWrapper cipher = new CipherWrapper();
        if (mechanism == "SCRAM-SHA-256") {
            cipher.SetMode(13);
        } else {
            cipher.SetMode(11);
        }
        cipher.SetKey(key);
        cipher.ProcessString(data);
        cipher.SetPadding(false);
        cipher.Finish();
        return cipher.GetOutput();
    }
    /// <summary>
    /// Byte-wise XOR of two arrays of equal length; unequal lengths throw instead of truncating.
    /// </summary>
    private static byte[] Xor(byte[] left, byte[] right) {
        int leftLength = left.Length;
        int rightLength = right.Length;
        byte[] array = new byte[leftLength];
        if (leftLength != rightLength) {
            throw MessageResources.CreateException("xor", "Two different length byte[] occur in XOR computing.", new object[0]);
        }
        for (int i = 0; i < leftLength; i++) {
            array[i] = (byte)(left[i] ^ right[i]);
        }
        return array;
    }
}
}
namespace MongoDbProvider {
/// <summary>
/// Kerberos GSSAPI exchange: a client mechanism object produces tokens that go out in saslStart or
/// saslContinue, and each server payload is fed back until the mechanism reports completion or the
/// server answers done.
/// </summary>
internal sealed class GssapiAuthenticator : Authenticator {
    /// <summary>
    /// GSSAPI commands are always sent to this database, whatever database Authenticate receives.
    /// </summary>
    private static string ExternalDatabase = "$external";
    /// <summary>
    /// The field list has only ok, conversationId, done and payload, unlike the other mechanisms.
    /// </summary>
    private static PathNode SaslFields = PathNode.ParseRecord("ok, conversationId, done, payload", "ok, conversationId, done, payload");
    /// <summary>
    /// Holds the context of the current exchange; each Authenticate call replaces it.
    /// </summary>
    private GssapiMechanism mechanism;
    protected internal GssapiAuthenticator(ServerConnection connection) : base(connection) {
    }
    /// <summary>
    /// Loops over token rounds, sending the first token with saslStart and later ones with
    /// saslContinue. Returns false when a reply cannot be read or an exception occurs, and true
    /// otherwise, including when no user is set.
    /// </summary>
    public override bool Authenticate(string database, TextBuffer errors) {
        if (this.UserName != null) {
            // Unlike the other mechanisms, the secondary-read flag is always true here instead of
            // coming from the settings.
            ReadRequest request = new ReadRequest(GssapiAuthenticator.ExternalDatabase, MessageBuilder.CommandCollection, true);
            request.Skip = 0;
            request.MaxRows = -1;
            int conversationId = -1;
            byte[] serverToken = null;
            ChunkedReader reader = null;
            bool first = true;
            try {
                // The user name from the settings is passed as UTF-8 bytes, together with Kerberos
                // settings read from the data connection.
                this.mechanism = new GssapiMechanism(KerberosConfig.FromConnection(this.Connection.GetDataConnection()), StringUtil.GetBytes(this.Connection.GetSettings().User, "utf-8"));
                this.mechanism.SetMutualAuth(true);
                this.mechanism.SetSkipInitialToken(false);
                this.mechanism.Initialize(this.Connection.GetDataConnection());
                while (!this.mechanism.IsComplete()) {
                    byte[] clientToken = this.mechanism.GetOutputToken();
                    // Only the first round uses saslStart; later rounds need the conversationId
                    // returned by the previous reply.
                    if (first) {
                        request.HeaderBytes = Authenticator.BuildSaslStart("GSSAPI", StringUtil.Base64Encode(clientToken));
                        reader = new ChunkedReader(this.Connection, request, new SingleRootReaderFactory(this.Connection.GetSettings(), GssapiAuthenticator.SaslFields));
                        first = false;
                    } else {
                        request.HeaderBytes = Authenticator.BuildSaslContinue(conversationId, clientToken);
                        reader = new ChunkedReader(this.Connection, request, new SingleRootReaderFactory(this.Connection.GetSettings(), GssapiAuthenticator.SaslFields));
                    }
                    // No reply document means the exchange cannot continue, so it fails without
                    // touching errors.
                    if (!reader.Advance()) {
                        return false;
                    }
                    // An ok reply marked done ends the loop early, even if the client mechanism
                    // has not yet reported completion.
                    if (Authenticator.IsOkResponse(reader, GssapiAuthenticator.SaslFields.GetIndex("ok")) && (bool)reader.GetFieldValue(GssapiAuthenticator.SaslFields.GetIndex("done"))) {
                        break;
                    }
                    // On a reply that is not ok, these helpers append an error and return -1 and
                    // null, which then reach ProcessToken and the next round.
                    conversationId = GssapiAuthenticator.GetConversationId(reader, errors);
                    serverToken = GssapiAuthenticator.GetPayload(reader, errors);
                    reader.ReleaseAll();
                    this.mechanism.ProcessToken(serverToken);
                }
            } catch (Exception ex) {
                errors.Append(StringUtil.GetErrorMessage(ex));
                return false;
            }
        }
        // Reached when no user is set, after a done reply, or when the mechanism reports
        // completion.
        return true;
    }
    /// <summary>
    /// Decodes the Base64 payload of an ok reply; otherwise records the error and returns null.
    /// </summary>
    private static byte[] GetPayload(ChunkedReader reader, TextBuffer errors) {
        byte[] result;
        if (Authenticator.IsOkResponse(reader, GssapiAuthenticator.SaslFields.GetIndex("ok"))) {
            result = StringUtil.Base64Decode((string)reader.GetFieldValue(GssapiAuthenticator.SaslFields.GetIndex("payload")));
        } else {
            errors.Append(MessageResources.Format("Authentication failed, {0}, {1}.", new object[]
            {
                reader.GetFieldValue(GssapiAuthenticator.SaslFields.GetIndex("code")),
                reader.GetFieldValue(GssapiAuthenticator.SaslFields.GetIndex(""))
            }));
            result = null;
        }
        return result;
    }
    /// <summary>
    /// Reads the conversation id of an ok reply as a boxed int; otherwise records the error and
    /// returns -1.
    /// </summary>
    private static int GetConversationId(ChunkedReader reader, TextBuffer errors) {
        int result;
        if (Authenticator.IsOkResponse(reader, GssapiAuthenticator.SaslFields.GetIndex("ok"))) {
            result = (int)reader.GetFieldValue(GssapiAuthenticator.SaslFields.GetIndex("conversationId"));
        } else {
            errors.Append(MessageResources.Format("Authentication failed, {0}, {1}.", new object[]
            {
                reader.GetFieldValue(GssapiAuthenticator.SaslFields.GetIndex("code")),
                reader.GetFieldValue(GssapiAuthenticator.SaslFields.GetIndex(""))
            }));
            result = -1;
        }
        return result;
    }
}
}
