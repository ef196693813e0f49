/*
 * Holds three helpers for a connection layer. ForwardingSocketConnection relays each connection
 * event straight to an IConnectionHandler. DigestAuthenticator keeps HTTP Digest authentication
 * state: credentials and the request target are set first, ParseChallenge reads a server challenge
 * and makes a fresh cnonce, and BuildAuthorizationHeader then raises the nonce count and emits a
 * header whose response comes from ComputeResponseDigest. PendingOperation holds a single queued
 * handler call with its arguments and runs it later in Execute under the handler's lock.
 */
namespace RedshiftProvider {
  internal sealed class ForwardingSocketConnection : SocketConnectionBase {
    /// <summary>
    /// Each override below passes its arguments unchanged to one member of this handler.
    /// </summary>
    private IConnectionHandler handler;

    public ForwardingSocketConnection(IConnectionHandler handler, System.Net.Sockets.Socket socket, object state) : base(handler, socket, state) {
      this.handler = handler;
    }

    public override void ForwardRequest(ArchiveException error) {
      this.handler.tZ(error);
    }

    public override void ForwardResponse(ArchiveException error) {
      this.handler.mC(error);
    }

    public override void ForwardData(byte[] data, bool final) {
      this.handler.Z(data, final);
    }

    public override void ForwardCommand(ArchiveException error) {
      this.handler.mt(error);
    }

    public override void ForwardClose() {
      this.handler.de();
    }

    public override void ForwardFlush() {
      this.handler.dl();
    }

    public override void ForwardChunk(int code, byte[] data) {
      this.handler.JT(code, data);
    }
  }
  internal sealed class DigestAuthenticator {
    /// <summary>
    /// Clears only the challenge-derived state; algorithm falls back to "MD5" and the nonce count
    /// to 0, while credentials and request target stay, so ParseChallenge can call it without
    /// losing them.
    /// </summary>
    public void Reset() {
      this.realm = "";
      this.qop = "";
      this.nonce = "";
      this.opaque = "";
      this.algorithm = "MD5";
      this.clientNonce = "";
      this.nonceCount = 0;
    }

    /// <summary>
    /// Full reset: challenge state plus credentials and request target, leaving every string empty
    /// and the body a zero-length array rather than null.
    /// </summary>
    public void Initialize() {
      this.Reset();
      this.userName = "";
      this.password = "";
      this.digestUri = "";
      this.method = "";
      this.entityBody = new byte[0];
    }
    private string realm = "";
    private string qop = "";   // qop value
    private string nonce = "";
    private string opaque = "";
    private string algorithm = "";
    private string clientNonce = "";
    /// <summary>
    /// Number of requests sent with the current cnonce; BuildAuthorizationHeader increments it
    /// before use, so the first header carries 1.
    /// </summary>
    private int nonceCount = 0;
    private string userName = "";
    private string password = "";   // password
    private string digestUri = "";   // digest-uri
    private string method = "";
    private byte[] entityBody = new byte[0];

    public DigestAuthenticator() {
      this.Initialize();
    }

    public void SetCredentials(string user, string pass) {
      this.userName = user;
      this.password = pass;
    }

    /// <summary>
    /// A null body is replaced by an empty array so the auth-int path in ComputeResponseDigest
    /// always has bytes to hash.
    /// </summary>
    public void SetRequestTarget(string requestMethod, string uri, byte[] body) {
      this.method = requestMethod;
      this.digestUri = uri;
      this.entityBody = body;
      bool flag = (this.entityBody != null);
      if (!flag) {
        this.entityBody = new byte[0];
      }
    }

    public void ParseChallenge(string challenge) {
      this.Reset();
      // Reset runs first so directives missing from this challenge come back empty instead of
      // keeping values from an earlier one; an absent algorithm defaults to "MD5".
      this.qop = DigestAuthenticator.GetDirectiveValue(challenge, "qop");
      this.algorithm = DigestAuthenticator.GetDirectiveValue(challenge, "algorithm");
      bool flag = (this.algorithm.Length != 0);
      if (!flag) {
        this.algorithm = "MD5";
      }

      this.realm = DigestAuthenticator.GetDirectiveValue(challenge, "realm");
      this.nonce = DigestAuthenticator.GetDirectiveValue(challenge, "nonce");
      this.opaque = DigestAuthenticator.GetDirectiveValue(challenge, "opaque");
      flag = (this.qop.Length > 0);
      if (!flag) {
      } else {
        // The offered qop list, passed with "," to ArchiveUtil.e, is scanned and the earliest
        // entry equal to "auth" or "auth-int" is kept; if none matches, qop stays empty, which
        // later drops nc, cnonce and qop from the digest.
        string[] options = ArchiveUtil.e(this.qop, ",", true);
        this.qop = "";
        for (int index = 0; index < options.Length; index++) {
          flag = (!options[index].Equals("auth") && !options[index].Equals("auth-int"));
          if (!flag) {
            this.qop = options[index];
            break;
          }
        }
      }
      flag = (this.qop.Length > 0 && !this.clientNonce.StartsWith("*"));
      if (!flag) {
      } else {
        // A new cnonce is made only when a qop was chosen: the challenge directives plus the
        // current Unix time in milliseconds, hashed with selector 6, so repeated challenges give
        // different values; the count restarts at 0 for it.
        this.clientNonce = this.qop + this.algorithm + this.realm + this.nonce + this.opaque + SystemHelper.GetUnixTimeMillis();
        this.clientNonce = DigestAuthenticator.HashToHex(6, this.clientNonce);
        this.nonceCount = 0;
      }
    }

    /// <summary>
    /// With user "u", realm "r", password "p" the secret is "u:r:p"; for "MD5-sess" it becomes
    /// H(u:r:p):nonce:cnonce. The request part is method:uri, plus :H(body) for auth-int. The
    /// result is H(H(secret):nonce:nc:cnonce:qop:H(request)), or H(H(secret):nonce:H(request))
    /// without qop, where H is HashToHex.
    /// </summary>
    public string ComputeResponseDigest() {
      int hashAlgorithm = -1;
      string cnonce = this.clientNonce;
      // A leading "*" marks the stored cnonce; the value from StringUtil3.N is used instead,
      // matching what BuildAuthorizationHeader sends.
      bool flag = cnonce.StartsWith("*");
      if (!flag) {
      } else {
        cnonce = StringUtil3.N(cnonce, 1);
      }
      string secret = "";
      // Only algorithm names beginning with "MD5" set the hash selector (6) and the secret;
      // "MD5-sess" also folds in the server nonce and cnonce.
      flag = this.algorithm.StartsWith("MD5");
      if (!flag) {
      } else {
        hashAlgorithm = 6;
        secret = this.userName + ":" + this.realm + ":" + this.password;
        flag = this.algorithm.Equals("MD5-sess");
        if (!flag) {
        } else {
          secret = DigestAuthenticator.HashToHex(hashAlgorithm, secret) + ":" + this.nonce + ":" + cnonce;
        }
      }
      string digestInput = this.method + ":" + this.digestUri;
      flag = StringUtil3.x(this.qop, "auth-int");
      if (!flag) {
      } else {
        digestInput = digestInput + ":" + DigestAuthenticator.HashToHex(hashAlgorithm, ArchiveUtil.aY(this.entityBody));
      }
      string response = this.nonce + ":";
      flag = this.qop.Length <= 0;
      if (!flag) {
        // The nonce count is formatted exactly as for the nc directive in the header, so the
        // digest covers the same text that is sent.
        string nonceCountHex = ArchiveUtil.aY(ArchiveUtil.t(8, ArchiveUtil.L(this.nonceCount, 4)));
        response = response + nonceCountHex + ":" + cnonce + ":" + this.qop + ":";
      }
      response += DigestAuthenticator.HashToHex(hashAlgorithm, digestInput);
      // KeyedDigest hashes the hashed secret, a colon and the accumulated string, giving the final
      // response string.
      response = DigestAuthenticator.KeyedDigest(hashAlgorithm, DigestAuthenticator.HashToHex(hashAlgorithm, secret), response);
      string result = response;
      return result;
    }

    /// <summary>
    /// Returns an empty string until both a user name and a server nonce exist, so no header is
    /// built before a challenge has been parsed.
    /// </summary>
    public string BuildAuthorizationHeader() {
      bool flag = (this.userName.Length != 0 && this.nonce.Length != 0);
      if (!flag) {
      } else {
        SqlTextBuilder header = new SqlTextBuilder("Digest username=\"" + this.userName + "\"");
        header.IT(", realm=\"" + this.realm + "\"");
        flag = (this.qop.Length > 0);
        if (!flag) {
        } else {
          header.IT(", qop=\"" + this.qop + "\"");
        }

        header.IT(", algorithm=\"" + this.algorithm + "\"");
        header.IT(", uri=\"" + this.digestUri + "\"");
        header.IT(", nonce=\"" + this.nonce + "\"");
        // The count is incremented here, before ComputeResponseDigest runs below, so the nc sent
        // and the nc inside the digest agree; each call consumes one count.
        byte[] nonceCountBytes = ArchiveUtil.t(8, ArchiveUtil.L(this.nonceCount = this.nonceCount + 1, 4));
        header.IT(", nc=" + ArchiveUtil.aY(nonceCountBytes));
        string cnonce = this.clientNonce;
        flag = !cnonce.StartsWith("*");
        if (!flag) {
          cnonce = StringUtil3.N(cnonce, 1);
        }

        header.IT(", cnonce=\"" + cnonce + "\"");
        header.IT(", response=\"" + this.ComputeResponseDigest() + "\"");
        flag = (this.opaque.Length > 0);
        if (!flag) {
        } else {
          header.IT(", opaque=\"" + this.opaque + "\"");
        }

        string result = header.ToString();
        return result;
      }
      return "";
    }

    /// <summary>
    /// Finds name= and returns its value without surrounding quotes; commas end it only outside
    /// quotes. For qop="auth,auth-int", nonce="n" and name qop: the opening quote sets quoteDepth
    /// to 1 and moves start past it, the inner comma is skipped, the closing quote brings
    /// quoteDepth to 0, the next comma sets end, and end steps back over the quote, giving
    /// auth,auth-int. A missing name returns empty.
    /// </summary>
    private static string GetDirectiveValue(string header, string name) {
      int start = 0;
      int end = -1;
      int quoteDepth = 0;
      start = header.IndexOf(name + "=");
      bool flag = (start == -1);
      if (!flag) {
      } else {
        string empty = "";
        return empty;
      }
      start += name.Length + 1;
      flag = (header[start] == '"');
      if (!flag) {
      } else {
        start += (quoteDepth = quoteDepth + 1);
      }
      for (int position = start; end == -1 && position < header.Length; position++) {
        char ch = header[position];
        if (ch != '"') {
          if (ch == ',') {
            flag = (quoteDepth == 0);
            if (!flag) {
            } else {
              end = position;
            }
            flag = (end <= 0 || header[end - 1] != '"');
            if (!flag) {
              end--;
            }
          }
        } else {
          quoteDepth--;
        }
      }
      // With no terminating comma the value runs to the end of the header, again stepping back
      // over a trailing quote.
      flag = (end != -1);
      if (!flag) {
        end = header.Length;
        flag = (end <= start || header[end - 1] != '"');
        if (!flag) {
          end--;
        }
      }
      string result = StringUtil3.x(header, start, end);
      return result;
    }

    /// <summary>
    /// Text becomes bytes, is hashed with the given selector, passed through ArchiveUtil.t with 8
    /// and turned back into a string; every digest step uses this same chain.
    /// </summary>
    private static string HashToHex(int hashAlgorithm, string text) {
      byte[] bytes = ArchiveUtil.ai(text);
      bytes = ArchiveUtil.t(hashAlgorithm, bytes);
      bytes = ArchiveUtil.t(8, bytes);
      string result = ArchiveUtil.aY(bytes);
      return result;
    }

    private static string KeyedDigest(int hashAlgorithm, string secret, string data) {
      string result = DigestAuthenticator.HashToHex(hashAlgorithm, secret + ":" + data);
      return result;
    }
  }
  /// <summary>
  /// Holds at most one pending handler call; each Queue method overwrites the operation code and
  /// its arguments, so a later queue call replaces an earlier one not yet executed.
  /// </summary>
  internal sealed class PendingOperation {
    private IConnectionHandler handler;
    private object syncRoot;

    private int operation;

    private ArchiveException error;

    private object firstState;

    private object secondState;

    private string name;

    private byte[] data;

    private string firstArgument;

    private string secondArgument;

    private string text;

    private bool[] flags;
    internal PendingOperation(IConnectionHandler owner) {
      this.handler = owner;
      // The handler's caw object is the lock Execute takes, serializing the dispatched call with
      // anything else that locks that object.
      this.syncRoot = owner.caw;
    }

    internal void QueueStream(ArchiveException value) {
      this.operation = 4;
      this.error = value;
    }

    internal void QueueNamedStream(string streamName, ArchiveException value) {
      this.operation = 7;
      this.name = streamName;
      this.error = value;
    }

    internal void QueueDispose(ArchiveException value) {
      this.operation = 5;
      this.error = value;
    }

    internal void QueueWrite(byte[] bytes, string first, string second, string content, bool[] options) {
      this.operation = 3;
      this.data = bytes;
      this.firstArgument = first;
      this.secondArgument = second;
      this.text = content;
      this.flags = options;
    }

    internal void QueueText(string content) {
      this.operation = 2;
      this.text = content;
    }

    /// <summary>
    /// Unlike the other queue methods, this one also clears both state objects.
    /// </summary>
    internal void QueueReset(ArchiveException value) {
      this.operation = 8;
      this.error = value;
      this.firstState = null;
      this.secondState = null;
    }

    internal void Execute() {
      bool lockTaken = false;
      object lockObject = this.syncRoot;
      try {
        // lockTaken records whether the lock was acquired, so the finally block exits the monitor
        // only in that case.
        System.Threading.Monitor.Enter(lockObject, ref lockTaken);
        // The code is read and cleared to 0 before dispatch, so a queued operation runs at most
        // once, even if the handler call throws.
        int current = this.operation;
        this.operation = 0;
        int kind = current;
        switch (kind) {
          case 2:
            this.handler.mG(this.text);
            break;
          case 3:
            this.handler.m(this.data, this.firstArgument, this.secondArgument, this.text, this.flags);
            break;
          case 4:
            this.handler.mS(this.error);
            break;
          case 5:
            this.handler.mk(this.error);
            break;
          case 6:
            this.handler.g(this.error, this.firstState, this.secondState);
            break;
          case 7:
            this.handler.aa(this.name, this.error);
            break;
          case 8:
            this.handler.mh(this.error);
            break;
        }
        // Runs after the dispatched call while the lock is still held; an exception from the
        // handler skips it.
        ResourceCleanup.C(this.syncRoot);
      } finally {
        if (lockTaken) {
          System.Threading.Monitor.Exit(lockObject);
        }
      }
    }

    /// <summary>
    /// True when nothing is queued or Execute has already taken the last queued operation.
    /// </summary>
    internal bool IsIdle() {
      bool result = this.operation == 0;
      return result;
    }
  }
}
