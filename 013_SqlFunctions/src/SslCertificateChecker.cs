/*
 * Pairs a pooled connection session with a certificate rule checker. ConnectionSession creates its
 * ConnectionHandle on construction and passes keep-alive options only when there is a pool key. It
 * records transferred bytes on Reset and disposes the handle in Close.
 * SslCertificateChecker.ValidateCertificate reads the "sslcert" rule and the "logfile" name from
 * an ISchemaEditor and hands them to VerifyCertificate, which accepts by default or wildcard, by
 * string match against the parsed chain, or by public key comparison. It logs the outcome, and its
 * logging helpers swallow their own exceptions.
 */
using System;

namespace SqlFunctions
{

internal class ConnectionSession {

  private string poolKey;

  private long transferredBytes;

  private int id;

  private ConnectionHandle handle;

  /// <summary>
  /// With a null or empty poolKey, the two option strings "KeepAlive=True" and
  /// "PreserveConnection=true" are not passed to handle.LN.
  /// </summary>
  public ConnectionSession(string poolKey, int id) {
    this.poolKey = poolKey;
    handle = new ConnectionHandle((IResultHandler)null);
    this.id = id;
    bool empty = this.poolKey == null || !(this.poolKey.Length > 0);
    if (!empty) {
      handle.LN("KeepAlive=True");
      handle.LN("PreserveConnection=true");
    }
  }

  public string GetPoolKey() {
    string rV = this.poolKey;
    return rV;
  }

  public long GetTransferredBytes() {
    long rV = transferredBytes;
    return rV;
  }

  public bool IsConnected() {
    bool rV = handle.h() && handle.l();
    return rV;
  }

  public string GetAddress() {
    string rV = handle.T();
    return rV;
  }

  /// <summary>
  /// SetHostAndScheme runs first and builds a System.Uri, so a relative or malformed url throws
  /// UriFormatException before handle.Li is reached.
  /// </summary>
  public void Open(string url) {
    this.SetHostAndScheme(url);
    handle.Li(url);
  }

  public ConnectionHandle Acquire(IResultHandler sink) {
    handle.K(sink);
    ConnectionHandle rV = handle;
    return rV;
  }

  /// <summary>
  /// A negative bytes value leaves transferredBytes unchanged; zero or more replaces it. The scan
  /// visits every entry and compares names exactly, so the last "Persistent-Auth" entry decides.
  /// "PostDataAfterNegotiate=false" is sent only when StringSlicer.t(value, "true") holds for that
  /// entry.
  /// </summary>
  public void Reset(long bytes) {
    bool persistentAuth;
    int n;
    string name;
    string value;
    bool empty = bytes < 0L;
    if (!empty) {
      transferredBytes = bytes;
    }

    handle.K(null);
    handle.LN("ResetTransferredData");
    persistentAuth = false;
    for (n = 0; n < handle.q(); ++n) {
      name = handle.d(n);
      empty = !name.Equals("Persistent-Auth");
      if (!empty) {
        value = handle.e(n);
        persistentAuth = StringSlicer.t(value, "true");
      }
    }

    handle.r();
    handle.m();
    empty = !persistentAuth;
    if (!empty) {
      handle.LN("PostDataAfterNegotiate=false");
    }
  }

  /// <summary>
  /// Same as Reset(0), so the stored byte count becomes 0.
  /// </summary>
  internal void ClearTransferredData() {
    Reset(0L);
  }

  /// <summary>
  /// Disposes the handle, so the session cannot be opened or acquired again afterwards.
  /// </summary>
  internal void Close() {
    handle.K(null);
    handle.A(false);
    handle.Dispose();
  }

  private void SetHostAndScheme(string url) {
    Uri uri = new Uri(url);
    handle.LU(uri.Host);
    handle.Lw(uri.Scheme);
  }

}

internal class SslCertificateChecker {

  /// <summary>
  /// Logs at level 4 only when logFile is non-empty and Logger.Find returns a logger. The
  /// certificate bytes appear in the message as Base64, and any exception is swallowed so that
  /// logging never changes a verification result.
  /// </summary>
  public static void LogAcceptedCertificate(string logFile, string rule, byte[] certificate, bool accepted) {
    try {
      Logger logger;
      bool empty = Utilities.IsNullOrEmpty(logFile);
      if (!empty) {
        logger = Logger.Find(logFile);
        empty = logger == null;
        if (!empty) {
          int level = 4;
          string message = "Certificate verification succeeded! User Authorized SSL Cert: [{0}] Server Cert: [{1}] Accepted: {2}";
          string[] args = new string[3];
          args[0] = rule;
          args[1] = Utilities.EncodeBase64Bytes(certificate);
          args[2] = Utilities.BoolToString(accepted);
          logger.LogFormat(level, message, args);
        }
      }
    } catch (Exception) {
    }

  }

  /// <summary>
  /// Writes one level-5 message: a Server or Client heading, then one line per chain entry with its
  /// index and Base64 bytes, such as "Server Cert0: [...]". A null chain writes nothing.
  /// </summary>
  public static void LogCertificateChain(string logFile, ItemList<byte[]> chain, bool server) {
    try {
      Logger logger;
      TextBuilder text;
      int index;
      bool empty = Utilities.IsNullOrEmpty(logFile);
      if (!empty) {
        logger = Logger.Find(logFile);
        empty = logger == null || chain == null;
        if (!empty) {
          text = new TextBuilder();
          empty = !server;
          if (!empty) {
            text.uS("Server Certs:\r\n");
          } else {
            text.uS("Client Certs:\r\n");
          }

          for (index = 0; index < chain.CountItems(); ++index) {
            empty = !server;
            if (!empty) {
              text.uS("Server Cert");
            } else {
              text.uS("Client Cert");
            }

            string[] args = new string[2];
            args[0] = index.ToString();
            args[1] = Utilities.EncodeBase64Bytes(chain.GetItem(index));
            text.uS(Utilities.FormatWithArgs("{0}: [{1}]\r\n", args));
          }

          logger.Log(5, text.ToString());
        }
      }
    } catch (Exception) {
    }

  }

  /// <summary>
  /// A null editor returns accepted unchanged. Otherwise the rule and log name come from the
  /// editor's metadata.
  /// </summary>
  public static bool ValidateCertificate(ISchemaEditor editor, byte[] certificate, bool accepted) {
    bool defaultResult = accepted;
    string rule;
    string logFile;
    bool result;
    bool empty = editor == null;
    if (empty) {
      result = defaultResult;
    } else {
      rule = editor.GetMetadataValue("sslcert");
      logFile = editor.GetMetadataValue("logfile");
      result = SslCertificateChecker.VerifyCertificate(rule, logFile, certificate, accepted);
    }

    return result;
  }

  /// <summary>
  /// A null, empty or "trusted" (any case) rule returns accepted, and "*" returns true. Otherwise
  /// the certificate is parsed into chain, and each part of the normalized rule is tested against
  /// reader.G() and reader.q() for every chain entry. Last, a rule starting with the RSA public key
  /// header is parsed and compared byte for byte with the chain. Any exception gives false; when
  /// nothing matches, the chain is logged and false returned.
  /// </summary>
  public static bool VerifyCertificate(string s, string logFile, byte[] certificate, bool accepted) {
    bool ans = false;
    string rule = s;
    ItemList<byte[]> chain = null;
    CertificateCollector collector;
    h parser;
    string normalized;
    h reader;
    string[] parts;
    int n;
    CertificateCollector keyCollector;
    ItemList<byte[]> keys;
    int k;
    bool empty, not_null;
    try {
      not_null = rule != null && rule.Length > 0 && !rule.ToLower().Equals("trusted");
      if (!not_null) {
        LogAcceptedCertificate(logFile, rule, certificate, accepted);
        return accepted;
      }

      not_null = !rule.Equals("*");
      if (!not_null) {
        LogAcceptedCertificate(logFile, rule, certificate, true);
        return true;
      }

      collector = new CertificateCollector();
      parser = new h(collector);
      parser.I(9);
      parser.X(certificate);
      parser.l();
      // GetCertificates returns null when AddCertificate was never called. The later
      // chain.CountItems call then throws, the catch leaves false, and no chain is logged.
      chain = collector.GetCertificates();
      // "AB:CD EF;12 34" becomes "ABCDEF;1234". A normalized rule without ";" is used as the
      // single part.
      normalized = rule.Replace(" ", "").Replace(":", "");
      reader = new h();
      not_null = normalized.IndexOf(";") <= -1;
      if (!not_null) {
        parts = StringSlicer.g(normalized, ";");
      } else  {
        parts = new string[1];
        parts[0] = normalized;
      }

      foreach (string part in parts) {
        for (n = 0; n < chain.CountItems(); ++n) {
          reader.w();
          reader.p(chain.GetItem(n));
          empty = !StringSlicer.t(part, reader.G());
          if (!empty) {
            LogAcceptedCertificate(logFile, rule, certificate, true);
            return true;
          }

          empty = !StringSlicer.t(part, reader.q());
          if (!empty) {
            LogAcceptedCertificate(logFile, rule, certificate, true);
            return true;
          }
        }
      }

      // Tests the original rule rather than the normalized one, whose spaces have been stripped
      // from the header.
      not_null = rule.StartsWith("-----BEGIN RSA PUBLIC KEY-----");
      if (not_null) {
        keyCollector = new CertificateCollector();
        reader.w();
        reader.W(keyCollector);
        reader.I(9);
        reader.F(rule);
        reader.l();
        keys = keyCollector.GetCertificates();
        for (n = 0; n < chain.CountItems(); ++n) {
          for (k = 0; k < keys.CountItems(); ++k) {
            empty = !Utilities.BytesEqual(chain.GetItem(n), keys.GetItem(k));
            if (!empty) {
              LogAcceptedCertificate(logFile, rule, certificate, true);
              return true;
            }
          }
        }
      }
    } catch (Exception) {
      ans = false;
    }

    not_null = chain != null;
    if (not_null) {
      LogCertificateChain(logFile, chain, true);
    }

    return ans;
  }

  protected virtual void OnCertificateReceived(ISchemaEditor editor) {
  }

  protected internal ObjectList ResponseBuffer = new ObjectList();

  protected internal ISchemaEditor CertificateSource = null;

  protected internal byte[] CertificateData = null;

  protected internal ObjectList RequestBuffer = new ObjectList();

  protected internal bool EnableValidation = true;

  /// <summary>
  /// IWriter2 sink that keeps only the byte arrays passed to AddCertificate, in call order, and
  /// creates its list on the first one. Its other callbacks do nothing.
  /// </summary>
  private sealed class CertificateCollector : IWriter2 {

    private ItemList<byte[]> certificates;

    public ItemList<byte[]> GetCertificates() {
      ItemList<byte[]> rV = this.certificates;
      return rV;
    }

    public void WriteChunk(byte[] data, string type, string subject, string issuer, int offset, int length) {
    }

    public void AddCertificate(byte[] data, string type, string subject, string issuer, bool last) {
      bool not_null = this.certificates != null;
      if (!not_null) {
        this.certificates = new ItemList<byte[]>();
      }

      this.certificates.Add(data);
    }

    public void OnStatus(int code, string description) {
    }

    public void OnHeader(string name, int index, string value, int length) {
    }

    public void Flush(string text) {
    }

  }

}

}
