/*
 * Builds one HashTask, passing this object as both callbacks, and presets it with algorithm code
 * 2, the finished flag set and an empty key and input. The setters and input methods forward to
 * the task and turn a TlsException into CipherException. GetDigest returns ComputeHash's result
 * without that conversion. The two callbacks relay to the optional IHashEvents sink.
 */
using System;

namespace SqlFunctions {

   /**
 * HashWrapper configures a hash task, wraps its errors in CipherException
 * and forwards its events to an IHashEvents listener.
 */
internal class HashWrapper : HashListenerBase, System.IDisposable {
   public HashWrapper() : this(null) {
   }

   private HashTask hashTask=null;
   private IHashEvents events=null;

   /// <summary>
   /// A TlsException during the default setup is swallowed, and the defaults after it are not
   /// applied.
   /// </summary>
   public HashWrapper(IHashEvents sink) {
      events = sink;
      try {
         hashTask = new HashTask(this, this);
            hashTask.SetAlgorithm(2);
            hashTask.SetHashFinished(true);
            hashTask.SetHexKey("");
            hashTask.AppendInput(new byte[] {});
            hashTask.SetKey(new byte[] {});
         }
         catch (TlsException) {
      }
   }

   public void Dispose() {
      if (hashTask != null) {
         hashTask.Dispose();
         hashTask = null;
      }
   }

   public void SetRounds(int value) {
      try {
         hashTask.SetAlgorithm(value);
      }
      catch (TlsException error) {
         throw new CipherException(error);
      }
   }

   public void SetEnabled(bool value) {
      try {
         hashTask.SetHashFinished(value);
      }
      catch (TlsException error) {
         throw new CipherException(error);
      }
   }

   public byte[] GetDigest() {
      byte[] digest = hashTask.ComputeHash();
      return digest;
   }

   /// <summary>
   /// Appends to the task whatever StringUtil.L returns for data, offset and count.
   /// </summary>
   public void Update(byte[] data, int offset, int count) {
      try {
         hashTask.AppendInput(StringUtil.L(data, offset, count));
      }
      catch (TlsException error) {
         throw new CipherException(error);
      }
   }

   public void Complete() {
      try {
         hashTask.ProcessStream();
      }
      catch (TlsException error) {
         throw new CipherException(error);
      }
   }

   public virtual void WriteText(int code, string text) {
      if ((this.events != null)) {
         events.Write(code, text);
      }
   }
   public virtual void OnHashCounter(long count, int code) {
      if ((this.events != null)) {
         events.R(count, code);
      }
   }
}
}
