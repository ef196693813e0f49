/*
 * Builds one SmimeMessage, passing this object as both callbacks. It gives the message fixed
 * defaults, including "3DES" through GetConfig and "SHA256" as the digest algorithm. GetResult
 * returns Lf() of the message's signature. TransformText reaches the message's GetConfig through
 * its SynchronizedComponent view and turns a TlsException into CipherException. The three
 * callbacks relay to the optional IMacListener.
 */
using System;

namespace SqlFunctions {
/**
 * MacWrapper configures a signed message, wraps its errors in
 * CipherException and forwards its events to an IMacListener.
 */
internal class MacWrapper : HashBase, System.IDisposable {
   public MacWrapper() : this(null) {
   }

   private SmimeMessage message=null;
   private IMacListener listener=null;

   /// <summary>
   /// Setup stops at the first TlsException, which is swallowed, so the later defaults may not be
   /// applied.
   /// </summary>
   public MacWrapper(IMacListener sink) {
      listener = sink;
      try {
         message = new SmimeMessage(this, this);
            message.SetPendingFlag(true);
            message.GetConfig("3DES");
            message.SetCanSign(true);
            message.SetRequireSignature(false);
            message.SetContentHeader("");
            message.SetSessionKey(new byte[] {});
            message.AddHeader("");
            message.SetContentLabel("");
            message.SetDigestAlgorithm("SHA256");
         }
         catch (TlsException) {
      }
   }

   public void Dispose() {
      if (message != null) {
         message.Dispose();
         message = null;
      }
   }

   /// <summary>
   /// This call is unguarded, so errors from GetSignature or Lf are not converted.
   /// </summary>
   public string GetResult() {
      string result = message.GetSignature().Lf();
      return result;
   }

   public string TransformText(string text) {
      try {
         return ((SynchronizedComponent)message).GetConfig(text);
      }
      catch (TlsException error) {
         throw new CipherException(error);
      }
   }

   public virtual void Report(int code, string text) {
      if ((this.listener != null)) {
         listener.SetField(code, text);
      }
   }
   public virtual void OnTripleEvent(string first, string second, string third) {
      if ((this.listener != null)) {
         listener.o(first, second, third);
      }
   }
   public virtual void OnPairEvent(string name, string value) {
      if ((this.listener != null)) {
         listener.q(name, value);
      }
   }
}
}
