/*
 * Builds one SimpleCipherProcessor, passing this object as both callbacks, and resets its mode,
 * inputs, IV, key, output and padding to fixed defaults. The public methods push settings and data
 * to the processor and rethrow any TlsException as CipherException. The name-based setters turn a
 * name, in any case, into an integer code and then reuse the integer setters. The two notice
 * callbacks relay to the optional ICipherEvents sink.
 */
using System;

namespace SqlFunctions {

/**
 * CipherWrapper configures a cipher processor, wraps its errors in
 * CipherException and forwards its events to an ICipherEvents listener.
 */
internal class CipherWrapper : CipherBase, ICipherListener, System.IDisposable {
   public CipherWrapper() : this(null) {
   }

   private SimpleCipherProcessor processor=null;
   private ICipherEvents events=null;

   /// <summary>
   /// The defaults run in order inside one try. A TlsException from any of them is swallowed, and
   /// the defaults after it are skipped.
   /// </summary>
   public CipherWrapper(ICipherEvents sink) {
      events = sink;
      try {
         processor = new SimpleCipherProcessor(this, this);
            processor.SetCipherMode(0);
            processor.SetInputFile("");
            processor.SetInputBytes(new byte[] {});
            processor.SetIv(new byte[] {});
            processor.SetKey(new byte[] {});
            processor.SetMacAlgorithm("");
            processor.SetOutputFile("");
            processor.SetOverwrite(false);
            processor.SetPaddingMode(0);
            processor.SetBufferOutput(false);
         }
         catch (TlsException) {
      }
   }

   public void Dispose() {
      if (processor != null) {
         processor.Dispose();
         processor = null;
      }
   }

   public void SetMode(int mode) {
      try {
         processor.SetCipherMode(mode);
      }
      catch (TlsException error) {

         throw new CipherException(error);
      }
   }

   /// <summary>
   /// The name is compared after ToUpper and mapped to a code from 0 to 7, which is applied through
   /// SetMode. For example, "gcm" becomes "GCM" and sets 6. A null or unknown name raises
   /// TlsException, which the catch turns into CipherException.
   /// </summary>
   public void SetModeByName(string name) {
      try { 
         if (name == null) {
            throw new TlsException("The Enum string value can't be null.");
         }
         switch (name.ToUpper())
         {
            case "CBC":
               SetMode(0);
               break;
            case "ECB":
               SetMode(1);
               break;
            case "OFB":
               SetMode(2);
               break;
            case "CFB":
               SetMode(3);
               break;
            case "CTS":
               SetMode(4);
               break;
            case "8OFB":
               SetMode(5);
               break;
            case "GCM":
               SetMode(6);
               break;
            case "8CFB":
               SetMode(7);
               break;
            default:
               throw new TlsException("The Enum string value '" + name + "' is invalid.");
         }
      }
      catch (TlsException error) {
         throw new CipherException(error);
      }
   }

   /// <summary>
   /// The setters from here to SetKeySize each forward one value to a single processor setter and
   /// turn a TlsException into CipherException.
   /// </summary>
   public void SetPassword(string value) {
      try {
         processor.SetInputFile(value);
      }
      catch (TlsException error) {
         throw new CipherException(error);
      }
   }

   public void SetIv(byte[] value) {
      try {
         processor.SetInputBytes(value);
      }
      catch (TlsException error) {
         throw new CipherException(error);
      }
   }

   public void SetKey(byte[] value) {
      try {
         processor.SetIv(value);
      }
      catch (TlsException error) {
         throw new CipherException(error);
      }
   }

   public void SetSalt(byte[] value) {
      try {
         processor.SetKey(value);
      }
      catch (TlsException error) {
         throw new CipherException(error);
      }
   }

   public void SetProvider(string value) {
      try {
         processor.SetOutputFile(value);
      }
      catch (TlsException error) {
         throw new CipherException(error);
      }
   }

   public void SetKeySize(int value) {
      try {
         processor.SetPaddingMode(value);
      }
      catch (TlsException error) {
         throw new CipherException(error);
      }
   }
   /// <summary>
   /// Maps PKCS7, ZEROS, NONE, ANSIX923 or ISO10126, in any case, to 0 through 4 and applies the
   /// code with SetKeySize. So "zeros" reaches the processor's SetPaddingMode as 1. A null or other
   /// name ends as CipherException.
   /// </summary>
   public void SetPadding(string name)
   {
      try
      {
         if (name == null) {
            throw new TlsException("The Enum string value can't be null.");
         }
         switch (name.ToUpper()) {
            case "PKCS7":
               SetKeySize(0);
               break;
            case "ZEROS":
               SetKeySize(1);
               break;
            case "NONE":
               SetKeySize(2);
               break;
            case "ANSIX923":
               SetKeySize(3);
               break;
            case "ISO10126":
               SetKeySize(4);
               break;
            default:
               throw new TlsException("The Enum string value '" + name + "' is invalid.");
         }
      }
      catch (TlsException error) {
         throw new CipherException(error);
      }
   }

   /// <summary>
   /// ResetState, Process and Finish call EncryptStream, EncryptBytes and Reset on the processor.
   /// Process returns the bytes that EncryptBytes gives back, passing its last flag through.
   /// </summary>
   public void ResetState() {
      try {
         processor.EncryptStream();
      }
      catch (TlsException error) {
         throw new CipherException(error);
      }
   }

   public byte[] Process(byte[] data, bool last) {
      try {
         return processor.EncryptBytes(data, last);
      }
      catch (TlsException error) {
         throw new CipherException(error);
      }
   }

   public void Finish() {
      try {
         processor.Reset();
      }
      catch (TlsException error) {
         throw new CipherException(error);
      }
   }

   /// <summary>
   /// The callbacks relay to the sink's Put and q only when a sink exists.
   /// </summary>
   public virtual void OnCipherNotice(int code, string text) {
      if ((events != null)) {
         events.Put(code, text);
      }
   }
   public virtual void WriteLong(long value, int code) {
      if ((events != null)) {
         events.q(value, code);
      }
   }
}
}
