/*
 * Wraps an XmlTokenizer in a flat, index-based getter API and relays the tokenizer's callbacks to
 * an optional IXmlStreamSink. The constructor passes the bridge itself as both tokenizer
 * arguments, then turns on DOM building, newline normalisation and tree mode. Getters read
 * collections and node values straight from the tokenizer. Setters and lookups rethrow its
 * TlsException as ArchiveException. Each callback forwards to the sink only when one was supplied,
 * so a bridge built without a sink drops every event.
 */
using System;

namespace SqlFunctions {
  internal class ConnectionBridge : IConfigurable, IDisposable {
    /// <summary>
    /// Chains to the main constructor with a null sink, so every callback below becomes a no-op.
    /// </summary>
    public ConnectionBridge() : this((IXmlStreamSink)null) {}
    private XmlTokenizer tokenizer = null;
    private IXmlStreamSink sink = null;

    public ConnectionBridge(IXmlStreamSink sink) {
      this.sink = sink;
      try {
        // A TlsException anywhere in this setup is swallowed, and the settings after the failing
        // call are then never applied.
        tokenizer = new XmlTokenizer(this, this);
        tokenizer.SetBuildDom(true);
        tokenizer.SetNormalizeNewlines(true);
        tokenizer.SetTreeMode(true);
        // The constructor starts with an empty path, and SetText later passes its text to this
        // same call.
        tokenizer.ValidateXPath("");
      } catch(TlsException) {}
    }

    /// <summary>
    /// Nulling the tokenizer makes a second Dispose a no-op, but every other member needs the
    /// tokenizer, so they belong before Dispose.
    /// </summary>
    public void Dispose() {
      if (tokenizer != null) {
        tokenizer.Dispose();
        tokenizer = null;
      }
    }

    public void SetOptionDk(bool value) {
      try {
        tokenizer.SetBuildDom(value);
      } catch (TlsException e) {
        throw new ArchiveException(e);
      }
    }

    /// <summary>
    /// Entry i pairs a prefix (GetEntryName) with a URI (GetEntryValue) from the same namespace
    /// declaration, and i runs from 0 to CountEntries() - 1.
    /// </summary>
    public int CountEntries() {
      return tokenizer.GetCustomNamespaces().Count;
    }

    public String GetEntryName(int i) {
      return ((NamespaceDeclaration) tokenizer.GetCustomNamespaces()[i]).GetDeclaredPrefix();
    }

    public String GetEntryValue(int i) {
      return ((NamespaceDeclaration) tokenizer.GetCustomNamespaces()[i]).GetUri();
    }

    public void SetOptionDb(bool value) {
      try {
        tokenizer.SetTreeMode(value);
      } catch (TlsException e) {
        throw new ArchiveException(e);
      }
    }

    /// <summary>
    /// For attribute i of the current attributes, GetParameterName returns the local name,
    /// GetParameterType the namespace URI, GetParameterSize the prefix and GetParameterScale the
    /// value.
    /// </summary>
    public int CountParameters() {
      return tokenizer.GetCurrentAttributes().Count;
    }

    public String GetParameterName(int i) {
      return ((AttributeNode) tokenizer.GetCurrentAttributes()[i]).GetLocalName();
    }

    public String GetParameterType(int i) {
      return ((AttributeNode) tokenizer.GetCurrentAttributes()[i]).GetNamespaceUri();
    }

    public String GetParameterSize(int i) {
      return ((AttributeNode) tokenizer.GetCurrentAttributes()[i]).GetPrefix();
    }

    public String GetParameterScale(int i) {
      return ((AttributeNode) tokenizer.GetCurrentAttributes()[i]).GetValue();
    }

    /// <summary>
    /// Records are the tokenizer's child nodes: for element i, GetRecordValue returns the path
    /// prefix, GetRecordKind the namespace and GetRecordNote the text.
    /// </summary>
    public int CountRecords() {
      return tokenizer.GetChildNodes().Count;
    }

    public String GetRecordName(int i) {
      return ((ElementNode) tokenizer.GetChildNodes()[i]).GetDisplayName();
    }

    public String GetRecordValue(int i) {
      return ((ElementNode) tokenizer.GetChildNodes()[i]).GetPathPrefix();
    }

    public String GetRecordKind(int i) {
      return ((ElementNode) tokenizer.GetChildNodes()[i]).GetNamespace();
    }

    public String GetRecordNote(int i) {
      return ((ElementNode) tokenizer.GetChildNodes()[i]).GetText();
    }

    public String GetDefaultText() {
      return tokenizer.GetNodeValue();
    }

    public String GetOriginalText() {
      return tokenizer.GetNodeName();
    }

    public String GetPendingText() {
      return tokenizer.GetParentValue();
    }

    public String GetNextText() {
      return tokenizer.GetCurrentXPath();
    }

    public void SetText(String text) {
      try {
        tokenizer.ValidateXPath(text);
      } catch (TlsException e) {
        throw new ArchiveException(e);
      }
    }

    public String GetCurrentText() {
      return tokenizer.GetNodeText();
    }

    public String GetLastText() {
      return tokenizer.GetRawOuterText();
    }

    public String GetFirstText() {
      return tokenizer.GetNodeContent();
    }

    /// <summary>
    /// Lookups go straight to the tokenizer and convert TlsException to ArchiveException, the same
    /// as the setters do.
    /// </summary>
    public String ResolveAlias(String name) {
      try {
        return tokenizer.LookupAttribute(name);
      } catch (TlsException e) {
        throw new ArchiveException(e);
      }
    }

    public String ResolveName(String name) {
      try {
        return tokenizer.J(name);
      } catch (TlsException e) {
        throw new ArchiveException(e);
      }
    }

    public bool TestFlag(String name) {
      try {
        return tokenizer.HasXPathNode(name);
      } catch (TlsException e) {
        throw new ArchiveException(e);
      }
    }

    public void ApplyText(String text) {
      try {
        tokenizer.AppendText(text);
      } catch (TlsException e) {
        throw new ArchiveException(e);
      }
    }

    /// <summary>
    /// The callbacks from here on are virtual, so a subclass can handle events itself, and each
    /// base version does nothing while sink is null.
    /// </summary>
    public virtual void Rename(String name) {
      if (sink != null) {
        sink.nT(name);
      }
    }

    public virtual void OnClosing(String text) {
      if (sink != null) {
        sink.nF(text);
      }
    }

    public virtual void OnNotice(String first, String second, String third, bool flag) {
      if (sink != null) {
        sink.w(first, second, third, flag);
      }
    }

    public virtual void OnWarning(String text) {
      if (sink != null) {
        sink.nH(text);
      }
    }

    /// <summary>
    /// Passes the numeric code and the message to the sink unchanged.
    /// </summary>
    public virtual void Report(int code, String message) {
      if (sink != null) {
        sink.Z(code, message);
      }
    }

    public virtual void OnArrayEvent(String name, String[] values) {
      if (sink != null) {
        sink.XM(name, values);
      }
    }

    public virtual void OnCancelled(String text) {
      if (sink != null) {
        sink.nE(text);
      }
    }

    public virtual void OnCommitted(String text) {
      if (sink != null) {
        sink.nd(text);
      }
    }

    public virtual void OnRolledBack(String text) {
      if (sink != null) {
        sink.nu(text);
      }
    }

    public virtual void OnStatus(String name, String text) {
      if (sink != null) {
        sink.XX(name, text);
      }
    }

    public virtual void OnRecord(String first, String second, String third, bool flag) {
      if (sink != null) {
        sink.C(first, second, third, flag);
      }
    }

    public virtual void OnSchema(String name, String text) {
      if (sink != null) {
        sink.Xn(name, text);
      }
    }
  }
}
