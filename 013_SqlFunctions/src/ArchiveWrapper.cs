/*
 * Builds one MarkupDocument, passing this object as both of its constructor arguments, and gives
 * it fixed starting settings. The public setters and getters then pass values straight through to
 * that document. A guarded call rethrows a TlsException as ArchiveException, keeping the message
 * and code. The document's notifications come back through the virtual event methods below, which
 * relay them to the optional IArchiveEvents sink. Dispose releases the document and clears the
 * field, so no member that touches the document may run after it.
 */
using System;

namespace SqlFunctions {
/**
 * ArchiveWrapper configures a markup document, wraps its errors in
 * ArchiveException and forwards its events to an IArchiveEvents listener.
 */ 
internal class ArchiveWrapper : ArchiveBase, System.IDisposable {
   public ArchiveWrapper() : this(null) {
   }

   private MarkupDocument document=null;
   private IArchiveEvents events=null;

   /// <summary>
   /// A null sink is accepted, and the event methods then drop every notification. The starting
   /// settings run in order inside one try. If one throws a TlsException, the later ones are
   /// skipped and the exception is swallowed, so construction still completes.
   /// </summary>
   public ArchiveWrapper(IArchiveEvents sink) {
      events = sink;
      try {
         this.document = new MarkupDocument(this, this);
            this.document.SetWriterFlag(true);
            this.document.SetInlineText("");
            this.document.SetSourcePath("");
            this.document.SetBuffer("");
            this.document.SetOutputPath("");
            this.document.SetVerbose(false);
            this.document.SetFormatting(true);
            this.document.EnsureFormatSupported("");
            this.document.EnsureSchemaSupported("");
            this.document.SetWriterValue("");
            this.document.EnsureNamespaceSupported("");
            this.document.EnsureEncodingSupported("");
         }
         catch (TlsException) {
      }
   }

   /// <summary>
   /// A second call finds the field null and does nothing.
   /// </summary>
   public void Dispose() {
      if (this.document != null) {
         this.document.Dispose();
         this.document = null;
      }
   }

   /// <summary>
   /// Each guarded setter rethrows a TlsException as ArchiveException, which takes its message and
   /// code from the caught exception.
   /// </summary>
   public void SetCompressed(bool value) {
      try {
         this.document.SetWriterFlag(value);
      }
      catch (TlsException error) {
         throw new ArchiveException(error);
      }
   }

   public void SetArchiveName(string value) {
      try {
         this.document.SetInlineText(value);
      }
      catch (TlsException error) {
         throw new ArchiveException(error);
      }
   }

   /// <summary>
   /// The entry accessors read the collection returned by IsNonWindowsMono. GetEntryName and
   /// GetEntryComment cast an element to AttributeNode and take its local name or its value. The
   /// index is not checked here.
   /// </summary>
   public int GetEntryCount() {
      int count = this.document.IsNonWindowsMono().Count;
      return count;
   }

   public string GetEntryName(int index) {
      string name = ((AttributeNode) (this.document.IsNonWindowsMono()[index])).GetLocalName();
      return name;
   }

   public string GetEntryComment(int index) {
      string value = ((AttributeNode) (this.document.IsNonWindowsMono()[index])).GetValue();
      return value;
   }

   public string GetDefaultName() {
      string output = this.document.GetWriterOutput();
      return output;
   }

   public void SetPassword(string value) {
      try {
         this.document.SetWriterValue(value);
      }
      catch (TlsException error) {
         throw new ArchiveException(error);
      }
   }

   public string GetPath() {
      string state = this.document.GetWriterState();
      return state;
   }

   /// <summary>
   /// Runs the document's LoadFromFile, and its failures surface as ArchiveException.
   /// </summary>
   public void Commit() {
      try {
         this.document.LoadFromFile();
      }
      catch (TlsException error) {
         throw new ArchiveException(error);
      }
   }

   /// <summary>
   /// Each event method below calls the sink member it names, and only when a sink was supplied.
   /// Expire and OnEntryReplaced both reach C, told apart by their argument lists.
   /// </summary>
   public virtual void Open(string name) {
      if ((events != null)) {
         events.Open(name);
      }
   }
   public virtual void OnEntryRemoved(string name) {
      if ((events != null)) {
         events.q(name);
      }
   }
   public virtual void OnEntryRenamed(string first, string second, string third, bool flag) {
      if ((events != null)) {
         events.N(first, second, third, flag);
      }
   }
   public virtual void OnEntryAccessed(string name) {
      if ((events != null)) {
         events.l(name);
      }
   }
   public virtual void OnEntryStatus(int code, string text) {
      if ((events != null)) {
         events.i(code, text);
      }
   }
   public virtual void OnEntryList(string name, string[] values) {
      if ((events != null)) {
         events.B(name, values);
      }
   }
   public virtual void OnEntryOpened(string name) {
      if ((events != null)) {
         events.w(name);
      }
   }
   public virtual void Expire(string name) {
      if ((events != null)) {
         events.C(name);
      }
   }
   public virtual void OnEntryFlushed(string name) {
      if ((events != null)) {
         events.O(name);
      }
   }
   public virtual void Touch(string name, string value) {
      if ((events != null)) {
         events.u(name, value);
      }
   }
   public virtual void OnEntryReplaced(string first, string second, string third, bool flag) {
      if ((events != null)) {
         events.C(first, second, third, flag);
      }
   }
   public virtual void OnEntryCopied(string name, string value) {
      if ((events != null)) {
         events.r(name, value);
      }
   }
   public virtual void OnEntryDeleted(string name) {
      if ((events != null)) {
         events.Close(name);
      }
   }
}
}
