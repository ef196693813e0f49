/*
 * Builds one ProcessorEngine, passing this object as both callbacks. It then gives the engine an
 * empty archive path, V(4), J(0) and empty-string directory, length and entry-name calls. Each
 * public method passes its argument to one engine member and rethrows a TlsException as
 * ProcessorException. The engine's notifications return through the virtual callbacks and go to
 * the optional IProcessorEvents sink.
 */
using System;

namespace SqlFunctions {

   /**
 * ProcessorWrapper configures a processor engine, wraps its errors in
 * ProcessorException and forwards its events to an IProcessorEvents listener.
 */
internal class ProcessorWrapper : ProcessorBase, IArchiveCallback, System.IDisposable {
   public ProcessorWrapper() : this(null) {
   }

   private ProcessorEngine engine=null;
   private IProcessorEvents events=null;

   /// <summary>
   /// The defaults run in one try. A TlsException stops them and is swallowed, so the constructor
   /// still returns.
   /// </summary>
   public ProcessorWrapper(IProcessorEvents sink) {
      events = sink;
      try {
         engine = new ProcessorEngine(this, this);
            engine.SetArchivePath("");
            engine.V(4);
            engine.J(0);
            engine.EnsureDirectory("");
            engine.GetLength("");
            engine.ToRelativeEntryName("");
         }
         catch (TlsException) {
      }
   }

   public void Dispose() {
      if (engine != null) {
         engine.Dispose();
         engine = null;
      }
   }

   public void SetName(string value) {
      try {
         engine.SetArchivePath(value);
      }
      catch (TlsException error) {
         throw new ProcessorException(error);
      }
   }

   public void SetLevel(int value) {
      try {
         engine.V(value);
      }
      catch (TlsException error) {
         throw new ProcessorException(error);
      }
   }

   public void SetOption(int value) {
      try {
         engine.J(value);
      }
      catch (TlsException error) {
         throw new ProcessorException(error);
      }
   }

   public void SetLabel(string value) {
      try {
         engine.ToRelativeEntryName(value);
      }
      catch (TlsException error) {
         throw new ProcessorException(error);
      }
   }

   /// <summary>
   /// Passes the engine's c member whatever StringUtil.L returns for data, offset and count.
   /// </summary>
   public void Write(byte[] data, int offset, int count) {
      try {
         engine.c(StringUtil.L(data, offset, count));
      }
      catch (TlsException error) {
         throw new ProcessorException(error);
      }
   }

   public void Flush() {
      try {
         engine.t();
      }
      catch (TlsException error) {
         throw new ProcessorException(error);
      }
   }

   /// <summary>
   /// Close only calls GetMaxCount on the engine. Dispose, not Close, releases the engine.
   /// </summary>
   public void Close() {
      try {
         engine.GetMaxCount();
      }
      catch (TlsException error) {
         throw new ProcessorException(error);
      }
   }

   /// <summary>
   /// A non-null stream that is not a StreamWrapper2 makes the cast throw InvalidCastException. The
   /// catch does not convert that exception to ProcessorException.
   /// </summary>
   public void Attach(System.IO.Stream stream) {
      try {
         engine.O((StreamWrapper2)stream);
      }
      catch (TlsException error) {
         throw new ProcessorException(error);
      }
   }

   /// <summary>
   /// The callbacks forward only when a sink exists. OnBitsEvent and OnRecordEvent both reach G,
   /// through different overloads.
   /// </summary>
   public virtual void OnBitsEvent(int code, bool[] flags) {
      if ((events != null)) {
         events.G(code, flags);
      }
   }
   public virtual void Reserve(int count) {
      if ((events != null)) {
         events.Skip(count);
      }
   }
   public virtual void OnRecordEvent(string name, int code, int count, string text, bool[] flags) {
      if ((events != null)) {
         events.G(name, code, count, text, flags);
      }
   }
   public virtual void OnListEvent(string[] names, bool[] flags) {
      if ((events != null)) {
         events.q(names, flags);
      }
   }
   public virtual void OnBlockEvent(byte[] data, string name, long offset, int count) {
      if ((events != null)) {
         events.u(data, name, offset, count);
      }
   }
}
}
